/*
 * Starts the patient tool, handles the register and unregister switches, and tears down the shared
 * server objects on exit. The constructor points the app domain and log4net at a shared config
 * file. OnStartup makes every TextBox select all of its text when it gains focus.
 * Application_Startup then takes the single-instance lock through AppMutex. AppMutex.Start creates
 * the business server and patient manager kept in the static fields here, so the language and
 * region can only be set after it succeeds. When started from the desktop, the login window and
 * then the main window are shown modally, and the app shuts down after both close. When launched
 * from Noah, the app stays running without a window until the business server calls back.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;

using System.Windows.Media.Effects;
using System.Windows.Controls;
using System.Windows.Threading;

using System.IO;
using System.Reflection;
using System.Drawing.Design;
using Privevex.Noah.StandardModule.Misc;
using System.Diagnostics;
using log4net.Config;
using BusinessSystemExternalControlsLibrary;


namespace PatientManagerGUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Identifies this tool both when it is registered by Install and when the business server
        /// is initialized in AppMutex.Initialize.
        /// </summary>
        public static Privevex.Noah.BusinessAPI.NoahAppType AppType = Privevex.Noah.BusinessAPI.NoahAppType.PatientManager;

        private const string _companyName = "PRIVEVEX";
        private const string _cmdLineArgs = "";
        /// <summary>
        /// Resolved once, when the type is initialized, from the executing assembly; Install
        /// registers these values.
        /// </summary>
        private static string _exePath = Assembly.GetExecutingAssembly().Location;
        private static string _exeStartIn = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        private static string _appName = Path.GetFileNameWithoutExtension(_exePath);

        public static int CurrentUserID;
        public static int CurrentClientID;

        /// <summary>
        /// Set by AppMutex.Initialize and shared with MainWindow and the callback object; Cleanup
        /// clears them on exit.
        /// </summary>
        public static PatientManagerServer.PatientManager _patientManager;
        public static Privevex.Noah.BusinessAPI.BusinessAPI _businessServer;
        public static Privevex.Noah.BusinessAPI.IBSCallBack _bsCallback;
        public static BusinessSystemExternalControlsLibrary.Implementation.BusinessSystemSettings _businessSystemSettings
            = new BusinessSystemExternalControlsLibrary.Implementation.BusinessSystemSettings();

        /// <summary>
        /// Created in the constructor and reset to the default Noah style at startup;
        /// AppMutex.Initialize may then overwrite it with the calling module's style.
        /// </summary>
        public static CommonControlsLibrary.Model.PatientManagerStyleProperties StyleProperties;

        /// <summary>
        /// Holds the single-instance lock from startup until Cleanup disposes it.
        /// </summary>
        private AppMutex _appMutex;

        public App()
        {
            // Failures are only logged, so the application still starts without the external
            // config file.
            try
            {
                GlobalAppSettings.IsCalledFromCallbackFunction = false;

                StyleProperties = new CommonControlsLibrary.Model.PatientManagerStyleProperties();
                LoadConfigFile();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("PatientManagerGUI.App::App() " + ex);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // These class handlers apply to every TextBox in the app. The first click on an
            // unfocused box only focuses it, and focusing or double-clicking selects all of its
            // text.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent,
                              new System.Windows.Input.MouseButtonEventHandler(SelectivelyIgnoreMouseButton));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent,
                              new RoutedEventHandler(SelectAllText));
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.MouseDoubleClickEvent,
                              new RoutedEventHandler(SelectAllText));

            base.OnStartup(e);
        }
        void SelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            // Find the TextBox
            DependencyObject parent = e.OriginalSource as UIElement;
            // The click can land on an element inside the TextBox template, so the walk goes up
            // the visual tree to the enclosing TextBox; a non-UIElement source leaves parent null
            // and nothing happens.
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
                    // Marking the click handled keeps it from placing the caret, which would undo
                    // the select-all done by the focus handler.
                    e.Handled = true;
                }
            }
        }
        void SelectAllText(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used, so text is selected only when the TextBox itself raised the
            // event.
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
                textBox.SelectAll();
        }

        private void LoadConfigFile()
        {
            // The file name is the assembly file name plus ".config". For an assembly Tool.exe
            // this gives Tool.exe.config, looked up under CommonApplicationData in
            // PRIVEVEX\Noah\ConfigFiles.
            string configFileName = Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().Location + ".config");
            string configFilePath = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), string.Format(@"PRIVEVEX{0}Noah{0}ConfigFiles{0}{1}", Path.DirectorySeparatorChar, Path.GetFileName(configFileName)));
            FileInfo configFileInfo = new FileInfo(configFilePath);
            // If the file is missing, neither the app domain config path nor log4net is changed
            // here.
            if (configFileInfo.Exists)
            {
                AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", configFilePath);
                // ConfigureAndWatch also reloads the log4net settings whenever the file changes.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(log4net.LogManager.GetRepository(), configFileInfo);
            }
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                //Register default style as Noah style
                StyleProperties.SetDefaultNoahStyleProperties();

                bool shutDown = false;
                int cnt;

                if (e.Args != null && e.Args.Length > 0)
                {
                    // Every argument is checked in order and matching is case-insensitive, so
                    // "-Install uninstall" registers and then unregisters. Arguments that match no
                    // switch are ignored here.
                    for (cnt = 0; cnt < e.Args.Length; cnt++)
                    {
                        switch (e.Args[cnt].ToLower())
                        {
                            case "-install":
                            case "install":
                                // Passes true for OnlySetIfNoPreferredApp; "finstall" passes
                                // false.
                                Install(true);
                                shutDown = true;
                                break;
                            case "-finstall":
                            case "finstall":
                                Install(false);
                                shutDown = true;
                                break;
                            case "-uninstall":
                            case "uninstall":
                               Uninstall();
                                shutDown = true;
                                break;

                        }
                    }
                }
                // Any register or unregister switch ends the process before the single-instance
                // lock is taken or a server connection is made.
                if (shutDown)
                {
                    Shutdown();
                    return;
                }
                _appMutex = new AppMutex(_businessSystemSettings);
                log.Debug("PatientManagerGUI.Application_Startup called");
                // Start returns false when another process already holds the named mutex, so this
                // second instance quits without connecting.
                if (!_appMutex.Start(e.Args))
                {
                    string msg = "Application_Startup: An instance of PatientManagerGUI is already running, program aborted";
                    log.Info(msg);
                    Shutdown();
                    return;
                }
                // Depends on Start having run AppMutex.Initialize, which creates _businessServer.
                _businessServer.LanguageID = _businessSystemSettings.GetLanguageID();
                _businessServer.RegionID = _businessSystemSettings.GetCountryID();

                // The same language ID sets the localization culture, so localized UI text follows
                // the server's language.
                var culture = new System.Globalization.CultureInfo(_businessSystemSettings.GetLanguageID());
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = culture;

                if (!GlobalAppSettings.IsLaunchedFromNoah)
                {
                    log.Info("Start: PatientManagerGUI launched from desktop");
                    // Resets to the default Noah style, replacing any style read from a calling
                    // module during initialization.
                    StyleProperties.SetDefaultNoahStyleProperties();
                    ShowUserLoginWindow();
                    ShowPatientManagerWindow();
                    // Reached only after both modal dialogs have closed.
                    Shutdown();
                }
                else
                {
                    log.Info("Start: PatientManagerGUI started");
                }

            }
            catch (Exception ex)
            {
                // Any exception, including one rethrown by AppMutex.Start, is logged and the
                // application shuts down.
                log.ErrorFormat("PatientManagerGUI.App::Application_Startup() " + ex);
                Shutdown();
            }
        }
        private void ShowUserLoginWindow()
        {
            try
            {
                // The work is passed to the application dispatcher at Send priority.
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {
                    try
                    {
                        UserManager.ViewModel.UserLoginControlViewModel viewModel = new UserManager.ViewModel.UserLoginControlViewModel(_businessServer, false, _businessSystemSettings, _bsCallback, AppType);

                        // If a login window already exists, it is reused with the fresh view
                        // model, made the main window and shown modally.
                        foreach (var window in Application.Current.Windows)
                        {
                            if (window is UserManager.UserLoginWindow)
                            {
                                UserManager.UserLoginWindow view = window as UserManager.UserLoginWindow;
                                view.DataContext = viewModel;
                                Application.Current.MainWindow = view;
                                view.ShowDialog();
                                return;
                            }
                        }
                        UserManager.UserLoginWindow userLoginWindow = new UserManager.UserLoginWindow();
                        userLoginWindow.DataContext = viewModel;
                        // A newly created login window is shown only when the view model reports
                        // the window visible.
                        if (viewModel.IsWindowVisible == Visibility.Visible)
                        {
                            userLoginWindow.ShowDialog();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                    }
                }, DispatcherPriority.Send);

            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        private void ShowPatientManagerWindow()
        {
            // An existing MainWindow is reused; otherwise a new one is created. In both cases it
            // becomes Application.MainWindow and ShowDialog blocks until it closes.
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                foreach (var window in Application.Current.Windows)
                {
                    if (window is MainWindow)
                    {
                        Application.Current.MainWindow = window as Window;
                        (window as Window).ShowDialog();
                        log.Debug("window found");
                        return;
                    }
                }
                MainWindow mainWindow = new MainWindow();
                log.Debug("New instance of MainWindow initialized");
                Application.Current.MainWindow = mainWindow;
                mainWindow.ShowDialog();
            }, DispatcherPriority.DataBind);
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            log.Debug("PatientManagerGUI.Application_Exit: PatientManagerGUI Closed");
            // Runs on every normal shutdown, including the early Shutdown calls made for switches
            // and for a second instance.
            Cleanup();
        }

        private void Cleanup()
        {
            try
            {
                // The mutex is disposed first, which also undoes the Noah pre-initialization. Then
                // the server is disposed and both references are cleared.
                if (_appMutex != null)
                {
                    log.Debug("_appMutex.Dispose()");
                    _appMutex.Dispose();
                }

                _patientManager = null;
                if (_businessServer != null)
                {
                    log.Debug("_businessServer.Dispose()");
                    _businessServer.Dispose();
                }
                _businessServer = null;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            finally
            {
                log.Debug("Cleanup() completed.");
            }

        }
        
        public void Install(bool OnlySetIfNoPreferredApp)
        {
            // The result is only logged; a failed registration does not stop the process.
            bool result = Privevex.Noah.BusinessAPI.BusinessAPI.RegisterNoahApp(_companyName, _appName, AppType, _exePath, _exeStartIn, "", false, OnlySetIfNoPreferredApp);
            log.Debug(String.Format("Application '{0}' {1}\r\n", _appName,(result ? "installed" : "not installed")));
        }

        public void Uninstall()
        {
            // Removes the registration made under the same company and executable name.
            bool result = Privevex.Noah.BusinessAPI.BusinessAPI.UnregisterNoahApp(_companyName, _appName);
            log.Debug(String.Format("Application '{0}' {1}\r\n", _appName,(result ? "uninstalled" : "not installed")));
        }
    }
}
