/*
 * Turns patient reads and writes into Noah4SystemCommand objects and sends each through
 * DatabaseCommandHandler, which hands the command to the BusinessAPI by reference and returns
 * whatever object the API leaves in its place. Results come back as Noah4Patient records and are
 * mapped field by field into library Patient objects, with the creator's name looked up in a user
 * map. Init must run first: it stores the API and the user map and reads database properties that
 * can replace the default list page size. Bulk and filtered reads are split into several paged or
 * chunked requests. PutPatient and DeletePatient also record HIPAA activity when the API has that
 * logging enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Privevex.Noah.BusinessAPI;
using BusinessSystemExternalControlsLibrary;
using NoahSystemCS_SharedLib;
using CommonControlsLibrary.Model;
using Patient = BusinessSystemExternalControlsLibrary.Patient;

namespace PatientManagerServer
{
    public class PatientManager
    {
        /// <summary>
        /// Called by GetAllNoah4Patients with the number of patients gathered so far and the total
        /// from the count command.
        /// </summary>
        public delegate void Progress(int current, int total);

        /// <summary>
        /// Stays null until Init; while it is null, every database call throws
        /// ApplicationException.
        /// </summary>
        private BusinessAPI _businessAPI;
        /// <summary>
        /// Filled by GetDatabaseProperties. Only the PatientsPageSize key is read from it.
        /// </summary>
        private Dictionary<string, object> _databaseprops = null;
        /// <summary>
        /// Maps user IDs to display names for CreatedBy. It is set by Init, so mapping a patient
        /// with a nonzero UserID before Init throws NullReferenceException.
        /// </summary>
        private Dictionary<int, string> _users;

        /// <summary>
        /// Defaults to 100 and can be replaced by the database's PatientsPageSize. GetPatientList
        /// and both ID-list branches of GetPatientBySearchField use it.
        /// </summary>
        public int PatientListPageSize = 100;

        /// <summary>
        /// The command is passed by ref so the API can replace it with its answer. Callers then
        /// narrow the returned object with "as" casts, unboxing casts or Convert.
        /// </summary>
        private object DatabaseCommandHandler(object cmd)
        {
            if (_businessAPI != null)
            {
                // The variable starts out holding the command itself, so if the API leaves it
                // unchanged the caller gets the command back and its "as" casts yield null.
                object result = cmd;
                _businessAPI.HandleNoahDataWrapper(ref result);
                return result;
            }

            throw new ApplicationException("BusinessAPI object not set in PatientManager");
        }

        /// <summary>
        /// Failures are only logged as a warning, so Init still finishes and the default page size
        /// of 100 stays in effect.
        /// </summary>
        private void GetDatabaseProperties()
        {
            try
            {
                object result;
                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.GetDatabaseProperties;
                result = DatabaseCommandHandler(nsCommand);
                // Any result that is not a string-keyed dictionary leaves _databaseprops null and
                // the page size unchanged.
                _databaseprops = result as Dictionary<string, object>;
                if (_databaseprops != null)
                {
                    // The unboxing cast needs a boxed int. Any other value type throws
                    // InvalidCastException, which the catch below logs.
                    if (_databaseprops.ContainsKey("PatientsPageSize"))
                        PatientListPageSize = (int)_databaseprops["PatientsPageSize"];
                }
            }
            catch (System.Exception e)
            {
                log4net.l.log.Warn(e);
            }
        }

        /// <summary>
        /// Copies every field straight across, except for a few renamed ones (Zip to ZipCode, the
        /// phone fields to the Telephone fields). CreatedBy is not copied but resolved from UserID
        /// through the user map.
        /// </summary>
        private BusinessSystemExternalControlsLibrary.Patient CreateFromNoah4Patient(Noah4Patient p)
        {
            BusinessSystemExternalControlsLibrary.Patient patient = new BusinessSystemExternalControlsLibrary.Patient();
            patient.ID	= p.ID;
            patient.PatientGUID = p.PatientGUID;
            patient.PatientNo = p.PatientNo;
            patient.ActivePatient = p.ActivePatient;
            patient.FirstName = p.FirstName;
            patient.LastName = p.LastName;
            patient.MiddleName = p.MiddleName;
            patient.Gender = p.Gender;

            patient.BirthDate = p.BirthDate;
            patient.Address1 = p.Address1;
            patient.Address2 = p.Address2;
            patient.Address3 = p.Address3;
            patient.CreateDate = p.CreateDate;
            patient.UserID = p.UserID;
            patient.Salutation = p.Salutation;
            patient.ZipCode = p.Zip;
            patient.City = p.City;
            patient.Country = p.Country;
            // A UserID of 0 means no lookup, and CreatedBy keeps the Patient's default. A nonzero
            // ID that is not in the map yields null.
            if (p.UserID != 0)
                patient.CreatedBy = GetUserName(p.UserID);
            patient.Title = p.Title;
            patient.Province = p.Province;
            patient.HomeTelephone = p.HomePhone;
            patient.WorkTelephone = p.WorkPhone;
            patient.SSNumber = p.SSNumber;
            patient.EMail = p.EMail;
            patient.Insurance1 = p.Insurance1;
            patient.Insurance2 = p.Insurance2;
            patient.Referral = p.Referral;
            patient.Physician = p.Physician;
            patient.MobileTelephone = p.MobilePhone;
            patient.Other1 = p.Other1;
            patient.Other2 = p.Other2;
            return patient;
        }

        /// <summary>
        /// TryGetValue sets result to null when the ID is not a key, so unknown users give a null
        /// name rather than an exception.
        /// </summary>
        private string GetUserName(int p)
        {
            string result;
            _users.TryGetValue(p, out result);
            return result;
        }

        /// <summary>
        /// Reverse of CreateFromNoah4Patient, used before each PutPatient command. Here CreatedBy
        /// is copied as a string instead of being looked up.
        /// </summary>
        private Noah4Patient CreateFromPatient(BusinessSystemExternalControlsLibrary.Patient p)
        {
            Noah4Patient patient = new Noah4Patient();
            patient.ID	= p.ID;
            patient.PatientGUID = p.PatientGUID;
            patient.PatientNo = p.PatientNo;
            patient.ActivePatient = p.ActivePatient;
            patient.FirstName = p.FirstName;
            patient.LastName = p.LastName;
            patient.MiddleName = p.MiddleName;
            patient.Gender = p.Gender;

            patient.BirthDate = p.BirthDate;
            patient.Address1 = p.Address1;
            patient.Address2 = p.Address2;
            patient.Address3 = p.Address3;
            patient.CreateDate = p.CreateDate;
            patient.UserID = p.UserID;
            patient.Salutation = p.Salutation;
            patient.Zip = p.ZipCode;
            patient.City = p.City;
            patient.Country = p.Country;
            patient.CreatedBy = p.CreatedBy;
            patient.Title = p.Title;
            patient.Province = p.Province;
            patient.HomePhone = p.HomeTelephone;
            patient.WorkPhone = p.WorkTelephone;
            patient.SSNumber = p.SSNumber;
            patient.EMail = p.EMail;
            patient.Insurance1 = p.Insurance1;
            patient.Insurance2 = p.Insurance2;
            patient.Referral = p.Referral;
            patient.Physician = p.Physician;
            patient.MobilePhone = p.MobileTelephone;
            patient.Other1 = p.Other1;
            patient.Other2 = p.Other2;
            return patient;
        }

        /// <summary>
        /// Parses a list like "LastName desc, FirstName". Splitting on commas gives "LastName desc"
        /// and " FirstName". Each part is trimmed and split on spaces, giving ["LastName","desc"]
        /// (descending) and ["FirstName"] (ascending by default). The result is null for a null or
        /// empty string, or when no part parses.
        /// </summary>
        private SortColumn[] MakeSortColumn(string sortInf)
        {
            SortColumn[] columns = null;
            if (!String.IsNullOrEmpty(sortInf))
            {
                List<SortColumn> columnList = new List<SortColumn>();
                foreach (string sSortColumn in sortInf.Split(','))
                {
                    // Trim strips spaces and commas only at the ends. A part with two inner
                    // spaces, such as "LastName  desc", splits into three pieces and is dropped
                    // silently.
                    string[] subStr = sSortColumn.Trim(" ,".ToCharArray()).Split(' ');

                    if (subStr.Length == 2)
                    {
                        // Only a second word equal to DESC, in any case, sorts descending. Any
                        // other word, such as "asc", leaves ascending order.
                        columnList.Add(new SortColumn() 
                            { Column = subStr[0], SortDesc = subStr[1].ToUpper().CompareTo("DESC") == 0 ? true : false });
                    }
                    else if (subStr.Length == 1)
                    {
                        columnList.Add(new SortColumn() { Column = subStr[0] });
                    }
                }
                // Returns null rather than an empty array when nothing parsed, so callers send no
                // sort columns.
                if (columnList.Count > 0)
                    columns = columnList.ToArray();
            }
            return columns;
        }


        /// <summary>
        /// The user map and API have to be stored before GetDatabaseProperties, because that call
        /// sends a command through _businessAPI.
        /// </summary>
        public void Init(BusinessAPI businessAPI, Dictionary<int,string> users)
        {
            _users = users;
            _businessAPI = businessAPI;
            GetDatabaseProperties();
        }

        /// <summary>
        /// Sends a new command on every read. The unboxing cast throws if the API returns anything
        /// but a boxed bool, including the unchanged command.
        /// </summary>
        public bool isAutomaticNumbering
        {
            get
            {
                return (bool)
                    DatabaseCommandHandler(
                        new Noah4SystemCommand()
                        {
                            Command = Noah4SystemCommandEnum.GetPatientNumbering
                        }
                    );
            }
        }

        /// <summary>
        /// Array form of the list overload below. It only converts the collected list.
        /// </summary>
        public void GetAllNoah4Patients(out Noah4Patient[] noah4patients, Progress pgs)
        {
            List<Noah4Patient> patients;
            GetAllNoah4Patients(out patients, pgs);
            noah4patients = patients.ToArray();
        }

        /// <summary>
        /// Uses a fixed page size of 1000, independent of PatientListPageSize, with pages numbered
        /// from 1. The count request carries an empty filter, and its total is used only for
        /// progress reports.
        /// </summary>
        public void GetAllNoah4Patients(out List<Noah4Patient> noah4patients, Progress pgs)
        {
            int pageSize = 1000;
            int page = 1;
            Noah4Patient[] page_patients;
            // Unboxing cast: a result other than a boxed int throws InvalidCastException to the
            // caller.
            int total = (int)DatabaseCommandHandler(new Noah4SystemCommand()
            { Command = Noah4SystemCommandEnum.GetPatientsCount, 
              Data = new Noah4GetPatients()
            });

            noah4patients = new List<Noah4Patient>();

            while (true)
            {
                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.GetPatients;
                nsCommand.Data = new Noah4GetPatients() {Page = page++, PageSize = pageSize };
                page_patients = DatabaseCommandHandler(nsCommand) as Noah4Patient[];

                // A non-array result ends the loop, keeping whatever earlier pages returned.
                if (page_patients == null)
                    break;

                noah4patients.AddRange(page_patients);

                // A short page marks the end. With 2500 patients the pages hold 1000, 1000 and
                // 500, and the method returns after the third. With exactly 2000, page 3 comes
                // back empty (0 < 1000) and ends it. Progress is reported only after full pages,
                // so the final count is never reported.
                if (page_patients.Length < pageSize)
                    return;


                // Display progress
                if(pgs!=null)
                    pgs.Invoke(noah4patients.Count, total);
            }
        }

        public void GetPatients(out List<Patient> patients, Progress pgs)
        {
            // Start time, used for the duration in the info log.
            DateTime dt = DateTime.Now;
            if(log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("GetPatients");
            patients = null;
            List<Noah4Patient> noah4patients;
            // Fetches every patient before mapping any, so memory holds both lists at once.
            this.GetAllNoah4Patients(out noah4patients, pgs);
            if (noah4patients != null)
            {
                patients = new List<Patient>();
                foreach (Noah4Patient p in noah4patients)
                {
                    patients.Add(this.CreateFromNoah4Patient(p));
                }
            }
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("GetPatients() took {0}", DateTime.Now.Subtract(dt));
        }

        public int GetMaxPatientID()
        {
            return 0; // Always return 0. Patient ID is generated on the server side.
        }

        /// <summary>
        /// Makes one request for a single page, mapping the results in server order. Any exception
        /// is logged and rethrown. A non-array result leaves an empty list.
        /// </summary>
        public void GetPatientSorted(int pageSize, int page, string columns, string sortInf, out List<Patient> patients, bool sortByRecentActionActivity, int userID, int[] inIDs)
        {
            DateTime dt = DateTime.Now;
            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("GetPatientSorted(pageSize {0}, page {1}, columns {2}, sortInf {3})", pageSize, page, columns, sortInf);
            patients = new List<Patient>();
            try
            {
                SortColumn[] sortColumns = MakeSortColumn(sortInf);

                Noah4Patient[] noah4patients;

                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.GetPatients;
                // columns is split on commas without a null check, so a null value throws
                // NullReferenceException, which is logged and rethrown.
                nsCommand.Data = new Noah4GetPatients() 
                                    { Page = page, PageSize = pageSize, 
                                    Columns = columns.Split(','), SortColumns = sortColumns, 
                                    SortByRecentActionActivity = sortByRecentActionActivity, UserID = userID, InIDs = inIDs };
                noah4patients = DatabaseCommandHandler(nsCommand) as Noah4Patient[];
                
                if (noah4patients != null)
                {
                    patients = new List<Patient>();
                    foreach (Noah4Patient p in noah4patients)
                    {
                        patients.Add(this.CreateFromNoah4Patient(p));
                    }
                }
            }
            catch(Exception e)
            {
                log4net.l.log.Error(e);
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("GetPatientSorted() took {0}", DateTime.Now.Subtract(dt));
        }

        /// <summary>
        /// A null result counts as 0. Convert.ToInt32 accepts any numeric type or numeric string
        /// the API returns.
        /// </summary>
        public int GetPatientCountBySearchField(string searchColumn, string searchText)
        {
            int count = 0;

            DateTime dt = DateTime.Now;

            if (log4net.l.log.IsDebugEnabled) log4net.l.log.DebugFormat("public int GetPatientCountBySearchField(string searchColumn {0}, string searchText {1})", searchColumn, searchText);
            try
            {
                object result;
                
                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.GetPatientsCount;
                nsCommand.Data = new Noah4GetPatients()
                    { Search = new SearchColumn() { Column = searchColumn, SearchString = searchText } };
                result = DatabaseCommandHandler(nsCommand);
                if (result != null)
                {
                    count = Convert.ToInt32(result);
                }
            }
            catch (Exception e)
            {
                log4net.l.log.Error(e);
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("GetPatientCountBySearchField() returned {0} and took {1}", count, DateTime.Now.Subtract(dt));
            return count;
        }

        /// <summary>
        /// Picks one of three request strategies. With an ID list and recent-activity sorting, the
        /// whole list is sent and the server pages through it. With an ID list and no
        /// recent-activity sorting, the IDs are sent in chunks, one request each. Without an ID
        /// list, a single request is sent. Results are appended in arrival order.
        /// </summary>
        public void GetPatientBySearchField(string visibleColumns, string searchColumn, string searchText, string sortInf, out List<Patient> patients, bool sortByRecentActionActivity, int sortRecentActionUserID, int[] inIDs)
        {
            DateTime dt = DateTime.Now;
            if (log4net.l.log.IsDebugEnabled) 
                log4net.l.log.DebugFormat("PatientManager.GetPatientBySearchField: (string visibleColumns {0}, string searchColumn {1}, string searchText {2}, sortInf {3}, out List<Patient> patients, bool sortByRecentActionActivity={4}, int sortRecentActionUserID={5}, int[] inIDs)", visibleColumns, searchColumn, searchText, sortInf, sortByRecentActionActivity, sortRecentActionUserID);
            patients = new List<Patient>();
            try
            {
                if (inIDs != null && inIDs.Length > 0)
                {
                    if (sortByRecentActionActivity)
                    {
                        // Issues one request per page until the ID count is used up. For example,
                        // 250 IDs with a page size of 100 run with 250, 150 and 50 remaining,
                        // asking for pages 1, 2 and 3; the loop stops at -50.
                        int page = 1, pageSize = this.PatientListPageSize, uindexed_patients = inIDs.Length;
                        Noah4Patient[] page_patients;

                        while (uindexed_patients > 0)
                        {
                            Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                            nsCommand.Command = Noah4SystemCommandEnum.GetPatients;
                            // The full ID array goes in every request, and Page selects the slice.
                            // sortInf is not sent in this branch, so order comes only from
                            // recent-activity sorting.
                            nsCommand.Data = new Noah4GetPatients() { Page = page, PageSize = pageSize, Columns = visibleColumns.Split(','), InIDs = inIDs, Search = new SearchColumn() { Column = searchColumn, SearchString = searchText }, SortByRecentActionActivity = true, UserID = sortRecentActionUserID };
                            page_patients = DatabaseCommandHandler(nsCommand) as Noah4Patient[];

                            if (page_patients != null)
                            {
                                foreach (Noah4Patient p in page_patients)
                                {
                                    patients.Add(this.CreateFromNoah4Patient(p));
                                }
                            }

                            ++page;
                            uindexed_patients -= pageSize;
                            pageSize = this.PatientListPageSize;
                        }
                    }
                    else
                    {
                        // Splits inIDs into consecutive chunks of at most PAGESIZE. For example,
                        // 250 IDs with a size of 100 give chunks at offsets 0, 100 and 200 with
                        // lengths 100, 100 and 50.
                        int OFFSET = 0, PAGESIZE = this.PatientListPageSize;
                        List<int> ids = new List<int>(inIDs);
                        int ids_count = ids.Count;

                        while (ids_count > 0)
                        {
                            // The last chunk takes just the remaining count, so CopyTo never reads
                            // past the end of the list.
                            int[] part_ids = new int[ids_count >  PAGESIZE ? PAGESIZE : ids_count];
                            ids.CopyTo(OFFSET, part_ids, 0, part_ids.Length);

                            // Both counters move by the chunk length. ids_count reaching 0 ends
                            // the loop.
                            OFFSET += part_ids.Length;
                            ids_count -= part_ids.Length;

                            // Sort order is applied per request, so the combined list is sorted
                            // within each chunk, not across chunks.
                            SortColumn[] sortColumns = MakeSortColumn(sortInf);
                            Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                            nsCommand.Command = Noah4SystemCommandEnum.GetPatients;
                            nsCommand.Data = new Noah4GetPatients() 
                                {   Page = 0, 
                                    PageSize = 0, 
                                    Columns = visibleColumns.Split(','), 
                                    SortColumns = sortColumns, 
                                    InIDs = part_ids, 
                                    Search = new SearchColumn() { Column = searchColumn, SearchString = searchText }, 
                                    SortByRecentActionActivity = sortByRecentActionActivity, UserID = sortRecentActionUserID };
                            Noah4Patient[] page_patients = DatabaseCommandHandler(nsCommand) as Noah4Patient[];
                            if (page_patients != null)
                            {
                                foreach (Noah4Patient p in page_patients)
                                {
                                    patients.Add(this.CreateFromNoah4Patient(p));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // inIDs here is null or empty and is passed on as it is.
                    SortColumn[] sortColumns = MakeSortColumn(sortInf);
                    Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                    nsCommand.Command = Noah4SystemCommandEnum.GetPatients;
                    nsCommand.Data = new Noah4GetPatients() 
                        {   Page = 0, 
                            PageSize = 0, 
                            Columns = visibleColumns.Split(','), 
                            SortColumns = sortColumns, 
                            InIDs = inIDs, 
                            Search = new SearchColumn() { Column = searchColumn, SearchString = searchText }, 
                            SortByRecentActionActivity = sortByRecentActionActivity, UserID = sortRecentActionUserID };

                    Noah4Patient[] page_patients = DatabaseCommandHandler(nsCommand) as Noah4Patient[];
                    if (page_patients != null)
                    {
                        foreach (Noah4Patient p in page_patients)
                        {
                            patients.Add(this.CreateFromNoah4Patient(p));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log4net.l.log.Error(e);
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("GetPatientBySearchField() took {0} returned {1} patients", DateTime.Now.Subtract(dt), patients.Count);
        }

        /// <summary>
        /// The pageSize argument is overwritten at once, so the caller's value is only ignored. The
        /// returned PatientList receives this manager along with the listing parameters.
        /// </summary>
        public PatientList GetPatientList(int pageSize, string columns, string sortInf, bool bSortByRecentAction, int sortRecentActionUserID)
        {
            pageSize = PatientListPageSize;
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("public PatientList GetPatientList(int pageSize {0}, string columns {1}, string sortInf {2})", pageSize, columns, sortInf);
            return new PatientList(this, pageSize, columns, sortInf, bSortByRecentAction, sortRecentActionUserID);
        }

        /// <summary>
        /// The caller's patient object is replaced only when a Noah4Patient comes back. Otherwise
        /// the ref argument keeps whatever the caller passed in. Errors are logged and rethrown.
        /// </summary>
        public void GetPatient(int patientID, ref Patient patient)
        {
            DateTime dt = DateTime.Now;

            try
            {
                object result;
                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.GetPatient;
                nsCommand.Data = patientID;
                result = DatabaseCommandHandler(nsCommand);

                Noah4Patient noah4patient = result as Noah4Patient;
                if (noah4patient != null)
                {
                    patient = this.CreateFromNoah4Patient(noah4patient);
                }
            }
            catch (System.Exception e)
            {
                log4net.l.log.ErrorFormat("PatientManagerServer.PatientManager::GetPatient: {0}", e);
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("GetPatient() took {0}", DateTime.Now.Subtract(dt));
        }

        /// <summary>
        /// An ID of 0 marks a new patient. A GUID is assigned before mapping, so the stored record
        /// carries it. A result other than DBNull is taken as the patient's ID. If PatientNo is
        /// empty, a second PutPatient saves a number built from that ID.
        /// </summary>
        public void PutPatient(ref Patient patient, string HIPAANotes)
        {
            DateTime dt = DateTime.Now;
            if(log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("PutPatient ID={0}", patient.ID);

            try
            {
                Boolean isNewPatient = (patient.ID == 0);

                if (patient.PatientGUID == Guid.Empty)
                    patient.PatientGUID = Guid.NewGuid();

                object result;
                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.PutPatient;
                nsCommand.Data = this.CreateFromPatient(patient);
                result = DatabaseCommandHandler(nsCommand);
                // Convert.ToInt32 turns a null result into 0 and throws for values that are not
                // numeric.
                if (result != DBNull.Value)
                {
                    patient.ID = Convert.ToInt32(result);
                    if (String.IsNullOrEmpty(patient.PatientNo))
                    {
                        // Pads the ID to seven digits, for example ID 42 becomes "0000042". The
                        // patient is then re-sent with its ID set, so the second put updates the
                        // same record.
                        patient.PatientNo = patient.ID.ToString("D7");
                        Noah4SystemCommand nsPutPatientCommand = new Noah4SystemCommand();
                        nsPutPatientCommand.Command = Noah4SystemCommandEnum.PutPatient;
                        nsPutPatientCommand.Data = this.CreateFromPatient(patient);
                        DatabaseCommandHandler(nsPutPatientCommand);
                    }
                }

                // Runs only after the database writes succeed, because an earlier failure throws
                // before this point. Activity type comes from isNewPatient, not from the updated
                // ID.
                if (_businessAPI.HIPAALogEnabled)
                {
                    HIPAPatientActivityInf type = isNewPatient ? HIPAPatientActivityInf.NewPatient : HIPAPatientActivityInf.PatientChanged;
                    _businessAPI.HIPAALogPatientActivity(type, patient.FirstName, patient.LastName, patient.ID, HIPAANotes, null);
                }

                if(log4net.l.log.IsDebugEnabled) log4net.l.log.Debug("Calling PatientManager.PutPatient succeeded");
            }
            catch (System.Exception)
            {
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("PutPatient() took {0}", DateTime.Now.Subtract(dt));
        }

        /// <summary>
        /// Sends only the ID and ignores the result. The first and last names are used only in the
        /// HIPAA log entry.
        /// </summary>
        public void DeletePatient(Patient patient)
        {
            DateTime dt = DateTime.Now;
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("DeletePatient ID={0}", patient.ID);
            try
            {
                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.DeletePatient;
                nsCommand.Data = patient.ID;
                DatabaseCommandHandler(nsCommand);

                if (_businessAPI.HIPAALogEnabled)
                {
                    _businessAPI.HIPAALogPatientActivity(HIPAPatientActivityInf.PatientDeleted, patient.FirstName, patient.LastName, patient.ID, null, null);
                }

                if(log4net.l.log.IsDebugEnabled) log4net.l.log.Debug("Calling PatientManager.DeletePatient succeeded, PatientID:" + patient.ID);
            }
            catch (System.Exception)
            {
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("DeletePatient() took {0}", DateTime.Now.Subtract(dt));

        }

        /// <summary>
        /// objComments is cleared first. It is set only when format is 1 and a comment comes back,
        /// so any other format leaves it null even if data was returned.
        /// </summary>
        public void GetPatientComments(int patientID, int format, ref object objComments)
        {
            DateTime dt = DateTime.Now;
            objComments = null;

            Noah4PatientComment result = DatabaseCommandHandler(
                new Noah4SystemCommand()
                    {
                        Command = Noah4SystemCommandEnum.GetPatientComment,
                        Data = new Noah4PatientComment() {PatientID = patientID, Format = format} 
                    }
                ) as Noah4PatientComment;

            if (result != null)
            {
                if (result.Comment != null && format == 1)
                    objComments = new SimpleTextComment(result.Comment);
            }
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("GetPatientComments() took {0}", DateTime.Now.Subtract(dt));
        }

        /// <summary>
        /// Sends the raw comment bytes with their format. There is no catch, so failures propagate
        /// without being logged here.
        /// </summary>
        public void PutPatientComments(int patientID, int format, byte[] comments, out int returnID)
        {
            DateTime dt = DateTime.Now;
            if(log4net.l.log.IsInfoEnabled) log4net.l.log.Info("PutPatientComments");

            object result;
            returnID = -1;
            result = DatabaseCommandHandler(
                new Noah4SystemCommand() 
                    { 
                        Command = Noah4SystemCommandEnum.PutPatientComment,
                        Data = new Noah4PatientComment() {PatientID = patientID, Format = format, Comment = comments} 
                    });

            if(log4net.l.log.IsDebugEnabled) log4net.l.log.Debug("Calling PatientManager.PutPatientComments succeeded");
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("PutPatientComments() took {0}", DateTime.Now.Subtract(dt));

        }

        /// <summary>
        /// Sends a Noah4Patient holding only the two names. A null result counts as not duplicate,
        /// and Convert.ToBoolean handles a boxed bool or a "true"/"false" string.
        /// </summary>
        public bool CheckDuplicatePatient(string firstName, string lastName)
        {
            bool isDuplicate = false;

            DateTime dt = DateTime.Now;
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("public bool CheckDuplicatePatient(string FirstName {0}, LastName {1})", firstName, lastName);
            try
            {
                object result;

                Noah4SystemCommand nsCommand = new Noah4SystemCommand();
                nsCommand.Command = Noah4SystemCommandEnum.CheckDuplicatePatient;
                nsCommand.Data = new Noah4Patient() {FirstName = firstName, LastName = lastName };
                result = DatabaseCommandHandler(nsCommand);

                if (result != null)
                {
                    isDuplicate = Convert.ToBoolean(result);
                }
            }
            catch (Exception e)
            {
                log4net.l.log.Error(e);
                throw;
            }

            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("CheckDuplicatePatient() returned {0} and took {1}", isDuplicate, DateTime.Now.Subtract(dt));
            return isDuplicate;
        }

        /// <summary>
        /// The enum is sent as its int value. The method returns null when the result is not
        /// Noah4PatientData, and exceptions pass straight to the caller.
        /// </summary>
        public Noah4PatientData GetPatientData(int patientID, PatientDataTypesEnum dataType)
        {
            int dt = (int)dataType;
            DateTime start = DateTime.Now;

            Noah4PatientData pd = DatabaseCommandHandler(new Noah4SystemCommand() {
                Command = Noah4SystemCommandEnum.GetPatientData,
                Data = new Noah4PatientData() { 
                    PatientID = patientID, 
                    DataType = dt 
                }
            }) as Noah4PatientData;

            if (log4net.l.log.IsInfoEnabled) 
                log4net.l.log.InfoFormat("GetPatientData() took {0}", DateTime.Now.Subtract(start));

            return pd;
        }



        /// <summary>
        /// Sends the bytes under the type's int value and ignores the result. Failures propagate
        /// unlogged.
        /// </summary>
        public void PutPatientData(int patientID, PatientDataTypesEnum dataType, byte[] data)
        {
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.Info("PutPatientData");
            int dt = (int)dataType;
            DateTime start = DateTime.Now;

            DatabaseCommandHandler(
                new Noah4SystemCommand()
                {
                    Command = Noah4SystemCommandEnum.PutPatientData,
                    Data = new Noah4PatientData()
                    {
                        PatientID = patientID,
                        DataType = dt,
                        Data = data
                    }
                });

            if (log4net.l.log.IsDebugEnabled) log4net.l.log.Debug("Calling PatientManager.PutPatientData succeeded");
            if (log4net.l.log.IsInfoEnabled) log4net.l.log.InfoFormat("PutPatientData() took {0}", DateTime.Now.Subtract(start));
        }
    }
}
