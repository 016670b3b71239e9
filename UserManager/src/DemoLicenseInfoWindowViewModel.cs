using BusinessSystemExternalControlsLibrary;

namespace UserManager
{
    /// <summary>
    /// The notice shown at login while the Noah system runs on a demo licence.
    /// </summary>
    public class DemoLicenseInfoWindowViewModel : ViewModelBase
    {
        public string Description { get; set; }
    }
}
