/*
 * Backs the message list view. The API constructor loads every stored message through
 * MessageGPDPManager, converts each into a Noah4MessageModel with localized texts, wraps the
 * collection in its default ICollectionView, builds the group and severity choices and enables the
 * drop-downs. Filtering happens when MessageGroupSelectionChangedAction is invoked, which sets the
 * view's Filter from the selected group and severity. Deleting asks for confirmation, then removes
 * the record through the manager and afterwards from the local collection. GPDP send events from
 * the API show a message box naming the affected message id, but they do not change the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using Privevex.Noah.BusinessAPI;
using PRIVEVEX.Noah.CommonUtil;
using log4net;
using NoahMessagePlugin.DatabaseAccessLayer;
using NoahMessagePlugin.Model;
using NoahSystemCS_SharedLib;
using Noah4MessageModel = NoahMessagePlugin.Model.Noah4MessageModel;

namespace NoahMessagePlugin.ViewModel
{
    public class NoahMessageViewModel: ViewModelBase
    {
        private BusinessAPI _businessApi;
        /// <summary>
        /// Set in the constructor before the manager is created, so the manager receives the same
        /// API instance.
        /// </summary>
        internal BusinessAPI API
        {
            get { return _businessApi; }
            set { _businessApi = value; }
        }

        /// <summary>
        /// The view invokes this after a group or severity selection changes; the selection setters
        /// themselves do not touch the filter.
        /// </summary>
        public Action<object> MessageGroupSelectionChangedAction { get; private set; }

        private ObservableCollection<NoahMessageGroupEnum> _messageGroup;
        private NoahMessageGroupEnum _selectedMessageGroup;
        private ObservableCollection<NoahMessageSeverityEnum> _severities;
        private NoahMessageSeverityEnum _selectedSeverity;
        /// <summary>
        /// Default view over _messages, and its Filter decides which messages the list shows.
        /// </summary>
        private ICollectionView _messagesCollection;
        private ObservableCollection<Noah4MessageModel> _messages;
        private MessageGPDPManager _dbManager;

        #region Commands

        public ICommand DeleteMessageCommand
        {
            get
            {
                if (_deleteMessageCommand == null)
                {
                    // Created once on first access and then cached; the handler expects a
                    // Noah4MessageModel as the command parameter.
                    _deleteMessageCommand = new DelegateCommand<object>(OnDeleteMessageCommand, false);
                }
                return _deleteMessageCommand;
            }
        }
        #endregion

        public ObservableCollection<NoahMessageSeverityEnum> Severities
        {
            get { return _severities; }
            set
            {
                if (_severities != value)
                {
                    _severities = value;
                    OnPropertyChanged("Severities");
                }
            }
        }
        public NoahMessageSeverityEnum SelectedSeverity
        {
            get { return _selectedSeverity; }
            set
            {
                if (_selectedSeverity != value)
                {
                    _selectedSeverity = value;
                    OnPropertyChanged("SelectedSeverity");
                }
            }
        }

        public ObservableCollection<NoahMessageGroupEnum> MessageGroups
        {
            get { return _messageGroup; }
            set
            {
                if (_messageGroup != value)
                {
                    _messageGroup = value;
                    OnPropertyChanged("MessageGroups");
                }
            }
        }

        public NoahMessageGroupEnum SelectedMessageGroup
        {
            get { return _selectedMessageGroup; }
            set
            {
                if (_selectedMessageGroup != value)
                {
                    _selectedMessageGroup = value;
                    OnPropertyChanged("SelectedMessageGroup");
                }
            }
        }

        public ObservableCollection<Noah4MessageModel> Messages
        {
            get { return _messages; }
            set
            {
                if (_messages != value)
                {
                    _messages = value;
                    OnPropertyChanged("Messages");
                }
            }
        }

        public ICollectionView MessagesCollection
        {
            get { return _messagesCollection; }
            set
            {
                if (_messagesCollection != value)
                {
                    _messagesCollection = value;
                    OnPropertyChanged("MessagesCollection");
                }
            }
        }

        private bool _enableDropDown;
        private ICommand _deleteMessageCommand;

        public bool EnableDropDown
        {
            get { return _enableDropDown; }
            set
            {
                // Unlike the other setters, this one raises PropertyChanged even when the value is
                // unchanged.
                _enableDropDown = value;
                OnPropertyChanged("EnableDropDown");
            }
        }

        /// <summary>
        /// Leaves every collection and the manager null and keeps the drop-downs disabled; Init
        /// uses it when there is no user or no connection.
        /// </summary>
        public NoahMessageViewModel()
        {

        }

        public NoahMessageViewModel(BusinessAPI businessApi)
        {
            try
            {
                API = businessApi;
                _dbManager = new MessageGPDPManager(_businessApi);
                Messages = new ObservableCollection<Noah4MessageModel>();
                _businessApi = businessApi;
                // Routes API events to OnBusinessApiOnBusinessAPIEvent, which acts only on GPDP
                // send events.
                _businessApi.BusinessAPIEvent += OnBusinessApiOnBusinessAPIEvent;
                MessageGroupSelectionChangedAction = OnMessageGroupSelectionChangedAction;

                // If any step here throws, the catch below only logs, and EnableDropDown stays
                // false because it is set last.
                var messages = _dbManager.GetAllMessages();
                foreach (var noah4Message in messages)
                {
                    Messages.Add(ConvertMessageModelObject(noah4Message));
                }

                // The default view follows the ObservableCollection, so later Remove calls appear
                // in the filtered view without rebuilding it.
                MessagesCollection = CollectionViewSource.GetDefaultView(Messages);

                // Must come after the messages are loaded, because only groups that have messages
                // are offered.
                InitMessageGroups();
                InitSeverities();
                EnableDropDown = true;
            }
            catch (Exception e)
            {
                l.log.Error("NoahMessageViewModel.NoahMessageViewModel: ", e);
            }
        }

        private void OnDeleteMessageCommand(object obj)
        {
            try
            {
                // A null parameter means nothing is selected; the cast below throws for any other
                // type, and the catch logs it.
                if (obj == null) return;
                Noah4MessageModel message = (Noah4MessageModel)obj;

                string title = Text.Get("MiscRes:txtDeleteData");
                string question = Text.Get("NoahMessageRes:tbConfirmDeleteMessage");
                var result = CustomMessageBox.Show(question, title, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Question);

                // The database delete runs first, and the local item is removed only if
                // DeleteMessage returns without throwing.
                if (result == System.Windows.MessageBoxResult.OK)
                {
                    _dbManager.DeleteMessage(message.ID);
                    Messages.Remove(message);
                }
            }
            catch (Exception e)
            {
                l.log.Error("NoahMessageViewModel.OnDeleteMessageCommand: ", e);
            }
        }

        /// <summary>
        /// Copies the record field by field. Both message ids pass through GetText, so the model
        /// holds display text rather than resource ids, while ID keeps the key that deletion needs.
        /// </summary>
        private Noah4MessageModel ConvertMessageModelObject(Noah4Message noah4Message)
        {
            return new Noah4MessageModel()
            {
                ID = noah4Message.ID,
                MessageID = GetText(noah4Message.MessageID),
                MessageGroup = noah4Message.MessageGroup,
                ShortMessageID = GetText(noah4Message.ShortMessageID),
                ReportDateTime = noah4Message.ReportDateTime,
                Severity = noah4Message.Severity
            };
        }

        private string GetText(string resourceId)
        {
            // Looks the resource up under the MessageRes prefix; a bracketed name inside the text
            // is replaced by a setting read from the server config file.
            string value = Text.Get("MessageRes:" + resourceId);
            if (value.Contains("["))
            {
                char[] delimiterChars = { '[', ']' };
                string[] parts = value.Split(delimiterChars);
                // Example: "Used [value] of space" splits on both brackets into "Used ", "value"
                // and " of space", which gives "Used " plus the configured Value plus " of space".
                value = parts[0] + GetValueFromConfig(parts[1]) + parts[2];
            }
            return value;
        }

        private string GetValueFromConfig(string str)
        {
            // The server config file in the shared PRIVEVEX\Noah\ConfigFiles folder is opened
            // again on every call, so each converted message with a placeholder reads it anew.
            string filePath = Path.Combine(
                Environment.GetFolderPath(
                   Environment.SpecialFolder.CommonApplicationData),
                   string.Format(@"PRIVEVEX{0}Noah{0}ConfigFiles{0}{1}",
                       Path.DirectorySeparatorChar,
                       "NoahServerService.exe.config"));

            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap
            {
                ExeConfigFilename = filePath
            };
            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            CommonUtil.AppConfigProcentage section = (CommonUtil.AppConfigProcentage)configuration.Sections["ProcentageSettings"];
            // Only the names "value" and "link" map to a setting of the ProcentageSettings
            // section, and any other name becomes an empty string.
            if (str == "value")
            {
                return section.Value;
            }
            if (str == "link")
            {
                return section.Link;
            }
            return string.Empty;
        }

        private void OnMessageGroupSelectionChangedAction(object obj)
        {
            // Chooses one of four filters from the two selections. None means no restriction on
            // that axis, and None on both removes the filter entirely. The lambdas read the
            // selected values each time the view evaluates them, not the values at the moment of
            // assignment.
            if (SelectedMessageGroup == NoahMessageGroupEnum.None
                && SelectedSeverity == NoahMessageSeverityEnum.None)
            {
                MessagesCollection.Filter = null;
            }
            else if (SelectedMessageGroup != NoahMessageGroupEnum.None
                     && SelectedSeverity != NoahMessageSeverityEnum.None)
            {
                // The severity choice works as a threshold: Severe keeps Severe and Critical, Info
                // keeps Info, Severe and Critical, and any other choice except None keeps Critical
                // only. The group must match as well. Example: group A with Severe keeps an A
                // message of Critical severity but drops an A message of Info severity.
                MessagesCollection.Filter = item => SelectedSeverity == NoahMessageSeverityEnum.Severe
                ? (((Noah4MessageModel)item).MessageGroup == (int)SelectedMessageGroup && (((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Severe || ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Critical))
                : SelectedSeverity == NoahMessageSeverityEnum.Info
                ? (((Noah4MessageModel)item).MessageGroup == (int)SelectedMessageGroup && (((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Severe || ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Critical || ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Info))
                : (((Noah4MessageModel)item).MessageGroup == (int)SelectedMessageGroup && ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Critical);
            }
            else if (SelectedMessageGroup == NoahMessageGroupEnum.None
                     && SelectedSeverity != NoahMessageSeverityEnum.None)
            {
                // Uses the same severity rules as above, with no group check.
                MessagesCollection.Filter = item => SelectedSeverity == NoahMessageSeverityEnum.Severe
                ? (((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Severe || ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Critical)
                : SelectedSeverity == NoahMessageSeverityEnum.Info
                ? (((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Severe || ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Critical || ((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Info)
                : (((Noah4MessageModel)item).Severity == (int)NoahMessageSeverityEnum.Critical);
            }
            else if (SelectedMessageGroup != NoahMessageGroupEnum.None
                     && SelectedSeverity == NoahMessageSeverityEnum.None)
            {
                // Compares only the group, so every severity passes.
                MessagesCollection.Filter = item => ((Noah4MessageModel)item).MessageGroup == (int)SelectedMessageGroup;
            }
        }

        private void OnBusinessApiOnBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            // Handles only GPDP send events and ignores every other event type.
            switch ((BusinessAPI.NOAHEventType)arg.EventType)
            {
                case BusinessAPI.NOAHEventType.GPDP_SENDEVENT:
                    OnGPDPEventReceived(arg);
                    break;
            }
        }

        private void OnGPDPEventReceived(IBusinessAPIEventArg arg)
        {
            try
            {
                // Event data that is not a Noah4Notification, and any notification type other than
                // the three below, produce nothing.
                Noah4Notification data = arg.CustomEventData as Noah4Notification;
                if (data != null)
                {                   
                    switch (data.NotificationType)
                    {
                        case Noah4NotificationTypeEnum.MessageIssueResolved:
                            // These boxes only report the id; Messages is not updated here.
                            CustomMessageBox.Show(string.Format("Message with ID:{0}  resolved ", data.MessageID));
                            break;
                        case Noah4NotificationTypeEnum.MessageAdded:
                            CustomMessageBox.Show(string.Format("Message with ID:{0}  added", data.MessageID));
                            break;
                        case Noah4NotificationTypeEnum.MessageDeleted:
                            CustomMessageBox.Show(string.Format("Message with ID:{0}  deleted", data.MessageID));
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                l.log.Error("NoahMessageViewModel.OnGPDPEventReceived: ", e);
            }
        }

        private void InitSeverities()
        {
            // Offers every severity value, including None, and selects the first value in enum
            // order.
            Severities = new ObservableCollection<NoahMessageSeverityEnum>();
            foreach (NoahMessageSeverityEnum value in Enum.GetValues(typeof(NoahMessageSeverityEnum)))
            {
                Severities.Add(value);
            }
            SelectedSeverity = Severities[0];
        }

        private void InitMessageGroups()
        {
            MessageGroups = new ObservableCollection<NoahMessageGroupEnum>();
            foreach (NoahMessageGroupEnum value in Enum.GetValues(typeof(NoahMessageGroupEnum)))
            {
                // A group is listed when at least one loaded message carries its number. None is
                // always listed, which gives the choice that removes the group filter.
                var group = Messages.Where(m => m.MessageGroup == (int)value).FirstOrDefault();
                if (group != null || value == NoahMessageGroupEnum.None)
                {
                    MessageGroups.Add(value);
                }
            }
            // Selects the first listed group, which is the earliest listed one in enum order.
            if (MessageGroups.Count >= 1)
            {
                SelectedMessageGroup = MessageGroups[0];
            }
        }
    }
}
