/*
 * Imports patients, sessions, actions and users from a binary NHA container file into the database
 * through the business API. The constructor opens the file and deserializes the root section at
 * offset 0. That section's offsets locate the patient directory, the per-client XML blobs and the
 * user list. Each client's XML is walked CLIENT, then SESSIONS/SESSION, then ACTION, and every
 * database read or write goes through DatabaseCommandHandler as a Noah4SystemCommand. Action cross
 * references are collected in per-document dictionaries and resolved only after every action of
 * that document has been stored. The instance fields for the forced patient, the import option and
 * the action maps hold state across these calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;
using log4net;
using System.IO;
using System.Diagnostics;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// Holds the open file reader from construction until Dispose. The per-import state (forced
    /// patient, import option, action maps, patient create date) lives in instance fields, so two
    /// imports running at once on one instance would mix that state.
    /// </summary>
    public class NHA_Import : IDisposable
    {
        /// <summary>
        /// Created in the constructor and set to null by InternalDispose. Every ReadBlob call goes
        /// through it, so reads need it to still be open.
        /// </summary>
        BlobReaderBase reader;

        /// <summary>
        /// Static, so every instance shares it. LoadDocument, ImportXml and GetUserListFromXML
        /// reset it, then store the encoding named in the XML declaration of the document they just
        /// loaded.
        /// </summary>
        static string SourceEncoding = "";
        /// <summary>
        /// Field mapping tables keyed by a code. PutField looks up the table for a client's
        /// CountryCode and falls back to table 0.
        /// </summary>
        private readonly ClientFields clientfieldmap = new ClientFields();
        /// <summary>
        /// When true, the patient number becomes the database ID padded to seven digits, and any
        /// forced patient number is ignored.
        /// </summary>
        private bool bUseAutoNumbering;

        
        /// <summary>
        /// Attribute names read from each CLIENT element in this order and passed to PutField as
        /// source names. An absent attribute is passed on as an empty string, because it is read
        /// with bAllownull false.
        /// </summary>
        static readonly string[] N3ClientFields = new string[] {
            "ClientNo",    //1
            "FirstName",    //2
            "LastName",    //3
            "MiddleName",    //4
            "Salutation",    //5
            "Title",    //6
            "Address1",    //7
            "Address2",    //8
            "Address3",    //9
            "State",    //10
            "Zip",    //11
            "City",    //12
            "PhoneHome",    //13
            "PhoneWork",    //14
            "PhoneFax",    //15
            "SSNumber",    //16
            "ClientGroup",    //17
            "EMail",    //18
            "Alpha1",    //19
            "Alpha2",    //20              
            "Alpha3",    //21
            "Alpha4",    //22
            "Alpha5",    //23
            "Alpha6",    //24
            "Alpha7",    //25
            "Alpha8",    //26
            "Alpha9",    //27
            "Alpha10",    //28
            "Alpha11",    //29
            "Alpha12",    //30
            "Alpha13",    //31
            "Alpha14",    //32
            "Alpha15"  //33
        };
        
        /// <summary>
        /// Callback used by GetNoah4PatientDirectory: the number of entries read so far and the
        /// total number of entries in the directory.
        /// </summary>
        public delegate void Progress(int current, int total);
        /// <summary>
        /// Number of directory entries that failed to load in GetNoah4PatientDirectory. The
        /// constructor sets it to zero, and it is never reset afterwards.
        /// </summary>
        public int importerrors;

        /// <summary>
        /// Opens the file and reads its root section. Any failure, including a null root blob, is
        /// logged, the reader is disposed, and the caller sees a single ArgumentException whose
        /// message is a resource key.
        /// </summary>
        public NHA_Import(string filename, BusinessAPI _businessserver, bool bUseAutoNumbering)
        {
            try
            {
                this.importerrors = 0;
                this._businessserver = _businessserver;
                this.bUseAutoNumbering = bUseAutoNumbering;
                // Fixes the culture used by getDate. Its formats contain ':', which ParseExact
                // treats as the culture's time separator.
                MyCultureInfo = new System.Globalization.CultureInfo("en-US");
                reader = new BlobReaderBase(filename);
                // Offset 0 holds the root section. A null blob is treated as a file that is not in
                // the expected format.
                byte[] dat = reader.ReadBlob(0);

                if (dat == null)
                {
                    throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
                }

                // Copies the raw bytes into the RootSection layout. The offsets it holds drive
                // every later ReadBlob call.
                this.rootsection = (RootSection)Nha_utils.RawDeserialize(dat, this.rootsection.GetType());
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Error importing Nha file {0}", ex);
                this.Dispose();
                throw new ArgumentException("ErrorMessagesRes:tbInvalidImportFile");
            }
        }



        /// <summary>
        /// Root section of the open file, giving the offsets of the patient directory and the user
        /// section.
        /// </summary>
        private RootSection rootsection;

        /// <summary>
        /// Passes the command by ref to the business server and returns whatever the server leaves
        /// in that variable; callers cast it to the result type they expect. With no server it
        /// returns null, so every lookup reads as not found.
        /// </summary>
        private object DatabaseCommandHandler(object cmd)
        {
            if (_businessserver != null)
            {
                object cmdtemp = cmd;
                _businessserver.HandleNoahDataWrapper(ref cmdtemp);
                return cmdtemp;

            }
            return null;
        }

        /// <summary>
        /// Fetches the whole user list on each call and returns the ID of the first user whose
        /// Initials equal s exactly (case-sensitive). Returns 0 when no user matches or the reply
        /// is not a user array.
        /// </summary>
        private int GetUserFromUserInitials(string s)
        {
            Noah4SystemCommand cmd = new Noah4SystemCommand();
            cmd.Command = Noah4SystemCommandEnum.GetUsers;
            Noah4User[] result = DatabaseCommandHandler(cmd) as Noah4User[];
            if (result != null)
            {
                foreach (Noah4User i in result)
                {
                    if (i.Initials == s)
                    {
                        return i.ID;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Turns each character into bytes. A character up to 0xFF gives one byte, a wider
        /// character gives two bytes low byte first, and a marker character gives the single byte
        /// written as decimal digits after it. For example, U+0100 gives 0x00 then 0x01.
        /// </summary>
        public static byte[] ConvertStringToByteArray(string s)
        {
            List<byte> bytes = new List<byte>();
            char[] data = s.ToCharArray();
            int index = 0;
            while (index < data.Length)
            {
                try
                {
                    char c = data[index++];
                    int ch = Convert.ToInt32(c);
                    // After the marker, characters are consumed up to and including ';', and only
                    // the digits are kept. For example, the marker followed by "65;" gives the
                    // byte 65.
                    if (ch == 12539) //Charset change code
                    {
                        string code = "";
                        while (c != ';')
                        {
                            c = data[index++];
                            if (Char.IsDigit(c))
                            {
                                code += c;
                            }
                        }
                        // byte.Parse throws for a code above 255 or one with no digits. The catch
                        // below then logs it, and that marker adds no byte.
                        bytes.Add(byte.Parse(code, System.Globalization.NumberStyles.Integer));
                    }
                    else if (ch > 0xff)
                    {
                        // The high byte of a character above 0xFFFF cannot occur, because a .NET
                        // char is 16 bits. So exactly two bytes are added here.
                        bytes.Add(Convert.ToByte(ch & 0xff));
                        bytes.Add(Convert.ToByte((ch & 0xff00) >> 8));
                    }
                    else
                        bytes.Add(Convert.ToByte(c));
                }
                catch (Exception e)
                {
                    // The error is logged and the loop continues. index was already advanced, so
                    // the bad character is skipped. A marker with no closing ';' runs past the
                    // end, and the loop then stops because index exceeds the length.
                    log.Error(e);
                }
            }
            return bytes.ToArray();
        }
        readonly System.Globalization.CultureInfo MyCultureInfo;

        /// <summary>
        /// Returns src unchanged. getText passes every attribute value through it.
        /// </summary>
        private static string ConvertString(string src)
        {
            try
            {
                return src;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return src;
        }

        /// <summary>
        /// Returns the node's Value. That is the text for an attribute node and null for an element
        /// node.
        /// </summary>
        private static string getText(XmlNode objNode)
        {
            return ConvertString(objNode.Value);
        }

        /// <summary>
        /// Returns the named attribute's text, cut to MaxLength characters when MaxLength is
        /// non-zero; for example, MaxLength 64 and a 70-character value return the first 64. A
        /// missing attribute, or a node with no attribute collection, gives null, or "" when
        /// bAllownull is false.
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, bool bAllownull = true, int MaxLength = 0)
        {
            XmlNamedNodeMap x = objNode.Attributes;
            if (x != null)
            {
                XmlNode xn = x.GetNamedItem(AttributeName);
                if (xn != null)
                {
                    string result = getText(xn);
                    if (MaxLength != 0 && !String.IsNullOrEmpty(result) && result.Length > MaxLength)
                    {
                        return result.Substring(0, MaxLength);
                    }
                    else
                    {
                        return result;
                    }
                }
            }
            if (!bAllownull)
                return "";
            return null;
        }

        /// <summary>
        /// Keeps null for a missing attribute and applies only the length limit.
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, int MaxLength)
        {
            return getAttributeData(objNode, AttributeName, true, MaxLength);
        }

        /// <summary>
        /// Applies no length limit and only chooses between null and "" for a missing attribute.
        /// </summary>
        private static string getAttributeData(XmlNode objNode, string AttributeName, bool bAllownull)
        {
            return getAttributeData(objNode, AttributeName, bAllownull, 0);
        }

        /// <summary>
        /// Returns the InnerText of the first node matching the XPath, or "" when none matches.
        /// Callers therefore never receive null from it.
        /// </summary>
        private static string getElementData(XmlNode objNode, string ElementName)
        {
            XmlNode xn;
            if ((xn = objNode.SelectSingleNode(ElementName)) != null)
            {
                return xn.InnerText;
            }

            return "";
        }

        /// <summary>
        /// Parses the token attribute of objNode, or objNode's own value when it is an attribute
        /// node. Returns DateTime.MinValue when the attribute is missing or cannot be parsed, so a
        /// bad date never stops the import.
        /// </summary>
        private DateTime getDate(XmlNode objNode, string token, bool bDateOnly = false)
        {
            string data = "Empty";
            DateTime dateTimeData = DateTime.MinValue;
            try
            {
                // Lets importSession pass an attribute node found by XPath straight in; token is
                // ignored in that case.
                if (objNode.NodeType == XmlNodeType.Attribute)
                {
                    data = objNode.Value;
                }
                else
                {
                    data = getAttributeData(objNode, token);
                }
                if (data != null)
                {
                    char[] TrimChars = { ' ', '\n', '\r' };
                    data = data.Trim(TrimChars);
                    // Accepts a compact date with a 'T' time part, optionally with milliseconds
                    // after a second ':'. It also accepts a compact date alone and a
                    // two-digit-year dotted day.month.year form. Leading and trailing spaces and
                    // line breaks were removed first.
                    string[] Formats = { "yyyyMMddTHH:mm:ss","yyyyMMdd", "dd.MM.yy", "yyyyMMddTHH:mm:ss:fff" };
                    dateTimeData = DateTime.ParseExact(data, Formats, this.MyCultureInfo, System.Globalization.DateTimeStyles.None);
                    // A value falling on this exact day is turned into MinValue, so the MinValue
                    // checks in importAction and importSession treat it as no date.
                    if ((dateTimeData.Year == 1899) && (dateTimeData.Month == 12) && (dateTimeData.Day == 30))
                        dateTimeData = DateTime.MinValue;
                    // Drops the time part; importSession asks for this so a session is keyed by
                    // day only.
                    if (bDateOnly)
                        dateTimeData = dateTimeData.Date;
                }
            }
            catch (Exception e)
            {
                // Only unparseable text reaches here, and it is logged at debug level. A missing
                // attribute gives MinValue without any log entry.
                log.Debug(data);
                log.Debug(e);
            }
            return dateTimeData;
        }

        /// <summary>
        /// Reads a boolean attribute, returning def when the attribute is missing or blank.
        /// "true"/"t" and "false"/"f" match in any case, and any other text is parsed as a number,
        /// where non-zero means true.
        /// </summary>
        private static bool getBoolean(XmlNode objNode, string token, bool def)
        {
            string data = "";
            bool boolData = def;
            try
            {
                data = getAttributeData(objNode, token);
                if (data != null)
                {
                    char[] TrimChars = { ' ', '\n', '\r' };
                    data = data.Trim(TrimChars);
                    switch (data.ToLower())
                    {
                        case "false":
                        case "f":
                            boolData = false;
                            break;
                        case "true":
                        case "t":
                            boolData = true;
                            break;
                        default:
                            if (data.Length > 0)
                            {
                                // For example, "2" gives true and "0" gives false. Text such as
                                // "yes" makes short.Parse throw.
                                boolData = (short.Parse(data) == 0 ? false : true);
                            }
                            break;
                    }
                }
            }
            catch
            {
                // Unlike getDate, a bad value is logged and rethrown, so it aborts the action or
                // patient being read.
                log.DebugFormat("Import exception in getBoolean() Element {0} had value {1}", token, data);
                throw;
            }
            return boolData;
        }

        /// <summary>
        /// Returns def for a missing or blank attribute. Otherwise the trimmed text must parse as a
        /// short, or the exception is logged and rethrown.
        /// </summary>
        private static short getShort(XmlNode objNode, string token, short def)
        {
            string data = "Empty";
            short shortData = def;
            try
            {
                data = getAttributeData(objNode, token);
                if (data != null)
                {
                    char[] TrimChars = { ' ', '\n', '\r' };
                    data = data.Trim(TrimChars);
                    if (data.Length > 0)
                    {
                        shortData = short.Parse(data);
                    }
                }
            }
            catch
            {
                log.DebugFormat("Import exception in getShort() Element {0} had value {1}", token, data);
                throw;
            }
            return shortData;
        }

        /// <summary>
        /// Same rules as getShort but for int. A missing or blank attribute returns def, and
        /// unparseable text is rethrown after logging.
        /// </summary>
        private static int getInt(XmlNode objNode, string token, int def)
        {
            string data = "Empty";
            int intData = def;
            try
            {
                data = getAttributeData(objNode, token);
                if (data != null)
                {
                    char[] TrimChars = { ' ', '\n', '\r' };
                    data = data.Trim(TrimChars);
                    if (data.Length > 0)
                    {
                        intData = int.Parse(data);
                    }
                }
            }
            catch
            {
                log.DebugFormat("Import exception in getInt() Element {0} had value {1}", token, data);
                throw ;
            }
            return intData;
        }

        /// <summary>
        /// Maps trimmed UserID strings to database user IDs. Only positive IDs are stored, so
        /// initials that are not found are looked up again on every use.
        /// </summary>
        readonly SortedList<string, int> cachedUsers = new SortedList<string, int>();
        /// <summary>
        /// Resolves the UserID attribute to a database user ID. It uses the cache first, then a
        /// lookup by initials, and errors from that lookup are swallowed.
        /// </summary>
        private int getUserID(XmlNode objNode)
        {
                int usercode = 0;

                string userid = getAttributeData(objNode, "UserID");
                if (userid != null)
                {
                    char[] TrimChars = { ' ', '\n', '\r' };
                    userid = userid.Trim(TrimChars);
                    try
                    {
                        if (cachedUsers.ContainsKey(userid))
                        {
                            usercode = cachedUsers[userid];
                        }
                        else
                        {
                            usercode = GetUserFromUserInitials(userid);
                            if (usercode > 0)
                            {
                                cachedUsers.Add(userid, usercode);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // Reached both for a missing UserID and for initials that match no user.
                if (usercode == 0)
                {
                    try
                    {
                        // We could not find the user with that UserID!
                        // User with initial ABC is the default user 
                        usercode = GetUserFromUserInitials("ABC");
                    }
                    catch
                    {
                        // The fixed ID 8 is used only if that lookup throws. If it simply finds no
                        // user, usercode stays 0.
                        usercode = 8;
                    }
                }
            return usercode;
        }

        /// <summary>
        /// Has no default, unlike the other readers. A missing DataTypeCode attribute or a
        /// non-numeric value throws, and the exception leaves importAction.
        /// </summary>
        private static short getDataTypeCode(XmlNode objNode)
        {
            string typecode = getAttributeData(objNode, "DataTypeCode");
            char[] TrimChars = { ' ', '\n', '\r' };
            typecode = typecode.Trim(TrimChars);
            return short.Parse(typecode);
        }

        /// <summary>
        /// Decodes the element text as hexadecimal, two characters per byte; for example, "0A1F"
        /// gives the bytes 0x0A and 0x1F. A missing element gives an empty array, because
        /// getElementData returns "".
        /// </summary>
        private static byte[] getElementBlob(XmlNode objNode, string token)
        {
            char[] TrimChars = { ' ', '\n', '\r' };
            byte[] result = null;
            string data = getElementData(objNode, token);
            if (data != null)
            {
                data = data.Trim(TrimChars);

                // Integer division drops a trailing odd character. For example, "ABC" gives one
                // byte, 0xAB.
                int len = data.Length / 2;
                result = new byte[len];
                for (int i = 0; i < len; i++)
                {
                    // A pair that is not hexadecimal makes byte.Parse throw. Nothing here catches
                    // it.
                    result[i] = byte.Parse(data.Substring(i*2, 2), System.Globalization.NumberStyles.HexNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// Per document, maps each action's UNIQUEID from the file to the database action ID it was
        /// stored as or matched to, which is 0 when neither happened. ImportDocument creates and
        /// clears it.
        /// </summary>
        Dictionary<int, int> m_ActionID2UniqueID;
        /// <summary>
        /// Per document, maps the UNIQUEID of each action that has references to the distinct
        /// UNIQUEIDREF values it lists.
        /// </summary>
        Dictionary<int, List<int>> m_ActionRefs;

        /// <summary>
        /// Turns a file UNIQUEID into its database action ID. The indexer throws
        /// KeyNotFoundException for an ID that was not imported.
        /// </summary>
        private int LookUpActionID(int UniqueID)
        {
            return m_ActionID2UniqueID[UniqueID];
        }

        /// <summary>
        /// Runs after every action of the document exists, so references to actions that appear
        /// later in the file can still be resolved. Each referencing action gets its referenced
        /// unique IDs translated to database IDs, and those are written back.
        /// </summary>
        private void UpdateActionRefs()
        {
            if (m_ActionRefs.Count == 0)
                return;
            foreach (var item in m_ActionRefs)
            {
                try
                {
                    // olId is the database ID of the action that holds the references.
                    int olId = LookUpActionID(item.Key);
                    List<int> newActionIDsThisImport = new List<int>();
                    foreach (var oldactionid in item.Value)
                    {
                        int newActionID;
                        // References to unique IDs not seen in this document are dropped. So are
                        // targets whose database ID is 0, and duplicate targets.
                        if (!m_ActionID2UniqueID.TryGetValue(oldactionid, out newActionID))
                            continue;
                        if (newActionID > 0 && !newActionIDsThisImport.Contains(newActionID))
                        {
                            newActionIDsThisImport.Add(newActionID);
                        }
                    }
                    // When nothing resolves, no command is sent, and the action's stored
                    // references are left as they were.
                    if (newActionIDsThisImport.Count > 0)
                    {
                        // Two writes go out for each action: first an empty reference list, then
                        // the resolved IDs.
                        Noah4SystemCommand clearcmd = new Noah4SystemCommand();
                        clearcmd.Command = Noah4SystemCommandEnum.PutActionRefsForAction;
                        clearcmd.Data = new Noah4ActionRefs() { ActionID = olId, ActionRefs = new int[] { } };
                        DatabaseCommandHandler(clearcmd);

                        Noah4SystemCommand cmd = new Noah4SystemCommand();
                        cmd.Command = Noah4SystemCommandEnum.PutActionRefsForAction;


                        cmd.Data = new Noah4ActionRefs() { ActionID = olId, ActionRefs = newActionIDsThisImport.ToArray() };
                        DatabaseCommandHandler(cmd);
                    }
                }
                catch
                {
                    
                }
            }
        }

        /// <summary>
        /// Records every non-blank UNIQUEIDREF child of the action under its UniqueID, skipping
        /// values already listed. The IDs are only resolved later by UpdateActionRefs.
        /// </summary>
        private void importActionRefs(XmlNode objNode, int UniqueID)
        {
            var nodelist = objNode.SelectNodes("UNIQUEIDREF");
            if (nodelist != null)
            {
                int n = nodelist.Count;
                for (int i = 0; i < n; i++)
                {
                    XmlNode node = nodelist.Item(i);
                    if (node != null)
                    {
                        var noteidStr = node.InnerText;
                        if (noteidStr != null)
                        {
                            noteidStr = noteidStr.Trim(" \t\n\r".ToCharArray());
                            if (noteidStr.Length > 0)
                            {
                                if (!m_ActionRefs.ContainsKey(UniqueID))
                                {
                                    m_ActionRefs.Add(UniqueID, new List<int>());
                                }
                                // Non-numeric reference text makes int.Parse throw, and that
                                // exception leaves importAction.
                                int id = int.Parse(noteidStr);
                                if (!(m_ActionRefs[UniqueID].Contains(id)))
                                {
                                    m_ActionRefs[UniqueID].Add(id);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds one action from an ACTION element and reuses a matching action already stored for
        /// the session, or inserts a new one. It then records the action's UNIQUEID and references
        /// for UpdateActionRefs.
        /// </summary>
        private void importAction(XmlNode objNode, int SessionID, DateTime defaultcreatedate)
        {
            int ActionID;
            DateTime dt = this.getDate(objNode, "CreateDate");

            //there is a fault in the Noah code that sometimes creates actions with a MinValue createdate
            //in that case use the default createdate which is either the session or patient createdate

            if (dt == DateTime.MinValue)
                dt = defaultcreatedate;

            Noah4Action action = new Noah4Action();

            action.SessionID = SessionID;
            action.ModuleID = getInt(objNode, "ModuleID", 0);

            action.CreateDate = dt;

            // ActionGroup is read as a date too, so a missing attribute gives MinValue.
            dt = getDate(objNode, "ActionGroup");
            action.ActionGroup = dt;

            // A missing format or device code attribute gives 0.
            action.DataFmtExt = getShort(objNode, "DataFmtCodePriv", 0);
            action.DataFmtStd = getShort(objNode, "DataFmtCodeStd", 0);
            action.DataTypeCode = getDataTypeCode(objNode);
            // The description is cut to 64 characters, and a missing attribute gives "".
            action.Description = getAttributeData(objNode, "Description", false, 64);
            action.DeviceType = getShort(objNode, "DevTypeCode", 0);

            dt = this.getDate(objNode, "LastModifiedDate");
            action.LastModifiedDate = dt;

            action.Removed = getBoolean(objNode, "Removed", false);
            action.Hidden = getBoolean(objNode, "Hidden", false);
            action.UserID = getUserID(objNode);
            // A missing PublicData or PrivateData element gives an empty array, not null.
            action.PublicBlob = getElementBlob(objNode, "PublicData");
            action.PrivateBlob = getElementBlob(objNode, "PrivateData");

            // The duplicate check runs before any insert, so importing the same file twice reuses
            // stored actions instead of adding copies.
            var actionIfAllreadyHaveIt = GetActionIfWeAllreadyHaveIt(action);
            //check if we allready have this action
            if (actionIfAllreadyHaveIt == null)
            {
                Noah4SystemCommand cmd = new Noah4SystemCommand();
                cmd.Command = Noah4SystemCommandEnum.PutNoah4Action;
                cmd.Data = action;
                // The inserted action is taken from the server's reply. If the reply is not a
                // Noah4Action, ActionID stays 0 below.
                actionIfAllreadyHaveIt = DatabaseCommandHandler(cmd) as Noah4Action;
            }

            ActionID = 0;
            if (actionIfAllreadyHaveIt != null)
                ActionID = actionIfAllreadyHaveIt.ID;

            log.DebugFormat("Importing Action : {0}, {1}, {2}, {3}, {4}, {5}",
                             ActionID, SessionID, action.CreateDate, action.Description, action.ModuleID, action.ActionGroup);
            String actionUniqueID = getElementData(objNode, "UNIQUEID");

            // An action without a UNIQUEID can neither be referenced nor carry references.
            if (actionUniqueID.Length > 0)
            {
                int UniqueActionID = int.Parse(actionUniqueID);
                // Dictionary.Add throws if a UNIQUEID appears twice in one document, and the
                // exception leaves importAction.
                m_ActionID2UniqueID.Add(UniqueActionID, ActionID);
                importActionRefs(objNode, UniqueActionID);
            }

            // Counts actions handled for the current patient, whether reused or inserted.
            // ImportPatient resets it.
            this.m_ActionCount++;
        }

        /// <summary>
        /// Actions already stored for the session currently being imported. importActions sets it
        /// and clears it.
        /// </summary>
        Noah4Action[] SnapshootOfActionsForSession;

        /// <summary>
        /// Returns the first stored action of the session whose descriptive fields all match. Dates
        /// are compared to the second. The blobs, UserID and SessionID are not compared; the
        /// snapshot already belongs to this session.
        /// </summary>
        Noah4Action GetActionIfWeAllreadyHaveIt(Noah4Action action)
        {
            if (SnapshootOfActionsForSession != null)
            {
                foreach (var a in SnapshootOfActionsForSession)
                {
                    bool same = true;

                    if (action.ModuleID != a.ModuleID) same = false;

                    if (action.ActionGroup != a.ActionGroup) same = false;

                    if (!IsSameDateTime(action.CreateDate, a.CreateDate)) same = false;

                    if (action.DataFmtExt != a.DataFmtExt) same = false;

                    if (action.DataFmtStd != a.DataFmtStd) same = false;

                    if (action.DataTypeCode != a.DataTypeCode) same = false;

                    if (action.Description != a.Description) same = false;

                    if (action.DeviceType != a.DeviceType) same = false;

                    if (!IsSameDateTime(action.LastModifiedDate, a.LastModifiedDate)) same = false;

                    if (action.Removed != a.Removed) same = false;

                    if (action.Hidden != a.Hidden) same = false;

                    if (same)
                    {
                        return a;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Compares year through second and ignores milliseconds and Kind. For example, two times
        /// that differ only by 500 milliseconds count as the same.
        /// </summary>
        private static bool IsSameDateTime(DateTime a, DateTime b)
        {
            if (a.Year != b.Year) return false;

            if (a.Month != b.Month) return false;

            if (a.Day != b.Day) return false;

            if (a.Hour != b.Hour) return false;

            if (a.Minute != b.Minute) return false;

            if (a.Second != b.Second) return false;

            return true;

        }

        /// <summary>
        /// Imports every ACTION child of the session element against one snapshot of the session's
        /// stored actions.
        /// </summary>
        private void importActions(XmlNode objNode, int SessionID, DateTime defaultcreatedate)
        {
            Noah4SystemCommand cmdwanted = new Noah4SystemCommand();
            cmdwanted.Command = Noah4SystemCommandEnum.GetNoah4ActionsForSession;
            cmdwanted.Data = SessionID;
            // The snapshot is taken once, before any insert. Actions inserted during this loop are
            // therefore not in it, and two identical ACTION elements in one session are both
            // stored.
            SnapshootOfActionsForSession = DatabaseCommandHandler(cmdwanted) as Noah4Action[];
            try
            {
                XmlNodeList nodelist = objNode.SelectNodes("ACTION");
                if (nodelist != null)
                {
                    int n = nodelist.Count;
                    for (int i = 0; i < n; i++)
                    {
                        XmlNode node = nodelist.Item(i);
                        if (node != null)
                        {
                            this.importAction(node, SessionID, defaultcreatedate);
                        }
                    }
                }
            }
            finally
            {
                // Clearing it in finally keeps a snapshot from one session from being matched
                // against another session's actions, even after an exception.
                SnapshootOfActionsForSession = null;
            }
        }

        /// <summary>
        /// Reads the session date (day only), gets the session for that date and patient from the
        /// server, and imports its actions.
        /// </summary>
        private void importSession(XmlNode objNode, int PatientID)
        {
            DateTime dt = this.getDate(objNode, "CreateDate", true);

            //if there is a fault in the NHA export and the session has a minvalue createdate
            //we should maybe use the patient createdate
            if (dt == DateTime.MinValue)
            {
                XmlNode node;
                // When this finds nothing, the fallback looks at the CLIENT element: from SESSION,
                // ParentNode is SESSIONS, and '..' from there is CLIENT.
                node = objNode.SelectSingleNode("/@CreateDate");
                if (node == null)
                {
                    node = objNode.ParentNode.SelectSingleNode("../@CreateDate");
                }
                if (node == null)
                {
                    // With no CreateDate attribute on the client, the value ImportPatient read
                    // into m_PatientCreateDate is used, which may itself be MinValue.
                    dt = m_PatientCreateDate;
                }
                else
                {
                    // Passing the attribute node makes getDate read its Value directly.
                    dt = this.getDate(node, "CreateDate", true);
                }
            }

            Noah4SystemCommand cmd = new Noah4SystemCommand();
            cmd.Command = Noah4SystemCommandEnum.GetPutNoah4Session;
            cmd.Data = new Noah4Session() { CreateDate = dt, PatientID = PatientID };
            // No usable reply means the session's actions are skipped.
            Noah4Session session = DatabaseCommandHandler(cmd) as Noah4Session;
            if (session != null)
            {
                log.DebugFormat("Importing Session : {0}, {1}, {2}", session.ID, dt, PatientID);
                // The session date becomes the fallback for actions that have no valid CreateDate.
                importActions(objNode, session.ID, dt);
            }
        }

        /// <summary>
        /// Imports each SESSION child of the SESSIONS element, in document order, for the given
        /// patient.
        /// </summary>
        private void importSessions(XmlNode objNode, int PatientID)
        {
            XmlNodeList nodelist = objNode.SelectNodes("SESSION");
            if (nodelist != null)
            {
                int n = nodelist.Count;
                for (int i = 0; i < n; i++)
                {
                    XmlNode node = nodelist.Item(i);
                    if (node != null)
                    {
                        importSession(node, PatientID);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the patient property named by FieldName. Both spellings of the referral name go to
        /// Referral, and unknown names are ignored.
        /// </summary>
        static void PutNoah4PatientFieldData(Noah4Patient p, string FieldName, string value)
        {
            switch (FieldName)
            {
                case "PatientNo": p.PatientNo = value; break;
                case "FirstName": p.FirstName = value; break;
                case "LastName": p.LastName = value; break;
                case "MiddleName": p.MiddleName = value; break;
                case "Address1": p.Address1 = value; break;
                case "Address2": p.Address2 = value; break;
                case "Address3": p.Address3 = value; break;
                case "Salutation": p.Salutation = value; break;
                case "Zip": p.Zip = value; break;
                case "City": p.City = value; break;
                case "Country": p.Country = value; break;
                case "CreatedBy": p.CreatedBy = value; break;
                case "Title": p.Title = value; break;
                case "Province": p.Province = value; break;
                case "HomePhone": p.HomePhone = value; break;
                case "WorkPhone": p.WorkPhone = value; break;
                case "SSNumber": p.SSNumber = value; break;
                case "EMail": p.EMail = value; break;
                case "Insurance1": p.Insurance1 = value; break;
                case "Insurance2": p.Insurance2 = value; break;
                case "Referral":
                case "Refferal": p.Referral = value; break;
                case "Physician": p.Physician = value; break;
                case "MobilePhone": p.MobilePhone = value; break;
                case "Other1": p.Other1 = value; break;
                case "Other2": p.Other2 = value; break;
            }
        }

        /// <summary>
        /// Copies value into every destination field whose mapping entry has this source name. One
        /// source can fill several fields, and a source with no entry is dropped.
        /// </summary>
        void PutField(int lcid, Noah4Patient p, string nhafieldname, string value)
        {
            // lcid receives the CLIENT's CountryCode value here.
            ClientFieldMappingConvertersConverterField[] cffields = clientfieldmap.GetStrings(lcid);
            if (cffields == null)
            {
                // Table 0 is used when no table exists for that code.
                cffields = clientfieldmap.GetStrings(0);
            }
            foreach (var item in cffields)
            {
                if (item.Source == nhafieldname)
                {
                    PutNoah4PatientFieldData(p, item.Destination, value);
                }
            }
        }

        /// <summary>
        /// Imports one CLIENT element as a patient and then its sessions. The option chosen for the
        /// directory entry decides whether the forced patient is replaced, merged into, or whether
        /// a new patient is created.
        /// </summary>
        private void ImportPatient(XmlNode objNode, string ForcedPatientNo, int defCountryCode, int defLanguageCode)
        {
            Noah4Patient patient;
            // With a forced ID the existing patient is loaded. If it is not found, a new patient
            // is used.
            if (this.m_ForcedPatientID != 0)
            {
                //check if patient already exists here

                Noah4SystemCommand cmd = new Noah4SystemCommand();
                cmd.Command = Noah4SystemCommandEnum.GetPatient;
                cmd.Data = m_ForcedPatientID;
                patient = DatabaseCommandHandler(cmd) as Noah4Patient;

                if (patient == null)
                {
                    patient = new Noah4Patient();
                }
            }
            else
            {
                patient = new Noah4Patient();
            }
            switch (m_NativeImportOptions)
            {
                // Replace deletes the forced patient and starts over with an empty patient.
                // Without a forced ID nothing is deleted.
                case NativeImportOptions.Replace:
                    if (this.m_ForcedPatientID != 0)
                    {
                        Noah4SystemCommand cmd1 = new Noah4SystemCommand();
                        cmd1.Command = Noah4SystemCommandEnum.DeletePatient;
                        // SkipSendEvent is set on these writes; NHA_ImportFinalize sends one
                        // patient list notification at the end.
                        cmd1.SkipSendEvent = true;
                        cmd1.Data = m_ForcedPatientID;
                        DatabaseCommandHandler(cmd1);
                        patient = new Noah4Patient();
                    }
                    break;
                case NativeImportOptions.New:
                    break;
                case NativeImportOptions.Merge:
                    break;
            }

            this.m_ActionCount = 0;

            int countrycode = getInt(objNode, "CountryCode", defCountryCode);

            // Read in every mode, because importSession uses it as the last fallback for session
            // dates.
            m_PatientCreateDate = getDate(objNode, "CreateDate");

            // Merge writes no patient data. Its sessions are added under the ID of the patient
            // loaded above.
            if (m_NativeImportOptions != NativeImportOptions.Merge)
            {
                patient.CreateDate = m_PatientCreateDate;

                patient.Gender = getShort(objNode, "Sex", -1);
                patient.BirthDate = getDate(objNode, "BirthDate");
                patient.UserID = getUserID(objNode);
                foreach (var item in N3ClientFields)
                {
                    // Absent attributes arrive as "". A mapped field therefore gets an empty
                    // string rather than null.
                    PutField(countrycode, patient, item, getAttributeData(objNode, item, false));
                }
                patient.ActivePatient = 1;
                // An existing patient keeps its GUID; only a patient without one gets a new GUID.
                if (patient.PatientGUID == Guid.Empty)
                {
                    patient.PatientGUID = Guid.NewGuid();
                }


                // A forced number is used only when auto numbering is off and the number is not
                // blank.
                if (!bUseAutoNumbering && !String.IsNullOrWhiteSpace(ForcedPatientNo))
                {
                    patient.PatientNo = ForcedPatientNo;
                }

                // The reply is cast straight to int as the patient's database ID.
                patient.ID = (int)DatabaseCommandHandler(new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent = true, Data = patient });
                if (bUseAutoNumbering)
                {
                    // For example, ID 42 gives "0000042". A second write stores that number when
                    // it differs from the current one.
                    String patno = patient.ID.ToString("D7");
                    if (String.IsNullOrEmpty(patient.PatientNo) || patient.PatientNo != patno)
                    {
                        patient.PatientNo = patno;
                        DatabaseCommandHandler(new Noah4SystemCommand() { Command = Noah4SystemCommandEnum.PutPatient, SkipSendEvent = true, Data = patient });
                    }
                }
            }
                // Sessions are imported in every mode, under patient.ID.
                XmlNode node = objNode.SelectSingleNode("SESSIONS");
                if (node != null)
                {
                    importSessions(node, patient.ID);
                }
        }

        /// <summary>
        /// Fills the patient object from a CLIENT element without any database write. It is used to
        /// build directory entries.
        /// </summary>
        void ImportPatient2Patient(XmlNode objNode, Noah4Patient patient, int defCountryCode, int defLanguageCode)
        {
            int countrycode = getInt(objNode, "CountryCode", defCountryCode);
            patient.Gender = getShort(objNode, "Sex", -1);
            patient.BirthDate = getDate(objNode, "BirthDate");
            m_PatientCreateDate = getDate(objNode, "CreateDate");
            patient.CreateDate = m_PatientCreateDate;
            patient.UserID = getUserID(objNode);
            foreach (var item in N3ClientFields)
            {
                PutField(countrycode, patient, item, getAttributeData(objNode, item, false));
            }
            patient.ActivePatient = 1;
        }

        
        /// <summary>
        /// Actions handled for the current patient; reset at the start of each ImportPatient.
        /// </summary>
        private int m_ActionCount;

        /// <summary>
        /// Create date of the CLIENT being imported; importSession's last fallback.
        /// </summary>
        private DateTime m_PatientCreateDate;

        /// <summary>
        /// Database ID of the patient to overwrite or merge into; 0 means create a new patient.
        /// ImportXml sets it.
        /// </summary>
        private int m_ForcedPatientID;

        /// <summary>
        /// Import mode for the current document, set by ImportXml and read by ImportPatient.
        /// </summary>
        private NativeImportOptions m_NativeImportOptions;

        /// <summary>
        /// Imports each CLIENT child in document order, passing the same forced number to each one.
        /// </summary>
        private void ImportPatients(XmlNode objNode, string ForcedPatientNo, int defCountryCode, int defLanguageCode)
        {
            XmlNodeList nodelist = objNode.SelectNodes("CLIENT");
            if (nodelist != null)
            {
                int n = nodelist.Count;
                for (int i = 0; i < n; i++)
                {
                    XmlNode node = nodelist.Item(i);
                    if (node != null)
                    {
                        this.ImportPatient(node, ForcedPatientNo, defCountryCode, defLanguageCode);
                    }
                }
            }
        }

        /// <summary>
        /// Fills the same patient object from each CLIENT child, so with several clients the last
        /// one's values win.
        /// </summary>
        void ImportPatients2Patient(XmlNode objNode, Noah4Patient patient, int defCountryCode, int defLanguageCode)
        {
            XmlNodeList nodelist = objNode.SelectNodes("CLIENT");
            if (nodelist != null)
            {
                int n = nodelist.Count;
                for (int i = 0; i < n; i++)
                {
                    XmlNode node = nodelist.Item(i);
                    if (node != null)
                    {
                        this.ImportPatient2Patient(node, patient, defCountryCode, defLanguageCode);
                    }
                }
            }
        }

        /// <summary>
        /// User the CLIENT_NO set in the Xml file
        /// </summary>
        /// <param name="xmldomdoc"></param>
        /// <param name="defCountryCode"></param>
        /// <param name="defLanguageCode"></param>
        private void ImportDocument(XmlNode xmldomdoc, string ForcedPatientNo, int defCountryCode, int defLanguageCode)
        {
            // Creates fresh action maps, imports all clients, then resolves action references
            // across the whole document. The maps are cleared afterwards. A document without a
            // CLIENTS element imports nothing.
            XmlNode node = xmldomdoc.SelectSingleNode("CLIENTS");
            if (node != null)
            {
                m_ActionRefs = new Dictionary<int, List<int>>();
                m_ActionID2UniqueID = new Dictionary<int, int>();

                // References are resolved only after this call, once every action of the document
                // has a database ID.
                ImportPatients(node, ForcedPatientNo, defCountryCode, defLanguageCode);

                //update actionrefs
                UpdateActionRefs();

                //actionrefs is only used during import so free it up afterwards
                m_ActionID2UniqueID.Clear();
                m_ActionRefs.Clear();
            }

        }

        /// <summary>
        /// Fills patient from the document's clients without writing to the database. A document
        /// with no CLIENTS element leaves it empty.
        /// </summary>
        void ImportDocument2Patient(XmlNode xmldomdoc, Noah4Patient patient, int defCountryCode, int defLanguageCode)
        {
            XmlNode node = xmldomdoc.SelectSingleNode("CLIENTS");
            if (node != null)
            {
                ImportPatients2Patient(node, patient, defCountryCode, defLanguageCode);
            }
        }

        /// <summary>
        /// Loads a client's XML from bytes or a string and imports it with the given mode and
        /// forced patient. The document's declared encoding is recorded in SourceEncoding.
        /// </summary>
        void ImportXml(Object xmldata, NativeImportOptions Options, string ForcedPatientNo, int ForcedPatientID, int defCountryCode, int defLanguageCode)
        {
            this.m_NativeImportOptions = Options;
            this.m_ForcedPatientID = ForcedPatientID;

            XmlDocument xmldomdoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched.
            xmldomdoc.XmlResolver = null;
            if (xmldata.GetType() == typeof(byte[]))
            {
                LoadDocument(xmldomdoc, (byte[])xmldata);
            }
            else
            if (xmldata.GetType() == typeof(string))
            {
                string xmlText = (string)xmldata;
                // Strings are first stripped of characters that XML does not allow, so LoadXml
                // does not reject them.
                xmldomdoc.LoadXml(RemoveUnknownCharsFromString(xmlText));
            }
            else
            {
                // Any type other than byte[] or string is refused.
                throw new InvalidDataException(string.Format("Unexpected datatype {0}", xmldata.GetType()));
            }
            SourceEncoding = "";
            if (xmldomdoc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
            {
                XmlDeclaration decl = (XmlDeclaration)xmldomdoc.FirstChild;
                SourceEncoding = decl.Encoding;
            }

            ImportDocument(xmldomdoc, ForcedPatientNo, defCountryCode, defLanguageCode);
        }

        /// <summary>
        /// Builds a directory entry from one client's XML. LoadDocument itself disables the
        /// resolver.
        /// </summary>
        void GetPatientInfoFromXML(byte[] xmldata, out Noah4PatientDirectory patient, int defCountryCode, int defLanguageCode)
        {
            patient = new Noah4PatientDirectory();
            XmlDocument xmldomdoc = new XmlDocument();
            LoadDocument(xmldomdoc, xmldata);
            ImportDocument2Patient(xmldomdoc, patient, defCountryCode, defLanguageCode);
        }

        /// <summary>
        /// Reads the text of every Users/UserID element from bytes or a string, using the same
        /// loading rules as ImportXml.
        /// </summary>
        void GetUserListFromXML(ref Object xmldata, out string[] Users)
        {
            Users = null;
            XmlDocument xmldomdoc = new XmlDocument();
            xmldomdoc.XmlResolver = null;
            System.Collections.ArrayList UserList = new System.Collections.ArrayList();
            if (xmldata.GetType() == typeof(byte[]))
            {
                LoadDocument(xmldomdoc, (byte[])xmldata);
            }
            else
            if (xmldata.GetType() == typeof(string))
            {
                string xmlText = (string)xmldata;
                xmldomdoc.LoadXml(RemoveUnknownCharsFromString(xmlText));
            }
            else
            {
                throw new InvalidDataException(string.Format("Unexpected datatype {0}", xmldata.GetType()));
            }
            SourceEncoding = "";
            if (xmldomdoc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
            {
                XmlDeclaration decl = (XmlDeclaration)xmldomdoc.FirstChild;
                SourceEncoding = decl.Encoding;
            }

            XmlNode node = xmldomdoc.SelectSingleNode("Users");
            if (node != null)
            {
                XmlNodeList nodelist = node.SelectNodes("UserID");
                if (nodelist != null)
                {
                    int n = nodelist.Count;
                    for (int i = 0; i < n; i++)
                    {
                        XmlNode node2 = nodelist.Item(i);
                        if (node2 != null)
                        {
                            // Takes the UserID element's first child as its text. An empty element
                            // has no child.
                            UserList.Add(node2.FirstChild.Value);
                        }
                    }
                }
            }
            Users = new string[UserList.Count];
            for (int i = 0; i < UserList.Count; i++)
            {
                Users[i] = (string)UserList[i];
            }
        }

        /// <summary>
        /// Compares each character code of match with the byte at the same position. Only the
        /// shorter length is checked, so a byte array shorter than match can still return true.
        /// </summary>
        static bool ByteMatch(ref byte[] bytes,string match)
        {
            for(int i=0;i < match.Length && i < bytes.Length;i++)
            {
                if (match[i] != bytes[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Chooses how to decode the bytes. Data starting with '&lt;' but no declaration, or with
        /// the exact bare version-1.0 declaration, is converted from Encoding.Default to UTF-8 and
        /// parsed as text. Any other data is loaded from a stream, which lets XmlDocument use its
        /// declared encoding or byte order mark.
        /// </summary>
        static void LoadDocument(XmlDocument doc, byte[] xmlbytedata)
        {
            SourceEncoding = "";
            doc.XmlResolver = null;
            bool bUseDefaultEncoding = false;
            // A first byte other than '<', such as a byte order mark, means stream loading.
            if (xmlbytedata[0] != 0x3c)
                bUseDefaultEncoding = false;
            else
            {
                if (ByteMatch(ref xmlbytedata, "<?xml "))
                {
                    // Only this declaration, written exactly and without an encoding attribute, is
                    // decoded with the default encoding. A declaration naming an encoding goes to
                    // stream loading.
                    if (ByteMatch(ref xmlbytedata, "<?xml version=\"1.0\" ?>"))
                    {
                        bUseDefaultEncoding = true;
                    }
                    else
                    {
                        bUseDefaultEncoding = false;
                    }
                }
                else
                    bUseDefaultEncoding = true;
            }
            if (bUseDefaultEncoding)
            {
                // The bytes are reinterpreted from Encoding.Default to UTF-8 and then decoded as
                // UTF-8 text.
                byte[] utfdata = Encoding.Convert(Encoding.Default, Encoding.UTF8, xmlbytedata);
                doc.LoadXml(Encoding.UTF8.GetString(utfdata));
            }
            else
            {
                MemoryStream Mem = new MemoryStream(xmlbytedata);
                doc.Load(Mem);
            }
            // Records the declared encoding, which may be empty when the declaration names none.
            if (doc.FirstChild.NodeType == XmlNodeType.XmlDeclaration)
            {
                XmlDeclaration decl = (XmlDeclaration)doc.FirstChild;
                SourceEncoding = decl.Encoding;
            }
        }

        static string RemoveUnknownCharsFromString(string s)
        {
            for (int i = 0; i < s.Length; i++)
            {
                // Both halves of a valid surrogate pair are kept and skipped together.
                if (char.IsSurrogatePair(s, i))
                {
                    i++;
                    continue;
                }
                bool accept = false;
                int charcode = s[i];
                if (charcode == 9) accept = true;
                if (charcode == 10) accept = true;
                if (charcode == 13) accept = true;
                if ((charcode >= 0x20) && (charcode <= 0xD7FF)) accept = true;
                if ((charcode >= 0xE000) && (charcode <= 0xFFFD)) accept = true;
                if ((charcode >= 0x10000) && (charcode <= 0x10FFFF)) accept = true;

                if (!accept)
                {
                    s = s.Remove(i, 1);
                    // The index steps back so the character that shifted into position i is
                    // checked next.
                    i--;
                }
            }
            return s;
        }

        /// <summary>
        /// Read the client info entry at the given index from the patient directory section of the native file
        /// </summary>
        /// <param name="inp"></param>
        /// <returns></returns>
        private static PatientSectionClientInfo GetClientInfo(ref byte[] inp, int index)
        {
            // Record i starts at i * PatientSectionClientInfo.Size in the directory blob; for
            // example, with a size of 200, index 3 starts at byte 600. The number of bytes read is
            // the marshalled size of the struct.
            var cinfo = default(PatientSectionClientInfo);
            int offset = index * PatientSectionClientInfo.Size;
            using (MemoryStream MemStream = new MemoryStream(inp))
            {
                using (BinaryReader reader = new BinaryReader(MemStream))
                {
                    reader.BaseStream.Position = offset;
                    byte[] data = reader.ReadBytes(System.Runtime.InteropServices.Marshal.SizeOf(cinfo));
                    cinfo = (PatientSectionClientInfo)Nha_utils.RawDeserialize(data, cinfo.GetType());
                }
            }
            return cinfo;
        }

        /// <summary>
        /// Reads the patient directory blob and splits it into fixed-size client records.
        /// </summary>
        public PatientSectionClientInfo[] GetPatientInfo()
        {
            byte[] b = ReadBlob(this.rootsection.PatientDirectoryOffset);
            // Integer division drops a partial record at the end. For example, a 250-byte blob
            // with 100-byte records gives two entries.
            NumberOfClients = b.Length / PatientSectionClientInfo.Size;
            PatientSectionClientInfo[] patients = new PatientSectionClientInfo[NumberOfClients];
            for (int i = 0; i < NumberOfClients; i++)
            {
                patients[i] = GetClientInfo(ref b, i);
            }
            return patients;
        }

        /// <summary>
        /// Imports the client blob at the entry's offset. The entry's patient number is passed only
        /// when ForceUseThisPatientNo is set.
        /// </summary>
        public void ImportPatient(Noah4PatientDirectory pd, int defCountryCode, int defLanguageCode)
        {
            byte[] b = ReadBlob(pd.offset);
            ImportXml(b,
                      pd.ImportOption,
                      pd.ForceUseThisPatientNo ? pd.PatientNo : null,
                      pd.forcedid, defCountryCode, defLanguageCode);
        }

        /// <summary>
        /// Entry count of the directory, set by GetPatientInfo and reported to the progress
        /// callback.
        /// </summary>
        private int NumberOfClients;

        /// <summary>
        /// Loads the client XML at the record's file offset into a directory entry. The entry keeps
        /// that offset for a later ImportPatient, with no forced ID and mode New as defaults.
        /// </summary>
        public Noah4PatientDirectory GetNoah4PatientFromPatientInfo(
                      PatientSectionClientInfo pd, int defCountryCode, int defLanguageCode)
        {
            Noah4PatientDirectory result = new Noah4PatientDirectory();
            XmlDocument xmldomdoc = new XmlDocument();
            byte[] b = ReadBlob(pd.FileOffset);
            LoadDocument(xmldomdoc, b);
            ImportDocument2Patient(xmldomdoc, result, defCountryCode, defLanguageCode);

            result.offset = pd.FileOffset;
            result.forcedid = 0;
            result.ImportOption = NativeImportOptions.New;
            return result;
        }

        /// <summary>
        /// Builds the patient directory entry by entry. An entry that fails is logged, counted in
        /// importerrors and left out of the list.
        /// </summary>
        public List<Noah4PatientDirectory> GetNoah4PatientDirectory(int defCountryCode, int defLanguageCode, Progress pgs)
        {
            PatientSectionClientInfo[] plist = GetPatientInfo();

            List<Noah4PatientDirectory> pll = new List<Noah4PatientDirectory>();

            foreach (var item in plist)
            {
                try
                {
                    pll.Add(GetNoah4PatientFromPatientInfo(item, defCountryCode, defLanguageCode));
                    if (pgs != null)
                    {
                        // The callback fires after every tenth entry only. For example, 25 entries
                        // give calls at 10 and 20 and none at the end.
                        if ((pll.Count % 10) == 0)
                        {//only invoke every 10 to not slow down the progress
                            pgs(pll.Count, NumberOfClients);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Identifies the failed entry by the names stored in the binary record, since
                    // its XML could not be read.
                    log.ErrorFormat("Getting Patient Information from Nha file {0}, {1}, {2}", item.PatientNo ?? "null", item.FirstName ?? "null", item.LastName ?? "null");
                    log.Error(ex);
                    importerrors++;
                }
            }
            return pll;
        }

        /// <summary>
        /// Returns the text of each Users/UserID element in the user section, in document order.
        /// </summary>
        public string[] GetUserList()
        {
            List<string> l = new List<string>();
            byte[] b = ReadBlob(rootsection.UserOffset);
            XmlDocument xmldomdoc = new XmlDocument();

            LoadDocument(xmldomdoc, b);

            XmlNode node = xmldomdoc.SelectSingleNode("Users");
            if (node != null)
            {
                XmlNodeList nodelist = node.SelectNodes("UserID");
                if (nodelist != null)
                {
                    int n = nodelist.Count;
                    for (int i = 0; i < n; i++)
                    {
                        XmlNode node2 = nodelist.Item(i);
                        if (node2 != null)
                        {
                            l.Add(node2.FirstChild.Value);
                        }
                    }
                }
            }
            return l.ToArray();
        }

        /// <summary>
        /// Adds every user ID from the file's user section that matches no existing user's
        /// initials. A new user is created inactive, with the ID as its name, user name and
        /// initials, and an empty password.
        /// </summary>
        public void NHA_ImportUserSection()
        {
            Noah4SystemCommand SystemCommand = new Noah4SystemCommand();
            SystemCommand.Command = Noah4SystemCommandEnum.GetUsers;
            Noah4User[] users = DatabaseCommandHandler(SystemCommand) as Noah4User[];

            byte[] b = ReadBlob(rootsection.UserOffset);
            XmlDocument m_xmldoc;
            m_xmldoc = new XmlDocument();
            m_xmldoc.XmlResolver = null;
            // Loaded from a stream, unlike GetUserList, so the bytes are decoded by their
            // declaration or byte order mark rather than by LoadDocument's rules.
            MemoryStream Mem = new MemoryStream(b);
            m_xmldoc.Load(Mem);
            XmlNodeList id_nodes = m_xmldoc.SelectNodes("Users/UserID");
            if (id_nodes != null)
            {
                foreach (XmlNode id_Node in id_nodes)
                {
                    string userid = id_Node.FirstChild.Value;
                    bool bNew = true;
                    if (users != null)
                    {
                        foreach (Noah4User user in users)
                        {
                            // Matching is exact and case-sensitive on Initials.
                            if (user.Initials == userid)
                            {
                                bNew = false;
                                break;
                            }
                        }
                    }
                    if (bNew)
                    {
                        Noah4User user = new Noah4User();
                        user.Initials = userid;
                        user.Name = userid;
                        user.UserName = userid;
                        user.Rights = 2;
                        // ID 0 on a PutUser command is sent for each new user.
                        user.ID = 0;
                        user.UserActive = false;
                        user.Password = "";
                        user.CreateDate = DateTime.Now;
                        Noah4SystemCommand cmd = new Noah4SystemCommand();
                        cmd.Command = Noah4SystemCommandEnum.PutUser;
                        cmd.Data = user;
                        DatabaseCommandHandler(cmd);
                    }
                }
            }
        }

        /// <summary>
        /// Patient writes and deletes in this class set SkipSendEvent; this sends one
        /// UpdatePatientList notification to all instead.
        /// </summary>
        public void NHA_ImportFinalize(bool SendEventDone = true)
        {
                Noah4SystemCommand cmd2 = new Noah4SystemCommand();
                cmd2.Command = Noah4SystemCommandEnum.SendNotificationToAll;
                cmd2.Data = new Noah4Notification() { NotificationType = Noah4NotificationTypeEnum.UpdatePatientList };
                DatabaseCommandHandler(cmd2);
        }

        /// <summary>
        /// Returns the blob stored at the given file offset.
        /// </summary>
        byte[] ReadBlob(long offset)
        {
            return reader.ReadBlob(offset);
        }
        /// <summary>
        /// May be null, in which case DatabaseCommandHandler returns null for every command.
        /// </summary>
        private readonly BusinessAPI _businessserver;
        private bool _disposed;

        /// <summary>
        /// Closes the file. A second call does nothing, because _disposed is set.
        /// </summary>
        public void Dispose()
        {
            this.InternalDispose(true);
        }

        private void InternalDispose(bool disposing)
        {
            if (!this._disposed)
            {
                if (disposing)
                {
                    // There is no finalizer body here; GC.SuppressFinalize only marks the object
                    // as not needing finalization.
                    GC.SuppressFinalize(this);
                    if (reader != null)
                    {
                        // Closes and then disposes the reader and drops the reference, so a later
                        // ReadBlob finds no reader.
                        reader.Close();
                        reader.Dispose();
                        reader = null;
                    }
                }
                this._disposed = true;
            }
        }
    }
}
