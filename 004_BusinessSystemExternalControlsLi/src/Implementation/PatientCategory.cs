namespace BusinessSystemExternalControlsLibrary.Implementation
{
    /// <summary>
    /// A category a patient can be put in, as the category lists show it.
    /// </summary>
    public class PatientCategory
    {
        public string Name { get; set; }

        public string Color { get; set; }

        public bool IsSelected { get; set; }

        /// <summary>
        /// True for the list entry that opens the category management.
        /// </summary>
        public bool IsEditor { get; set; }
    }
}
