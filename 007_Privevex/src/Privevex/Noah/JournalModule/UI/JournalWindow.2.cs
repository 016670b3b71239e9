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
            if (lstJournalEntries.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
            {
                return;
            }

            if (LCEKMDCOBBELGEFIKJJHOAMNNKHJMOPECMPK.HasValue)
            {
                Privevex.Noah.Modules.Action action = JournalModuleLogic.GetAction(LCEKMDCOBBELGEFIKJJHOAMNNKHJMOPECMPK.Value);

                if (log.IsDebugEnabled)
                {
                    if (action == null)
                    {
                        log.DebugFormat(Localize.GetString(4842));
                    }
                    else
                    {
                        log.DebugFormat(Localize.GetString(4742), action.ActionID);
                    }
                }

                if (action == null)
                {
                    return;
                }

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(4950));
                    log.DebugFormat(Localize.GetString(5050), action.TypeID, (JournalModuleLogic.ManufacturerCode << 16) + JournalModuleLogic.ModuleCode);
                }

                if (action.DataType == null || action.DataType.DataFmtStd != 256)
                {
                    return;
                }

                AKJJGNBMKBHMEJNLCOMCFLDDDONFLFAJHIFN = action.TypeID;

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5220));
                }

                foreach (KeyValuePair<int, JournalEntry> entry in (Dictionary<int, JournalEntry>)lstJournalEntries.ItemsSource)
                {
                    if (entry.Value.Action == null)
                    {
                        continue;
                    }

                    if (entry.Value.Action.ActionID == LCEKMDCOBBELGEFIKJJHOAMNNKHJMOPECMPK)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Localize.GetString(5326), lstJournalEntries.Items.IndexOf(entry));
                        }
                        lstJournalEntries.SelectedIndex = lstJournalEntries.Items.IndexOf(entry);
                        LCEKMDCOBBELGEFIKJJHOAMNNKHJMOPECMPK = null;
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
            UpdateView();
        }

        private void SelectJournalEntry(object sender, DependencyPropertyChangedEventArgs e)
        {
            DispatchData data = (DispatchData)sender;
            JournalEntry selectedEntry = data.Entry;
            SelectionChangedEventArgs args = data.Args;

            MessageBoxResult result = MessageBox.Show(Localize.GetText(Localize.GetString(5510)), Localize.GetText(Localize.GetString(5576)), MessageBoxButton.OKCancel, MessageBoxImage.Question);

            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Localize.GetString(5636), result);
            }

            if (result == MessageBoxResult.OK)
            {
                if (data.Mode == JournalWindowMode.ModeCreating || data.Mode == JournalWindowMode.ModeEditing)
                {
                    selectedEntry.Action = null;
                }

                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5686));
                }

                JournalModuleLogic.SaveJournalEntry(selectedEntry);
                DGPBGJPOCKLKMEALEEIMDKDMDFFLOBHLPHGM = false;
                GetJournalEntries();
                SetSaveButtonContent();
            }
            else
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(5726), args.AddedItems.Count);
                }

                if (args.AddedItems.Count != 0)
                {
                    KeyValuePair<int, JournalEntry> addedEntry = (KeyValuePair<int, JournalEntry>)args.AddedItems[0];
                    JournalModuleLogic.DiscardJournalEntry(addedEntry.Value);
                }
                else
                {
                    KeyValuePair<int, JournalEntry> removedEntry = (KeyValuePair<int, JournalEntry>)args.RemovedItems[0];
                    JournalModuleLogic.DiscardJournalEntry(removedEntry.Value);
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

                if (DGPBGJPOCKLKMEALEEIMDKDMDFFLOBHLPHGM)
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
                            selectedEntry = new JournalEntry();
                        }
                        else
                        {
                            selectedEntry = new JournalEntry((KeyValuePair<int, JournalEntry>)ev.AddedItems[0]);
                        }

                        if (log.IsDebugEnabled)
                        {
                            log.DebugFormat(Localize.GetString(5950), WindowMode);
                        }
                        if (WindowMode == JournalWindowMode.ModeCreating || WindowMode == JournalWindowMode.ModeChartApproving
                            || WindowMode == JournalWindowMode.ModeEditing || WindowMode == JournalWindowMode.ModeChartCancellingApproval)
                        {

                            DispatchData data = new DispatchData();
                            data.Args = ev;
                            data.Entry = selectedEntry;
                            data.Mode = WindowMode;
                            Application.Current.Dispatcher.Invoke(DispatcherPriority.Send, new DependencyPropertyChangedEventHandler(SelectJournalEntry), data, null);
                        }
                    }

                    DGPBGJPOCKLKMEALEEIMDKDMDFFLOBHLPHGM = false;
                }

                if (lstJournalEntries.SelectedItem != null)
                {
                    JournalModuleLogic.LoadJournalEntryDetails(((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value);
                    JournalEntry entry = ((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value;

                    bool isEnabled = txtSubject.IsEnabled;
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

                    dtDatePicker.SelectedDate = entry.JournalDate;
                    lblDate.Content = entry.JournalDate.ToShortDateString();
                    rtbBody.SelectAll();

                    if (entry.Action != null)
                    {
                        AKJJGNBMKBHMEJNLCOMCFLDDDONFLFAJHIFN = entry.Action.TypeID;
                    }

                    bool isReadOnly = rtbBody.IsReadOnly;
                    rtbBody.IsReadOnly = true;
                    if (!string.IsNullOrEmpty(entry.Body))
                    {
                        using (MemoryStream stream = new MemoryStream(Encoding.Default.GetBytes(entry.Body)))
                        {
                            rtbBody.Selection.Load(stream, DataFormats.Rtf);
                            stream.Close();
                        }
                    }
                    rtbBody.ScrollToVerticalOffset(0);
                    rtbBody.IsReadOnly = isReadOnly;

                    JournalModuleLogic.SetCurrentJournalEntry(entry);

                    if (entry.JournalDate.Date == DateTime.Today)
                    {
                        WindowMode = JournalWindowMode.ModeViewing;
                    }
                    else if (entry.IsChartApproved)
                    {
                        WindowMode = JournalWindowMode.ModeChartApproved;
                    }
                    else if (JournalModuleLogic.CanApproveChart)
                    {
                        WindowMode = JournalWindowMode.ModeChartApprovable;
                    }
                    else
                    {
                        WindowMode = JournalWindowMode.ModeViewingOnly;
                    }

                    btnChangeFont.IsEnabled = !rtbBody.IsReadOnly;
                }
                else
                {
                    JournalModuleLogic.SetCurrentJournalEntry(null);
                    if (WindowMode != JournalWindowMode.ModeNone && WindowMode != JournalWindowMode.ModeCreating
                        && WindowMode != JournalWindowMode.ModeChartApprovable && WindowMode != JournalWindowMode.ModeChartApproving
                        && WindowMode != JournalWindowMode.ModeViewing && WindowMode != JournalWindowMode.ModeChartCancellingApproval
                        && WindowMode != JournalWindowMode.ModeEditing)
                    {
                        WindowMode = JournalWindowMode.ModeNone;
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
                    log.DebugFormat(Localize.GetString(6026), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }
            }
        }

        private void JournalWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            LGEBNPOJLAJCEGFMNLPFIEAAKNCNIKAGPMDJ = true;
            ENOHJMNAPAAHKPNGCAEGHNELICBNCLAFPGOI = null;
            WindowMode = JournalWindowMode.ModeNone;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(Localize.GetString(6050), System.Threading.Thread.CurrentThread.ManagedThreadId);
                }

                if (WindowMode == JournalWindowMode.ModeCreating || WindowMode == JournalWindowMode.ModeEditing
                    || WindowMode == JournalWindowMode.ModeChartApproving || WindowMode == JournalWindowMode.ModeChartCancellingApproval)
                {
                    MessageBoxResult result = MessageBox.Show(Localize.GetText(Localize.GetString(6074)), Localize.GetText(Localize.GetString(6140)), MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                    if (result == MessageBoxResult.Cancel)
                    {
                        e.Cancel = true;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        btnSave_Click(btnSave, null);
                        if (WindowMode == JournalWindowMode.ModeCreating || WindowMode == JournalWindowMode.ModeEditing
                            || WindowMode == JournalWindowMode.ModeChartApproving || WindowMode == JournalWindowMode.ModeChartCancellingApproval)
                        {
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
