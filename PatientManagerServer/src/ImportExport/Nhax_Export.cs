/*
 * Packs patients from the business layer into one blob file: a root section at the start, one XML
 * blob per patient, a users blob and a patient directory blob. The constructor writes a
 * provisional root section and opens an in-memory directory document. Each public ExportPatient
 * call queries a patient and its related data through HandleNoahDataWrapper commands, appends the
 * record, adds a directory entry holding the record's start offset, and collects user IDs.
 * ExportUsers writes those users, and NHA_Finalize appends the directory and rewrites the root
 * section with the offsets. Calls must follow that order, before Dispose.
 */
using System;
using Privevex.Noah.BusinessAPI;
using System.IO;
using System.Collections.Generic;
using NoahSystemCS_SharedLib;

namespace PatientManagerServer.ImportExport
{
    public class Nhax_Export : IDisposable
    {
        /// <summary>
        /// Shared logger; the public ExportPatient logs a failure here before rethrowing it.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Nhax_Export));

        /// <summary>
        /// IDs of every user met while exporting patients and actions, kept free of duplicates by
        /// AddUser. ExportUsers writes one User element per entry, so it only covers patients
        /// exported before it runs.
        /// </summary>
        internal List<int> UsedUsers = new List<int>();

        /// <summary>
        /// Receiver of every database command; when it is null, DatabaseCommandHandler returns
        /// null, so every lookup result is null.
        /// </summary>
        private readonly BusinessAPI _businessserver = null;
        /// <summary>
        /// Header written at position 0. It holds the magic number and the start offsets of the
        /// users and directory blobs. The offsets are filled in as those blobs are written and only
        /// reach the file when NHA_Finalize rewrites the header.
        /// </summary>
        internal RootxSection rootsection;
        /// <summary>
        /// Holds the patient directory XML in memory until NHA_Finalize appends it as the last data
        /// blob.
        /// </summary>
        private MemoryStream m_patientdirectory = new MemoryStream();

        /// <summary>
        /// Output writer whose Position gives the offset at which each blob starts; the directory
        /// entries and the root section record these offsets.
        /// </summary>
        private BlobWriterBase writer;
        /// <summary>
        /// Open from the constructor until NHA_Finalize, and receives one Patient element per
        /// exported patient under a single Patients root.
        /// </summary>
        private NoahXmlWriter m_patientdirectorywriter;

        //Class Contructor with BusinessAPI Reference having a filename 
        public Nhax_Export(string filename, BusinessAPI _businessserver)
        {
            this._businessserver = _businessserver;

            // Offsets start at zero and are written that way by the constructor's WriteRootSection
            // call; NHA_Finalize later returns to position 0 and overwrites the header once the
            // real offsets are known.
            rootsection.MagicNumber = 0x00AABBCCDD009988;
            rootsection.PatientDirectoryOffset = 0;
            rootsection.UserOffset = 0;
            rootsection.MicsOffset = 0;

            writer = new BlobWriterBase(filename);
            m_patientdirectorywriter = new NoahXmlWriter(this.m_patientdirectory);
            m_patientdirectorywriter.WriteStartDocument();
            // The Patients element is left open here and only closed in NHA_Finalize, so every
            // ExportPatient call adds a child to it.
            m_patientdirectorywriter.WriteStartElement("Patients");
            // WriteRootSection sets the position to 0, so the header occupies the start of the
            // file and the patient blobs follow it.
            WriteRootSection();
        }

        //Commanding the Database
        private object DatabaseCommandHandler(object cmd)
        {
            // The command is passed by ref and replaced by the business layer with its result, so
            // the returned object is the answer rather than the command. Callers cast it with as,
            // so a missing server and an unexpected result type both arrive as null.
            if (_businessserver != null)
            {
                object obj = cmd;
                _businessserver.HandleNoahDataWrapper(ref obj);
                return obj;
            }
            return null;
        }

        //Adding User
        private void AddUser(int user)
        {
            if (!this.UsedUsers.Contains(user))
                this.UsedUsers.Add(user);
        }
        
        //Getting the User Initials
        private string GetUserInitials(int userid)
        {
            // Queries the user on every call, with no caching, so each patient and each action
            // costs one extra lookup. A missing user, or a user without initials, gives the fixed
            // string "ABC".
            Noah4User user;
            Noah4SystemCommand cmd = new Noah4SystemCommand();
            cmd.Command = Noah4SystemCommandEnum.GetUser;
            cmd.Data = userid;
            user = DatabaseCommandHandler(cmd) as Noah4User;
            if (user != null && user.Initials != null)
                return user.Initials;
            else return ("ABC");
        }

