/*
 * Backs a collapsible comment box for the current patient. LoadComments reads the stored comments,
 * the Comments setter tracks edits in IsDataUnSaved, and the save command writes the text back
 * through PatientManager as Unicode bytes. SaveComments is the prompting path: when edits are
 * pending, it asks the user whether to save them, and answering No only clears the unsaved flag.
 * The collapse and expand actions resize the box through the shared ViewProperties.
 */
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.Common;
using log4net;
using PatientManagerServer;
using System;
using System.Text;
using System.Windows;
using System.Windows.Input;
using Patient = Privevex.Noah.BusinessAPI.Patient;

namespace BusinessSystemControlsLibrary.ViewModel
{
    public class CommentBoxControlViewModel : ViewModelBase
    {
        private System.Windows.Input.ICommand _savePatientCommentsCommand;
        private BusinessAPI _businessServer;
        private PatientManager _patientManager;
        private string _comments;
        private ViewProperties _viewProperties;
        /// <summary>
        /// True only while LoadComments assigns the loaded text, so that assignment is not counted
        /// as a user edit.
        /// </summary>
        private bool _isLoadedFirstTime;

        public ICommand SavePatientCommentsCommand
        {
            get
            {
                if (_savePatientCommentsCommand == null)
                {
                    _savePatientCommentsCommand = new DelegateCommand<object>(OnSaveComments, false);
                }
                return _savePatientCommentsCommand;
            }
        }

        /// <summary>
        /// Set by edits to Comments. It is cleared after a successful save, a declined prompt or a
        /// load.
        /// </summary>
        public bool IsDataUnSaved { get; set; }

        public ViewProperties ViewProperties
        {
            get { return _viewProperties; }
            set
            {
                if (_viewProperties != value)
                {
                    _viewProperties = value;
                    OnPropertyChanged("ViewProperties");
                }
            }
        }

        public string Comments
        {
            get { return _comments; }
            set
            {
                if (_comments != value)
                {
                    _comments = value;
                    // The flag is cleared after the first change, so every later change marks the
                    // data unsaved.
                    if (!_isLoadedFirstTime)
                        IsDataUnSaved = true;
                    _isLoadedFirstTime = false;
                    OnPropertyChanged("Comments");
                }
            }
        }

        public CommentBoxControlViewModel(BusinessAPI businessServer, PatientManager patientManager, ViewProperties viewProperties)
        {
            try
            {
                _businessServer = businessServer;
                _patientManager = patientManager;
                ViewProperties = viewProperties;
            }
            catch (Exception e)
            {
                l.log.Debug("BusinessSystemControlsLibrary.ViewModel.CommentBoxControlViewModel.ctor()" + e);
                throw;
            }
        }

        private void OnSaveComments(object obj)
        {
            try
            {
                if (IsDataUnSaved)
                {
                    // The text is encoded as UTF-16 bytes through Encoding.Unicode before it is
                    // stored.
                    byte[] serializedData = Encoding.Unicode.GetBytes(Comments);
                    int version;
                    // The second argument, 1, is the same value LoadComments passes to
                    // GetPatientComments, so reads and writes use matching arguments.
                    _patientManager.PutPatientComments(((Patient)_businessServer.CurrentPatient).ID, 1, serializedData, out version);
                    l.log.Info("Patient comments saved");
                    // The flag is cleared only after the put returns. On an exception it stays set
                    // and the failure is only logged, so callers see no error.
                    IsDataUnSaved = false;
                }
            }
            catch (Exception e)
            {
                l.log.Debug("BusinessSystemControlsLibrary.ViewModel.CommentBoxControlViewModel.OnSaveComments()" + e);
            }
        }

        public void SaveComments()
        {
            try
            {
                if (IsDataUnSaved)
                {
                    string message = DefaultConfigurationData.GetResourceByName("MiscRes:tbUnsavedPatientComments");
                    string caption = "Noah 4 - " + DefaultConfigurationData.GetResourceByName("MiscRes:tbUnsavedData");
                    MessageBoxResult result = CustomMessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    // Yes saves through the same path as the command. No clears the flag so the
                    // edits are not offered again, although the text stays in Comments.
                    if (result == MessageBoxResult.Yes)
                    {
                        this.OnSaveComments(null);
                    }
                    else
                    {
                        IsDataUnSaved = false;
                    }
                }
            }
            catch (Exception e)
            {
                l.log.Debug("PatientBrowser.ViewModel.MainWindowViewModel.SaveComments():" + e);
            }
        }

        public void OnCollapsedAction(object obj)
        {
            // A collapsed box has a fixed height of 35 pixels.
            ViewProperties.CommentBoxControlHeight = new GridLength(35, GridUnitType.Pixel);
        }

        public void OnExpandedAction(object obj)
        {
            // 255d / 510 evaluates to 0.5, which gives the expanded box a star weight of 0.5
            // relative to the other star-sized rows.
            ViewProperties.CommentBoxControlHeight = new GridLength(255d / 510, GridUnitType.Star);

        }

        public void LoadComments()
        {
            try
            {
                // GetPatientComments replaces this placeholder object by reference. Anything other
                // than a SimpleTextComment, including null, loads as an empty string.
                object savedComments = new object();

                _patientManager.GetPatientComments(((Patient)(_businessServer.CurrentPatient)).ID, 1, ref savedComments);

                SimpleTextComment simpleComments = savedComments as SimpleTextComment;

                // With this flag set, the Comments assignment below does not mark the data
                // unsaved. If the loaded text equals the current text, the setter body is skipped,
                // and the flag is reset on the following lines anyway.
                _isLoadedFirstTime = true;
                IsDataUnSaved = false;
                if (simpleComments != null)
                {
                    Comments = simpleComments.Comments;
                }
                else
                {
                    Comments = string.Empty;
                }
                _isLoadedFirstTime = false;
            }
            catch (Exception e)
            {
                l.log.Debug("BusinessSystemControlsLibrary.ViewModel.CommentBoxControlViewModel.LoadComments()" + e);
                // On failure the field is written directly and the change is raised by hand, so
                // the box is emptied without marking unsaved data.
                _comments = string.Empty;
                IsDataUnSaved = false;
                _isLoadedFirstTime = false;
                OnPropertyChanged("Comments");
            }
        }

    }
}
