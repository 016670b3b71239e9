/*
 * Hosts the patient list and links it to the shared business server set up by AppMutex. The
 * constructor builds a MainWindowViewModel from App's server, patient manager and style
 * properties, and subscribes to business API events. A TargetInvocationException during setup is
 * reported as the Noah client not being ready, and the window then closes itself. When the server
 * sends neMustDisconnect, the handler clears the view model and the server reference, tells the
 * user, and shuts down the whole application.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;

using BusinessSystemExternalControlsLibrary.Controls;
using System.Reflection;
using BusinessSystemExternalControlsLibrary.Implementation;
using System.Windows.Interop;

using Privevex.Noah.StandardModule.Misc;

using Privevex.Noah.BusinessAPI;
namespace PatientManagerGUI
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public ViewModel.MainWindowViewModel _mainWindowViewModel;

        public MainWindow()
        {
            try
            {
                // Exceptions are logged, so the window is still created even if setup failed.
                InitializeComponent();
                InitializeNoah();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("PatientManagerGUI.MainWindow::ctor() " + ex);
            }
        }

        private void InitializeNoah()
        {
            try
            {
                _mainWindowViewModel = new ViewModel.MainWindowViewModel(App._businessServer, App._patientManager,App.StyleProperties);
                App._businessServer.BusinessAPIEvent += new BusinessAPIEventDelegate(OnNoahBusinessAPIEvent);
             
                // Gives the patient list view model a reference to this window.
                _mainWindowViewModel._PatientListControlViewModel._Window = this;
                DataContext = _mainWindowViewModel;
            }
            catch (System.Reflection.TargetInvocationException trex)
            {
                string resourceId = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbNoahClientNotReady");
                string titleResourceId = "Noah 4" + " - " + DefaultConfigurationData.GetResourceByName("MiscRes:tbErrorMessage");
                MessageBoxResult result = CustomMessageBox.Show(resourceId, titleResourceId, MessageBoxButton.OK, MessageBoxImage.Hand);

                // The close is queued on the dispatcher, so it runs after the constructor has
                // returned rather than inside it.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                          new ThreadStart(delegate
                          {
                              if (result == MessageBoxResult.OK)
                              {
                                  Close();
                              }
                          }));

                log.ErrorFormat("PatientManagerGUI.MainWindow::InitializeNoah() " + trex);
            }
            catch (Exception ex)
            {
                log.ErrorFormat("PatientManagerGUI.MainWindow::InitializeNoah() " + ex);
            }

        }

        public void OnNoahBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            BusinessAPI.NOAHEventType eventType = arg.EventType;

            // Only neMustDisconnect is handled; all other event types are ignored.
            switch (eventType)
            {
                case BusinessAPI.NOAHEventType.MustDisconnectNoah:
                    this.OnMustDisconnectNoah();
                    break;
            }
        }

        /// <summary>
        /// The OnMustDisconnectNoah method handles a NeMustDisconnect event
        /// and disconnects this ML from the Noah client
        /// </summary>
        private void OnMustDisconnectNoah()
        {
            try
            {
                // Important, to prevent accessing disconnected objects
             
                System.Windows.Threading.Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
                // Invoke blocks the calling thread until the UI thread has cleared the state and
                // started shutdown.
                dispatcher.Invoke(DispatcherPriority.DataBind, new ThreadStart(delegate
                    {
                        _mainWindowViewModel = null;                        

                        // Noah connection lost closing ml
                        App._businessServer = null;
                        string resourceText = DefaultConfigurationData.GetResourceByName("ErrorMessagesRes:tbFatalError");
                        CustomMessageBox.Show(resourceText);
                        log.ErrorFormat(resourceText);
                        System.Windows.Application.Current.Shutdown();
                    }
                ));
            }
            catch (Exception e)
            {
                log.ErrorFormat("PatientBrowser.window1.OnMustDisconnectNoah " + e);
            }
        }
    }
}
