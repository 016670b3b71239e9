using System;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace CommonControlsLibrary.Model
{
    /// <summary>
    /// The patient that the patient fields' controls bind to, each control by its field's ID; the
    /// gender and active-patient radio buttons bind IsMale/IsFemale and IsActive/IsNotActive.
    /// </summary>
    public class BindablePatient : ViewModelBase
    {
        private bool _isAutomaticNumbering;
        // Held as an object (the picture's ImageSource), so that the class loads where WPF is missing (Mono).
        private object _image;

        /// <summary>
        /// True when the server numbers new patients itself, so that the patient number is not typed.
        /// </summary>
        public bool IsAutomaticNumbering
        {
            get { return _isAutomaticNumbering; }
            set
            {
                if (_isAutomaticNumbering != value)
                {
                    _isAutomaticNumbering = value;
                    OnPropertyChanged("IsAutomaticNumbering");
                }
            }
        }

        public bool IsMale { get; set; }
        public bool IsFemale { get; set; }
        public bool IsActive { get; set; }
        public bool IsNotActive { get; set; }

        public string PatientNo { get; set; }
        public DateTime CreateDate { get; set; }
        public string CreatedBy { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Salutation { get; set; }
        public string Title { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public string Province { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string HomeTelephone { get; set; }
        public string WorkTelephone { get; set; }
        public string MobileTelephone { get; set; }
        public string EMail { get; set; }
        public string SSNumber { get; set; }
        public string Physician { get; set; }
        public string Referral { get; set; }
        public string Insurance1 { get; set; }
        public string Insurance2 { get; set; }
        public string Other1 { get; set; }
        public string Other2 { get; set; }
        public string Comments { get; set; }

        /// <summary>All categories, those the patient is put in selected.</summary>
        public PatientCategory[] Category { get; set; }

        /// <summary>The patient's picture.</summary>
        public object Image
        {
            get { return _image; }
            set
            {
                _image = value;
                OnPropertyChanged("Image");
            }
        }
    }
}
