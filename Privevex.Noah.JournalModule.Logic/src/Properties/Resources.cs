namespace Privevex.Noah.JournalModule.Logic.Properties
{
    /// <summary>
    /// Texts of the journal logic
    /// </summary>
    internal class Resources
    {
        internal static string ERR_NO_PATIENT_FOUND
        {
            get { return "No patient is selected."; }
        }
    }
}
