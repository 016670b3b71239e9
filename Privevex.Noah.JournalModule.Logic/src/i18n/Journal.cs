namespace i18n.Resources
{
    /// <summary>
    /// Texts of the journal shown for the patient's gender
    /// </summary>
    public class Journal
    {
        public static string Male
        {
            get { return "Male"; }
        }

        public static string Female
        {
            get { return "Female"; }
        }
    }
}
