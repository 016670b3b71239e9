using System;
using System.Xml;
using System.Xml.Schema;
using log4net;

namespace PatientManagerServer.ImportExport
{
    /// <summary>
    /// A class used to pass prefix and namespace for custom xml serialization.  Ever long to create and name but it work.
    /// </summary>
    class PrefixAndNameSpace
    {
        internal string prefix;
        internal string ns;

        internal PrefixAndNameSpace(string pfx, string name)
        {
            prefix = pfx;
            ns = name;
        }
    }

   
    public class XmlBase
    {
        //This is hardcoded reference to the xml schemas. 
        //If the xml schemas move to a new namespace, then will have to be changed in these arrays manually
        //GetPatientSchema returns indexes into this array.
        readonly static PrefixAndNameSpace[] namespaces =
        {
            new PrefixAndNameSpace("pt" , "http://www.privevex.com/Measurement/PatientExport.xsd"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Measurement/Audiogram"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Instrument/Selection"),
            new PrefixAndNameSpace("xsi", "http://www.w3.org/2001/XMLSchema-instance"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Instrument/Fitting"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Measurement/HearingInstrumentTest"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Measurement/Impedance"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Measurement/RealEar"),
            new PrefixAndNameSpace("" ,   "http://www.privevex.com/Instrument/RemoteControl"),
        };



        /// <summary>
        /// Creates an XmlElement with namespace.
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="namespaceidx">Namespace</param>
        /// <param name="name">Name of the control element</param>
        /// <returns>XmlElement</returns>
        public XmlElement CreateElement(XmlDocument doc, int namespaceidx, string name)
        {
            try
            {
                return (doc.CreateElement(namespaces[namespaceidx].prefix, name, namespaces[namespaceidx].ns));
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("General Log");
                log.Error(string.Format("CreateElement {0}, {1}", name, namespaceidx), ex);
                throw;
            }
        }



        /// <summary>
        /// Get patient schema of the type
        /// </summary>
        /// <param name="DataTypeCode"></param>
        /// <param name="actionType">Name of the measurment</param>
        /// <returns>namespace index</returns>
        public int GetPatientSchema(short DataTypeCode, ref string actionType)
        {
            int namespaceidx = 0;

            switch (DataTypeCode)
            {
                case 1:     namespaceidx = 1;   actionType = "Audiogram"; break; 
                case 2:     break; 
                case 3:     namespaceidx = 7;   actionType = "Real Ear Messurement"; break;
                case 4:     namespaceidx = 7;   actionType = "Real Ear Messurement"; break;
                case 5:     namespaceidx = 5;   actionType = "Hearing Instrument Test"; break; 
                case 6:     namespaceidx = 5;   actionType = "Hearing Instrument Test"; break;
                case 7:     actionType = "Electric Response Audiometry";    break; 
                case 8:     actionType = "Electric Response Audiometry";    break; 
                case 9:     actionType = "Spontaneous Otoacoustic Emissions"; break;
                case 10:    actionType = "Spontaneous Otoacoustic Emissions"; break; 
                case 11:    actionType = "Transient Evoked Otoacoustic Emissions"; break; 
                case 12:    actionType = "Transient Evoked Otoacoustic Emissions"; break; 
                case 13:    actionType = "Distortion Product Otoacoustic Emissions"; break; 
                case 14:    actionType = "Distortion Product Otoacoustic Emissions"; break; 
                case 15:    namespaceidx = 6;   actionType = "Impedance measurements"; break; 
                case 16:    namespaceidx = 6;   actionType = "Impedance measurements"; break; 
                case 17:    actionType = "Loudness Scaling"; break; 
                case 18:    actionType = "Loudness Scaling, right ear"; break; 
                case 19:    actionType = "Most Comfortable Range measurement"; break; 
                case 20:    actionType = "Most Comfortable Range measurement"; break; 
                case 21:    actionType = "NYS"; break; 
                case 22:    actionType = "NYS"; break; 
                case 23:    actionType = "Video otoscopy"; break; 
                case 24:    actionType = "Video otoscopy"; break; 
                case 25:    actionType = "Distortion Product Input-Output Curve"; break; 
                case 26:    actionType = "Distortion Product Input-Output Curve"; break; 
                case 27:    actionType = "OAE Probe Fitting"; break; 
                case 28:    actionType = "OAE Probe Fitting"; break; 
                case 29:    actionType = "OAE Screening"; break; 
                case 30:    actionType = "OAE Screening"; break; 
                case 125:   actionType = "Other measurements";  break; 
                case 126:   actionType = "Other measurements";  break; 
                case 127: break; 
                case 128: break;
                case 129:   namespaceidx = 2;   actionType = "Hearing Instrument Selection"; break; 
                case 130:   namespaceidx = 2;   actionType = "Hearing Instrument Selection"; break; 
                case 131:   namespaceidx = 4;   actionType = "Hearing Instrument Fitting"; break; 
                case 132:   namespaceidx = 4;   actionType = "Hearing Instrument Fitting"; break; 
                case 133:   namespaceidx = 8;   actionType = "Remote Control Selection"; break;
                case 134: break;
                case 135:   actionType = "Other Hearing Instrument information – both ears"; break; 
                case 136:   actionType = "Other fitting, left ear"; break; 
                case 137:   actionType = "Other fitting, right ear"; break;
                case 256:   actionType = "Journal Entry"; break; 
                case 257:   actionType = "Other Information"; break; 
                case 258:   actionType = "Order Form";   break; 
                case 259:   actionType = "Questionaire Information"; break; 
                case 260:   actionType = "File Attachment"; break; 
                case 261:   actionType = "Earscan"; break; 
                case 262:   actionType = "Earscan"; break; 
                default: break;
            }

            return namespaceidx;
        }



