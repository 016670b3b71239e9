/*
 * Keeps the journal window's entry list, detail controls and window mode in step as the list
 * changes and the window closes. Once the list's item containers exist, the status handler selects
 * the entry for a pending action id, or else the first row. The selection handler first offers to
 * save unsaved work through SelectJournalEntry, then copies the newly selected entry into the
 * subject, attachments, date and body controls. It then picks a mode from the entry's date and
 * approval state. The closing handler asks before discarding an add or edit and saves through
 * btnSave_Click when the user agrees.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using log4net.Appender;
using System.Windows.Threading;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using System.IO;
using Privevex.Noah.Modules;
using log4net.Core;
using Microsoft.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using Journal = Privevex.Noah.JournalModule.UI;
using DispatchData = global::Journal.DispatchData;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// Interaction logic for JournalWindow.xaml
    /// </summary>
    public partial class JournalWindow : Window, ICallbackHandler
    {
        #region Event Handlers

        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            // The generator raises this event for every status change, and the rows can only be
            // found and selected once the containers exist.
            if (lstJournalEntries.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            // ActionID holds the action the journal was opened for; it stays set until its entry
            // is found, so a later regeneration of the list can try again.
            if (ActionID.HasValue)
            {
                Privevex.Noah.Modules.Action action = JournalModuleLogic.GetActionByID(ActionID.Value);

                if (log.IsDebugEnabled)
                {
                    if (action == null)
                    {
                        log.DebugFormat(Localize.GetString(4842));
                    }
                    else
                    {
                        log.DebugFormat(Localize.GetString(4742), action.Id);
                    }
                }

                if (action == null)
                {
                    // With no such action there is nothing to select, and the first-row default is
                    // not applied either.
                    return;
                }

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(4950));
                    // Logs the action's module id next to the combined manufacturer and module id,
                    // with the manufacturer in the upper 16 bits: manufacturer 3 and module 5 give
                    // 3 * 65536 + 5 = 196613.
                    log.DebugFormat(Localize.GetString(5050), action.ModuleId, (JournalModuleLogic.ManufacturerId << 16) + JournalModuleLogic.ManufacturerModuleId);
                }

                // Only actions whose data type code marks a journal entry are selected here;
                // actions without a data type are skipped.
                if (action.DataType == null || action.DataType.Code != JournalModuleLogic.JournalEntryCode)
                {
                    return;
                }

                selectedModuleId = action.ModuleId;

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5220));
                }

                // The cast assumes the list's ItemsSource is the Dictionary that
                // LoadJournalEntries assigns from JournalModuleLogic.JournalEntries; any other
                // source makes it throw.
                foreach (KeyValuePair<int, JournalEntry> entry in (Dictionary<int, JournalEntry>)lstJournalEntries.ItemsSource)
                {
                    if (entry.Value.Action == null)
                    {
                        continue;
                    }

                    // Entries with no action were skipped above, so only entries that carry an
                    // action are matched by its id.
                    if (entry.Value.Action.Id == ActionID)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Localize.GetString(5326), lstJournalEntries.Items.IndexOf(entry));
                        }
                        lstJournalEntries.SelectedIndex = lstJournalEntries.Items.IndexOf(entry);
                        // Clearing the id stops later container regenerations from forcing this
                        // selection again over the user's choice.
                        ActionID = null;
                        break;
                    }
                }
            }
            else if (lstJournalEntries.Items.Count > 0 && lstJournalEntries.SelectedIndex == -1)
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5418), 0);
                }
                lstJournalEntries.SelectedIndex = 0;
            }
        }

        private void RefreshView()
        {
            LoadJournalEntries();
        }

        private void SelectJournalEntry(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The dispatcher passes the DispatchData as the sender; it carries the entry the list
            // moved to, the original selection event and the mode that was active.
            DispatchData data = (DispatchData)sender;
            JournalEntry selectedEntry = data.journalEntry;
            SelectionChangedEventArgs args = (SelectionChangedEventArgs)data.eToSend;

            // The user decides here whether the unsaved change is kept (OK) or dropped (Cancel).
            MessageBoxResult result = MessageBox.Show(Localize.GetText(Localize.GetString(5510)), Localize.GetText(Localize.GetString(5576)), MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Localize.GetString(5636), result);
            }

            if (result == MessageBoxResult.OK)
            {
                // In Add and Edit modes the entry is saved without its action.
                if (data.WindowMode == JournalWindowMode.Add || data.WindowMode == JournalWindowMode.Edit)
                {
                    selectedEntry.Action = null;
                }

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5686));
                }

                JournalModuleLogic.SaveJournalEntry(selectedEntry);
                hasUnsavedChanges = false;
                // Reloading replaces the list's source, so the list shows what was saved.
                LoadJournalEntries();
                SetSaveButtonContent();
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5726), args.AddedItems.Count);
                }

                // On Cancel, the entry's text is reset: the newly selected entry's if there is
                // one, otherwise the one that was deselected.
                if (args.AddedItems.Count != 0)
                {
                    KeyValuePair<int, JournalEntry> addedEntry = (KeyValuePair<int, JournalEntry>)args.AddedItems[0];
                    addedEntry.Value.ResetText();
                }
                else
                {
                    KeyValuePair<int, JournalEntry> removedEntry = (KeyValuePair<int, JournalEntry>)args.RemovedItems[0];
                    removedEntry.Value.ResetText();
                }
            }
        }

        private void lstJournalEntries_SelectionChanged(object sender, SelectionChangedEventArgs ev)
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5778), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                // A pending change is resolved before the new entry's data overwrites the detail
                // controls below.
                if (hasUnsavedChanges)
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(Localize.GetString(5802));
                    }

                    if (ev.AddedItems.Count > 0 && ev.AddedItems[0] != null || ev.RemovedItems.Count > 0 && ev.RemovedItems[0] != null)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Localize.GetString(5852), ev.AddedItems.Count, ev.RemovedItems.Count);
                        }

                        JournalEntry selectedEntry;

                        if (ev.AddedItems.Count == 0)
                        {
                            // When nothing was added, only deselected, a new empty entry is what
                            // SelectJournalEntry may save.
                            selectedEntry = new JournalEntry();
                        }
                        else
                        {
                            selectedEntry = ((KeyValuePair<int, JournalEntry>)ev.AddedItems[0]).Value;
                        }

                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Localize.GetString(5950), WindowMode);
                        }
                        // The save prompt appears only in the modes where an entry is being
                        // written, approved or having its approval cancelled.
                        if (WindowMode == JournalWindowMode.Add || WindowMode == JournalWindowMode.ModeChartApproving
                            || WindowMode == JournalWindowMode.Edit || WindowMode == JournalWindowMode.ModeChartCancellingApproval)
                        {

                            DispatchData data = new DispatchData();
                            data.eToSend = ev;
                            data.journalEntry = selectedEntry;
                            data.WindowMode = WindowMode;
                            // Send is the highest dispatcher priority, so the prompt and any save
                            // finish before this handler goes on to load the selected entry.
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new DependencyPropertyChangedEventHandler(SelectJournalEntry), data, null);
                        }
                    }

                    // Cleared whether or not a prompt was shown, so a single pending change is
                    // offered for saving at most once.
                    hasUnsavedChanges = false;
                }

                if (lstJournalEntries.SelectedItem != null)
                {
                    ((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value.SetOldBody();
                    JournalEntry entry = ((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value;

                    bool isEnabled = txtSubject.IsEnabled;
                    // The subject is written while the box is disabled, and the box then gets back
                    // the enabled state it had before.
                    txtSubject.IsEnabled = false;
                    txtSubject.Text = entry.Subject;
                    txtSubject.IsEnabled = isEnabled;

                    if (entry.AttachedFiles != null)
                    {
                        ctrlAttachedFiles.AttachedFiles = entry.AttachedFiles.ToList();
                    }
                    else
                    {
                        ctrlAttachedFiles.AttachedFiles = null;
                    }

                    dtDatePicker.SelectedDate = entry.Date;
                    lblDate.Content = entry.Date.ToShortDateString();
                    // Selecting all the text makes the load below replace the whole document
                    // rather than insert at the caret.
                    rtbBody.SelectAll();

                    if (entry.Action != null)
                    {
                        selectedModuleId = entry.Action.ModuleId;
                    }

                    bool isReadOnly = rtbBody.IsReadOnly;
                    // The body is made read-only while the entry's RTF loads; the earlier
                    // read-only state is restored afterwards.
                    rtbBody.IsReadOnly = true;
                    if (!string.IsNullOrEmpty(entry.Body))
                    {
                        // The stored body is RTF text and is turned into bytes with the system
                        // default encoding before loading.
                        using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(entry.Body)))
                        {
                            rtbBody.Selection.Load(stream, DataFormats.Rtf);
                            stream.Close();
                        }
                    }
                    else
                    {
                        rtbBody.Selection.Text = string.Empty;
                    }
                    rtbBody.ScrollToVerticalOffset(0);
                    rtbBody.IsReadOnly = isReadOnly;

                    // The selected entry is stored as the one to print.
                    JournalModuleLogic.SelectedEntryToPrint = entry;

                    // Mode by entry date: an entry from today opens in View; an older approved
                    // entry opens in ModeChartApproved; an older unapproved one opens in
                    // ModeChartApprovable if old entries may be edited, otherwise in PastView. For
                    // example, yesterday's unapproved entry without that right gives PastView.
                    if (entry.Date.Date == DateTime.Today)
                    {
                        WindowMode = JournalWindowMode.View;
                    }
                    else if (entry.IsChartApproved)
                    {
                        WindowMode = JournalWindowMode.ModeChartApproved;
                    }
                    else if (JournalModuleLogic.CanEditOldEntries)
                    {
                        WindowMode = JournalWindowMode.ModeChartApprovable;
                    }
                    else
                    {
                        WindowMode = JournalWindowMode.PastView;
                    }

                    // Read after the mode is set, so the font button follows whatever read-only
                    // state that mode leaves on the body.
                    btnChangeFont.IsEnabled = !rtbBody.IsReadOnly;
                }
                else
                {
                    JournalModuleLogic.SelectedEntryToPrint = null;
                    // With no selection, the writing and viewing modes listed here are kept; any
                    // other mode, such as PastView or ModeChartApproved, falls back to None.
                    if (WindowMode != JournalWindowMode.None && WindowMode != JournalWindowMode.Add
                        && WindowMode != JournalWindowMode.ModeChartApprovable && WindowMode != JournalWindowMode.ModeChartApproving
                        && WindowMode != JournalWindowMode.View && WindowMode != JournalWindowMode.ModeChartCancellingApproval
                        && WindowMode != JournalWindowMode.Edit)
                    {
                        WindowMode = JournalWindowMode.None;
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);
                // The exception is logged and then rethrown unchanged; the finally block still
                // logs the handler's exit with the thread id.
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(6026), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void JournalWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            // Marks the window as unloaded, forgets the remembered selection and drops any editing
            // mode.
            isUnloaded = true;
            rememberedSelectedIndex = null;
            WindowMode = JournalWindowMode.None;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(6050), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                // Only the modes that hold unwritten input ask before closing; every other mode
                // closes without a prompt.
                if (WindowMode == JournalWindowMode.Add || WindowMode == JournalWindowMode.Edit
                    || WindowMode == JournalWindowMode.ModeChartApproving || WindowMode == JournalWindowMode.ModeChartCancellingApproval)
                {
                    MessageBoxResult result = MessageBox.Show(Localize.GetText(Localize.GetString(6074)), Localize.GetText(Localize.GetString(6140)), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                    {
                        // Cancel keeps the window open, while No closes it and drops the input.
                        e.Cancel = true;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        // btnSave_Click sets the mode to View after a successful save, but returns
                        // early when ValidateInput fails, so an unchanged mode means the save did
                        // not happen.
                        btnSave_Click(btnSave, null);
                        if (WindowMode == JournalWindowMode.Add || WindowMode == JournalWindowMode.Edit
                            || WindowMode == JournalWindowMode.ModeChartApproving || WindowMode == JournalWindowMode.ModeChartCancellingApproval)
                        {
                            // A failed save keeps the window open, so the user's input is not
                            // lost.
                            e.Cancel = true;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                log.Error(exc);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(6198), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        #endregion
    }
}
