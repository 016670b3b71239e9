/*
 * Builds the patient banner's display values from a Patient and raises a close event when its
 * close command runs. Init copies the name, title and PIN directly. It maps the numeric gender
 * code to a localized resource string and derives the age in whole years from the birth date. Each
 * property setter raises PropertyChanged only when the value really changes, so bound views
 * refresh just the fields that differ between patients.
 */
using BusinessSystemExternalControlsLibrary.Controls;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.ViewModel.Helpers;
using Privevex.Noah.Common;
using log4net;
using System;
using System.Windows.Input;

namespace BusinessSystemExternalControlsLibrary.ViewModel
{
    public delegate void PatientBannerClose(object sender);

    public class PatientBannerControlViewModel : ViewModelBase
    {
        /// <summary>
        /// Created on first access by ClosePatientBannerCommand, then reused.
        /// </summary>
        private ICommand _closePatientBannerCommand;
        private string _lastName;
        private string _firstName;
        private string _title;
        private DateTime _dateOfBirth;
        private string _gender;
        private string _pin;
        private string _age;
        private bool _isClosePatientBannerVisible;
        /// <summary>
        /// Holds no patient data; Init writes it so a change notification goes out on every load.
        /// </summary>
        private string _dummyReload;

        /// <summary>
        /// Raised with this view model as sender when the close command runs.
        /// </summary>
        public event PatientBannerClose RaisePatientBannerCloseEvent;

        public ICommand ClosePatientBannerCommand
        {
            get
            {
                if (_closePatientBannerCommand == null)
                {
                    _closePatientBannerCommand = new DelegateCommand<object>(OnClosePatientBannerClick, false);
                }
                return _closePatientBannerCommand;
            }
        }

        public string DummyReload
        {
            get { return _dummyReload; }
            // Unlike the other setters, this one raises PropertyChanged even when the value is
            // unchanged, so each Init call notifies bindings on it.
            set { _dummyReload = value; OnPropertyChanged("DummyReload"); }
        }

        public string LastName
        {
            get { return _lastName; }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged("LastName");
                }
            }
        }

        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged("FirstName");
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }

        public DateTime DateOfBirth
        {
            get { return _dateOfBirth; }
            set
            {
                if (_dateOfBirth != value)
                {
                    _dateOfBirth = value;
                    OnPropertyChanged("DateOfBirth");
                }
            }
        }

        public string Gender
        {
            get { return _gender; }
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged("Gender");
                }
            }
        }

        public string PIN
        {
            get { return _pin; }
            set
            {
                if (_pin != value)
                {
                    _pin = value;
                    OnPropertyChanged("PIN");
                }
            }
        }

        public string Age
        {
            get { return _age; }
            set
            {
                if (_age != value)
                {
                    _age = value;
                    OnPropertyChanged("Age");
                }
            }
        }

        public bool IsClosePatientBannerVisible
        {
            get { return _isClosePatientBannerVisible; }
            set
            {
                if (_isClosePatientBannerVisible != value)
                {
                    _isClosePatientBannerVisible = value;
                    OnPropertyChanged("IsClosePatientBannerVisible");
                }
            }
        }

        public void Init(Patient patient)
        {
            // A null patient returns at once and leaves the banner showing the previous patient's
            // values.
            if (patient == null) { return; }
            FirstName = patient.FirstName;
            LastName = patient.LastName;
            Title = patient.Title;
            Gender = GetGender(patient.Gender);
            PIN = patient.SSNumber;

            DateOfBirth = patient.BirthDate;
            // DateTime.MinValue is treated as an unknown birth date, so Age becomes an empty
            // string and no age is computed.
            if (DateOfBirth != DateTime.MinValue)
            {
                Age = CalculateAge(patient.BirthDate).ToString();
            }
            else
                Age = "";
            // Assigned last so its notification fires after every other field has been updated.
            DummyReload = "test";
        }

        private void OnClosePatientBannerClick(object sender)
        {
            try
            {
                // Only raised when at least one handler is attached; an exception from a handler
                // is logged at Debug level and swallowed.
                if (RaisePatientBannerCloseEvent != null)
                    RaisePatientBannerCloseEvent(this);
            }
            catch (Exception e)
            {
                log.Log.Debug("BusinessSystemControlsLibrary.ViewModel.PatientBannerControlViewModel::OnClosePatientBannerClick()" + e);
            }
        }

        private string GetGender(short sex)
        {
            string theSex = string.Empty;

            // Code 1 gives the localized male text, 2 the localized female text, and 0 or any
            // other value gives an empty string.
            switch (sex)
            {
                case 0:
                    theSex = string.Empty;
                    break;

                case 1:
                    theSex = DefaultConfigurationData.GetEmbeddedResourceByName("fieldMale");
                    break;

                case 2:
                    theSex = DefaultConfigurationData.GetEmbeddedResourceByName("fieldFemale");
                    break;
            }
            return theSex;
        }

        private int CalculateAge(DateTime birthDate)
        {
            DateTime dateNow = DateTime.Today;

            // The year difference is lowered by one if this year's birthday has not come yet.
            // Example: a difference of 24, a birthday in month 6 on day 15, and today month 6 day
            // 14 gives 23.
            int age = dateNow.Year - birthDate.Year;
            if (dateNow.Month < birthDate.Month || (dateNow.Month == birthDate.Month && dateNow.Day < birthDate.Day))
            {
                age--;
            }
            return age;
        }
    }
}
