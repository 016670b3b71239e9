/*
 * Holds the configuration wizard's choices as change-notifying properties for two-way binding. The
 * constructor fills the language and region lists once from LanguageSettings, with regions also
 * held as Language objects. Every setter raises PropertyChanged only when the value really
 * changes. The three installation flags are separate booleans: setting one does not clear the
 * others, and nothing here checks the server name.
 */
using BusinessSystemExternalControlsLibrary;
using CommonControlsLibrary.Model;
using System.Collections.Generic;

namespace BusinessSystemControlsLibrary.ViewModel
{
    /// <summary>
    /// The choices of the configuration wizard: language, region, the kind of installation
    /// (stand-alone, remote server, local or remote server), the server's name and internet updates.
    /// </summary>
    public class NoahConfigurationWizardViewModel : ViewModelBase
    {
        /// <summary>
        /// Until the view sets them, both selections are null and every flag is false.
        /// </summary>
        private Language _selectedLanguage;
        private Language _selectedRegion;
        private bool _isStandalone;
        private bool _isRemoteNoahServer;
        private bool _isLocalOrRemoteNoahServer;
        private string _noahServerName;
        private bool _useInternetUpdate;
        private bool _useInternetUpdateServer;

        /// <summary>
        /// Both lists are read once. Regions come from GetAllRegions, not from the Languages list.
        /// </summary>
        public NoahConfigurationWizardViewModel(LanguageSettings languageSettings)
        {
            Languages = languageSettings.Languages;
            Regions = languageSettings.GetAllRegions();
        }

        public List<Language> Languages { get; private set; }

        public List<Language> Regions { get; private set; }

        public Language SelectedLanguage
        {
            get { return _selectedLanguage; }
            set
            {
                // Compared by reference, so assigning a different Language object with the same
                // content still notifies.
                if (_selectedLanguage != value)
                {
                    _selectedLanguage = value;
                    OnPropertyChanged("SelectedLanguage");
                }
            }
        }

        public Language SelectedRegion
        {
            get { return _selectedRegion; }
            set
            {
                if (_selectedRegion != value)
                {
                    _selectedRegion = value;
                    OnPropertyChanged("SelectedRegion");
                }
            }
        }

        /// <summary>
        /// Independent of IsRemoteNoahServer and IsLocalOrRemoteNoahServer, so all three can be
        /// true at once if the view allows it.
        /// </summary>
        public bool IsStandalone
        {
            get { return _isStandalone; }
            set
            {
                if (_isStandalone != value)
                {
                    _isStandalone = value;
                    OnPropertyChanged("IsStandalone");
                }
            }
        }

        public bool IsRemoteNoahServer
        {
            get { return _isRemoteNoahServer; }
            set
            {
                if (_isRemoteNoahServer != value)
                {
                    _isRemoteNoahServer = value;
                    OnPropertyChanged("IsRemoteNoahServer");
                }
            }
        }

        public bool IsLocalOrRemoteNoahServer
        {
            get { return _isLocalOrRemoteNoahServer; }
            set
            {
                if (_isLocalOrRemoteNoahServer != value)
                {
                    _isLocalOrRemoteNoahServer = value;
                    OnPropertyChanged("IsLocalOrRemoteNoahServer");
                }
            }
        }

        public string NoahServerName
        {
            get { return _noahServerName; }
            set
            {
                // String inequality in C# compares text, so assigning equal text in a new string
                // raises nothing.
                if (_noahServerName != value)
                {
                    _noahServerName = value;
                    OnPropertyChanged("NoahServerName");
                }
            }
        }

        /// <summary>
        /// Stored separately from UseInternetUpdateServer; neither setter changes the other.
        /// </summary>
        public bool UseInternetUpdate
        {
            get { return _useInternetUpdate; }
            set
            {
                if (_useInternetUpdate != value)
                {
                    _useInternetUpdate = value;
                    OnPropertyChanged("UseInternetUpdate");
                }
            }
        }

        public bool UseInternetUpdateServer
        {
            get { return _useInternetUpdateServer; }
            set
            {
                if (_useInternetUpdateServer != value)
                {
                    _useInternetUpdateServer = value;
                    OnPropertyChanged("UseInternetUpdateServer");
                }
            }
        }
    }
}
