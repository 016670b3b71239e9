/*
 * Holds one patient's record as plain settable properties with no validation or change
 * notification, so any value, null strings included, can be set. The report classes read it: every
 * report header prints the last and first name, patient number and birth date, and the patient
 * data print lists the address, telephone, e-mail, insurance, physician and referral fields.
 */
using System;

namespace BusinessSystemExternalControlsLibrary
{
    /// <summary>
    /// A patient as the client shows and edits it; PatientManager maps it to and from the server's Noah4Patient.
    /// </summary>
    public class Patient
    {
        public int ID { get; set; }
        public Guid PatientGUID { get; set; }
        public string PatientNo { get; set; }
        public short ActivePatient { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public short Gender { get; set; }
        /// <summary>
        /// Not nullable, so a patient whose birth date was never set holds DateTime.MinValue, and
        /// the report header prints that date.
        /// </summary>
        public DateTime BirthDate { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public DateTime CreateDate { get; set; }
        public int UserID { get; set; }
        public string Salutation { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string CreatedBy { get; set; }
        public string Title { get; set; }
        public string Province { get; set; }
        public string HomeTelephone { get; set; }
        public string WorkTelephone { get; set; }
        public string SSNumber { get; set; }
        public string EMail { get; set; }
        public string Insurance1 { get; set; }
        public string Insurance2 { get; set; }
        public string Referral { get; set; }
        public string Physician { get; set; }
        public string MobileTelephone { get; set; }
        public string Other1 { get; set; }
        public string Other2 { get; set; }
    }
}
