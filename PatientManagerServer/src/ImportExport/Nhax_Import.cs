/*
 * Reads an Nhax import file through BlobReaderBase and writes its users and patients into the
 * database as BusinessAPI commands. The constructor opens the file, deserializes the root section
 * from blob offset 0 and checks its magic number. The root section gives the offsets of an XML
 * user section and an XML patient directory, and each directory entry gives the offset of one
 * patient's XML record. ImportPatient turns that record into commands for the patient and its
 * sessions, actions, setup data, comments, categories, data and identifications, then links
 * actions to each other in a second pass. Every database call goes through DatabaseCommandHandler,
 * and the reader stays open until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

using Privevex.Noah.BusinessAPI;
using log4net;
using NoahSystemCS_SharedLib;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Keeps one open blob reader for its whole life. A caller constructs it, calls
    /// NHAx_ImportUserSection, reads GetPatientDirectory, calls ImportPatient for each chosen
    /// entry, then NHAx_ImportFinalize and Dispose. Importing users first lets getUserID match the
    /// initials on patients and actions to real users instead of falling back.
    /// </summary>
    public class Nhax_Import : IDisposable
    {
        #region Variables

        /// <summary>
        /// The value the deserialized root section must carry. The constructor rejects, disposes
        /// and throws for any file whose root holds a different value.
        /// </summary>
        private const Int64 MagicNumber = 48057234596338056L;

        /// <summary>
        /// Opened in the constructor and set to null by Dispose, so any ReadBlob call after Dispose
        /// fails.
        /// </summary>
        private BlobReaderBase reader;
        /// <summary>
        /// When true, ImportPatient replaces each patient number with the database ID padded to
        /// seven digits.
        /// </summary>
        private bool bUseAutoNumbering;
        /// <summary>
        /// Filled once in the constructor from blob 0. Its UserOffset and PatientDirectoryOffset
        /// point at the XML sections read later.
        /// </summary>
        internal RootxSection rootsection;
        /// <summary>
        /// Holds the actions already stored for the session being imported. It is set per session
        /// in ImportPatient and reset to null in a finally block, so GetActionIfWeAllreadyHaveIt
        /// only matches within that one session.
        /// </summary>
        private Noah4Action[] SnapshootOfActionsForSession;
        /// <summary>
        /// Fixed culture for DateTime.ParseExact in getDate, so parsing does not depend on the
        /// server's regional settings.
        /// </summary>
        private readonly CultureInfo MyCultureInfo = new CultureInfo("en-US");

        #endregion Variables

        #region Database methodes

        /// <summary>
        /// Throug this function we can replace the
        /// way we talk to the datbase, if has been done to
        /// enable offline importing toolr
        /// </summary>
        private object DatabaseCommandHandler(object cmd)
        {
            // With no business server every call returns null. The `as` casts in callers then
            // yield null, and the `(int)` unboxing casts in ImportPatient throw.
            if (_businessserver != null)
            {
                // HandleNoahDataWrapper takes the command by ref and may replace it with its
                // result, so the possibly replaced object is what gets returned.
                object a = cmd;
                _businessserver.HandleNoahDataWrapper(ref a);
                return a;
            }
            return null;
        }

        #endregion Database methodes

        #region Constructor

        /// <summary>
        /// Stays null when the caller passes null. DatabaseCommandHandler checks for that case on
        /// every call.
        /// </summary>
        private readonly BusinessAPI _businessserver = null;

        /// <summary>
        /// Create import tool using exsting businessserver
        /// </summary>
        /// <param name="filename">Filename</param>
        /// <param name="_businessserver">businessserver</param>
        /// <param name="bUseAutoNumbering">if we should use auto numbering</param>
        public Nhax_Import(string filename, BusinessAPI _businessserver, bool bUseAutoNumbering)
        {
            // Any failure while opening or deserializing is caught below, including the
            // ArgumentException for a missing root blob, and rethrown as the same resource-keyed
            // ArgumentException.
            try
            {
                this.bUseAutoNumbering = bUseAutoNumbering;
                this._businessserver = _businessserver;
                reader = new BlobReaderBase(filename);

                // The root section always sits at offset 0. A null result is treated as an invalid
                // file.
                byte[] root = reader.ReadBlob(0);
                if (root == null)
                {
                    throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
                }
                // RawDeserialize maps the raw root bytes onto the RootxSection layout. The type
                // passed in is taken from the field itself.
                rootsection = (RootxSection)Nha_utils.RawDeserialize(root, rootsection.GetType());

            }
            catch (Exception ex)
            {
                // The reader is closed before rethrowing, because a constructor that throws leaves
                // the caller no object to dispose.
                Nha_utils.log.ErrorFormat("Error importing Nhax file {0}", ex);
                this.Dispose();
                throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
            }

            // Checked outside the try, so this rejection is logged with the value found, written
            // in hex, rather than with an exception.
            if(rootsection.MagicNumber != MagicNumber)
            {
                Nha_utils.log.ErrorFormat("Error importing Nhax file invalid MagicNumber {0}", rootsection.MagicNumber.ToString("X"));
                this.Dispose();
                throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
            }
        }

        #endregion Constructor

        #region Users


        /// <summary>
        /// Adds every user from the file's Users/User list whose initials match no existing user.
        /// Existing users are left unchanged, and a duplicate initial within the file is compared
        /// only against the list fetched at the start.
        /// </summary>
        public void NHAx_ImportUserSection()
        {
            // Fetched once before the loop. Users created inside the loop are not added to this
            // array.
            Noah4User[] users = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetUsers }) as Noah4User[];
            byte[] data = ReadBlob(rootsection.UserOffset);
            XmlDocument myXmlDocument = new XmlDocument();
            using (MemoryStream strm = new MemoryStream(data))
            {
                myXmlDocument.Load(strm);

                XmlNodeList Users = myXmlDocument.SelectNodes("Users/User");
                if (Users != null)
                {
                    foreach (XmlNode user in Users)
                    {
                        // getElementData returns an empty string, not null, when the Initials
                        // element is missing. A user with no initials then matches any existing
                        // user whose initials are empty.
                        String initials = getElementData(user, "Initials");
                        bool bFound = false;

                        //find if we have this user
                        if (users != null)
                            foreach (Noah4User u in users)
                            {
                                if (u.Initials == initials)
                                {
                                    bFound = true;
                                    break;
                                }
                            }

                        if (!bFound)
                        {
                            Noah4User u = new Noah4User();
                            u.Initials = initials;
                            // Name is cut to 30 characters and UserName to 20. For example, a
                            // 35-character name keeps its first 30 characters.
                            u.Name = getElementData(user, "Name", 30);
                            u.UserName = getElementData(user, "UserName", 20);
                            // New users are created inactive, with an empty password, rights level
                            // 2 and ID 0, and with the current time as their creation date.
                            u.Rights = 2;
                            u.ID = 0;
                            u.UserActive = false;
                            u.Password = "";
                            u.CreateDate = DateTime.Now;
                            Noah4SystemCommand cmd = new Noah4SystemCommand();
                            cmd.Command = Noah4SystemCommandEnum.PutUser;
                            cmd.Data = u;
                            DatabaseCommandHandler(cmd);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ImportPatient writes its patient records with SkipSendEvent set. This method then sends
        /// a single UpdatePatientList notification to all clients once the import is done.
        /// </summary>
        public void NHAx_ImportFinalize(bool SendEventDone = true)
        {
            DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.SendNotificationToAll, Data = new Noah4Notification { NotificationType = Noah4NotificationTypeEnum.UpdatePatientList } });
        }

        /// <summary>
        /// Fetches the full user list on every call and returns the ID of the first user whose
        /// initials match exactly. It returns 0 when there is no match or no server.
        /// </summary>
        private int GetUserFromUserInitials(string s)
        {
            Noah4User[] users = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetUsers }) as Noah4User[];
            if (users != null)
                foreach (Noah4User u in users)
                {
                    if (u.Initials == s)
                    {
                        return u.ID;
                    }
                }
            return 0;
        }


        #endregion Users

        #region Lowlevel Objects

        /// <summary>
        /// For attribute nodes this is the attribute's text value.
        /// </summary>
        private static string getText(XmlNode objNode)
        {
            return objNode.Value;
        }

        /// <summary>
        /// Returns the named attribute's value, cut to MaxLength characters when MaxLength is
        /// non-zero. A missing attribute gives null, or an empty string when bAllownull is false.
        /// For example, with MaxLength 5 the value "abcdefgh" becomes "abcde".
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, bool bAllownull = true, int MaxLength = 0)
        {
            var attributes = objNode.Attributes;
            if (attributes != null)
            {
                var el = attributes.GetNamedItem(AttributeName);
                if (el != null)
                {
                    string s = getText(el);
                    if ((MaxLength != 0) && !string.IsNullOrEmpty(s) && (s.Length > MaxLength))
                    {
                        return s.Substring(0, MaxLength);
                    }
                    return s;
                }
            }
            return bAllownull ? null : "";
        }

        /// <summary>
        /// Shorthand that keeps null for a missing attribute while applying a length limit.
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, int MaxLength)
        {
            return getAttributeData(objNode, AttributeName, true, MaxLength);
        }

        /// <summary>
        /// Reads the inner text of the first child element matching the XPath name. A missing
        /// element gives an empty string, never null.
        /// </summary>
        private static string getElementData(XmlNode objNode, string ElementName, int MaxLength = 0)
        {
            XmlNode xNode;
            if ((xNode = objNode.SelectSingleNode(ElementName)) != null)
            {
                string s = xNode.InnerText;
                if ((MaxLength != 0) && !string.IsNullOrEmpty(s) && (s.Length > MaxLength))
                {
                    return s.Substring(0, MaxLength);
                }
                return s;
            }
            return "";
        }

        /// <summary>
        /// Decodes a base64 child element. Empty or whitespace text gives null, which lets callers
        /// fall back to an attribute of the same name. Malformed base64 throws FormatException.
        /// </summary>
        private static byte[] GetBlobData(XmlNode objNode, string ElementName)
        {
            string x = getElementData(objNode, ElementName);
            return !string.IsNullOrWhiteSpace(x) ? Convert.FromBase64String(x) : null;
        }

        /// <summary>
        /// Attribute version of GetBlobData, used as the fallback when the element form is absent.
        /// </summary>
        private static byte[] GetBlobDataAttribute(XmlNode objNode, string AttributeName)
        {
            string x = getAttributeData(objNode, AttributeName);
            return !string.IsNullOrWhiteSpace(x) ? Convert.FromBase64String(x) : null;
        }

        /// <summary>
        /// Parses a date from the named attribute, or from the node's own value when the node is
        /// itself an attribute. It returns DateTime.MinValue when the attribute is missing or the
        /// text matches none of the formats. Parse failures are logged at debug level and never
        /// thrown.
        /// </summary>
        private DateTime getDate(XmlNode objNode, string token, bool bDateOnly = false)
        {
            string s = "Empty";
            DateTime returnValue = DateTime.MinValue;
            try
            {
                if (objNode.NodeType == XmlNodeType.Attribute)
                {
                    s = objNode.Value;
                }
                else
                {
                    s = getAttributeData(objNode, token);
                }
                if (s != null)
                {
                    // Only spaces and line breaks are trimmed; a tab left in the text makes
                    // ParseExact fail.
                    s = s.Trim(new char[] { ' ', '\n', '\r' });

                    // ParseExact tries each pattern in turn against the whole string. Date-only
                    // forms give midnight, and the ":fff" forms take milliseconds after a colon
                    // rather than a dot.
                    string[] formats = {
                        "yyyyMMddTHH:mm:ss",
                        "yyyyMMdd",
                        "dd.MM.yy",
                        "yyyyMMddTHH:mm:ss:fff", 
                        "yyyy-MM-ddTHH:mm:ss",
                        "yyyy-MM-dd",
                        "yyyy-MM-ddTHH:mm:ss:fff"};

                    returnValue = DateTime.ParseExact(s, formats, MyCultureInfo, DateTimeStyles.None);
                    // A parsed value that lands on this one calendar day is stored as
                    // DateTime.MinValue, the same result as a missing date.
                    if (returnValue.Year == 1899 && returnValue.Month == 12 && returnValue.Day == 30)
                        returnValue = DateTime.MinValue;
                    // Used for session dates so that all actions from the same day resolve to the
                    // same session key.
                    if (bDateOnly)
                    {
                        returnValue = returnValue.Date;
                    }
                }
            }
            catch (Exception ex)
            {
                Nha_utils.log.Debug(s);
                Nha_utils.log.Debug(ex);
            }
            return returnValue;
        }

        /// <summary>
        /// Accepts "true"/"t" and "false"/"f" in any case, or a number where non-zero means true.
        /// For example, "2" gives true and "0" gives false. A missing or blank attribute returns
        /// def. Text that is neither a keyword nor a short integer is logged and the exception
        /// rethrown.
        /// </summary>
        private static bool getBoolean(XmlNode objNode, string token, bool def)
        {
            string s = "";
            bool returnValue = def;
            try
            {
                s = getAttributeData(objNode, token);
                if (s != null)
                {
                    s = s.Trim(new char[] { ' ', '\n', '\r' });
                    switch (s.ToLower())
                    {
                        case "false":
                        case "f":
                            returnValue = false;
                            break;
                        case "true":
                        case "t":
                            returnValue = true;
                            break;
                        default:
                            if (s.Length > 0)
                            {
                                returnValue = short.Parse(s) != 0;
                            }
                            break;
                    }
                }
            }
            catch
            {
                Nha_utils.log.DebugFormat("Import exception in getBoolean() Element {0} had value {1}", token, s);
                throw;
            }
            return returnValue;
        }

        /// <summary>
        /// Returns def for a missing or blank attribute. Anything else goes through short.Parse, so
        /// "abc" throws FormatException and "40000" throws OverflowException, each logged and
        /// rethrown.
        /// </summary>
        private static short getShort(XmlNode objNode, string token, short def)
        {
            string s = "Empty";
            short returnValue = def;
            try
            {
                s = getAttributeData(objNode, token);
                if (s != null)
                {
                    s = s.Trim(new char[] { ' ', '\n', '\r' });
                    if (s.Length > 0)
                    {
                        returnValue = short.Parse(s);
                    }
                }
            }
            catch
            {
                Nha_utils.log.DebugFormat("Import exception in getShort() Element {0} had value {1}", token, s);
                throw;
            }
            return returnValue;
        }

        /// <summary>
        /// A missing or blank attribute yields a fresh random Guid, not a fixed default. Malformed
        /// text is logged and rethrown.
        /// </summary>
        private static Guid getGuid(XmlNode objNode, string token)
        {
            string s = "Empty";
            Guid returnValue = Guid.NewGuid();
            try
            {
                s = getAttributeData(objNode, token);
                if (s != null)
                {
                    s = s.Trim(new char[] { ' ', '\n', '\r' });
                    if (s.Length > 0)
                    {
                        returnValue = Guid.Parse(s);
                    }
                }
            }
            catch
            {
                Nha_utils.log.DebugFormat("Import exception in getGuid() Element {0} had value {1}", token, s);
                throw;
            }
            return returnValue;
        }

        /// <summary>
        /// Same rules as getShort but with int.Parse, so the range is that of Int32.
        /// </summary>
        private static int getInt(XmlNode objNode, string token, int def)
        {
            string s = "Empty";
            int returnValue = def;
            try
            {
                s = getAttributeData(objNode, token);
                if (s != null)
                {
                    s = s.Trim(new char[] { ' ', '\n', '\r' });
                    if (s.Length > 0)
                    {
                        returnValue = int.Parse(s);
                    }
                }
            }
            catch
            {
                Nha_utils.log.DebugFormat("Import exception in getInt() Element {0} had value {1}", token, s);
                throw;
            }
            return returnValue;
        }

        #endregion Lowlevel Objects

        #region Action Ref helpers

        /// <summary>
        /// Despite its name, the key is the action's UniqueId from the file and the value is the
        /// database action ID. It is filled for one patient at a time in ImportPatient.
        /// </summary>
        private Dictionary<int, int> m_ActionID2UniqueID;
        /// <summary>
        /// Maps an action's file UniqueId to the UniqueIds it refers to, as listed in its
        /// UniqueIDRef children.
        /// </summary>
        private Dictionary<int, List<int>> m_ActionRefs;

        /// <summary>
        /// Translates a file UniqueId into the database action ID. A missing key throws
        /// KeyNotFoundException, which UpdateActionRefs catches per entry.
        /// </summary>
        private int LookUpActionID(int UniqueID)
        {
            // will throw if not found
            return m_ActionID2UniqueID[UniqueID];
        }

        /// <summary>
        /// Second pass, run after every action of the patient has a database ID, because a
        /// reference may point to an action that appears later in the file. Each referring action
        /// gets its reference list translated into database IDs.
        /// </summary>
        private void UpdateActionRefs()
        {
            if (m_ActionRefs.Count == 0)
                return;

            foreach (KeyValuePair<int, List<int>> kp in m_ActionRefs)
            {
                try
                {
                    int ActionID = LookUpActionID((int)kp.Key);
                    List<int> Refs = new List<int>();
                    foreach (int act in kp.Value)
                    {
                        int aID;
                        // References to UniqueIds that this patient's file did not define are
                        // dropped.
                        if (!m_ActionID2UniqueID.TryGetValue(act, out aID))
                            continue;
                        // An ID of 0 means the action could not be stored, so it is skipped.
                        // Duplicates that map to the same database ID are also collapsed.
                        if (aID > 0)
                            if (Refs.Contains(aID) == false)
                                Refs.Add(aID);
                    }

                    if (Refs.Count > 0)
                    {
                        // An empty reference set is written first and the collected set second.
                        // Actions whose references all resolved to nothing get neither write.
                        DatabaseCommandHandler(
                            new Noah4SystemCommand
                            {
                                Command = Noah4SystemCommandEnum.PutActionRefsForAction,
                                Data = new Noah4ActionRefs { ActionID = ActionID, ActionRefs = new int[] { } }
                            });

                        DatabaseCommandHandler(
                            new Noah4SystemCommand
                            {
                                Command = Noah4SystemCommandEnum.PutActionRefsForAction,
                                Data = new Noah4ActionRefs { ActionID = ActionID, ActionRefs = Refs.ToArray() }
                            });
                    }

                }
                catch (Exception ex)
                {
                    // A failure for one action is logged and the loop goes on with the next, so
                    // one bad reference does not stop the rest.
                    Nha_utils.log.ErrorFormat("PatientManagerServer.ImportExport.Nhax_import::UpdateActionRef: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Collects every non-blank UniqueIDRef child of an action into m_ActionRefs under the
        /// action's own UniqueId, ignoring repeats. Text that is not an integer throws
        /// FormatException out of ImportPatient.
        /// </summary>
        private void importActionRefs(XmlNode objNode, int UniqueID)
        {
            XmlNodeList nodes = objNode.SelectNodes("UniqueIDRef");
            if (nodes != null)
            {
                int iMax = nodes.Count;
                for (int i = 0; i < iMax; i++)
                {
                    XmlNode el = nodes.Item(i);
                    if (el != null)
                    {
                        var s = el.InnerText;
                        if (s != null)
                        {
                            s = s.Trim(" \t\n\r".ToCharArray());
                            if (s.Length > 0)
                            {
                                // The list is created only once a usable reference is seen, so
                                // actions without references never appear in m_ActionRefs.
                                if (!m_ActionRefs.ContainsKey(UniqueID))
                                    m_ActionRefs.Add(UniqueID, new List<int>());
                                int UniqueIDRef = int.Parse(s);
                                if (m_ActionRefs[UniqueID].Contains(UniqueIDRef) == false)
                                    m_ActionRefs[UniqueID].Add(UniqueIDRef);
                            }
                        }
                    }
                }
            }
        }
        #endregion Action Ref helpers

        /// <summary>
        /// Caches initials-to-ID lookups for the life of this object. Only successful lookups are
        /// cached, so unknown initials are looked up again each time.
        /// </summary>
        private readonly SortedList<string, int> cachedUsers = new SortedList<string, int>();

        /// <summary>
        /// Resolves the user initials in the given attribute to a user ID. If the attribute is
        /// missing or no user matches, it falls back to the user with initials "ABC".
        /// </summary>
        private int getUserID(XmlNode objNode, string elementname)
        {
            int UserID = 0;
            string s = getAttributeData(objNode, elementname);
            
            if (s != null)
            {
                s = s.Trim(new char[] { ' ', '\n', '\r' });
                try
                {
                    // first use cache
                    if (cachedUsers.ContainsKey(s))
                    {
                        UserID = cachedUsers[s];
                    }
                    else
                    {
                        // then ask businessserver
                        UserID = GetUserFromUserInitials(s);
                        // A result of 0 means no match and is not cached.
                        if (UserID > 0)
                        {
                            cachedUsers.Add(s, UserID);
                        }
                    }
                }
                catch
                {
                }
            }

            // if we don't find the user use initials ABC
            if (UserID == 0)
            {
                try
                {
                    // If no user has these initials either, the result stays 0.
                    UserID = GetUserFromUserInitials("ABC");
                }
                catch
                {
                    // Used only when the lookup itself throws.
                    UserID = 8;
                }
            }
            return UserID;
        }

        /// <summary>
        /// Returns the first action already in the current session snapshot that matches on all
        /// eleven compared fields, or null. Blobs, user and archive flag are not compared, so an
        /// action that differs only in its data still counts as already imported.
        /// </summary>
        private Noah4Action GetActionIfWeAllreadyHaveIt(Noah4Action action)
        {
            if (SnapshootOfActionsForSession != null)
            {
                foreach (Noah4Action a in SnapshootOfActionsForSession)
                {
                    bool bOk = true;
                    // Every field is checked even after a mismatch; only the final flag matters.
                    if (action.ModuleID != a.ModuleID)
                        bOk = false;
                    if (action.ActionGroup != a.ActionGroup)
                        bOk = false;
                    if (!IsSameDateTime(action.CreateDate,a.CreateDate))
                        bOk = false;
                    if (action.DataFmtExt != a.DataFmtExt)
                        bOk = false;
                    if (action.DataFmtStd != a.DataFmtStd)
                        bOk = false;
                    if (action.DataTypeCode != a.DataTypeCode)
                        bOk = false;
                    if (action.Description != a.Description)
                        bOk = false;
                    if (action.DeviceType != a.DeviceType)
                        bOk = false;
                    if (!IsSameDateTime(action.LastModifiedDate, a.LastModifiedDate))
                        bOk = false;
                    if (action.Removed != a.Removed)
                        bOk = false;
                    if (action.Hidden!= a.Hidden)
                        bOk = false;
                    
                    if (bOk)
                    {
                        return a;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Compares down to whole seconds and ignores milliseconds and DateTimeKind. For example,
        /// 10:15:30.250 and 10:15:30.900 count as the same.
        /// </summary>
        private static bool IsSameDateTime(DateTime a, DateTime b)
        {
            if (a.Year != b.Year)
                return false;
            if (a.Month != b.Month)
                return false;
            if (a.Day != b.Day)
                return false;
            if (a.Hour != b.Hour)
                return false;
            if (a.Minute != b.Minute)
                return false;
            if (a.Second != b.Second)
                return false;
            return true;
        }

        #region xmlpatientimport

        /// <summary>
        /// Copies the patient attributes of one XML node onto p. Missing text fields stay null,
        /// missing dates become DateTime.MinValue and a missing Gender becomes -1. It is used both
        /// for full patient records and for directory entries.
        /// </summary>
        private void GetNoah4Patient(XmlNode patient, ref Noah4Patient p)
        {
            // A missing PatientGUID attribute gives a new random Guid from getGuid.
            p.PatientGUID = getGuid(patient, "PatientGUID");

            // UserID holds the resolved user, possibly the fallback, while CreatedBy keeps the raw
            // initials text.
            p.UserID = getUserID(patient, "UserInitials");
            p.CreatedBy = getAttributeData(patient, "UserInitials");

            p.PatientNo = getAttributeData(patient, "PatientNo");
            p.ActivePatient = getShort(patient, "ActivePatient", (short)1);
            p.FirstName = getAttributeData(patient, "FirstName");
            p.LastName = getAttributeData(patient, "LastName");
            p.MiddleName = getAttributeData(patient, "MiddleName");
            p.Gender = getShort(patient, "Gender", (short)-1);
            p.BirthDate = getDate(patient, "BirthDate");
            p.Address1 = getAttributeData(patient, "Address1");
            p.Address2 = getAttributeData(patient, "Address2");
            p.Address3 = getAttributeData(patient, "Address3");
            p.CreateDate = getDate(patient, "CreateDate");
            p.Zip = getAttributeData(patient, "Zip");
            p.City = getAttributeData(patient, "City");
            p.Province = getAttributeData(patient, "Province");
            p.Country = getAttributeData(patient, "Country");
            p.HomePhone = getAttributeData(patient, "HomePhone");
            p.WorkPhone = getAttributeData(patient, "WorkPhone");
            p.MobilePhone = getAttributeData(patient, "MobilePhone");
            p.Title = getAttributeData(patient, "Title");
            p.SSNumber = getAttributeData(patient, "SSNumber");
            p.Salutation = getAttributeData(patient, "Salutation");
            p.Referral = getAttributeData(patient, "Referral");
            p.Physician = getAttributeData(patient, "Physician");
            p.Other1 = getAttributeData(patient, "Other1");
            p.Other2 = getAttributeData(patient, "Other2");
            p.Insurance2 = getAttributeData(patient, "Insurance2");
            p.Insurance1 = getAttributeData(patient, "Insurance1");
            p.EMail = getAttributeData(patient, "EMail");
        }

        /// <summary>
        /// Imports one patient record from the blob at the directory entry's offset. ImportOption
        /// decides how the patient row is obtained: New inserts one, Replace deletes forcedid and
        /// inserts one, Merge loads forcedid as it stands. Sessions, actions and the other
        /// patient-level sections are then added under the resulting ID.
        /// </summary>
        public void ImportPatient(Noah4PatientDirectory patientsectioninfo)
        {
            // Both maps are created fresh for each patient, because UniqueIds are only meaningful
            // within one patient record.
            m_ActionRefs = new Dictionary<int, List<int>>();
            m_ActionID2UniqueID = new Dictionary<int, int>();

            byte[] data = ReadBlob(patientsectioninfo.offset);
            XmlDocument patientDocument = new XmlDocument();
            using (MemoryStream strm = new MemoryStream(data))
            {
                patientDocument.Load(strm);
                XmlNode patient = patientDocument.SelectSingleNode("Patient");

                if (patient != null)
                {
                    Noah4Patient p = null;
                    switch (patientsectioninfo.ImportOption)
                    {
                        case NativeImportOptions.New:
                            p = new Noah4Patient();
                            GetNoah4Patient(patient, ref p);
                            // New patients are always stored as active, whatever the file says.
                            p.ActivePatient = 1;
                            if (p.PatientGUID == Guid.Empty)
                                p.PatientGUID = Guid.NewGuid();
                            // A caller-chosen number overrides the one in the file, for example to
                            // avoid a clash with an existing number.
                            if (patientsectioninfo.ForceUseThisPatientNo)
                                p.PatientNo = patientsectioninfo.PatientNo;
                            // PutPatient returns the new ID as an object; the unboxing cast needs
                            // a non-null int result.
                            p.ID = (int)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent = true, Data = p });
                            break;

                        case NativeImportOptions.Replace:
                            // With forcedid 0 nothing is deleted or created, p stays null and the
                            // check below throws.
                            if (patientsectioninfo.forcedid != 0)
                            {
                                DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.DeletePatient, SkipSendEvent = true, Data = patientsectioninfo.forcedid });
                                p = new Noah4Patient();
                                GetNoah4Patient(patient, ref p);
                                if (patientsectioninfo.ForceUseThisPatientNo)
                                    p.PatientNo = patientsectioninfo.PatientNo;
                                p.ActivePatient = 1;
                                if (p.PatientGUID == Guid.Empty)
                                    p.PatientGUID = Guid.NewGuid();
                                p.ID = (int)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent = true, Data = p });
                            }

                            break;

                        case NativeImportOptions.Merge:
                            // The existing patient is used as stored; its fields are not updated
                            // from the file, and only child records are added.
                            p = DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatient, Data = patientsectioninfo.forcedid }) as Noah4Patient;
                            break;
                    }

                    // Reached when a Replace had no forcedid, a Merge target was not found, or the
                    // option matched no case.
                    if (p == null)
                        throw new ApplicationException("Import error issue");

                    if (bUseAutoNumbering)
                    {
                        // The ID is zero-padded to seven digits, so ID 42 becomes "0000042". The
                        // patient is written again only when its number differs.
                        string pn = p.ID.ToString("D7");
                        if (string.IsNullOrEmpty(p.PatientNo) || (p.PatientNo != pn))
                        {
                            p.PatientNo = pn;
                            DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent = true, Data = p });
                        }
                    }

                    XmlNodeList Sessions = patient.SelectNodes("Sessions/Session");
                    if (Sessions != null)
                    {
                        foreach (XmlNode Session in Sessions)
                        {
                            // Each session is looked up or created by patient and date-only
                            // creation date. Two XML sessions on the same day therefore resolve to
                            // the same session, which the duplicate check below relies on.
                            Noah4Session session = DatabaseCommandHandler(new Noah4SystemCommand
                            {
                                Command = Noah4SystemCommandEnum.GetPutNoah4Session,
                                Data =
                                    new Noah4Session
                                    {
                                        CreateDate = getDate(Session, "CreateDate", true),
                                        PatientID = p.ID
                                    }
                            }) as Noah4Session;

                            if (session != null)
                            {
                                // The snapshot is taken before any action of this session is
                                // added. Actions created during this loop are not in it, so two
                                // identical actions within one file session are both stored.
                                this.SnapshootOfActionsForSession = DatabaseCommandHandler(new Noah4SystemCommand
                                    {
                                        Command = Noah4SystemCommandEnum.GetNoah4ActionsForSession,
                                        Data = session.ID
                                    }) as Noah4Action[];
                                try
                                {
                                    XmlNodeList Actions = Session.SelectNodes("Action");
                                    if (Actions != null)
                                    {
                                        foreach (XmlNode Action in Actions)
                                        {
                                            int UserID = getUserID(Action, "UserInitials");
                                           
                                            // The fields filled here are the ones
                                            // GetActionIfWeAllreadyHaveIt compares against the
                                            // snapshot.
                                            Noah4Action a=  new Noah4Action();
                                            a.CreateDate= getDate(Action, "CreateDate");

                                            a.ModuleID = getInt(Action, "ModuleId", 0);

                                            a.Description = getAttributeData(Action, "Description");

                                            a.LastModifiedDate = getDate(Action, "LastModifiedDate");
                                            a.DataTypeCode = getShort(Action, "DataTypeCode", (short)0);

                                            // The file's DataFmtCodePriv attribute is stored as
                                            // DataFmtExt.
                                            a.DataFmtExt = getShort(Action, "DataFmtCodePriv", (short)0);

                                            a.DataFmtStd = getShort(Action, "DataFmtCodeStd", (short)0);

                                            a.DeviceType = getShort(Action, "DevTypeCode", (short)0);
                                            a.ActionGroup = getDate(Action, "ActionGroup");
                                            a.Hidden = getBoolean(Action, "Hidden", false);
                                            a.Removed = getBoolean(Action, "Removed", false);
                                            a.IsArchived = getBoolean(Action, "IsArchived", false);

                                            {

                                                a.PublicBlob = GetBlobData(Action, "PublicData");
                                                a.PrivateBlob = GetBlobData(Action, "PrivateData");
                                                a.UserID = UserID;
                                                // The stored action is always written with
                                                // IsArchived false, regardless of the attribute read
                                                // above.
                                                a.IsArchived = false;
                                                a.SessionID = session.ID;
                                                Noah4Action CreatedAction = null;

                                                
                                                Noah4Action PreviousImporteddAction = GetActionIfWeAllreadyHaveIt(a);

                                                // we have already imported this just reuse it
                                                if (PreviousImporteddAction != null)
                                                {
                                                    // Reusing the stored action keeps re-imports of the
                                                    // same file from duplicating actions, and gives the
                                                    // reference map a real ID.
                                                    CreatedAction = PreviousImporteddAction;
                                                }
                                                else
                                                {
                                                    CreatedAction =
                                                            DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutNoah4Action, Data = a }) as
                                                            Noah4Action;
                                                }

                                                int ActionUniqueID = getInt(Action, "UniqueId", 0);
                                                // A failed PutNoah4Action leaves ActionID 0.
                                                // UpdateActionRefs later skips references to that
                                                // action.
                                                int ActionID = CreatedAction != null ? CreatedAction.ID : 0;

                                                // Actions without a UniqueId cannot be referred to
                                                // and cannot refer to others.
                                                if (ActionUniqueID != 0)
                                                {
                                                    // A UniqueId repeated within one patient makes Add
                                                    // throw. That ends the import of this patient after
                                                    // the finally block clears the snapshot.
                                                    m_ActionID2UniqueID.Add(ActionUniqueID, ActionID);
                                                    importActionRefs(Action, ActionUniqueID);
                                                }
                                            }
                                        }
                                    }
                                }
                                finally
                                {
                                    // Cleared even on failure, so a later call cannot match
                                    // against another session's actions.
                                    this.SnapshootOfActionsForSession = null;
                                }
                            }
                        }
                    }

                    // POST PROCESS ACTION IDS TO UNIQUEIDS - we need all actions in databe
                    // before we can update they refer to eachother
                    UpdateActionRefs();

                    // Cleared once the references are written. The next ImportPatient call
                    // allocates new maps anyway.
                    m_ActionID2UniqueID.Clear();
                    m_ActionRefs.Clear();

                    // Import seetup data for patienmodule
                    {
                        XmlNodeList PatientModuleSetupData = patient.SelectNodes("PatientModuleSetupData");
                        {
                            if (PatientModuleSetupData != null)
                                foreach (XmlNode bs in PatientModuleSetupData)
                                {
                                    var x = new Noah4PatientModuleSetupData();
                                    x.PatientID = p.ID;
                                    x.ModuleID = getInt(bs, "ModuleId", 0);
                                    // SetupData may come as a base64 child element or as a base64
                                    // attribute. The element form is tried first. If both are
                                    // absent the record is still sent with null data.
                                    x.SetupData = GetBlobData(bs, "SetupData");
                                    if (x.SetupData == null)
                                        x.SetupData = GetBlobDataAttribute(bs, "SetupData");
                                    DatabaseCommandHandler(new Noah4SystemCommand
                                    {
                                        Command = Noah4SystemCommandEnum.PutPatientModuleSetupData,
                                        Data = x
                                    });
                                }
                        }

                        // Import comments
                        {
                            XmlNodeList PatientComments = patient.SelectNodes("PatientComments");
                            if (PatientComments != null)
                                foreach (XmlNode bs in PatientComments)
                                {
                                    var x = new Noah4PatientComment();
                                    x.PatientID = p.ID;
                                    // Comments follow the same element-then-attribute rule as
                                    // setup data. Format defaults to 0.
                                    x.Format = getInt(bs, "Format", 0);
                                    x.Comment = GetBlobData(bs, "Comment");
                                    if (x.Comment == null)
                                        x.Comment = GetBlobDataAttribute(bs, "Comment");
                                    DatabaseCommandHandler(new Noah4SystemCommand
                                    {
                                        Command = Noah4SystemCommandEnum.PutPatientComment,
                                        Data = x
                                    });
                                }
                        }

                        // Import Categories
                        {
                            XmlNodeList PatientCategories = patient.SelectNodes("PatientCategories");
                            if (PatientCategories != null)
                                foreach (XmlNode bs in PatientCategories)
                                {
                                    var x = new Noah4Category();
                                    x.Name = getAttributeData(bs, "Name");
                                    x.Color = getAttributeData(bs, "Color");
                                    x.Order = getInt(bs, "Order", 0);
                                    // PutCategory returns an ID; a value of 0 or less is treated
                                    // as not created. The category is then found by name among the
                                    // existing ones and linked to the patient.
                                    int id = (int)DatabaseCommandHandler(new Noah4SystemCommand
                                        {
                                            Command = Noah4SystemCommandEnum.PutCategory,
                                            Data = x
                                        });
                                    if (id > 0)
                                    {
                                        var r = new Noah4CategoryReference { CategoryId = id, PatientId = p.ID};
                                        DatabaseCommandHandler(new Noah4SystemCommand
                                        {
                                            Command = Noah4SystemCommandEnum.PutCategoryRefeence,
                                            Data = r
                                        });
                                    }
                                    else
                                    {
                                        // look up categories
                                        var cats = DatabaseCommandHandler(new Noah4SystemCommand
                                        {
                                            Command = Noah4SystemCommandEnum.GetCategories,
                                            Data = null
                                        }) as Noah4Category[];

                                        // Only the first category with an exactly equal name is
                                        // linked. With no match, the patient gets no category link
                                        // for this entry.
                                        if (cats != null)
                                            foreach (var c in cats)
                                                if (c.Name == x.Name)
                                                {
                                                    var r = new Noah4CategoryReference { CategoryId = c.id, PatientId = p.ID };
                                                    DatabaseCommandHandler(new Noah4SystemCommand
                                                    {
                                                        Command = Noah4SystemCommandEnum.PutCategoryRefeence,
                                                        Data = r
                                                    });
                                                    break;
                                                }
                                    }
                                }
                        }

                        // Import Patient Data
                        {
                            XmlNodeList PatientData = patient.SelectNodes("PatientData");
                            if (PatientData != null)
                                foreach (XmlNode bs in PatientData)
                                {
                                    var x = new Noah4PatientData();
                                    x.PatientID = p.ID;
                                    // Patient data blobs use the same element-then-attribute
                                    // fallback. DataType defaults to 0.
                                    x.DataType = getInt(bs, "DataType", 0);
                                    x.Data = GetBlobData(bs, "Data");
                                    if (x.Data == null)
                                        x.Data = GetBlobDataAttribute(bs, "Data");
                                  
                                    DatabaseCommandHandler(new Noah4SystemCommand
                                        {
                                            Command = Noah4SystemCommandEnum.PutPatientData,
                                            Data = x
                                        });
                                }
                        }
                        {
                            XmlNodeList PatientIdentification = patient.SelectNodes("PatientIdentification");
                            if (PatientIdentification != null)
                                foreach (XmlNode bs in PatientIdentification)
                                {
                                    var x = new Noah4PatientIdentification();
                                    x.PatientID = p.ID;
                                    x.ManufactureID = getInt(bs, "ManufactureID", 0);

                                    // Identification data is taken as plain attribute text, not
                                    // base64.
                                    x.IdentificationData = getAttributeData(bs, "IdentificationData");
                                    DatabaseCommandHandler(new Noah4SystemCommand
                                        {
                                            Command = Noah4SystemCommandEnum.PutPatientIdentification,
                                            Data = x
                                        });
                                }
                        }
                    }
                }
            }
        }
        #endregion xmlpatientimport

        #region Directoryhandling
        /// <summary>
        /// Builds one directory entry per Patients/Patient node, carrying the patient's fields plus
        /// the offset of its full record. Each entry defaults to NativeImportOptions.New, and a
        /// caller may change the option, forcedid or PatientNo before passing it to ImportPatient.
        /// </summary>
        public List<Noah4PatientDirectory> GetPatientDirectory()
        {
            List<Noah4PatientDirectory> dir = new List<Noah4PatientDirectory>();

            byte[] data = ReadBlob(rootsection.PatientDirectoryOffset);
            XmlDocument myXmlDocument = new XmlDocument();
            using (MemoryStream strm = new MemoryStream(data))
            {
                myXmlDocument.Load(strm);

                XmlNodeList Patients = myXmlDocument.SelectNodes("Patients/Patient");
                if (Patients != null)
                {
                    foreach (XmlNode Patient in Patients)
                    {
                        Noah4PatientDirectory z = new Noah4PatientDirectory();
                        // This assignment compiles only because Noah4PatientDirectory derives from
                        // Noah4Patient, so GetNoah4Patient fills the directory entry itself.
                        Noah4Patient p = z;

                        GetNoah4Patient(Patient, ref p);

                        // A missing PatientRecordOffset gives -1, which is passed unchanged to
                        // ReadBlob when that entry is imported.
                        z.offset = getInt(Patient, "PatientRecordOffset", -1);

                        z.ImportOption = NativeImportOptions.New;
                        dir.Add(z);
                    }
                }
            }
            return dir;
        }
        #endregion Directoryhandling

        #region Files

        /// <summary>
        /// Reads through the reader opened in the constructor. After Dispose the reader is null and
        /// this call fails.
        /// </summary>
        internal byte[] ReadBlob(Int64 offset)
        {
            return reader.ReadBlob(offset);
        }        
        
        #endregion Files

        #region Dispose stuff

        /// <summary>
        /// Safe to call more than once: the reader is released once and then set to null. The
        /// constructor also calls it before throwing.
        /// </summary>
        public void Dispose()
        {
            if( reader != null )
            {
                reader.Close();
                reader.Dispose();
                reader = null;
            }
        }

        #endregion Dispose stuff
    }
}
