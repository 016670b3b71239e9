/*
 * Drives a login dialog: it loads saved server profiles, connects the business API to the chosen
 * server, validates initials and password, forces password changes on first login or expiry, and
 * then raises RaiseUserLoginCloseEvent or closes the bound window. The OK command starts a thread
 * that marshals the whole login back onto the application dispatcher, so its property changes and
 * dialogs run on the UI thread. Failures are sorted by exception type into a Message text and
 * flags that choose which recovery button shows. The update flows share _mWorker, _Window and
 * _Updatefile, and the module flow reruns OnOkCommand once its worker completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using System.Windows;
using System.Windows.Threading;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Controls;
using System.Threading;
using NoahDataInterfaces;
using log4net;
using Privevex.Noah.BusinessAPI;
using PRIVEVEX.Noah.CommonUtil;
using CoreUtil;
using NoahSystemCS_SharedLib;
using CommonControlsLibrary;
using CommonControlsLibrary.ViewModel;
using Privevex.Noah.Common;
using System.ComponentModel;
using System.Diagnostics;

namespace UserManager.ViewModel
{
    /// <summary>
    /// View model for the login window. Each public property backed by a private field raises
    /// OnPropertyChanged only when the value actually changes. ModuleCollection is the exception:
    /// it raises the event on every set.
    /// </summary>
    public class UserLoginControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Shared log4net logger. Many catch blocks below log and swallow the exception instead of
        /// rethrowing it, so this log is often the only record of a failure.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(UserLoginControlViewModel));

        private Privevex.Noah.BusinessAPI.BusinessAPI _businessApi = null;
        /// <summary>
        /// True when the caller had already initialized the business API. In that case OnOkCommand
        /// skips Initialize, and a failed login does not Dispose the API.
        /// </summary>
        private bool _InitCalledBusinessApi = false;
        private UserManager _userManager = null;
        private BusinessSystemSettings _businessSystemSettings = null;
        /// <summary>
        /// Callback object passed to _businessApi.Initialize on each OK press that initializes the
        /// API.
        /// </summary>
        private IBSCallBack _bsCallBack = null;
        /// <summary>
        /// Bit flags. The constructor enables the profile selector when the NoahClient or NoahCaT
        /// bit is set, and the same value is passed on to Initialize.
        /// </summary>
        private NoahAppType _appType;

        /// <summary>
        /// Backing list for ServerProfiles. It is indexed by SelectedServerProfileIndex in the
        /// constructor, and again after a successful login, when the login-system flag is written
        /// back into the chosen profile.
        /// </summary>
        private List<ServerProfile> _serverProfiles = null;
        /// <summary>
        /// Login policy read from the user manager on each OK press: whether the login system is
        /// on, whether first logins must change their password, password expiry, and the
        /// bad-attempt count that closes the dialog.
        /// </summary>
        private LoginSystemInf _loginSystemInf = null;

        private ServerProfile _selectedServerProfile = null;
        private Visibility _isProgressBarVisible;
        private Visibility _isWindowVisible;
        private Visibility _isCreateNewProfileButtonVisible;
        private Visibility _isLicenseUpgradeButtonVisible;
        private Visibility _isUpdateNoahSoftwareVisible;
        private Visibility _isUpdateNoahModulesSoftwareVisible;
        private ThreadSafeObservableCollection<InstallModule> _ModuleCollection = null;
        private bool _isOkButtonEnabled;
        private bool _isCancelButtonEnabled;
        private bool _isSearching;
        private string _userInitials;
        private string _userPassword;
        private string _message;

        private string _progressBarDesc;
        private bool _isServerProfilesEnabled;
        /// <summary>
        /// Whether passwords are checked at all. It starts from the selected profile's stored flag,
        /// is replaced by the server's policy during login, and is saved back into the profile
        /// after success. IsPasswordEnabled mirrors it.
        /// </summary>
        private bool _isLoggingSystemEnabled;
        private bool _isPasswordEnabled;
        private double _progressBarValue;
        private int _selectedServerProfileIndex;
        /// <summary>
        /// Count of failed validations over this view model's lifetime. It is only ever
        /// incremented, so it keeps accumulating across profile switches and retries.
        /// </summary>
        private int _logonAttempts = 0;
        /// <summary>
        /// Path filled in by the NoahSoftwareUpdateAPI download calls through a ref argument. The
        /// software-update completion handler starts it as a process, and the module worker starts
        /// it once per installed row.
        /// </summary>
        private string _Updatefile = string.Empty;
        /// <summary>
        /// Worker of whichever update flow started last. Each update command replaces it, and it is
        /// passed to NoahSoftwareUpdateAPI.Initialize together with the server name and port.
        /// </summary>
        private BackgroundWorker _mWorker = null;
        /// <summary>
        /// Set once module updates are found or handled. On any later OK pass it skips both
        /// Initialize and the module scan, which is what lets the rerun of OnOkCommand after the
        /// download finish the login.
        /// </summary>
        private bool _isModuleReadyForDownLoad = false;

        /// <summary>
        /// Window captured by the update commands. The worker completion handlers receive no
        /// window, so they use this one to rerun OnOkCommand or to close the dialog.
        /// </summary>
        private Window _Window = null;
        // Create commands
        private ICommand _updateAction;
        private ICommand _okCommand;
        private ICommand _cancelCommand;
        private ICommand _createNewProfileCommand;
        private ICommand _licenseUpgradeCommand;
        private ICommand _updateNoahSoftwareCommand;
        private ICommand _updateNoahSoftwareModulesCommand;
        private ICommand _serverProfileSelectionChanged;


        public Visibility IsCreateNewProfileButtonVisible
        {
            get
            {
                return this._isCreateNewProfileButtonVisible;
            }
            set
            {
                if (this._isCreateNewProfileButtonVisible != value)
                {
                    this._isCreateNewProfileButtonVisible = value;
                    OnPropertyChanged("IsCreateNewProfileButtonVisible");
                }
            }
        }

        public Visibility IsLicenseUpgradeButtonVisible
        {
            get
            {
                return this._isLicenseUpgradeButtonVisible;
            }
            set
            {
                if (this._isLicenseUpgradeButtonVisible != value)
                {
                    this._isLicenseUpgradeButtonVisible = value;
                    OnPropertyChanged("IsLicenseUpgradeButtonVisible");
                }
            }
        }

        /// <summary>
        /// Source of ServerName and PortNo for every connection attempt, and of ProfileName in the
        /// connection error text. Changing it clears any shown error through ResetMessage before
        /// the new value is stored.
        /// </summary>
        public ServerProfile SelectedServerProfile
        {
            get
            {
                return this._selectedServerProfile;
            }
            set
            {
                if (this._selectedServerProfile != value)
                {
                    ResetMessage();
                    this._selectedServerProfile = value;
                    OnPropertyChanged("SelectedServerProfile");
                }
            }
        }

        /// <summary>
        /// Index into ServerProfiles. LoadProfiles falls back to 0 when the last used profile is
        /// not found. The code that reads _serverProfiles by this index assumes it is in range.
        /// </summary>
        public int SelectedServerProfileIndex
        {
            get
            {
                return this._selectedServerProfileIndex;
            }
            set
            {
                if (this._selectedServerProfileIndex != value)
                {
                    this._selectedServerProfileIndex = value;
                    OnPropertyChanged("SelectedServerProfileIndex");
                }
            }
        }

        /// <summary>
        /// Replaced wholesale by LoadProfiles. The inequality test compares references, so a
        /// freshly loaded list always raises a change even when its contents are the same.
        /// </summary>
        public List<ServerProfile> ServerProfiles
        {
            get
            {
                return this._serverProfiles;
            }
            set
            {
                if (this._serverProfiles != value)
                {
                    this._serverProfiles = value;
                    OnPropertyChanged("ServerProfiles");
                }
            }
        }
        /// <summary>
        /// Id of the validated user, assigned in OnOkCommand before the password checks. It stays 0
        /// until then, and 0 is the value ShowHipaaLogError passes when it runs from the
        /// constructor.
        /// </summary>
        public int UserID
        {
            get;
            private set;
        }

        /// <summary>
        /// Prefilled from the saved user name in the constructor, and saved back through
        /// UpdateUserName after a successful login.
        /// </summary>
        public string UserInitials
        {
            get
            {
                return this._userInitials;
            }
            set
            {
                if (this._userInitials != value)
                {
                    ResetMessage();
                    this._userInitials = value;
                    OnPropertyChanged("UserInitials");
                }
            }
        }

        /// <summary>
        /// Passed unchanged to ValidateUser. When the login system is off, IsPasswordEnabled goes
        /// false, but whatever value is held here is still passed along.
        /// </summary>
        public string UserPassword
        {
            get
            {
                return this._userPassword;
            }
            set
            {
                if (this._userPassword != value)
                {
                    ResetMessage();
                    this._userPassword = value;
                    OnPropertyChanged("UserPassword");
                }
            }
        }

        /// <summary>
        /// Error or status text. ResetMessage clears it whenever the profile, initials or password
        /// change, and each catch in OnOkCommand overwrites it.
        /// </summary>
        public string Message
        {
            get
            {
                return this._message;
            }
            set
            {
                if (this._message != value)
                {
                    this._message = value;
                    OnPropertyChanged("Message");
                }
            }
        }
         
        public Visibility IsProgressBarVisible
        {
            get
            {
                return this._isProgressBarVisible;
            }
            set
            {
                if (this._isProgressBarVisible != value)
                {
                    this._isProgressBarVisible = value;
                    OnPropertyChanged("IsProgressBarVisible");
                }
            }
        }

        /// <summary>
        /// A fraction from 0 to 1, not a percentage. OnOkCommand sets 0.2 and then 0.6, and both
        /// progress handlers divide ProgressPercentage by 100.
        /// </summary>
        public double ProgressBarValue
        {
            get
            {
                return this._progressBarValue;
            }
            set
            {
                if (this._progressBarValue != value)
                {
                    this._progressBarValue = value;
                    OnPropertyChanged("ProgressBarValue");
                }
            }
        }

        public string ProgressBarDesc
        {
            get
            {
                return this._progressBarDesc;
            }
            set
            {
                if (this._progressBarDesc != value)
                {
                    this._progressBarDesc = value;
                    OnPropertyChanged("ProgressBarDesc");
                }
            }
        }

        /// <summary>
        /// Set to Visible in the constructor and not changed anywhere else in this class.
        /// </summary>
        public Visibility IsWindowVisible
        {
            get
            {
                return this._isWindowVisible;
            }
            set
            {
                if (this._isWindowVisible != value)
                {
                    this._isWindowVisible = value;
                    OnPropertyChanged("IsWindowVisible");
                }
            }
        }

        public bool IsServerProfilesEnabled
        {
            get
            {
                return this._isServerProfilesEnabled;
            }
            set
            {
                if (this._isServerProfilesEnabled != value)
                {
                    this._isServerProfilesEnabled = value;
                    OnPropertyChanged("IsServerProfilesEnabled");
                }
            }
        }

        /// <summary>
        /// Mirrors _isLoggingSystemEnabled, once in the constructor and again whenever the server's
        /// policy differs from the stored flag.
        /// </summary>
        public bool IsPasswordEnabled
        {
            get
            {
                return this._isPasswordEnabled;
            }
            set
            {
                if (this._isPasswordEnabled != value)
                {
                    this._isPasswordEnabled = value;
                    OnPropertyChanged("IsPasswordEnabled");
                }
            }
        }

        public Visibility IsUpdateNoahModulesSoftwareVisible
        {
            get
            {
                return this._isUpdateNoahModulesSoftwareVisible;
            }
            set
            {
                if (this._isUpdateNoahModulesSoftwareVisible != value)
                {
                    this._isUpdateNoahModulesSoftwareVisible = value;
                    OnPropertyChanged("IsUpdateNoahModulesSoftwareVisible");
                }
            }
        }
        public Visibility IsUpdateNoahSoftwareVisible
        {
            get
            {
                return this._isUpdateNoahSoftwareVisible;
            }
            set
            {
                if (this._isUpdateNoahSoftwareVisible != value)
                {
                    this._isUpdateNoahSoftwareVisible = value;
                    OnPropertyChanged("IsUpdateNoahSoftwareVisible");
                }
            }
        }
        /// <summary>
        /// Rows that the module download dialog shows and edits. The setter raises a change on
        /// every assignment, including when the same collection comes back from the dialog.
        /// </summary>
        public ThreadSafeObservableCollection<InstallModule> ModuleCollection
        {
            get
            {
                return this._ModuleCollection;
            }
            set
            {
                this._ModuleCollection = value;
                OnPropertyChanged("ModuleCollection");
            }
        }
        /// <summary>
        /// Disabled by the software-update branch, the default connection-exception branch, the
        /// general failure branch and both update workers. Only the constructor and the
        /// module-pending branch set it back to true.
        /// </summary>
        public bool IsOkButtonEnabled
        {
            get
            {
                return this._isOkButtonEnabled;
            }
            set
            {
                if (this._isOkButtonEnabled != value)
                {
                    this._isOkButtonEnabled = value;
                    OnPropertyChanged("IsOkButtonEnabled");
                }
            }
        }

        /// <summary>
        /// Every branch that changes it sets it to true, except a confirmed module dialog. That
        /// branch disables it until the module worker's DoWork enables it again.
        /// </summary>
        public bool IsCancelButtonEnabled
        {
            get
            {
                return this._isCancelButtonEnabled;
            }
            set
            {
                if (this._isCancelButtonEnabled != value)
                {
                    this._isCancelButtonEnabled = value;
                    OnPropertyChanged("IsCancelButtonEnabled");
                }
            }
        }

        /// <summary>
        /// True while an OK pass runs. It is reset at the end of that pass and by both worker
        /// completion handlers.
        /// </summary>
        public bool IsSearching
        {
            get
            {
                return this._isSearching;
            }
            set
            {
                if (this._isSearching != value)
                {
                    this._isSearching = value;
                    OnPropertyChanged("IsSearching");
                }
            }
        }

        #region ICommand Members

        public ICommand UpdateAction
        {
            get
            {
                if (_updateAction == null)
                    _updateAction = new DelegateCommand<object>(OnUpdateActionInNewThread);
                return _updateAction;
            }
        }


        private void OnUpdateActionInNewThread(object obj)
        {
        }


        /// <summary>
        /// This function ask user Login credentials. 
        /// </summary>
        /// <returns></returns>
        public ICommand OkCommand
        {
            // Created once and cached. Executing it runs OnOkCommandInNewThread, and OnOkCommand
            // reads the parameter with `as Window`, so a parameter that is not a window becomes
            // null.
            get
            {
                if (_okCommand == null)
                    _okCommand = new DelegateCommand<object>(OnOkCommandInNewThread);
                return _okCommand;
            }
        }


        /// <summary>
        /// Lazily created like the other commands. Its parameter is cast straight to Window inside
        /// OnCancelCommand, where a failed cast is only logged.
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelCommand == null)
                    _cancelCommand = new DelegateCommand<object>(OnCancelCommand);
                return _cancelCommand;
            }
        }

        /// <summary>
        /// The parameter is ignored. The handler opens the profile editor and then reloads the
        /// profiles.
        /// </summary>
        public ICommand CreateNewProfileCommand
        {
            get
            {
                if (_createNewProfileCommand == null)
                    _createNewProfileCommand = new DelegateCommand<object>(OnCreateNewProfileCommand);
                return _createNewProfileCommand;
            }
        }

        /// <summary>
        /// The parameter is ignored. The handler only starts the external license upgrade tool.
        /// </summary>
        public ICommand LicenseUpgradeCommand
        {
            get
            {
                if (_licenseUpgradeCommand == null)
                    _licenseUpgradeCommand = new DelegateCommand<object>(OnLicenceUpgradeCommand);
                return _licenseUpgradeCommand;
            }
        }
        
        /// <summary>
        /// The parameter is cast to Window and kept in _Window, because the worker completion
        /// handler later closes that window.
        /// </summary>
        public ICommand UpdateNoahSoftwareCommand
        {
            get
            {
                if (_updateNoahSoftwareCommand == null)
                    _updateNoahSoftwareCommand = new DelegateCommand<object>(OnUpdateNoahSoftwareCommand);
                return _updateNoahSoftwareCommand;
            }
        }
        /// <summary>
        /// Like the software update command, its parameter is cast to Window and stored in _Window
        /// for the completion handler.
        /// </summary>
        public ICommand UpdateNoahSoftwareModulesCommand
        {
            get
            {
                if (_updateNoahSoftwareModulesCommand == null)
                    _updateNoahSoftwareModulesCommand = new DelegateCommand<object>(OnUpdateNoahSoftwareModulesCommand);
                return _updateNoahSoftwareModulesCommand;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// When a handler is attached, a successful login raises this event with the view model as
        /// argument instead of closing the window. A declined module dialog follows the same rule.
        /// </summary>
        public event CloseUserLogin RaiseUserLoginCloseEvent;

        #endregion Events
        #region delegate methods

        /// <summary>
        /// Handler for a left-button press on the window. It starts as null, and the constructor
        /// combines OnWindowMouseLeftButtonDown into it.
        /// </summary>
        public Action<object> WindowMouseLeftButtonDown
        {
            get;
            private set;
        }


        #endregion  delegate methods

        /// <summary>
        /// Needs businessSystemSettings to be non-null and to return at least one server profile,
        /// because the selected profile is indexed directly a few lines below.
        /// </summary>
        public UserLoginControlViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessApi, bool initCalledBusinessApi, BusinessSystemSettings businessSystemSettings, IBSCallBack bsCallBack, NoahAppType appType)
        {
            try
            {
                // Initial visual state: only the window is visible. OK, Cancel and the password
                // box start enabled, before the login-system flag gets a chance to disable the
                // password.
                this.IsWindowVisible = Visibility.Visible;

                this.IsProgressBarVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Collapsed;
                this.IsLicenseUpgradeButtonVisible = Visibility.Collapsed;
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsUpdateNoahModulesSoftwareVisible = Visibility.Collapsed;
                this.IsOkButtonEnabled = true;
                this.IsCancelButtonEnabled = true;
                this.IsPasswordEnabled = true;
                this._businessApi = businessApi;
                this._InitCalledBusinessApi = initCalledBusinessApi;
                this._businessSystemSettings = businessSystemSettings;
                this._bsCallBack = bsCallBack;
                this._appType = appType;

                // Setting UserInitials and UserPassword here runs ResetMessage, which turns the
                // initial null message into an empty string.
                string userName = this._businessSystemSettings.GetUserName();
                this.UserInitials = userName;

                this.UserPassword = "";
                // LoadProfiles sets IsServerProfilesEnabled itself, but the next statement
                // replaces that value. With either app-type bit set the selector stays enabled
                // even for a single profile, and with neither bit it is disabled.
                LoadProfiles();

                // Example: an appType with only NoahCaT set gives (appType & NoahCaT) == NoahCaT,
                // so the selector is enabled.
                this.IsServerProfilesEnabled = ((appType & NoahAppType.NoahClient) == NoahAppType.NoahClient) || ((appType & NoahAppType.NoahCaT) == NoahAppType.NoahCaT);
                // A null or empty profile list makes this index throw. That exception reaches the
                // general catch, which logs and rethrows it, so construction fails.
                this._isLoggingSystemEnabled = _serverProfiles[this.SelectedServerProfileIndex].IsLoginSystemEnabled;
                this.IsPasswordEnabled = this._isLoggingSystemEnabled;

                // Hook up custom event handlers for this window.
                WindowMouseLeftButtonDown += OnWindowMouseLeftButtonDown;
            }
            catch (NoahHIPAALogException hipaaEx)
            {
                // Only this exception type is absorbed. The user sees ShowHipaaLogError and the
                // view model is still constructed; every other exception is rethrown after
                // logging.
                log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() " + hipaaEx);
                ShowHipaaLogError();
            }
            catch (Exception exp)
            {
                log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.ctor() " + exp);                
                throw;
            }
        }
        /// <summary>
        /// Looks up the user's role to pick one of three login feature values and records it with
        /// NoahGUILog. It needs both _userManager and _businessApi; if either is missing it logs an
        /// error and returns, which is what happens on the constructor path before any login. Roles
        /// other than Administrator, Level1 and Level2 are logged and skipped.
        /// </summary>
        private void LogEQATEC(int UserID)
        {
            if (_userManager == null)
            {
                log.ErrorFormat("UserLoginControlViewModel.EQATECLog: User manager is not initialized");
                return;
            }
            if (_businessApi == null)
            {
                log.ErrorFormat("UserLoginControlViewModel.EQATECLog: Business API is not initialized");
                return;
            }            
            Privevex.Noah.EQATECLog.DataCollectorFeatureLog tmpEQATEClog;            
            User tmpUserInf = _userManager.GetUser(UserID);
            if (tmpUserInf.Role.RoleID == RoleID.Administrator)
                tmpEQATEClog = Privevex.Noah.EQATECLog.DataCollectorFeatureLog.NOAH_LOGIN_Admin;
            else if (tmpUserInf.Role.RoleID == RoleID.Level1)
                tmpEQATEClog = Privevex.Noah.EQATECLog.DataCollectorFeatureLog.NOAH_LOGIN_Doctor;
            else if (tmpUserInf.Role.RoleID == RoleID.Level2)
                tmpEQATEClog = Privevex.Noah.EQATECLog.DataCollectorFeatureLog.NOAH_LOGIN_Operator;
            else
            {
                log.ErrorFormat("UserLoginControlViewModel.EQATECLog: Illegal user role {0}", tmpUserInf.Role.RoleID);
                return;
            }
            // A failure of the logging call itself is logged and swallowed, so it never stops the
            // login.
            try
            {
                Privevex.Noah.EQATECLog.EQATECLog.NoahGUILog(tmpEQATEClog, UserID);
            }
            catch (Exception err)
            {
                log.ErrorFormat("UserLoginControlViewModel.EQATECLog: Exception caught {0}", err);
            }
        }
        /// <summary>
        /// Compares the field rather than the property, so it raises a change only when the text is
        /// not already empty. A null message counts as non-empty and becomes the empty string.
        /// </summary>
        private void ResetMessage()
        {
            if (_message != "")
            {
                this.Message = "";
            }
        }

        /// <summary>
        /// Shows an error box owned by ownerWindow and then closes that window, which ends the
        /// login dialog. Nothing here locks an account or stops the process itself.
        /// </summary>
        void ShutDownAppAfterTooManyBadAttempts(Window ownerWindow)
        {
            string errMsg = DefaultConfigurationData.GetResourceByName("MiscRes:tbTooManyBadAttempts");
            string title = "Noah 4 - " + DefaultConfigurationData.GetResourceByName("MiscRes:tbErrorMessage");

            CustomMessageBox.Show(
                  ownerWindow
                , errMsg
                , title
                , MessageBoxButton.OK
                , MessageBoxImage.Hand
            );

            ownerWindow.Close();
        }

        /// <summary>
        /// Shows the NoahHIPAALogException error box without an owner window. Only when the user
        /// acknowledges with OK does it set the API's current user and run LogEQATEC.
        /// </summary>
        void ShowHipaaLogError()
        {
            string errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbHIPAALogInterfaceNotImplemented");
            string title = "Noah 4 - " + DefaultConfigurationData.GetResourceByName("MiscRes:tbErrorMessage");

            MessageBoxResult ackRes = CustomMessageBox.Show(
                  errMsg
                , title
                , MessageBoxButton.OK
                , MessageBoxImage.Hand
            );

            if (ackRes == MessageBoxResult.OK)
            {
                // Tell the API what the current userid is, this is overwritten when the user logs in
                _businessApi.SetCurrentUserID(UserID);
                LogEQATEC(UserID);
            }
        }

        /// <summary>
        /// Fills ServerProfiles from the settings and picks the starting index. Example: with
        /// profiles A, B and C and B last used, the index is 1. A last used profile named D, which
        /// is not in the list, gives FindIndex -1 and the fallback 0. No last used profile picks
        /// the first entry. Matching is by ProfileName only, and a null or empty list leaves the
        /// index unchanged.
        /// </summary>
        private void LoadProfiles()
        {
            // The empty list created here is replaced by the settings call just below.
            if (this.ServerProfiles == null)
            {
                this.ServerProfiles = new List<ServerProfile>();
            }

            ServerProfile lastUsedProfile = null;
            // Enabled first, so that a reload after editing profiles re-enables the selector when
            // more than one profile now exists. It is disabled again only for exactly one profile.
            this.IsServerProfilesEnabled = true;
            this.ServerProfiles = this._businessSystemSettings.GetServerProfiles();

            if ((this.ServerProfiles != null) && (this.ServerProfiles.Count > 0))
            {
                lastUsedProfile = this._businessSystemSettings.GetLastUsedProfile();
                if (lastUsedProfile == null)
                {
                    lastUsedProfile = ServerProfiles[0];
                }
                this.SelectedServerProfileIndex = ServerProfiles.FindIndex(m => m.ProfileName == lastUsedProfile.ProfileName);
                if (this.SelectedServerProfileIndex < 0)
                {
                    this.SelectedServerProfileIndex = 0;
                }
                if (this.ServerProfiles.Count == 1)
                {
                    this.IsServerProfilesEnabled = false;
                }
            }               
        }

        /// <summary>
        /// Retrieves license information from BusinessAPI and displays a "demo license" message box
        /// Note: It will allway return "free"/"demo" license until after a call (if successful) to businessApi.Initialize() is made
        /// </summary>
        private void CheckForDemoLicense()
        {
            try
            {
                // Only LicenseType 1 or 10 opens the dialog. Any other type returns without
                // showing anything.
                Privevex.Noah.BusinessAPI.LicenseInfo tmpInfo = _businessApi.LicenseInfo;
                if (tmpInfo.LicenseType == 1
                    || tmpInfo.LicenseType == 10)
                {
                    String tmpMessage = DefaultConfigurationData.GetResourceByName("MiscRes:tbDemoLicense");
                    // Example: DaysLeft 30 gives the demo text, an expiry line with 30, a blank
                    // line and then the details text. DaysLeft 60 omits the expiry line. The
                    // details text is also formatted with DaysLeft.
                    if(tmpInfo.DaysLeft <= 45)
                        tmpMessage = tmpMessage + "\n" + String.Format(DefaultConfigurationData.GetResourceByName("MiscRes:tbDemoLicenseExpires"), tmpInfo.DaysLeft);
                    tmpMessage = tmpMessage + "\n\n" + String.Format(DefaultConfigurationData.GetResourceByName("MiscRes:tbDemoLicenseDetails"), tmpInfo.DaysLeft);

                    DemoLicenseInfoWindowViewModel tmpVM = new DemoLicenseInfoWindowViewModel();
                    tmpVM.Description = tmpMessage;
                    DemoLicenseInfoWindow tmpWin = new DemoLicenseInfoWindow();
                    tmpWin.DataContext = tmpVM;

                    // Modal, so OnOkCommand waits here before creating the user manager. Any
                    // exception in this method, including one from the resource lookups, is only
                    // logged.
                    tmpWin.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.CheckForDemoLicense() " + ex);
            }
        }

        /// <summary>
        /// Retrieves license information from BusinessAPI and displays an error message box if license is blacklisted
        /// Note: only activated for non-demo/free licenses since they can't be black listed
        /// </summary>
        private void CheckForBlackListedLicense()
        {
            try
            {
                Privevex.Noah.BusinessAPI.LicenseInfo tmpInfo = _businessApi.LicenseInfo;
                // A blacklisted license only produces a warning box. The caller carries on with
                // the login afterwards.
                if (tmpInfo.Blacklisted)
                {
                    string title = DefaultConfigurationData.GetResourceByName("MiscRes:tbLicenseIssue");
                    string errMsg = DefaultConfigurationData.GetResourceByName("MiscRes:tbBlacklistedLicense");

                    CustomMessageBox.Show(
                        errMsg
                        ,title
                        , MessageBoxButton.OK
                        , MessageBoxImage.Warning
                    );
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.CheckForBlackListedLicense() " + ex);
            }
        }


        /// <summary>
        /// Starts OnOkCommand on a new thread with the command parameter. The catch covers only
        /// failures to create or start the thread, because OnOkCommand's own errors happen on that
        /// thread.
        /// </summary>
        private void OnOkCommandInNewThread(object sender)
        {
            try
            {
                if (log.IsDebugEnabled) log.DebugFormat("Enter: {0}", "OnOkCommandInNewThread");
                new Thread(new ParameterizedThreadStart(OnOkCommand)).Start(sender);
            }
            catch (Exception err)
            {
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnOkCommandInNewThread: {0}", err);
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Leave: {0}", "OnOkCommandInNewThread");
            }
        }

                /// <summary>
                /// Runs the full login. Everything inside the delegate executes on the
                /// application's dispatcher through Dispatcher.Invoke, which blocks the calling
                /// thread until the delegate returns. It is also called directly by the module
                /// worker's completion handler. When obj is not a window, win is null, and the
                /// success path closes nothing unless RaiseUserLoginCloseEvent has a handler.
                /// </summary>
                private void OnOkCommand(object obj)
        {
                    // Declared outside the delegate so that the module-pending catch can read the
                    // array, which the success path narrows to one module just before throwing.
                    NoahSystemCS_SharedLib.Noah4Module[] noah4Modules = null;
            Window win = obj as Window;

            System.Windows.Application.Current.Dispatcher.Invoke(
                System.Windows.Threading.DispatcherPriority.DataBind,
                new ThreadStart(
                    delegate
                    {
                        #region code added to support the  Update Actions for the embedded Noah 4 line
                        try
                        {
                            if (log.IsDebugEnabled) log.DebugFormat("Enter: {0}", "OnOkCommand");
                            // IsSearching goes true here and back to false after the catches. The
                            // two early returns after a cancelled password dialog leave before
                            // that reset.
                            IsSearching = true;
                            IsProgressBarVisible = Visibility.Visible;
                            Message = "";

                            // Both progress steps are set back to back before any server work, so
                            // the bar shows 0.6 for the whole connection.
                            SetProgress(0.2, DefaultConfigurationData.GetResourceByName("MiscRes:tbLoadingNoahComponents"));
                            SetProgress(0.6, DefaultConfigurationData.GetResourceByName("MiscRes:tbInitializingBusinessServer"));

                            string businessSystemName = SelectedServerProfile.ServerName;
                            // An empty or whitespace port becomes a null port, and "8080" becomes
                            // 8080. A non-numeric port throws FormatException into the general
                            // catch, which shows the connection-problem message.
                            int? portNo = string.IsNullOrWhiteSpace(SelectedServerProfile.PortNo) ? (int?)null : Convert.ToInt32(SelectedServerProfile.PortNo);
                            // Skipped when the caller already initialized the API. It is also
                            // skipped on the second pass after module updates, where the API from
                            // the first pass is reused.
                            if (!_InitCalledBusinessApi && !IsModuleReadyForDownLoad)
                                _businessApi.Initialize(businessSystemName, portNo, _bsCallBack, _appType);

                            // Placed after Initialize, following the license note on
                            // CheckForDemoLicense. If a demo dialog opens, the login waits here
                            // until it is closed.
                            CheckForDemoLicense(); 

                            // A new UserManager is created on every OK press, so the policy read
                            // just below always comes from the server at that moment.
                            _userManager = new UserManager(_businessApi);

                            // Always Get the forcePasswordChange option value from database
                            _loginSystemInf = _userManager.GetLoginSystemInf();

                            // The server's setting wins over the profile's stored flag. The
                            // password box's enabled state follows it, so a retry reflects the
                            // server's setting.
                            if (_isLoggingSystemEnabled != _loginSystemInf.LoginSystemEnabled)
                            {
                                _isLoggingSystemEnabled = _loginSystemInf.LoginSystemEnabled;
                                this.IsPasswordEnabled = this._isLoggingSystemEnabled;
                            }

                            // With the login system off, ValidateUser receives false as its third
                            // argument. A null result is the only failure signal handled here;
                            // anything thrown goes to the catches.
                            User userInfo = _userManager.ValidateUser(UserInitials, UserPassword, _isLoggingSystemEnabled);

                            if (userInfo != null)
                            {
                                this.UserID = userInfo.Id;

                                if (_isLoggingSystemEnabled)
                                {
                                    // Equal creation and password-change stamps are treated as a
                                    // first login. The change dialog then appears only if the
                                    // policy forces it.
                                    if (userInfo.CreateDate == userInfo.LastChangedPswd)
                                    {
                                        // Force password was set for any user
                                        if (_loginSystemInf.ForcePasswordChange)
                                        {
                                            ChangePasswordWindowViewModel tmpViwModel = new ChangePasswordWindowViewModel(_businessApi, UserID);

                                            ChangePasswordWindow tmpWindow = new ChangePasswordWindow();
                                            tmpWindow.Topmost = true;
                                            tmpViwModel.Description = BusinessSystemExternalControlsLibrary.Implementation.DefaultConfigurationData.GetResourceByName("PatientDataRes:tbFirstTimeLoggedChangePassword");
                                            tmpWindow.DataContext = tmpViwModel;
                                            // ShowDialog returns null or false when the user
                                            // cancels, and either value closes the login window
                                            // and returns without logging in. win is dereferenced
                                            // here, so this branch needs the parameter to be a
                                            // Window.
                                            bool? dlgAck = tmpWindow.ShowDialog();
                                            if (dlgAck == null || !(bool)dlgAck)
                                            {
                                                win.Close();
                                                return;
                                            }
                                        }
                                    }

                                    if (!_loginSystemInf.PasswordNeverExpires)
                                    {
                                        // Example: with PasswordExpiresAfter at 90 and a last
                                        // change 90.5 days ago, TotalDays is 90.5 > 90 and a
                                        // change is forced; 89.9 days is not. A first login
                                        // created long enough ago gets both dialogs in turn.
                                        if (DateTime.Now.Subtract(userInfo.LastChangedPswd).TotalDays > _loginSystemInf.PasswordExpiresAfter)
                                        {
                                            ChangePasswordWindowViewModel tmpViwModel = new ChangePasswordWindowViewModel(_businessApi, UserID);

                                            ChangePasswordWindow tmpWindow = new ChangePasswordWindow();
                                            tmpWindow.Topmost = true;
                                            tmpViwModel.Description = BusinessSystemExternalControlsLibrary.Implementation.DefaultConfigurationData.GetResourceByName("PatientDataRes:tbPasswordExpired");
                                            tmpWindow.DataContext = tmpViwModel;
                                            bool? dlgAck = tmpWindow.ShowDialog();
                                            if (dlgAck == null || !(bool)dlgAck)
                                            {
                                                win.Close();
                                                return; //Cancel
                                            }
                                        }
                                    }
                                }

                                // Tell the API what the current userid is, this is overwritten when the user logs in
                                try
                                {
                                    // A NoahHIPAALogException from any of these three calls skips
                                    // the rest of them and shows ShowHipaaLogError, after which
                                    // the login still proceeds. Other exceptions go to the outer
                                    // catches.
                                    _businessApi.SetCurrentUserID(UserID);
                                    LogEQATEC(UserID);                                    
                                    CheckForBlackListedLicense();
                                }
                                catch (NoahHIPAALogException hipaaEx)
                                {
                                    log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() " + hipaaEx);
                                    ShowHipaaLogError();
                                }
                                // Only after successful validation are the chosen profile, its
                                // login-system flag and the initials saved as defaults for the
                                // next time the dialog opens.
                                _serverProfiles[this.SelectedServerProfileIndex].IsLoginSystemEnabled = this._isLoggingSystemEnabled;
                                this._businessSystemSettings.UpdateLastUsedProfile(_serverProfiles[this.SelectedServerProfileIndex]);
                                this._businessSystemSettings.UpdateUserName(this.UserInitials);

                               
                                // The module scan runs at most once. IsModuleReadyForDownLoad is
                                // set before scanning, so the rerun after the download worker goes
                                // straight to closing.
                                if (!IsModuleReadyForDownLoad)
                                {
                                    noah4Modules = GetModulesReadyForUpdate();
                                    if (noah4Modules != null)
                                    {
                                        NoahSystemCS_SharedLib.Noah4Module[] moduleArray = noah4Modules;
                                        {
                                            IsModuleReadyForDownLoad = true;
                                            foreach (NoahSystemCS_SharedLib.Noah4Module module in moduleArray)
                                            {
                                                // The first module not found in the disabled-modules
                                                // setting becomes the only entry of noah4Modules,
                                                // and the throw jumps to the module-pending catch
                                                // below. If every module is disabled, nothing is
                                                // thrown and the login completes with the flag still
                                                // set.
                                                if (!IsInSettingsFile(module))
                                                {
                                                    noah4Modules = new NoahSystemCS_SharedLib.Noah4Module[1];
                                                    noah4Modules[0] = module;
                                                    // Tell the Servcie that there are some Modules Waiting.
                                                    throw new NoahConnectException(NoahDataInterfaces.NoahExceptionType.NSA_NOAH_CLIENT_MODULE_DOWNLOAD_PENDING, "");
                                                }
                                            }
                                        }
                                    }
                                }

                                // With a handler attached, the handler decides what happens to the
                                // window. Otherwise a true DialogResult tells whoever called
                                // ShowDialog that the login succeeded.
                                if (RaiseUserLoginCloseEvent != null)
                                {
                                    RaiseUserLoginCloseEvent(this);
                                }
                                else if (win != null)
                                {
                                    win.DialogResult = true;
                                    win.Close();
                                }
                            }
                            else
                            {
                                // TrimStart removes any leading digits and spaces from the
                                // resource text, so "12 Invalid login" would display as "Invalid
                                // login".
                                this.Message = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbInvalidLogin").TrimStart("0123456789 ".ToCharArray());
                                // Chained assignment: all three take Hidden rather than Collapsed,
                                // so the elements keep their layout space.
                                this.IsProgressBarVisible = this.IsCreateNewProfileButtonVisible = this.IsUpdateNoahSoftwareVisible = Visibility.Hidden;
                                this._logonAttempts++;
                                // The window closes on the attempt whose count equals the policy
                                // value, which is read again from the server here. With
                                // LockAccountAfterBadAtempts at 3, the third failure calls
                                // ShutDownAppAfterTooManyBadAttempts.
                                if (this._logonAttempts == this._userManager.GetLoginSystemInf().LockAccountAfterBadAtempts)
                                {
                                    ShutDownAppAfterTooManyBadAttempts(win);
                                }

                                // When this view model owns initialization, a failed login
                                // disposes the API, so the next OK press initializes it again.
                                if (!_InitCalledBusinessApi)
                                {
                                    _businessApi.Dispose();
                                }

                            }


                        }
                        catch (NoahConnectException ncEx)
                        {
                            // NoahConnectException carries both states reported by the server and
                            // the module-pending signal thrown from the success path above.
                            switch (ncEx.NoahError)
                            {
                                // Opens a short-lived NoahSoftwareUpdateAPI only to check whether
                                // the server offers a valid update file. At this point _mWorker is
                                // whatever worker was created last, or null.
                                case NoahExceptionType.NSA_NOAH_CLIENT_SOFTWARE_UPDATE_AVAILABLE:
                                    {
                                        bool bDirectoryNotExist = false;
                                        string businessSystemName = SelectedServerProfile.ServerName;
                                        int? portNo = string.IsNullOrWhiteSpace(SelectedServerProfile.PortNo) ? (int?)null : Convert.ToInt32(SelectedServerProfile.PortNo);
                                        bool isNoahUpdateFileValid = false;
                                        using (NoahSoftwareUpdateAPI api = new NoahSoftwareUpdateAPI())
                                        {
                                            api.Initialize(businessSystemName, portNo, _mWorker);
                                            isNoahUpdateFileValid = api.IsNoahUpdateFileValid();
                                        }
                                        this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ncEx, ref bDirectoryNotExist);
                                        // A valid file disables OK and shows the update button,
                                        // which leads to OnUpdateNoahSoftwareCommand. Without one,
                                        // the create-profile button appears instead, and the break
                                        // skips the error log.
                                        if (isNoahUpdateFileValid)
                                        {
                                            this.IsOkButtonEnabled = false;
                                            this.IsCancelButtonEnabled = true;
                                            this.IsUpdateNoahSoftwareVisible = Visibility.Visible;
                                            this.IsProgressBarVisible = Visibility.Collapsed;
                                        }
                                        else
                                        {
                                            this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                                            this.IsProgressBarVisible = Visibility.Collapsed;
                                            log.Info("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() No update package was found on server");
                                            break;
                                        }
                                        log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() " + ncEx);

                                        break;
                                    }
                                // Builds the dialog rows from noah4Modules, which the success path
                                // reduced to one module. Each row starts at action index 0, with
                                // the three choices joined by colons in UpdateAction.
                                case NoahExceptionType.NSA_NOAH_CLIENT_MODULE_DOWNLOAD_PENDING:                                    
                                    {
                                        this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahNewModuleException(ncEx);
                                        this.IsOkButtonEnabled = true;
                                        this.IsCancelButtonEnabled = true;
                                        // OK stays enabled here, unlike in the other failure
                                        // branches, and the module update button appears alongside
                                        // it.
                                        this.IsUpdateNoahModulesSoftwareVisible = Visibility.Visible;
                                        this.IsCreateNewProfileButtonVisible = Visibility.Hidden;

                                        List<InstallModule> modules = new List<InstallModule>(noah4Modules.Length);
                                        foreach (NoahSystemCS_SharedLib.Noah4Module module in noah4Modules)
                                            modules.Add(new InstallModule { ModuleName = module.Name, actionSelectedIndex = 0, Version = module.BuildNo, UpdateAction = "Install:Cancel:Never remind me again" });
                                        ThreadSafeObservableCollection<InstallModule> collectionModules = new ThreadSafeObservableCollection<InstallModule>(modules);
                                        this.ModuleCollection = collectionModules;
                                        break;
                                    }
                                default:
                                    {
                                        // Shows the first line of the exception text, with the
                                        // inner exception's message appended below when there is
                                        // one. Every optional button is collapsed and OK is
                                        // disabled.
                                        this.Message = ncEx.ToString().Split("\n".ToCharArray())[0];
                                        this.IsCreateNewProfileButtonVisible = Visibility.Collapsed;
                                        this.IsOkButtonEnabled = false;
                                        this.IsCancelButtonEnabled = true;

                                        this.IsCreateNewProfileButtonVisible = Visibility.Collapsed;
                                        this.IsLicenseUpgradeButtonVisible = Visibility.Collapsed;
                                        this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                                        this.IsUpdateNoahModulesSoftwareVisible = Visibility.Collapsed;
                                        this.IsProgressBarVisible = Visibility.Collapsed;
                                        log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() " + ncEx);

                                        if (ncEx.InnerException != null)
                                        {
                                            this.Message += "\n\r" + ncEx.InnerException.Message;
                                        }

                                        break;
                                    }
                            }
                        }
                        catch (NoahException ns)
                        {
                            string errMsg = "";
                            // Error codes are compared as ints. Four license codes (invalid,
                            // expired, clock turned back, hardware changed) also show the license
                            // upgrade button. Any code not listed leaves errMsg empty and falls
                            // through to the generic first-line message.
                            switch ((int)ns.Error)
                            {
                                case (int)NoahExceptionType.NOAH_E_NS_INVALID_LICENCE:
                                    this.IsLicenseUpgradeButtonVisible = Visibility.Visible;
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_INVALID_LICENCE");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_LICENCE_EXPIRED:
                                    this.IsLicenseUpgradeButtonVisible = Visibility.Visible;
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_LICENCE_EXPIRED");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_MAXUSERS_EXCEEDED:
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_MAXUSERS_EXCEEDED");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_INVALID_LICENCE_FOR_NOAH_SYSTEM:
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_INVALID_LICENCE_FOR_NOAH_SYSTEM");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_LICENCE_ONLY_VALID_FOR_NOAH_SYSTEM:
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_LICENCE_ONLY_VALID_FOR_NOAH_SYSTEM");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_LICENCE_CLOCK_TURNED_BACK:
                                    this.IsLicenseUpgradeButtonVisible = Visibility.Visible;
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_LICENCE_CLOCK_TURNED_BACK");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_LICENCE_WMISERVICE_NOT_STARTED:
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_LICENCE_WMISERVICE_NOT_STARTED");
                                    break;
                                case (int)NoahExceptionType.NOAH_E_NS_LICENCE_HARDWARE_CHANGED:
                                    this.IsLicenseUpgradeButtonVisible = Visibility.Visible;
                                    errMsg = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNOAH_E_NS_LICENCE_HARDWARE_CHANGED");
                                    break;
                                default:
                                    break;
                            }
                            if (String.IsNullOrWhiteSpace(errMsg))
                            {
                                //give a generic error message
                                this.Message = ns.ToString().Split("\n".ToCharArray())[0];
                            }
                            else
                            {
                                // Resource messages go through GetTxtBlockFromErrorMessage. In
                                // every case the create-profile button is offered and the progress
                                // bar is hidden.
                                this.Message = CommonControlsLibrary.Implementation.Helper.GetTxtBlockFromErrorMessage(errMsg);
                            }
                            this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                            this.IsProgressBarVisible = Visibility.Collapsed;
                            log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() " + ns);
                        }
                        catch (Belikov.GenuineChannels.GenuineExceptions.IncorrectData genEx)
                        {
                            // Handles the GenuineChannels IncorrectData exception with a fixed
                            // mismatch message. This branch does not touch OK's enabled state or
                            // the progress bar.
                            this.Message = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbServerClientMismatchServer");
                            log.Error("UserLoginControlViewModel.OnOkCommand: ", genEx);
                            this.IsCancelButtonEnabled = true;
                            this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                            this.IsLicenseUpgradeButtonVisible = Visibility.Collapsed;
                            this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                            this.IsUpdateNoahModulesSoftwareVisible = Visibility.Collapsed;
                        }
                        catch (Exception ex)
                        {
                            // Fallback for every other exception, including a non-numeric port.
                            // The message names the profile, not the server, and OK is disabled.
                            string serverName = this.SelectedServerProfile.ProfileName;
                            this.Message = string.Format(DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbServerConnectionProblem"), serverName);
                            this.IsProgressBarVisible = Visibility.Collapsed;
                            this.IsOkButtonEnabled = false;
                            this.IsCancelButtonEnabled = true;
                            this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                            this.IsLicenseUpgradeButtonVisible = Visibility.Collapsed;
                            this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                            this.IsUpdateNoahModulesSoftwareVisible = Visibility.Collapsed;
                            log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnOkCommand() " + ex);
                        }
                        this.IsSearching = false;

                        #endregion code added to support the  Update Actions for the embedded Noah 4 line
                    }
                )
                );
        }


        /// <summary>
        /// Protected and without change notification. It is read and written by OnOkCommand, by the
        /// module worker and by that worker's completion handler.
        /// </summary>
        protected bool IsModuleReadyForDownLoad
        {
            get { return _isModuleReadyForDownLoad; }
            set { _isModuleReadyForDownLoad = value; }
        }
        /// <summary>
        /// Substring test: returns true when the module name and its build number each appear
        /// somewhere in the string returned by GetDisabledModules.
        /// </summary>
        private bool IsInSettingsFile(NoahSystemCS_SharedLib.Noah4Module noah4Module)
        {
            bool isAvailable = false;
            string tempVal = _businessSystemSettings.GetDisabledModules();
            if (tempVal.Contains(noah4Module.Name) && tempVal.Contains(noah4Module.BuildNo))
            {
                isAvailable = true;
            }
            return isAvailable;
        }

        /// <summary>
        /// Lists modules recorded under the Downloaded_Modules configuration scope that are not
        /// installed at the same three-part build. Installed modules are the API modules whose
        /// Manufacturer.Code is 1. Returns null rather than an empty array when nothing is pending,
        /// and OnOkCommand tests for that null.
        /// </summary>
        private NoahSystemCS_SharedLib.Noah4Module[] GetModulesReadyForUpdate()
        {
            if (log.IsDebugEnabled) log.DebugFormat("UserLoginControlViewModel.GetModulesReadyForUpdate: ", new object());

            int count = 0;
            foreach (Privevex.Noah.BusinessAPI.Module module in _businessApi.Modules)
            {
                if (module.Manufacturer.Code == 1)
                    count++;
            }

            // Versions are cut to three parts so that they compare with the builds stored in the
            // configuration list.
            List<NoahSystemCS_SharedLib.Noah4Module> installedModules = new List<NoahSystemCS_SharedLib.Noah4Module>();
            count = 0;
            foreach (Privevex.Noah.BusinessAPI.Module module in _businessApi.Modules)
            {
                if (module.Manufacturer.Code == 1)
                {
                    NoahSystemCS_SharedLib.Noah4Module noah4Module = new NoahSystemCS_SharedLib.Noah4Module { BuildNo = BuildNo3Digits(module.ModuleVersionNumber), Name = module.Name, ModuleId = module.ModuleID };
                    installedModules.Add(noah4Module);
                    count++;
                }
            }

            #region Fix for Memory Leak
            NoahSystemCS_SharedLib.Noah4ConfigurationDataByPropertyValue noahConfigValProp = new NoahSystemCS_SharedLib.Noah4ConfigurationDataByPropertyValue();
            noahConfigValProp.Scope = "Downloaded_Modules";
            // Sent through DatabaseCommandHandler. The reply is cast to an array of the same type,
            // and only its first element's Value is read.
            object obj = DatabaseCommandHandler(new NoahSystemCS_SharedLib.Noah4SystemCommand
            {
                Command = NoahSystemCS_SharedLib.Noah4SystemCommandEnum.GetConfigurationDataObjects,
                Data = noahConfigValProp
            });
            List<Noah4Module> availableModules = new List<Noah4Module>();

            if (obj != null)
            {
                NoahSystemCS_SharedLib.Noah4ConfigurationDataByPropertyValue[] downloadedModules = obj as NoahSystemCS_SharedLib.Noah4ConfigurationDataByPropertyValue[];
                // Value is a flat list split on ';' into name and build pairs. Example:
                // "ModA;1.0.0;ModB;2.1.0" gives (ModA, 1.0.0) and (ModB, 2.1.0). A trailing
                // unpaired item is ignored by the i + 1 < Length test.
                string[] returnVals = downloadedModules[0].Value.Split(";".ToCharArray()[0]);
                if (log.IsDebugEnabled) log.DebugFormat("UserLoginControlViewModel.GetModulesReadyForUpdate: Noah4ConfigurationDataByPropertyValue = {0}", downloadedModules[0].Value);
                for (int i = 0; i + 1 < returnVals.Length; i += 2)
                {
                    // Names match case-insensitively through ToUpper, while builds must match
                    // exactly. An installed ModA at 1.0.0 hides the pair (moda, 1.0.0) but not
                    // (ModA, 1.0.1).
                    Noah4Module tmpMod = installedModules.Find(delegate(Noah4Module item) { return item.Name.ToUpper() == returnVals[i].ToUpper() && item.BuildNo == returnVals[i + 1]; });
                    if (tmpMod == null)
                        availableModules.Add(new Noah4Module { BuildNo = returnVals[i + 1], Name = returnVals[i] });
                }
            }
            #endregion Fix for Memory Leak

            if (availableModules.Count == 0)
                return null;
            return availableModules.ToArray(); 
        }
        private string BuildNo3Digits(string moduleVersionNumber)
        {
            char splitKey = '.';
            string retval = string.Empty;
            if (moduleVersionNumber != null)
            {
                string[] returnVals = moduleVersionNumber.Split(splitKey);
                if (returnVals.Length >= 3)
                {
                    retval = returnVals[0] + "." + returnVals[1] + "." + returnVals[2];
                }
            }
            return retval;
        }
        /// <summary>
        /// Passes the command by ref as an object and returns whatever HandleNoahDataWrapper leaves
        /// in that variable. That is the reply, or the command itself if the call leaves the
        /// variable untouched. Throws ApplicationException when no API was supplied.
        /// </summary>
        private object DatabaseCommandHandler(NoahSystemCS_SharedLib.Noah4SystemCommand cmd)
        {
            if (null != _businessApi)
            {
                object obj = cmd;
                _businessApi.HandleNoahDataWrapper(ref obj);
                return obj;
            }
            else
            {
                throw new ApplicationException("BusinessAPI object not set in UsermanagerIf");
            }

        }

        /// <summary>
        /// Shows the module dialog over ModuleCollection. Confirming disables both buttons, takes
        /// the edited collection back from the dialog's DataContext and runs the module worker.
        /// Declining closes the dialog and completes the login as a success, through the close
        /// event or a true DialogResult.
        /// </summary>
        private void OnUpdateNoahSoftwareModulesCommand(object obj)
        {
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Enter: {0}", "OnUpdateNoahSoftwareModulesCommand");

                // Direct cast: a parameter that is not a Window throws InvalidCastException into
                // the catch below.
                _Window = (Window)obj;
                ModulesToDownloadViewModel tmpViwModel = new ModulesToDownloadViewModel();
                tmpViwModel.ModuleCollection = this.ModuleCollection;
                Window tmpWindow = new ModulesToDownload(tmpViwModel);
                if (tmpWindow.ShowDialog() == true)
                {
                    this.IsOkButtonEnabled = false;
                    this.IsCancelButtonEnabled = false;

                    tmpViwModel = (ModulesToDownloadViewModel)tmpWindow.DataContext;
                    this.ModuleCollection = tmpViwModel.ModuleCollection;

                    tmpWindow.Close();
                    // A fresh worker is created each time, wired to the module variants of DoWork,
                    // ProgressChanged and RunWorkerCompleted. The same field is handed to
                    // NoahSoftwareUpdateAPI.Initialize inside DoWork.
                    _mWorker = new BackgroundWorker();
                    _mWorker.DoWork += new DoWorkEventHandler(worker_DoWork_NoahSoftwareModulesUpdates_Click);
                    _mWorker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged_NoahSoftwareModulesUpdates_Click);
                    _mWorker.WorkerReportsProgress = true;
                    _mWorker.WorkerSupportsCancellation = true;
                    _mWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted_NoahSoftwareModulesUpdates_Click);
                    _mWorker.RunWorkerAsync(null);
                }
                else
                {
                    tmpWindow.Close();
                    if (RaiseUserLoginCloseEvent != null)
                    {
                        RaiseUserLoginCloseEvent(this);
                        return;
                    }
                    else if (_Window != null)   // <-- gui close hack
                    {
                        _Window.DialogResult = true;
                        _Window.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ex);
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnUpdateNoahSoftwareModulesCommand: {0}", ex);
            }
            finally
            {
                if (log.IsDebugEnabled) log.DebugFormat("Leave: {0}", "OnUpdateNoahSoftwareModulesCommand");
            }
        }

        /// <summary>
        /// Hides the progress bar, then either reruns OnOkCommand with the saved window to finish
        /// the login, or closes the window. OnOkCommand is called directly here, not through the
        /// new-thread wrapper.
        /// </summary>
        private void worker_RunWorkerCompleted_NoahSoftwareModulesUpdates_Click(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    IsSearching = false;
                    IsProgressBarVisible = Visibility.Collapsed;
                }, DispatcherPriority.Normal);

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("UserManager.ViewModel.UserLoginControlViewModel Updatefile: {0}", _Updatefile);
                }

                // IsModuleReadyForDownLoad is already true from the OK pass that found the module,
                // so this branch normally reruns the login, which then skips Initialize and the
                // module scan.
                if (IsModuleReadyForDownLoad)
                {
                    Object obj = _Window;
                    OnOkCommand(obj);
                }
                else
                {
                    Object obj = _Window;
                    OnCancelCommand(obj);
                }
            }
            catch (Exception ex)
            {
                this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ex);
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnUpdateNoahSoftwareCommand: {0}", ex);
            }
        }

        /// <summary>
        /// Zero percent shows the bar at value 0, and any other percentage maps to a fraction, so
        /// 45 becomes 0.45. The text is the transferring-package label followed by the UserState
        /// string reported by the worker.
        /// </summary>
        private void worker_ProgressChanged_NoahSoftwareModulesUpdates_Click(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0)
            {
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    log.Debug("Setting progress bar visible: ");
                    IsProgressBarVisible = Visibility.Visible;
                    string progressBarDesc = CommonControlsLibrary.Implementation.Helper.GetTextForProgressBar("UserAdministrationRes:txtTransferringPackage") + " " + (string)e.UserState;
                    SetProgress(0, progressBarDesc);
                }, DispatcherPriority.Normal);
            }
            else
            {

                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    log.DebugFormat("Updateing progress bar:{0}", e.ProgressPercentage);
                    IsProgressBarVisible = Visibility.Visible;
                    string progressBarDesc = CommonControlsLibrary.Implementation.Helper.GetTextForProgressBar("UserAdministrationRes:txtTransferringPackage") + " " + (string)e.UserState;
                    double progress = System.Convert.ToDouble(e.ProgressPercentage / (double)100);
                    SetProgress(progress, progressBarDesc);
                }, DispatcherPriority.Normal);
            }
        }

        /// <summary>
        /// Applies each row's chosen action. Install downloads the module file into _Updatefile,
        /// starts it and waits for it to exit. "Remind me later" only sets the flag. "Never remind
        /// me again" records name;version in the disabled-modules setting. Any other value leaves
        /// the row alone. The body runs through InvokeIfRequired on Dispatcher.CurrentDispatcher.
        /// </summary>
        private void worker_DoWork_NoahSoftwareModulesUpdates_Click(object sender, DoWorkEventArgs e)
        {
            try
            {
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    this.IsOkButtonEnabled = false;
                    this.IsCancelButtonEnabled = true;

                    string businessSystemName = SelectedServerProfile.ServerName;
                    int? portNo = string.IsNullOrWhiteSpace(SelectedServerProfile.PortNo) ? (int?)null : Convert.ToInt32(SelectedServerProfile.PortNo);

                    using (NoahSoftwareUpdateAPI noahAPI = new NoahSoftwareUpdateAPI())
                    {
                    noahAPI.Initialize(businessSystemName, portNo, _mWorker);
                    if (ModuleCollection.Count > 0)
                    {
                        foreach (InstallModule item in ModuleCollection)
                        {
                            switch (item.UpdateAction.Trim())
                            {
                                case "Install":
                                    // The file path arrives through the ref argument and is reused
                                    // for every installed row, so _Updatefile ends up holding the
                                    // last module's file.
                                    noahAPI.GetNoahModuleUpdateFile(ref _Updatefile, item.ModuleName, item.Version);
                                    System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                                    info.FileName = _Updatefile;
                                    // Process.Start can return null when no new process was
                                    // started, and in that case there is nothing to wait for.
                                    System.Diagnostics.Process p = System.Diagnostics.Process.Start(_Updatefile);
                                    if (p != null)
                                    {
                                        p.WaitForExit();
                                        p.Close();
                                    }
                                    IsModuleReadyForDownLoad = true;
                                    break;
                                case "Remind me later":
                                    IsModuleReadyForDownLoad = true;
                                    break;
                                case "Never remind me again":
                                    {
                                        // Stored as name;version, for example ModA;1.0.0, which
                                        // IsInSettingsFile later matches by substring.
                                        this._businessSystemSettings.UpdateDisabledModules(item.ModuleName + ";" + item.Version);
                                        IsModuleReadyForDownLoad = true;
                                    }
                                    break;
                                default:
                                    break;
                            }

                        }
                    }
                    }
                }, DispatcherPriority.Normal);

            }
            catch (Exception ex)
            {
                this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ex);
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnUpdateNoahSoftwareCommand: {0}", ex);
            }

        }

        /// <summary>
        /// Closes the window passed as parameter; both update completion handlers also call it with
        /// the stored _Window. A null or non-window parameter throws inside the try and is only
        /// logged.
        /// </summary>
        private void OnCancelCommand(object obj)
        {
            try
            {
                Window win = (Window)obj;
                win.Close();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnCancelCommand() " + ex);
            }
        }

        /// <summary>
        /// Opens the server profile editor and reloads the server profiles afterwards
        /// </summary>
        /// <param name="obj"></param>
        private void OnCreateNewProfileCommand(object obj)
        {
            // Shows the profile editor modally. Whatever its result, a new BusinessSystemSettings
            // instance replaces the old one and LoadProfiles reruns against it. After that the
            // create button is hidden and the error text cleared.
            try
            {
                ServerProfilesControlViewModel serverProfilesVM = new ServerProfilesControlViewModel();
                AddEditServerProfilesWindow window = new AddEditServerProfilesWindow();
                window.DataContext = serverProfilesVM;
                window.ShowDialog();
                this._businessSystemSettings = new BusinessSystemSettings();
                LoadProfiles();

                this.IsCreateNewProfileButtonVisible = Visibility.Collapsed;
                this.Message = "";
            }
            catch (Exception ex)
            {
                log.ErrorFormat("UserManager.ViewModel.UserLoginControlViewModel.OnCreateNewProfileCommand() " + ex);
            }
        }

        /// <summary>
        /// Launches the local license upgrade tool
        /// </summary>
        /// <param name="obj"></param>
        private void OnLicenceUpgradeCommand(object obj)
        {
            try
            {
                // A failure to find or start the tool is only logged, and the login dialog stays
                // open.
                string path = Util.GetNoahLicenseUpgradePath();
                Process.Start(path, "-n"); //Launch NADU, note the -n flag for non elevated execution, required or else the app will hang
            }
            catch (Exception err)
            {
                log.ErrorFormat("UserLoginControlViewModel.OnLicenceUpgradeCommand: {0}", err);
            }
        }


        /// <summary>
        /// Downloads the update file into _Updatefile through a NoahSoftwareUpdateAPI bound to the
        /// selected profile's server and port. OK is disabled while this runs.
        /// </summary>
        private void worker_DoWork_NoahSoftwareUpdates_Click(object sender, DoWorkEventArgs e)
        {
            try
            {
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    this.IsOkButtonEnabled = false;
                    this.IsCancelButtonEnabled = true;

                    string businessSystemName = SelectedServerProfile.ServerName;
                    int? portNo = string.IsNullOrWhiteSpace(SelectedServerProfile.PortNo) ? (int?)null : Convert.ToInt32(SelectedServerProfile.PortNo);
                     
                    using (NoahSoftwareUpdateAPI noahAPI = new NoahSoftwareUpdateAPI())
                    {
                        noahAPI.Initialize(businessSystemName, portNo, _mWorker);
                        noahAPI.GetNoahUpdateFile(ref _Updatefile);
                    }
                }, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ex);
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnUpdateNoahSoftwareCommand: {0}", ex);
            }
        }

        /// <summary>
        /// Uses the same mapping as the module variant: 0 shows the bar at 0, and 80 percent
        /// becomes 0.8, each labelled with the worker's UserState text.
        /// </summary>
        private void worker_ProgressChanged_NoahSoftwareUpdates_Click(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 0)
            {
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                    {
                        log.Debug("Setting progress bar visible: ");
                        IsProgressBarVisible = Visibility.Visible;
                        string progressBarDesc = CommonControlsLibrary.Implementation.Helper.GetTextForProgressBar("UserAdministrationRes:txtTransferringPackage") + " " + (string)e.UserState;
                        SetProgress(0, progressBarDesc);
                    }, DispatcherPriority.Normal);
            }
            else
            {

                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                    {
                        log.DebugFormat("Updateing progress bar:{0}", e.ProgressPercentage);
                        IsProgressBarVisible = Visibility.Visible;
                        string progressBarDesc = CommonControlsLibrary.Implementation.Helper.GetTextForProgressBar("UserAdministrationRes:txtTransferringPackage") + " " + (string)e.UserState;
                        double progress = System.Convert.ToDouble(e.ProgressPercentage / (double)100);
                        SetProgress(progress, progressBarDesc);
                    }, DispatcherPriority.Normal);

            }
        }

        /// <summary>
        /// Starts the downloaded file as a process and closes the login window through
        /// OnCancelCommand, so the login never completes on this path. A failed start, for example
        /// with an empty path, is caught and shown as the message.
        /// </summary>
        private void worker_RunWorkerCompleted_NoahSoftwareUpdates_Click(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    IsSearching = false;
                    IsProgressBarVisible = Visibility.Collapsed;
                }, DispatcherPriority.Normal);
                System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo();
                info.FileName = _Updatefile;
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("UserManager.ViewModel.UserLoginControlViewModel Updatefile: {0}", _Updatefile);
                }
                System.Diagnostics.Process.Start(_Updatefile);
                Object obj = _Window;
                OnCancelCommand(obj);
            }
            catch (Exception ex)
            {
                this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ex);
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnUpdateNoahSoftwareCommand: {0}", ex);
            }
        }

        /// <summary>
        /// This Function  send a reequest to the Remote App Server to Download the latest 
        /// software for Noah 4
        /// </summary>
        /// <param name="obj"></param>
        private void OnUpdateNoahSoftwareCommand(object obj)
        {
            // Stores the window for the completion handler and starts the software-update worker.
            // The download itself happens in worker_DoWork_NoahSoftwareUpdates_Click.
            try
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Enter: {0}", "OnUpdateNoahSoftwareCommand");

                _Window = (Window)obj;

                _mWorker = new BackgroundWorker();
                _mWorker.DoWork += new DoWorkEventHandler(worker_DoWork_NoahSoftwareUpdates_Click);
                _mWorker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged_NoahSoftwareUpdates_Click);
                _mWorker.WorkerReportsProgress = true;
                _mWorker.WorkerSupportsCancellation = true;
                _mWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted_NoahSoftwareUpdates_Click);
                _mWorker.RunWorkerAsync(null);
                
            }
            catch (Exception ex)
            {
                this.Message = CommonControlsLibrary.Implementation.Helper.ParseNoahConnectionException(ex);
                this.IsUpdateNoahSoftwareVisible = Visibility.Collapsed;
                this.IsCreateNewProfileButtonVisible = Visibility.Visible;
                log.ErrorFormat("UserManager.ViewModel.userLoginControlViewModel.OnUpdateNoahSoftwareCommand: {0}", ex);
            }
            finally
            {
                if (log.IsDebugEnabled)
                    log.DebugFormat("Leave: {0}", "OnUpdateNoahSoftwareCommand");
            }
        }

        private void GetConfiguration(string scope, string property, ref object value)
        {
        }

        /// <summary>
        /// Sets the value and the description together through InvokeIfRequired at DataBind
        /// priority. The progress argument is a fraction from 0 to 1.
        /// </summary>
        private void SetProgress(double progress, string desc)
        {
            Dispatcher.CurrentDispatcher.InvokeIfRequired(
                  () =>
                  {
                      this.ProgressBarValue = progress;
                      this.ProgressBarDesc = desc;
                  }, DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Drags the window when the sender is a Window and ignores any other sender. DragMove
        /// works only while the left button is held down, which matches the event this handler is
        /// wired to.
        /// </summary>
        private void OnWindowMouseLeftButtonDown(object sender)
        {
            Window win = sender as Window;
            if (win != null)
            {
                win.DragMove();
            }
        }
    }
}
