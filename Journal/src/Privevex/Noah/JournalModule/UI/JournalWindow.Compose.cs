/*
 * Handles the journal window's compose-side events: it toggles the search buttons, reacts to edits
 * of the subject and body, and handles help, saving, deleting, printing, resetting the search
 * filter and showing archived entries. Save and delete both hand the entry to JournalModuleLogic
 * and then call LoadJournalEntries, so the list is rebuilt after each change. Edit events feed
 * UpdateSendButton. The save path runs ValidateInput and then GetJournalEntry from the
 * entry-editing part of the class. Most handlers log entering and leaving lines at debug level
 * with the managed thread id. On failure they either log and rethrow, or turn the failure into an
 * error box.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Text;
using System.Globalization;
using PRIVEVEX.Noah.CommonUtil;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;


namespace Privevex.Noah.JournalModule.UI
{
    public partial class JournalWindow : Window, Privevex.Noah.Modules.ICallbackHandler
    {
        /// <summary>
        /// Lays out the search buttons. The advanced search button always gets the same fixed
        /// margin. When HideAdvancedSearch is set, that button is hidden and the reset button moves
        /// onto the same margin to fill its spot.
        /// </summary>
        private void ComposeMode()
        {
            btnAdvSearch.Margin = new Thickness(212, 29, 0, 0);
            if (HideAdvancedSearch)
            {
                btnAdvSearch.Visibility = Visibility.Hidden;
                btnReset.Margin = btnAdvSearch.Margin;
            }
            else
            {
                btnAdvSearch.Visibility = Visibility.Visible;
            }

            // Reset is visible, and advanced search enabled, only while the search box holds text;
            // a null or empty search text hides reset and disables advanced search.
            bool hasText = !string.IsNullOrEmpty(txtSearch.Text);
            if (hasText)
            {
                btnReset.Visibility = Visibility.Visible;
                btnAdvSearch.IsEnabled = true;
            }
            else
            {
                btnReset.Visibility = Visibility.Hidden;
                btnAdvSearch.IsEnabled = false;
            }
        }

        /// <summary>
        /// Refreshes the send button only while the body is editable, so text changes made while
        /// rtbBody is read-only leave it untouched. Any exception is logged and rethrown to the
        /// caller.
        /// </summary>
        private void rtbBody_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The IsDebugEnabled guard skips the string-table lookup and formatting when debug
                // logging is off; the same guard recurs in the handlers below.
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6246), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (!rtbBody.IsReadOnly)
                {
                    UpdateSendButton();
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(ex);
                throw;
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6270), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void txtSubject_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6294), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                // Reacts only when the subject box has focus. Text assigned from code while focus
                // is elsewhere, such as the clear in ClearControls, does not refresh the send
                // button.
                if (txtSubject.IsFocused)
                {
                    UpdateSendButton();
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(ex);
                throw;
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(6318), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        /// <summary>
        /// Opens journal help in the module's language. It first looks in a subfolder of the
        /// application base directory named after the culture. If that call returns false, it shows
        /// an error box and tries again from the base directory itself. Any exception is caught
        /// here and shown as an error box, not rethrown.
        /// </summary>
        private void btnHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CultureInfo culture = new CultureInfo(JournalModuleLogic.getLanguageOfNoah());
                // The same culture is handed to the localization engine before any resource text
                // below is looked up.
                WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = culture;

                if (!HelpUtil.ShowHelp(HelpTextID.Journal, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, culture.Name), StringTable.Get(6714)))
                {
                    MessageBox.Show(getJournalResources.GetResourceByName(StringTable.Get(6748)), getJournalResources.GetResourceByName(StringTable.Get(6812)), MessageBoxButton.OK, MessageBoxImage.Error);
                    HelpUtil.ShowHelp(HelpTextID.Journal, AppDomain.CurrentDomain.BaseDirectory, StringTable.Get(6858));
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show(getJournalResources.GetResourceByName(StringTable.Get(6896)), getJournalResources.GetResourceByName(StringTable.Get(6954)), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Saves the composed entry. Nothing happens unless ValidateInput passes; then the entry
        /// built from the controls is saved, the unsaved flag is cleared and the list is reloaded.
        /// Because hasUnsavedChanges is cleared only after SaveJournalEntry returns, a save that
        /// throws leaves the flag set.
        /// </summary>
        private void btnSend_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7000), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (ValidateInput())
                {
                    JournalEntry newEntry = GetJournalEntry();
                    JournalModuleLogic.SaveJournalEntry(newEntry);
                    hasUnsavedChanges = false;
                    LoadJournalEntries();
                }
            }
            catch (ArgumentException ex)
            {
                // ArgumentException and any other exception take the same route. Each logs,
                // fetches an error number and parent text through GetError2, and shows them in an
                // error box captioned with the window title; the two differ only in their
                // string-table keys.
                JournalWindow.log.Error(StringTable.Get(7024), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7072), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7132), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7150), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(StringTable.Get(7202), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7250), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7298), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7316), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7368), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        /// <summary>
        /// Deletes the selected list entry after a yes/no confirmation that shows its subject and
        /// date. It then rebuilds the list and keeps the selection near the old position. With no
        /// selection, or a No answer, nothing changes.
        /// </summary>
        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7392), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (lstJournalEntries.SelectedItem != null)
                {
                    // List items are KeyValuePair<int, JournalEntry> pairs, and the entry is their
                    // Value.
                    JournalEntry selectedEntry = ((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value;

                    if (MessageBox.Show(this, String.Format(getJournalResources.GetResourceByName(StringTable.Get(7416)), selectedEntry.Subject, selectedEntry.Date), getJournalResources.GetResourceByName(StringTable.Get(7476)), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        JournalModuleLogic.DeleteJournalEntry(selectedEntry);
                        // The index is read before LoadJournalEntries so it can be reapplied to
                        // the rebuilt list.
                        int intSelectedIndex = lstJournalEntries.SelectedIndex;
                        LoadJournalEntries();

                        // Example: deleting index 4 of 5 items leaves 4 items, so index 4 becomes
                        // 3. Deleting the only entry gives a count of 0 and an index of -1, which
                        // leaves nothing selected.
                        if (intSelectedIndex >= lstJournalEntries.Items.Count)
                        {
                            // If the selected item was the last one, select the new last item
                            intSelectedIndex = lstJournalEntries.Items.Count - 1;
                        }
                        lstJournalEntries.SelectedIndex = intSelectedIndex;
                        // Once the list is empty, the window switches to Browse mode.
                        if (lstJournalEntries.Items.Count == 0)
                        {
                            WindowMode = JournalWindowMode.Browse;
                        }

                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // InvalidOperationException is logged as a warning rather than an error, but the
                // user sees the same kind of error box as for other failures.
                JournalWindow.log.Warn(StringTable.Get(7532), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7644), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7692), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7710), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(StringTable.Get(7762), ex);
                int JournalWindowErrorNo;
                string JournalWindowErrorName;
                string JournalWindowErrorSuperior;

                getJournalResources.GetError2(StringTable.Get(7812), out JournalWindowErrorNo, out JournalWindowErrorName, out JournalWindowErrorSuperior);

                string JournalWindowErrorMsg = String.Format(StringTable.Get(7842), JournalWindowErrorNo, JournalWindowErrorSuperior);

                string CaptionMsgJournalWindowError = String.Format(StringTable.Get(7860), this.Title);
                MessageBox.Show(JournalWindowErrorMsg, CaptionMsgJournalWindowError, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7912), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        /// <summary>
        /// Asks whether to print the current entry or the whole list. When the dialog result equals
        /// LocalizableStrings.GetString(45), only the current entry is printed. Any other result
        /// selects every list item and then prints the list.
        /// </summary>
        private void PrintButton_Click(object sender, RoutedEventArgs e)
        {
            if (global::Journal.PrintOrPrintAll.ShowBox() == LocalizableStrings.GetString(45))
            {
                lnkPrintCurrent_Click(sender, e);
            }
            else
            {
                lstJournalEntries.SelectAll();
                lnkPrintList_Click(sender, e);
            }
        }

        /// <summary>
        /// Clears both the visible search text and CurrentFilterText, reloads the list, and selects
        /// the first entry if the list is not empty.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            txtSearch.Text = string.Empty;
            CurrentFilterText = string.Empty;
            LoadJournalEntries();
            if (lstJournalEntries.Items.Count > 0)
            {
                lstJournalEntries.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Writes the checkbox state into JournalModuleLogic.ShowArchivedEntries before
        /// LoadJournalEntries runs, then selects the first entry if there is one. Exceptions are
        /// logged and rethrown.
        /// </summary>
        private void ChkShowArchivedActions_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7936), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                // IsChecked is a nullable bool, so an indeterminate checkbox passes null through
                // to the setting.
                JournalModuleLogic.ShowArchivedEntries = chkShowArchivedActions.IsChecked;

                LoadJournalEntries();
                if (lstJournalEntries.Items.Count > 0)
                {
                    lstJournalEntries.SelectedIndex = 0;
                }
            }
            catch (Exception ex)
            {
                JournalWindow.log.Error(ex);
                throw;
            }
            finally
            {
                if (JournalWindow.log.IsDebugEnabled)
                {
                    JournalWindow.log.DebugFormat(StringTable.Get(7960), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }
    }
}
