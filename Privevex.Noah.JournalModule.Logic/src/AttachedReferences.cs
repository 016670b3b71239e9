/*
 * Pairs a journal entry's ID with the IDs of its attached files, as a serializable object with
 * plain get/set properties.
 */
namespace Privevex.Noah.JournalModule.Logic
{
    using System;
    using System.Collections.Generic;

    [System.SerializableAttribute()]
    public class AttachedReferences
    {
        private System.Guid JournalEntryIDField;

        /// <summary>
        /// Null until assigned; the setter keeps the caller's own list, so later changes to that
        /// list show through this property.
        /// </summary>
        private List<Guid> AttachedFilesIDsField;

        public System.Guid JournalEntryID
        {
            get
            {
                return JournalEntryIDField;
            }
            set
            {
                JournalEntryIDField = value;
            }
        }

        public List<Guid> AttachedFilesIDs
        {
            get
            {
                return AttachedFilesIDsField;
            }
            set
            {
                AttachedFilesIDsField = value;
            }
        }

    }
}
