/*
 * Keeps the journal window's list selection across reloads, asks the user to confirm before
 * switching patient or disconnecting, and saves and restores the window's position, size and state
 * under a current-user registry key. RememberSelectedIndex and RestoreSelectedIndex share the
 * rememberedSelectedIndex field and are meant to bracket a reload of lstJournalEntries. The Loaded
 * handler wires the list's container generator, loads entries, syncs the archived checkbox and
 * queues the matching journal dialog. The Closed handler saves the layout that SetLayout reads
 * back. Every method logs entry and exit in a finally block; the layout, dialog-queuing and load
 * methods handle their own errors, while the rest log and rethrow.
 */
using System;
using System.Linq;
using Privevex.Noah.Util;
using Privevex.Noah.DataBinding;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Entities;
using Privevex.Noah.JournalModule.UI.Helper;
using Privevex.Noah.JournalModule.UI.XAML.Fragments;
using System.Windows.Threading;
using Privevex.Noah.Modules;
using Privevex.Noah.JournalModule.Logic.Enums;
using System.Windows;
using System.Windows.Controls;
using log4net;
using Microsoft.Win32;
using System.Reflection;
using Privevex.Noah.WPF.Util;
using WPFLocalizeExtension.Engine;
using Action = System.Action;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// Interaktionslogik für JournalWindow.xaml
    /// </summary>
    public partial class JournalWindow : Window, ICallbackHandler
    {
        /// <summary>
        /// The RememberSelectedIndex
        /// </summary>
        /// <method>
        /// <name>RememberSelectedIndex</name>
        /// </method>
        private void RememberSelectedIndex()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(9948));
            try
            {
                // WPF reports -1 here when nothing is selected, so -1 can be stored and later
                // compared in RestoreSelectedIndex.
                rememberedSelectedIndex = lstJournalEntries.SelectedIndex;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(9972));
            }

        }

        /// <summary>
        /// The RestoreSelectedIndex
        /// </summary>
        /// <method>
        /// <name>RestoreSelectedIndex</name>
        /// </method>
        private void RestoreSelectedIndex()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", MethodBase.GetCurrentMethod().Name);
            try
            {
                // In Add mode the stored index is ignored and the top item is selected whenever
                // the list has any items.
                if (WindowMode == JournalWindowMode.Add && lstJournalEntries.Items.Count > 0)
                {
                    lstJournalEntries.SelectedIndex = 0;
                }
                else if (lstJournalEntries.SelectedIndex == rememberedSelectedIndex)
                {
                    // Assigning the same SelectedIndex again raises no SelectionChanged event, so
                    // the handler is called directly to refresh whatever depends on the selection;
                    // it must accept null event arguments.
                    lstJournalEntries_SelectionChanged(lstJournalEntries, null);
                }
                else if (rememberedSelectedIndex < lstJournalEntries.Items.Count)
                {
                    lstJournalEntries.SelectedIndex = rememberedSelectedIndex.Value;
                }
                else
                {
                    // Example: remembered 5 but only 3 items left selects index 2, the last one;
                    // with an empty list this sets -1 and clears the selection.
                    lstJournalEntries.SelectedIndex = lstJournalEntries.Items.Count - 1;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The CanSwitchPatient
        /// </summary>
        /// <method>
        /// <name>CanSwitchPatient</name>
        /// <returns name="">
        /// <type>bool</type>
        /// </returns>
        /// </method>
        public bool CanSwitchPatient()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10002));
            try
            {
                // Both strings come from LocalizeDictionary, and "as string" yields null for a
                // non-string entry. Closing the box or pressing Escape on an OK/Cancel box counts
                // as Cancel, so only an explicit OK returns true.
                if (MessageBox.Show(this, LocalizeDictionary.Instance.GetLocalizedObject(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10026),"", null, System.Globalization.CultureInfo.InvariantCulture) as string, LocalizeDictionary.Instance.GetLocalizedObject(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10094),"", null, System.Globalization.CultureInfo.InvariantCulture) as string, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10180));
            }

        }

        /// <summary>
        /// Asks the user to confirm disconnecting, in the same way as CanSwitchPatient; only the OK
        /// button returns true, and any other way of closing the box returns false.
        /// </summary>
        public bool AcceptToDisconnect()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10204));
            try
            {
                if (MessageBox.Show(this, LocalizeDictionary.Instance.GetLocalizedObject(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10228),"", null, System.Globalization.CultureInfo.InvariantCulture) as string, LocalizeDictionary.Instance.GetLocalizedObject(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10328),"", null, System.Globalization.CultureInfo.InvariantCulture) as string, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10582));
            }

        }

        /// <summary>
        /// The JournalModuleWindow_Closed
        /// </summary>
        /// <method>
        /// <name>JournalModuleWindow_Closed</name>
        /// <param>
        /// <name>o</name>
        /// </param>
        /// <param>
        /// <name>ev</name>
        /// </param>
        /// </method>
        private void JournalModuleWindow_Closed(object o,
                                                    EventArgs ev)
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10606));
            try
            {
                // If UpdateWindowPositions throws, the layout is not saved and the exception is
                // rethrown. SaveLayoutToUserSettings itself never throws, because it logs its own
                // failures.
                UpdateWindowPositions();
                SaveLayoutToUserSettings();
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10642));
            }

        }


        /// <summary>
        /// Saves the current layout in the registry
        /// </summary>
        /// <method>
        /// <name>SaveLayoutToUserSettings</name>
        /// </method>
        private void SaveLayoutToUserSettings()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10666));

            try
            {
                RegistryKey currentUserKey = Registry.CurrentUser;
                // The subkey is opened writable; OpenSubKey returns null when the key does not
                // exist, and then nothing is created or written.
                currentUserKey = currentUserKey.OpenSubKey(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(10690), true);

                // Only the opened subkey is disposed, not the CurrentUser root, and a using on a
                // null reference is allowed.
                using (currentUserKey)
                if (currentUserKey != null)
                {
                    currentUserKey.SetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11026), Top);
                    currentUserKey.SetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11050), Left);
                    currentUserKey.SetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11078), Width);
                    currentUserKey.SetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11110), Height);

                    // A minimized state is never stored, so the previous stored state stays and
                    // the window does not reopen minimized. The cast makes the value an int, which
                    // is stored as a DWORD.
                    if (WindowState != WindowState.Minimized)
                    {
                        currentUserKey.SetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11146), (int)WindowState);
                    }
                }

            }
            catch (Exception ex)
            {
                // Failures are only logged, so closing the window continues even if the layout
                // cannot be saved.
                log.ErrorFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11182), ex);
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11320));
            }
        }

        //sets Position and size of the window to the values saved in registry
        /// <summary>
        /// The SetLayout
        /// </summary>
        /// <method>
        /// <name>SetLayout</name>
        /// </method>
        private void SetLayout()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11396));
            try
            {
                RegistryKey currentUserKey = Registry.CurrentUser;
                // Opened read-only; a missing key leaves the window at its default layout.
                currentUserKey = currentUserKey.OpenSubKey(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11420));

                using (currentUserKey)
                if (currentUserKey != null)
                {
                    // Each value is read twice, once for the null test and once to convert it; a
                    // missing value keeps the current property value.
                    Top = (currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11452))== null) ? Top : Convert.ToDouble(currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11482)));
                    Left = (currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11514)) == null) ? Left : Convert.ToDouble(currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11544)));
                    Width = (currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11576)) == null) ? Width : Convert.ToDouble(currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11606)));
                    Height = (currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11640)) == null) ? Height : Convert.ToDouble(currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11672)));

                    // The stored DWORD comes back as a boxed int and is unboxed straight to
                    // WindowState. If the value is missing, the unboxing throws and is caught
                    // below, leaving the position and size already applied above.
                    WindowState = (WindowState)currentUserKey.GetValue(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11704));
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a damaged or unreadable stored layout never
                // stops the window from opening.
                log.ErrorFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11736), ex);
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11876));
            }
        }

        /// <summary>
        /// The JournalModuleWindow_Loaded
        /// </summary>
        /// <method>
        /// <name>JournalModuleWindow_Loaded</name>
        /// <param>
        /// <name>o</name>
        /// </param>
        /// <param>
        /// <name>ev</name>
        /// </param>
        /// </method>
        private void JournalModuleWindow_Loaded(object o,
                                                    RoutedEventArgs ev)
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11900));
            try
            {
                // The handler is attached before LoadJournalEntries, so it sees the container
                // generation that the loaded entries cause.
                this.lstJournalEntries.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
                LoadJournalEntries();
                // Set after loading so the checkbox reflects the current archived-actions setting.
                this.chkShowArchivedActions.IsChecked = isShowingArchivedActions();
                this.txtSubject.ApplyCustomContextMenu();
                // Called last, so the dialog is only queued once loading has succeeded.
                ShowDialogEntries();
            }
            catch (Exception ex)
            {
                // On any failure the error is logged, a localized warning without an owner window
                // is shown, and JournalModuleWindow.Close is called.
                log.ErrorFormat(System.Globalization.CultureInfo.InvariantCulture, "{0} {1}", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11920), ex);
                MessageBox.Show(LocalizeDictionary.Instance.GetLocalizedObject(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(11998),"", null, System.Globalization.CultureInfo.InvariantCulture) as string, LocalizeDictionary.Instance.GetLocalizedObject(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(12078),"", null, System.Globalization.CultureInfo.InvariantCulture) as string, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                JournalModuleWindow.Close();
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(12150));
            }
        }

        /// <summary>
        /// The ShowDialogEntries
        /// </summary>
        /// <method>
        /// <name>ShowDialogEntries</name>
        /// </method>
        private void ShowDialogEntries()
        {
            log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Entering the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(12174));
            try
            {
                // The outer delegate does nothing but queue the real call again at Normal
                // priority. The dialog therefore opens only after two dispatcher passes, once work
                // already queued ahead of it has run, and well after this Loaded handler has
                // returned.
                Action action = delegate
                                    {
                                        Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate
                                        {
                                            JournalWindowHelper.ShowCorrespondingJournalDialog();
                                        });
                                    };
                // This overload takes the delegate first and the priority second, while the inner
                // call passes the priority first; both queue the work at Normal priority.
                Dispatcher.BeginInvoke(action, DispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                // This catch only covers queuing the delegate; exceptions thrown later by
                // ShowCorrespondingJournalDialog on the dispatcher are not caught here.
                log.Error(LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(12286), ex);
            }
            finally
            {
                log.DebugFormat(System.Globalization.CultureInfo.InvariantCulture, "{0}: Leaving the method.", LCGAKPBADMBNNHFIAGBFEJNGIFLDOBBAHJGH.AGPFLPLFLCDJOOJCBNCPJMCLOFGIOCPAIOJB(12424));
            }
        }
         
    }
}
