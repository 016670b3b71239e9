namespace Journal
{
    public static class BooleanExtensions
    {
        /// <summary>
        /// The answer of a journal dialog: cancel for true, a new journal for false (as EditMessageBox answers)
        /// </summary>
        public static string GetIBSConstant(this bool cancel)
        {
            return cancel ? "{res:Cancel}" : "{res:CreateNewJournal}";
        }
    }
}
