/*
 * Backs an about dialog that shows the client version and the details of the license passed to the
 * constructor. The constructor fills each display property once and prefixes each value with a
 * localized label from DefaultConfigurationData. Every setter raises change notification only when
 * the value actually differs. The numeric license type is turned into text through a fixed lookup
 * table. The version string is built from the parts of the client's file version. The OK command
 * closes the window passed as its parameter by setting its DialogResult to false.
 */
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using Privevex.Noah.BusinessAPI;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace BusinessSystemControlsLibrary.ViewModel
{
    public class AboutNoahWindowViewModel : ViewModelBase
    {
        private string _noahVersion;
        private string _name;
        private string _company;
        private string _serialNo;
        private string _licenseType;
        private string _daysLeft;
        /// <summary>
        /// Created on the first read of OkCommand and reused after that.
        /// </summary>
        private ICommand _okCommand;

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

        public string NoahVersion
        {
            get { return _noahVersion; }
            set
            {
                if (_noahVersion != value)
                {
                    _noahVersion = value;
                    OnPropertyChanged("NoahVersion");
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }

        public string Company
        {
            get { return _company; }
            set
            {
                if (_company != value)
                {
                    _company = value;
                    OnPropertyChanged("Company");
                }
            }
        }

        public string SerialNo
        {
            get { return _serialNo; }
            set
            {
                if (_serialNo != value)
                {
                    _serialNo = value;
                    OnPropertyChanged("SerialNo");
                }
            }
        }

        public string LicenseType
        {
            get { return _licenseType; }
            set
            {
                if (_licenseType != value)
                {
                    _licenseType = value;
                    OnPropertyChanged("LicenseType");
                }
            }
        }

        public string DaysLeft
        {
            get { return _daysLeft; }
            set
            {
                if (_daysLeft != value)
                {
                    _daysLeft = value;
                    OnPropertyChanged("DaysLeft");
                }
            }
        }

        /// <summary>
        /// Maps license type codes to the names shown in LicenseType. Codes 0–7 and 10–17 map to
        /// the same names pairwise, and 18 has its own entry. Codes not listed here, such as 8, 9
        /// or 19, yield null through GetLicenseType.
        /// </summary>
        private readonly Dictionary<long, string> _licenseTypeDict = new Dictionary<long, string>
        {
            {0, "Demo"},
            {1, "NOAHSystem"},
            {2, "NOAHEngine"},
            {3, "Research"},
            {4, "Sales"},
            {5, "Developer"},
            {6, "NOAHSystemENT"},
            {7, "NOAHEngineENT"},
            {10, "Demo"},
            {11, "NOAHSystem"},
            {12, "NOAHEngine"},
            {13, "Research"},
            {14, "Sales"},
            {15, "Developer"},
            {16, "NOAHSystemENT"},
            {17, "NOAHEngineENT"},
            {18, "NoahSystemLocalLock"}
        };

        public AboutNoahWindowViewModel(LicenseInfo licenseInfo)
        {
            NoahVersion = GetNoahVersion();
            // Each line joins a resource label to the license value with ": ". For example, first
            // name A and last name B give "<label>: A B".
            Name = string.Format("{0}: {1} {2}", DefaultConfigurationData.GetResourceByName("MiscRes:tbName"), licenseInfo.FirstName, licenseInfo.LastName);
            Company = string.Format("{0}: {1}", DefaultConfigurationData.GetResourceByName("MiscRes:tbCompany"), licenseInfo.Company);
            SerialNo = string.Format("{0}: {1}", DefaultConfigurationData.GetResourceByName("MiscRes:tbSerialNo"), licenseInfo.SerialNumber);
            LicenseType = string.Format("{0}: {1}", DefaultConfigurationData.GetResourceByName("MiscRes:tbLicenseType"), GetLicenseType(licenseInfo.LicenseType));
            // When DaysLeft is zero, the DaysLeft property stays null and the view gets no
            // days-left text. Any non-zero value, negative included, is shown.
            if(licenseInfo.DaysLeft != 0)
                DaysLeft = string.Format("{0}: {1}", DefaultConfigurationData.GetResourceByName("MiscRes:tbDaysLeft"), licenseInfo.DaysLeft);
        }

        private string GetNoahVersion()
        {
            NoahProperties noahProperties = BusinessAPI.GetNoahProperties();
            string noahVersion = DefaultConfigurationData.GetResourceByName("MiscRes:tbNoahVersion");
            // Joins the major, minor and build parts with dots, for example 4.2.1. The private
            // part is passed separately as the revision.
            string version = noahProperties.ClientVersion.FileMajorPart + "." + noahProperties.ClientVersion.FileMinorPart + "." + noahProperties.ClientVersion.FileBuildPart;
            string revision = noahProperties.ClientVersion.FilePrivatePart.ToString();
            // The resource string is used as the format pattern. Its {0} receives the dotted
            // version and its {1} the revision, so the resource decides the final layout.
            return string.Format(noahVersion, version, revision);
        }

        private string GetLicenseType(short licenseType)
        {
            string value;
            // For an unknown code, TryGetValue leaves value null, so the label is followed by
            // nothing instead of throwing. The short code is widened to long for the lookup.
            _licenseTypeDict.TryGetValue(licenseType, out value);
            return value;
        }

        private void OnOkCommand(object obj)
        {
            // The command parameter must be the dialog Window itself. Setting DialogResult closes
            // a window shown with ShowDialog.
            Window window = obj as Window;
            window.DialogResult = false;
        }
    }
}