        //To stream Patient Information
        private void StreamPatientInfo(NoahXmlWriter output, Noah4Patient patient)
        {
            // Shared by the full patient record and the directory entry, so both carry the same
            // attribute set; editing this method changes both blobs.
            output.WriteAttributeString("PatientNo", patient.PatientNo);
            output.WriteAttributeString("ActivePatient", patient.ActivePatient.ToString());
            output.WriteAttributeString("PatientGUID", patient.PatientGUID.ToString());
            // The trailing false arguments select different NoahXmlWriter overloads. CreateDate
            // passes one flag and BirthDate passes two, so the two dates are not written through
            // the same overload.
            output.WriteAttributeString("CreateDate", patient.CreateDate, false);
            String initials = GetUserInitials(patient.UserID);
            output.WriteAttributeString("UserInitials", initials);
            // Registers the patient's user for ExportUsers. This also runs again when the
            // directory entry is written, which is harmless because AddUser ignores duplicates.
            AddUser(patient.UserID);
            output.WriteAttributeString("FirstName", patient.FirstName);
            output.WriteAttributeString("LastName", patient.LastName);
            output.WriteAttributeString("MiddleName", patient.MiddleName);
            output.WriteAttributeString("Gender", patient.Gender.ToString());
            
            output.WriteAttributeString("BirthDate", patient.BirthDate, false, false );

            output.WriteAttributeString("Salutation", patient.Salutation);
            output.WriteAttributeString("Title", patient.Title);
            output.WriteAttributeString("Address1", patient.Address1);
            output.WriteAttributeString("Address2", patient.Address2);
            output.WriteAttributeString("Address3", patient.Address3);
            output.WriteAttributeString("Province", patient.Province);
            output.WriteAttributeString("Zip", patient.Zip);
            output.WriteAttributeString("City", patient.City);
            output.WriteAttributeString("Country", patient.Country);
            output.WriteAttributeString("HomePhone", patient.HomePhone);
            output.WriteAttributeString("WorkPhone", patient.WorkPhone);
            output.WriteAttributeString("MobilePhone", patient.MobilePhone);
            output.WriteAttributeString("SSNumber", patient.SSNumber);
            output.WriteAttributeString("EMail", patient.EMail);
            output.WriteAttributeString("Insurance1", patient.Insurance1);
            output.WriteAttributeString("Insurance2", patient.Insurance2);
            output.WriteAttributeString("Referral", patient.Referral);
            output.WriteAttributeString("Physician", patient.Physician);
            output.WriteAttributeString("Other1", patient.Other1);
            output.WriteAttributeString("Other2", patient.Other2);
        }

