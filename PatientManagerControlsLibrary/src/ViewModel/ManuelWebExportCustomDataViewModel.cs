using BusinessSystemExternalControlsLibrary;

namespace PatientManagerControlsLibrary.ViewModel
{
    /// <summary>
    /// The dialog of a manual web export: the business system's user and the custom metadata sent with the actions.
    /// </summary>
    public class ManuelWebExportCustomDataViewModel : ViewModelBase
    {
        private readonly Privevex.Noah.BusinessAPI.BusinessAPI _businessServer;

        public ManuelWebExportCustomDataViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer)
        {
            _businessServer = businessServer;
        }
    }
}
