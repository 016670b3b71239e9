using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary;
using CommonControlsLibrary.Controls;

namespace UserManager
{
    /// <summary>
    /// The server profiles of this client, from its business system settings, for the server
    /// profile editor: the chosen profile's name, server, port and login system are edited in the
    /// fields, which also add a new profile; the server is typed or found with the server locator.
    /// </summary>
    public class ServerProfilesControlViewModel : ViewModelBase
    {
        private readonly BusinessSystemSettings _businessSystemSettings;
        private List<ServerProfile> _serverProfiles;
        private ServerProfile _selectedServerProfile;
        private string _profileName;
        private string _serverName;
        private string _portNo;
        private bool _isLoginSystemEnabled;
        private ICommand _addCommand;
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _findServerCommand;

        public ServerProfilesControlViewModel()
            : this(new BusinessSystemSettings())
        {
        }

        public ServerProfilesControlViewModel(BusinessSystemSettings businessSystemSettings)
        {
            _businessSystemSettings = businessSystemSettings;
            ServerProfiles = _businessSystemSettings.GetServerProfiles();
        }

        public List<ServerProfile> ServerProfiles
        {
            get { return _serverProfiles; }
            private set
            {
                _serverProfiles = value;
                OnPropertyChanged("ServerProfiles");
            }
        }

        /// <summary>The profile chosen in the list; its values are copied into the fields.</summary>
        public ServerProfile SelectedServerProfile
        {
            get { return _selectedServerProfile; }
            set
            {
                _selectedServerProfile = value;
                OnPropertyChanged("SelectedServerProfile");
                if (value != null)
                {
                    ProfileName = value.ProfileName;
                    ServerName = value.ServerName;
                    PortNo = value.PortNo;
                    IsLoginSystemEnabled = value.IsLoginSystemEnabled;
                }
            }
        }

        public string ProfileName
        {
            get { return _profileName; }
            set
            {
                _profileName = value;
                OnPropertyChanged("ProfileName");
            }
        }

        public string ServerName
        {
            get { return _serverName; }
            set
            {
                _serverName = value;
                OnPropertyChanged("ServerName");
            }
        }

        public string PortNo
        {
            get { return _portNo; }
            set
            {
                _portNo = value;
                OnPropertyChanged("PortNo");
            }
        }

        public bool IsLoginSystemEnabled
        {
            get { return _isLoginSystemEnabled; }
            set
            {
                _isLoginSystemEnabled = value;
                OnPropertyChanged("IsLoginSystemEnabled");
            }
        }

        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                    _addCommand = new DelegateCommand<object>(OnAddCommand);
                return _addCommand;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new DelegateCommand<object>(OnSaveCommand);
                return _saveCommand;
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                    _deleteCommand = new DelegateCommand<object>(OnDeleteCommand);
                return _deleteCommand;
            }
        }

        public ICommand FindServerCommand
        {
            get
            {
                if (_findServerCommand == null)
                    _findServerCommand = new DelegateCommand<object>(OnFindServerCommand);
                return _findServerCommand;
            }
        }

        // The settings take the port after the server's name, "server:port"; an empty port clears it.
        private string ServerAddress
        {
            get { return ServerName + ":" + PortNo; }
        }

        /// <summary>Adds the profile of the fields; a profile of that name already there is updated, as the configuration wizard does.</summary>
        private void OnAddCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(ProfileName))
                return;

            if (_businessSystemSettings.IsProfileAlreadyExists(ProfileName))
            {
                _businessSystemSettings.UpdateServerProfile(ProfileName, ProfileName, ServerAddress, null, IsLoginSystemEnabled);
            }
            else
            {
                _businessSystemSettings.AddServerProfile(ProfileName, ServerAddress, false, IsLoginSystemEnabled);
            }
            ServerProfiles = _businessSystemSettings.GetServerProfiles();
        }

        /// <summary>Writes the fields into the chosen profile.</summary>
        private void OnSaveCommand(object obj)
        {
            if (SelectedServerProfile == null || string.IsNullOrWhiteSpace(ProfileName))
                return;

            _businessSystemSettings.UpdateServerProfile(SelectedServerProfile.ProfileName, ProfileName, ServerAddress, null, IsLoginSystemEnabled);
            ServerProfiles = _businessSystemSettings.GetServerProfiles();
        }

        /// <summary>Deletes the chosen profile; the last one stays, since the login needs a profile.</summary>
        private void OnDeleteCommand(object obj)
        {
            if (SelectedServerProfile == null || ServerProfiles.Count <= 1)
                return;

            _businessSystemSettings.DeleteServerProfile(SelectedServerProfile.ProfileName);
            ServerProfiles = _businessSystemSettings.GetServerProfiles();
        }

        /// <summary>
        /// Shows the server locator, which finds the Noah servers of the network; the server it
        /// selects comes back in ServerProperty.ServerName (unchanged when it is cancelled).
        /// </summary>
        private void OnFindServerCommand(object obj)
        {
            ServerProperty.ServerName = ServerName;
            Window window = new Window { Title = "Noah 4", Content = new ServerLocator(), Width = 420, Height = 320, Owner = obj as Window, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            window.ShowDialog();
            ServerName = ServerProperty.ServerName;
        }
    }
}
