namespace Privevex.Noah.JournalModule.UI.Helper
{
    public static class JournalWindowHelper
    {
        public static void ShowCorrespondingJournalDialog()
        {
        }
    }
}
