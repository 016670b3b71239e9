/*
 * Writes Noah patient records to a comma-separated text file, one line per patient. A caller
 * builds it with a BusinessAPI, calls CSV_Initialize to open the file and optionally write a
 * header, calls ExportPatient once per patient id, and then calls CSV_Finalize or Dispose to close
 * the writer. ExportPatient fetches each patient through the BusinessAPI command wrapper and walks
 * the shared _PatientColumns list in order. It formats each value through the AddColumnValue
 * overloads, which quote values in RFC 4180 style. The same column list drives both the header and
 * the rows, so the two stay aligned only if the list is not changed between initialization and
 * export.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Holds one open StreamWriter between CSV_Initialize and CSV_Finalize or Dispose, and keeps a
    /// per-instance cache of user initials.
    /// </summary>
    public class CSV_Export : IDisposable
    {
        /// <summary>
        /// Used both to join fields and to test whether a value must be quoted.
        /// </summary>
        const string CSVSeparator = ",";
        /// <summary>
        /// Default export order; every name here must match a case in ExportPatient's switch, or
        /// that call throws.
        /// </summary>
        private string[] _PatientColumns =
        {
            "PatientGUID",
            "PatientNo",
            "FirstName",
            "LastName",
            "MiddleName",
            "Gender",
            "BirthDate",
            "Address1",
            "Address2",
            "Address3",
            "CreateDate",
            "UserID",
            "Salutation",
            "ZipCode",
            "City",
            "CreatedBy",
            "Title",
            "Province",
            "Country",
            "HomeTelephone",
            "WorkTelephone",
            "SSNumber",
            "EMail",
            "Insurance1",
            "Insurance2",
            "Referral",
            "Physician",
            "MobileTelephone",
            "Other1",
            "Other2",
        };

        /// <summary>
        /// Null until CSV_Initialize runs, and set back to null by Dispose.
        /// </summary>
        private StreamWriter m_streamWriter;
        private readonly BusinessAPI _businessserver;

        #region initialize & close

        /// <summary>
        /// Sends a Noah4SystemCommand through the BusinessAPI, which replaces the by-ref object
        /// with the query result, so the caller receives the result in place of the command.
        /// Returns null when no BusinessAPI was supplied.
        /// </summary>
        object DatabaseCommandHandler(object cmd)
        {
            if (_businessserver != null)// is always assigned
            {
                object sender = cmd;
                _businessserver.HandleNoahDataWrapper(ref sender);//sender is the result of hte query
                return sender;
            }
            return null;
        }
        #region UserInitials
        /// <summary>
        /// Dictionar for caching purposes to query Database less often
        /// </summary>
        Dictionary<int, string> cachedusers = new Dictionary<int, string>();
        /// <summary>
        /// Looks up a user's initials by id, querying the database only on a cache miss.
        /// </summary>
        private string GetUserInitials(int userid)
        {

            if (cachedusers.ContainsKey(userid))
            {
                return cachedusers[userid];
            }

            Noah4User userobject;
              object cmd = new Noah4SystemCommand()
            {
                Command = Noah4SystemCommandEnum.GetUser,
                Data = userid
            };
            userobject = DatabaseCommandHandler(cmd) as Noah4User;

            // Only real initials are cached, and they are stored under the ID of the returned user
            // object.
            if (userobject != null && userobject.Initials != null)
            {
                cachedusers.Add(userobject.ID, userobject.Initials);
                return userobject.Initials;
            }
            else
            {
                // An unknown user or missing initials yields this fixed text, and nothing is
                // cached, so the next call for that id queries again.
                return "ABC";
            }
        } 
        #endregion

        public CSV_Export(BusinessAPI _businessserver)
        {
            this._businessserver = _businessserver;
        }

        /// <summary>
        /// Initializes csv file 
        /// </summary>
        /// <param name="filename">path and file name</param>
        /// <param name="bAppend">Append true, overwrite false</param>
        /// <param name="bAddColumnHeader"></param>
        public void CSV_Initialize(string filename, bool bAppend, bool bAddColumnHeader)
        {
            // Append mode opens or creates the file and moves to its end. Overwrite mode truncates
            // the file, so its position starts at 0.
            if (bAppend)
            {
                m_streamWriter = new StreamWriter(new FileStream(filename, FileMode.OpenOrCreate, FileAccess.Write));
                m_streamWriter.BaseStream.Seek(0, SeekOrigin.End);
            }
            else
            {
                m_streamWriter = new StreamWriter(new FileStream(filename, FileMode.Create, FileAccess.Write));
            }

            // Position 0 means the file is new or empty, so a header is written at most once per
            // file, even across append runs.
            if (m_streamWriter.BaseStream.Position == 0)
            {
                if (bAddColumnHeader)
                {
                    var sb = new StringBuilder();
                    foreach (var field in _PatientColumns)
                    {
                        // Header names go through the same quoting as data, so a name containing a
                        // comma would be quoted.
                        AddColumnValue(sb, field);
                    }
                    m_streamWriter.WriteLine(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Finalize the output file and close it
        /// </summary>
        public void CSV_Finalize()
        {
            // Close also releases the FileStream. Calling Dispose later on the closed writer is
            // still allowed.
            if (m_streamWriter != null)
            {
                m_streamWriter.Close();
            }
        }

        #endregion

        #region IDisposable
        /// <summary>
        /// Disposed flag
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Safe to call more than once; the _disposed flag turns later calls into no-ops.
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }

        /// <summary>
        /// Actual Dispose/cleanup code here.
        /// </summary>
        /// <param name="disposing">Is disposing or finalizing?</param>
        private void InternalDispose(bool disposing)
        {
            // Once disposed, the writer is null, so any later ExportPatient call fails on the
            // missing writer.
            if (!_disposed)
            {
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                    if (m_streamWriter != null)
                    {
                        m_streamWriter.Dispose();
                        m_streamWriter = null;
                    }
                }
                _disposed = true;
            }
        }

        #endregion


        #region private function

        /// <summary>
        /// Integers and enum values cast to int are written in their default ToString form.
        /// </summary>
        private static void AddColumnValue(StringBuilder sb, int value)
        {
            AddColumnValue(sb, value.ToString());
        }

        private static void AddColumnValue(StringBuilder sb, string value)
        {
            // The separator is added before every field except the first, so a row never ends with
            // a separator.
            if (sb.Length > 0)
            {
                sb.Append(CSVSeparator);
            }

            // Don't export this column, because there are no values for any row
            if (string.IsNullOrWhiteSpace(value))
            {
                // An empty value after the first field leaves only the separator, so the column is
                // present but empty.
                if (sb.Length > 0) return;

                // An empty first field becomes a single space. This keeps the builder non-empty,
                // so the next field still gets its separator and the columns do not shift left.
                value = " ";
            }

            // double quote for each qoutation.
            value = value.Replace("\"", "\"\"");

            // quote string if contains seperator/digit grouping or quotation, according to RFC 4180
            if (value.Contains(CSVSeparator) || value.Contains("\"") || value.Contains("\r") || value.Contains("\n"))
            {
                // For example, a,b becomes "a,b", and He said "hi" becomes "He said ""hi""" after
                // the quotes are doubled.
                value = '"' + value + '"';
            }

            sb.AppendFormat("{0}",value);
        }

        private static void AddColumnValue(StringBuilder sb, DateTime value, bool bIncludeTime = true)
        {
            // DateTime.MinValue is treated as no date and written as an empty column.
            if (value != DateTime.MinValue)
            {
                // DateTime strings for CSV export
                string[] CSVDateTimes = new[]
                {
                "yyyy-MM-ddTHH:mm:ss", // DateTime.ToString()
                "yyyy-MM-dd",          // birthdate
                "dd.MM.yy",            // ?birthdate
                "yyyy-MM-ddTHH:mm:ss:fff",
                };

                // With time the output looks like 2020-01-31T14:05:09; without time it is
                // 2020-01-31. Only the first two entries of the format array are used.
                if (bIncludeTime)
                    AddColumnValue(sb, value.ToString(CSVDateTimes[0]));
                else
                    AddColumnValue(sb, value.ToString(CSVDateTimes[1]));
            }
            else
            {
                AddColumnValue(sb, "");
            }
        }
        /// <summary>
        /// Writes the Guid in its default hyphenated 36-character form.
        /// </summary>
        private static void AddColumnValue(StringBuilder sb, Guid value)
        {
            AddColumnValue(sb, value.ToString());
        } 

        #endregion

        #region exportable properties
        /// <summary>
        /// PatientProperties to export, valid column names are those handled in ExportPatient
        /// </summary>
        public string[] PatientColumns
        {
            get { return _PatientColumns; }
            // Set this before CSV_Initialize, because the header is built from the list as it is
            // at that moment.
            set { _PatientColumns = value; }
        } 
        #endregion

        /// <summary>
        /// Exports a patient, given it's Patient-ID
        /// properties to export are defined in string[] PatientColumns
        /// need to call CSV_Initialize before calling ExportPatient
        /// </summary>
        /// <param name="patientid"></param>
        public void ExportPatient(int patientid)
        {
            StringBuilder strLine = new StringBuilder();
            Noah4Patient patient;

            object cmd = new Noah4SystemCommand()
            {
                Command = Noah4SystemCommandEnum.GetPatient,
                Data = patientid
            };
            // Uses the same command path as the user lookup. The result is null when no patient
            // matches or no BusinessAPI exists.
            patient = DatabaseCommandHandler(cmd) as Noah4Patient;

            if (patient==null)
            {
                throw new ApplicationException(string.Format("CSV Export unknown patientid {0}", patientid));
            }

            // Columns are written in list order. Duplicate names produce duplicate columns.
            foreach (var column in _PatientColumns)
            {
                switch (column)
                {
                    case "ID":
                        // ID and ActivePatient are accepted here even though they are not in the
                        // default list.
                        AddColumnValue(strLine, patient.ID);
                        break;
                    case "ActivePatient":
                        AddColumnValue(strLine, (int)patient.ActivePatient);
                        break;
                    case "PatientGUID":
                        AddColumnValue(strLine, patient.PatientGUID);
                        break;
                    case "PatientNo":
                        AddColumnValue(strLine, patient.PatientNo);
                        break;
                    case "FirstName":
                        AddColumnValue(strLine, patient.FirstName);
                        break;
                    case "LastName":
                        AddColumnValue(strLine, patient.LastName);
                        break;
                    case "MiddleName":
                        AddColumnValue(strLine, patient.MiddleName);
                        break;
                    case "Gender":
                        // Gender is written as its numeric enum value, not as a name.
                        AddColumnValue(strLine, (int)patient.Gender);
                        break;
                    case "BirthDate":
                        AddColumnValue(strLine, patient.BirthDate);
                        break;
                    case "Address1":
                        AddColumnValue(strLine, patient.Address1);
                        break;
                    case "Address2":
                        AddColumnValue(strLine, patient.Address2);
                        break;
                    case "Address3":
                        AddColumnValue(strLine, patient.Address3);
                        break;
                    case "CreateDate":
                        AddColumnValue(strLine, patient.CreateDate);
                        break;
                    case "UserID":
                        // The user id is exported as initials, through the cached lookup.
                        AddColumnValue(strLine, GetUserInitials(patient.UserID));
                        break;
                    case "Salutation":
                        AddColumnValue(strLine, patient.Salutation);
                        break;
                    case "ZipCode":
                        // The column names ZipCode and the three Telephone columns map to
                        // differently named patient properties.
                        AddColumnValue(strLine, patient.Zip);
                        break;
                    case "City":
                        AddColumnValue(strLine, patient.City);
                        break;
                    case "CreatedBy":
                        AddColumnValue(strLine, patient.CreatedBy);
                        break;
                    case "Title":
                        AddColumnValue(strLine, patient.Title);
                        break;
                    case "Province":
                        AddColumnValue(strLine, patient.Province);
                        break;
                    case "Country":
                        AddColumnValue(strLine, patient.Country);
                        break;
                    case "HomeTelephone":
                        AddColumnValue(strLine, patient.HomePhone);
                        break;
                    case "WorkTelephone":
                        AddColumnValue(strLine, patient.WorkPhone);
                        break;
                    case "SSNumber":
                        AddColumnValue(strLine, patient.SSNumber);
                        break;
                    case "EMail":
                        AddColumnValue(strLine, patient.EMail);
                        break;
                    case "Insurance1":
                        AddColumnValue(strLine, patient.Insurance1);
                        break;
                    case "Insurance2":
                        AddColumnValue(strLine, patient.Insurance2);
                        break;
                    case "Referral":
                        AddColumnValue(strLine, patient.Referral);
                        break;
                    case "Physician":
                        AddColumnValue(strLine, patient.Physician);
                        break;
                    case "MobileTelephone":
                        AddColumnValue(strLine, patient.MobilePhone);
                        break;
                    case "Other1":
                        AddColumnValue(strLine, patient.Other1);
                        break;
                    case "Other2":
                        AddColumnValue(strLine, patient.Other2);
                        break;
                    default:
                        // An unknown name throws before anything is written, so the file never
                        // receives a partial row for this patient.
                        throw new ApplicationException(string.Format("CSV Export invalid column name {0}", column));
                }
            }

            // This throws if CSV_Initialize was not called first, because the writer is still
            // null.
            m_streamWriter.WriteLine(strLine.ToString());
            // Flushing after each patient puts every completed row on disk, even if a later export
            // throws.
            m_streamWriter.Flush();
        }
    }
}
