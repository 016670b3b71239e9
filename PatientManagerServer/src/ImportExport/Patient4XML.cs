/*
 * Holds a copy of one Noah4Patient's fields, plus an initially empty list of actions and a fixed
 * list of property names. String getters never return null: each turns a missing value into an
 * empty string, while setters store whatever they receive, null included. Value-type members pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;

using NoahSystemCS_SharedLib;
using Privevex.Noah.ShareLib.Xml;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// The only constructor takes a Noah4Patient, so every instance starts as a field-by-field copy
    /// of one patient.
    /// </summary>
    class Patient4XML
    {
        /// <summary>
        /// The backing fields mirror the Noah4Patient members one to one. String fields may hold
        /// null, because null is only mapped to empty in the getters.
        /// </summary>
        private int _PatientId;
        private short _ActivePatient;
        private Guid _PatientGUID;
        private string _PatientNo;
        private string _FirstName;
        private string _LastName;
        private string _MiddleName;
        private short _Gender;
        private DateTime _BirthDate;
        private string _Address1;
        private string _Address2;
        private string _Address3;
        private DateTime _CreateDate;
        private int _UserID;
        private string _Salutation;
        private string _Zip;
        private string _City;
        private string _CreatedBy;
        private string _Title;
        private string _Province;
        private string _Country;
        private string _HomePhone;
        private string _WorkPhone;
        private string _SSNumber;
        private string _EMail;
        private string _Insurance1;
        private string _Other1;
        private string _Insurance2;
        private string _Other2;
        private string _Referral;
        private string _Physician;
        private string _MobilePhone;
        /// <summary>
        /// Starts as an empty list so that callers can add actions without creating one; the
        /// constructor never fills it.
        /// </summary>
        private List<Action4XML> _ActionCollection = new List<Action4XML>();
        /// <summary>
        /// Property names kept as plain strings in a fixed order. They are not derived from the
        /// class, so renaming or adding a property needs a matching edit here. The list also names
        /// PatientGroup, which has no field in this class.
        /// </summary>
        private List<string> propertyInfos = new List<string> { "ID","ActivePatient","PatientGUID","PatientNo","FirstName"
                    ,"LastName","MiddleName","Gender","BirthDate","Address1","Address2","Address3","CreateDate","UserID",
                    "Salutation","Zip","City","CreatedBy","Title","Province","Country","HomePhone","WorkPhone","SSNumber",
                    "EMail","PatientGroup","Insurance1","Insurance2","Other1","Referral","Physician","MobilePhone","Other2"};

        /// <summary>
        /// Copies each field from the source patient; a null patient throws NullReferenceException
        /// on the first assignment. Null strings are copied as null and only become empty when read
        /// back.
        /// </summary>
        public Patient4XML(Noah4Patient patient) {
            this.ID = patient.ID;
            this.ActivePatient = patient.ActivePatient;
            this.PatientGUID = patient.PatientGUID;
            this.PatientNo = patient.PatientNo;
            this.FirstName = patient.FirstName;
            this.LastName = patient.LastName;
            this.MiddleName = patient.MiddleName;
            this.Gender = patient.Gender;
            this.BirthDate = patient.BirthDate;
            this.Address1 = patient.Address1;
            this.Address2 = patient.Address2;
            this.Address3 = patient.Address3;
            this.CreateDate = patient.CreateDate;
            this.UserID = patient.UserID;
            this.Salutation = patient.Salutation;
            this.Zip = patient.Zip;
            this.City = patient.City;
            this.CreatedBy = patient.CreatedBy;
            this.Title = patient.Title;
            this.Province = patient.Province;
            this.Country = patient.Country;
            this.HomePhone = patient.HomePhone;
            this.WorkPhone = patient.WorkPhone;
            this.SSNumber = patient.SSNumber;
            this.EMail =patient.EMail;
            this.Insurance1 = patient.Insurance1;
            this.Insurance2 = patient.Insurance2;
            this.Referral = patient.Referral;
            this.Physician = patient.Physician;
            this.MobilePhone = patient.MobilePhone;
            this.Other1 = patient.Other1;
            this.Other2 = patient.Other2;
        }

        public List<Action4XML> ActionsCollection
        {
            // The setter replaces the whole list, so a null assigned here is returned as null,
            // unlike the string properties.
            get { return _ActionCollection; }
            set { _ActionCollection = value; }
        }

        public int ID
        {
            // Copied from patient.ID with no range or sign check.
            get { return _PatientId; }
            set { _PatientId = value; }
        }
        public short ActivePatient
        {
            get { return _ActivePatient; }
            set { _ActivePatient = value; }
        }

        public Guid PatientGUID
        {
            // Copied as the Guid value; an empty Guid is kept as it is.
            get { return _PatientGUID; }
            set { _PatientGUID = value; }
        }

        /// <summary>
        /// Setting up the property patientNo
        /// </summary>
        public string PatientNo
        {
            // Example: a patient whose PatientNo is null reads back as "", so callers can
            // concatenate it or take its Length without a null check.
            get { if (_PatientNo != null) { return _PatientNo; } return string.Empty; }
            set { _PatientNo = value; }
        }

        /// <summary>
        /// Setting up the property firstName
        /// </summary>
        public string FirstName
        {
            // Only null maps to empty; an empty or whitespace-only name comes back unchanged.
            get { if (_FirstName != null) { return _FirstName; } return string.Empty; }

            set { _FirstName = value; }
        }

        /// <summary>
        /// Setting up the property lastName
        /// </summary>
        public string LastName
        {
            get { if (_LastName != null) { return _LastName; } return string.Empty; }

            set { _LastName = value; }
        }

        /// <summary>
        /// Setting up the property middleName
        /// </summary>
        public string MiddleName
        {
            get { if (_MiddleName != null) { return _MiddleName; } return string.Empty; }

            set { _MiddleName = value; }
        }

        /// <summary>
        /// Setting up the property gender
        /// </summary>
        public short Gender
        {
            // A value type with no substitution; the short taken from the source is returned as
            // is.
            get { return _Gender; }
            set { _Gender = value; }
        }

        /// <summary>
        /// Setting up the property byrthDate
        /// </summary>
        public DateTime BirthDate
        {
            // A DateTime cannot be null, so whatever value the source held is returned, with no
            // mapping done here.
            get { return _BirthDate; }
            set { _BirthDate = value; }
        }


        /// <summary>
        /// Setting up the property address1
        /// </summary>
        public string Address1
        {
            // Each of the three address getters applies the null-to-empty rule on its own.
            get { if (_Address1 != null) { return _Address1; } return string.Empty; }
            set { _Address1 = value; }
        }

        /// <summary>
        /// Setting up the property address2
        /// </summary>
        public string Address2
        {
            get { if (_Address2 != null) { return _Address2; } return string.Empty; }
            set { _Address2 = value; }
        }

        /// <summary>
        /// Setting up the property address3
        /// </summary>
        public string Address3
        {
            get { if (_Address3 != null) { return _Address3; } return string.Empty; }
            set { _Address3 = value; }
        }

        /// <summary>
        /// Setting up the property createDate
        /// </summary>
        public DateTime CreateDate
        {
            // Passed through like BirthDate; no mapping or validation happens here.
            get { return _CreateDate; }
            set { _CreateDate = value; }
        }

        /// <summary>
        /// Setting up the property userId
        /// </summary>
        public int UserID
        {
            // Stores the raw user ID; no user lookup happens in this class.
            get { return _UserID; }
            set { _UserID = value; }
        }

        /// <summary>
        /// Setting up the property salutation
        /// </summary>
        public string Salutation
        {
            get { if (_Salutation != null) { return _Salutation; } return string.Empty; }
            set { _Salutation = value; }
        }

        /// <summary>
        /// Setting up the property zip
        /// </summary>
        public string Zip
        {
            get { if (_Zip != null) { return _Zip; } return string.Empty; }
            set { _Zip = value; }
        }

        /// <summary>
        /// Setting up the property city
        /// </summary>
        public string City
        {
            get { if (_City != null) { return _City; } return string.Empty; }
            set { _City = value; }
        }

        /// <summary>
        /// Setting up the property createdBy
        /// </summary>
        public string CreatedBy
        {
            // Copied from the source patient's CreatedBy; a null value reads back as "".
            get { if (_CreatedBy != null) { return _CreatedBy; } return string.Empty; }
            set { _CreatedBy = value; }
        }

        /// <summary>
        /// Setting up the property title
        /// </summary>
        public string Title
        {
            get { if (_Title != null) { return _Title; } return string.Empty; }
            set { _Title = value; }
        }

        /// <summary>
        /// Setting up the property province
        /// </summary>
        public string Province
        {
            get { if (_Province != null) { return _Province; } return string.Empty; }
            set { _Province = value; }
        }

        /// <summary>
        /// Setting up the property country
        /// </summary>
        public string Country
        {
            get { if (_Country != null) { return _Country; } return string.Empty; }
            set { _Country = value; }
        }

        /// <summary>
        /// Setting up the property homePhone
        /// </summary>
        public string HomePhone
        {
            get { if (_HomePhone != null) { return _HomePhone; } return string.Empty; }
            set { _HomePhone = value; }
        }

        /// <summary>
        /// Setting up the property workPhone
        /// </summary>
        public string WorkPhone
        {
            get { if (_WorkPhone != null) { return _WorkPhone; } return string.Empty; }
            set { _WorkPhone = value; }
        }

        /// <summary>
        /// Setting up the property sSNumber
        /// </summary>
        public string SSNumber
        {
            // Like the other string getters: null is returned as "" and every other value is
            // unchanged.
            get { if (_SSNumber != null) { return _SSNumber; } return string.Empty; }
            set { _SSNumber = value; }
        }

        /// <summary>
        /// Setting up the property eMail
        /// </summary>
        public string EMail
        {
            // The address is stored and returned without any format check.
            get { if (_EMail != null) { return _EMail; } return string.Empty; }
            set { _EMail = value; }
        }

        /// <summary>
        /// Setting up the property insurance1
        /// </summary>
        public string Insurance1
        {
            get { if (_Insurance1 != null) { return _Insurance1; } return string.Empty; }
            set { _Insurance1 = value; }
        }

        /// <summary>
        /// Setting up the property insurance2
        /// </summary>
        public string Insurance2
        {
            get { if (_Insurance2 != null) { return _Insurance2; } return string.Empty; }
            set { _Insurance2 = value; }
        }

        /// <summary>
        /// Setting up the property referral
        /// </summary>
        public string Referral
        {
            get { if (_Referral != null) { return _Referral; } return string.Empty; }
            set { _Referral = value; }
        }

        /// <summary>
        /// Setting up the property physician
        /// </summary>
        public string Physician
        {
            get { if (_Physician != null) { return _Physician; } return string.Empty; }
            set { _Physician = value; }
        }

        /// <summary>
        /// Setting up the property other1
        /// </summary>
        public string Other1
        {
            get { if (_Other1 != null) { return _Other1; } return string.Empty; }
            set { _Other1 = value; }
        }

        /// <summary>
        /// Setting up the property other2
        /// </summary>
        public string Other2
        {
            // Other2 is copied last in the constructor, but the order of assignments has no effect
            // on the values.
            get { if (_Other2 != null) { return _Other2; } return string.Empty; }
            set { _Other2 = value; }
        }

        /// <summary>
        /// Setting up the property MobilePhone
        /// </summary>
        public string MobilePhone
        {
            get { if (_MobilePhone != null) { return _MobilePhone; } return string.Empty; }
            set { _MobilePhone = value; }
        }

        public List<string> Properties
        {
            // Returns the same list instance every time, so a caller that adds or removes names
            // changes the list for every later reader of this object.
            get { return propertyInfos; }
        
        }
    }
}
