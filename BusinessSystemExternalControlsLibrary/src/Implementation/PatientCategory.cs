namespace BusinessSystemExternalControlsLibrary.Implementation
{
    /// <summary>
    /// A category a patient can be put in, as the category lists show it.
    /// </summary>
    public class PatientCategory : ViewModelBase
    {
        private bool _isSelected;

        public string Name { get; set; }

        public string Color { get; set; }

        /// <summary>
        /// True when the patient is put in the category (the category control's lists follow it).
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// True for the list entry that opens the category management.
        /// </summary>
        public bool IsEditor { get; set; }
    }
}
