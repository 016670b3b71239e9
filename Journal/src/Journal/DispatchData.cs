/*
 * Bundles a journal entry, an untyped payload and a journal window mode into one mutable carrier
 * whose properties store and return values unchecked.
 */
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;

namespace Journal
{
    public class DispatchData
    {
        private JournalEntry _journalEntry;

        public JournalEntry journalEntry
        {
            get { return _journalEntry; }
            set { _journalEntry = value; }
        }


        /// <summary>
        /// Typed as object, so any value or null is accepted and readers must cast it back
        /// themselves.
        /// </summary>
        private object _eToSend;

        public object eToSend
        {
            get { return _eToSend; }
            set { _eToSend = value; }
        }


        private JournalWindowMode _windowMode;

        public JournalWindowMode WindowMode
        {
            get { return _windowMode; }
            set { _windowMode = value; }
        }
    }
}
