/*
 * Builds the main window's view model from the business server, the patient manager and a style
 * object. It reads the logged-in user's rights, creates the status bar and patient list view
 * models, shares one view, style and rights object with them, and subscribes to server events.
 * Patient-update notifications only set a flag under a lock, and a 30-second timer claims that
 * flag and refreshes the list on the dispatcher, while import notifications refresh it at once.
 * When the list reports a new active patient, the patient is read again by ID and the status bar
 * is updated. Then either the server's current patient is set, PatientSelected is raised, or the
 * list's window is closed with DialogResult true.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.Common;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using NoahSystemCS_SharedLib;
using BusinessSystemExternalControlsLibrary.Controls;
using System.Threading;
using log4net;
using PRIVEVEX.Noah.CommonUtil;

using PatientManagerGUI;
using Privevex.Noah.EQATECLog;

namespace PatientManagerGUI.ViewModel
{
    public delegate void PatientSelectedDelegate(object sender, PatientSelectedEventArgs args);

    /// <summary>
    /// As a DependencyObject, the instance belongs to the thread that created it, so its dependency
    /// properties must be read and written on that thread; the Dispatcher calls below move work
    /// there.
    /// </summary>
    public class MainWindowViewModel: DependencyObject
    {
        #region Member variables
        /// <summary>
        /// Created in InitializeNoah with a 30000 ms interval and no synchronizing object, so
        /// Elapsed runs on a thread-pool thread.
        /// </summary>
        private System.Timers.Timer PatientListUpdateEvent;

        #region CallBack
        /// <summary>
        /// Raised on the dispatcher with the new patient ID, only when the direct server path in
        /// OnActivePatientChanged is not taken.
        /// </summary>
        public event PatientSelectedDelegate PatientSelected;
        #endregion

        private PatientManagerServer.PatientManager _patientManager;
        private Privevex.Noah.BusinessAPI.BusinessAPI _businessServer;
        private UserManager.UserManager _userManager;
        /// <summary>
        /// One instance, filled by SetUserRights and handed to the patient list, so the list binds
        /// to the same rights object.
        /// </summary>
        private BindableUserRights _noahUserRights;

        private CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration _patientListFieldsSetupConfiguration;

        #endregion

        #region Public Fields
        /// <summary>
        /// The same ViewProperties instance is given to the status bar and the patient list, so
        /// view switches made through one are seen by the others.
        /// </summary>
        public CommonControlsLibrary.Model.ViewProperties View
        {
            get;
            set;
        }

        public CommonControlsLibrary.Model.PatientManagerStyleProperties StyleProperties
        {
            get;
            set;
        }

        public PatientManagerControlsLibrary.ViewModel.StatusBarControlViewModel _StatusBarControlViewModel
        {
            get;
            set;
        }

        public PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel _PatientListControlViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Dependency property with a default of null; it must be accessed on the thread that owns
        /// this object.
        /// </summary>
        public object ActivePatient
        {
            get
            {
                return (object)GetValue(ActivePatientProperty);
            }
            set
            {
                SetValue(ActivePatientProperty, value);
            }
        }

        /// <summary>
        /// Dependency property with a default of false; StartStopProgressBar changes it through the
        /// dispatcher.
        /// </summary>
        public bool IsProcessing
        {
            get
            {
                return (bool)GetValue(IsProcessingProperty);
            }
            set
            {
                SetValue(IsProcessingProperty, value);
            }
        }

        public static readonly DependencyProperty ActivePatientProperty = DependencyProperty.Register("ActivePatient", typeof(object), typeof(MainWindowViewModel), new UIPropertyMetadata(null));
        public static readonly DependencyProperty IsProcessingProperty = DependencyProperty.Register("IsProcessing", typeof(Boolean),typeof(MainWindowViewModel),new UIPropertyMetadata(false));

        /// <summary>
        /// Set by patient-update notifications and cleared either by the timer when it claims a
        /// refresh or by import notifications that refresh at once; every access goes through the
        /// lock on the object below.
        /// </summary>
        private bool bPatientListShouldUpdate;
        private object bPatientListShouldUpdateLock = new object();

        #endregion

        #region Constructors
        /// <summary>
        /// Runs no initialization, so the server, managers, view models and timer all stay null.
        /// </summary>
        public MainWindowViewModel()
        {
        }

        /// <summary>
        /// Any exception from InitializeNoah is logged there and rethrown, so a failed setup fails
        /// construction.
        /// </summary>
        public MainWindowViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, PatientManagerServer.PatientManager patientManager, CommonControlsLibrary.Model.PatientManagerStyleProperties styleProperties)
        {
            InitializeNoah(businessServer, patientManager, styleProperties);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Order matters: the user is read before rights are set, the rights and status bar exist
        /// before the patient list receives them, and the count and search handlers are attached
        /// before Init. The timer starts last, so Elapsed cannot run before the list view model
        /// exists.
        /// </summary>
        private void InitializeNoah(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, PatientManagerServer.PatientManager patientManager,
            CommonControlsLibrary.Model.PatientManagerStyleProperties styleProperties)
        {
            try
            {
                // Set Member variables
                _businessServer = businessServer;

                _patientManager = patientManager;                

                View = new CommonControlsLibrary.Model.ViewProperties();

                //To Use with Advaned Serach Control
                View.IsBusinessSystemMode = false;
                // Patient-manager mode rather than business-system mode, which the advanced search
                // control uses to decide what it shows.
                View.IsPatientManagerMode = true;
                // Set 'Select All Patients' radio button as checked.
                // If isBusinessSystemMode = true, then this radio will be hidden anyway.
                View.IsShowAllPatientsChecked = true;

                StyleProperties = styleProperties;

                // Create all necessary isolated isntances.

                _userManager = new UserManager.UserManager(_businessServer);
                // Get access-rights for the user
                UserManager.User user = _userManager.GetUser(_businessServer.CurrentUser.UserID);

                _noahUserRights = new BindableUserRights();
                // Fills _noahUserRights from the role of the user just read; it must run before
                // the rights object is passed to the list.
                SetUserRights(user);

                _patientListFieldsSetupConfiguration = new CommonControlsLibrary.Implementation.PatientListFieldsSetupConfiguration(_businessServer);

                // From here on, server events reach OnNoahBusinessAPIEvent.
                _businessServer.BusinessAPIEvent += new Privevex.Noah.BusinessAPI.BusinessAPIEventDelegate(OnNoahBusinessAPIEvent);

                // SubView Model Steup goes here...
                string userName = user.UserName;
                string serverLocation = _businessServer.ServerLocation;
                // Compared after trimming and lowercasing, so " LocalHost " is also shown as the
                // local machine name.
                if (serverLocation.Trim().ToLower().CompareTo("localhost") == 0)
                { //change localhost to localmachinename                
                    serverLocation = System.Environment.MachineName;
                }

                // With no current patient, the localized no-active-patient text is shown;
                // otherwise "FirstName LastName". SetStatusBar later writes the name as "LastName,
                // FirstName".
                string activePatientName = _businessServer.CurrentPatient == null ?
                        DefaultConfigurationData.GetResourceByName("MiscRes:tbNoActivePatient") :
                        ((Privevex.Noah.Common.Patient)_businessServer.CurrentPatient).FirstName + " " + ((Privevex.Noah.Common.Patient)_businessServer.CurrentPatient).LastName;

                // Get total number of patients
                Noah4GetPatients patCount = new Noah4GetPatients();
                // SkipSendEvent is set on the count query. DatabaseCommandHandler returns whatever
                // object the server leaves in the ref argument, and Convert.ToInt32 needs that
                // object to be a number or numeric text, for example 42 or "42", which gives "42"
                // on the status bar.
                int totalNumPatients = Convert.ToInt32(DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientsCount, Data = patCount, SkipSendEvent = true }));

                _StatusBarControlViewModel = new PatientManagerControlsLibrary.ViewModel.StatusBarControlViewModel
                {
                    UserName = userName,
                    ServerName = serverLocation,
                    PatientName = activePatientName,
                    NumberOfPatients = totalNumPatients.ToString(),
                    View = View,
                    StyleProperties = StyleProperties
                };



                // Created only after the status bar, because its count and search events update
                // that view model.
                _PatientListControlViewModel = new PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel(_businessServer, _patientListFieldsSetupConfiguration);

                // Add delegate to know if the number of patients changed.
                _PatientListControlViewModel.NumberOfPatiensChangedEvent += new PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.NumberOfPatientsChanged(_PatientListControlViewModel_NumberOfPatiensChangedEvent);
                // Add delegate to know if search is active
                _PatientListControlViewModel.IsSearchingChangedEvent += new PatientManagerControlsLibrary.ViewModel.PatientListControlViewModel.IsSearchingChanged(_IsSearchingChanged);


                _PatientListControlViewModel.StyleProperties = styleProperties;
                _PatientListControlViewModel.NoahUserRights = _noahUserRights;
                _PatientListControlViewModel.View = View;


                // The advanced search gets the names of all users from the user manager.
                _PatientListControlViewModel.AdvancedSearchControlViewModel = new CommonControlsLibrary.ViewModel.AdvancedSearchControlViewModel(_businessServer, _userManager.GetAllUserNames());


                // Uses the static client ID kept on App.
                _PatientListControlViewModel.Init(_patientManager, App.CurrentClientID);

                _PatientListControlViewModel.ActivePatientChanged += new PMActivePatientChanged(OnActivePatientChangedEventHandler);


                View.IsCheckedMixedView = true;
                View.IsCheckedNormalListView = true;

                // Every 30 s the flag is checked, so bursts of patient updates within one interval
                // cause a single list refresh.
                PatientListUpdateEvent = new System.Timers.Timer(30000);
                PatientListUpdateEvent.Elapsed += new System.Timers.ElapsedEventHandler(PatientListUpdateEvent_Elapsed);
                PatientListUpdateEvent.Start();

                LogHelper.log.DebugFormat($"InitializeNoah Leave");
            }
            catch (Exception e)
            {
                LogHelper.log.Error("PatientManagerGUI.ViewModel.MainWindowViewModel.InitializeNoah() " + e);
                // Rethrown after logging, so the caller sees the setup failure.
                throw;
            }
        }

        void _PatientListControlViewModel_NumberOfPatiensChangedEvent(object sender)
        {
            // The event carries the count in sender; if it is not a string, "as" yields null and
            // the shown count is cleared.
            _StatusBarControlViewModel.NumberOfPatients = sender as string;
        }

        void _IsSearchingChanged(object sender)
        {
            // Sender is unboxed as a bool, which throws if it holds anything else; true shows the
            // patient count in the list, false hides it.
            if ((bool)sender)
            {
                _StatusBarControlViewModel.ShowPatientsInList = Visibility.Visible;
            }
            else
            {
                _StatusBarControlViewModel.ShowPatientsInList = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Passes the given command on to the patient object and checks the return value.
        /// </summary>
        /// <param name="cmd">The command to be handled.</param>
        /// <returns>A object per case.
        /// Use a type switch to query the result based on the 'Noah4SystemCommand.Command' property value.</returns>
        private object DatabaseCommandHandler(object cmd)
        {
            // Without a server, this throws ApplicationException instead of returning.
            if (this._businessServer != null)
            {
                Object cmdCopy = cmd;
                // The command is passed by ref, and the caller gets back whatever object the
                // server leaves in it.
                this._businessServer.HandleNoahDataWrapper(ref cmdCopy);

                return cmdCopy;
            }
            else
                throw new System.ApplicationException("BusinessAPI object not set in PatientManager");
        }

        private void PatientListUpdateEvent_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            bool found = false;
            // The flag is claimed and cleared inside the lock, so a notification that arrives
            // during the refresh sets it again and is picked up on the next tick.
            lock (bPatientListShouldUpdateLock)
            {
                if (bPatientListShouldUpdate)
                {
                    bPatientListShouldUpdate = false;
                    found = true;
                }
            }

            if (found)
            {
                // Stops further Elapsed events while the refresh is handed to the dispatcher; the
                // finally block re-enables the timer even if the hand-off throws, and that
                // exception is only logged.
                PatientListUpdateEvent.Enabled = false;
                try
                {
                    this.Dispatcher.InvokeIfRequired(() =>
                    {
                        _PatientListControlViewModel.OnListViewCollectionChanged();
                    }, DispatcherPriority.Normal);
                }
                catch (Exception ex)
                {
                    LogHelper.log.Error("PatientManagerGUI.ViewModel.MainWindowViewModel::PatientListUpdateEvent_Elapsed", ex);
                }
                finally
                {
                    PatientListUpdateEvent.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Sets the rights for the user
        /// </summary>
        ///
        private void SetUserRights(UserManager.User user)
        {
            // Rights the view shows as controls map to Visible or Collapsed, the others to bool; a
            // missing right gives Collapsed or false. An exception is logged and leaves the rights
            // set so far in place.
            try
            {
                _noahUserRights.SetUserPassword = user.Role.HasRight(UserRights.SetUserPassword);
                _noahUserRights.ImpExpNativeNoahFormat = user.Role.HasRight(UserRights.ImpExpNativeNoahFormat);
                _noahUserRights.ImpExpOtherFormat = user.Role.HasRight(UserRights.ImpExpOtherFormat);
                _noahUserRights.DeleteData = user.Role.HasRight(UserRights.DeleteData) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.PrintClientDemographicData = user.Role.HasRight(UserRights.PrintClientDemographicData) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.ViewNoahRelatedActions = user.Role.HasRight(UserRights.ViewNoahRelatedActions);
                _noahUserRights.PrintNoahRelatedActions = user.Role.HasRight(UserRights.PrintNoahRelatedActions) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.InstUInstModules = user.Role.HasRight(UserRights.InstUInstModules) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.DBAdm = user.Role.HasRight(UserRights.DBAdm) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.SetupClientDemographicData = user.Role.HasRight(UserRights.SetupClientDemographicData) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.ViewActivityLogFile = user.Role.HasRight(UserRights.ViewActivityLogFile) ? Visibility.Visible : Visibility.Collapsed;
                _noahUserRights.SetupClientDemographicData = user.Role.HasRight(UserRights.SetupClientDemographicData) ? Visibility.Visible : Visibility.Collapsed;
            }
            catch (System.Exception e)
            {
                LogHelper.log.Error("PatientBrowser.ViewModelMainWindowViewModel.SetUserRights() " + e);
            }
        }

        public void OnNoahBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            // Changed-patient events go to OnPatientChanged and GPDP events to
            // OnGPDPEventReceived; the listed case, installation, patient, examination and
            // treatment events are accepted without action, and any other type is only logged.
            switch (arg.EventType)
            {
                case BusinessAPI.NOAHEventType.EventTypeChangedPatient:
                    // Get the patient and set the current patient to this patient in the patient list if it exists.
                    OnPatientChanged(arg);
                    break;

                case BusinessAPI.NOAHEventType.GPDP_SENDEVENT:
                    // Flag for list update
                    OnGPDPEventReceived(arg);

                    break;

                case BusinessAPI.NOAHEventType.CaseChanged:                
                case BusinessAPI.NOAHEventType.InstallationChanged:
                    //Accept Patient Row Add or Delete
                case BusinessAPI.NOAHEventType.EventTypeNewPatientCreated:
                case BusinessAPI.NOAHEventType.EventTypeRemovingPatient:
                case BusinessAPI.NOAHEventType.ExaminationChanged:
                case BusinessAPI.NOAHEventType.TreatmentChanged:
                    break;

                default:
                    LogHelper.log.Debug("PatientManagerGUI.ViewModel.MainWindowViewModel.OnNoahBusinessAPIEvent(): Unknown event type for PatientManagerGUI :" + arg.EventType);
                    break;
            }
        }

        /// <summary >
        /// A GPDP event was received.
        /// </summary>
        private void OnGPDPEventReceived(IBusinessAPIEventArg arg)
        {
            try
            {
                // Data of any other type gives null and is only logged.
                Noah4Notification notification = arg.CustomEventData as Noah4Notification;

                if (notification != null)
                {                    
                    LogHelper.log.DebugFormat($"PatientManagerGUI.ViewModel.MainWindowViewModel::OnGPDPEventReceived({notification.NotificationType}):");
                    switch (notification.NotificationType)
                    {
                        case Noah4NotificationTypeEnum.PatientUpdated:
                        case Noah4NotificationTypeEnum.HyperlinkUpdate_AddOrDelete:
                        case Noah4NotificationTypeEnum.HyperlinkUpdate_Add:
                            // Only marks the list for refresh; the timer does the work within 30
                            // s.
                            lock (bPatientListShouldUpdateLock)
                            {
                                bPatientListShouldUpdate = true;
                            }
                            break;
                        case Noah4NotificationTypeEnum.NewAcquisitionImported:
                        case Noah4NotificationTypeEnum.NewExaminationImported:
                        case Noah4NotificationTypeEnum.NewTreatmentImported:
                            {
                                lock (bPatientListShouldUpdateLock)
                                {
                                    // The flag is cleared because the refresh posted just below
                                    // also covers any pending update.
                                    bPatientListShouldUpdate = false;
                                }
                                this.Dispatcher.InvokeIfRequired(() =>
                                {
                                    _PatientListControlViewModel.OnListViewCollectionChanged();
                                }, DispatcherPriority.Normal);
                                break;
                            }
                        default:
                            LogHelper.log.DebugFormat("Unknown CustomEvent.NotificationType received {0}", notification.NotificationType);
                            break;
                    }
                }
                else
                {
                    // Unknown event data, take a closer look. The notification object has changed type.
                    LogHelper.log.DebugFormat("Unknown CustomEventData parameter received");
                }
            }
            catch (System.Exception e)
            {
                LogHelper.log.Error("PatientManagerGUI.ViewModel.MainWindowViewModel::OnGPDPEventReceived() " + e);
                // Rethrown after logging, so the exception goes back to the code that raised the
                // server event.
                throw;
            }
        }

        private void OnPatientChanged(IBusinessAPIEventArg arg)
        {
        }
        /// <summary>
        /// Emits SelectedPatietEvent from the MainWindowViewModelV
        /// </summary>
        /// <param name="sender">PatientListControlViewModel</param>
        /// <param name="args">PatientManagerEventArgs</param>
        private void OnActivePatientChangedEventHandler(object sender, PatientManagerEventArgs args)
        {
            try
            {
                // A null ActivePatient is ignored.
                if (args.ActivePatient != null)
                {
                    //To Emit SelectedPatiendEvent
                    OnActivePatientChanged(args.ActivePatient);
                }
            }
            catch (Exception e)
            {
                LogHelper.log.Debug("PatientManagerGUI.ViewModel.MainWindowViewModel.OnActivePatientChangedEventHandler():" + e);
                throw;
            }
        }

        private void StartStopProgressBar(bool isAnimate)
        {
            // The property is set through the dispatcher because this dependency property belongs
            // to the creating thread.
            this.Dispatcher.InvokeIfRequired(() =>
            {
                this.IsProcessing = isAnimate;
            }, DispatcherPriority.DataBind);
        }

        private void SetStatusBar(PatientManagerEventArgs args)
        {
            // A null patient or ID 0 shows the no-active-patient text; otherwise LastName X and
            // FirstName Y give "X, Y".
            _StatusBarControlViewModel.PatientName =
                        args.ActivePatient == null || args.ActivePatient.ID == 0 ?
                        DefaultConfigurationData.GetResourceByName("MiscRes:tbNoActivePatient") :
                        string.Format("{0}, {1}", args.ActivePatient.LastName, args.ActivePatient.FirstName);
        }

        /// <summary>
        /// Called when the active patient id changed.
        /// </summary>
        /// <param name="param">The patient data.</param>
        public void OnActivePatientChanged(object param)
        {
            try
            {
                // A param that is not a BusinessSystemExternalControlsLibrary.Patient makes the
                // cast below throw, which is caught and logged.
                if (param == null)
                {
                    return;
                }
                // Set new patient ID
                int newPatientID = ((BusinessSystemExternalControlsLibrary.Patient)param).ID;

                // Now, get that pationet from the database instead
                BusinessSystemExternalControlsLibrary.Patient pmPatient = new BusinessSystemExternalControlsLibrary.Patient();
                // The patient is read again by ID into a new object, and that copy fills the
                // status bar.
                _patientManager.GetPatient(newPatientID, ref pmPatient);

                this.Dispatcher.InvokeIfRequired(() =>
                {
                    SetStatusBar(new PatientManagerEventArgs(pmPatient));

                    // ID 0 clears the status bar name and then stops.
                    if (newPatientID == 0)
                        return;

                    // On a desktop start outside a callback, the patient is made current on the
                    // server directly, and both outcomes return without raising PatientSelected or
                    // closing the window.
                    if (!GlobalAppSettings.IsLaunchedFromNoah && !GlobalAppSettings.IsCalledFromCallbackFunction)
                    {
                        // 2022/05/26 added to check if patient is already in use
                        int lockingUserId = 0;
                        // False means another party holds the patient; lockingUserId 0 means a
                        // module holds it, and otherwise it names the user, whose name is
                        // formatted into the error text.
                        var result = _businessServer.SetCurrentPatientID(newPatientID, out lockingUserId);
                        if (!result)
                        {
                            // patient is locked
                            int messageId;
                            string messageTitleId, messageText, title;

                            string message;

                            if (lockingUserId == 0)
                            {
                                Text.GetError("tbPatientLockedByModule", out messageId, out messageTitleId, out messageText, EQATECLog.Noah4ErrorLog);
                                // The message starts with the error ID, for example ID 17 and text
                                // T give "17 T".
                                message = $"{messageId} {messageText}";
                            }
                            else
                            {
                                Text.GetError("tbPatientLockedByUser", out messageId, out messageTitleId, out messageText, EQATECLog.Noah4ErrorLog);
                                string userName = GetUserName(lockingUserId);
                                message = $"{messageId} {string.Format(messageText, userName)}";
                            }

                            title = "Noah 4 - " + messageTitleId;

                            CustomMessageBox.Show(message,
                                              title,
                                              MessageBoxButton.OK, MessageBoxImage.Error);

                            LogHelper.log.Error("PatientBrowser.ViewModelMainWindowViewModel::OnActivePatientChanged() " + message);
                            return;
                        }
                        return;
                    }

                    // No CallBack or CallBack function is not define

                    // Now set it			    								
                    if (PatientSelected == null || PatientSelected.GetInvocationList().Length == 0)
                    {
                        _PatientListControlViewModel._Window.DialogResult = true;
                        return;
                    }

                    // Raised on the dispatcher thread with the new patient ID.
                    PatientSelected(this, new PatientSelectedEventArgs() { PatientId = newPatientID });
                }, DispatcherPriority.DataBind);
            }
            catch (Exception ex)
            {
                LogHelper.log.Error("PatientManagerGUI.ViewModel.MainWindowViewModel::OnActivePatientChanged() " + ex);
            }
        }

        private string GetUserName(int userID)
        {
            string userName = string.Empty;
            // IDs of zero or below give an empty string without asking the user manager.
            if (userID > 0)
            {
                UserManager.User user = _userManager.GetUser(userID);
                userName = user.UserName;
            }
            return userName;
        }
        #endregion
    }
}
