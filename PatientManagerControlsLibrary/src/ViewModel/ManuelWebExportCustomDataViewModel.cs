using BusinessSystemExternalControlsLibrary;

namespace PatientManagerControlsLibrary.ViewModel
{
    /// <summary>
    /// The data context of the manual web export dialog (ManuelWebExportCustomDataWindow), which itself
    /// holds the business system's user ID and the custom metadata sent with the actions.
    /// </summary>
    public class ManuelWebExportCustomDataViewModel : ViewModelBase
    {
        public ManuelWebExportCustomDataViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer)
        {
        }
    }
}
