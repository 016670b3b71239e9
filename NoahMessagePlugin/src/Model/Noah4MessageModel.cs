/*
 * Holds one message's fields for display, and each setter raises PropertyChanged with the
 * property's name only when the value actually differs. Bindings therefore refresh on real
 * changes, and assigning the same value again raises nothing. The view model fills these objects
 * from the Noah4Message records it loads, with both message ids already turned into display text.
 */
using System;
using BusinessSystemExternalControlsLibrary;

namespace NoahMessagePlugin.Model
{
    public class Noah4MessageModel : ViewModelBase
    {
        private int _id;
        public int ID
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    OnPropertyChanged("ID");
                }
            }
        }

        private DateTime _reportDateTime;
        public DateTime ReportDateTime
        {
            get { return _reportDateTime; }
            set
            {
                if (_reportDateTime != value)
                {
                    _reportDateTime = value;
                    OnPropertyChanged("ReportDateTime");
                }
            }
        }

        private string _messageID;
        public string MessageID
        {
            get { return _messageID; }
            set
            {
                // Strings compare by value here, so assigning equal text from another string
                // instance raises no change notification.
                if (_messageID != value)
                {
                    _messageID = value;
                    OnPropertyChanged("MessageID");
                }
            }
        }

        private string _shortMessageID;
        public string ShortMessageID
        {
            get { return _shortMessageID; }
            set
            {
                if (_shortMessageID != value)
                {
                    _shortMessageID = value;
                    OnPropertyChanged("ShortMessageID");
                }
            }
        }

        /// <summary>
        /// Holds the integer form of a NoahMessageGroupEnum value, and the view model compares
        /// against it when filtering and when building its group list.
        /// </summary>
        private int _messageGroup;
        public int MessageGroup
        {
            get { return _messageGroup; }
            set
            {
                if (_messageGroup != value)
                {
                    _messageGroup = value;
                    OnPropertyChanged("MessageGroup");
                }
            }
        }

        /// <summary>
        /// Holds the integer form of a NoahMessageSeverityEnum value, and the view model's severity
        /// filters compare against it.
        /// </summary>
        private int _severity;
        public int Severity
        {
            get { return _severity; }
            set
            {
                if (_severity != value)
                {
                    _severity = value;
                    OnPropertyChanged("Severity");
                }
            }
        }
    }
}
