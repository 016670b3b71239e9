/*
 * Backs the main window's menu bar. The owner assigns the menu commands through the public setters
 * and keeps the print-enable and archived-actions flags up to date. The view model builds the
 * About and administrator e-mail commands itself, on first read. It marks the checked language by
 * comparing each Language's ID with the business API's current LanguageID. Both window commands
 * open modal dialogs and log any exception instead of letting it escape.
 */
using BusinessSystemControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Model;
using CommonControlsLibrary.Model;
using Privevex.Noah.BusinessAPI;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace BusinessSystemControlsLibrary.ViewModel
{
    /// <summary>
    /// The main window's menu bar. The main window hands in the commands of its patient, view,
    /// print and setup menus; the menu bar itself offers the languages and opens the About and
    /// administrator e-mail windows.
    /// </summary>
    public class MenuBarControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Read by the language check and by both dialogs. If it is null, SetLanguageMenuAsSelected
        /// throws as soon as Languages has an entry.
        /// </summary>
        private readonly BusinessAPI _businessAPI;
        private ViewProperties _view;
        private bool _isPatientDataPrintEnabled;
        private bool _isPatientReportOneEnabled;
        private bool _isPatientReportTwoEnabled;
        private bool _isPatientReportSpeechEnabled;
        private bool _isShowArchivedActionsChecked;
        private ICommand _menuAboutCommand;
        private ICommand _menuAdminEmailCommand;

        /// <summary>
        /// Languages is the same list that languageSettings holds, so setting IsChecked changes
        /// those Language objects wherever they are shown. A null languageSettings throws here.
        /// </summary>
        public MenuBarControlViewModel(BusinessAPI businessAPI, LanguageSettings languageSettings, BindableUserRights noahUserRights)
        {
            _businessAPI = businessAPI;
            NoahUserRights = noahUserRights;
            Languages = languageSettings.Languages;
            SetLanguageMenuAsSelected();
        }

        public BindableUserRights NoahUserRights { get; private set; }

        public List<Language> Languages { get; private set; }

        public ViewProperties View
        {
            get { return _view; }
            set
            {
                // Notifies only when a different instance is assigned, because the comparison is
                // by reference.
                if (_view != value)
                {
                    _view = value;
                    OnPropertyChanged("View");
                }
            }
        }

        /// <summary>
        /// These are plain auto-properties and raise no change notification. Assign them before the
        /// view binds, because replacing one later does not update bindings that have already read
        /// it.
        /// </summary>
        public ICommand MenuAddPatientCommand { get; set; }
        public ICommand MenuEditPatientCommand { get; set; }
        public ICommand MenuDeletePatientCommand { get; set; }
        public ICommand MenuImportPatientsCommand { get; set; }
        public ICommand MenuExportPatientsCommand { get; set; }
        public ICommand MenuConfigModuleBarCommand { get; set; }
        public ICommand MenuPatientDataSetupCommand { get; set; }
        public ICommand MenuCustomReportText { get; set; }
        public ICommand MenuLanguageChangedCommand { get; set; }
        public ICommand MenuMixedViewCommand { get; set; }
        public ICommand MenuListViewCommand { get; set; }
        public ICommand MenuDetailViewCommand { get; set; }
        public ICommand MenuNoahConfigWizardCommand { get; set; }
        public ICommand MenuShowArchivedActionsCommand { get; set; }
        public ICommand MenuPrintPatientReportBineuralCommand { get; set; }
        public ICommand MenuPrintPatientReportSeparateCommand { get; set; }
        public ICommand MenuPrintPatientReportSpeechCommand { get; set; }
        public ICommand MenuPrintPatientDataCommand { get; set; }

        /// <summary>
        /// Created on the first read and then reused, so every binding gets the same command
        /// instance.
        /// </summary>
        public ICommand MenuAboutCommand
        {
            get
            {
                if (_menuAboutCommand == null)
                {
                    _menuAboutCommand = new DelegateCommand<object>(OnMenuAboutCommand, false);
                }
                return _menuAboutCommand;
            }
        }

        public ICommand MenuAdminEmailCommand
        {
            get
            {
                if (_menuAdminEmailCommand == null)
                {
                    _menuAdminEmailCommand = new DelegateCommand<object>(OnMenuAdminEmailCommand, false);
                }
                return _menuAdminEmailCommand;
            }
        }

        /// <summary>
        /// Like the other flags below, this notifies only on a real change, so setting the same
        /// value again is harmless.
        /// </summary>
        public bool IsPatientDataPrintEnabled
        {
            get { return _isPatientDataPrintEnabled; }
            set
            {
                if (_isPatientDataPrintEnabled != value)
                {
                    _isPatientDataPrintEnabled = value;
                    OnPropertyChanged("IsPatientDataPrintEnabled");
                }
            }
        }

        public bool IsPatientReportOneEnabled
        {
            get { return _isPatientReportOneEnabled; }
            set
            {
                if (_isPatientReportOneEnabled != value)
                {
                    _isPatientReportOneEnabled = value;
                    OnPropertyChanged("IsPatientReportOneEnabled");
                }
            }
        }

        public bool IsPatientReportTwoEnabled
        {
            get { return _isPatientReportTwoEnabled; }
            set
            {
                if (_isPatientReportTwoEnabled != value)
                {
                    _isPatientReportTwoEnabled = value;
                    OnPropertyChanged("IsPatientReportTwoEnabled");
                }
            }
        }

        public bool IsPatientReportSpeechEnabled
        {
            get { return _isPatientReportSpeechEnabled; }
            set
            {
                if (_isPatientReportSpeechEnabled != value)
                {
                    _isPatientReportSpeechEnabled = value;
                    OnPropertyChanged("IsPatientReportSpeechEnabled");
                }
            }
        }

        /// <summary>
        /// Only stores the check mark and raises a notification. Showing archived actions happens
        /// through MenuShowArchivedActionsCommand, not through this setter.
        /// </summary>
        public bool IsShowArchivedActionsChecked
        {
            get { return _isShowArchivedActionsChecked; }
            set
            {
                if (_isShowArchivedActionsChecked != value)
                {
                    _isShowArchivedActionsChecked = value;
                    OnPropertyChanged("IsShowArchivedActionsChecked");
                }
            }
        }

        /// <summary>Checks the language that the business server uses now, and no other.</summary>
        public void SetLanguageMenuAsSelected()
        {
            // Reads LanguageID each time it runs, so calling it again after a language change
            // moves the check. If no ID matches, every language ends up unchecked. If IDs repeat,
            // each match is checked.
            foreach (Language language in Languages)
            {
                language.IsChecked = language.ID == _businessAPI.LanguageID;
            }
        }

        private void OnMenuAboutCommand(object obj)
        {
            try
            {
                // ShowDialog blocks until the window closes. The license information is read once,
                // when the dialog opens.
                AboutNoahWindow window = new AboutNoahWindow();
                window.DataContext = new AboutNoahWindowViewModel(_businessAPI.LicenseInfo);
                window.ShowDialog();
            }
            catch (Exception e)
            {
                // Any failure while building or showing the window is logged and swallowed, so the
                // menu stays usable.
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.MenuBarControlViewModel.OnMenuAboutCommand(): " + e);
            }
        }

        private void OnMenuAdminEmailCommand(object obj)
        {
            try
            {
                AdminEmailWindow window = new AdminEmailWindow();
                // This dialog receives the whole business API, not only one value from it.
                window.DataContext = new AdminEmailWindowViewModel(_businessAPI);
                window.ShowDialog();
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.MenuBarControlViewModel.OnMenuAdminEmailCommand(): " + e);
            }
        }
    }
}
