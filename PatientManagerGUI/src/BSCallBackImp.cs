/*
 * Serves as the callback object the business server calls to get a patient choice from this tool.
 * As a MarshalByRefObject with an infinite lease, it stays reachable across boundaries for the
 * life of the process. SetPatientIDByInfo returns a single candidate ID at once without showing
 * any UI. For any other input, it asks WinHelper to let the user choose. After each request, if
 * the tool was launched from Noah, a background thread queues the closing of the main and login
 * windows on the UI dispatcher. Login always declines, and GetPatientIDsByInfo is not supported.
 */
using Privevex.Noah.BusinessAPI;

using BusinessSystemExternalControlsLibrary;
using PatientManagerServer;
using System;
using System.Windows;
using System.Windows.Threading;

namespace PatientManagerGUI
{

    public class BSCallBackImp : MarshalByRefObject, IBSCallBack
    {

        /// <summary>
        /// Holds the last chosen ID; zero or less means no patient was chosen.
        /// </summary>
        private int _patientID;

        private readonly WinHelper _winHelper;

        public BSCallBackImp()
        {
            _winHelper = new WinHelper();
        }

        public BSCallBackImp(PatientManagerServer.PatientManager patientManager)
        {
            _winHelper = new WinHelper();
        }


        /// <summary>
        /// A null lease means this remoted object never expires while the process is running.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void CloseAllWindows()
        {

            // A background thread lets the caller return without waiting, and it will not keep the
            // process alive.
            System.Threading.Thread workerThread = new System.Threading.Thread(CloseAllWindowsThread);
            try
            {
                workerThread.IsBackground = true;
                workerThread.Start();
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerGUI.CloseAllWindows() Exception caught: " + ex);
                throw;
            }
        }

        internal delegate void Invoker();

        private static void CloseAllWindowsThread()
        {
            {
                try
                {
                    try
                    {
                        // Returns quietly when no WPF application or dispatcher is available.
                        if (Application.Current == null)
                            return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    if (Application.Current.Dispatcher == null)
                        return;

                    // SystemIdle priority defers the closing until the dispatcher has finished its
                    // pending work.
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.SystemIdle, new Invoker(delegate()
                    {
                        try{
                        Application.Current.Dispatcher.InvokeIfRequired(() =>
                             {

                                 // Closes every MainWindow and UserLoginWindow; windows of any
                                 // other type are left open.
                                 foreach (var uiWindow in Application.Current.Windows)
                                 {
                                     if (uiWindow is MainWindow)
                                     {
                                         log.DebugFormat("MainWindow name = {0}",((System.Windows.Window)uiWindow).Name);
                                         MainWindow mainWindow = uiWindow as MainWindow;
                                         mainWindow.Close();
                                     }
                                     else
                                     {
                                         log.DebugFormat("UserLoginWindow name = {0}", ((System.Windows.Window)uiWindow).Name);

                                         if (uiWindow is UserManager.UserLoginWindow)
                                         {
                                             UserManager.UserLoginWindow userLoginWindow = uiWindow as UserManager.UserLoginWindow;
                                             userLoginWindow.Close();
                                         }
                                     }

                                 }
                             }, DispatcherPriority.DataBind);
                        }
                        catch (Exception ex)
                        {
                            log.Error("PatientManagerGUI.CloseAllWindowsThread() Exception caught: " + ex);
                            throw;
                        }
                    }));
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                }
            }
        }

        public bool SetPatientIDByInfo(int[] PatientIDs, out int PatientID)
        {
            try
            {
                log.Debug("PatientManagerGUI.BSCallBackImp.SetPatientIDByInfo");
                // The flag stays true for the whole request; the finally block clears it and, when
                // launched from Noah, closes the windows even if selection threw.
                GlobalAppSettings.IsCalledFromCallbackFunction = true;
                return SetPatientIDByInfo1(PatientIDs, out PatientID);
            }
            finally
            {
                GlobalAppSettings.IsCalledFromCallbackFunction = false;
                if (GlobalAppSettings.IsLaunchedFromNoah)
                {
                    CloseAllWindows();
                }
            }
        }
        private bool SetPatientIDByInfo1(int[] PatientIDs, out int PatientID)
        {
            try
            {
                log.Debug("PatientManagerGUI.BSCallBackImp.SetPatientIDByInfo1");
                // For {42}, the result is 42 without any UI. For {7, 9}, or for a null array, the
                // choice goes to WinHelper.
                if (SkipShowingUiForSinglePatient(PatientIDs))
                {
                    PatientID = _patientID = PatientIDs[0];
                    // Shows a zero-size, borderless, non-activated MainWindow and closes it at
                    // once, so nothing appears on screen.
                    ShutdownApp();
                    return true;
                }

                _winHelper.GetPatientIDFromPatientManager(out _patientID, PatientIDs);

                // A positive ID counts as a selection. Zero or less returns false with PatientID
                // set to -1.
                if (_patientID > 0)
                {
                    PatientID = _patientID;
                    return true;
                }

                PatientID = -1;
                return false;
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerGUI.BSCallBackImp.SetPatientIDByInfo1() Exception caught: " + ex.Message);
                throw;
            }

        }

        private void ShutdownApp()
        {
            Application.Current.Dispatcher.InvokeIfRequired(() =>
            {
                MainWindow window = new MainWindow { Width = 0, Height = 0, WindowStyle = WindowStyle.None, ShowInTaskbar = false, ShowActivated = false };
                window.Show();
                window.Close();
                log.Debug("PatientManagerGUI.BSCallBackImp.SetPatientIDByInfo1: PatientManager opened and closed silently");
            }, DispatcherPriority.Normal);
        }

        private bool SkipShowingUiForSinglePatient(int[] PatientIDs)
        {
            // A null array returns false, so the selection UI is used.
            if (PatientIDs == null) return false;
            return PatientIDs.Length == 1;
        }

        public bool GetPatientIDsByInfo(object PatientInfo, out int[] PatientID)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always returns false with UserID 0.
        /// </summary>
        public bool Login(out int UserID)
        {
            try
            {
                UserID = 0;
                return false;
            }
            catch (Exception ex)
            {
                log.Error("PatientManagerGUI.BSCallBackImp.Login() Exception caught: " + ex.Message);
                throw;
            }
        }
    }
}