        //Start Exporting
        private void ExportPatient(int patientid, Stream stream, long offset)
        {
            Noah4Patient patient;
            Noah4SystemCommand getpatientcommand = new Noah4SystemCommand();
            getpatientcommand.Command = Noah4SystemCommandEnum.GetPatient;
            getpatientcommand.Data = patientid;

            // The patient is fetched once. It is used for the record and, after the record is
            // finished, for the directory entry.
            patient = DatabaseCommandHandler(getpatientcommand) as Noah4Patient;
            // Writes a complete XML document into the caller's stream: the Patient attributes,
            // then child elements in this order: Sessions, module setup data, comments,
            // categories, patient data and identifications.
            using (NoahXmlWriter output = new NoahXmlWriter(stream))
            {
                output.WriteStartDocument();
                output.WriteStartElement("Patient");

                StreamPatientInfo(output, patient);
                
                Noah4SystemCommand cmd = new Noah4SystemCommand();
                cmd.Command = Noah4SystemCommandEnum.GetNoah4SessionsForPatient;
                cmd.Data = patientid;

                Noah4Session[] sessions = DatabaseCommandHandler(cmd) as Noah4Session[];
                // A null result writes no Sessions element at all; an empty array still writes an
                // empty Sessions element.
                if (sessions != null)
                {
                    output.WriteStartElement("Sessions");
                    foreach (Noah4Session singlesession in sessions)
                    {
                        output.WriteStartElement("Session");
                        output.WriteAttributeString("CreateDate", singlesession.CreateDate, false, false);

                        Noah4SystemCommand cmd2 = new Noah4SystemCommand();
                        cmd2.Command = Noah4SystemCommandEnum.GetNoah4ActionsForSession;
                        cmd2.Data = singlesession.ID;
                        // Actions are queried per session, so the number of queries grows with the
                        // session count. A null result leaves the Session element with no Action
                        // children.
                        Noah4Action[] actions = DatabaseCommandHandler(cmd2) as Noah4Action[];
                        if (actions != null)
                        {
                            foreach (Noah4Action singleaction in actions)
                            {
                                output.WriteStartElement("Action");
                                output.WriteAttributeString("UniqueId", singleaction.ID.ToString());
                                String initials = GetUserInitials(singleaction.UserID);
                                output.WriteAttributeString("UserInitials", initials);
                                // The action's user is registered as well, so users who only
                                // appear on actions still reach the Users blob.
                                AddUser(singleaction.UserID);
                                output.WriteAttributeString("CreateDate", singleaction.CreateDate, false);
                                output.WriteAttributeString("ModuleId", singleaction.ModuleID.ToString());
                                output.WriteAttributeString("Description", singleaction.Description);
                                output.WriteAttributeString("LastModifiedDate", singleaction.LastModifiedDate, false);
                                output.WriteAttributeString("DataTypeCode", singleaction.DataTypeCode.ToString());
                                output.WriteAttributeString("DataFmtCodeStd", singleaction.DataFmtStd.ToString());
                                output.WriteAttributeString("DataFmtCodePriv", singleaction.DataFmtExt.ToString());
                                output.WriteAttributeString("DevTypeCode", singleaction.DeviceType.ToString());
                                output.WriteAttributeString("ActionGroup", singleaction.ActionGroup, false);
                                output.WriteAttributeString("Hidden", singleaction.Hidden);
                                output.WriteAttributeString("Removed", singleaction.Removed);
                                output.WriteAttributeString("IsArchived", singleaction.IsArchived);

                                // The blobs are optional and are written as base64 only when
                                // present; a zero-length array still produces an empty element.
                                if (singleaction.PublicBlob != null)
                                {
                                    output.WriteStartElement("PublicData");
                                    output.WriteBase64(singleaction.PublicBlob, 0, singleaction.PublicBlob.Length);
                                    output.WriteEndElement();
                                }

                                if (singleaction.PrivateBlob != null)
                                {
                                    output.WriteStartElement("PrivateData");
                                    output.WriteBase64(singleaction.PrivateBlob, 0, singleaction.PrivateBlob.Length);
                                    output.WriteEndElement();
                                }

                                Noah4SystemCommand getlinkrefcommand = new Noah4SystemCommand();
                                getlinkrefcommand.Command = Noah4SystemCommandEnum.GetActionRefsForAction;
                                getlinkrefcommand.Data = singleaction.ID;

                                // Each referenced action ID becomes a UniqueIDRef child of this
                                // Action, written after the blobs, so links are kept as IDs rather
                                // than as nested data.
                                int[] linkrefs = DatabaseCommandHandler(getlinkrefcommand) as int[];

                                if (linkrefs != null && linkrefs.Length > 0)
                                    foreach (int linkref in linkrefs)
                                    {
                                        output.WriteElementString("UniqueIDRef", linkref.ToString());
                                    }

                                // Closes the Action element; this must come after the UniqueIDRef
                                // children so that they nest inside it.
                                output.WriteEndElement();
                            }
                        }
                        output.WriteEndElement();
                    }
                    output.WriteEndElement();
                }

                Noah4SystemCommand getpatientmodulesetupdatacommand = new Noah4SystemCommand();
                getpatientmodulesetupdatacommand.Command = Noah4SystemCommandEnum.GetPatientModuleSetupData;
                getpatientmodulesetupdatacommand.Data = patientid;

                Noah4PatientModuleSetupData[] patientmodulesetupdata = DatabaseCommandHandler(getpatientmodulesetupdatacommand) as Noah4PatientModuleSetupData[];
                if (patientmodulesetupdata != null)
                {
                    foreach (Noah4PatientModuleSetupData patientmodulesetup in patientmodulesetupdata)
                    {
                        output.WriteStartElement("PatientModuleSetupData");
                        output.WriteAttributeString("ModuleId", patientmodulesetup.ModuleID.ToString());
                        output.WriteBase64Element("SetupData", patientmodulesetup.SetupData);
                        output.WriteEndElement();
                    }
                }


                Noah4SystemCommand getpatientcommentscommand = new Noah4SystemCommand();
                getpatientcommentscommand.Command = Noah4SystemCommandEnum.GetPatientComments;
                getpatientcommentscommand.Data = patientid;

                Noah4PatientComment[] patientcomments = DatabaseCommandHandler(getpatientcommentscommand) as Noah4PatientComment[];
                if (patientcomments != null)
                    foreach (Noah4PatientComment comment in patientcomments)
                    {
                        // Comments that are null or empty are dropped, so a PatientComments
                        // element is written only for a comment with content.
                        if (comment.Comment != null && comment.Comment.Length > 0)
                        {
                            output.WriteStartElement("PatientComments");
                            output.WriteAttributeString("Format", comment.Format.ToString());
                            output.WriteBase64Element("Comment", comment.Comment);
                            output.WriteEndElement();
                        }
                    }

                Noah4SystemCommand getpatientcategoriesforpatientcommand = new Noah4SystemCommand();
                getpatientcategoriesforpatientcommand.Command = Noah4SystemCommandEnum.GetCategoryReferenceBypatientId;
                getpatientcategoriesforpatientcommand.Data = patientid;

                Noah4CategoryReference[] patientCategoryReference = DatabaseCommandHandler(getpatientcategoriesforpatientcommand) as Noah4CategoryReference[];
                if (patientCategoryReference != null)
                    foreach (Noah4CategoryReference patientCategory in patientCategoryReference)
                    {
                        // Each category reference costs a separate lookup by CategoryId.
                        // References whose category is missing or has no name are skipped.
                        Noah4SystemCommand getpatientcategorycommand = new Noah4SystemCommand();
                        getpatientcategorycommand.Command = Noah4SystemCommandEnum.GetCategoryByID;
                        getpatientcategorycommand.Data = patientCategory.CategoryId;

                        Noah4Category category = DatabaseCommandHandler(getpatientcategorycommand) as Noah4Category;
                        if (category != null && category.Name != null)
                        {
                            output.WriteStartElement("PatientCategories");
                            output.WriteAttributeString("Name", category.Name);
                            output.WriteAttributeString("Color", category.Color);
                            output.WriteAttributeString("Order", category.Order.ToString());
                            output.WriteEndElement();
                        }
                    }

                Noah4PatientData patientdatarequest = new Noah4PatientData();
                patientdatarequest.PatientID = patientid;
                // Only patient data of DataType 1 is requested, and the PatientData element is
                // written only when the result has bytes.
                patientdatarequest.DataType = 1;

                Noah4SystemCommand getpatientdatacommand = new Noah4SystemCommand();
                getpatientdatacommand.Command = Noah4SystemCommandEnum.GetPatientData;
                getpatientdatacommand.Data = patientdatarequest;

                Noah4PatientData patientdata = DatabaseCommandHandler(getpatientdatacommand) as Noah4PatientData;
                if (patientdata != null)
                {
                    if (patientdata.Data != null && patientdata.Data.Length > 0)
                    {
                        output.WriteStartElement("PatientData");
                        output.WriteAttributeString("DataType", patientdata.DataType.ToString());
                        output.WriteBase64Element("Data", patientdata.Data);
                        output.WriteEndElement();
                    }
                }

                Noah4SystemCommand getpatientidentificationscommand = new Noah4SystemCommand();
                getpatientidentificationscommand.Command = Noah4SystemCommandEnum.GetPatientIdentifications;
                getpatientidentificationscommand.Data = patientid;

                Noah4PatientIdentification[] patientidentifications = DatabaseCommandHandler(getpatientidentificationscommand) as Noah4PatientIdentification[];
                if (patientidentifications != null)
                    foreach (Noah4PatientIdentification patientidentification in patientidentifications)
                    {
                        output.WriteStartElement("PatientIdentification");
                        output.WriteAttributeString("ManufactureID", patientidentification.ManufactureID.ToString());
                        output.WriteAttributeString("IdentificationData", patientidentification.IdentificationData);
                        output.WriteEndElement();
                    }

                output.WriteEndElement();
                output.WriteEndDocument();
                // The caller reads the bytes with MemoryStream.ToArray, which still works after a
                // MemoryStream has been closed.
                output.Close();
            }

            // The directory entry is added only after the full record has been written, so a
            // failure while building the record leaves no entry for this patient. The offset ties
            // the entry to the start of the record's blob.
            m_patientdirectorywriter.WriteStartElement("Patient");
            StreamPatientInfo(m_patientdirectorywriter, patient);
            m_patientdirectorywriter.WriteAttributeString("PatientRecordOffset", offset.ToString());
            m_patientdirectorywriter.WriteEndElement();

        }

