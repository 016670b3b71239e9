using BusinessSystemExternalControlsLibrary;

namespace CommonControlsLibrary.Model
{
    /// <summary>
    /// The patient that the patient fields' controls bind to, each control by its field's ID.
    /// </summary>
    public class BindablePatient : ViewModelBase
    {
        private bool _isAutomaticNumbering;

        /// <summary>
        /// True when the server numbers new patients itself, so that the patient number is not typed.
        /// </summary>
        public bool IsAutomaticNumbering
        {
            get { return _isAutomaticNumbering; }
            set
            {
                if (_isAutomaticNumbering != value)
                {
                    _isAutomaticNumbering = value;
                    OnPropertyChanged("IsAutomaticNumbering");
                }
            }
        }
    }
}