        /// <summary>
        /// Creates an XmlElement with a namespace and value 
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="namespaceidx"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <returns>XmlElement</returns>
        public XmlElement CreateElement(XmlDocument doc, int namespaceidx, string name, string value)
        {
            try
            {
                XmlElement e = doc.CreateElement(namespaces[namespaceidx].prefix, name, namespaces[namespaceidx].ns);
                if (!string.IsNullOrEmpty(value))
                    e.AppendChild(doc.CreateTextNode(value));
                return e;
            }
            catch (Exception ex)
            {
                ILog log = LogManager.GetLogger("General Log");
                log.Error(string.Format("CreateElement {0}, {1}", name, namespaceidx), ex);
                throw;
            }
        }



        /// <summary>
        /// Returns inputvalue unless it is null; a string cannot be null,
        /// an empty string must be returned if it is  null
        /// </summary>
        public string GetData(string s)
        {
            if (s == null)
                return "";
            return s;
        }



        /// <summary>
        /// Returns a string of the bool
        /// </summary>
        /// <param name="b">bool to convert and return</param>
        /// <returns>string</returns>
        public string GetData(bool b)
        {
            return (b.ToString().ToLower());
        }



        /// <summary>
        /// Returns a string
        /// </summary>
        /// <param name="v">int to convert to a string</param>
        /// <returns>int as a string</returns>
        public string GetData(short v)
        {
            return v.ToString();
        }



        /// <summary>
        /// Given an XmlNode returns a string.
        /// 
        /// </summary>
        /// <param name="node">Node to get string from</param>
        /// <returns>A string or an empty string</returns>
        public string GetData(XmlNode node)
        {
            if (node == null)
                return "";
            string s = node.InnerText;
            if (s == null)
                return "";
            return s;
        }



        /// <summary>
        /// Given an XmlNode returns a string.  
        /// 
        /// </summary>
        /// <param name="node">Node to get string from</param>
        /// <returns>A datetime or DateTime.MinValue</returns>
        public DateTime GetDataAsDateTime(XmlNode node)
        {
            if (node == null)
                return DateTime.MinValue;
            string s = node.InnerText;
            if (string.IsNullOrEmpty(s))
                return DateTime.MinValue;
            return (Convert.ToDateTime(s));
        }



        /// <summary>
        /// Given an XmlNode it returns a bool.  
        /// </summary>
        /// <param name="node">Node to get from</param>
        /// <returns>A boolean or false</returns>
        public bool GetDataAsBool(XmlNode node)
        {
            if (node == null)
                return false;
            string s = node.InnerText;
            if ((s != null) && (s.ToLower().Trim() == "true"))
                return true;
            return false;
        }



        /// <summary>
        /// Given an XmlNode it returns int. 
        /// </summary>
        /// <param name="node">Node to get int from</param>
        public int GetDataAsInt(XmlNode node)
        {
            if (node == null)
                return 0;
            string s = node.InnerText;
            if (!string.IsNullOrEmpty(s))
                return Convert.ToInt32(s);
            return 0;
        }
    } //class
} //namespace
