/*
 * Sets the enabled, read-only and visible state of the window's controls for each journal window
 * mode. A real change of mode first saves the list selection and records the previous mode. The
 * switch then applies that mode's control states. Select and Refresh choose View or AddNew from
 * the user's access right by setting WindowMode again, so the setter runs nested inside itself.
 * HandleReadOnlyState runs at the end of every assignment, including one that repeats the current
 * mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using Privevex.Noah.JournalModule.Logic;
using Privevex.Noah.JournalModule.Logic.Enums;
using Privevex.Noah.Modules;

namespace Privevex.Noah.JournalModule.UI
{
    public partial class JournalWindow : Window, ICallbackHandler
    {

        /// <summary>
        /// The getter returns the stored mode. The setter is where every state change of the
        /// window's controls happens, so assigning the same mode again still reapplies the control
        /// states.
        /// </summary>
        protected JournalWindowMode WindowMode
        {
            get
            {
                return _mode;
            }
            set
            {
                if (_mode != value)
                {
                    // On the first change, savedSelectedIndex is set to -1 for an empty list and 0
                    // otherwise, without reading the current selection. Later changes call
                    // SaveSelectedIndex.
                    if (!savedSelectedIndex.HasValue)
                    {
                        savedSelectedIndex = lstJournalEntries.Items.Count == 0 ? -1 : 0;
                    }
                    else
                    {
                        SaveSelectedIndex();
                    }
                    // Only real changes update this field. For example, going Normal to Select,
                    // which then sets View, leaves previousWindowMode as Select, because the
                    // nested assignment overwrites Normal.
                    previousWindowMode = _mode;
                }
                _mode = value;

                // Modes with no case here, such as None, Alert and Respond, which are used
                // elsewhere in this class, leave the controls as they are.
                switch (_mode)
                {
                    // Add locks the list-management buttons, makes subject and body editable and
                    // starts with Save disabled.
                    case JournalWindowMode.Add:
                        {
                            btnShowArchived.IsEnabled = false;
                            btnAdd.IsEnabled = false;
                            btnDelete.IsEnabled = false;
                            btnEdit.IsEnabled = false;

                            // CanChangeEntryDate decides whether the date can be edited. Exactly
                            // one of the picker and the label is visible.
                            if (CanChangeEntryDate())
                            {
                                dtDatePicker.Visibility = Visibility.Visible;
                                lblDate.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                dtDatePicker.Visibility = Visibility.Hidden;
                                lblDate.Visibility = Visibility.Visible;
                            }

                            txtSubject.IsReadOnly = false;
                            rtbBody.IsReadOnly = false;

                            btnSave.IsEnabled = false;
                            ctrlAttachedFiles.IsEnabled = true;

                            // The selection is cleared before the search box is emptied and an
                            // empty filter is applied.
                            lstJournalEntries.SelectedIndex = -1;

                            txtSearch.Text = string.Empty;
                            ApplySearchFilter(string.Empty);
                            // Only Add calls ResetEntryDetails; AddNew and Edit keep whatever
                            // details are currently shown.
                            ResetEntryDetails();

                            btnPrint.IsEnabled = false;
                            txtSearch.IsEnabled = false;

                            // focusSubject works once: it is read here and then cleared, whether
                            // or not focus was given.
                            if (focusSubject)
                            {
                                txtSubject.Focus();
                            }
                            focusSubject = false;
                            break;
                        }
                    case JournalWindowMode.Edit:
                        {
                            btnShowArchived.IsEnabled = false;
                            btnAdd.IsEnabled = false;
                            btnDelete.IsEnabled = false;
                            btnEdit.IsEnabled = false;

                            if (CanChangeEntryDate())
                            {
                                dtDatePicker.Visibility = Visibility.Visible;
                                lblDate.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                dtDatePicker.Visibility = Visibility.Hidden;
                                lblDate.Visibility = Visibility.Visible;
                            }

                            txtSubject.IsReadOnly = false;
                            rtbBody.IsReadOnly = false;

                            // Unlike Add and AddNew, Edit starts with Save enabled.
                            btnSave.IsEnabled = true;
                            ctrlAttachedFiles.IsEnabled = true;

                            lstJournalEntries.SelectedIndex = -1;

                            txtSearch.Text = string.Empty;
                            ApplySearchFilter(string.Empty);

                            btnPrint.IsEnabled = false;
                            txtSearch.IsEnabled = false;
                            break;
                        }
                    case JournalWindowMode.AddNew:
                        {
                            // AddNew puts the current date in both the picker and the label before
                            // deciding which of them is visible.
                            dtDatePicker.SelectedDate = DateTime.Now;
                            lblDate.Content = DateTime.Now.ToShortDateString();

                            btnShowArchived.IsEnabled = false;
                            btnAdd.IsEnabled = false;
                            btnDelete.IsEnabled = false;
                            btnEdit.IsEnabled = false;

                            if (CanChangeEntryDate())
                            {
                                dtDatePicker.Visibility = Visibility.Visible;
                                lblDate.Visibility = Visibility.Hidden;
                            }
                            else
                            {
                                dtDatePicker.Visibility = Visibility.Hidden;
                                lblDate.Visibility = Visibility.Visible;
                            }

                            txtSubject.IsReadOnly = false;
                            rtbBody.IsReadOnly = false;

                            btnSave.IsEnabled = false;
                            ctrlAttachedFiles.IsEnabled = true;

                            lstJournalEntries.SelectedIndex = -1;

                            txtSearch.Text = string.Empty;
                            ApplySearchFilter(string.Empty);

                            btnPrint.IsEnabled = false;
                            txtSearch.IsEnabled = false;

                            if (focusSubject)
                            {
                                txtSubject.Focus();
                            }
                            focusSubject = false;
                            break;
                        }
                    // View and Normal are the browsing state. The list and all management buttons
                    // are enabled, but subject and body stay editable, unlike in ReadOnly.
                    case JournalWindowMode.View:
                    case JournalWindowMode.Normal:
                        {
                            lstJournalEntries.IsEnabled = true;
                            btnShowArchived.IsEnabled = true;
                            btnAdd.IsEnabled = true;
                            btnDelete.IsEnabled = true;
                            btnEdit.IsEnabled = true;

                            dtDatePicker.Visibility = Visibility.Hidden;
                            lblDate.Visibility = Visibility.Visible;

                            txtSubject.IsReadOnly = false;
                            rtbBody.IsReadOnly = false;

                            btnSave.IsEnabled = false;
                            ctrlAttachedFiles.IsEnabled = true;

                            btnPrint.IsEnabled = true;
                            txtSearch.IsEnabled = true;
                            break;
                        }
                    case JournalWindowMode.Select:
                    case JournalWindowMode.Refresh:
                        {
                            // accessGranted records whether an access branch set the next mode. If
                            // none did, the fallback block below applies.
                            bool accessGranted = false;

                            if (lstJournalEntries.SelectedItem != null)
                            {
                                // List items are KeyValuePair<int, JournalEntry>; the entry is the
                                // Value.
                                KeyValuePair<int, JournalEntry> pair = (KeyValuePair<int, JournalEntry>)lstJournalEntries.SelectedItem;
                                JournalEntry entry = pair.Value;

                                // After verification, only entries with non-blank initials are
                                // checked. AccessLevel3 loads the entry and switches to View;
                                // AccessLevel4 switches to AddNew. Blank initials or any other
                                // level go to the fallback.
                                if (accessRightsVerified)
                                {
                                    if (!string.IsNullOrEmpty(entry.UserInitials.Trim()))
                                    {
                                        string accessRight = GetUserAccessRight();

                                        if (accessRight == "AccessLevel3")
                                        {
                                            // The attachment control's modified flag is cleared
                                            // before the selected entry is loaded.
                                            ctrlAttachedFiles.IsModified = false;

                                            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(entry.Body)))
                                            {
                                                // The blocks are cleared first so that loading into
                                                // the selection replaces the previous entry, not
                                                // text at the caret. The body is decoded as UTF-8,
                                                // and the caret then moves to the start of the
                                                // document.
                                                rtbBody.Document.Blocks.Clear();
                                                rtbBody.Selection.Load(stream, DataFormats.Rtf);
                                                rtbBody.CaretPosition = rtbBody.CaretPosition.DocumentStart;
                                                stream.Close();
                                            }

                                            txtSubject.Text = entry.Subject;
                                            // This nested assignment runs the whole setter for
                                            // View, including HandleReadOnlyState, before the
                                            // outer call finishes with its own
                                            // HandleReadOnlyState.
                                            WindowMode = JournalWindowMode.View;
                                            accessGranted = true;
                                        }
                                        else if (accessRight == "AccessLevel4")
                                        {
                                            WindowMode = JournalWindowMode.AddNew;
                                            accessGranted = true;
                                        }
                                    }
                                }
                                else
                                {
                                    string accessRight;
                                    // Without verification, entries with blank initials use the
                                    // default access right and the others use the user's right.
                                    // AccessLevel1 loads and views the entry; AccessLevel2
                                    // switches to AddNew.
                                    if (string.IsNullOrEmpty(entry.UserInitials.Trim()))
                                    {
                                        accessRight = GetDefaultAccessRight();
                                    }
                                    else
                                    {
                                        accessRight = GetUserAccessRight();
                                    }

                                    if (accessRight == "AccessLevel1")
                                    {
                                        ctrlAttachedFiles.IsModified = false;

                                        using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(entry.Body)))
                                        {
                                            rtbBody.Document.Blocks.Clear();
                                            rtbBody.Selection.Load(stream, DataFormats.Rtf);
                                            rtbBody.CaretPosition = rtbBody.CaretPosition.DocumentStart;
                                            stream.Close();
                                        }

                                        txtSubject.Text = entry.Subject;
                                        WindowMode = JournalWindowMode.View;
                                        accessGranted = true;
                                    }
                                    else if (accessRight == "AccessLevel2")
                                    {
                                        // Tag is cleared on the entry object held by the list item
                                        // before switching to AddNew.
                                        entry.Tag = null;
                                        WindowMode = JournalWindowMode.AddNew;
                                        accessGranted = true;
                                    }
                                }
                            }

                            // The fallback covers no selection, an unmatched access level, and
                            // verified entries with blank initials. It locks the management
                            // buttons, enables Save, clears the search and resets
                            // accessRightsVerified, so the next Select takes the unverified
                            // branch.
                            if (!accessGranted)
                            {
                                btnShowArchived.IsEnabled = false;
                                btnAdd.IsEnabled = false;
                                btnDelete.IsEnabled = false;
                                btnEdit.IsEnabled = false;

                                dtDatePicker.Visibility = Visibility.Hidden;
                                lblDate.Visibility = Visibility.Visible;

                                txtSubject.IsReadOnly = false;
                                rtbBody.IsReadOnly = false;

                                btnSave.IsEnabled = true;
                                ctrlAttachedFiles.IsEnabled = true;

                                txtSearch.Text = string.Empty;
                                ApplySearchFilter(string.Empty);

                                btnPrint.IsEnabled = false;
                                txtSearch.IsEnabled = false;

                                accessRightsVerified = false;
                            }

                            break;
                        }
                    // ReadOnly keeps browsing and the management buttons, but locks the subject,
                    // the body and the attachment control, and disables Save.
                    case JournalWindowMode.ReadOnly:
                        {
                            lstJournalEntries.IsEnabled = true;
                            btnShowArchived.IsEnabled = true;
                            btnAdd.IsEnabled = true;
                            btnDelete.IsEnabled = true;
                            btnEdit.IsEnabled = true;

                            dtDatePicker.Visibility = Visibility.Hidden;
                            lblDate.Visibility = Visibility.Visible;

                            txtSubject.IsReadOnly = true;
                            rtbBody.IsReadOnly = true;

                            btnSave.IsEnabled = false;
                            ctrlAttachedFiles.IsEnabled = false;

                            btnPrint.IsEnabled = true;
                            txtSearch.IsEnabled = true;
                            break;
                        }
                    // ArchiveView matches ReadOnly except that Delete and Edit are disabled; Add
                    // stays enabled.
                    case JournalWindowMode.ArchiveView:
                        {
                            lstJournalEntries.IsEnabled = true;
                            btnShowArchived.IsEnabled = true;
                            btnAdd.IsEnabled = true;
                            btnDelete.IsEnabled = false;
                            btnEdit.IsEnabled = false;

                            dtDatePicker.Visibility = Visibility.Hidden;
                            lblDate.Visibility = Visibility.Visible;

                            txtSubject.IsReadOnly = true;
                            rtbBody.IsReadOnly = true;

                            btnSave.IsEnabled = false;
                            ctrlAttachedFiles.IsEnabled = false;

                            btnPrint.IsEnabled = true;
                            txtSearch.IsEnabled = true;
                            break;
                        }
                }

                // This runs after the switch, so it sees the control states just set. It also runs
                // again for each nested assignment made by Select or Refresh.
                HandleReadOnlyState();
            }
        }
    }
}
