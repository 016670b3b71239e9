/*
 * Lets calling code get a patient ID, or show the user login window, by driving the application's
 * WPF windows through the dispatcher. For a patient, it either opens a new MainWindow as a modal
 * dialog and reads the active patient after it closes, or, when a MainWindow is already open,
 * subscribes to its view model's PatientSelected event. In that second case it blocks the calling
 * thread on a static AutoResetEvent until the handler stores the ID and signals. The handler and
 * the waiting method share the _PatientId field and that event. CloseAllWindows closes any open
 * login windows.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using PatientManagerGUI.ViewModel;
using PatientManagerGUI;
using BusinessSystemExternalControlsLibrary;
using System.Threading;
using log4net;

namespace PatientManagerGUI
{
    public class WinHelper
    {
        /// <summary>
        /// Static, so every WinHelper instance waits on and signals the same event. It starts
        /// unsignalled, so WaitOne blocks until a selection arrives.
        /// </summary>
        static AutoResetEvent autoEvent = new AutoResetEvent(false);

        /// <summary>
        /// Written by the PatientSelected handler before it signals, and read by the waiting call
        /// after WaitOne returns.
        /// </summary>
        int _PatientId;

        /// <summary>
        /// Method to Launch the PatientManager GUI to Allow the user to Select the Patient
        /// </summary>
        /// <param name="PatientID"></param>
        public void GetPatientIDFromPatientManager(out int PatientID, int[] PatientIDs)
        {
            try
            {
                Window win = null;
                int patientID = -1;

                // Finds the open MainWindow and brings it forward; with several open, each is
                // activated and the last one found is kept in win. The null check below relies on
                // win having been set by the time this call returns.
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                 {
                     foreach (Window w in Application.Current.Windows)
                     {
                         if (w is MainWindow)
                         {
                             // Get Current Window
                             win = w;

                             if (!w.IsActive)
                             {
                                 w.Activate();
                             }
                             w.Focus();
                         }
                     }
                 }, DispatcherPriority.DataBind);

                if (win == null)
                {
                    Application.Current.Dispatcher.InvokeIfRequired(() =>
                    {
                        win = new MainWindow();
                        // The IDs are handed to inIDs only for a non-empty array, and are cleared
                        // again after the dialog closes so a later open starts without them.
                        if( PatientIDs != null && PatientIDs.Length > 0) ((MainWindow)win)._mainWindowViewModel._PatientListControlViewModel.inIDs = PatientIDs;
                        ((MainWindow)win)._mainWindowViewModel._PatientListControlViewModel.OnRefreshPatientList();
                            var result = win.ShowDialog();
                        if (PatientIDs != null && PatientIDs.Length > 0) ((MainWindow)win)._mainWindowViewModel._PatientListControlViewModel.inIDs = null;
                        // This return leaves only the lambda, so a cancelled or closed dialog
                        // leaves patientID at -1 and PatientID comes out as -1.
                        if (result == false)
                            return;

                        // Get the Patient ID
                        patientID = ((MainWindow)win)._mainWindowViewModel._PatientListControlViewModel.ActivePatient.ID;
                    }, DispatcherPriority.DataBind);
                }
                else
                {
                    var mainWindowViewModel = (win as MainWindow)._mainWindowViewModel;

                    // Call the VM, and set the OnPatientSelect			
                    if (mainWindowViewModel != null)
                    {
                        // Subscribed before waiting so that a selection raised by the open window
                        // reaches _mvvm_PatientSelected, which sets the event.
                        mainWindowViewModel.PatientSelected += new PatientSelectedDelegate(_mvvm_PatientSelected);
                        try
                        {
                            if (PatientIDs != null && PatientIDs.Length > 0) ((MainWindow)win)._mainWindowViewModel._PatientListControlViewModel.inIDs = PatientIDs;
                            // Block this callback until we get a patient id from the GUI
                            autoEvent.WaitOne();
                            LogHelper.log.Debug("Got a patient from the GUI");

                            // Copy the patient ID variable
                            patientID = this._PatientId;
                        }
                        finally
                        {
                            if (PatientIDs != null && PatientIDs.Length > 0) ((MainWindow)win)._mainWindowViewModel._PatientListControlViewModel.inIDs = null;
                            // A new delegate for the same method on the same instance compares
                            // equal, so this removes the subscription added above.
                            mainWindowViewModel.PatientSelected -= new PatientSelectedDelegate(_mvvm_PatientSelected);
                            // Clears any signal still pending so that the next call blocks until a
                            // fresh selection arrives.
                            autoEvent.Reset();
                        }
                    }
                    else                    
                        throw new ApplicationException("Could not access the PatientBrowser.ViewModel.MainWindowViewModel");
                }

                PatientID = patientID;
            }
            catch (Exception e)
            {
                // Logs only the message and rethrows with throw; so the caller sees the original
                // exception and stack trace.
                LogHelper.log.Error("PatientManagerGUI.WinHelper.GetPatientIDFromPatientManager() Exception caught: " + e.Message);
                throw;
            }
        }

        /// <summary>
        /// Runs when the view model raises PatientSelected. It stores the ID first and then
        /// releases the thread blocked in GetPatientIDFromPatientManager, so that thread reads the
        /// new value.
        /// </summary>
        private void _mvvm_PatientSelected(object sender, PatientSelectedEventArgs args)
        {
            try
            {
                this._PatientId = args.PatientId;
                autoEvent.Set();
            }
            catch (Exception e)
            {
                LogHelper.log.Error("BSCallBackImp._mvvm_PatientSelected:: Exception caught: " + e.Message );
                throw;
            }
        }

        /// <summary>
        /// Method to Launch the user login window
        /// </summary>
        /// <param name="UserID"></param>
        public void GetUserIDFromUserManager(out int UserID)
        {
            try
            {
                Window win = null;
                int userid = -1;

                // Reuses an open login window if one exists, otherwise creates one, and shows it
                // modally; the dialog result is not used.
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {
                    foreach (Window w in Application.Current.Windows)
                    {
                        if (w is UserManager.UserLoginWindow)
                        {
                            win = w;
                        }
                    }

                    if (win == null)
                    {
                        win = new UserManager.UserLoginWindow();
                    }
                    var result = win.ShowDialog();
                }, DispatcherPriority.DataBind);

                UserID = userid;
            }
            catch (Exception e)
            {
                LogHelper.log.Error("PatientManagerGUI.WinHelper.GetUserIDFromUserManager() Exception caught: " + e.Message );
                throw;
            }
        }



        /// <summary>
        /// Method to close the open user login windows
        /// </summary>
        public static void CloseAllWindows()
        {
            try
            {
                // Walks all application windows and closes only those that are UserLoginWindow
                // instances; MainWindow is excluded first and is never closed here.
                Application.Current.Dispatcher.InvokeIfRequired(() =>
                {                    
                    foreach (Window w in Application.Current.Windows)
                    {
                        if (!(w is MainWindow))
                        {
                            if (w is UserManager.UserLoginWindow)
                            {
                                var win = w as UserManager.UserLoginWindow;
                                (win as Window).Close();
                            }
                        }
                    }

                }, System.Windows.Threading.DispatcherPriority.DataBind);
            }
            catch (Exception e)
            {
                LogHelper.log.Error("PatientManagerGUI.WinHelper.GetPatientIDFromPatientManager() Exception caught: " + e.Message );
                throw;
            }
        }
    }
}
