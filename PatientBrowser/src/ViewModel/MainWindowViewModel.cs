/*
 * Main window view model of the patient browser. It wires the patient list, menu bar, status bar,
 * session browser, module bar, start page and detail panels to one business server and patient
 * manager, and routes their commands and events to each other. InitializeNoah builds everything in
 * a fixed order. After that, business-server events arrive on other threads: some only set a flag
 * that a 30-second timer consumes, others start worker threads that pass their UI changes through
 * the dispatcher helper. Patient selection runs through OnActivePatientChanging, which either
 * raises PatientSelected or runs OnActivePatientChanged on a new thread; the shared _sender field
 * tells that method which control started the selection. Web export, printing, the configuration
 * wizard and language changes are further command paths over the same server, settings and shared
 * View object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using BusinessSystemExternalControlsLibrary.ViewModel;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using CommonControlsLibrary.ViewModel;
using CommonControlsLibrary.Interfaces;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.Common;
using Privevex.Noah.EQATECLog;
using Privevex.Noah.Exceptions;
using PRIVEVEX.Noah.CommonUtil;
using Microsoft.Practices.Unity;
using PatientManagerControlsLibrary;
using PatientManagerControlsLibrary.ViewModel;
using PatientManagerServer;
using NoahMessagePlugin.Model;
using PatientManagerGUI.ViewModel;
using System.Collections.ObjectModel;
using NoahSystemCS_SharedLib;
using PatientBrowser.ViewModel;
using UserManager;
using BusinessSystemControlsLibrary;
using BusinessSystemControlsLibrary.ViewModel;
using BusinessSystemPrintLibrary;
using System.Windows.Media.Imaging;
using Patient = BusinessSystemExternalControlsLibrary.Patient;
using Session = Privevex.Noah.BusinessAPI.Session;
using NOAHEventType = Privevex.Noah.BusinessAPI.BusinessAPI.NOAHEventType;

namespace PatientBrowser.ViewModel
{   
    /// <summary>
    /// As a DependencyObject, each instance carries the Dispatcher of the thread that created it.
    /// Every InvokeIfRequired call in this class goes through that Dispatcher, so an instance
    /// belongs to the UI thread it was made on.
    /// </summary>
    public class MainWindowViewModel : DependencyObject
    {
        /// <summary>
        /// Named after this type, so its output can be filtered apart from the shared product
        /// logger used elsewhere.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(MainWindowViewModel));

        /// <summary>
        /// Created only when a web export configuration was read at startup. Each tick stops it,
        /// and OnUpdatePatientListCommand starts it again after its refresh on the dispatcher. The
        /// period is therefore counted from the end of one refresh to the next tick, and ticks
        /// cannot overlap a pending refresh.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _dispatcherTimer;
        
        private PatientManager _patientManager;
        private Privevex.Noah.BusinessAPI.BusinessAPI _businessServer;

        private PatientBannerControlViewModel _patientBannerControlViewModel;
        private ModuleBarConfiguration _moduleBarConfiguration;
        /// <summary>
        /// Window state seen at the previous call of OnWindowStateChangedAction. It starts at
        /// Normal, the enum's default value, until the first state change.
        /// </summary>
        private WindowState _winOldState;
        /// <summary>
        /// Per-user UI settings loaded in InitializeNoah for the logged-in user. SetViewProperties
        /// reads them into View, and SaveDataAndUISettings writes them back from View when the
        /// window closes.
        /// </summary>
        private NoahBusinessSystemUISettingsDB _viewSettingsFromDB;
        private LanguageSettings _languageSettings;
        private UserManager.UserManager _userManager;

        /// <summary>
        /// One rights object shared by reference with the patient list, menu bar, contact panel and
        /// field-setup dialogs. SetUserRights fills it once from the logged-in user's role.
        /// </summary>
        private BindableUserRights _noahUserRights;
        private BusinessSystemSettings _businessSystemSettings;
        /// <summary>
        /// Holds the current patient's latest audiogram action, left and right selection and remote
        /// control actions. UpdateUI refills it for a new patient, UpdateUIOnActionEvent replaces
        /// one slot per action event, and the print commands and devices panel read it.
        /// </summary>
        private BusinessSystemControlsLibrary.Implementation.LatestActions _latestActions = new BusinessSystemControlsLibrary.Implementation.LatestActions();
        public bool bAllowed2CloseApplication = true;

        private bool IsStarting = false; // because we are setting the startup view now its setting 20+ times untill it opens with right selection which shouldnt log
        /// <summary>
        /// 30-second timer started in InitializeNoah. Its Elapsed handler runs on a thread-pool
        /// thread and refreshes the list only when bPatientListShouldUpdate was set in the
        /// meantime.
        /// </summary>
        private System.Timers.Timer PatientListUpdateEvent;
        /// <summary>
        /// Web export configuration read by GetWSIConfiguration. It stays null when the read fails
        /// or the reply is of another type, and that turns off the export button, the export menu
        /// item and the dispatcher refresh timer.
        /// </summary>
        private Noah4WSIConfiguration wsiconfig;
        /// <summary>
        /// The object that raised the last patient-selection event. The two selection handlers set
        /// it, and OnActivePatientChanged (on its own thread) and the banner close handler read it
        /// later to tell a patient-list selection from a start-page or session-browser one.
        /// </summary>
        private object _sender;

        private ICommand _updatePatientListCommand;
        private ICommand _showAdvancedSearchCommand;
        private ICommand _openLatestAudiogramCommand;
        private ICommand _shiftToLeftViewCommand;
        private ICommand _shiftToRightViewCommand;
        private ICommand _printPatientDataCommand;
        private ICommand _addNewPatientCommand;
        private ICommand _launchModuelUsingShortCutKeyCommand;
        private ICommand _selectPatientFromBrowserCommand;

        /// <summary>
        /// Pending list refresh. Patient and action update notifications set it. It is cleared
        /// under bPatientListShouldUpdateLock, either by the timer handler that consumes it or by a
        /// database-changed notification that refreshes at once.
        /// </summary>
        private bool bPatientListShouldUpdate;

        #region Properties

        /// <summary>
        /// One shared view state object handed to most child view models. A change made here, such
        /// as column widths, the checked view or panel visibility, reaches all of them through the
        /// same instance.
        /// </summary>
        public ViewProperties View { get; set; }

        public PatientManagerStyleProperties StyleProperties { get; set; }

        public PatientManagerControlsLibrary.ViewModel.StatusBarControlViewModel _StatusBarControlViewModel { get; set; }

        public CommentBoxControlViewModel _CommentBoxControlViewModel { get; set; }

        public LatestAudiogramControlViewModel _LatestAudiogramControlViewModel { get; set; }

        public DevicesControlViewModel _DevicesControlViewModel { get; set; }

        public ContactInfoControlViewModel _ContactInfoControlViewModel { get; set; }

        public SessionBrowserControlViewModel _SessionBrowserControlViewModel { get; set; }

        public MenuBarControlViewModel _MenuBarControlViewModel { get; set; }

        public ModuleBarControlViewModel _ModuleBarControlViewModel { get; set; }

        public PatientListControlViewModel _PatientListControlViewModel { get; set; }

        public PatientBannerControlViewModel _PatientBannerControlViewModel
        {
            get { return _patientBannerControlViewModel; }
            // Subscribes the close handler whenever a non-null model is assigned. The rest of the
            // class reads the field directly, not this property.
            set
            {
                _patientBannerControlViewModel = value;
                if (_patientBannerControlViewModel != null)
                {
                    _patientBannerControlViewModel.RaisePatientBannerCloseEvent += OnPatientBannerCloseEventHandler;
                }
            }
        }

        public WelcomeScreenControlViewModel _WelcomeScreenControlViewModel { get; set; }

        public StartPageControlViewModel _StartPageControlViewModel { get; set; }

        /// <summary>
        /// Created on first read and cached, so bindings that read the property repeatedly get the
        /// same command instance. The command properties below all follow this pattern.
        /// </summary>
        public ICommand UpdatePatientListCommand
        {
            get
            {
                if (_updatePatientListCommand == null)
                {
                    _updatePatientListCommand = new DelegateCommand<object>(OnUpdatePatientListCommand);
                }
                return _updatePatientListCommand;
            }
        }

        public ICommand ShowAdvancedSearchCommand
        {
            get
            {
                if (_showAdvancedSearchCommand == null)
                {
                    _showAdvancedSearchCommand = new DelegateCommand<object>(OnShowAdvancedSearchCommand);
                }
                return _showAdvancedSearchCommand;
            }
        }

        public ICommand OpenLatestAudiogramCommand
        {
            get
            {
                if (_openLatestAudiogramCommand == null)
                {
                    _openLatestAudiogramCommand = new DelegateCommand<object>(OnOpenLatestAudiogramCommand);
                }
                return _openLatestAudiogramCommand;
            }
        }

        public ICommand ShiftToLeftViewCommand
        {
            get
            {
                if (_shiftToLeftViewCommand == null)
                {
                    _shiftToLeftViewCommand = new DelegateCommand<object>(OnShiftToLeftViewCommand);
                }
                return _shiftToLeftViewCommand;
            }
        }

        public ICommand ShiftToRightViewCommand
        {
            get
            {
                if (_shiftToRightViewCommand == null)
                {
                    _shiftToRightViewCommand = new DelegateCommand<object>(OnShiftToRightViewCommand);
                }
                return _shiftToRightViewCommand;
            }
        }

        public ICommand PrintPatientDataCommand
        {
            get
            {
                if (_printPatientDataCommand == null)
                {
                    _printPatientDataCommand = new DelegateCommand<object>(OnPrintPatientDataCommand);
                }
                return _printPatientDataCommand;
            }
        }

        public ICommand AddNewPatientCommand
        {
            get
            {
                if (_addNewPatientCommand == null)
                {
                    _addNewPatientCommand = new DelegateCommand<object>(OnAddNewPatientCommand);
                }
                return _addNewPatientCommand;
            }
        }

        public ICommand LaunchModuelUsingShortCutKeyCommand
        {
            get
            {
                if (_launchModuelUsingShortCutKeyCommand == null)
                {
                    _launchModuelUsingShortCutKeyCommand = new DelegateCommand<object>(OnLaunchModuelUsingShortCutKeyCommand);
                }
                return _launchModuelUsingShortCutKeyCommand;
            }
        }

        public ICommand SelectPatientFromBrowserCommand
        {
            get
            {
                if (_selectPatientFromBrowserCommand == null)
                {
                    _selectPatientFromBrowserCommand = new DelegateCommand<object>(OnSelectPatientFromBrowserCommand);
                }
                return _selectPatientFromBrowserCommand;
            }
        }

        /// <summary>
        /// Assigned in InitializeNoah. OnWindowStateChangedAction expects the argument to be the
        /// Window whose state changed, and ignores anything else.
        /// </summary>
        public System.Action<object> WindowStateChangedAction { get; private set; }

        #endregion

        /// <summary>
        /// Leaves every field unset. ShowNoahConfigWizard uses it to get an instance on which only
        /// the server and settings fields are filled, just enough for the wizard helpers.
        /// </summary>
        public MainWindowViewModel()
        {
        }

        /// <summary>
        /// Unity calls this constructor on resolve, passing the registered business server and
        /// patient manager.
        /// </summary>
        [InjectionConstructor]
        public MainWindowViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, PatientManager patientManager)
        {
            InitializeNoah(businessServer, patientManager);
        }

        /// <summary>
        /// All steps run in one try block. An exception at any step is only logged, so the view
        /// models created after that step stay null, and handlers that use them later fail with
        /// their own logged errors.
        /// </summary>
        private void InitializeNoah(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, PatientManager patientManager)
        {
            try
            {
                _businessServer = businessServer;
                _patientManager = patientManager;
                // Subscribed first. From here on, OnNoahBusinessAPIEvent receives every server
                // event and passes it to the matching handler.
                _businessServer.BusinessAPIEvent += OnNoahBusinessAPIEvent;

                _businessSystemSettings = new BusinessSystemSettings();
                // The stored language and region go to the server before any view model below
                // reads them from it.
                _businessServer.LanguageID = _businessSystemSettings.GetLanguageID();
                _businessServer.RegionID = _businessSystemSettings.GetCountryID();
                // Must run before the session browser is set up below, because that step checks
                // wsiconfig to decide whether to hook up the export button.
                GetWSIConfiguration();
                
                View = new ViewProperties();
                View.IsBusinessSystemMode = true;
                View.IsPatientManagerMode = false;

                StyleProperties = new PatientManagerStyleProperties();
                StyleProperties.SetDefaultNoahStyleProperties();

                _userManager = new UserManager.UserManager(_businessServer);

                // Reads CurrentUser, so a user must already be logged in when this view model is
                // created. A null user from GetUser makes SetUserRights log and leave the rights
                // at their defaults.
                UserManager.User user = _userManager.GetUser(_businessServer.CurrentUser.UserID);

                _noahUserRights = new BindableUserRights();
                SetUserRights(user);

                // Loads this user's saved UI layout. SetViewProperties copies it into View further
                // below.
                _viewSettingsFromDB = new NoahBusinessSystemUISettingsDB(_businessServer, _businessServer.CurrentUser.UserID,0);

                _languageSettings = UnitySingleton.Instance.Container.Resolve<LanguageSettings>();

                WindowStateChangedAction = OnWindowStateChangedAction;

                // Resolved from the Unity container rather than created here. It then gets the
                // shared rights, view and style objects, a fresh advanced search model with all
                // user names, and is bound to the patient manager by Init.
                _PatientListControlViewModel = UnitySingleton.Instance.Container.Resolve<PatientListControlViewModel>();
                _PatientListControlViewModel.NoahUserRights = _noahUserRights;
                _PatientListControlViewModel.View = View;
                _PatientListControlViewModel.StyleProperties = StyleProperties;
                _PatientListControlViewModel.AdvancedSearchControlViewModel = new AdvancedSearchControlViewModel(_businessServer, _userManager.GetAllUserNames());
                _PatientListControlViewModel.Init(_patientManager);
                // Both this list event and the session browser's selection event go to
                // OnActivePatientChangedEventHandler, which records the sender in _sender.
                _PatientListControlViewModel.ActivePatientChanged += OnActivePatientChangedEventHandler;
                _PatientListControlViewModel.ViewChanged += OnViewChanged;
                _PatientListControlViewModel.DetailViewCommand = new DelegateCommand<object>(OnDetailViewCommand);
                _PatientListControlViewModel.MixedViewCommand = new DelegateCommand<object>(OnMixedViewCommand);
                _PatientListControlViewModel.PatientsDeletedEvent += OnPatientsDeleted;

                _PatientListControlViewModel.NumberOfPatiensChangedEvent += _PatientListControlViewModel_NumberOfPatiensChangedEvent;
                _PatientListControlViewModel.IsSearchingChangedEvent += IsSearchingChanged;
                _PatientListControlViewModel.IsShowAllPatientsChangedEvent += IsShowAllPatientsChanged;

                _MenuBarControlViewModel = new MenuBarControlViewModel(_businessServer, _languageSettings, _noahUserRights);
                _MenuBarControlViewModel.View = View;
                // Both flags start true here. SetViewProperties and the view command further below
                // then apply the view that was actually saved.
                View.IsCheckedMixedView = true;
                View.IsCheckedNormalListView = true;

                _MenuBarControlViewModel.MenuConfigModuleBarCommand = new DelegateCommand<object>(OnMenuConfigModuleBarCommand);
                _MenuBarControlViewModel.MenuPatientDataSetupCommand = new DelegateCommand<object>(OnMenuPatientDataSetupCommand);
                _MenuBarControlViewModel.MenuCustomReportText = new DelegateCommand<object>(OnMenuCustomReportText);
                _MenuBarControlViewModel.MenuLanguageChangedCommand = new DelegateCommand<object>(OnMenuLanguageChangedCommand);
                _MenuBarControlViewModel.MenuMixedViewCommand = new DelegateCommand<object>(OnMixedViewCommand);
                _MenuBarControlViewModel.MenuListViewCommand = new DelegateCommand<object>(OnListViewCommand);
                _MenuBarControlViewModel.MenuDetailViewCommand = new DelegateCommand<object>(OnDetailViewCommand);
                _MenuBarControlViewModel.MenuNoahConfigWizardCommand = new DelegateCommand<object>(OnMenuNoahConfigWizardCommand);
                _MenuBarControlViewModel.MenuShowArchivedActionsCommand = new DelegateCommand<object>(OnMenuShowArchivedActionsCommand);

                // The menu reuses the patient list's own commands, so adding, editing, deleting,
                // importing or exporting from the menu runs exactly the same code as from the
                // list.
                _MenuBarControlViewModel.MenuAddPatientCommand = _PatientListControlViewModel.AddPatientCommand;
                _MenuBarControlViewModel.MenuEditPatientCommand = _PatientListControlViewModel.EditPatientCommand;
                _MenuBarControlViewModel.MenuDeletePatientCommand = _PatientListControlViewModel.DeletePatientCommand;
                _MenuBarControlViewModel.MenuImportPatientsCommand = _PatientListControlViewModel.ImportPatientsCommand;
                _MenuBarControlViewModel.MenuExportPatientsCommand = _PatientListControlViewModel.ExportPatientsCommand;
                _MenuBarControlViewModel.MenuPrintPatientReportBineuralCommand = new DelegateCommand<object>(OnPrintPatientReportBineuralCommand);
                _MenuBarControlViewModel.MenuPrintPatientReportSeparateCommand = new DelegateCommand<object>(OnPrintPatientReportSeparateCommand);
                _MenuBarControlViewModel.MenuPrintPatientReportSpeechCommand = new DelegateCommand<object>(OnPrintPatientReportSpeechCommand);
                _MenuBarControlViewModel.MenuPrintPatientDataCommand = new DelegateCommand<object>(OnPrintPatientDataCommand);

                // Assigned through the property so its close event gets subscribed. The next step
                // then sets a flag on the same object through the field.
                _PatientBannerControlViewModel = new PatientBannerControlViewModel();
                _patientBannerControlViewModel.IsClosePatientBannerVisible = true;

                Noah4GetPatients getPatients = new Noah4GetPatients();
                // DatabaseCommandHandler returns the server's reply object. Convert.ToInt32 turns
                // a null reply, as when there is no server, into 0, so the status bar then shows 0
                // patients. SkipSendEvent is set on this count query.
                int numberOfPatients = Convert.ToInt32(DatabaseCommandHandler(new Noah4SystemCommand
                {
                    Command = Noah4SystemCommandEnum.GetPatientsCount,
                    Data = getPatients,
                    SkipSendEvent = true
                }));
                
                // A server location of localhost in any letter case, such as LocalHost, is shown
                // as this computer's name. Any other location is shown as it is.
                _StatusBarControlViewModel = new PatientManagerControlsLibrary.ViewModel.StatusBarControlViewModel
                {
                    UserName = user.UserName,
                    ServerName = (_businessServer.ServerLocation.ToLower() == "localhost" ? Environment.MachineName : _businessServer.ServerLocation),
                    PatientName = DefaultConfigurationData.GetResourceByName("MiscRes:tbNoActivePatient"), 
                    NumberOfPatients = numberOfPatients.ToString(),
                    Messages = GetLastUnresolvedCriticalAndSevereMessages()
                };

                _StatusBarControlViewModel.View = View;
                _StatusBarControlViewModel.ListViewCommand = new DelegateCommand<object>(OnListViewCommand);
                _StatusBarControlViewModel.MixedViewCommand = new DelegateCommand<object>(OnMixedViewCommand);
                _StatusBarControlViewModel.DetailViewCommand = new DelegateCommand<object>(OnDetailViewCommand);
                _StatusBarControlViewModel.MessagePluginOpenCommand = new DelegateCommand<object>(OnMessagePluginOpenCommand);

                _CommentBoxControlViewModel = new CommentBoxControlViewModel(_businessServer, _patientManager, View);
                _LatestAudiogramControlViewModel = new LatestAudiogramControlViewModel(_businessServer);
                _DevicesControlViewModel = new DevicesControlViewModel(View);
                _ContactInfoControlViewModel = new ContactInfoControlViewModel(View);
                _ContactInfoControlViewModel.EditPatientCommand = new DelegateCommand<object>(OnEditPatientCommand);

                _SessionBrowserControlViewModel = new SessionBrowserControlViewModel();
                // Selections from the session browser take the same handler as the list. _sender
                // then holds the session browser, which OnActivePatientChanged treats as a
                // selection from outside the list.
                _SessionBrowserControlViewModel.ActivePatientChanged += OnActivePatientChangedEventHandler;          
                _SessionBrowserControlViewModel.AddCustomContextMenu += OnAddCustomContextMenu;
                // The export button handler is hooked only when manual transmission was enabled at
                // startup. The context menu handler above is always hooked and checks the
                // configuration itself on every call.
                if (wsiconfig != null && wsiconfig.IsManuelTransmissionEnabled)
                {
                    _SessionBrowserControlViewModel.AddCustomActionGroupButton += OnAddCustomActionGroupButton;
                }

                // The module bar's layout configuration is kept per user name.
                _moduleBarConfiguration = new ModuleBarConfiguration(user.UserName);
                _ModuleBarControlViewModel = new ModuleBarControlViewModel(_moduleBarConfiguration);
                _ModuleBarControlViewModel.Init(_businessServer);


                // Starts with the welcome screen and no patient data, whatever view the settings
                // hold. ShowContents brings the content area back once a patient is selected.
                HideContents();
                // Fills View from the saved settings. The show-all branch and the view choice
                // below both read the values it sets.
                SetViewProperties();

                // Control start page
                if (View.IsShowAllPatientsChecked)
                {
                    _PatientListControlViewModel.ShowAllCheckBoxCheckedAction(null);
                }
                else
                {
                    _PatientListControlViewModel.ShowAllCheckBoxUncheckedAction(null);
                }

                IsStarting = true;

                // Detail wins over list when both saved flags are set. With neither flag set, the
                // mixed view is the default.
                if (View.IsCheckedDetailView)
                {
                    OnDetailViewCommand(null);
                }
                else if (View.IsCheckedListView)
                {
                    OnListViewCommand(null);
                }
                else
                {
                    OnMixedViewCommand(null);
                }

                IsStarting = false;

                _WelcomeScreenControlViewModel = new WelcomeScreenControlViewModel();
                _WelcomeScreenControlViewModel.AddPatientCommand = _PatientListControlViewModel.AddPatientCommand;
                _WelcomeScreenControlViewModel.ImportPatientsCommand = _PatientListControlViewModel.ImportPatientsCommand;
                // The welcome screen's select-patient button switches to the mixed view and then
                // runs the Find command.
                _WelcomeScreenControlViewModel.SelectPatientCommand = SelectPatientFromBrowserCommand;

                _StartPageControlViewModel = new StartPageControlViewModel(_patientManager, _businessServer.CurrentUser.UserID);
                _StartPageControlViewModel.MoreRecentPatients += OnMoreRecentPatients;
                _StartPageControlViewModel.ActivePatientChanged += OnRecentActivePatientChangedEventHandler;
                _StartPageControlViewModel.StyleProperties = StyleProperties;

                // Loads the start page news on a background thread.
                LoadNewsContents();
                // With a null argument, OnPatientChanged only loads the server's current patient,
                // if there is one, into the list as the active patient.
                OnPatientChanged(null);

                // App.IsImportToLaunch and App.FileNameToImport come from the application's start.
                // When the flag is set, the import starts in import-launch mode with that file.
                if (App.IsImportToLaunch)
                {
                    LaunchImport(App.FileNameToImport);
                }

                // 30000 ms. Update notifications that arrive in between are merged into at most
                // one list refresh per interval.
                PatientListUpdateEvent = new System.Timers.Timer(30000);
                PatientListUpdateEvent.Elapsed += new System.Timers.ElapsedEventHandler(PatientListUpdateEvent_Elapsed);
                PatientListUpdateEvent.Start();

                // The user is asked only when imported patients are waiting to be resolved. Cancel
                // skips ResolveFromLogin.
                if (GetPatientToResolve().Count > 0 && ShowUnresolvedWsiImports() == MessageBoxResult.OK)
                {
                    _PatientListControlViewModel.ResolveFromLogin();
                }

                if (wsiconfig != null)
                {
                    _dispatcherTimer = new DispatcherTimer(DispatcherPriority.Background, Dispatcher.CurrentDispatcher);
                    int refreshSeconds;
                    // PatientListRefreash in the application settings gives the refresh period in
                    // seconds. A missing or non-numeric value falls back to 30; for example, "abc"
                    // gives a 30-second timer.
                    if (!int.TryParse(System.Configuration.ConfigurationSettings.AppSettings["PatientListRefreash"], out refreshSeconds))
                    {
                        refreshSeconds = 30;
                    }
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("PatientBrowser.ViewModel.MainWindowViewModel::InitializeNoah: PatientRefreash {0}", refreshSeconds);
                    }
                    _dispatcherTimer.Interval = TimeSpan.FromSeconds(refreshSeconds);
                    // Each tick stops the timer before requesting the refresh.
                    // OnUpdatePatientListCommand restarts it once its dispatcher work has run.
                    _dispatcherTimer.Tick += (sender, e) =>
                    {
                        _dispatcherTimer.Stop();
                        OnUpdatePatientListCommand(new object());
                    };
                    _dispatcherTimer.Start();
                }
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel::InitializeNoah() " + ex);
            }
        }

        /// <summary>
        /// Reloads the start page's recent patients, so deleted patients disappear from that list
        /// too.
        /// </summary>
        private void OnPatientsDeleted(object sender, PatientManagerEventArgs args)
        {
            _StartPageControlViewModel.LoadPatients();
        }

        /// <summary>
        /// Turns the start page's request for more recent patients into an advanced search. It
        /// clears all criteria, opens advanced search on the user-activity page, selects the
        /// logged-in user and the second session-date option. If the current user isn't in Users,
        /// Find returns null and no user is selected.
        /// </summary>
        private void OnMoreRecentPatients(object o, object o1)
        {
            _PatientListControlViewModel.AdvancedSearchControlViewModel.ClearButtonCommand.Execute("all");
            _PatientListControlViewModel.IsComingFromMoreRecentPatient = true;
            _PatientListControlViewModel.ShowAdvancedCommand.Execute(null);
            _PatientListControlViewModel.AdvancedSearchControlViewModel.TopNavigationCommand.Execute("UserActivity");
            NoahUser currentUser = _PatientListControlViewModel.AdvancedSearchControlViewModel.Users.Find(u => u.ID == _businessServer.CurrentUser.UserID);
            _PatientListControlViewModel.AdvancedSearchControlViewModel.SelectedUser = currentUser;
            // Index 1 requires SessionDateTypes to hold at least two entries.
            SessionDateType sessionDateType = _PatientListControlViewModel.AdvancedSearchControlViewModel.SessionDateTypes[1];
            _PatientListControlViewModel.AdvancedSearchControlViewModel.SelectedSessionDateType = sessionDateType;
        }

        #region Web export

        /// <summary>
        /// Called for each action group of the session browser, with the group's actions in
        /// args.tag. An arrow button is added when at least one action has a data type code listed
        /// in ValidExportDataTypeCodes. It is enabled only when no such action is already
        /// referenced by an earlier export record.
        /// </summary>
        private void OnAddCustomActionGroupButton(object sender, SessionBrowserControlViewModel.AddCustomActionGroupButtonEventArgs args)
        {
            if (wsiconfig == null || !wsiconfig.IsManuelTransmissionEnabled || wsiconfig.ValidExportDataTypeCodes == null || wsiconfig.ValidExportDataTypeCodes.Length == 0)
            {
                return;
            }

            List<Privevex.Noah.BusinessAPI.Action> actions = args.tag as List<Privevex.Noah.BusinessAPI.Action>;
            // GetWsiActionLockReferences reads the current patient's sessions, so a current
            // patient must be set when the session browser asks for its buttons.
            List<int> lockedActionIds = GetWsiActionLockReferences();
            if (actions != null)
            {
                bool hasExportableAction = false;
                bool isAlreadyExported = false;
                // Example: with configured codes {1, 2}, action A (code 1, ID 5) and action B
                // (code 2, ID 6), and ID 5 referenced by an export record, both flags become true.
                // The button is then shown but disabled, because one exported action in the group
                // disables it for the whole group.
                foreach (Privevex.Noah.BusinessAPI.Action action in actions)
                {
                    if (action != null && action.DataType != null)
                    {
                        foreach (int code in wsiconfig.ValidExportDataTypeCodes)
                        {
                            if (code == action.DataType.Code)
                            {
                                hasExportableAction = true;
                                if (lockedActionIds.Contains(action.ID))
                                {
                                    isAlreadyExported = true;
                                }
                                // This break leaves only the loop over codes; the next action is
                                // still checked.
                                break;
                            }
                        }
                    }
                }

                if (hasExportableAction)
                {
                    // Pack URI into this assembly's own resources, built from the assembly name at
                    // run time.
                    BitmapImage bitmap = new BitmapImage(new Uri(string.Format("pack://application:,,,/{0};component/{1}", this.GetType().Assembly.GetName().Name, "Resources/Arrow next.png")));
                    Image image = new Image();
                    image.Source = bitmap;
                    Button button = new Button();
                    button.Style = Application.Current.TryFindResource("ImageButtonStyle") as Style;
                    button.Content = image;
                    // The tag carries the group's action list on to OnWebExportActionsCommand.
                    button.Tag = args.tag;
                    if (!isAlreadyExported)
                    {
                        button.Click += OnWebExportActionsCommand;
                    }
                    else
                    {
                        button.IsEnabled = false;
                    }
                    args.CustomElement = button;
                }
            }
        }

        /// <summary>
        /// Makes the same test as the button handler. The menu item is added only when some action
        /// is exportable and none of them was already exported; otherwise the context menu is left
        /// unchanged.
        /// </summary>
        private void OnAddCustomContextMenu(object sender, SessionBrowserControlViewModel.AddCustomContextMenuEventArgs args)
        {
            if (wsiconfig == null || !wsiconfig.IsManuelTransmissionEnabled || wsiconfig.ValidExportDataTypeCodes == null || wsiconfig.ValidExportDataTypeCodes.Length == 0)
            {
                return;
            }

            List<int> lockedActionIds = GetWsiActionLockReferences();
            ContextMenu contextMenu = args.cm;
            List<Privevex.Noah.BusinessAPI.Action> actions = args.tag as List<Privevex.Noah.BusinessAPI.Action>;
            if (actions != null)
            {
                bool hasExportableAction = false;
                bool isAlreadyExported = false;
                foreach (Privevex.Noah.BusinessAPI.Action action in actions)
                {
                    if (action != null && action.DataType != null)
                    {
                        foreach (int code in wsiconfig.ValidExportDataTypeCodes)
                        {
                            if (code == action.DataType.Code)
                            {
                                hasExportableAction = true;
                                if (lockedActionIds.Contains(action.ID))
                                {
                                    isAlreadyExported = true;
                                }
                                break;
                            }
                        }
                    }
                }

                if (hasExportableAction && !isAlreadyExported)
                {
                    MenuItem menuItem = new MenuItem();
                    menuItem.Header = DefaultConfigurationData.GetResourceByName("MiscRes:cmiWebExport");
                    menuItem.IsEnabled = true;
                    menuItem.Tag = args.tag;
                    menuItem.Click += OnWebExportActionsCommand;
                    contextMenu.Items.Add(menuItem);
                }
            }
        }

        /// <summary>
        /// Handles both the export button and the export menu item. It gathers the exportable
        /// action IDs, shows the export dialog with an optional custom metadata control, and on OK
        /// runs the export job on a background thread while a modal progress window is shown.
        /// </summary>
        private void OnWebExportActionsCommand(object sender, RoutedEventArgs e)
        {
            try
            {
                object tag = null;
                if (sender is MenuItem)
                {
                    tag = ((MenuItem)sender).Tag;
                }
                if (sender is Button)
                {
                    tag = ((Button)sender).Tag;
                }

                // The tag must be the action list set on the button or menu item. With any other
                // sender, tag stays null and nothing happens except marking the event handled.
                if (tag != null && tag is List<Privevex.Noah.BusinessAPI.Action>)
                {
                    List<Privevex.Noah.BusinessAPI.Action> actions = (List<Privevex.Noah.BusinessAPI.Action>)tag;
                    List<int> ids = new List<int>();
                    List<Privevex.Noah.BusinessAPI.Action> actions2Ref = new List<Privevex.Noah.BusinessAPI.Action>();
                    // Each exportable action ID is taken once, even when its code appears twice in
                    // the configured list. For example, configured codes {1, 1} and one action of
                    // code 1 match twice in the inner loop but add its ID only once.
                    foreach (Privevex.Noah.BusinessAPI.Action action in actions)
                    {
                        if (action != null && action.DataType != null)
                        {
                            foreach (int code in wsiconfig.ValidExportDataTypeCodes)
                            {
                                if (code == action.DataType.Code && !ids.Contains(action.ID))
                                {
                                    ids.Add(action.ID);
                                    actions2Ref.Add(action);
                                }
                            }
                        }
                    }

                    if (ids.Count > 0)
                    {
                        ManuelWebExportCustomDataWindow dlg = new ManuelWebExportCustomDataWindow();
                        dlg.DataContext = new ManuelWebExportCustomDataViewModel(_businessServer);
                        if (_businessServer != null && _businessServer.CurrentUser != null)
                        {
                            // Passes the business system user ID of the logged-in user to the
                            // dialog, when that user is found.
                            UserManager.User user = _userManager.GetUser(_businessServer.CurrentUser.UserID);
                            if (user != null)
                            {
                                dlg.BusinessSystemUserID = user.BusinessSystemUserID;
                            }
                        }

                        // When a custom metadata assembly is configured, it is looked up in the
                        // folder of the executing assembly, fetched from the server when absent or
                        // older than required, and its control is loaded into the dialog.
                        string assemblyName = wsiconfig.CustomMetaDataAssemblyName;
                        if (!string.IsNullOrWhiteSpace(assemblyName))
                        {
                            // The control's type name is the assembly file name without extension,
                            // a dot, and the configured control name. For example, Extra.dll and
                            // Panel give Extra.Panel.
                            string controlName = string.Format("{0}.{1}", Path.GetFileNameWithoutExtension(assemblyName), wsiconfig.CustomMetaDataControlName);
                            string assemblyFolder = Path.GetFullPath(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));
                            // GetFullPath resolves relative parts. A configured name such as
                            // ..\x.dll therefore ends outside the folder and fails the check
                            // below.
                            string assemblyPath = Path.GetFullPath(Path.Combine(assemblyFolder, assemblyName));
                            bool isInAssemblyFolder = IsPathInsideFolder(assemblyPath, assemblyFolder);
                            // An outside path is only logged. It still blocks the download and the
                            // loading below, since both require isInAssemblyFolder.
                            if (!isInAssemblyFolder)
                            {
                                log.ErrorFormat("CustomMetaData assembly path {0} is outside {1}", assemblyPath, assemblyFolder);
                            }
                            bool needsDownload = false;
                            if (!File.Exists(assemblyPath))
                            {
                                needsDownload = true;
                            }
                            else
                            {
                                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                                if (!string.IsNullOrWhiteSpace(wsiconfig.CustomMetadataAssemblyVersion))
                                {
                                    // A malformed version string makes the Version constructor
                                    // throw. The outer catch then logs it, and no dialog is shown.
                                    Version requiredVersion = new Version(wsiconfig.CustomMetadataAssemblyVersion);
                                    Version localVersion = new Version(string.Format("{0}.{1}.{2}.{3}", versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart));
                                    if (requiredVersion > localVersion)
                                    {
                                        needsDownload = true;
                                    }
                                }
                            }

                            if (needsDownload && isInAssemblyFolder)
                            {
                                // The server's reply replaces the command object. Anything other
                                // than a byte array is ignored, and the existing file, if any, is
                                // kept.
                                byte[] assemblyData = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetCustomMetaDataAssembly, Data = null }) as byte[];
                                if (assemblyData != null)
                                {
                                    try
                                    {
                                        // FileMode.Create overwrites an older copy of the
                                        // assembly. A write failure is logged, and the existence
                                        // check below then decides whether a control is loaded.
                                        using (FileStream stream = new FileStream(assemblyPath, FileMode.Create))
                                        {
                                            stream.Write(assemblyData, 0, assemblyData.Length);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        log.Error("Saving CustomMetaData assembly {0}", ex);
                                    }
                                }
                            }

                            if (isInAssemblyFolder && File.Exists(assemblyPath))
                            {
                                dlg.LoadCustomMetadataControl(assemblyPath, controlName);
                            }
                        }

                        // Only an OK result (true) starts the transfer. Cancelling or closing the
                        // dialog ends the handler here.
                        bool? dialogResult = dlg.ShowDialog();
                        if (dialogResult == true)
                        {
                            AnimatedProgressBarWindow progressWindow = new AnimatedProgressBarWindow();
                            AnimatedProgressBarControlViewModel progressViewModel = new AnimatedProgressBarControlViewModel();
                            progressViewModel.ProgressBarHeader = DefaultConfigurationData.GetResourceByName("MiscRes:pbhWebTransmission");
                            progressViewModel.ProgressBarDesc = DefaultConfigurationData.GetResourceByName("MiscRes:pbdWebTransmission");
                            progressViewModel.IsBusy = true;
                            progressWindow.DataContext = progressViewModel;
                            // The progress window starts busy, with its OK button disabled until
                            // the worker thread has finished.
                            progressViewModel.IsOkButtonEnabled = false;

                            // Background thread, so the process can end without waiting for it. It
                            // uses the dialog's values after the dialog has closed, and reads
                            // CurrentPatient and CurrentUser when the thread runs.
                            new Thread(() =>
                            {
                                try
                                {
                                    DateTime startTime = DateTime.Now;
                                    string jobId = DatabaseCommandHandler(new Noah4SystemCommand
                                    {
                                        Command = Noah4SystemCommandEnum.WebExportNoah4Action,
                                        Data = new Noah4WebExportNoah4Action
                                        {
                                            PatientID = _businessServer.CurrentPatient.ID,
                                            ActionIDs = ids.ToArray(),
                                            NoahUserID = _businessServer.CurrentUser.Initials,
                                            BusinessSystemUserID = dlg.BusinessSystemUserID,
                                            customwebdata = dlg.CustomMetaData
                                        }
                                    }) as string;

                                    // A blank job ID means the server started no job, and the
                                    // progress text then says so.
                                    if (!string.IsNullOrWhiteSpace(jobId))
                                    {
                                        int progress = 0;
                                        // Polls the job status once a second until it reports 100
                                        // or more. The reply is cast to int, so a non-integer
                                        // reply throws into the catch below.
                                        while (progress < 100)
                                        {
                                            progress = (int)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.JobStatus, Data = jobId });
                                            if (progress < 100)
                                            {
                                                Thread.Sleep(1000);
                                            }
                                        }
                                        DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.FinishJob, Data = jobId });

                                        // If the job took under 2 seconds, the thread waits a
                                        // further full 2 seconds, so the progress window stays up
                                        // for at least that long. For example, a job done in 0.5 s
                                        // keeps the window busy for about 2.5 s.
                                        if (startTime.Add(new TimeSpan(0, 0, 0, 2)) > DateTime.Now)
                                        {
                                            Thread.Sleep(new TimeSpan(0, 0, 0, 2));
                                        }
                                        progressViewModel.ProgressBarDesc = DefaultConfigurationData.GetResourceByName("MiscRes:pdbWebTransmissionDoneOk");

                                        // Records the export as an action with module ID 0 and
                                        // data type code 257 that references the exported actions.
                                        // GetWsiActionLockReferences collects exactly such
                                        // references, which then disables further export of these
                                        // actions.
                                        Privevex.Noah.BusinessAPI.Action exportAction = new Privevex.Noah.BusinessAPI.Action();
                                        exportAction.DataType.Code = 257;
                                        exportAction.DataType.Format = 0;
                                        exportAction.DataType.FormatExt = 0;
                                        exportAction.ModuleID = 0;
                                        exportAction.Description = DefaultConfigurationData.GetResourceByName("MiscRes:txtManuelWebExportActionDescription");
                                        exportAction.ReferencedActions.AddActions(actions2Ref.ToArray());
                                        _businessServer.CurrentSession.Actions.AddAction(exportAction);
                                        // Reloads the session browser so the new export record and
                                        // the disabled export button appear.
                                        _SessionBrowserControlViewModel.Reload();
                                    }
                                    else
                                    {
                                        progressViewModel.ProgressBarDesc = DefaultConfigurationData.GetResourceByName("MiscRes:pdbWebTransmissionErrorStartingJob");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    log.Error(ex);
                                    progressViewModel.ProgressBarDesc = DefaultConfigurationData.GetResourceByName("MiscRes:pdbWebTransmissionDoneError");
                                }
                                // Runs after either the success path or the error path, so the
                                // progress window's OK button is enabled in both cases.
                                progressViewModel.IsBusy = false;
                                progressViewModel.IsOkButtonEnabled = true;
                            }) { IsBackground = true }.Start();

                            // Modal; it returns when the progress window is closed.
                            progressWindow.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.OnMenuDeleteActionCommand {0}", ex);
            }
            // Marks the routed click handled, so it doesn't travel further up the element tree.
            e.Handled = true;
        }

        /// <summary>
        /// Adds a trailing separator to the folder before the prefix test, so C:\App doesn't count
        /// as containing C:\AppData\x.dll. The test ignores case and expects both paths to be full
        /// paths already.
        /// </summary>
        private static bool IsPathInsideFolder(string path, string folder)
        {
            string prefix = folder.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder : folder + Path.DirectorySeparatorChar;
            return path.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Leaves wsiconfig null when there is no server, when the reply isn't a configuration, or
        /// when the call throws (which is logged).
        /// </summary>
        private void GetWSIConfiguration()
        {
            try
            {
                wsiconfig = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetWSIConfiguration, Data = null }) as Noah4WSIConfiguration;
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel::GetWSIConfiguration() " + ex);
            }
        }

        /// <summary>
        /// Returns an empty list when the server gives no list back, and null only when the call
        /// throws.
        /// </summary>
        public List<Noah4WSIPatientActions> GetPatientToResolve()
        {
            try
            {
                List<Noah4WSIPatientActions> patientsToResolve = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientsToResolve, SkipSendEvent = true }) as List<Noah4WSIPatientActions>;
                if (patientsToResolve != null)
                {
                    return patientsToResolve;
                }
                return new List<Noah4WSIPatientActions>();
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel::GetPatientToResolve(): " + ex);
                return null;
            }
        }

        #endregion

        #region Patient Import, Window State, Patient Selection command and actions


        /// <summary>
        /// Sets import-launch mode and the file name on the shared View before running the import
        /// command with true. It goes through the dispatcher helper because server notifications
        /// call it from other threads.
        /// </summary>
        private void LaunchImport(string fileNameToImport)
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     _PatientListControlViewModel.View.IsImportLaunchMode = true;
                                                     _PatientListControlViewModel.View.FileNameToImport = fileNameToImport;

                                                     _PatientListControlViewModel.ImportPatientsCommand.Execute(true);
                                                 }
                                , DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Switches to the mixed view, then runs the Find routed command with no target, so it goes
        /// to the element that has keyboard focus. Any exception is swallowed.
        /// </summary>
        private void OnSelectPatientFromBrowserCommand(object obj)
        {
            try
            {
                OnMixedViewCommand(null);
                ApplicationCommands.Find.Execute(null, null);
            }
            catch (Exception)
            {
                 
            }
        }

        /// <summary>
        /// Maps the patient list's view request to the same handlers used by the menu and status
        /// bar. Other enum values are ignored.
        /// </summary>
        void OnViewChanged(ViewTypeEnum viewType)
        {
            switch (viewType)
            {
                case ViewTypeEnum.MixedView:
                    OnMixedViewCommand(null);
                    break;
                case ViewTypeEnum.ListView:
                    OnListViewCommand(null);
                    break;
                case ViewTypeEnum.DetailView:
                    OnDetailViewCommand(null);
                    break;
            }
        }

        /// <summary>
        /// Boolean rights are kept as bool, and the others become Visible or Collapsed so views can
        /// bind them to Visibility. A failure part way through leaves the remaining rights at their
        /// defaults.
        /// </summary>
        private void SetUserRights(UserManager.User user)
        {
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

             }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel.SetUserRights() " + ex);
            }
        }
        #endregion

        #region Printing

        /// <summary>
        /// Prints each selected patient, reloaded through the patient manager, with the one printer
        /// setup chosen in a single print dialog. The items are cast to Patient, so the selection
        /// must hold only patients.
        /// </summary>
        private void OnPrintPatientDataCommand(object obj)
        {
            ObservableCollection<object> selectedPatients = _PatientListControlViewModel._selectedPatients;
            if (selectedPatients == null)
            {
                return;
            }

            try
            {
                PrintDialog printDialog = new PrintDialog();
                bool? printResult = printDialog.ShowDialog();
                if (printResult == true)
                {
                    foreach (object item in selectedPatients)
                    {
                        Patient selectedPatient = (Patient)item;
                        Patient thePatient = null;
                        _patientManager.GetPatient(selectedPatient.ID, ref thePatient);
                        PatientPrint patientPrint = new PatientPrint();
                        patientPrint.Print(thePatient, ref printDialog);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ViewModelMainWindowViewModel.OnPrintPatientDataCommand: " + ex);
            }
        }

        /// <summary>
        /// Chooses the speech table when the server's region ID is among the table's supported IDs,
        /// and the graph otherwise; for example, a region listed only by the chart gets the graph.
        /// The two loops over the lists only write debug log lines.
        /// </summary>
        private bool IsTable()
        {
            List<int> tableLcids = AudiogramChartControl.SpeechAudioTable.SupportedLCIDs;
            List<int> graphLcids = AudiogramChartControl.SpeechChart.SupportedLCIDs;
            foreach (int lcid in tableLcids)
            {
                log.Debug("PatientBrowser MainWindowViewModel ... Print. SpeechAudioTable LCID support " + Convert.ToString(lcid));
            }
            foreach (int lcid in graphLcids)
            {
                log.Debug("PatientBrowser MainWindowViewModel ... Print. SpeechAudioGraph LCID support " + Convert.ToString(lcid));
            }

            int currentLcid = _businessServer.RegionID;
            log.Debug("PatientBrowser MainWindowViewModel ... Print. Current LCID " + Convert.ToString(currentLcid));
            if (tableLcids.Contains(currentLcid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Needs an active patient and a latest audiogram action in _latestActions, set by UpdateUI
        /// or an audiogram action event. Without either, it returns silently. It then records a
        /// usage event, asks for a report comment, and asks for a printer.
        /// </summary>
        private void OnPrintPatientReportSpeechCommand(object obj)
        {
            Patient activePatient = _PatientListControlViewModel.ActivePatient;
            if (activePatient == null)
            {
                return;
            }

            try
            {
                EQATECLog.NoahGUILog(DataCollectorFeatureLog.GUI_PrintSpeechReport);
                Patient thePatient = null;
                _patientManager.GetPatient(activePatient.ID, ref thePatient);
                Privevex.Noah.BusinessAPI.Action audiogramAction = _latestActions.LatestAudiogramAction;
                if (audiogramAction == null)
                {
                    return;
                }

                ReportComments reportComments = new ReportComments(ref _businessServer);
                bool? commentResult = reportComments.ShowDialog();
                string comment = reportComments._Comment;
                // Only an explicit false stops here; a null dialog result still goes on to
                // printing.
                if (commentResult == false)
                {
                    return;
                }

                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    if (IsTable())
                    {
                        PatientDataSpeechTable speechTable = new PatientDataSpeechTable();
                        PrintCfgManager printCfgManager = new PrintCfgManager(_businessServer);
                        // The region ID and user name passed here are the server's values at the
                        // time of printing.
                        speechTable.Print(_businessServer.RegionID, thePatient, _businessServer.CurrentUser.Name, audiogramAction, ref printDialog, comment, ref printCfgManager);
                    }
                    else
                    {
                        PatientDataSpeechGraph speechGraph = new PatientDataSpeechGraph();
                        PrintCfgManager printCfgManager = new PrintCfgManager(_businessServer);
                        speechGraph.Print(_businessServer.RegionID, thePatient, _businessServer.CurrentUser.Name, audiogramAction, ref printDialog, comment, ref printCfgManager);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("ViewModelMainWindowViewModel.OnPrintPatientReportSeparateCommand:: Exception. Error " + ex);
            }
        }

        /// <summary>
        /// Same steps as the speech report, printing the one-audiogram layout. The user name is
        /// read before the comment dialog opens.
        /// </summary>
        private void OnPrintPatientReportBineuralCommand(object obj)
        {
            Patient activePatient = _PatientListControlViewModel.ActivePatient;
            if (activePatient == null)
            {
                return;
            }

            try
            {
                EQATECLog.NoahGUILog(DataCollectorFeatureLog.GUI_PrintBinauralReport);
                Patient thePatient = null;
                _patientManager.GetPatient(activePatient.ID, ref thePatient);
                Privevex.Noah.BusinessAPI.Action audiogramAction = _latestActions.LatestAudiogramAction;
                if (audiogramAction == null)
                {
                    return;
                }

                string userName = _businessServer.CurrentUser.Name;
                ReportComments reportComments = new ReportComments(ref _businessServer);
                bool? commentResult = reportComments.ShowDialog();
                string comment = reportComments._Comment;
                if (commentResult == false)
                {
                    return;
                }

                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    PatientDataOneAudiogram oneAudiogram = new PatientDataOneAudiogram();
                    PrintCfgManager printCfgManager = new PrintCfgManager(_businessServer);
                    oneAudiogram.Print(_businessServer.RegionID, thePatient, userName, audiogramAction, ref printDialog, comment, ref printCfgManager);
                }
            }
            catch (Exception ex)
            {
                log.Error("ViewModelMainWindowViewModel.OnPrintPatientReportBineuralCommand:: Exception. Error " + ex);
            }
        }

        /// <summary>
        /// Same steps as the other report commands, printing the two-audiogram layout.
        /// </summary>
        private void OnPrintPatientReportSeparateCommand(object obj)
        {
            Patient activePatient = _PatientListControlViewModel.ActivePatient;
            if (activePatient == null)
            {
                return;
            }

            try
            {
                EQATECLog.NoahGUILog(DataCollectorFeatureLog.GUI_PrintSeparateReport);
                Patient thePatient = null;
                _patientManager.GetPatient(activePatient.ID, ref thePatient);
                Privevex.Noah.BusinessAPI.Action audiogramAction = _latestActions.LatestAudiogramAction;
                if (audiogramAction == null)
                {
                    return;
                }

                string userName = _businessServer.CurrentUser.Name;
                ReportComments reportComments = new ReportComments(ref _businessServer);
                bool? commentResult = reportComments.ShowDialog();
                string comment = reportComments._Comment;
                if (commentResult == false)
                {
                    return;
                }

                PrintDialog printDialog = new PrintDialog();
                if (printDialog.ShowDialog() == true)
                {
                    PatientDataTwoAudiograms twoAudiograms = new PatientDataTwoAudiograms();
                    PrintCfgManager printCfgManager = new PrintCfgManager(_businessServer);
                    twoAudiograms.Print(_businessServer.RegionID, thePatient, userName, audiogramAction, ref printDialog, comment, ref printCfgManager);
                }
            }
            catch (Exception ex)
            {
                log.Error("ViewModelMainWindowViewModel.OnPrintPatientReportSeparateCommand:: Exception. Error " + ex);
            }
        }

        #endregion

        #region command methods and actions

   
        /// <summary>
        /// Gives the list all the width: with star widths of 1 and 0, the content column takes
        /// none.
        /// </summary>
        private void OnListViewCommand(object obj)
        {
            if (!IsStarting)
                EQATECLog.NoahGUILog(DataCollectorFeatureLog.GUI_LE_Menu);

            View.PatientListColumnWidth = new GridLength(1, GridUnitType.Star);
            View.ContentAreaColumnWidth = new GridLength(0, GridUnitType.Star);
            View.IsCheckedListView = true;
            View.IsCheckedCompactListView = false;
            View.IsCheckedNormalListView = true;
        }

        /// <summary>
        /// Star widths of 1 and 3.5: the list gets 1/4.5 of the shared width, about 22%, and the
        /// content area the rest.
        /// </summary>
        private void OnMixedViewCommand(object obj)
        {
            if (!IsStarting)
                EQATECLog.NoahGUILog(DataCollectorFeatureLog.GUI_RE_Menu);

            View.PatientListColumnWidth = new GridLength(1, GridUnitType.Star);
            View.ContentAreaColumnWidth = new GridLength(3.5, GridUnitType.Star);
            View.IsCheckedMixedView = true;
            View.IsCheckedCompactListView = false;
            View.IsCheckedNormalListView = true;
        }

        /// <summary>
        /// Star widths of 0.1 and 3.5: the list shrinks to about 2.8% (0.1/3.6) and switches to the
        /// compact list.
        /// </summary>
        private void OnDetailViewCommand(object obj)
        {
               if (!IsStarting)
            EQATECLog.NoahGUILog(DataCollectorFeatureLog.GUI_RD_Menu);

            View.PatientListColumnWidth = new GridLength(0.1, GridUnitType.Star);
            View.ContentAreaColumnWidth = new GridLength(3.5, GridUnitType.Star);
            View.IsCheckedDetailView = true;
            View.IsCheckedCompactListView = true;
            View.IsCheckedNormalListView = false;
        }

        /// <summary>
        /// Chooses the console plugin from the message group: 1 and 3 open the database plugin, 2
        /// the licence plugin, and 4 or any other value the messages plugin. A non-message argument
        /// does nothing. Errors are logged and rethrown.
        /// </summary>
        private void OnMessagePluginOpenCommand(object obj)
        {
            try
            {
                Noah4MessageModel message = obj as Noah4MessageModel;
                if (message != null)
                {
                    Privevex.Noah.BusinessAPI.BusinessAPI.NoahConsoleAction action;
                    switch (message.MessageGroup)
                    {
                        case 1:
                        case 3:
                            action = Privevex.Noah.BusinessAPI.BusinessAPI.NoahConsoleAction.ShowDatabasePlugin;
                            break;
                        case 2:
                            action = Privevex.Noah.BusinessAPI.BusinessAPI.NoahConsoleAction.ShowLicensePlugin;
                            break;
                        case 4:
                        default:
                            action = Privevex.Noah.BusinessAPI.BusinessAPI.NoahConsoleAction.ShowMessagesPlugin;
                            break;
                    }

                    // The request goes through the dispatcher helper with no icon, empty text and
                    // -1 as its last argument.
                    this.Dispatcher.InvokeIfRequired(() => _businessServer.NoahConsoleActionRequest(action, Privevex.Noah.BusinessAPI.BusinessAPI.NoahConsoleActionIcon.None, "", -1), DispatcherPriority.DataBind);
                }
            }
            catch (Exception ex)
            {
                log.Error("MainWindowViewModel.OnMessagePluginOpenCommand: ", ex);
                throw;
            }
        }


        private void OnShowAdvancedSearchCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() => _PatientListControlViewModel.ShowAdvancedCommand.Execute(null), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Refreshes only when the search box is blank and show-all is on. It restarts the
        /// dispatcher timer after every tick, whether or not a refresh ran.
        /// </summary>
        private void OnUpdatePatientListCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     if (string.IsNullOrWhiteSpace(_PatientListControlViewModel.SearchText) && View.IsShowAllPatientsChecked)
                                                     {
                                                         UpdatePatientList();
                                                     }
                                                     if (_dispatcherTimer != null)
                                                     {
                                                         _dispatcherTimer.Start();
                                                     }
                                                 },
                                             DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Launches the module for the latest audiogram, but only when the server has a current
        /// patient.
        /// </summary>
        private void OnOpenLatestAudiogramCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     if (_businessServer.CurrentPatient != null)
                                                     {
                                                         _LatestAudiogramControlViewModel.LaunchModuleWithActionCommand.Execute(null);
                                                     }
                                                 },
                                             DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Moves one step toward the wider list: detail becomes list, and list becomes mixed. Mixed
        /// stays as it is. The flag is set first, then the status bar's command runs, which points
        /// at the same view handlers.
        /// </summary>
        private void OnShiftToLeftViewCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     if (View.IsCheckedDetailView)
                                                     {
                                                         View.IsCheckedListView = true;
                                                         _StatusBarControlViewModel.ListViewCommand.Execute(null);
                                                     }
                                                     else if (View.IsCheckedListView)
                                                     {
                                                         View.IsCheckedMixedView = true;
                                                         _StatusBarControlViewModel.MixedViewCommand.Execute(null);
                                                     }
                                                     if (_dispatcherTimer != null)
                                                     {
                                                         _dispatcherTimer.Start();
                                                     }
                                                 }
                                             , DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Moves one step toward the detail view: mixed becomes list, and list becomes detail.
        /// Detail stays as it is.
        /// </summary>
        private void OnShiftToRightViewCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     if (View.IsCheckedMixedView)
                                                     {
                                                         View.IsCheckedListView = true;
                                                         _StatusBarControlViewModel.ListViewCommand.Execute(null);
                                                     }
                                                     else if (View.IsCheckedListView)
                                                     {
                                                         View.IsCheckedDetailView = true;
                                                         _StatusBarControlViewModel.DetailViewCommand.Execute(null);
                                                     }

                                                 }
                                             , DispatcherPriority.DataBind);
        }

        /// <summary>
        /// The parameter is the shortcut's number as a string: "1" to "10" map to module indexes 0
        /// to 9. "0" gives -1 and is ignored, as are indexes at or beyond the module count. A
        /// non-numeric string makes int.Parse throw.
        /// </summary>
        private void OnLaunchModuelUsingShortCutKeyCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     int moduleIndex = int.Parse((string)obj);
                                                     moduleIndex--;
                                                     if (moduleIndex < 0 || moduleIndex > 9)
                                                     {
                                                         return;
                                                     }

                                                     List<NoahModule> modules = _ModuleBarControlViewModel.NoahModules;
                                                     int moduleCount = modules.Count;
                                                     if (moduleIndex < moduleCount)
                                                     {
                                                         NoahModule module = _ModuleBarControlViewModel.NoahModules[moduleIndex];
                                                         if (module != null)
                                                         {
                                                             try
                                                             {
                                                                 module.Module.LaunchWithAction(null);
                                                             }
                                                             catch (Noah_E_Module_Already_LaunchedException)
                                                             {
                                                                 int errorID;
                                                                 string header, text;
                                                                 DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_Already_LaunchedException", out errorID, out header, out text, _businessServer.LanguageID);
                                                                 CustomMessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Error);
                                                             }
                                                             catch (Exception ex)
                                                             {
                                                                 ShowExceptionErrorMessage();
                                                                 log.Debug("BusinessSystemControlsLibrary.Controls.MenuBarControlViewModel.OnMenuModuleLaunchClick " + ex);
                                                             }
                                                         }
                                                     }
                                                 }
                                             , DispatcherPriority.DataBind);
        }
      
        private void OnAddNewPatientCommand(object obj)
        {
            this.Dispatcher.InvokeIfRequired(() => _PatientListControlViewModel.AddPatientCommand.Execute(null), DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Edits the patient shown in the contact panel through the patient list's edit logic.
        /// Errors are logged and rethrown.
        /// </summary>
        private void OnEditPatientCommand(object obj)
        {
            try
            {
                Patient selectedPatient = _ContactInfoControlViewModel.ActivePatient;
                _PatientListControlViewModel.OnEditPatientCommand(selectedPatient);
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel.OnEditPatientCommand() " + ex);
                throw;
            }
        }

        /// <summary>
        /// Lays the module bar out again for the new state, except when minimizing or when
        /// restoring from minimized to Normal. Example: Maximized, then Minimized (skipped), then
        /// Normal (skipped, since the previous state was Minimized), then Maximized calls
        /// Init(Maximized). _winOldState is updated before the checks, so skipped states are still
        /// remembered.
        /// </summary>
        private void OnWindowStateChangedAction(object obj)
        {
            Window theWindow = obj as Window;
            if (theWindow != null)
            {
                System.Windows.WindowState winState = theWindow.WindowState;
                System.Windows.WindowState previousState = _winOldState;
                _winOldState = winState;

                if (winState == WindowState.Minimized)
                {
                    return;
                }
                else if (winState == WindowState.Normal && previousState == WindowState.Minimized)
                {
                    return;
                }
                _ModuleBarControlViewModel.Init(winState);
            }
        }

        /// <summary>
        /// Modal field-setup dialog, using the shared rights. Nothing is refreshed here after it
        /// closes.
        /// </summary>
        private void OnMenuPatientDataSetupCommand(object obj)
        {
            CommonControlsLibrary.PatientFieldsSetupWindow patientDataSetupDialog = new CommonControlsLibrary.PatientFieldsSetupWindow();
            PatientFieldsSetupControlViewModel patientFielldSetupControlViewmodel = new PatientFieldsSetupControlViewModel(_businessServer, null, 0, false, _noahUserRights);
            patientDataSetupDialog.DataContext = patientFielldSetupControlViewmodel;
            patientDataSetupDialog.ShowDialog();
        }

        private void OnMenuCustomReportText(object obj)
        {
            CustomReportText customReportText = new CustomReportText(ref _businessServer);
            customReportText.ShowDialog();
        }

        /// <summary>
        /// Modal. While it is open, each MuduleBarUpdated from the dialog makes OnModuleBarUpdated
        /// rebuild the module bar from the server. Errors are logged and rethrown.
        /// </summary>
        private void OnMenuConfigModuleBarCommand(object obj)
        {
            try
            {
                // Creates a Window which looks exactly like ModuleBarConfigWindow.xaml
                ModuleBarConfigWindow moduleBarWin = new ModuleBarConfigWindow();

                // Creates a viewmodel which then looks exactly like ModuleBarConfigControlViewModel.cs
                ModuleBarConfigControlViewModel moduleConfigViewModel = new ModuleBarConfigControlViewModel(_ModuleBarControlViewModel.NoahModules, _moduleBarConfiguration);
                // registers the function OnModuleBarUpdate with the delegate on the model.
                moduleConfigViewModel.MuduleBarUpdated += OnModuleBarUpdated;
                // Attaches the viewmodel to the window
                moduleBarWin.DataContext = moduleConfigViewModel;

                //Shows the window
                moduleBarWin.ShowDialog();


            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel::OnMenuConfigModuleBarCommand() " + ex);
                throw;
            }
        }

        /// <summary>
        /// Rebuilds the module bar through the dispatcher helper at Normal priority, since the
        /// configuration dialog may raise the update on its own terms.
        /// </summary>
        private void OnModuleBarUpdated()
        {
            try
            {
                this.Dispatcher.InvokeIfRequired(() => _ModuleBarControlViewModel.Init(_businessServer), DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel::OnModuleAdded() " + ex);
                throw;
            }

        }

        /// <summary>
        /// The argument must be a boxed int culture ID. With a positive ID, the culture is applied
        /// and every language-dependent part is rebuilt: module bar, advanced search (recreated
        /// with the user names), patient list, status bar, session browser, the active patient's
        /// banner and contact panel, and the news. The region is then re-read from the settings in
        /// every case.
        /// </summary>
        private void OnMenuLanguageChangedCommand(object obj)
        {
            try
            {
                int cultureID = (int)obj;

                if (SetCulture(cultureID))
                {
                    _ModuleBarControlViewModel.Init(_businessServer);
                    _PatientListControlViewModel.AdvancedSearchControlViewModel = new AdvancedSearchControlViewModel(_businessServer, _userManager.GetAllUserNames());

                    _PatientListControlViewModel.LanguageChanged();
                    SetStatusBar(new PatientManagerEventArgs(""));
                    _SessionBrowserControlViewModel.Reload();
                    if (_PatientListControlViewModel.ActivePatient != null)
                    {
                        // The active patient is reloaded from the patient manager so the banner,
                        // contact fields and categories are initialized again after the change.
                        Patient thePatient = new Patient();
                        _patientManager.GetPatient(_PatientListControlViewModel.ActivePatient.ID, ref thePatient);

                        _PatientBannerControlViewModel.Init(thePatient);
                        _ContactInfoControlViewModel.ActivePatient = thePatient;
                        PatientFieldsSetupControlViewModel viewModel = new PatientFieldsSetupControlViewModel(_businessServer, null, 0, false, _noahUserRights);
                        _ContactInfoControlViewModel.GetFieldsValues(viewModel.NormalPatientFields);
                        _ContactInfoControlViewModel.CategoriesSelected = viewModel.GetCategoriesForPatient(thePatient.ID);
                    }
                    LoadNewsContents();
                }
                // Runs even when the culture was not changed, for example after the wizard changed
                // only the region.
                OnRegionChanged(_businessSystemSettings.GetCountryID());

            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel.OnMenuLanguageChangedCommand() " + ex);

                throw;
            }
        }

        /// <summary>
        /// A non-positive ID changes nothing and returns false. Otherwise the culture goes to the
        /// localization engine, the server and the stored settings, all with the ID the CultureInfo
        /// reports, and the menu's language item is marked. An unknown positive ID throws from the
        /// CultureInfo constructor.
        /// </summary>
        private bool SetCulture(int cultureID)
        {
            if (cultureID > 0)
            {
                System.Globalization.CultureInfo newCultureInfo = new System.Globalization.CultureInfo(cultureID);
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = newCultureInfo;
                log.InfoFormat("Culture Changed:{0} , LCID:{1}", newCultureInfo.Name, newCultureInfo.LCID);
                _businessServer.LanguageID = newCultureInfo.LCID;
                _businessSystemSettings.UpdateLanguageID(newCultureInfo.LCID);

                _MenuBarControlViewModel.SetLanguageMenuAsSelected();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Settings are reloaded before the wizard is filled, so it starts from what is stored now.
        /// The language change handler runs afterwards even when the wizard was cancelled, and
        /// applies the stored language and region again.
        /// </summary>
        private void OnMenuNoahConfigWizardCommand(object obj)
        {
            try
            {
                NoahConfigurationWizardViewModel wizardViewModel = new NoahConfigurationWizardViewModel(_languageSettings);
                BusinessSystemControlsLibrary.Controls.Wizard.NoahWizardDialogBox wizard = new BusinessSystemControlsLibrary.Controls.Wizard.NoahWizardDialogBox(wizardViewModel);
                NoahConfigurationWizardViewModel wizardData = wizard.WizardData;

                _businessSystemSettings = new BusinessSystemSettings();
                SetWizardDataFromConfig(wizardData);

                bool? theResult = wizard.ShowDialog();

                if (theResult == true)
                {
                    SetConfigDataFromWizard(wizardData);
                }

                OnMenuLanguageChangedCommand(_businessSystemSettings.GetLanguageID());
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel.OnMenuNoahConfigWizardCommand() " + ex);
            }
        }

        /// <summary>
        /// The configuration wizard of the first start (or -forceconfig), before the login and the main
        /// window: the settings go in and out as with the menu's wizard. On the first start there is no
        /// server profile yet: the wizard starts on one of this computer, which its Finish then updates.
        /// </summary>
        internal static void ShowNoahConfigWizard(Privevex.Noah.BusinessAPI.BusinessAPI businessServer, LanguageSettings languageSettings)
        {
            try
            {
                // A bare instance made with the parameterless constructor: only the two fields the
                // wizard helpers read are set, and its dispatcher is that of the calling thread.
                MainWindowViewModel viewModel = new MainWindowViewModel { _businessServer = businessServer, _businessSystemSettings = new BusinessSystemSettings() };
                // SetWizardDataFromConfig and SetConfigDataFromWizard both read
                // GetLastUsedProfile. When stored profiles exist but none is marked as last used,
                // the first stored profile becomes the last used one.
                if (viewModel._businessSystemSettings.GetLastUsedProfile() == null)
                {
                    List<ServerProfile> serverProfiles = viewModel._businessSystemSettings.GetServerProfiles();
                    if (serverProfiles == null)
                    {
                        viewModel._businessSystemSettings.AddServerProfile("Noah Server", Environment.MachineName, true, false);
                    }
                    else
                    {
                        viewModel._businessSystemSettings.UpdateLastUsedProfile(serverProfiles[0]);
                    }
                }
                // The server gets the stored language and region first, because
                // SetWizardDataFromConfig selects the wizard's language and region by the server's
                // IDs.
                businessServer.LanguageID = viewModel._businessSystemSettings.GetLanguageID();
                businessServer.RegionID = viewModel._businessSystemSettings.GetCountryID();
                BusinessSystemControlsLibrary.Controls.Wizard.NoahWizardDialogBox wizard = new BusinessSystemControlsLibrary.Controls.Wizard.NoahWizardDialogBox(new NoahConfigurationWizardViewModel(languageSettings));
                viewModel.SetWizardDataFromConfig(wizard.WizardData);

                if (wizard.ShowDialog() == true)
                {
                    // Settings are written only on Finish; a cancelled first-start wizard leaves
                    // them as they were.
                    viewModel.SetConfigDataFromWizard(wizard.WizardData);
                }
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel.ShowNoahConfigWizard() " + ex);
            }
        }

        /// <summary>
        /// Acts only on a real change. The audiogram control then gets its latest action again,
        /// together with the new country code.
        /// </summary>
        private void OnRegionChanged(int countryID)
        {
            if (countryID != _businessServer.RegionID)
            {
                _businessServer.RegionID = countryID;
                _LatestAudiogramControlViewModel.LatestAudiogramAction = _latestActions.LatestAudiogramAction;
                _LatestAudiogramControlViewModel.CountryCode = countryID;
            }
        }

        /// <summary>
        /// Writes the wizard's choices to the settings. Installation type is 1 for standalone (this
        /// computer as server), 2 for remote (the entered server name), 3 for local or remote (the
        /// entered name, or this computer when blank), and 0 with an empty address when no option
        /// is set. The last used profile receives the address, and broadcast is enabled only for
        /// type 1.
        /// </summary>
        private void SetConfigDataFromWizard(NoahConfigurationWizardViewModel wizardData)
        {
            // With no language installed none can be chosen (nor a region the list lacks): the settings' one stays, the computer's on the first start.
            wizardData.SelectedLanguage = wizardData.SelectedLanguage ?? new Language { ID = _businessServer.LanguageID };
            wizardData.SelectedRegion = wizardData.SelectedRegion ?? new Language { ID = _businessServer.RegionID };
            int selectedLanguageID = wizardData.SelectedLanguage.ID;
            int selectedRegionID = wizardData.SelectedRegion.ID;
            int type = 0;
            string serverAddress = string.Empty;
            // The last used profile's name is taken here, so that profile is updated in place. A
            // last used profile must therefore exist before this call.
            string serverName = _businessSystemSettings.GetLastUsedProfile().ProfileName;
            string localProfileName = "Local Noah Server";

            if (wizardData.IsStandalone)
            {
                // Standalone uses this computer as the server, and stores the internet update
                // setting only when that option is chosen.
                type = 1;
                serverAddress = Environment.MachineName;
                if (wizardData.UseInternetUpdate)
                    SetUseInternetupdate();

            }
            else if (wizardData.IsRemoteNoahServer)
            {
                type = 2;
                serverAddress = wizardData.NoahServerName;
            }
            else if (wizardData.IsLocalOrRemoteNoahServer)
            {
                type = 3;
                // A blank server name means this computer. SetWizardDataFromConfig shows this
                // computer's name as blank, so the two directions match.
                serverAddress = string.IsNullOrWhiteSpace(wizardData.NoahServerName) ? Environment.MachineName : wizardData.NoahServerName;
                if (wizardData.UseInternetUpdateServer)
                    SetUseInternetupdate();

            }

            // Copies the region's default audiogram profile before the new region is stored.
            SetNoahAudiogramProfile(selectedRegionID);

            _businessSystemSettings.UpdateLanguageID(selectedLanguageID);
            _businessSystemSettings.UpdateCountryID(selectedRegionID);
            _businessSystemSettings.UpdateInstallationType(type);

            // Type 3 also keeps a separate local profile that points at this computer. It is added
            // once, and IsProfileAlreadyExists keeps later runs from adding it again.
            if (type == 3 &&
                !_businessSystemSettings.IsProfileAlreadyExists(localProfileName))
            {
                _businessSystemSettings.AddServerProfile(localProfileName, Environment.MachineName, false, false);
            }

            // Updating keeps the profile's name and marks it as last used; adding creates it as
            // last used with the login system off.
            if (_businessSystemSettings.IsProfileAlreadyExists(serverName))
            {
                _businessSystemSettings.UpdateServerProfile(serverName, serverName, serverAddress, lastUsedProfile: true, isLoginSystemEnabled: null);
            }
            else
            {
                _businessSystemSettings.AddServerProfile(serverName, serverAddress, true, false);
            }

            // Broadcast is switched on for the standalone type only and switched off for every
            // other type, including 0.
            if (type == 1)
            {
                CoreUtil.ServerSettings.Instance.BroadCastEnabled = true;
            }
            else
            {
                CoreUtil.ServerSettings.Instance.BroadCastEnabled = false;
            }

        }
        /// <summary>
        /// Stores UseInternetUpdate = True on the server under the scope
        /// UseInternetUpdate_UseInternetUpdate. It first deletes that scope, then writes the value,
        /// each step through the dispatcher helper. A failed delete is only logged, and the write
        /// is still tried; a failed write also shows an error box.
        /// </summary>
        public void SetUseInternetupdate()
        {
            string scope = "UseInternetUpdate";
            string property = "UseInternetUpdate";
            try
            {
                this.Dispatcher.InvokeIfRequired(() =>
                {
                    Noah4SystemCommand command = new Noah4SystemCommand();
                    command.Command = Noah4SystemCommandEnum.DeleteConfigurationDatabyScope;
                    Noah4ConfigurationDataByPropertyValue data = new Noah4ConfigurationDataByPropertyValue();
                    data.Scope = scope + "_" + property;
                    command.Data = data;
                    object commandObject = command;
                    _businessServer.HandleNoahDataWrapper(ref commandObject);
                }, DispatcherPriority.Normal);
            }
            catch (Exception e)
            {
                log.ErrorFormat("SaveConfiguration {0}", e);
            }

            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    log.DebugFormat("Arguments: {0} {1} {2}", scope, property, "True");
                }
                this.Dispatcher.InvokeIfRequired(() =>
                {
                    Noah4SystemCommand command = new Noah4SystemCommand();
                    command.Command = Noah4SystemCommandEnum.PutConfigurationDataByPropertyValue;
                    Noah4ConfigurationDataByPropertyValue data = new Noah4ConfigurationDataByPropertyValue();
                    data.Scope = scope + "_" + property;
                    data.Property = property;
                    data.Value = "True";
                    command.Data = data;
                    object commandObject = command;
                    _businessServer.HandleNoahDataWrapper(ref commandObject);
                }, DispatcherPriority.Normal);
            }
            catch (Exception e)
            {
                log.ErrorFormat("SaveConfiguration {0}", e);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");
            }
        }

        /// <summary>
        /// Fills the wizard from the stored settings and the server's IDs. A language or region
        /// missing from the wizard's lists leaves that selection null, and SetConfigDataFromWizard
        /// later replaces it with the server's ID.
        /// </summary>
        private void SetWizardDataFromConfig(NoahConfigurationWizardViewModel wizardData)
        {
            wizardData.NoahServerName = _businessSystemSettings.GetLastUsedProfile().ServerName;

            wizardData.SelectedLanguage = wizardData.Languages.Find(x => x.ID == _businessServer.LanguageID);
            wizardData.SelectedRegion = wizardData.Regions.Find(x => x.ID == _businessServer.RegionID);

            // An installation type other than 1 to 3, such as 0, sets no option in the wizard.
            switch (_businessSystemSettings.GetInstallationType())
            {
                case 1:
                    wizardData.IsStandalone = true;
                    break;
                case 2:
                    wizardData.IsRemoteNoahServer = true;
                    break;
                case 3:
                    // For type 3, a server name equal to this computer is shown blank. A blank
                    // name is saved back as this computer, so the round trip keeps the value.
                    if (wizardData.NoahServerName == Environment.MachineName)
                        wizardData.NoahServerName = "";
                    wizardData.IsLocalOrRemoteNoahServer = true;
                    break;

            }
        }

        #endregion

        #region BAPI Event Handling

        /// <summary>
        /// Runs on whatever thread the business server raises its event on, and each handled case
        /// passes the work on. Session and patient deletions share the action-removed path, whose
        /// UI refresh reloads the session browser. The listed other events are ignored, and only
        /// unlisted values write a debug line.
        /// </summary>
        public void OnNoahBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            switch (arg.EventType)
            {
                case NOAHEventType.NoahEvtActionAdded:
                    OnActionAdded(arg);
                    break;
                case NOAHEventType.EventTypeActionRemoved:
                    OnActionRemoved(arg);
                    break;
                case NOAHEventType.EventTypeActionUpdated:
                    OnActionUpdated(arg);
                    break;
                case NOAHEventType.EventTypeSessionDeleted:
                    OnActionRemoved(arg);
                    break;
                case NOAHEventType.EventTypeChangedPatient:
                    OnPatientChanged(arg);
                    break;
                case NOAHEventType.EventTypePatientDeleted:
                    OnActionRemoved(arg);
                    break;
                case NOAHEventType.GPDP_SENDEVENT:
                    OnGPDPEventReceived(arg);
                    break;
                case NOAHEventType.EventTypeNone:
                case NOAHEventType.EventTypeNoahInitialized:
                case NOAHEventType.EventTypeNoahTerminating:
                case NOAHEventType.EventTypeNewPatientCreated:
                case NOAHEventType.EventTypeRecordSetModified:
                case NOAHEventType.EventTypeActionIDChanged:
                case NOAHEventType.EventTypePatientsExported:
                case NOAHEventType.EventTypePatientsImported:
                case NOAHEventType.EventTypePatientIMPortFail:
                case NOAHEventType.EventTypeFinishSound:
                case NOAHEventType.EventTypeClearLeftAudiogram:
                case NOAHEventType.EventTypeClearRightAudiogram:
                case NOAHEventType.EventTypeUpdateAction104:
                case NOAHEventType.EventTypeMeasurementMarkerSet:
                case NOAHEventType.EventTypeModuleCount:
                case NOAHEventType.EventTypeModuleInfo:
                case NOAHEventType.EventTypeNodeLockRegistered:
                case NOAHEventType.EventTypeLEDFlashed:
                case NOAHEventType.EventTypeLEDClosed:
                case NOAHEventType.EventTypeSimulateSaveAudiogramData:
                case NOAHEventType.EventTypeSessionChanged:
                case NOAHEventType.EventTypeModuleTerminating:
                case NOAHEventType.EventTypeUpdateMode:
                case NOAHEventType.EventTypeUpdateModeCompleted:
                case NOAHEventType.EventTypeRemoteControlData:
                case NOAHEventType.EventTypeStartingPatientRefit:
                case NOAHEventType.EventTypeRemovingPatient:
                case NOAHEventType.EventTypePartitionTableUpdateSimulation:
                case NOAHEventType.EventTypeChangedSelPartition:
                case NOAHEventType.EventTypeNewAudiogramAdded:
                case NOAHEventType.EventTypeImportAddSingle:
                case NOAHEventType.EventTypeImportUpdateSingle:
                case NOAHEventType.EventTypeImportPatientODBData:
                case NOAHEventType.EventTypeExportPatientODBData:
                    break;
                default:
                    log.Debug("PatientBrowser.ViewModel.MainWindowViewModel::OnNoahBusinessAPIEvent(): Unknown event type");
                    break;
            }      
        }

        private void OnCurrentPatientDeleted(IBusinessAPIEventArg eventArgs)
        {
            log.ErrorFormat("OnCurrentPatientDeleted() called ");
            if (eventArgs.PatientId == _businessServer.CurrentPatient.ID && _PatientListControlViewModel.ActivePatient.ID > 0)
            {
                _PatientListControlViewModel.ActivePatient = new Patient { ID = 0 };
                UpdatePatientList();
            }
        }

        /// <summary>
        /// Runs on its own thread, started by the action handlers. The action is looked up, the
        /// matching panel updated and the session browser reloaded only when the event's patient is
        /// the server's current patient. A removed action isn't found any more, so in that case
        /// only the session browser reloads.
        /// </summary>
        void UpdateUIOnActionEvent(object args)
        {
            StartStopProgressBar(true);

            this.Dispatcher.InvokeIfRequired(() =>
            {
                IBusinessAPIEventArg eventArgs = (IBusinessAPIEventArg)args; 
                if (_businessServer.CurrentPatient != null && _businessServer.CurrentPatient.ID == eventArgs.PatientId)
                {
                    Privevex.Noah.BusinessAPI.Action theAction = GetActionFromSession(eventArgs);
                    bool needUpdateDevicesControl = false;
                    if (theAction != null)
                    {
                        // Data type 1 updates the latest audiogram and the print menus. Codes 129,
                        // 130 and 133 fill the left selection, right selection and remote control
                        // slots, and then the devices panel is rebuilt. Any other code changes
                        // only the session browser.
                        switch (theAction.DataType.Code)
                        {
                            case 1:
                                _latestActions.LatestAudiogramAction = theAction;
                                // Cleared before being set again, so the control receives two
                                // assignments even when the same action object arrives again.
                                _LatestAudiogramControlViewModel.LatestAudiogramAction = null;
                                _LatestAudiogramControlViewModel.LatestAudiogramAction = _latestActions.LatestAudiogramAction;
                                _LatestAudiogramControlViewModel.CountryCode = _businessServer.RegionID;
                                _LatestAudiogramControlViewModel.LanguageCode = _businessServer.LanguageID;
                                if (_PatientListControlViewModel._selectedPatients != null)
                                {
                                    if (_PatientListControlViewModel._selectedPatients.Count > 0 && _noahUserRights.PrintClientDemographicData == Visibility.Visible)
                                    {
                                        _MenuBarControlViewModel.IsPatientDataPrintEnabled = true;
                                    }
                                    if (_noahUserRights.PrintNoahRelatedActions == Visibility.Visible &&
                                        _noahUserRights.PrintNoahRelatedActions == Visibility.Visible)
                                    {
                                        // Report menus follow whether the current patient now has
                                        // any data type 1 action: on when one exists, off
                                        // otherwise.
                                        if (HasPatientAudiogramAction())
                                        {
                                            _MenuBarControlViewModel.IsPatientReportTwoEnabled = true;
                                            _MenuBarControlViewModel.IsPatientReportOneEnabled = true;
                                            _MenuBarControlViewModel.IsPatientReportSpeechEnabled = true;
                                        }
                                        else
                                        {
                                            _MenuBarControlViewModel.IsPatientReportTwoEnabled = false;
                                            _MenuBarControlViewModel.IsPatientReportOneEnabled = false;
                                            _MenuBarControlViewModel.IsPatientReportSpeechEnabled = false;
                                        } 
                                       
                                    }
                                }
                                break;
                            case 129:
                                _latestActions.LeftSelection = theAction;
                                needUpdateDevicesControl = true;
                                break;
                            case 130:
                                _latestActions.RightSelection = theAction;
                                needUpdateDevicesControl = true;
                                break;
                            case 133:
                                _latestActions.RemoteControl = theAction;
                                needUpdateDevicesControl = true;
                                break;
                        }
                    }
                    if (needUpdateDevicesControl)
                    {
                        _DevicesControlViewModel.InitDevices(_latestActions);
                    }

                    _SessionBrowserControlViewModel.Reload();
                }
                else
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("MainWindowViewModel.OnNoahBusinessAPIEvent: No update of GUI because there is a mistmatch between current patient {0} and patient id in event {1}", (_businessServer.CurrentPatient == null ? "(null)" : _businessServer.CurrentPatient.ID.ToString()), eventArgs.PatientId);
                    }
                }
            },
                                  DispatcherPriority.DataBind);
            // Clears the processing indicator once the dispatcher helper has returned.
            StartStopProgressBar(false);
        }

        /// <summary>
        /// Rebuilds the panels for the server's current patient: latest actions, audiogram control,
        /// devices panel, and the session browser with the user's action rights.
        /// </summary>
        private void UpdateUI(object args)
        {
                StartStopProgressBar(true);

                this.Dispatcher.InvokeIfRequired(() =>
                            {
                                _latestActions.Init(_businessServer.CurrentPatient, false);
                                _LatestAudiogramControlViewModel.LatestAudiogramAction = _latestActions.LatestAudiogramAction;
                                _LatestAudiogramControlViewModel.CountryCode = _businessServer.RegionID;
                                _LatestAudiogramControlViewModel.LanguageCode = _businessServer.LanguageID;

                                _DevicesControlViewModel.InitDevices(_latestActions);

                                // Each double negation reduces to the right being Visible:
                                // showNoahActions follows DeleteData, and printNoahActions follows
                                // PrintNoahRelatedActions.
                                bool showNoahActions = !(_noahUserRights.DeleteData == Visibility.Visible ? false : true);
                                bool printNoahActions = !(_noahUserRights.PrintNoahRelatedActions == Visibility.Visible ? false : true);
                                bool viewNoahActions = _noahUserRights.ViewNoahRelatedActions;
                                _SessionBrowserControlViewModel.Init(_businessServer,
                                                                     showNoahActions,
                                                                     printNoahActions,
                                                                     viewNoahActions, false);
                                
                            },
                            DispatcherPriority.DataBind);
                StartStopProgressBar(false);
            
        }

        /// <summary>
        /// Refreshes the list view only when no search text is entered, show-all is on, and no
        /// advanced search is waiting. Otherwise the call does nothing, and the current search
        /// result stays on screen.
        /// </summary>
        private void UpdatePatientList()
        {
            try
            {
                 log.Debug("PatientBrowser.ViewModel.MainWindowViewModel::UpdatePatientList: ");

                this.Dispatcher.InvokeIfRequired(() =>
                {
                    if (string.IsNullOrWhiteSpace(_PatientListControlViewModel.SearchText) && View.IsShowAllPatientsChecked)
                    {
                        if (_PatientListControlViewModel.AdvancedSearchControlViewModel == null ||
                            !_PatientListControlViewModel.AdvancedSearchControlViewModel.IsWaiting)
                        {
                            _PatientListControlViewModel.OnListViewCollectionChanged();
                        }
                    }
                },
                        DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel::UpdatePatientList: " + ex);
            }
        }

        /// <summary>
        /// Loads the server's current patient fresh from the patient manager and makes it the
        /// list's active patient. With no current patient nothing changes. Failures show the error
        /// box.
        /// </summary>
        private void OnPatientChanged(IBusinessAPIEventArg args)
        {
            try
            {
                this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     if (_businessServer.CurrentPatient != null)
                                                     {
                                                         Patient thePatient = new Patient();
                                                         _patientManager.GetPatient(_businessServer.CurrentPatient.ID, ref thePatient);
                                                         _PatientListControlViewModel.ActivePatient = thePatient;
                                                     }
                                                 },
                                                 DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel.OnPatientChanged() " + ex);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");
            }
        }

        /// <summary>
        /// Copies the saved layout into View. The start page width follows show-all: 650 when
        /// checked, 350 when not.
        /// </summary>
        private void SetViewProperties()
        {
            try
            {
                this.Dispatcher.InvokeIfRequired(() =>
                {   View.IsCommentsControlExpanded = _viewSettingsFromDB.IsCommentBoxExpanded;
                    View.CommentBoxControlHeight = _viewSettingsFromDB.GetCommentBoxControlHeight();
                    View.IsContactInfoControlExpanded = _viewSettingsFromDB.IsContactInfoBoxExpanded;
                    View.ContactInfoControlHeight = _viewSettingsFromDB.GetContactInfoControlHeight();
                    View.IsDevicesControlExpanded = _viewSettingsFromDB.IsDevicesBoxExpanded;
                    View.DevicesControlHeight = _viewSettingsFromDB.GetDevicesControlHeight();
                    View.WinState = _viewSettingsFromDB.WinState;
                    View.RestoreBounds = _viewSettingsFromDB.RestoreBounds;
                    View.IsShowAllPatientsChecked = _viewSettingsFromDB.IsShowAllPatientsChecked;
                    View.StartPageWidth = (View.IsShowAllPatientsChecked) ? 650 : 350;
                    View.IsCheckedDetailView = _viewSettingsFromDB.IsCheckedDetailView;
                    View.IsCheckedListView = _viewSettingsFromDB.IsCheckedListView;
                }
            ,DispatcherPriority.DataBind);
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel.SetViewProperties() " + ex);
            }
        }

        /// <summary>
        /// Shows the patient content area in place of the welcome screen; called once a patient has
        /// been set.
        /// </summary>
        private void ShowContents()
        {
            View.IsContentAreaVisible = Visibility.Visible;
            View.IsWelcomeScreenVisible = Visibility.Collapsed;
        }

        private void HideContents()
        {
            View.IsContentAreaVisible = Visibility.Collapsed;
            View.IsWelcomeScreenVisible = Visibility.Visible;

            // Resets the columns to the mixed-view ratio of 1 to 3.5.
            View.ContentAreaColumnWidth = new GridLength(3.5, GridUnitType.Star);
            View.PatientListColumnWidth = new GridLength(1, GridUnitType.Star);
        }

        /// <summary>
        /// Runs on a thread-pool thread every 30 seconds. The flag is read and cleared in one lock,
        /// so notifications that arrive during a refresh set it again and are handled on the next
        /// tick. For example, five updates within one interval lead to one refresh.
        /// </summary>
        void PatientListUpdateEvent_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            bool needUpdate = false;

            lock (bPatientListShouldUpdateLock)
            {
                if (bPatientListShouldUpdate)
                {
                    bPatientListShouldUpdate = false;
                    needUpdate = true;
                }
            }

            if (needUpdate)
            {
                // With Enabled off, Elapsed isn't raised again until the finally block turns the
                // timer back on, even when a refresh takes longer than the interval.
                PatientListUpdateEvent.Enabled = false;
                try
                {
                    UpdatePatientList();
                }
                catch (Exception ex)
                {
                    log.Error("PatientBrowser.ViewModel.MainWindowViewModel::PatientListUpdateEvent_Elapsed", ex);
                }
                finally
                {
                    PatientListUpdateEvent.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Guards bPatientListShouldUpdate between the business server's event thread and the
        /// timer's thread-pool thread.
        /// </summary>
        object bPatientListShouldUpdateLock = new object();
       /// <summary>
       /// When something subscribes, patient selections raise this event instead of being applied
       /// here; see OnActivePatientChanging.
       /// </summary>
       public event PatientSelectedDelegate PatientSelected;

        /// <summary>
        /// Handles the server's custom notifications. Patient and action updates only set the flag
        /// for the timer. A database change clears the flag and refreshes at once. An import
        /// request starts the import, a wizard request opens the configuration wizard, and message
        /// changes reload the status bar's messages.
        /// </summary>
        void OnGPDPEventReceived(IBusinessAPIEventArg arg)
        {
            try
            {
                var theEvent = arg.CustomEventData as Noah4Notification;
                if (theEvent != null)
                {
                    log.DebugFormat("PatientBrowser.ViewModel.MainWindowViewModel::OnGPDPEventReceived({0}):", theEvent.NotificationType);

                    switch (theEvent.NotificationType)
                    {
                        case Noah4NotificationTypeEnum.UpdatePatientList:
                        case Noah4NotificationTypeEnum.PatientUpdated:
                        case Noah4NotificationTypeEnum.ActionUpdated:
                            lock (bPatientListShouldUpdateLock)
                            {
                                bPatientListShouldUpdate = true;
                            }
                            break;
                        case Noah4NotificationTypeEnum.DatabaseChanged:
                            lock (bPatientListShouldUpdateLock)
                            {
                                // Cleared first, so the timer doesn't run the same refresh a
                                // second time.
                                bPatientListShouldUpdate = false;
                            }
                            UpdatePatientList();
                            break;
                        case Noah4NotificationTypeEnum.InitiateImport:
                            log.DebugFormat("InitiateImport with file: {0}", theEvent.Command);
                            LaunchImport(theEvent.Command);
                            break;
                        case Noah4NotificationTypeEnum.LaunchConfigWizard:
                            log.DebugFormat("LaunchConfigWizard from outside Noah4 system");
                            this.Dispatcher.InvokeIfRequired(() => OnMenuNoahConfigWizardCommand(null), DispatcherPriority.Normal);
                            break;
                        case Noah4NotificationTypeEnum.MessageAdded:
                        case Noah4NotificationTypeEnum.MessageIssueResolved:
                        case Noah4NotificationTypeEnum.MessageNotResolved:
                            log.DebugFormat("Message event received: {0}", theEvent.NotificationType);
                            // The status bar's message list is replaced as a whole on the
                            // dispatcher, not patched.
                            this.Dispatcher.InvokeIfRequired(() => { _StatusBarControlViewModel.Messages = GetLastUnresolvedCriticalAndSevereMessages(); }, DispatcherPriority.Normal);
                            break;
                        default:
                            log.DebugFormat("Unknown CustomEvent.NotificationType received {0}", theEvent.NotificationType);
                            break;
                    }
                }
                else
                {
                    log.DebugFormat("Unknown CustomEventData parameter received");
                }
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModel.MainWindowViewModel::OnGPDPEventReceived() " + ex);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");
            }
        }

        /// <summary>
        /// Starts a new thread for each event, so the server's event thread doesn't wait for the UI
        /// update. The removed and updated handlers below do the same.
        /// </summary>
        void OnActionAdded(IBusinessAPIEventArg args)
        {
            try
            {
                new Thread(new ParameterizedThreadStart(UpdateUIOnActionEvent)).Start(args);
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.OnActionAdded(): " + ex);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");

            }
        }

        /// <summary>
        /// Finds the event's action by session ID and then by action ID within the current
        /// patient's sessions. It returns null when either is not found or the search throws; a
        /// throw also shows an error box.
        /// </summary>
        private Privevex.Noah.BusinessAPI.Action GetActionFromSession(IBusinessAPIEventArg args)
        {
            try
            {
                foreach (Session session in _businessServer.CurrentPatient.Sessions)
                {
                    if (session.ID == args.SessionId)
                    {
                        Session theSessionId = (Session)session;
                        foreach (Privevex.Noah.BusinessAPI.Action action in theSessionId.Actions)
                        {
                            if (action.ID == args.ActionId)
                            {
                                return (Privevex.Noah.BusinessAPI.Action)action;
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.GetActionFromSession(): " + ex);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");
            }
            return null;
        }

        void OnActionRemoved(IBusinessAPIEventArg args)
        {
            try
            {
                new Thread(new ParameterizedThreadStart(UpdateUIOnActionEvent)).Start(args);
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel::OnActionRemoved():" + ex);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");
            }
        }

        void OnActionUpdated(IBusinessAPIEventArg args)
        {
            try
            {
                new Thread(new ParameterizedThreadStart(UpdateUIOnActionEvent)).Start(args);
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.OnActionUpdated():" + ex);
                ShowExceptionErrorMessage("noah4GuiExceptionReceivedFromBAPI");
            }
        }
        #endregion

        #region Patient Selection

        /// <summary>
        /// Closing the banner clears the active patient. If the last selection came from the
        /// patient list, the list drops its own selection and highlight. Otherwise a patient with
        /// ID 0 is sent through the recent-patient path as an empty selection. The start page
        /// reloads in both cases.
        /// </summary>
        private void OnPatientBannerCloseEventHandler(object sender)
        {
            try
            {
                if (_sender is PatientListControlViewModel)
                {
                    _PatientListControlViewModel.SetNoActivePatient();
                    _PatientListControlViewModel.SetHighlightedPatient(null);
                    _StartPageControlViewModel.LoadPatients();
                }
                else
                {
                    PatientManagerEventArgs args = new PatientManagerEventArgs(new Patient { ID = 0 });
                    OnRecentActivePatientChangedEventHandler(_sender, args);
                    _StartPageControlViewModel.HighlightedIndex = -1;
                    _StartPageControlViewModel.LoadPatients();
                }
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.OnPatientBannerCloseEventHandler():" + ex);
            }
        }

        /// <summary>
        /// Ignores calls without a patient. Otherwise it records the sender and continues on the
        /// common selection path; errors are logged and rethrown.
        /// </summary>
        private void OnRecentActivePatientChangedEventHandler(object sender, PatientManagerEventArgs args)
        {
            try
            {
                if (args == null) { return; }
                if (args.ActivePatient == null) { return; }

                _sender = sender;
                OnActivePatientChanging(args);
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.OnRecentActivePatientChanged():" + ex);
                throw;
            }
        }

        /// <summary>
        /// The sender is recorded as soon as arguments exist. A missing patient is taken from the
        /// list's current active patient, and nothing follows when that is null too.
        /// </summary>
        private void OnActivePatientChangedEventHandler(object sender, PatientManagerEventArgs args)
        {
            try
            {
                if (args == null) { return; }


                _sender = sender;

                if (args.ActivePatient == null)
                {
                    args.ActivePatient = _PatientListControlViewModel.ActivePatient; // should not happen, but is a security mechanism
                }

                if (args.ActivePatient != null)
                {
                    OnActivePatientChanging(args);
                }
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel::OnActivePatientChangedEventHandler():" + ex);
                throw;
            }
        }

        /// <summary>
        /// With no PatientSelected subscriber, the change is applied on a new thread. Otherwise
        /// only PatientSelected is raised with the patient's ID, and nothing more happens here.
        /// </summary>
        private void OnActivePatientChanging(PatientManagerEventArgs args)
        {
            if (PatientSelected == null || PatientSelected.GetInvocationList().Length == 0)
            {
                new Thread(new ParameterizedThreadStart(OnActivePatientChanged)).Start(args);
            }
            else
            {
                PatientSelected(this, new PatientSelectedEventArgs { PatientId = args.ActivePatient.ID });
            }
        }

        /// <summary>
        /// Runs on its own thread. It disables report printing, saves the previous patient's
        /// comments, reloads the patient fresh from the manager and asks the server to make it
        /// current. The UI part then runs through the dispatcher helper. Patient ID 0 means no
        /// patient, and the data area is then hidden.
        /// </summary>
        private void OnActivePatientChanged(object param)
        {
            try
            {
                bool isSet;
                PatientManagerEventArgs args = param as PatientManagerEventArgs;
                if (args == null) { return; }

                // Taken once at the start of this thread from the shared field.
                bool fromPatientList = (_sender is PatientListControlViewModel);

                // We must not search for print-able items now
                // It takes too much time and the printing button will activate later anyway
                DisablePrintReportMenus();
                SaveComments();
                StartStopProgressBar(true);

                //get the active patient from patient manager this forces a refresh of the patient so it is not cached
                //(cached patients does not refleft change made in the browser module).
                Patient patient = new Patient();
                int patientID = args.ActivePatient.ID;
                if (patientID != 0)
                {
                            _patientManager.GetPatient(patientID, ref patient);
                }

          
                // Decides whether the server's current patient must change. No current patient
                // with ID 0, or the same ID as now, counts as set without a server call; otherwise
                // SetCurrentPatientID decides. When it refuses, userID tells who holds the
                // patient, with 0 shown as locked by a module. For example, current 12 and
                // selecting 12 is set at once; current 12 and selecting 15 asks the server.
                int userID = 0;
                if (_businessServer.CurrentPatient == null)
                {
                    if (patientID == 0)
                    {
                        isSet = true;
                    }
                    else
                    {
                        isSet = _businessServer.SetCurrentPatientID(patientID, out userID);
                    }
                }
                else if (_businessServer.CurrentPatient.ID != patientID)
                {
                    isSet = _businessServer.SetCurrentPatientID(patientID, out userID);
                }
                else
                {
                    isSet = true;
                }

                this.Dispatcher.InvokeIfRequired(() =>
                {
                    // if the patient is locked the patient side is still selected even if the module side fails.
                    if (!isSet)
                    {
                        ShowMesssageOnPatientLocked(userID);
                        // Only a list selection is rolled back; other sources keep theirs.
                        if (fromPatientList)
                        {
                            _PatientListControlViewModel.RaiseRollbackPatientSelectionEvent();
                        }
                        return;
                    }

                    // A selection from elsewhere, such as the start page or session browser, is
                    // copied into the list.
                    if (!fromPatientList)
                    {
                        _PatientListControlViewModel.ActivePatient = patient;
                    }

                    SetStatusBar(args);

                    // No patient: the welcome screen returns and the remaining panels are left as
                    // they were.
                    if (patientID == 0)//there is no patient selected
                    {
                          HidePatientData();
                        StartStopProgressBar(false);
                        return;
                    }

                    SetPatientBanner(patient);
                    ShowContents();
                    UpdateUI(null);
                    _CommentBoxControlViewModel.LoadComments();
                    _ContactInfoControlViewModel.ActivePatient = patient;
                    // Field definitions come from a fresh field-setup model, whose normal fields
                    // and the patient's categories fill the contact panel.
                    PatientFieldsSetupControlViewModel viewModel = new PatientFieldsSetupControlViewModel(_businessServer, null, 0, false, _noahUserRights);
                    _ContactInfoControlViewModel.GetFieldsValues(viewModel.NormalPatientFields);
                    _ContactInfoControlViewModel.CategoriesSelected = viewModel.GetCategoriesForPatient(patient.ID);

                    if (fromPatientList)
                    {
                        _PatientListControlViewModel.SetHighlightedPatient(patient);
                    }
                },
               DispatcherPriority.DataBind);

                StartStopProgressBar(false);
                // Print menus are turned on again from the rights and the patient's audiograms.
                // The audiogram control may launch modules only with the view-actions right.
                EnablePrinting();

                _LatestAudiogramControlViewModel.CanLaunchAudiogramAction = _noahUserRights.ViewNoahRelatedActions;

            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel.OnActivePatientChanged() " + ex);
            }
        }

        /// <summary>
        /// Sets View.IsProcessing through the dispatcher helper, so worker threads can call it.
        /// </summary>
        private void StartStopProgressBar(bool isAnimate)
        {
            this.Dispatcher.InvokeIfRequired(() =>
            {
                View.IsProcessing = isAnimate;
            }, DispatcherPriority.DataBind);
        }

        private void SetPatientBanner(Patient patient)
        {
            if (patient != null)
            {
                _patientBannerControlViewModel.Init(patient);
            }
        }

        /// <summary>
        /// Shows LastName, FirstName for a real patient. ID 0 or no patient shows the
        /// no-active-patient text instead.
        /// </summary>
        private void SetStatusBar(PatientManagerEventArgs args)
        {
            _StatusBarControlViewModel.PatientName = (args.ActivePatient == null || args.ActivePatient.ID == 0)
                                                         ? DefaultConfigurationData.GetResourceByName("MiscRes:tbNoActivePatient")
                                                         : string.Format("{0}, {1}",
                                                                         args.ActivePatient.LastName, args.ActivePatient.FirstName);
        }

        /// <summary>
        /// Saves the comment box when it exists. It is called before switching patient and when the
        /// window's settings are saved.
        /// </summary>
        private void SaveComments()
        {
            this.Dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     if (_CommentBoxControlViewModel != null)
                                                     {
                                                         _CommentBoxControlViewModel.SaveComments();
                                                     }
                                                 },
                                             DispatcherPriority.DataBind);

        }
        #endregion

        /// <summary>
        /// Copies the menu's archived-actions check into the session browser and reloads it. Errors
        /// show the generic exception message.
        /// </summary>
        private void OnMenuShowArchivedActionsCommand(object obj)
        {
            try
            {
                _SessionBrowserControlViewModel.ShowArchivedActions = _MenuBarControlViewModel.IsShowArchivedActionsChecked;
                _SessionBrowserControlViewModel.Reload();
            }
            catch (Exception ex)
            {
                log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.OnMenuShowArchivedActionsCommand():" + ex);
                ShowExceptionErrorMessage();
            }
        }

        /// <summary>
        /// sender is the boxed new check state. The widths match SetViewProperties: 650 with
        /// show-all, 350 without. Calls are ignored until the start page exists.
        /// </summary>
        private void IsShowAllPatientsChanged(object sender)
        {
            if (_StartPageControlViewModel == null)
            {
                return;
            }

            if ((bool)sender)
            {
                _StartPageControlViewModel.StartPageWith = 650;
            }
            else
            {
                _StartPageControlViewModel.StartPageWith = 350;
            }
        }

        /// <summary>
        /// sender is the boxed searching state. Hidden keeps the field's space in the status bar.
        /// </summary>
        private void IsSearchingChanged(object sender)
        {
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
        /// sender carries the count as a string; any other type sets the count to null.
        /// </summary>
        void _PatientListControlViewModel_NumberOfPatiensChangedEvent(object sender)
        {
            _StatusBarControlViewModel.NumberOfPatients = sender as string;
        }

        /// <summary>
        /// Requests the news on a new thread, then on the dispatcher shows either the online stream
        /// or, when the request returned null, the offline file for the language. When that file is
        /// missing, the English file is used.
        /// </summary>
        private void LoadNewsContents()
        {
            new Thread(() =>
                       {
                           SetStartPageWidth();
                           // The address depends on the server's language at the time the thread
                           // runs.
                           BusinessSystemControlsLibrary.Implementation.NoahNewsAddress newsAddress = new BusinessSystemControlsLibrary.Implementation.NoahNewsAddress(_businessServer.LanguageID);
                           Stream responseStream = RequestNewsContentsStream(newsAddress);

                           this.Dispatcher.InvokeIfRequired(
                               () =>
                               {
                                   if (AreOnlineContentsAvailable(responseStream))
                                   {
                                       SetOnlineContents(responseStream);
                                   }
                                   else
                                   {
                                       SetOfflineContents(newsAddress);
                                   }
                               }, DispatcherPriority.Normal);
                       }).Start();
        }

        private void SetOfflineContents(BusinessSystemControlsLibrary.Implementation.NoahNewsAddress newsAddress)
        {
            _StartPageControlViewModel.IsOnline = false;
            // Offline news path for the current language, checked for existence before use.
            var offlineNewsPath = newsAddress.OfflineNewsPath;
            if (!File.Exists(offlineNewsPath))
            {
                offlineNewsPath = LoadFallbackOfflineNewsPath();
            }
            _StartPageControlViewModel.NewsPathOrUrl = offlineNewsPath;
            log.DebugFormat("LoadNewsContents(): Internet connection problem");
        }

        private void SetOnlineContents(Stream stream)
        {
            _StartPageControlViewModel.IsOnline = true;
            _StartPageControlViewModel.NewsPathOrUrl = stream;
        }


        private void SetStartPageWidth()
        {
            _StartPageControlViewModel.StartPageWith = (View.IsShowAllPatientsChecked) ? 650 : 350;
        }

        private string LoadFallbackOfflineNewsPath()
        {
            // shall load English as fallback
            return System.IO.Path.Combine(Util.GetNoah4InstallationPath(), BusinessSystemControlsLibrary.Implementation.NoahNewsFileNameConstants.ENGLISH_UNITED_STATES);
        }

        private bool AreOnlineContentsAvailable(Stream responseStream)
        {
            return responseStream != null;
        }

        private Stream RequestNewsContentsStream(BusinessSystemControlsLibrary.Implementation.NoahNewsAddress newsAddress)
        {
            BusinessSystemControlsLibrary.Implementation.NoahNewsWebRequest noahNewsWebRequest = new BusinessSystemControlsLibrary.Implementation.NoahNewsWebRequest();
            return noahNewsWebRequest.RequestStream(newsAddress.LiveNewsUrl, BusinessSystemControlsLibrary.Implementation.NoahNewsIdentifierConstants.PRIVEVEX_NEWS_IDENTIFIER);

        }

        #region View related methods

        /// <summary>
        /// Same as HideContents, but the column widths are kept.
        /// </summary>
        private void HidePatientData()
        {
            View.IsContentAreaVisible = Visibility.Collapsed;
            View.IsWelcomeScreenVisible = Visibility.Visible;
        }

        /// <summary>
        /// Collects the IDs referenced by export record actions (module ID 0, data type code 257)
        /// in all sessions of the current patient. Duplicates are kept, and a current patient must
        /// be set.
        /// </summary>
        private List<int> GetWsiActionLockReferences()
        {
            List<int> lockedActionIds = new List<int>();
            foreach (Session session in _businessServer.CurrentPatient.Sessions)
            {
                foreach (Privevex.Noah.BusinessAPI.Action action in session.Actions)
                {
                    if (action.ModuleID == 0 && action.DataType != null && action.DataType.Code == 257)
                    {
                        foreach (Privevex.Noah.BusinessAPI.Action referencedAction in action.ReferencedActions)
                        {
                            lockedActionIds.Add(referencedAction.ID);
                        }
                    }
                }
            }
            return lockedActionIds;
        }

        /// <summary>
        /// Sends filter 0 with the request, keeps the messages of severity 1 or 2 from the reply,
        /// and turns them into display models. Failures are logged and rethrown to the caller.
        /// </summary>
        private CommonControlsLibrary.ThreadSafeObservableCollection<Noah4MessageModel> GetLastUnresolvedCriticalAndSevereMessages()
        {
            try
            {
                int messageFilter = 0;
                List<Noah4Message> messages = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetAllMessages, Data = messageFilter }) as List<Noah4Message>;
                List<Noah4Message> criticalOrSevereMessages = messages.Where(m => m.Severity == 1 || m.Severity == 2).ToList();
                return ConvertToNoah4MessageModelCollection(criticalOrSevereMessages);
            }
            catch (Exception ex)
            {
                log.Error("MainWindowViewModel.GetLastUnresolvedCriticalAndSevereMessages: ", ex);
                throw;
            }
        }

        private CommonControlsLibrary.ThreadSafeObservableCollection<Noah4MessageModel> ConvertToNoah4MessageModelCollection(List<Noah4Message> criticalOrSevereMessages)
        {
            CommonControlsLibrary.ThreadSafeObservableCollection<Noah4MessageModel> messageModels = new CommonControlsLibrary.ThreadSafeObservableCollection<Noah4MessageModel>();
            foreach (Noah4Message message in criticalOrSevereMessages)
            {
                messageModels.Add(ConvertToNoah4MessageModel(message));
            }
            return messageModels;
        }

        private Noah4MessageModel ConvertToNoah4MessageModel(Noah4Message noah4Message)
        {
            return new Noah4MessageModel
            {
                ID = noah4Message.ID,
                MessageID = GetText(noah4Message.MessageID),
                MessageGroup = noah4Message.MessageGroup,
                ShortMessageID = GetText(noah4Message.ShortMessageID),
                ReportDateTime = noah4Message.ReportDateTime,
                Severity = noah4Message.Severity
            };
        }

        /// <summary>
        /// Looks up MessageRes: plus the ID; a missing resource gives back that lookup name, never
        /// null. A text with one bracketed key is expanded: "Only [value] left" splits into "Only
        /// ", "value" and " left", and becomes "Only " plus the configured value plus " left". A
        /// text containing an opening bracket must also contain a closing one, since parts[2] is
        /// read.
        /// </summary>
        private string GetText(string resourceId)
        {
            string text = Text.Get("MessageRes:" + resourceId);
            if (text.Contains("["))
            {
                char[] separators = new char[] { '[', ']' };
                string[] parts = text.Split(separators);
                text = parts[0] + GetValueFromConfig(parts[1]) + parts[2];
            }
            return text;
        }

        /// <summary>
        /// Opens the server service's config file in the common application data folder on every
        /// call and reads its ProcentageSettings section. Key value gives Value, key link gives
        /// Link, and anything else gives an empty string.
        /// </summary>
        private string GetValueFromConfig(string str)
        {
            string configPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("PRIVEVEX{0}Noah{0}ConfigFiles{0}{1}", Path.DirectorySeparatorChar, "NoahServerService.exe.config"));
            System.Configuration.ExeConfigurationFileMap fileMap = new System.Configuration.ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configPath;
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fileMap, System.Configuration.ConfigurationUserLevel.None);
            CommonUtil.AppConfigProcentage procentageSettings = (CommonUtil.AppConfigProcentage)configuration.Sections.Get("ProcentageSettings");
            if (str == "value")
            {
                return procentageSettings.Value;
            }
            if (str == "link")
            {
                return procentageSettings.Link;
            }
            return string.Empty;
        }

        /// <summary>
        /// HandleNoahDataWrapper takes the command by reference and leaves its reply in the same
        /// variable, which is returned. With no server, the result is null.
        /// </summary>
        private object DatabaseCommandHandler(object cmd)
        {
            if (_businessServer != null)
            {
                object command = cmd;
                _businessServer.HandleNoahDataWrapper(ref command);
                return command;
            }
            return null;
        }

        /// <summary>
        /// Writes the layout settings only when View reports a change, while comments are saved
        /// every time. The window's restore bounds and state come from the caller.
        /// </summary>
        public void SaveDataAndUISettings(Rect restoreBounds, WindowState winState)
        {
            try
            {
                if (View.IsViewChanged && _viewSettingsFromDB != null)
                {
                    _viewSettingsFromDB.IsContactInfoBoxExpanded = View.IsContactInfoControlExpanded;
                    _viewSettingsFromDB.IsDevicesBoxExpanded = View.IsDevicesControlExpanded;
                    _viewSettingsFromDB.IsCommentBoxExpanded = View.IsCommentsControlExpanded;
                    _viewSettingsFromDB.IsShowAllPatientsChecked = View.IsShowAllPatientsChecked;
                    _viewSettingsFromDB.IsCheckedDetailView = View.IsCheckedDetailView;
                    _viewSettingsFromDB.IsCheckedListView = View.IsCheckedListView;
                    _viewSettingsFromDB.WinState = winState;
                    _viewSettingsFromDB.RestoreBounds = restoreBounds;

                    _viewSettingsFromDB.Save();
                }

                SaveComments();
            }
            catch (Exception ex)
            {
                log.Error("PatientBrowser.ViewModelMainWindowViewModel.SaveUISettings() " + ex);
            }

        }


        /// <summary>
        /// Reads the generic error's header and text, passes its ID to the error-log callback, and
        /// shows the box with the header as title.
        /// </summary>
        private void ShowExceptionErrorMessage()
        {
            int stringID;
            string header, text;
            Text.GetError("noah4GUIEncounteredAnException", out stringID, out header, out text, EQATECLog.Noah4ErrorLog);
            CustomMessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Show a Messagebox with text, title and button based on the stringid for the errormessage
        /// </summary>
        /// <param name="errorMessageToShow"></param>
        private void ShowExceptionErrorMessage(string errorMessageToShow)
        {
            int stringID;
            string header, text;
            Text.GetError(errorMessageToShow, out stringID, out header, out text, EQATECLog.Noah4ErrorLog);
            CustomMessageBox.Show(text, header, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Returns the user's choice; InitializeNoah resolves the pending imports on OK.
        /// </summary>
        public MessageBoxResult ShowUnresolvedWsiImports()
        {
            string strDescr = Text.Get("MiscRes:txtPatientImportConflict");
            string strTitle = Text.Get("MiscRes:tbPatientImportConflict");
            return CustomMessageBox.Show(strDescr, strTitle, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
        }

        #endregion

        /// <summary>
        /// Reads the installation folder from a registry value under the local machine key, picks
        /// the profile file for the region, and copies it over the shared Default.Profile. On
        /// 64-bit systems the target is under the x86 common files folder. Missing registry data or
        /// a missing file is only logged, and copy errors are logged too. For example, region 1033
        /// copies US Default.Profile.
        /// </summary>
        internal static void SetNoahAudiogramProfile(int regioncode)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey noahkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SOFTWARE\\PRIVEVEX\\NOAH\\Version 4"))
                {
                    if (noahkey != null)
                    {
                        string noahinstalldir = noahkey.GetValue("NoahInstallDir") as string;

                        if (noahinstalldir != null)
                        {
                            // An unknown region is replaced by 2057, the UK entry, before the
                            // lookup below, so the indexer always finds a key.
                            if (!noahaud3profiles.ContainsKey(regioncode))
                            {
                                regioncode = 2057;
                            }

                            noahinstalldir = Path.Combine(noahinstalldir, "NoahAudiogramProfiles", noahaud3profiles[regioncode]);

                            //Is same as NoahAudiogramProfile path used by aud3, string could be moved to a shared library.
                            if (File.Exists(noahinstalldir))
                            {
                                string taregtpath = Environment.Is64BitOperatingSystem
                                                                        ? Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFilesX86)
                                                                        : Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);
                                taregtpath = Path.Combine(taregtpath, "Privevex Shared", "Profiles", "Default.Profile");

                                // Overwrites an existing Default.Profile.
                                File.Copy(noahinstalldir, taregtpath, true);
                            }
                            else
                            {
                                log.ErrorFormat("Missing NoahAudiogramProfile file : {0}", noahinstalldir);
                            }
                        }
                        else
                        {
                            log.Error(@"Missing Registry Value : HKEY_LOCALMACHINE\SOFTWARE\PRIVEVEX\NOAH\Version 4 : NoahInstallDir");
                        }
                    }
                    else
                    {
                        log.Error(@"Missing Registry key : HKEY_LOCALMACHINE\SOFTWARE\PRIVEVEX\NOAH\Version 4");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

        }

        /// <summary>
        /// Only turns menus on. Data print needs a selection and the demographic print right;
        /// report prints need the related-actions print right and a data type 1 action for the
        /// current patient. OnActivePatientChanged turned all of them off at the start of the
        /// patient change.
        /// </summary>
        private void EnablePrinting()
        {
            if (_PatientListControlViewModel._selectedPatients != null)
            {
                if (_PatientListControlViewModel._selectedPatients.Count > 0 && _noahUserRights.PrintClientDemographicData == Visibility.Visible)
                {
                    _MenuBarControlViewModel.IsPatientDataPrintEnabled = true;
                }

                if (_noahUserRights.PrintNoahRelatedActions == Visibility.Visible &&
                    _noahUserRights.PrintNoahRelatedActions == Visibility.Visible)
                {
                    // If there are audiograms, a print button can be activated
                    if (HasPatientAudiogramAction())
                    {
                        _MenuBarControlViewModel.IsPatientReportTwoEnabled = true;
                        _MenuBarControlViewModel.IsPatientReportOneEnabled = true;
                        _MenuBarControlViewModel.IsPatientReportSpeechEnabled = true;
                    }
                }
            }
        }

        /// <summary>
        /// True when any session of the current patient holds an action with data type code 1,
        /// stopping at the first one. No current patient, or ID 0, gives false.
        /// </summary>
        private bool HasPatientAudiogramAction()
        {
            bool tf = false;
            if (_businessServer.CurrentPatient == null || _businessServer.CurrentPatient.ID == 0)
            {
                return tf;
            }
            if (_businessServer.CurrentPatient.Sessions != null)
            {
                foreach (Session session in _businessServer.CurrentPatient.Sessions)
                {
                    if (session.Actions != null)
                    {
                        foreach (Privevex.Noah.BusinessAPI.Action action in session.Actions)
                        {
                            if (action.DataType.Code == 1)
                            {
                                tf = true;
                                break;
                            }
                        }
                    }
                    if (tf)
                        break;

                }
            }
            return tf;
        }

        private void DisablePrintReportMenus()
        {
                _MenuBarControlViewModel.IsPatientReportTwoEnabled = false;
                _MenuBarControlViewModel.IsPatientReportOneEnabled = false;
                _MenuBarControlViewModel.IsPatientDataPrintEnabled = false;
                _MenuBarControlViewModel.IsPatientReportSpeechEnabled = false;
        }

        /// <summary>
        /// userID 0 shows the locked-by-module error; any other value shows the locked-by-user
        /// error with the user's name put into {0}. The message starts with the error ID, for
        /// example 42 followed by the text. The caption is the header after a fixed prefix, and the
        /// processing indicator is cleared.
        /// </summary>
        private void ShowMesssageOnPatientLocked(int userID)
        {
            int stringID;
            string headerText, messageText, messageTitle;
            if (userID == 0)
            {
                Text.GetError("tbPatientLockedByModule", out stringID, out headerText, out messageText, EQATECLog.Noah4ErrorLog);
                messageTitle = string.Format("{0} {1}", stringID, messageText);
            }
            else
            {
                Text.GetError("tbPatientLockedByUser", out stringID, out headerText, out messageText, EQATECLog.Noah4ErrorLog);
                string userName = GetUserName(userID);
                messageTitle = stringID + " " + string.Format(messageText, userName);
            }
            string caption = "Noah 4 - " + headerText;

            CustomMessageBox.Show(messageTitle, caption, MessageBoxButton.OK, MessageBoxImage.Error);

            log.Error("PatientBrowser.ViewModelMainWindowViewModel::OnActivePatientChanged() " + messageTitle);
            StartStopProgressBar(false);
        }

        /// <summary>
        /// Returns an empty name for IDs of 0 or below, and otherwise the user's name from the user
        /// manager.
        /// </summary>
        private string GetUserName(int userID)
        {
            string userName = string.Empty;
            if (userID > 0)
            {
                UserManager.User theUser = _userManager.GetUser(userID);
                userName = theUser.UserName;
            }
            return userName;
        }

        /// <summary>
        /// Maps a region code to the file name of its default audiogram profile in the
        /// installation's profile folder. SetNoahAudiogramProfile falls back to the 2057 entry for
        /// codes missing here.
        /// </summary>
        static Dictionary<int, string> noahaud3profiles = new Dictionary<int, string>
                                                              {
                                                                     { 3081, "Australian Default.Profile" },
                                                        { 1046, "Brazilian Default.Profile" },
                                                        { 4105, "Canadian Default.Profile" },
                                                        { 2052, "Chinese Default.Profile" }, 
                                                        { 1030, "Danish Default.Profile" },  
                                                        { 1043, "Dutch Default.Profile" },  
                                                        { 1035, "Finnish Default.Profile" },  
                                                        { 1036, "French Default.Profile" },
                                                        { 1031, "German Default.Profile" },
                                                        { 1038, "Hungarian Default.Profile" },  
                                                        { 1040, "Italian Default.Profile" },  
                                                        { 1041, "Japanese Default.Profile" },  
                                                        { 5129, "New Zealand Default.Profile" },
                                                        { 1044, "Norwegian Default.Profile" },  
                                                        { 1045, "Polish Default.Profile" },  
                                                        { 2070, "Portuguese Default.Profile" },  
                                                        { 1049, "Russian Default.Profile" },
                                                        { 1034, "Spanish Default.Profile" },  
                                                        { 1053, "Swedish Default.Profile" },  
                                                        { 2055, "Swiss Default.Profile" },  
                                                        { 2057, "UK Default.Profile" },  
                                                        { 1033, "US Default.Profile" },   
                                                              };

    }
}
