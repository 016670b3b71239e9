/*
 * Manages the editing state of the journal window. It fills the patient banner from the module
 * API, clears or resets the editor controls, tracks unsaved changes through WindowMode, validates
 * input and turns the controls back into a JournalEntry. The compose handlers call ValidateInput
 * and then GetJournalEntry before saving. MarkAsChanged moves the window from a clean mode to the
 * matching changed mode. The body is stored in the entry as RTF text taken from the rich text box.
 * A separate helper hands focus to an already running Journal process and ends this one. Most
 * helpers log entering and leaving at debug level, and log then rethrow exceptions so failures
 * still reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Text;
using System.Windows;
using System.Windows.Documents;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.ViewModel;
using Microsoft.Win32;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;

namespace Privevex.Noah.JournalModule.UI
{
    using System.Windows.Markup;

    /// <summary>
    /// Interaction logic for JournalWindow.xaml
    /// </summary>
    public partial class JournalWindow : System.Windows.Window, Privevex.Noah.Modules.ICallbackHandler, System.Windows.Markup.IComponentConnector {

        /// <summary>
        /// Loads the current patient's journal and binds the banner and the entry list. ModuleAPI
        /// must be set; otherwise an ArgumentNullException is thrown, logged and rethrown. When
        /// there is no current patient, the banner fields keep their previous values, but both data
        /// contexts are still assigned.
        /// </summary>
        private void InitializePatientBanner()
        {
            try
            {
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    if (JournalModuleLogic.ModuleAPI != null)
                    {
                        // Loading runs before lstJournalEntries is bound to
                        // JournalModuleLogic.JournalEntries further down.
                        JournalModuleLogic.LoadJournalForCurrentPatient();
                        if (JournalModuleLogic.ModuleAPI.CurrentPatient != null)
                        {
                            patientBannerData.FirstName = JournalModuleLogic.ModuleAPI.CurrentPatient.FirstName;
                            patientBannerData.LastName = JournalModuleLogic.ModuleAPI.CurrentPatient.LastName;
                            patientBannerData.PatientNo = JournalModuleLogic.ModuleAPI.CurrentPatient.Number;
                            patientBannerData.Gender = JournalModuleLogic.ModuleAPI.CurrentPatient.Gender.ToString();
                            patientBannerData.BirthDate = JournalModuleLogic.ModuleAPI.CurrentPatient.BirthDate;
                            patientBannerData.Id = JournalModuleLogic.ModuleAPI.CurrentPatient.Id;
                            // A birth date equal to DateTime.MinValue is shown as empty text. Any
                            // other value is shown as the short date of its date part in the
                            // current culture.
                            if (patientBannerData.BirthDate != DateTime.MinValue)
                            {
                                patientBannerData.BirthDateText = patientBannerData.BirthDate.Date.ToShortDateString();
                            }
                            else
                            {
                                patientBannerData.BirthDateText = "";
                            }
                        }
                        pBanner.DataContext = patientBannerData;
                        lstJournalEntries.DataContext = JournalModuleLogic.JournalEntries;
                    }
                    else
                    {
                        throw new ArgumentNullException("ModuleAPI");
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Writes one info line for each environment property listed below. An exception from any
        /// of them is logged and rethrown, so the lines after it are not written.
        /// </summary>
        private void LogEnvironmentInformation()
        {
            try
            {
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    log.InfoFormat("Machine name: {0}", Environment.MachineName);
                    log.InfoFormat("User name: {0}", Environment.UserName);
                    log.InfoFormat("Processor count: {0}", Environment.ProcessorCount);
                    log.InfoFormat("Current directory: {0}", Environment.CurrentDirectory);
                    log.InfoFormat("System directory: {0}", Environment.SystemDirectory);
                    log.InfoFormat("Domain: {0}", Environment.UserDomainName);
                    log.InfoFormat("Operating system: {0}", Environment.OSVersion.ToString());
                    log.InfoFormat("Runtime version: {0}", Environment.Version.ToString());
                    log.InfoFormat("64-bit operating system: {0}", Environment.Is64BitOperatingSystem.ToString());
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Returns false when at most one process named Journal exists. Otherwise it brings another
        /// instance's main window forward, shuts down the current application and returns true.
        /// </summary>
        private bool ActivateExistingInstance()
        {
            Process[] processes = Process.GetProcessesByName("Journal");
            if (processes.Length <= 1)
            {
                return false;
            }
            Process currentProcess = Process.GetCurrentProcess();
            int index = 0;
            // Only the first two entries are considered: if index 0 is this process, index 1 is
            // used; otherwise index 0 is used.
            if (processes[0].Id == currentProcess.Id)
            {
                index = 1;
            }
            IntPtr handle = processes[index].MainWindowHandle;
            // A minimized window is passed to ShowWindow before SetForegroundWindow is called.
            if (IsIconic(handle))
            {
                ShowWindow(handle, 9);
            }
            SetForegroundWindow(handle);
            // After handing focus to the other instance, this process switches to explicit
            // shutdown and then ends its own application.
            Application.Current.ShutdownMode = ShutdownMode.OnExplicitShutdown;
            Application.Current.Shutdown();
            return true;
        }

        /// <summary>
        /// Removes every block from the body document, leaving the rich text box empty.
        /// </summary>
        private void ClearBody()
        {
            try
            {
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    rtbBody.Document.Blocks.Clear();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Resets the date to today and the attachments to a new empty list, leaving the subject
        /// and body text untouched.
        /// </summary>
        private void SetDefaultValues()
        {
            try
            {
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    dtDatePicker.SelectedDate = new DateTime?(DateTime.Today);
                    lblDate.Content = DateTime.Today.ToShortDateString();
                    // rtbBody ends up with the same enabled state as txtSubject; the intermediate
                    // true does not change the final value.
                    bool isEnabled = txtSubject.IsEnabled;
                    rtbBody.IsEnabled = true;
                    rtbBody.IsEnabled = isEnabled;
                    ctrlAttachedFiles.AttachedFiles = new List<AttachedFile>();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Resets every editor field: the date picker and label to today, the subject and body to
        /// empty, and the attachments to a new empty list.
        /// </summary>
        private void ClearControls()
        {
            try
            {
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    dtDatePicker.SelectedDate = new DateTime?(DateTime.Today);
                    lblDate.Content = DateTime.Today.ToShortDateString();
                    // The read-only flag is lifted only for the clear and then restored, so the
                    // subject stays as editable as it was before.
                    bool isReadOnly = txtSubject.IsReadOnly;
                    txtSubject.IsReadOnly = false;
                    txtSubject.Text = string.Empty;
                    txtSubject.IsReadOnly = isReadOnly;
                    // The body is enabled while ClearBody runs, then takes txtSubject's enabled
                    // state, so body and subject end with the same enabled state.
                    bool isEnabled = txtSubject.IsEnabled;
                    rtbBody.IsEnabled = true;
                    ClearBody();
                    rtbBody.IsEnabled = isEnabled;
                    ctrlAttachedFiles.AttachedFiles = new List<AttachedFile>();
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Moves a clean mode to its changed counterpart and sets hasUnsavedChanges: AddBasedOn
        /// becomes CopyChanged, Add and Empty become NewChanged, and Edit becomes EditChanged. Any
        /// other mode, including the changed modes themselves, is left alone and the flag is not
        /// touched, so calls after the first have no effect.
        /// </summary>
        private void MarkAsChanged()
        {
            try
            {
                try
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                    }
                    if (WindowMode == JournalWindowMode.AddBasedOn)
                    {
                        WindowMode = JournalWindowMode.CopyChanged;
                        hasUnsavedChanges = true;
                    }
                    else if (WindowMode == JournalWindowMode.Add)
                    {
                        WindowMode = JournalWindowMode.NewChanged;
                        hasUnsavedChanges = true;
                    }
                    else if (WindowMode == JournalWindowMode.Empty)
                    {
                        WindowMode = JournalWindowMode.NewChanged;
                        hasUnsavedChanges = true;
                    }
                    else if (WindowMode == JournalWindowMode.Edit)
                    {
                        WindowMode = JournalWindowMode.EditChanged;
                        hasUnsavedChanges = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex);
                    throw;
                }
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Stops at the first failing check, shows a message, focuses the offending control and
        /// returns false. The checks are a null or empty subject, no selected date, or a date later
        /// than today. Only the date part is compared, so today is accepted, and a subject of
        /// spaces only passes.
        /// </summary>
        private bool ValidateInput()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                }
                if (string.IsNullOrEmpty(txtSubject.Text))
                {
                    MessageBox.Show(Journal.Properties.Resources.ResourceManager.GetString("SubjectMissingText"), Journal.Properties.Resources.ResourceManager.GetString("SubjectMissingCaption"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    txtSubject.Focus();
                    return false;
                }
                DateTime? selectedDate = dtDatePicker.SelectedDate;
                if (!selectedDate.HasValue)
                {
                    MessageBox.Show(Journal.Properties.Resources.ResourceManager.GetString("DateMissingText"), Journal.Properties.Resources.ResourceManager.GetString("DateMissingCaption"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    dtDatePicker.Focus();
                    return false;
                }
                if (selectedDate.Value.Date > DateTime.Today)
                {
                    MessageBox.Show(Journal.Properties.Resources.ResourceManager.GetString("DateInFutureText"), Journal.Properties.Resources.ResourceManager.GetString("DateInFutureCaption"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    dtDatePicker.Focus();
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Builds an entry from the controls, starting from the passed list item's entry, or from a
        /// new JournalEntry when item is null. Unlike the parameterless overload, it keeps the
        /// entry's existing AttachedFiles when the control holds none.
        /// </summary>
        private JournalEntry GetJournalEntry(object item)
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                }
                JournalEntry entry;
                if (item == null)
                {
                    entry = new JournalEntry();
                }
                else
                {
                    // item must be a KeyValuePair<int, JournalEntry>; any other non-null object
                    // fails the cast.
                    entry = ((KeyValuePair<int, JournalEntry>)item).Value;
                }
                entry.Subject = txtSubject.Text;
                if (ctrlAttachedFiles.AttachedFiles != null)
                {
                    entry.AttachedFiles = (IEnumerable<AttachedFile>)ctrlAttachedFiles.AttachedFiles;
                }
                DateTime? selectedDate = dtDatePicker.SelectedDate;
                // With no selected date, the entry gets the current date and time rather than a
                // date at midnight.
                entry.Date = selectedDate.HasValue ? selectedDate.GetValueOrDefault() : DateTime.Now;
                // The whole body document is saved as RTF into memory, and those bytes are decoded
                // as UTF-8 to form the Body string.
                TextRange range = new TextRange(rtbBody.Document.ContentStart, rtbBody.Document.ContentEnd);
                using (MemoryStream stream = new MemoryStream())
                {
                    range.Save(stream, DataFormats.Rtf);
                    entry.Body = Encoding.UTF8.GetString(stream.ToArray());
                    stream.Close();
                }
                return entry;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Builds the entry to save from the editor. The selected list entry is reused when there
        /// is one; otherwise a new JournalEntry is created. Subject, attachments, date and body are
        /// then overwritten from the controls, and a null attachment list becomes an empty list.
        /// btnSend_Click calls this after ValidateInput, so a date is already selected on that
        /// path.
        /// </summary>
        private JournalEntry GetJournalEntry()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Entering {0}", MethodBase.GetCurrentMethod().Name);
                }
                JournalEntry entry;
                if (lstJournalEntries.SelectedItem != null)
                {
                    entry = ((KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem).Value;
                }
                else
                {
                    entry = new JournalEntry();
                }
                entry.Subject = txtSubject.Text;
                if (ctrlAttachedFiles.AttachedFiles != null)
                {
                    entry.AttachedFiles = (IEnumerable<AttachedFile>)ctrlAttachedFiles.AttachedFiles;
                }
                else
                {
                    entry.AttachedFiles = new List<AttachedFile>();
                }
                DateTime? selectedDate = dtDatePicker.SelectedDate;
                entry.Date = selectedDate.HasValue ? selectedDate.GetValueOrDefault() : DateTime.Now;
                TextRange range = new TextRange(rtbBody.Document.ContentStart, rtbBody.Document.ContentEnd);
                using (MemoryStream stream = new MemoryStream())
                {
                    range.Save(stream, DataFormats.Rtf);
                    entry.Body = Encoding.UTF8.GetString(stream.ToArray());
                    stream.Close();
                }
                return entry;
            }
            catch (ArgumentNullException ex)
            {
                // ArgumentNullException is logged with its own message before being rethrown; any
                // other exception is logged as it is and rethrown.
                log.Error("The journal entry could not be created.", ex);
                throw;
            }
            catch (Exception ex)
            {
                log.Error(ex);
                throw;
            }
            finally
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Leaving {0}", MethodBase.GetCurrentMethod().Name);
                }
            }
        }
    }
}
