/*
 * Backs the dialog where the user picks one module to launch with a given action. Init stores the
 * action, a launch mode and a language ID, and appends the supplied modules to ListObjects. OK
 * launches SelectedModule in the way the mode selects. Already-launched errors are shown as
 * localized message boxes. OK then closes the window passed as the command parameter with
 * DialogResult true, while Cancel closes it with false.
 */
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.ViewModel.Helpers;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.Exceptions;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemExternalControlsLibrary.ViewModel
{
    internal class SelectModuleViewModel : ViewModelBase
    {
        /// <summary>
        /// Chooses the launch call in OnOkCommand: 0 plain action, 1 print action, 2 print action
        /// group.
        /// </summary>
        public int launchMode { get; set; }
        public Action launchAction { get; set; }
        private List<Module> _listObjects = new List<Module>();
        private Module _selectedModule;
        private ICommand _okCommand;
        private ICommand _cancelButtonCommand;
        /// <summary>
        /// Language used to look up error texts; Init overwrites this default.
        /// </summary>
        private int _languageID = 1033; // 1033 for english

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new DelegateCommand<object>(OnOkCommand, false);
                }

                return _okCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelButtonCommand == null)
                {
                    _cancelButtonCommand = new DelegateCommand<object>(OnCancelCommand, false);
                }
                return _cancelButtonCommand;
            }
        }

        public Module SelectedModule
        {
            get { return _selectedModule; }
            set
            {
                if (_selectedModule != value)
                {
                    _selectedModule = value;
                    OnPropertyChanged("SelectedModule");
                }
            }
        }

        public List<Module> ListObjects
        {
            get { return _listObjects; }
            set
            {
                if (_listObjects != value)
                {
                    _listObjects = value;
                    OnPropertyChanged("ListObjects");
                }
            }
        }

        public void Init(Modules modules, Action lAction, int lMode, int languageID)
        {
            launchAction = lAction;
            launchMode = lMode;
            _languageID = languageID;
            try
            {
                // Modules are appended to the existing list without clearing it, and the list is
                // changed in place without a change notification. Any exception while enumerating
                // is swallowed.
                foreach (Module module in modules)
                {
                    ListObjects.Add(module);
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnOkCommand(object obj)
        {
            Window win = obj as Window;

            try
            {
                // A mode outside 0 to 2 only logs an error, and then execution falls through to
                // close the dialog with DialogResult true.
                if (launchMode == 0)
                    SelectedModule.LaunchWithAction(launchAction);
                else if (launchMode == 1)
                    SelectedModule.LaunchWithPrintAction(launchAction);
                else if (launchMode == 2)
                    SelectedModule.LaunchWithPrintActionGroup(launchAction);
                else
                    log.Log.Error("Error when launching module");
            }
            catch (Noah_E_Module_Already_LaunchedException)
            {
                int languageID;
                string moduleName, informationText;
                // The language ID returned through the out parameter is discarded; only the title
                // and text are shown.
                DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_Already_LaunchedException", out languageID, out moduleName, out informationText, _languageID);
                CustomMessageBox.Show(informationText, moduleName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Noah_E_Module_OfSameType_Already_LaunchedException)
            {
                int languageID;
                string moduleName, informationText;
                DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_OfSameType_Already_LaunchedException", out languageID, out moduleName, out informationText, _languageID);
                CustomMessageBox.Show(informationText, moduleName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            catch (Exception e)
            {
                log.Log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.LaunchAction {0}", e);
                // Any other failure is logged and the dialog stays open, because DialogResult is
                // not set.
                return;
            }
            // Reached after a successful launch or after one of the two already-launched messages;
            // setting DialogResult closes a window shown with ShowDialog.
            win.DialogResult = true;
        }

        private void OnCancelCommand(object obj)
        {
            Window win = obj as Window;
            // Closes a window shown with ShowDialog and reports the result false to the caller.
            win.DialogResult = false;
        }
    }
}
