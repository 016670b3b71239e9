using System;
using System.Globalization;
using System.Windows;
using BusinessSystemControlsLibrary.Controls.Wizard;
using BusinessSystemControlsLibrary.ViewModel;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using Microsoft.Practices.Unity;
using PatientManagerGUI;
using PatientManagerServer;
using Privevex.Noah.BusinessAPI;
using UserManager;
using UserManager.ViewModel;
using WPFLocalizeExtension.Engine;

namespace PatientBrowser.Base
{
    /// <summary>
    /// The start of the program after its command line: the configuration wizard on the first start
    /// (or with -forceconfig), the login to the business server, the patient manager, and then the
    /// main window, window1.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public SplashWindow()
        {
            InitializeComponent();

            Closed += (sender, e) => IsSplashWindowClosed = true;
        }

        public bool IsSplashWindowClosed { get; private set; }

        /// <summary>
        /// Logs in to the business server (the login window connects it and checks the licence),
        /// initializes the patient manager and opens the main window; the program ends when the
        /// login is cancelled or fails.
        /// </summary>
        public void Init()
        {
            try
            {
                BusinessSystemSettings businessSystemSettings = new BusinessSystemSettings();

                if (!businessSystemSettings.IsNoahConfigWizardAlreadyLaunched())
                {
                    LaunchNoahConfigWizard(false);

                    businessSystemSettings = new BusinessSystemSettings();
                }

                LocalizeDictionary.Instance.Culture = new CultureInfo(businessSystemSettings.GetLanguageID());

                Privevex.Noah.BusinessAPI.BusinessAPI businessServer = UnitySingleton.Instance.Container.Resolve<Privevex.Noah.BusinessAPI.BusinessAPI>();
                BSCallBackImp bsCallBack = UnitySingleton.Instance.Container.Resolve<BSCallBackImp>();

                UserLoginWindow userLoginWindow = new UserLoginWindow();
                userLoginWindow.DataContext = new UserLoginControlViewModel(businessServer, false, businessSystemSettings, bsCallBack, NoahAppType.NoahClient);

                if ((userLoginWindow.ShowDialog() != true) || (businessServer.CurrentUser == null))
                {
                    log4net.il.log.Info("PatientBrowser.Base.SplashWindow.Init(): no user logged in, the program ends");

                    Close();

                    Application.Current.Shutdown();

                    return;
                }

                PatientManager patientManager = UnitySingleton.Instance.Container.Resolve<PatientManager>();
                patientManager.Init(businessServer, new UserManager.UserManager(businessServer).GetAllUserNames());

                window1 mainWindow = new window1();
                Application.Current.MainWindow = mainWindow;
                mainWindow.Show();

                Close();
            }
            catch (Exception ex)
            {
                log4net.il.log.Error("PatientBrowser.Base.SplashWindow.Init() " + ex);

                CustomMessageBox.Show(DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbErrorMesssageAtStart"), "Noah 4", MessageBoxButton.OK, MessageBoxImage.Hand);

                Close();

                Application.Current.Shutdown();
            }
        }

        /// <summary>
        /// Runs the configuration wizard: language, region, installation type and Noah server,
        /// kept in the business system's settings. Without forceConfig it runs only on the first start.
        /// </summary>
        public void LaunchNoahConfigWizard(bool forceConfig)
        {
            BusinessSystemSettings businessSystemSettings = new BusinessSystemSettings();

            if (!forceConfig && businessSystemSettings.IsNoahConfigWizardAlreadyLaunched())
            {
                return;
            }

            ViewModel.MainWindowViewModel.ShowNoahConfigWizard(UnitySingleton.Instance.Container.Resolve<Privevex.Noah.BusinessAPI.BusinessAPI>(), UnitySingleton.Instance.Container.Resolve<LanguageSettings>());

            new BusinessSystemSettings().UpdateIsNoahConfigWizardAlreadyLaunched(true);
        }
    }
}
