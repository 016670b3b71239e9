/*
 * Hosts the application's startup path: Main loads the logging configuration, refuses to start
 * unless the required service process is running, shows a static splash image and then builds and
 * runs the App. Construction fixes the UI language and registers the shared objects in the Unity
 * container. Application_Startup reads the command-line switches, forwards them to an already
 * running instance or records them for later, and uses the named mutex to decide between
 * initialising the splash window and bringing the other instance to the front. A TextBox
 * select-all behaviour and an unhandled-exception handler are installed for the whole application.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.BusinessAPI;
using log4net;
using log4net.Config;
using Microsoft.Practices.Unity;
using NoahSystemCS_SharedLib;
using PatientBrowser.ViewModel;
using PatientBrowser.Base;
using PatientManagerControlsLibrary.ViewModel;
using PatientManagerServer;
using PatientManagerGUI;
using WPFLocalizeExtension.Engine;
using BusinessSystemExternalControlsLibrary.Controls;

namespace PatientBrowser
{
    public partial class App : Application
    {
        #region Declarations

        /// <summary>
        /// The Global\ prefix puts the named mutex in the global kernel namespace, so instances
        /// started in other Windows sessions see the same object.
        /// </summary>
        public const string Noah4GUIMutexName = "Global\\PRIVEVEXNoah4Mutex";

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        // ShowWindowAsync commands
        private const int SW_RESTORE = 9;

        /// <summary>
        /// Created in Application_Startup and released in App_Exit.
        /// </summary>
        private System.Threading.Mutex mutex = null;

        /// <summary>
        /// Minimum time the static splash image stays up; Main sets it to 0 whenever command-line
        /// arguments are present.
        /// </summary>
        private static int atLeastShowInMilliSeconds = 1000;
        /// <summary>
        /// Taken in Main after LoadConfigFile, so the configuration load time does not count
        /// towards the minimum splash time.
        /// </summary>
        private static DateTime appStartTime;

        private BusinessSystemSettings _businessSystemSettings = null;

        /// <summary>
        /// Shown in Main and closed once in CloseSplashScreen, which then sets it to null so later
        /// calls do nothing.
        /// </summary>
        private static System.Windows.SplashScreen splashScreen = null;

        #endregion // Declarations

        #region Constructor(s)/Destructor(s)
        public App()
        {
            try
            {
                // This must run before any FrameworkElement is created, because WPF otherwise
                // formats bound dates and numbers with its en-US default instead of the current
                // culture. OverrideMetadata throws if it is called a second time for the same
                // type, and that exception is only logged here.
                FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement),
               new FrameworkPropertyMetadata(XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)));

                // The container registrations have to exist before the XAML and the startup code
                // resolve any of these types.
                RegisterDefaultInstances();
            }
            catch (Exception ex)
            {
                log4net.il.log.ErrorFormat("PatientBrowser.App::App() " + ex.ToString());
            }
        }
        #endregion // Constructor(s)/Destructor(s)

        #region Event handlers

        /// <summary>
        /// Each activation detaches the handler before attaching it again, so repeated activations
        /// leave exactly one subscription rather than stacking duplicates.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            this.DispatcherUnhandledException -= App_DispatcherUnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        #endregion // Event handlers

        #region Private methods
        /// <summary>
        /// Constructing App runs the culture override and the registrations. InitializeComponent
        /// loads the markup part of this partial class. Run blocks until the application shuts
        /// down.
        /// </summary>
        static void Initializer()
        {
            App app = new App();

            app.InitializeComponent();

            app.Run();
        }

        /// <summary>
        /// Raises the System.Windows.Application.Startup event.
        /// </summary>
        /// <param name="e">System.Windows.StartupEventArgs that contains the event data.
        /// System.Windows.StartupEventArgs.Args represents the command line args used to
        /// launch this application.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            // Enables the select all text when we click on the text box
            // http://stackoverflow.com/questions/10356537/c-sharp-how-to-select-all-text-in-textbox-after-keyboard-click-and-how-to-set

            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
            // Because these are class handlers, every TextBox in the application gets this
            // behaviour without any per-control wiring.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(SelectAllText));
            // A double-click also selects the whole text rather than only the word under the
            // pointer.
            EventManager.RegisterClassHandler(typeof(TextBox), Control.MouseDoubleClickEvent, new RoutedEventHandler(SelectAllText));

            base.OnStartup(e);
        }

        // Normally you would handle this by testing if TextBox has focus,
        // but we call focus in the event we are handling,
        // so we have to check its parent to see if it was entered by the mouse
        void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;

            // The click usually starts on an element inside the TextBox template, so the walk
            // climbs the visual tree to the owning TextBox. If the source is not a UIElement,
            // parent starts as null and nothing happens.
            while (parent != null && !(parent is TextBox))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            if (parent != null)
            {
                var textBox = (TextBox)parent;

                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and
                    // stop further processing of this click event.
                    textBox.Focus();

                    // Marking the click handled stops the TextBox from placing the caret, which
                    // would otherwise undo the selection made by the GotKeyboardFocus handler.
                    e.Handled = true;
                }
            }
        }

        // Normally you would handle this using TextBox.IsFocused,
        // but based on what we're doing above, we need to see if the source
        // of the event is our traversal above
        void SelectAllText(object sender, RoutedEventArgs e)
        {
            // Only events raised by the TextBox itself select text; events whose original source
            // is a child element are ignored.
            var textBox = e.OriginalSource as TextBox;

            if (textBox != null)
            {
                textBox.SelectAll();
            }
        }

        /// <summary>
        /// The comparison is case-sensitive against the process name without an extension. Any
        /// matching process, in any session, makes the result true.
        /// </summary>
        private static bool IsProcessRunning(string PName)
        {
            foreach (Process PList in Process.GetProcesses())
            {
                if (PList.ProcessName == PName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Load resources exceptions error messages.
        /// </summary>
        private static void ShowExceptionErrorMessage(string errorMessageToShow, string Fct)
        {
            int internalErrorCode = -1;

            string strTitle = "";     // Will be filled in...
            string strMessage = "";   // Will be filled in...

            // The key is resolved into an error code, a title and a message. The result is shown
            // as code and message, so a code of 12 with message "X" is displayed as "12: X".
            Text.GetError(errorMessageToShow, out internalErrorCode, out strTitle, out strMessage, Privevex.Noah.EQATECLog.EQATECLog.Noah4ErrorLog);

            string newErrorMessageToShow = string.Format("{0}: {1}", internalErrorCode, strMessage);

            log4net.il.log.ErrorFormat("ShowExceptionErrorMessage: Called from {0}: {1}", Fct, newErrorMessageToShow);

            MessageBox.Show(newErrorMessageToShow, strTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Detects if other Noah instance, of same version is already started.
        /// In that case, current instance is killed after notifying the other
        /// instance to bring itself to top.
        /// </summary>
        private void DetectStartedNoah()
        {
            // The list includes the current process when it runs under this name.
            Process[] allProcesses = Process.GetProcessesByName("Noah4");  // '.EXE' is not needed!

            if (allProcesses.Length >= 1)
            {
                Process current = Process.GetCurrentProcess();

                int outputIndex = 0;

                // The first entry is used unless it is the current process, in which case the
                // second one is used.
                if (allProcesses[0].Id == current.Id)
                {
                    outputIndex = 1;
                }

                IntPtr handle = allProcesses[outputIndex].MainWindowHandle;

                // A minimised window is restored first, because only restoring it makes it visible
                // before it is brought to the front.
                if (IsIconic(handle))
                {
                    ShowWindowAsync(handle, SW_RESTORE);
                }

                SetForegroundWindow(handle);

                // No processing after this...
                //
                // THIS Noah 4 MUST BE DESTROYED !
                //
                Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // The shutdown ends this process's message loop after focus has been handed to the
                // other instance.
                Application.Current.Shutdown();
            }
        }

        private static bool DetectOtherNoah4Instance()
        {
            Process[] allProcesses = Process.GetProcessesByName("Noah4");  // '.EXE' is not needed!

            // The count is compared with more than one because the current process is itself among
            // the matches.
            return allProcesses.Length > 1;
        }

        #endregion // Private methods

        #region Public methods

        /// <summary>
        /// Returns null when Application.Current is not an App.
        /// </summary>
        public static App Current
        {
            get
            {
                return Application.Current as App;
            }
        }

        /// <summary>
        /// Set only by the -import branch of Application_Startup, when the user confirms and no
        /// other instance is running.
        /// </summary>
        public static bool IsImportToLaunch
        {
            get;
            private set;
        }

        public static string FileNameToImport
        {
            get;
            private set;
        }

        /// <summary>
        /// Sets the IoC contracts in the internal container.
        /// </summary>
        private static void RegisterDefaultInstances()
        {
            try
            {
                // ContainerControlledLifetimeManager makes the container hand out one shared
                // instance of the type for its lifetime.
                UnitySingleton.Instance.Container.RegisterType<PatientManager>((new ContainerControlledLifetimeManager()));

                UnitySingleton.Instance.Container.RegisterType<BSCallBackImp>((new ContainerControlledLifetimeManager()));

                UnitySingleton.Instance.Container.RegisterType<Privevex.Noah.BusinessAPI.BusinessAPI>((new ContainerControlledLifetimeManager()));

                UnitySingleton.Instance.Container.RegisterType<MainWindowViewModel>((new ContainerControlledLifetimeManager()));

                // Cannot be a singleton (module is unloaded after use)
                UnitySingleton.Instance.Container.RegisterType<PatientListControlViewModel>();

                // Language settings are shared as one instance, like the types registered above.
                UnitySingleton.Instance.Container.RegisterType<LanguageSettings>(new ContainerControlledLifetimeManager());
            }
            catch (Exception ex)
            {
                log4net.il.log.ErrorFormat("PatientBrowser.App::RegisterDefaultInstances() " + ex.ToString());
            }
        }

        #endregion // Public methods

        #region Event handlers

        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception exception = e.Exception;

            // A single generic fatal-error text is shown whatever the exception was; the details
            // go only to the log.
            string strMsgError = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbFatalError");

            CustomMessageBox.Show(strMsgError);

            // Marking the exception handled keeps WPF from terminating the process abruptly. The
            // explicit Shutdown below then ends the application in an orderly way, so Exit
            // handlers such as App_Exit still run.
            e.Handled = true;

            log4net.il.log.ErrorFormat("PatientBrowser.App.App_DispatcherUnhandledException() " + exception.ToString());

            Application.Current.Shutdown();
        }

        /// <summary>
        /// Closes this process's handle to the named mutex on exit.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
            if (mutex != null)
            {
                mutex.Close();

                mutex = null;
            }
        }

        private static void LoadConfigFile()
        {
            // The file name is built from the executable path, so "C:\x\App.exe" yields
            // "App.exe.config".
            string configName = Path.GetFileName(Assembly.GetExecutingAssembly().Location + ".config");
            // The file is looked for in a ConfigFiles folder under the machine-wide common
            // application data folder, not beside the executable.
            string configPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                                                                                                    "PRIVEVEX" + Path.DirectorySeparatorChar +
                                                                                                    "Noah" + Path.DirectorySeparatorChar +
                                                                                                    "ConfigFiles" + Path.DirectorySeparatorChar +
                                                                                                    Path.GetFileName(configName));

            FileInfo configFile = new FileInfo(configPath);

            if (configFile.Exists)
            {
                // Pointing APP_CONFIG_FILE at this file makes the AppDomain read its settings from
                // it. That only works because this runs first in Main, before any configuration is
                // read.
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configPath);

                // ConfigureAndWatch reloads the log4net settings whenever the file changes. When
                // the file does not exist, log4net stays unconfigured and the logging below
                // produces no output.
                XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), configFile);
            }

            if (log4net.il.log.IsInfoEnabled)
            {
                // Writes a separator line so that each start is easy to find in the log.
                log4net.il.log.InfoFormat("------------------------------------------------------------------------------------------");
            }

            // We may not have any log4net available at the time of failure, so ignore result
            string[] message = Util.GetSystemInfo("Noah 4 Business System");

            // Each system-information line is written as its own log entry.
            if (message != null)
            {
                for (int index = 0; index < message.Length; index++)
                {
                    log4net.il.log.Info(message[index]);
                }
            }
            else
            {
                log4net.il.log.ErrorFormat("App.LoadConfigFile: Failed to retrieve system information");
            }
        }

        /// <summary>
        /// The splash window is created outside the try block so that the finally block can always
        /// decide whether to show it.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            SplashWindow splashWindow = new SplashWindow();

            try
            {
                bool createdNew;

                // The mutex is requested without taking ownership. createdNew is false when
                // another process already created an object with this name, and that choice of
                // branch is made after the switches have been read.
                mutex = new Mutex(false,
                                       Noah4GUIMutexName,
                                       out createdNew);

                bool bOtherNoah4InstanceIsRunning = DetectOtherNoah4Instance();

                bool bExit = false;

                // Switches are matched case-insensitively, unknown arguments are skipped, and
                // several switches in one call are each processed in turn.
                if (e.Args.Length > 0)
                {
                    for (int index = 0; index < e.Args.Length; index++)
                    {
                        switch (e.Args[index].ToLower())
                        {
                            // With another instance running, that instance is told to open the
                            // configuration wizard and this one exits. Otherwise the wizard runs
                            // here, and the language it may have changed is applied to the
                            // localization engine.
                            case "-forceconfig":
                                {
                                    // Notify any running instance
                                    if (bOtherNoah4InstanceIsRunning)
                                    {
                                        Privevex.Noah.BusinessAPI.BusinessAPI businessAPI = new Privevex.Noah.BusinessAPI.BusinessAPI();

                                        businessAPI.Initialize(null, NoahAppType.NoahConfiguration);

                                        Noah4Notification noah4Notification = new Noah4Notification();

                                        noah4Notification.NotificationType = NoahSystemCS_SharedLib.Noah4NotificationTypeEnum.LaunchConfigWizard;

                                        businessAPI.SendNotification(noah4Notification);

                                        businessAPI.Dispose();

                                        bExit = true;
                                    }
                                    else
                                    {
                                        // Launch a Noah conifg wizard
                                        splashWindow.LaunchNoahConfigWizard(true);

                                        // Use updated culture
                                        _businessSystemSettings = new BusinessSystemSettings();

                                        System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(_businessSystemSettings.GetLanguageID());

                                        LocalizeDictionary.Instance.Culture = cultureInfo;
                                    }

                                    break;
                                }
                            // The argument after -import is consumed as the file path, so it is
                            // not parsed as a switch. A trailing -import with no path is logged
                            // and skipped.
                            case "-import":
                                {
                                    if ((index + 1) >= e.Args.Length)
                                    {
                                        log4net.il.log.ErrorFormat("Missing commandline argument for -import");

                                        continue;
                                    }

                                    // Import file into currently loaded system?
                                    //
                                    string fileToImport = e.Args[++index];

                                    // Startup already runs on the dispatcher thread, so Invoke
                                    // executes the delegate immediately. This lets the bExit value
                                    // set inside the delegate be seen by the check after the loop.
                                    Application.Current.Dispatcher.Invoke(DispatcherPriority.DataBind, new System.Threading.ThreadStart(delegate
                                    {
                                        string strMsgConfirm = string.Format(DefaultConfigurationData.GetResourceByName("MiscRes:tbConfirmImport"), fileToImport);

                                        MessageBoxResult messageBoxResult = BusinessSystemExternalControlsLibrary.Controls.CustomMessageBox.Show(strMsgConfirm, "", MessageBoxButton.OKCancel, MessageBoxImage.Question);

                                        if (messageBoxResult == MessageBoxResult.OK)
                                        {
                                            // After the user confirms, a running instance receives
                                            // the path in an import notification and this one
                                            // exits. Otherwise the path is kept in the static
                                            // properties for later use by the UI.
                                            if (bOtherNoah4InstanceIsRunning)
                                            {
                                                Privevex.Noah.BusinessAPI.BusinessAPI businessAPI = new Privevex.Noah.BusinessAPI.BusinessAPI();

                                                businessAPI.Initialize(null, NoahAppType.NoahConfiguration);

                                                Noah4Notification noah4Notification = new Noah4Notification();

                                                noah4Notification.NotificationType = NoahSystemCS_SharedLib.Noah4NotificationTypeEnum.InitiateImport;

                                                noah4Notification.Command = fileToImport;

                                                businessAPI.SendNotification(noah4Notification);

                                                businessAPI.Dispose();

                                                bExit = true;
                                            }
                                            else
                                            {
                                                IsImportToLaunch = true;

                                                FileNameToImport = fileToImport;
                                            }
                                        }
                                    }));

                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                }

                // Shutting down when bExit is set keeps the splash window from starting after the
                // work was handed to another instance.
                if (bExit)
                {
                    Shutdown();
                }
                else
                {
                    // Only the process that created the mutex initialises the splash window; any
                    // later process hands focus to the existing instance and shuts down.
                    if (createdNew)
                    {
                        splashWindow.Init();
                    }
                    else
                    {
                        DetectStartedNoah();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any startup failure shows one localized message, logs the exception at Debug
                // level and shuts the application down.
                string message = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbErrorMesssageAtStart");
                string caption = "Noah 4 - " + DefaultConfigurationData.GetResourceByName("MiscRes:tbErrorMessage");

                CustomMessageBox.Show(message, caption, MessageBoxButton.OK, MessageBoxImage.Hand);

                log4net.il.log.Debug(ex);

                Shutdown();
            }
            finally
            {
                // The static image is replaced by the splash window here. It is shown only if its
                // own startup has not already closed it, for example during a shutdown.
                CloseSplashScreen();

                if (!splashWindow.IsSplashWindowClosed)
                {
                    splashWindow.Show();
                }
            }
        }

        /// <summary>
        /// WPF requires the UI thread to run in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // The logging configuration is loaded first, so every later step can already write to
            // the log.
            LoadConfigFile();

            appStartTime = DateTime.Now;
            if ((args != null) && (args.Length > 0))
            {
                //Only a fraction of a second ;-)
                atLeastShowInMilliSeconds = 0;
            }

            // Startup ends here with an error message box if the required service is missing; no
            // window is created.
            if (!IsProcessRunning("NoahClientService"))
            {
                log4net.il.log.ErrorFormat("Main: NoahClientService is not running, the program aborts");

                ShowExceptionErrorMessage("NoahClientServiceNotRunning", "Main");

                return;
            }

            // Show(false) turns off automatic closing, so the image stays up until
            // CloseSplashScreen closes it explicitly.
            splashScreen = new System.Windows.SplashScreen("Resources\\NoahSplash.png");
            splashScreen.Show(false);

            Initializer();
        }

        public static void CloseSplashScreen()
        {
            try
            {
                // Test the variable for null
                if (splashScreen != null)
                {
                    // The image is kept up for at least the minimum time. With 1000 ms and 300 ms
                    // already elapsed, remaining is 700 and the thread sleeps for that long; when
                    // the limit is 0, remaining is negative and there is no wait.
                    TimeSpan diffTimeSpan = DateTime.Now.Subtract(appStartTime);
                    TimeSpan atLeastTimeSpan = new TimeSpan(0, 0, 0, 0, atLeastShowInMilliSeconds);
                    int remainingTimeInMillSec = (int)(atLeastTimeSpan.Subtract(diffTimeSpan).TotalMilliseconds);
                    if (remainingTimeInMillSec > 0)
                    {
                        // This sleep blocks the calling thread, which during startup is the UI
                        // thread.
                        Thread.Sleep(remainingTimeInMillSec);
                    }

                    // Close the window...
                    splashScreen.Close(new TimeSpan(0));

                    // Delete the reference to the window
                    splashScreen = null;
                }
            }
            catch (Exception ex)
            {
                log4net.il.log.Error(ex);
            }
        }
    }
    #endregion // Private methods
}
