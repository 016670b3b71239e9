/*
 * Sets up the journal window and answers the host's request to switch patients. The constructor
 * initializes UI and timer state and registers the callback handler. It then requires a current
 * patient, shutting the application down without one. If the launch carried an action, the
 * constructor either opens the attached file and shuts down, or renders the action's entry into an
 * XPS file, shows it in a modal print preview and closes the window. SwitchPatient sets canSwitch
 * by asking whether to save unsaved work in the editing modes, and closes the window whenever
 * switching is allowed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;
using Journal;
using Action = Privevex.Noah.Modules.Action;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// JournalWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class JournalWindow : Window, ICallbackHandler
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="JournalWindow"/> class.
        /// </summary>
        public JournalWindow()
        {
            // These fields are created before the try, so they exist even if the initialization
            // below fails.
            popupTimer = new DispatcherTimer();

            _patientBannerViewModel = new BusinessSystemExternalControlsLibrary.ViewModel.PatientBannerControlViewModel();

            context = new ModuleAPI();

            _entryList = new List<JournalEntry>();

            try
            {
                log.Debug(System.Reflection.MethodInfo.GetCurrentMethod());

                LaunchInfo launchInfo = JournalModuleLogic.GetLaunchInfo();

                // When there is no launch info and ActivateExistingInstance returns true, the
                // constructor stops before InitializeComponent.
                if (launchInfo == null && ActivateExistingInstance())
                {
                    return;
                }

                InitializeLanguage();
                try
                {
                    InitializeComponent();
                }
                catch (Exception ex)
                {
                    // A XAML load failure is written to the Windows event log under source
                    // "Journal", and construction continues.
                    EventLog.WriteEntry("Journal", ex.ToString(), EventLogEntryType.Error);
                }
                LoadResourceText();
                InitializeWindowTitle();
                // The as-cast gives null if the "pop" resource is missing or is not a Popup.
                _srchBarPopup = this.Resources["pop"] as Popup;

                // The attachment control calls MarkAsChanged whenever its contents change.
                ctrlAttachedFiles.RegisterChangesCallback = new AttachedFilesControl.RegisterChanges(MarkAsChanged);

                popupTimer.IsEnabled = false;

                // The timer stays disabled here; once enabled, it ticks every 1000 ms.
                popupTimer.Interval = TimeSpan.FromMilliseconds(1000);

                popupTimer.Tick += new EventHandler(popupTimer_Tick);

                CallbackHandler callbackHandler = new CallbackHandler(this);

                callbackHandler.Register();

                // Launch info is read again after the callback handler is registered, and its
                // action ID is kept when present.
                launchInfo = JournalModuleLogic.GetLaunchInfo();

                if (launchInfo.Action != null)
                {
                    ActionID = launchInfo.Action.Id;
                }

                log.Debug(ActionID);

                // Only CurrentCulture changes, not CurrentUICulture, so date formatting later on
                // this thread, such as ToShortDateString in printing, uses ja-JP rules.
                System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo("ja-JP");

                System.Threading.Thread.CurrentThread.CurrentCulture = cultureInfo;

                // ShowCurrentPatient is tried when no patient is set. A failure is logged, and the
                // error box appears only if a patient is set by then.
                if (JournalModuleLogic.ModuleAPI.CurrentPatient == null)
                {
                    bool userFound = ShowCurrentPatient();
                    if (!userFound)
                    {
                        if (JournalModuleLogic.ModuleAPI.CurrentPatient == null)
                        {
                            log.Error("patientViewModel.Patient == null");
                        }
                        else
                        {
                            log.Error("!ShowCurrentPatient() userId=" + JournalModuleLogic.ModuleAPI.CurrentPatient.Id);

                            MessageBox.Show(Journal.Properties.Resources.PatientInfoErrMsg, Journal.Properties.Resources.PatientInfoErrCap, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        }
                    }
                }

                // Without a patient the window can't work, so the user is told and the whole
                // application shuts down.
                if (JournalModuleLogic.ModuleAPI.CurrentPatient == null)
                {
                    MessageBox.Show(Journal.Properties.Resources.NoPatientMsg, Journal.Properties.Resources.NoPatientCaption, MessageBoxButton.OK, MessageBoxImage.Information);

                    Application.Current.Shutdown();

                    return;
                }

                SetDocumentDateText();

                Action action = null;

                // With an action ID, the action is looked up; otherwise the first list entry, if
                // any, is selected.
                if (ActionID.HasValue)
                {
                    action = JournalModuleLogic.GetActionByID(ActionID.Value);
                }
                else if (lstJournalEntries.Items.Count > 0)
                {
                    lstJournalEntries.SelectedIndex = 0;
                }

                if (action != null)
                {
                    log.Debug("Action ID is not null");

                    // For an attached-file action, the file is opened and the application shuts
                    // down. If opening throws, the entries are searched for an attachment with the
                    // same FileName. On a match, ActionID becomes the owning entry's action and
                    // action is cleared, which also skips the preview below.
                    if (action.DataType != null && action.DataType.Code == AttachedFile.AttachedFileCode)
                    {
                        log.Debug("masterRecordCode is 添付ファイル");
                        AttachedFile file = new AttachedFile(action);
                        try
                        {
                            OpenIndividualAttachedFile(file);

                            Application.Current.Shutdown();

                            return;
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex);
                            foreach (KeyValuePair<int, JournalEntry> list in JournalModuleLogic.JournalEntries)
                            {
                                foreach (AttachedFile afile in list.Value.AttachedFiles ?? new List<AttachedFile>())
                                {
                                    if (afile.FileName == file.FileName)
                                    {
                                        //お知らせテーブルで表示されている添付ファイルクリックでそのお知らせを表示する
                                        ActionID = list.Value.Action.Id;
                                        action = null;

                                        break;
                                    }
                                }
                                // A null action means a match was found, so the outer loop stops
                                // as well.
                                if (action == null)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // プリントプレビュー
                if (action != null)
                {
                    // Any remaining action is rendered and previewed, and the window closes once
                    // the preview is dismissed.
                    try
                    {
                        Action act = action;
                        Patient ptnt = JournalModuleLogic.ModuleAPI.CurrentPatient;

                        JournalEntry journal = new JournalEntry(JournalModuleLogic.ModuleID, act);

                        PrintDialog pd = new PrintDialog();

                        // CreateEmptyXPSDoc prepares the file, which is then opened for reading
                        // and writing.
                        CreateEmptyXPSDoc(@"XPS1.xps");
                        XpsDocument doc = new XpsDocument(@"XPS1.xps", FileAccess.ReadWrite);

                        try
                        {
                            FlowDocument flowDoc = new FlowDocument();

                            System.IO.MemoryStream rtfMemoryStream = new System.IO.MemoryStream(Encoding.Default.GetBytes(journal.Body));
                            TextRange range = new TextRange(flowDoc.ContentStart, flowDoc.ContentEnd);
                            range.Load(rtfMemoryStream, DataFormats.Rtf);
                            rtfMemoryStream.Close();

                            double pagePadding = 24.0;

                            flowDoc.PageWidth = pd.PrintableAreaWidth;
                            // PageWidth is set here, where the other print paths set ColumnWidth.
                            // Padding is 24 left, 160 top, 48 right and 45 bottom.
                            flowDoc.PagePadding = new Thickness(pagePadding, 160, pagePadding * 2, 45);

                            PrintDataHolder.FirstName = ptnt.FirstName;
                            PrintDataHolder.LastName = ptnt.LastName;
                            PrintDataHolder.PatientNo = ptnt.Number;
                            PrintDataHolder.Gender = ptnt.Gender;
                            // Day, month and year are joined with dots and no zero padding. For
                            // example, 5 March 1980 becomes "5.3.1980". DOE uses the same form
                            // with the entry date.
                            PrintDataHolder.DOB = string.Concat(new object[] { ptnt.BirthDate.Day, ".", ptnt.BirthDate.Month, ".", ptnt.BirthDate.Year });
                            PrintDataHolder.DOE = string.Concat(new object[] { journal.Date.Day, ".", journal.Date.Month, ".", journal.Date.Year });
                            PrintDataHolder.Subject = journal.Subject;

                            string attachedFiles = "";
                            // A null attachment list counts as empty. Each name is followed by one
                            // space, so "a.jpg" and "b.png" give "a.jpg b.png ".
                            foreach (AttachedFile file in journal.AttachedFiles ?? new List<AttachedFile>())
                            {
                                attachedFiles += file.FileNameForList + " ";
                            }

                            PrintDataHolder.Attachements = attachedFiles;

                            HeaderedFlowDocumentPaginator paginator = new HeaderedFlowDocumentPaginator(flowDoc);
                            XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
                            writer.Write(paginator);

                            PrintPreview PpWindow = new PrintPreview();
                            PpWindow.viewer.Document = doc.GetFixedDocumentSequence();
                            // The preview is modal, so this window closes only after it is
                            // dismissed.
                            PpWindow.ShowDialog();
                            this.Close();
                        }
                        finally
                        {
                            // The package is closed even when rendering or the preview throws; the
                            // catch below then reports the error.
                            if (doc != null)
                                doc.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("", ex.ToString());
                        int messageID = 0;
                        string caption = "";
                        string Msg = "";

                        // Message "127" is fetched, and its text is used as a format string with
                        // UserName as {0}.
                        Privevex.Noah.JournalModule.Logic.getJournalResources.GetError2("127", out messageID, out caption, out Msg);

                        string fmsg = string.Format(Msg, this.UserName);
                        MessageBox.Show(fmsg, caption, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other failure is only logged, and the constructor still completes.
                log.Error(ex);
            }
            finally
            {
                log.Debug(System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }

        /// <summary>
        /// Switches the patient.
        /// </summary>
        /// <param name="canSwitch">if set to <c>true</c> [can switch].</param>
        public void SwitchPatient(ref bool canSwitch)
        {
            try
            {
                log.Debug(System.Reflection.MethodInfo.GetCurrentMethod());

                // Add, Edit, Alert and Respond count as unsaved editing, so the user is asked to
                // save, discard or cancel.
                if (this.WindowMode == JournalWindowMode.Add ||
                    this.WindowMode == JournalWindowMode.Edit
                    || this.WindowMode == JournalWindowMode.Alert
                    || this.WindowMode == JournalWindowMode.Respond)
                {
                    // The process's main window is brought to the front so the prompt is not
                    // hidden behind the host.
                    SetForegroundWindow(Process.GetCurrentProcess().MainWindowHandle);

                    MessageBoxResult result = MessageBox.Show(Journal.Properties.Resources.SaveChangesMsg, Journal.Properties.Resources.SaveChangesCaption, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                    // Cancel refuses the switch and leaves the window open.
                    if (result == MessageBoxResult.Cancel)
                    {
                        canSwitch = false;
                    }
                    else if (result == MessageBoxResult.Yes)
                    {
                        // After the save, the mode is checked again: if it is still an editing
                        // mode, the save did not complete.
                        btnSave_Click(btnSave, null);
                        if (this.WindowMode == JournalWindowMode.Add ||
                            this.WindowMode == JournalWindowMode.Edit
                            || this.WindowMode == JournalWindowMode.Alert
                            || this.WindowMode == JournalWindowMode.Respond)
                        {//保存失敗時のみここに来る
                            canSwitch = false;
                        }
                        else
                        {//正常保存時はここに来る
                            // None has no case in the WindowMode setter, so only the bookkeeping
                            // and HandleReadOnlyState run before the window closes.
                            WindowMode = JournalWindowMode.None;
                            canSwitch = true;

                            this.Close();
                        }
                    }
                    else if (result == MessageBoxResult.No)
                    {
                        // Window_Closing is detached before closing, so that handler doesn't run
                        // when the user chose to discard changes.
                        this.Closing -= new CancelEventHandler(Window_Closing);

                        canSwitch = true;

                        this.Close();
                    }
                }
                else
                {
                    // Outside the editing modes, switching is always allowed and the window
                    // closes.
                    canSwitch = true;

                    this.Close();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                // The exception is rethrown after logging, so canSwitch may be left as the caller
                // passed it in.
                throw;
            }
            finally
            {
                log.Debug(System.Reflection.MethodInfo.GetCurrentMethod());
            }
        }
    }
}
