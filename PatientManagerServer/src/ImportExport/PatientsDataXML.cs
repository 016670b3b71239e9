/*
 * Builds one XML export document of patients and their actions and saves it to a file. The
 * constructor finds the action data types that have an installed converter from format 100 or 200
 * to format 500 and creates the NOAH_Patients_Export root. Each ExportPatient call reads the
 * patient through the BusinessAPI, collects the patient's actions of those types as format 500 XML
 * text, and appends the patient's fields and actions under the root. XML_Finalize writes the
 * document to the file and must be called before Dispose, which drops the document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;
using NoahSystemCS_SharedLib.Patients;
using BusinessSystemExternalControlsLibrary;
using System.IO;
using log4net;
using System.Text;
using System.Globalization;
 

namespace PatientManagerServer.ImportExport
{
    public class PatientsDataXML : IDisposable
    {
        private const int audiogram = 0x0001;
        private const int hearinginstrumentselectionA = 0x0081;
        private const int hearinginstrumentselectionB = 0x0082;
        private const int hearinginstrumentfittingA = 0x0083; 
        private const int hearinginstrumentfittingB = 0x0084;
        private const int remotecontrolselection = 0x0085;

        private const string DateTimeXmlFormat = "yyyy-MM-ddTHH:mm:ss";
        private const string DateXmlFormat = "yyyy-MM-dd";

        /// <summary>
        /// Caches user initials keyed by user ID, so a user named on many patients costs one
        /// database request per export object.
        /// </summary>
        private readonly Dictionary<int , string> cachedusers=new Dictionary<int , string>();
        private BusinessAPI _BusinessAPI;
        private string _filename = "";
        private string _Datatypes;
        private XmlDocument doc = new XmlDocument();
        private bool _disposed;
        private XmlBase xmlBase = new XmlBase();

        /// <summary>
        /// Sends a command through the BusinessAPI by reference and returns whatever object the API
        /// leaves in that reference, which is the response, not the command. It returns null once
        /// Dispose has cleared the API.
        /// </summary>
        object DatabaseCommandHandler(object cmd)
        {
            if (_BusinessAPI != null)
            {
                object DataObj = cmd;
                _BusinessAPI.HandleNoahDataWrapper(ref DataObj);
                return DataObj;
            }

            return null;
        }

        private string GetUserInitials(int userid)
        {
            // Only successful lookups are cached, so an ID that keeps failing is queried again on
            // every call.
            if (cachedusers.ContainsKey(userid))
            {
                return cachedusers[userid];

            }

            // no caches, make an ask to the database
            var command = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetUser, Data = userid };
            Noah4User user = DatabaseCommandHandler(command) as Noah4User;

            if (user != null && user.Initials != null)
            {
                // The key is the ID of the returned user, not the requested ID.
                cachedusers.Add(user.ID, user.Initials);
                return user.Initials;
            }

            // This fallback is not cached, and neither is a user whose Initials is null.
            return "ABC";
        }

        /// <summary>
        /// A class that assists in creating xml documents containing data that needs to exported.
        /// </summary>
        /// <remarks>
        /// Do not use when exporting data as it contains the entire dataset for database and it will too big.
        /// </remarks>
        /// <param name="filename">File to export to</param>
        /// <param name="businessAPI">Noah BusinessAPI</param>
        public PatientsDataXML(string filename, BusinessAPI businessAPI)
        {
            // The API must be set before GetDataTypes, which reads its action categories and
            // converters.
            _BusinessAPI = businessAPI;
            _filename = filename;
            GetDataTypes();

            //initialize the xmldoc
 			XmlDeclaration xmldec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
 			// The root is appended first so that the declaration can then be inserted before it.
 			doc.AppendChild(xmlBase.CreateElement(doc, 0, "NOAH_Patients_Export"));

			doc.InsertBefore(xmldec, doc.DocumentElement);
            if (doc.DocumentElement != null)
            {
                // The prefixed attribute names are set as literal names on the root and written to
                // the file as given.
                doc.DocumentElement.SetAttribute("xsi:noNamespaceSchemaLocation", "PatientExport.xsd");
                doc.DocumentElement.SetAttribute("xmlns:aud", "http://www.privevex.com/Measurement/Audiogram");
                doc.DocumentElement.SetAttribute("xmlns:his", "http://www.privevex.com/Instrument/Selection");
                doc.DocumentElement.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            }
        }
       
        /// <summary>
        /// Exports a patient to an xml
        /// </summary>
        /// <param name="patientid"></param>
        /// <returns></returns>
        public bool ExportPatient(int patientid)
        {

            // The document element is gone only if the document was emptied; a Dispose call sets
            // doc to null, and then this check throws NullReferenceException instead.
            if (doc.DocumentElement == null)
            {
                return false;
            }

            // This element is appended before the lookup, so it stays in the document, empty, when
            // the patient ID is unknown and the exception below is thrown. GetPatientXML later
            // puts a second Patient element holding the fields inside this one.
            XmlNode node = doc.DocumentElement.AppendChild(xmlBase.CreateElement(doc, 0, "Patient"));

            var cmd = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatient, Data = patientid };
            Noah4Patient noahpatient = DatabaseCommandHandler(cmd) as Noah4Patient;

            if (noahpatient == null)
            {
                throw new ApplicationException(String.Format("CSV Export unknown patientid {0}", patientid));
            }

            Patient4XML patient = new Patient4XML(noahpatient);
            // Actions are gathered first because GetPatientXML writes them from
            // patient.ActionsCollection.
            bool actionsOk = AddActionsToXml(patient);
            // GetPatientXML runs whether or not the actions were gathered. The result is true only
            // when both steps succeeded.
            return GetPatientXML(patient, ref doc, node) && actionsOk;
        }

        public void XML_Finalize()
		{
			//Save the xml to a file
			if (doc != null)
			{
				// The save overwrites the file given to the constructor and writes every patient
				// added so far.
				doc.Save(_filename);
			}
		}

        #region IDisposable Members
        public void Dispose()
        {
            InternalDispose(true);
        }

        private void InternalDispose(bool disposing)
        {
            // A second Dispose does nothing. After the first, XML_Finalize saves nothing because
            // doc is null.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose conrolled resources here
                    GC.SuppressFinalize(this);
                    doc = null;
                    _BusinessAPI = null;
                }
                _disposed = true;
            }
        }
        #endregion

        /// <summary>
        /// Check if action converter is installed from one format to another for the given datatype
        /// </summary>
        /// <param name="dataType"></param>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <returns></returns>
        bool IsActionconverterInstalled(short dataType, short from, short to)
        {
                // Matches only on all three values: the data type plus the exact source and target
                // formats.
                foreach (ActionConverter converter in _BusinessAPI.ActionConverters)
                {
                    if (converter.DataType == dataType && converter.ToDataFmt == to && converter.FromDataFmt == from)
                    {
                        return true;
                    }
                }
            return false;
        }

        private bool AddActionsToXml(Patient4XML p)
        {
            var patienActions = new Noah4PatientActions();
            patienActions.PatientID = p.ID;
            // _Datatypes is the parenthesised, comma-separated code list from GetDataTypes, for
            // example "(1,5)". Only actions of these types are asked for.
            patienActions.DataTypes = _Datatypes;

            var cmd = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetActionsForPatient, Data = patienActions };
            // The response is a Noah4SystemCommand whose Data carries the actions. A null response
            // or Data of another type fails the whole step before any action is read.
            Noah4SystemCommand responseCmd = DatabaseCommandHandler(cmd) as Noah4SystemCommand;

            if (responseCmd == null)
            {
                return false;
            }

            Noah4PatientActions pActions = responseCmd.Data as Noah4PatientActions;

            if (pActions == null)
            {
                return false;
            }

            bool success = true;
            // Each action is handled on its own. A failure is logged, that action is left out, and
            // the loop goes on, so the result is false if any single action failed.
            foreach (Noah4Action noahaction in pActions.Actions)
            {
                if (noahaction != null)
                {
                    try
                    {
                        object dataOut = null;

                        // Data already in format 500 is used as it is. Any other format goes
                        // through the installed converter from its own format to 500.
                        if (noahaction.DataFmtStd == 500)
                        {
                            dataOut = noahaction.PublicBlob;
                        }
                        else
                        {
                            dataOut = _BusinessAPI.ConvertPublicData(noahaction.DataTypeCode, noahaction.DataFmtStd, 500, noahaction.PublicBlob);
                        }
                        string strXml = GetActionObjectAsString(dataOut);


                        Action4XML a = new Action4XML(noahaction);

                       a.XmlString = strXml;
                        // ConvertedBlob is null when the converter returned something other than a
                        // byte array.
                        a.ConvertedBlob = dataOut as byte[];



                        p.ActionsCollection.Add(a);
                    }

                    catch (Exception ex)
                    {
                        // Conversion or XML parse errors from GetActionObjectAsString land here.
                        ILog log = LogManager.GetLogger("General Log");
                        log.Error("PatientmanagerServer.ImportExport.AddactionsToXml: " + ex.ToString());
                        success = false;
                    }

                }
            }
            return success;
        }


        /// <summary>
        /// Taks an object and returns a string. if the object is a byte[], an converter will be run to convert to string.
        /// </summary>
        /// <param name="dataOut"></param>
        /// <returns>A string or an empty string</returns>
        string GetActionObjectAsString(object dataOut)
        {
            // Returns an empty string for null input and for bytes that decode to an empty string.
            string value = string.Empty;

            if (dataOut == null)
            {
                return value;
            }


            UTF8Encoding enc = new UTF8Encoding();
            byte[] dataBytes = dataOut as byte[];
            // The UTF-8 text is only used to test that there is content. Parsing below reads the
            // raw bytes, so the document's own encoding declaration or byte order mark decides the
            // decoding.
            string a = enc.GetString(dataOut as byte[]);            

            if (a != null &&  a.Length > 0)             
            {
                var xDoc = new XmlDocument();
                // With no resolver, the parser fetches no external DTDs or entities named in the
                // action data.
                xDoc.XmlResolver = null;
                using (var ms = new MemoryStream())
                {
                    ms.Write(dataBytes, 0, dataBytes.Length);
                    ms.Position = 0;
                    // Malformed XML throws here, and the caller logs it and leaves the action out.
                    xDoc.Load(ms);
                    ms.Close();
                }

                var sw = new StringWriter();
                var xmlWriter = new XmlTextWriter(sw);
                xmlWriter.Indentation = 1;
                xmlWriter.IndentChar = '\t';
                // Re-indents the action XML with one tab per level before it is embedded.
                xmlWriter.Formatting = Formatting.Indented;
                xDoc.WriteTo(xmlWriter);


                string strtmp = sw.ToString();
                // The string's XML declaration is cut off, up to and including the first "?>",
                // because the text is later set as the InnerXml of a PublicData element, where a
                // declaration may not appear.
                if (strtmp.StartsWith("<?xml"))
                {
                    int idxStop = strtmp.IndexOf("?>");
                    if (idxStop > 0)
                    {
                        strtmp = strtmp.Remove(0, idxStop + "?>".Length);
                    }
                }
                
                // These exact attribute texts are removed. The same attributes with other spacing,
                // quotes or values are kept.
                var xsdtmp = strtmp.Replace("xsi:noNamespaceSchemaLocation=\"AudiogramDataStandard.xsd\"", "");
                xsdtmp = xsdtmp.Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", "");
                value = xsdtmp;
            }


            return value;

        }

        private void GetDataTypes()
        {

            // Collect the data types that have a converter to the xml format installed
            _Datatypes = "(";

            // Builds "(" then the codes joined by commas then ")". For categories 1, 2 and 5,
            // where only 1 and 5 have a converter, the result is "(1,5)". With none it is "()".
            bool hasData = false;
            Privevex.Noah.Common.ActionCategories cats = _BusinessAPI.ActionCategories;
            foreach (Privevex.Noah.Common.ActionCategory category in cats)
            {
                // A converter from format 100 is checked first and one from 200 only if that
                // fails; the continue ensures each category code is added at most once.
                if (IsActionconverterInstalled(category.Code, 100, 500))
                {
                    if (hasData) _Datatypes += ",";
                    _Datatypes += category.Code;
                    hasData = true;
                    continue;
                }
                else if (IsActionconverterInstalled(category.Code, 200, 500))
                {
                    if (hasData) _Datatypes += ",";
                    _Datatypes += category.Code;
                    hasData = true;
                    continue;
                }
            }

            _Datatypes += ")";
        }


        /// <summary>
        /// create xml node structure
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="doc"></param>
        /// <param name="node"></param>
        /// <returns></returns>
        bool GetPatientXML(Patient4XML patient, ref XmlDocument doc, XmlNode node)
        {
            bool Success = true;
            // The doc parameter is the same document as the field; the element built here goes
            // into the Patient node made by ExportPatient.
            XmlElement root = xmlBase.CreateElement(doc, 0, "Patient");

            root.AppendChild(xmlBase.CreateElement(doc, 0, "NOAHPatientId", patient.ID.ToString()));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "NOAHPatientGUID", patient.PatientGUID.ToString()));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "NOAHPatientNumber", xmlBase.GetData(patient.PatientNo)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "FirstName", xmlBase.GetData(patient.FirstName)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "LastName", xmlBase.GetData(patient.LastName)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "MiddleName", xmlBase.GetData(patient.MiddleName)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "ActivePatient", xmlBase.GetData(patient.ActivePatient)));
            // Gender code 1 gives Male and 2 gives Female. Any other code gives NotRecorded.
            string gender = "NotRecorded";
            switch (patient.Gender)
            {    
                case 1:    gender = "Male";      break;
                case 2:    gender = "Female";    break;
            }
            
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Gender", gender));
            DateTime birthday = patient.BirthDate;
            // DateofBirth is left out when the birth date equals DateTime.MinValue or the other
            // fixed date tested here. CreateDate below is always written.
            if(birthday != DateTime.MinValue && birthday != new DateTime(1899,12,30))
                root.AppendChild(xmlBase.CreateElement(doc, 0, "DateofBirth", patient.BirthDate.ToString(DateXmlFormat, CultureInfo.InvariantCulture)));


            // May query the database once for each user ID not yet cached.
            root.AppendChild(xmlBase.CreateElement(doc, 0, "CreatedBy", 
            GetUserInitials(patient.UserID)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "UserId", patient.UserID.ToString()));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "CreateDate", patient.CreateDate.ToString(DateXmlFormat, CultureInfo.InvariantCulture)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Address1", xmlBase.GetData(patient.Address1)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Address2", xmlBase.GetData(patient.Address2)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Address3", xmlBase.GetData(patient.Address3)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Title", xmlBase.GetData(patient.Title)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Salutation", xmlBase.GetData(patient.Salutation)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "SSNumber", xmlBase.GetData(patient.SSNumber)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Zip", xmlBase.GetData(patient.Zip)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "City", xmlBase.GetData(patient.City)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Province", xmlBase.GetData(patient.Province)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Country", xmlBase.GetData(patient.Country)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "EMail", xmlBase.GetData(patient.EMail)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "HomePhone", xmlBase.GetData(patient.HomePhone)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "WorkPhone", xmlBase.GetData(patient.WorkPhone)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "MobilePhone", xmlBase.GetData(patient.MobilePhone)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Insurance1", xmlBase.GetData(patient.Insurance1)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Insurance2", xmlBase.GetData(patient.Insurance2)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Physician", xmlBase.GetData(patient.Physician)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Referral", xmlBase.GetData(patient.Referral)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Other1", xmlBase.GetData(patient.Other1)));
            root.AppendChild(xmlBase.CreateElement(doc, 0, "Other2", xmlBase.GetData(patient.Other2)));

            // The Actions element is written even when the patient has no actions, so it may be
            // empty.
            XmlElement actionNode = xmlBase.CreateElement(doc, 0, "Actions");

            foreach (Action4XML action in patient.ActionsCollection)
            {
                try
                {
                    XmlElement actionInnerNode = xmlBase.CreateElement(doc, 0, "Action");
                    string actionType = string.Empty;
                    // GetPatientSchema returns the namespace index passed to CreateElement for
                    // PublicData and fills actionType, which is written as TypeOfData.
                    int fileNamespace = xmlBase.GetPatientSchema(action.DataTypeCode, ref actionType);

                    XmlElement publicDataNode = xmlBase.CreateElement(doc, fileNamespace, "PublicData");
                    
                    //The audiogram namespace is used as default namespace for all exported action types
                    XmlAttribute audiogramnamespace = doc.CreateAttribute("xmlns");
                    audiogramnamespace.Value = "http://www.privevex.com/Measurement/Audiogram";
                    publicDataNode.Attributes.Append(audiogramnamespace);

                    // The action's XML text is parsed here. Malformed text throws, and that
                    // action's Action element is then never attached to Actions.
                    publicDataNode.InnerXml = action.XmlString;

                    XmlNode nd = actionInnerNode;
                    nd.AppendChild(xmlBase.CreateElement(doc, 0, "TypeOfData", actionType));
                    nd.AppendChild(xmlBase.CreateElement(doc, 0, "Description", xmlBase.GetData(action.Description)));

                    // Both dates are written with the invariant culture as date and time to the
                    // second, and each is left out when it is DateTime.MinValue.
                    if(action.CreateDate != DateTime.MinValue)
                        nd.AppendChild(xmlBase.CreateElement(doc, 0, "ActionDate", action.CreateDate.ToString(DateTimeXmlFormat, CultureInfo.InvariantCulture)));
                    if (action.LastModifiedDate != DateTime.MinValue)
                        nd.AppendChild(xmlBase.CreateElement(doc, 0, "LastModifiedDate", action.LastModifiedDate.ToString(DateTimeXmlFormat, CultureInfo.InvariantCulture)));

                    nd.AppendChild(publicDataNode);
                    actionNode.AppendChild(actionInnerNode);
                }
                catch (Exception e)
                {
                    // The log entry includes the failing XML text so the bad action data can be
                    // inspected.
                    ILog log = LogManager.GetLogger("General Log");
                    log.Error("Noah PatientData export error. : " + e.ToString());
                    log.Error(action.XmlString);
                    Success = false;
                }
            }
            root.AppendChild(actionNode);
            // The patient element is attached only after all actions are done, so a failed action
            // still leaves the patient's fields and the other actions in the document.
            node.AppendChild(root);
            return Success;
        }
    } //class
}//namespace