        private void ExportUsedUsers(Stream stream)
        {
            // Each collected user is queried again, and users that are no longer found are
            // skipped, so the Users document can hold fewer entries than UsedUsers.
            using (NoahXmlWriter output = new NoahXmlWriter(stream))
            {
                output.WriteStartDocument();
                output.WriteStartElement("Users");

                foreach (int i in UsedUsers)
                {
                    Noah4User usr;
                    Noah4SystemCommand cmd = new Noah4SystemCommand();
                    cmd.Command = Noah4SystemCommandEnum.GetUser;
                    cmd.Data = i;
                    usr = DatabaseCommandHandler(cmd) as Noah4User;
                    if (usr != null)
                    {
                        output.WriteStartElement("User");
                        output.WriteElementString("Initials", usr.Initials);
                        output.WriteElementString("Name", usr.Name);
                        output.WriteElementString("UserName", usr.UserName);
                        output.WriteEndElement();
                    }
                }
                output.WriteEndElement();
                output.WriteEndDocument();
                output.Close();
            }
        }

        //Export Patient
        public long ExportPatient(int patientid)
        {
            long patientstartoffset = 0;
            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // Captured before the record is built and written, so this is the offset at
                    // which the patient's blob begins. The same value goes into the directory
                    // entry and is returned.
                    patientstartoffset = writer.Position;
                    ExportPatient(patientid, ms, patientstartoffset);
                    // The blob is appended only after the whole record has been built in memory,
                    // so a patient that fails halfway adds nothing to the file.
                    writer.WriteBlob(ms.ToArray(), 517u, true);
                }
            }
            catch (Exception e)
            {
                Nhax_Export.log.Error("Exportpatient:", e);
                // Rethrown after logging so that the caller sees the failure and decides whether
                // to continue.
                throw;
            }

