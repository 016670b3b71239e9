using System.Windows;

namespace BusinessSystemExternalControlsLibrary.Model
{
    /// <summary>
    /// The rights of the logged in user, for the views to bind to: a right that shows or hides a
    /// part of a view is a Visibility, the others are true or false.
    /// </summary>
    public class BindableUserRights : ViewModelBase
    {
        private bool _setUserPassword;
        private bool _impExpNativeNoahFormat;
        private bool _impExpOtherFormat;
        private bool _viewNoahRelatedActions;
        private Visibility _deleteData = Visibility.Collapsed;
        private Visibility _printClientDemographicData = Visibility.Collapsed;
        private Visibility _printNoahRelatedActions = Visibility.Collapsed;
        private Visibility _instUInstModules = Visibility.Collapsed;
        private Visibility _dBAdm = Visibility.Collapsed;
        private Visibility _setupClientDemographicData = Visibility.Collapsed;
        private Visibility _viewActivityLogFile = Visibility.Collapsed;

        public bool SetUserPassword
        {
            get { return _setUserPassword; }
            set
            {
                if (_setUserPassword != value)
                {
                    _setUserPassword = value;
                    OnPropertyChanged("SetUserPassword");
                }
            }
        }

        public bool ImpExpNativeNoahFormat
        {
            get { return _impExpNativeNoahFormat; }
            set
            {
                if (_impExpNativeNoahFormat != value)
                {
                    _impExpNativeNoahFormat = value;
                    OnPropertyChanged("ImpExpNativeNoahFormat");
                }
            }
        }

        public bool ImpExpOtherFormat
        {
            get { return _impExpOtherFormat; }
            set
            {
                if (_impExpOtherFormat != value)
                {
                    _impExpOtherFormat = value;
                    OnPropertyChanged("ImpExpOtherFormat");
                }
            }
        }

        public bool ViewNoahRelatedActions
        {
            get { return _viewNoahRelatedActions; }
            set
            {
                if (_viewNoahRelatedActions != value)
                {
                    _viewNoahRelatedActions = value;
                    OnPropertyChanged("ViewNoahRelatedActions");
                }
            }
        }

        public Visibility DeleteData
        {
            get { return _deleteData; }
            set
            {
                if (_deleteData != value)
                {
                    _deleteData = value;
                    OnPropertyChanged("DeleteData");
                }
            }
        }

        public Visibility PrintClientDemographicData
        {
            get { return _printClientDemographicData; }
            set
            {
                if (_printClientDemographicData != value)
                {
                    _printClientDemographicData = value;
                    OnPropertyChanged("PrintClientDemographicData");
                }
            }
        }

        public Visibility PrintNoahRelatedActions
        {
            get { return _printNoahRelatedActions; }
            set
            {
                if (_printNoahRelatedActions != value)
                {
                    _printNoahRelatedActions = value;
                    OnPropertyChanged("PrintNoahRelatedActions");
                }
            }
        }

        public Visibility InstUInstModules
        {
            get { return _instUInstModules; }
            set
            {
                if (_instUInstModules != value)
                {
                    _instUInstModules = value;
                    OnPropertyChanged("InstUInstModules");
                }
            }
        }

        public Visibility DBAdm
        {
            get { return _dBAdm; }
            set
            {
                if (_dBAdm != value)
                {
                    _dBAdm = value;
                    OnPropertyChanged("DBAdm");
                }
            }
        }

        public Visibility SetupClientDemographicData
        {
            get { return _setupClientDemographicData; }
            set
            {
                if (_setupClientDemographicData != value)
                {
                    _setupClientDemographicData = value;
                    OnPropertyChanged("SetupClientDemographicData");
                }
            }
        }

        public Visibility ViewActivityLogFile
        {
            get { return _viewActivityLogFile; }
            set
            {
                if (_viewActivityLogFile != value)
                {
                    _viewActivityLogFile = value;
                    OnPropertyChanged("ViewActivityLogFile");
                }
            }
        }
    }
}
