using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using JournalResources;
using log4net;
using Microsoft.Win32;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using WPFLocalizeExtension.Engine;
using JournalEntry = Privevex.Noah.JournalModule.Logic.JournalEntry;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// Gives an object's properties by name.
    /// </summary>
    public interface IAccessor
    {
        object GetProperty(string name);
    }

    /// <summary>
    /// The members of the journal window that its pieces use and none of them declares
    /// </summary>
    public partial class JournalWindow : IAccessor
    {
        #region Fields
        private static readonly ILog log = LogManager.GetLogger(typeof(JournalWindow));

        private JournalWindowMode previousWindowMode;
        private int? savedSelectedIndex;
        private bool focusSubject;
        private bool accessRightsVerified;
        private bool suppressSearchTimer;
        private bool HideAdvancedSearch;
        private double emrColumnWidthIfItHasWidth;
        private double settingStationColumnWidthIfItHasWidth;
        private DispatcherTimer popupTimer;
        private DispatcherTimer timerTimeout;
        private SortAdorner sortAdorner;
        private readonly JournalResourceReader resourceReader = new JournalResourceReader();

        /// <summary>The list item whose entry is being edited</summary>
        private object editedItem;

        /// <summary>Id of the action the journal was launched with, selected once the list is shown</summary>
        private int? ActionID;

        /// <summary>Module id of the selected entry's action</summary>
        private int selectedModuleId;

        /// <summary>The entry shown has changes that are not saved</summary>
        private bool hasUnsavedChanges;

        /// <summary>The remembered selected index of the list</summary>
        private int? rememberedSelectedIndex;

        /// <summary>The window is unloaded</summary>
        private bool isUnloaded;

        /// <summary>The body was loaded from a file</summary>
        private bool bodyLoadedFromFile;

        /// <summary>The list indexes clicked</summary>
        private readonly List<int> clickedIndexes = new List<int>();
        #endregion

        #region Properties
        private string CurrentFilterText
        {
            get { return JournalModuleLogic.FilterString; }
            set { JournalModuleLogic.FilterString = value; }
        }

        private string UserName
        {
            get { return Environment.UserName; }
        }
        #endregion

        #region Methods
        public object GetProperty(string name)
        {
            return name == "patient" && JournalModuleLogic.ModuleAPI != null ? JournalModuleLogic.ModuleAPI.CurrentPatient : null;
        }

        /// <summary>
        /// Loads the entries of the current patient, sorted and filtered as set, into the list
        /// </summary>
        private void LoadJournalEntries()
        {
            JournalModuleLogic.LoadJournalForCurrentPatient();
            lstJournalEntries.ItemsSource = JournalModuleLogic.JournalEntries;
        }

        /// <summary>
        /// Sets the filter, in place of a search the text box has pending, and shows the entries it lets
        /// through; while an entry is added or edited the list keeps its rows (a new list selects its
        /// first entry, which would load that entry and leave the mode) and the next load applies it
        /// </summary>
        private void ApplySearchFilter(string filter)
        {
            ResetCallbackTimer();
            CurrentFilterText = filter;
            if (WindowMode != JournalWindowMode.Add && WindowMode != JournalWindowMode.AddNew && WindowMode != JournalWindowMode.Edit)
            {
                LoadJournalEntries();
            }
        }

        private bool isShowingArchivedActions()
        {
            return JournalModuleLogic.ShowArchivedEntries;
        }

        private bool IsAutoSearchEnabled()
        {
            return JournalModuleLogic.RealTimeSearchEnabled;
        }

        /// <summary>
        /// An entry may get another date only where older actions may be written
        /// </summary>
        private bool CanChangeEntryDate()
        {
            return JournalModuleLogic.CanEditOldEntries;
        }

        private string GetUserAccessRight()
        {
            return accessRightsVerified ? "AccessLevel3" : "AccessLevel1";
        }

        private string GetDefaultAccessRight()
        {
            return "AccessLevel1";
        }

        private void SaveSelectedIndex()
        {
            savedSelectedIndex = lstJournalEntries.SelectedIndex;
        }

        private void HandleReadOnlyState()
        {
            btnChangeFont.IsEnabled = !rtbBody.IsReadOnly;
        }

        private void ResetEntryDetails()
        {
            ClearControls();
        }

        private void ResetCallbackTimer()
        {
            if (timerTimeout == null)
            {
                timerTimeout = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
                timerTimeout.Tick += new EventHandler(msgBox_Tick);
            }
            timerTimeout.Stop();
        }

        private void ShowNoEntriesFound()
        {
            MessageBox.Show(JournalGUIRes.jmNoItemsFound, JournalGUIRes.jmJournalEntries, MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void UpdateSendButton()
        {
            MarkAsChanged();
            btnSave.IsEnabled = !string.IsNullOrEmpty(txtSubject.Text);
        }

        private void SetSaveButtonContent()
        {
            btnSave.Content = JournalGUIRes.jmSave;
        }

        private void SetDocumentDateText()
        {
            lblDate.Content = DateTime.Today.ToShortDateString();
        }

        private void InitializeLanguage()
        {
            LocalizeDictionary.Instance.Culture = new System.Globalization.CultureInfo(JournalModuleLogic.getLanguageOfNoah());
        }

        private void LoadResourceText()
        {
            btnAdd.Content = JournalGUIRes.jmAddNew;
            btnEdit.Content = JournalGUIRes.jmEditButton;
            btnDelete.Content = JournalGUIRes.jmDeleteRecord;
            btnPrint.Content = JournalGUIRes.jmPrint;
            btnShowArchived.Content = JournalGUIRes.jmShowArchived;
            btnHelp.Content = JournalGUIRes.jmHelpBtn;
            btnSave.Content = JournalGUIRes.jmSave;
            btnClose.Content = JournalGUIRes.jmClose;
        }

        private void InitializeWindowTitle()
        {
            Title = JournalModuleLogic.ModuleAPI != null && JournalModuleLogic.ModuleAPI.CurrentPatient != null
                ? JournalGUIRes.jmPatientJournal + " - " + JournalModuleLogic.ModuleAPI.CurrentPatient.PatientName
                : JournalGUIRes.jmPatientJournal;
        }

        private void UpdateWindowPositions()
        {
            if (WindowState == WindowState.Minimized)
            {
                WindowState = WindowState.Normal;
            }
        }

        private void popupTimer_Tick(object sender, EventArgs e)
        {
            popupTimer.Stop();
            if (_srchBarPopup != null)
            {
                _srchBarPopup.IsOpen = false;
            }
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            if (!ValidateInput())
            {
                return;
            }
            bool editing = WindowMode == JournalWindowMode.Edit || WindowMode == JournalWindowMode.EditChanged;
            JournalModuleLogic.SaveJournalEntry(editing && editedItem != null ? GetJournalEntry(editedItem) : GetJournalEntry());
            editedItem = null;
            hasUnsavedChanges = false;
            LoadJournalEntries();
            WindowMode = JournalWindowMode.View;
        }

        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            focusSubject = true;
            WindowMode = JournalWindowMode.Add;
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            editedItem = lstJournalEntries.SelectedItem;
            WindowMode = JournalWindowMode.Edit;
        }

        /// <summary>
        /// Shows the host's current patient in the banner; false when there is none
        /// </summary>
        private bool ShowCurrentPatient()
        {
            if (JournalModuleLogic.ModuleAPI == null || JournalModuleLogic.ModuleAPI.CurrentPatient == null)
            {
                return false;
            }
            InitializePatientBanner();
            return true;
        }

        /// <summary>
        /// Hands the header data of the entry's report to the paginator
        /// </summary>
        private static void SetPrintData(JournalEntry entry)
        {
            JournalEntryReportObject report = new JournalEntryReportObject(entry);
            global::Journal.PrintDataHolder.FirstName = JournalModuleLogic.ModuleAPI.CurrentPatient.FirstName;
            global::Journal.PrintDataHolder.LastName = JournalModuleLogic.ModuleAPI.CurrentPatient.LastName;
            global::Journal.PrintDataHolder.Address = report.PatientAddress;
            global::Journal.PrintDataHolder.PatientNo = report.PatientNo;
            global::Journal.PrintDataHolder.DOB = report.PatientDOB;
            global::Journal.PrintDataHolder.DOE = report.Date.ToShortDateString();
            global::Journal.PrintDataHolder.Subject = report.Subject;
            global::Journal.PrintDataHolder.Attachements = report.AttachedFiles;
        }

        private void OpenIndividualAttachedFile(AttachedFile file)
        {
            file.Launch();
        }

        private void CreateEmptyXPSDoc(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        private object getSelectedJournalEntry()
        {
            return lstJournalEntries.SelectedItem == null ? null : (object)((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value;
        }

        /// <summary>
        /// The handler whose list is shown: the archive's while archived entries are shown
        /// </summary>
        private object GetShownListHandler()
        {
            return JournalModuleLogic.ShowArchivedEntries ? "Archivelst_Click" : string.Empty;
        }

        private bool IsHandler(string flag, string handler)
        {
            return flag == handler;
        }

        private int GetSelectedIndex()
        {
            return lstJournalEntries.SelectedIndex;
        }

        /// <summary>
        /// Loads the body from an RTF file the user chooses
        /// </summary>
        private void loadFromRtfFile()
        {
            OpenFileDialog dialog = new OpenFileDialog { DefaultExt = ".rtf", Filter = "RTF|*.rtf" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            using (FileStream stream = File.OpenRead(dialog.FileName))
            {
                new TextRange(rtbBody.Document.ContentStart, rtbBody.Document.ContentEnd).Load(stream, DataFormats.Rtf);
            }
            MarkAsChanged();
        }
        #endregion

        /// <summary>
        /// Reads a title and a message of the journal's resources by their key
        /// </summary>
        private class JournalResourceReader
        {
            public JournalResourceText getJournalResorces(string key)
            {
                int id;
                string title;
                string message;
                getJournalResources.GetError2(key, out id, out title, out message);
                return new JournalResourceText { Title = title, Message = message };
            }
        }

        private class JournalResourceText
        {
            public string Title;
            public string Message;
        }

        /// <summary>
        /// The data the patient banner shows
        /// </summary>
        private class PatientBannerData
        {
            public int Id { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public string PatientNo { get; set; }
            public string Gender { get; set; }
            public DateTime BirthDate { get; set; }
            public string BirthDateText { get; set; }
        }

        private readonly PatientBannerData patientBannerData = new PatientBannerData();
    }
}
