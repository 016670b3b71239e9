/*
 * Holds the four values a progress window binds to: header text, description text, a busy flag for
 * the animation and whether the OK button is enabled. Each setter stores the value and raises a
 * property change with the property's name, so the view updates on every assignment, even when the
 * new value equals the old one.
 */
using BusinessSystemExternalControlsLibrary;

namespace PatientManagerControlsLibrary.ViewModel
{
    /// <summary>
    /// The progress window of a long job: header, description, busy animation and the OK button.
    /// </summary>
    public class AnimatedProgressBarControlViewModel : ViewModelBase
    {
        private string _progressBarHeader;
        private string _progressBarDesc;
        private bool _isBusy;
        private bool _isOkButtonEnabled;

        public string ProgressBarHeader
        {
            get { return _progressBarHeader; }
            set { _progressBarHeader = value; OnPropertyChanged("ProgressBarHeader"); }
        }

        public string ProgressBarDesc
        {
            get { return _progressBarDesc; }
            set { _progressBarDesc = value; OnPropertyChanged("ProgressBarDesc"); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged("IsBusy"); }
        }

        public bool IsOkButtonEnabled
        {
            get { return _isOkButtonEnabled; }
            set { _isOkButtonEnabled = value; OnPropertyChanged("IsOkButtonEnabled"); }
        }
    }
}
