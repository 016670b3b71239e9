/*
 * Handles the journal window's start and close, the clicks on actions and old notes, the module's
 * commit callback and printing. On initialization the window logs its environment, closes when
 * another process with the same executable name is running, fills the patient banner from the
 * module API's current patient and loads the journal once a patient is chosen. The note panel is
 * enabled for writing a new entry and disabled while an old note is shown or after an entry is
 * committed. Printing turns each entry's body into RTF, lays all entries into one FlowDocument,
 * writes it to a temporary XPS file, prints it from the document viewer and then puts the shown
 * bodies back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using System.Globalization;
using Privevex.Noah.JournalModule.Logic;
using log4net;

namespace Privevex.Noah.JournalModule.UI
{
    public partial class JournalWindow : Window, Modules.ICallbackHandler
    {
        /// <summary>
        /// One logger shared by every window instance, named after the declaring type.
        /// </summary>
        static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read from the launch info while the window is constructed; OnActionClick replaces it
        /// when the user agrees to discard changes.
        /// </summary>
        Modules.Action selectedAction = Logic.JournalModuleLogic.GetLaunchInfo().Action;

        FlowDocument flowDocumentToPrint;
        
        //Behaviour
        bool openingMessageShown = false;

        private void journalWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Resets the localization culture from the module API's language id as the window
            // closes; the event's Cancel is left unchanged.
            WPFLocalizeExtension.Engine.LocalizeDictionary.Instance.Culture = new CultureInfo(Logic.JournalModuleLogic.ModuleAPI.LanguageId);

            logger.InfoFormat("Closing Journal module, env: {0}, OS: {1}, processors: {2}, machine: {3}, domain: {4}, user: {5}, " +
                              "assembly: {6}, callingAssembly: {7}, noah version: {8}",
                              Environment.CommandLine,
                              Environment.OSVersion,
                              Environment.ProcessorCount,
                              Environment.MachineName,
                              Environment.UserDomainName,
                              Environment.UserName,
                              System.Reflection.Assembly.GetEntryAssembly().FullName,
                              System.Reflection.Assembly.GetExecutingAssembly().FullName,
                              Environment.Version);
         }


        private void journalWindow_Initialized(object sender, EventArgs e)
        {
            // Attached before the instance check, so a window that closes itself below still runs
            // the closing log and the culture reset.
            this.Closing += new System.ComponentModel.CancelEventHandler(journalWindow_Closing);

            logger.InfoFormat("Starting Journal module, env: {0}, OS: {1}, processors: {2}, machine: {3}, domain: {4}, user: {5}, " +
                              "assembly: {6}, callingAssembly: {7}, noah version: {8}",
                              Environment.CommandLine,
                              Environment.OSVersion,
                              Environment.ProcessorCount,
                              Environment.MachineName,
                              Environment.UserDomainName,
                              Environment.UserName,
                              System.Reflection.Assembly.GetEntryAssembly().FullName,
                              System.Reflection.Assembly.GetExecutingAssembly().FullName,
                              Environment.Version);
            
            // prevent multiple instances
            foreach (Process p in Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(this.GetType().Assembly.Location)))
            {
                // Every matching process is logged, including this one whenever its name matches
                // the assembly's, so the warning appears before the id check is made.
                logger.WarnFormat("Journal module already running {0}", p.Id);

                // Any other matching process closes this window, and the return stops
                // initialization before the banner and journal are loaded onto a closing window.
                if (p.Id != Process.GetCurrentProcess().Id)
                {
                    // exit this process
                    this.Close();
                    return;
                }
            }

            // set the current patient
            _patientBannerViewModel.FirstName = Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.FirstName;
            // The banner gets its own copies of the patient's fields, while the window's
            // DataContext below is the patient object itself.
            _patientBannerViewModel.LastName = Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.LastName;
            _patientBannerViewModel.DateOfBirth = Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.BirthDate;
            _patientBannerViewModel.Gender = JournalHelper.GetGender(Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.Gender);
            _patientBannerViewModel.Title = Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.Title;
            _patientBannerViewModel.PIN = Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.SSNumber;

            // A birth date equal to DateTime.MinValue leaves Age unset.
            if (_patientBannerViewModel.DateOfBirth != DateTime.MinValue)
                _patientBannerViewModel.Age = JournalHelper.CalculateAge(Logic.JournalModuleLogic.ModuleAPI.CurrentPatient.BirthDate).ToString();
            pBanner.DataContext = _patientBannerViewModel;

            this.DataContext = Logic.JournalModuleLogic.ModuleAPI.CurrentPatient;

            // The journal is loaded only when ChoosePatient returns true.
            if (Logic.JournalModuleLogic.ChoosePatient())
                Logic.JournalModuleLogic.LoadJournalForCurrentPatient();
        }
        
        void ToggleButton(bool enabled)
        {
            logger.DebugFormat("ToggleButton({0})", enabled);
            
            radContentControl.Content = null;
            myJournalPanel.IsEnabled = enabled;
            
        }

        
        /// <summary>
        /// Acts only when enabling while the note box is read-only; every other call leaves the
        /// panel as it is, so this method never disables it.
        /// </summary>
        void ToggleButtonIfNoNewJournalEntry(bool enabled)
        {
            logger.DebugFormat("ToggleButton({0})", enabled);
            
            if (myJournalPanel.tbxNote.IsReadOnly && enabled == true)
            {
                radContentControl.Content = null;
                myJournalPanel.IsEnabled = enabled;
            }
        }


        /// <summary>
        /// The clicked button's Tag carries the action. Clicking an action other than the selected
        /// one asks whether to discard unsaved changes and returns without enabling the panel. Yes
        /// switches selectedAction to the action looked up by the clicked id, and both Yes and No
        /// move the list's selected index to the item count. Clicking the already selected action
        /// clears the content area and enables the panel for a new note.
        /// </summary>
        private void OnActionClick(object sender, RoutedEventArgs e)
        {
            
            if (((Modules.Action)(((Button)sender).Tag)).Id != selectedAction.Id)
            {
                MessageBoxResult messageBoxResult = CustomMessageBox.Show(Logic.getJournalResources.GetResourceByName("Discard_Unsaved_Changes"), "CareTaker", MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (messageBoxResult == MessageBoxResult.Yes)
                {
                    selectedAction = Logic.JournalModuleLogic.GetActionByID(((Modules.Action)(((Button)sender).Tag)).Id);
                    lstOldNotes.SelectedIndex = lstOldNotes.Items.Count;
                }
                if (messageBoxResult == MessageBoxResult.No)
                    lstOldNotes.SelectedIndex = lstOldNotes.Items.Count;
                return;
            }

            radContentControl.Content = null;

            myJournalPanel.IsEnabled = true;

            lstOldNotes.SelectedIndex = lstOldNotes.Items.Count;
        }

        /// <summary>
        /// Showing an old note clears the content area and locks the panel against writing.
        /// </summary>
        private void onOldNoteClick(object sender, RoutedEventArgs e)
        {
            radContentControl.Content = null;

            myJournalPanel.IsEnabled = false;
        }

        /// <summary>
        /// Returns early while the list control does not exist yet. When the list has items, the
        /// note panel is disabled.
        /// </summary>
        private void OnOldNotesSelected(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (lstOldNotes == null)
                    return;

                if (lstOldNotes.Items.Count > 0)
                {
                    myJournalPanel.IsEnabled = false;

                    JournalEntry selectedItem = (JournalEntry)lstOldNotes.SelectedItem;

                    // Both InsertVideo branches launch the entry's first attached file and return,
                    // whatever the body holds; an entry without the flag ends here either way.
                    if ((selectedItem.InsertVideo) && ((selectedItem.Body != null) && (selectedItem.Body != "")))
                    {
                        selectedItem.AttachedFiles.First().Launch();

                        return;
                    }

                    else if ((selectedItem.InsertVideo) && ((selectedItem.Body == null) || (selectedItem.Body == "")))
                    {
                        selectedItem.AttachedFiles.First().Launch();

                        return;
                    }

                    else if ((!selectedItem.InsertVideo) && ((selectedItem.Body != null) && (selectedItem.Body != "")))
                    {
                    }
                    else
                        return;
                }
            }
            catch (Exception)
            {

            }
        }

        private void OnFileClick(object sender, RoutedEventArgs e)
        {
            logger.DebugFormat("Opening file");
        }

        
        #region ICallbackHandler Members

        /// <summary>
        /// Only JournalItemCommitted is acted on, and every other code is ignored. After a commit
        /// the panel is cleared and disabled, and the list items that are Controls whose entry is
        /// still marked new are removed.
        /// </summary>
        public void HandleCallback(Modules.Callback callback)
        {
            switch (callback.Code)
            {
                case JournalModuleLogic.JournalItemCommitted:
                    radContentControl.Content = null;
                    
                    myJournalPanel.IsEnabled = false;
                    myJournalPanel.CleanJournalPanel();

                    // ToArray takes a snapshot of the items first, because removing from Items
                    // while enumerating it would throw.
                    foreach (var control in lstOldNotes.Items.OfType<Control>().ToArray())
                    {
                        // remove the previously saved non-committed notes
                        if (((JournalEntry)control.DataContext).IsNew)
                            lstOldNotes.Items.Remove(control);
                    }

                    lstOldNotes.SelectedIndex = lstOldNotes.Items.Count;

                    break;
                default:
                    break;
            }
        }

        #endregion

        private void btnPrint_Click(object sender, EventArgs e)
        {
            // Only items that are JournalEntry objects themselves are printed; an empty result
            // makes PrintJournal return at once.
            PrintJournal(lstOldNotes.Items.OfType<JournalEntry>().ToList());
        }

        /// <summary>
        /// Takes the reports folder, the patient and the file name from the first entry. Each
        /// entry's Body is temporarily replaced by an RTF rendering of its date, subject, a dashed
        /// rule and the old body, and the shown bodies are restored after printing. A null Subject
        /// stays empty afterwards, while a null Body is put back to null.
        /// </summary>
        public void PrintJournal(List<Logic.JournalEntry> journalEntries)
        {
            if (journalEntries.Count() < 1)
                return;

            JournalEntry selectedItem = (JournalEntry)journalEntries.First();

            // The folder comes from the first entry's module API and is created when it is
            // missing.
            string unc_path = selectedItem.Action.ModuleAPI.ModuleHelper.GetReportsFolder();


            if (!Directory.Exists(unc_path))
                Directory.CreateDirectory(unc_path);

            // Make sure the directory exists
            if (!Directory.Exists(unc_path))
                CustomMessageBox.Show((string)TryFindResource("Message_NoPathFound"), "CareTaker", MessageBoxButton.OK, MessageBoxImage.Asterisk);

            // Keyed by the current patient's id: id 42 gives Journal-42.rtf in the reports folder.
            // Any existing file with that name is deleted.
            string strFilePathName = unc_path + "\\Journal-" + selectedItem.Action.ModuleAPI.CurrentPatient.Id + ".rtf";
            FileInfo oSourceFile = new FileInfo(strFilePathName);
            if (oSourceFile.Exists)
                File.Delete(strFilePathName);

            Encoding enc = Encoding.Default;
            string strText;
            // Captured before any body is changed, in the same order as journalEntries, so the
            // loop at the end can index both lists together.
            List<string> shownBodies = journalEntries.Select(item => item.Body).ToList();
            foreach (JournalEntry item in journalEntries)
            {
                System.Windows.Controls.RichTextBox rtb = new System.Windows.Controls.RichTextBox();
                rtb.Document.Blocks.Clear();

                if (item.Subject == null)
                    item.Subject = "";
                if (item.Body == null)
                    item.Body = "";

                TextRange txtstr = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                // Set as plain text, so every entry gets the same layout: a blank line, "date:
                // subject", a rule of eleven dashes, the body and two newlines.
                txtstr.Text = "\n" + item.Date.ToShortDateString() + ": " + item.Subject + "\n" + "-----------" + "\n" + item.Body + "\n" + "\n";

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                    range.Save(stream, DataFormats.Rtf);

                    // The RTF bytes are decoded with Encoding.Default, and
                    // GenerateFlowDocumentForJournalPrinting encodes them back with that same
                    // encoding before loading them.
                    strText = enc.GetString(stream.GetBuffer());
                    item.Body = strText;
                }
            }

            // Restores every body by index from shownBodies, after the document has been built and
            // printed.
            PrintFlowDocument(GenerateFlowDocumentForJournalPrinting(journalEntries));
            for (int i = 0; i < journalEntries.Count; i++)
                journalEntries[i].Body = shownBodies[i];
        }

        /// <summary>
        /// Fills the shared PrintDataHolder with the first entry's patient, date and subject, and
        /// with the file names of all attachments joined without a separator. Each body is then
        /// loaded as RTF into one scratch RichTextBox, and its blocks are added to the new
        /// document.
        /// </summary>
        private FlowDocument GenerateFlowDocumentForJournalPrinting(List<Logic.JournalEntry> journalEntries)
        {
            FlowDocument doc = new FlowDocument();

            doc.FontFamily = new FontFamily("Microsoft Sans Serif");
            doc.FontSize = 10;
            doc.AllowDrop = true;
            // Overridden by PrintFlowDocument, which sets ColumnWidth to infinity before
            // paginating.
            doc.ColumnWidth = 3.0;
            // Pads each side of the page by 100 device-independent units.
            doc.PagePadding = new Thickness(100.0);

            RichTextBox rtb = new RichTextBox();

            Journal.PrintDataHolder.FirstName = journalEntries.First().Action.ModuleAPI.CurrentPatient.FirstName;
            Journal.PrintDataHolder.LastName = journalEntries.First().Action.ModuleAPI.CurrentPatient.LastName;
            Journal.PrintDataHolder.Address = journalEntries.First().Action.ModuleAPI.CurrentPatient.Address1;
            Journal.PrintDataHolder.PatientNo = journalEntries.First().Action.ModuleAPI.CurrentPatient.Number;
            Journal.PrintDataHolder.DOB = journalEntries.First().Action.ModuleAPI.CurrentPatient.BirthDate.ToShortDateString();
            Journal.PrintDataHolder.DOE = journalEntries.First().Date.ToShortDateString();
            Journal.PrintDataHolder.Subject = journalEntries.First().Subject;
            string attachements = "";
            foreach (JournalEntry journalItem in journalEntries)
            {
                foreach (Logic.AttachedFile attachment in journalItem.AttachedFiles)
                    attachements += attachment.FileName;
            }
            Journal.PrintDataHolder.Attachements = attachements;

            Encoding enc = Encoding.Default;


            for (int i = 0; i < journalEntries.Count; i++)
            {
                // Cleared for each entry so that only this entry's blocks are copied.
                rtb.Document.Blocks.Clear();

                // Expects the body as RTF, the form PrintJournal leaves it in; a null body is read
                // as an empty string.
                Stream fileStream = new MemoryStream(enc.GetBytes(journalEntries[i].Body ?? ""));

                TextRange range = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);
                range.Load(fileStream, DataFormats.Rtf);
                fileStream.Close();

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    TextRange content = new TextRange(rtb.Document.ContentStart, rtb.Document.ContentEnd);

                    content.Save(stream, DataFormats.Rtf);

                    // ToList takes a snapshot of the scratch box's blocks before AddRange puts
                    // them into the print document.
                    doc.Blocks.AddRange(rtb.Document.Blocks.ToList());
                    // Empties the scratch box so the next entry starts without this entry's text.
                    content.Text = "";
                }
            }

            return doc;
        }

        private static double getDocumentPaperWidth()
        {
            PrintDialog printDialog = new PrintDialog();
            return printDialog.PrintableAreaWidth;
        }
        private static double getDocumentPaperHeight()
        {
            PrintDialog printDialog = new PrintDialog();
            return printDialog.PrintableAreaHeight;
        }

        /// <summary>
        /// With the column width set to infinity, the text runs in a single column across the page
        /// width. The paginated document is written to a new GUID-named XPS file in the temp
        /// folder, shown in docViewer and printed from the viewer.
        /// </summary>
        private void PrintFlowDocument(FlowDocument flowDocument)
        {
            flowDocument.ColumnWidth = double.PositiveInfinity;

            // A fresh GUID name keeps each print from reusing the file of an earlier print.
            string fileName = Guid.NewGuid().ToString() + ".xps";

            XpsDocument doc = new XpsDocument(System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName), FileAccess.ReadWrite);

            System.Windows.Xps.XpsDocumentWriter writer = XpsDocument.CreateXpsDocumentWriter(doc);
            writer.Write(((IDocumentPaginatorSource)flowDocument).DocumentPaginator);
            // The viewer must hold the fixed document sequence before Print, which shows the print
            // dialog for the viewer's document.
            docViewer.Document = doc.GetFixedDocumentSequence();


            
            docViewer.Print();
        }
    }

    #region JournalEventArgs
    /// <summary>
    /// Carries a message and an event name in read-only fields that the constructor sets once.
    /// </summary>
    class JournalEventArgs : EventArgs
    {
        #region Variables

        readonly String sOriginalMessage;
        readonly String sEvent;

        #endregion

        #region Initialization

        public JournalEventArgs(String sMessage, String sEvent)
        {
            this.sOriginalMessage = sMessage;
            this.sEvent = sEvent;
        }

        #endregion
    }
    #endregion
}
