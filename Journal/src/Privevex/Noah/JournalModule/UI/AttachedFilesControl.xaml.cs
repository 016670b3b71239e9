/*
 * Backs a WPF list of file attachments where the user can add files from disk, open them, save
 * copies elsewhere and remove them. The list box lstAttachedFiles is bound through its DataContext
 * to _AttachedFiles. Each add or remove changes that list in place and then clears and resets the
 * DataContext so the view refreshes. Successful edits are reported through
 * RegisterChangesCallback. The attach and remove buttons follow IsEnabled, and the remove button
 * also requires a selection.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary.Controls;
using Privevex.Noah.JournalModule.Logic;
using Microsoft.Win32;

namespace Privevex.Noah.JournalModule.UI
{
    /// <summary>
    /// AttachedFilesControl.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class AttachedFilesControl
    {
        /// <summary>
        /// Files whose length in bytes equals or exceeds this value are refused with a warning, so
        /// a file one byte shorter is still accepted.
        /// </summary>
        private const int MAXIMUM_FILE_SIZE = 3151734;
        /// <summary>
        /// Backs IsEnabled and starts true, so both buttons are governed only by selection after
        /// construction.
        /// </summary>
        private bool _Enabled = true;
        private List<AttachedFile> _AttachedFiles = new List<AttachedFile>();
        /// <summary>
        /// When false, btnAttach_Click returns before any dialog opens, so the attach button adds
        /// nothing.
        /// </summary>
        private bool _showDialog = true;

        public delegate void RegisterChanges();
        /// <summary>
        /// Called after a file is added or removed so the hosting code can record the edit.
        /// </summary>
        public RegisterChanges RegisterChangesCallback;

        /// <summary>
        /// Setting this enables attach directly, but enables remove only when an item is also
        /// selected; lstAttachedFiles_SelectionChanged applies the same rule later.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;

                btnAttach.IsEnabled = _Enabled;
                btnRemove.IsEnabled = _Enabled && (lstAttachedFiles.SelectedItem != null);
            }
        }
        public bool IsModified { get; set; }

        public bool ShowDialog
        {
            get
            {
                return _showDialog;
            }
            set
            {
                _showDialog = value;
            }
        }

        /// <summary>
        /// The setter replaces the list and rebinds the list box. The getter returns the same
        /// instance, so callers see in-place additions and removals.
        /// </summary>
        public List<AttachedFile> AttachedFiles
        {
            set 
            { 
                _AttachedFiles = value;

                lstAttachedFiles.DataContext = _AttachedFiles;
            }
            get { return _AttachedFiles; }
        }
 
        public AttachedFilesControl()
        {
            InitializeComponent();
        }

        #region Control Events

        /// <summary>
        /// The chosen file must still exist and be smaller than MAXIMUM_FILE_SIZE; otherwise a
        /// warning explains why nothing was added.
        /// </summary>
        private void btnAttach_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog()
                                     {
                                         DefaultExt = ".pdf",
                                         Filter = Logic.getJournalResources.GetResourceByName("Label_AllFiles")
                                     };
            if (!ShowDialog)
                return;
            bool? result = openFileDialog.ShowDialog();
            if (result == true)
            {
                string fileName = openFileDialog.FileName;
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.FileInfo fileinfo = new System.IO.FileInfo(fileName);
                    if (fileinfo.Length >= MAXIMUM_FILE_SIZE)
                    {
                        CustomMessageBox.Show(Logic.getJournalResources.GetResourceByName("Message_TooBigFile"), Logic.getJournalResources.GetResourceByName("Message_AttachNotPossible"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                    else
                    {
                        AttachedFile file = new AttachedFile(fileName);
                        // Going through the setter here also binds the new list to the list box
                        // before the add.
                        if (AttachedFiles == null)
                            AttachedFiles = new List<AttachedFile>();
                        AttachedFiles.Add(file);
                        // A plain List raises no change notifications, so the binding is cleared
                        // and reassigned to make the list box re-read the collection.
                        lstAttachedFiles.DataContext = null;
                        lstAttachedFiles.DataContext = _AttachedFiles;
                        if (RegisterChangesCallback != null)
                            RegisterChangesCallback();
                    }
                }
                else
                {
                    CustomMessageBox.Show(Logic.getJournalResources.GetResourceByName("Message_NonExistentFile"), Logic.getJournalResources.GetResourceByName("Message_CannotOpen"), MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }

        /// <summary>
        /// Only a double click with the left button opens the selected attachment.
        /// </summary>
        private void lstAttachedFiles_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
                    OpenSelected();
            }
        }

        /// <summary>
        /// Proposes the attachment's list name as the file name and fills the filter from a
        /// resource format string with that name's extension, for example ".pdf" for "report.pdf".
        /// </summary>
        private void SaveSelectedAs_Click(object sender, RoutedEventArgs e)
        {
            if (lstAttachedFiles.SelectedItem == null)
                return;

            var selectedItem = (AttachedFile)lstAttachedFiles.SelectedItem;

            SaveFileDialog sfd = new SaveFileDialog();
            // A new dialog has an empty InitialDirectory, so this is just FileNameForList.
            sfd.FileName = sfd.InitialDirectory + selectedItem.FileNameForList;
            sfd.Filter = string.Format(Logic.getJournalResources.GetResourceByName("Label_CancerDiagGivenDetailSaveFile"), System.IO.Path.GetExtension(selectedItem.FileNameForList));

            if (sfd.ShowDialog() == true)
            {
                string path = sfd.FileName;

                // If the target already exists, answering No leaves it untouched and nothing is
                // written.
                if (System.IO.File.Exists(path))
                {
                    if (CustomMessageBox.Show(Logic.getJournalResources.GetResourceByName("Message_SaveAttached"), Logic.getJournalResources.GetResourceByName("Message_SaveAttachedTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }
                }

                selectedItem.SaveAs(path);
            }
        }

        /// <summary>
        /// Launch failures are caught, shown in a warning box and logged at warning level, so they
        /// do not escape the UI event handler.
        /// </summary>
        private void OpenSelected()
        {
            if (lstAttachedFiles.SelectedItem == null)
                return;

            AttachedFile file = (AttachedFile)lstAttachedFiles.SelectedItem;

            try
            {
                file.Launch();
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show(ex.Message, Logic.getJournalResources.GetResourceByName("Message_Information"), MessageBoxButton.OK, MessageBoxImage.Warning);
                log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType).Warn(ex.Message);
            }
        }

        /// <summary>
        /// Reuses the context-menu handler, which ignores its arguments, so null is passed for
        /// both.
        /// </summary>
        private void btnRemove_Click(object sender, RoutedEventArgs e)
        {
            menuItemRemove_Click(null, null);
        }

        private void menuItemRemove_Click(object sender, RoutedEventArgs e)
        {
            if (lstAttachedFiles.SelectedItem == null)
                return;

            var selectedItem = (AttachedFile)lstAttachedFiles.SelectedItem;
            // The confirmation defaults to No, and only Yes proceeds. DeleteUnusedActions receives
            // the item before it leaves the list.
            if (MessageBox.Show(String.Format(Logic.getJournalResources.GetResourceByName("Message_RemoveConfirm"), selectedItem.FileNameForList), Logic.getJournalResources.GetResourceByName("Message_RemoveCheckTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                Logic.JournalModuleLogic.DeleteUnusedActions(selectedItem);
                // Removal is by reference, so if the same instance appears twice, only its first
                // occurrence is removed.
                _AttachedFiles.Remove(selectedItem);
                lstAttachedFiles.DataContext = null;
                lstAttachedFiles.DataContext = _AttachedFiles;
                this.RegisterChangesCallback();
            }
        }

        private void lstAttachedFiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Re-evaluated on each selection change so remove is available only while enabled and
            // something is selected.
            btnRemove.IsEnabled = (IsEnabled && (lstAttachedFiles.SelectedItem != null));
        }

        private void lstAttachedFiles_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {
        }
        #endregion


        /// <summary>
        /// Context-menu counterpart to the double click and follows the same open path.
        /// </summary>
        private void menuItemLauncher_Click(object sender, RoutedEventArgs e)
        {
            OpenSelected();
        }
    }
}