            return patientstartoffset;
        }

        //Export Users
        public long ExportUsers()
        {
            long offset=0;
            // Calling this again overwrites UserOffset, so the root section only points at the
            // most recent users blob.
            rootsection.UserOffset = writer.Position;
            using (MemoryStream ms = new MemoryStream())
            {
                ExportUsedUsers(ms);
                offset = writer.Position;
                writer.WriteBlob(ms.ToArray(), 515u, true);
            }
            return offset;
        }

        //Finalize
        public void NHA_Finalize()
        {
            // The directory blob starts at the current position, which is after every patient blob
            // and users blob written so far.
            rootsection.PatientDirectoryOffset = writer.Position;
            
            if (m_patientdirectorywriter != null)
            {
                // Closing the Patients element and the document before ToArray makes the directory
                // a complete XML document.
                m_patientdirectorywriter.WriteEndElement();
                m_patientdirectorywriter.WriteEndDocument();
                m_patientdirectorywriter.Close();
                m_patientdirectorywriter.Dispose();
                m_patientdirectorywriter = null;
            }
            writer.WriteBlob(m_patientdirectory.ToArray(), 514u, true);
            
            // Rewrites the header at position 0 with the offsets now known; without this step the
            // file keeps the zero offsets written by the constructor.
            WriteRootSection();

            writer.Close();
        }

        //Write Root Section
        void WriteRootSection()
        {
            // The previous position is not restored, so this is only called before any other blob
            // and as the final write before Close.
            writer.Position = 0;
            writer.WriteBlob(Nha_utils.RawSerialize(rootsection), 513u, false );
        }       

        /// <summary>
        /// Releases the writers and streams but does not finalize. If NHA_Finalize has not run, the
        /// file keeps the header written by the constructor, with zero offsets and no directory
        /// blob.
        /// </summary>
        public void Dispose()
        {
            InternalDispose(true);
        }

        private bool _disposed = false;
        /// <summary>
        /// The flag makes repeated calls do nothing, and each field is nulled as it is released.
        /// </summary>
        private void InternalDispose(bool disposing)
        {
            //Guards against to it getting called twice (from the Dispose() Method)
            if (!this._disposed)
            {
                //true when the client calls Dispose()
                if (disposing)
                {
                    //cleanup when Dispose() is called explicitly
                    GC.SuppressFinalize(this);

                    // This is already null when NHA_Finalize has run, because finalizing disposes
                    // and clears it.
                    if (m_patientdirectorywriter != null)
                    {
                        m_patientdirectorywriter.Dispose();
                        m_patientdirectorywriter = null;
                    }
                    if (writer != null)
                    {
                        writer.Dispose();
                        writer = null;
                    }
                    if (m_patientdirectory != null)
                    {
                        m_patientdirectory.Dispose();
                        m_patientdirectory = null;
                    }
                    // With the writers and the user list cleared, this instance is finished; a new
                    // file needs a new exporter.
                    UsedUsers = null;
                }
            }
            this._disposed = true;
        }
    }

}
