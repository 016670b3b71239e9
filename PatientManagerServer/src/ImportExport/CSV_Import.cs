using log4net;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualBasic.FileIO;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// CSV_Import to handle reading and inserting patients into NOAH db
    /// </summary>
    public class CSV_Import : IDisposable
    {
        static readonly char CSVSeparator = ',';
        static readonly string _UserId = "UserID";
        static readonly string _ZipCode = "ZipCode";
        static readonly string _Zip = "Zip";
        static readonly string _HomeTelephone = "HomeTelephone";
        static readonly string _HomePhone = "HomePhone";
        static readonly string _WorkTelephone = "WorkTelephone";
        static readonly string _WorkPhone = "WorkPhone";
        static readonly string _MobileTelephone = "MobileTelephone";
        static readonly string _MobilePhone = "MobilePhone";

        private readonly BusinessAPI _businessAPI;

        private bool _IsAutoNumbering= false;
        private string _FileName;
        private List<Tuple<int, string>> _ColumnsList;
        private FieldInfo[] _Noah4PatientFieldInfos; // get the fields in Noah4Patient class

        #region CTor
        /// <summary>
        /// CSV Import to read csv file and import into NOAH
        /// </summary>
        /// <param name="fileName">filename of file to read (as server side path)</param>
        /// <param name="businesAPI">BusinessAPI handle to Noah (must be initialized)</param>
        /// <param name="isAutoNumbering"></param>
        public CSV_Import(string fileName, BusinessAPI businesAPI, bool isAutoNumbering)
        {
            _IsAutoNumbering = isAutoNumbering;
            _businessAPI = businesAPI;
            _Noah4PatientFieldInfos = GetFieldInfoForPatientObj();
            _FileName = fileName;
        }
        #endregion
        #region Import
        /// <summary>
        /// Starts reading the file ans set it to a Noah4PatientDirectory
        /// </summary>
        /// <returns></returns>
        public List<Noah4PatientDirectory> readCSV()
        {
            List<Noah4PatientDirectory> noah4PD = null;
            List<Tuple<int, int, string>> valueList = null;// considered value, patient row, value
            try
            {
                parseCSV(ref valueList);
                if (valueList.Count == 0)
                {
                    return noah4PD;
                }

                noah4PD = new List<Noah4PatientDirectory>();
                noah4PD.Capacity = valueList.Count / (_Noah4PatientFieldInfos.Length - 3);// calculate the number of patients needed, patientguid and patientno and forceid are not part it

                // create a temp data storage with default values
                int row = valueList[0].Item2;
                Noah4PatientDirectory tmpData = null;
                tmpData = new Noah4PatientDirectory();
                tmpData.offset = 0;
                tmpData.forcedid = 0;
                tmpData.ImportOption = NativeImportOptions.New;

                foreach (var val in valueList)
                {
                    // check if the value is not part of the actual patient anymore, if so store it, create a new one and set the new value
                    if (val.Item2 == row)
                    {
                        SetFieldInNoah4Patient(ref tmpData, val);
                    }
                    else
                    {
                        // store the data
                        noah4PD.Add(tmpData);
                        // create a new one
                        tmpData = new Noah4PatientDirectory();
                        tmpData.offset = 0;
                        tmpData.forcedid = 0;
                        tmpData.ImportOption = NativeImportOptions.New;
                        //set the value
                        SetFieldInNoah4Patient(ref tmpData, val);
                        row = val.Item2;

                    }

                }
                // add the last one
                noah4PD.Add(tmpData);
            }
            catch (Exception)
            {
                throw;
            }
            return noah4PD;
        }

        /// <summary>
        /// Called when importing all data is done
        /// </summary>
        public void CSV_ImportFinalize(bool SendEventDone = true)
        {
            DatabaseCommandHandler(
                new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.SendNotificationToAll, Data = new Noah4Notification() { NotificationType = Noah4NotificationTypeEnum.UpdatePatientList } });
        }

        /// <summary>
        /// create a Noah4PatientDirectory object from a PatientSectionClientInfo object
        /// </summary>
        /// <param name="pd">PatientSectionClientInfo to convert</param>
        /// <param name="defCountryCode">default CountryCode (taken from MainIni)</param>
        /// <param name="defLanguageCode">default LanguageCode (taken from MainIni)</param>
        /// <param name="noah4Patient">A Patient which may be used to get informatino, e.g. UserId, Studyids, ...</param>
        /// <returns>converted Noah4PatientDirectory</returns>
        public Noah4PatientDirectory GetNoah4PatientFromPatientInfo(PatientSectionClientInfo pd, int defCountryCode, int defLanguageCode, Noah4Patient noah4Patient)
        {
            Noah4PatientDirectory retVal = new Noah4PatientDirectory()
            {
                offset = pd.FileOffset,
                forcedid = 0,
                ImportOption = NativeImportOptions.New
            };
            return retVal;
        }
        #endregion
        #region private fuction
        /// <summary>
        /// Set a value for the field to Noah4Patient
        /// </summary>
        /// <param name="noah4Patient">Noah4PatientDirectory to set field in</param>
        /// <param name="readValue">the tuple with value and column number</param>
        private void SetFieldInNoah4Patient(ref Noah4PatientDirectory noah4Patient, Tuple<int, int, string> readValue)
        {
            // activate patient by default
            noah4Patient.ActivePatient = 1;


            if (string.IsNullOrEmpty(readValue.Item3))// no need to save an empty value, return
            {
                return;
            }

            // GetColumnHeader, initialize the noah 4 patient fields based on data columns
            string fieldName = string.Empty;
            foreach (Tuple<int, string> tup in _ColumnsList)
            {
                // find the column name and other naming convention to fit the expectations of the NOAH import
                if (readValue.Item1 == tup.Item1)
                {
                    fieldName= tup.Item2;
                    if (fieldName == _ZipCode) { fieldName = _Zip; }
                    if (fieldName == _HomeTelephone) { fieldName =_HomePhone; }
                    if (fieldName == _WorkTelephone) { fieldName = _WorkPhone; }
                    if (fieldName == _MobileTelephone) { fieldName = _MobilePhone; }
                    break;// break after column was found
                }
            }

            if (!string.IsNullOrEmpty(fieldName))
            {
                try
                {
                    // get the FieldInfo based on name
                    var fieldInfo = typeof(Noah4PatientDirectory).GetField(fieldName);
                    var type = fieldInfo.FieldType;
                    // handle datatypes
                    switch (type.FullName)
                    {
                        // Guid
                        case "System.Guid":
                            Guid test = new Guid(readValue.Item3);
                            fieldInfo.SetValue(noah4Patient, test);
                            break;
                        // DateTime
                        case "System.DateTime":
                            DateTime date = DateTime.Parse(readValue.Item3, CultureInfo.CurrentCulture);
                            fieldInfo.SetValue(noah4Patient, date);
                            break;
                        // Int32
                        case "System.Int32":
                            Int32 int32 = 0;
                            if (Int32.TryParse(readValue.Item3, out int32))
                            {
                                fieldInfo.SetValue(noah4Patient, int32);
                                break;
                            }
                            if (fieldName == _UserId)
                            {
                                fieldInfo.SetValue(noah4Patient, GetIdFromUserInits(readValue.Item3));
                            }
                            break;
                        // Int16
                        case "System.Int16":
                            Int16 int16 = 0;
                            if (Int16.TryParse(readValue.Item3, out int16))
                            {
                                fieldInfo.SetValue(noah4Patient, int16);
                            }
                            break;
                        default:
                            fieldInfo.SetValue(noah4Patient, readValue.Item3);
                            break;
                    }
                }
                // do nothing but skip all exceptions  because this can happen when not all column headers are Noah4PatientDirectory fieldnames
                catch (ArgumentException)
                {
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Get the userID based on user initials
        /// </summary>
        /// <param name="initials">the Initials for the user</param>
        /// <returns>the userID</returns>
        private int GetIdFromUserInits(string initials)
        {
            object cmd = new Noah4SystemCommand()
            {
                Command = Noah4SystemCommandEnum.GetUserIdFromUserInitials,
                Data = initials
            };
            object retObj = DatabaseCommandHandler(cmd);
            return Convert.ToInt32(retObj);
        }


        /// <summary>
        /// Import Patients for sending to server thread
        /// </summary>
        /// <param name="pd"> Noah4PatientDirectory</param>
        public void ImportPatient(Noah4PatientDirectory pd)
        {
            Noah4Patient np = new Noah4Patient();
            string PatientNo = pd.ForceUseThisPatientNo ? pd.PatientNo : null; // is not auto generated so must be applied delibaretly after import so take a copy
            #region set fields for saving
            np.ActivePatient = pd.ActivePatient;
            np.Address1 = pd.Address1;
            np.Address2 = pd.Address2;
            np.Address3 = pd.Address3;
            np.BirthDate = pd.BirthDate;
            np.City = pd.City;
            np.Country = pd.Country;
            np.CreateDate = pd.CreateDate;
            np.CreatedBy = pd.CreatedBy;
            np.EMail = pd.EMail;
            np.FirstName = pd.FirstName;
            np.MiddleName = pd.MiddleName;
            np.LastName = pd.LastName;
            np.Gender = pd.Gender;
            np.HomePhone = pd.HomePhone;
            np.Insurance1 = pd.Insurance1;
            np.Insurance2 = pd.Insurance2;
            np.MobilePhone = pd.MobilePhone;
            np.Other1 = pd.Other1;
            np.Other2 = pd.Other2;
            np.PatientNo = pd.PatientNo;
            np.Physician = pd.Physician;
            np.Province = pd.Province;
            np.Referral = pd.Referral;
            np.Salutation = pd.Salutation;
            np.SSNumber = pd.SSNumber;
            np.Title = pd.Title;
            np.UserID = pd.UserID;
            np.WorkPhone = pd.WorkPhone;
            np.Zip = pd.Zip;
            #endregion
            #region overwrite patient comment - clear all data

            // handle existing patient based on import settings
            switch (pd.ImportOption)
            {
                case NativeImportOptions.Replace:
                    if (pd.forcedid != 0)
                    {
                        var cmd = new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.DeletePatient, SkipSendEvent=true, Data = pd.forcedid };
                        DatabaseCommandHandler(cmd);
                    }
                    break;
                case NativeImportOptions.New:
                    break;
                case NativeImportOptions.Merge:
                    break;
            }
            #endregion

            if (pd.ImportOption != NativeImportOptions.Merge)
            {
                np.ActivePatient = 1; // ensure import patient is not hidden
                if (np.PatientGUID == Guid.Empty)
                {
                    np.PatientGUID = Guid.NewGuid();
                }

                if (!_IsAutoNumbering && !String.IsNullOrWhiteSpace(PatientNo))
                {
                    np.PatientNo = PatientNo;
                }

                np.ID = (int)DatabaseCommandHandler(
                    new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent=true, Data = np });

                if (_IsAutoNumbering)
                {
                    var patno = np.ID.ToString("D7");
                    if(String.IsNullOrEmpty(np.PatientNo) || np.PatientNo != patno)
                    {
                        // if not yet set or different to expectation set the PatientNo as expected.
                        np.PatientNo = patno;
                        // save the changes to db
                        DatabaseCommandHandler(
                               new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent=true, Data = np });
                    }
                    
                }
            }

        }


        /// <summary>
        /// Database command runner
        /// </summary>
        /// <param name="cmd">Command object</param>
        /// <returns>result db query</returns>
        object DatabaseCommandHandler(object cmd)
        {
            if (_businessAPI != null)// is always assigned
            {
                object sender = cmd;
                _businessAPI.HandleNoahDataWrapper(ref sender);//sender is the result of hte query
                return sender;
            }
            return null;
        }

        /// <summary>
        ///  parse csv and fill the list with the column number, row number and value of each field
        /// </summary>
        /// <param name="valueList">list of column number, row number and value</param>
        public void parseCSV(ref List<Tuple<int, int, string>> valueList)
        {
            // initialize the object
            _ColumnsList = new List<Tuple<int, string>>();
            valueList = new List<Tuple<int, int, string>>();
           

            try
            {
                using (var sr = new TextFieldParser(_FileName) { Delimiters = new[] { CSVSeparator.ToString() }, TrimWhiteSpace = false })
                {
                    string[] columns;

                    int rowcounter = 0;// count the row number

                    while (!sr.EndOfData)
                    {

                        columns = sr.ReadFields();
                        // header line - store columns to get the column number for the value mapping =>  Tuple<column number, column name>
                        if (rowcounter == 0)
                        {
                            int i = 0;
                            foreach (var col in columns)
                            {
                                var tuple = new Tuple<int, string>(i, col);
                                _ColumnsList.Add(tuple);
                                i++;
                            }
                            rowcounter++;
                            continue;
                        }

                        // value line - store columne value with link to the column number to which the value belongs => Tuple<column, value>
                        int j = 0;
                        foreach (var col in columns)
                        {
                            var tuple = new Tuple<int, int, string>(j, rowcounter, col);
                            valueList.Add(tuple);
                            j++;
                        }
                        rowcounter++;
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Get Noah4Patient information for further handling
        /// </summary>
        /// <returns>fieldinfo for noah4patient object</returns>
        private FieldInfo[] GetFieldInfoForPatientObj()
        {
            FieldInfo[] fieldInfos = null;
            try
            {
                Type type = typeof(Noah4Patient);
                fieldInfos = type.GetFields();
            }
            catch (Exception)
            {
                throw;
            }
            return fieldInfos;
        }
        #endregion

        public void Dispose()
        {


        }
    }
}
