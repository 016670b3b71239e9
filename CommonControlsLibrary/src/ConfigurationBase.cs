/*
 * Keeps one stored configuration XML blob per data type, user and locale in step with a
 * caller-supplied default, reading and writing it through ConfigDataFromDbViaGPDP. The constructor
 * fixes those three keys, and the protected methods for derived classes use them for every read
 * and write. GetConfigData and GetConfigDataByCountry store the default when nothing is stored.
 * Otherwise they rewrite a stored single-Fields document so each Field carries a Customizable
 * attribute, then re-read what was stored. Each of the two also remembers the default text, which
 * GetDefaultConfigData later writes back, so that method relies on one of them having run first.
 * Every method except the attribute helpers logs any exception with its method name and rethrows
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.BusinessApi;
using CommonControlsLibrary.Implementation;
using Privevex.Noah.BusinessAPI;
using log4net;

namespace CommonControlsLibrary
{
    /// <summary>
    /// ConfigurationBase
    /// </summary>
    public class ConfigurationBase
    {
        /// <summary>
        /// The data type
        /// </summary>
        private string _dataType;

        /// <summary>
        /// The user ID
        /// </summary>
        private int _userID;

        /// <summary>
        /// The locale ID
        /// </summary>
        private int _localeID;

        /// <summary>
        /// The default configuration data
        /// </summary>
        private string _defaultConfigData;

        /// <summary>
        /// Configuration Data From Db via GPDP
        /// </summary>
        private ConfigDataFromDbViaGPDP _configDataFromDbViaGPDP;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationBase" /> class.
        /// </summary>
        /// <param name="businessServer">The business server.</param>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="localeID">The locale ID.</param>
        /// <exception cref="System.Exception">CommonControlsLibrary.ConfigurationBase.ctor() </exception>
        public ConfigurationBase(BusinessAPI businessServer, string dataType, int userID, int localeID)
        {
            try
            {
                // The data-access object is built from the business server once and reused for
                // every later read and write; if building it throws, the error is logged and the
                // constructor fails.
                _configDataFromDbViaGPDP = new ConfigDataFromDbViaGPDP(businessServer);
                _dataType = dataType;
                _userID = userID;
                _localeID = localeID;
            }
            catch (Exception ex)
            {
                Log.Error("CommonControlsLibrary.ConfigurationBase.ctor() " + ex);
                // A bare throw rethrows the original exception with its stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Gets the configuration data.
        /// </summary>
        /// <param name="defaultConfigData">The default configuration data.</param>
        /// <returns>byte[]</returns>
        /// <exception cref="System.Exception">CommonControlsLibrary.ConfigurationBase.GetConfigData() </exception>
        protected byte[] GetConfigData(string defaultConfigData)
        {
            try
            {
                // Remembered so that GetDefaultConfigData can restore this same default later.
                _defaultConfigData = defaultConfigData;

                // Reads the stored blob for this data type, user and locale; it may be null or
                // empty when nothing has been stored yet.
                var arrayByte = _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
                var arrayDefaultByte = ObjectConverter.ConvertToByeArray(_defaultConfigData);
                var isEqual = false;

                // A stored blob that matches the default byte for byte is returned as is, without
                // parsing.
                if (arrayByte != null)
                    isEqual = arrayDefaultByte.SequenceEqual(arrayByte);

                if (!isEqual)
                {
                    // Nothing stored: the default is written and then read back, so the caller
                    // gets what storage holds rather than the local copy.
                    if ((arrayByte == null) || (arrayByte.Length == 0))
                    {
                        _configDataFromDbViaGPDP.PutConfigData(_dataType, _userID, _localeID, arrayDefaultByte);
                        arrayByte = _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
                    }
                    else
                    {
                        var xmlDocument = new XmlDocument();
                        // With no resolver, loading does not fetch external DTDs or entities
                        // referenced by the stored XML.
                        xmlDocument.XmlResolver = null;
                        var xmlStream = new MemoryStream(arrayByte);
                        xmlDocument.Load(xmlStream);

                        xmlDocument.GetElementsByTagName("Patients");
                        // Only a document with exactly one Fields element is rewritten; with zero
                        // or several, the stored bytes are returned untouched.
                        var listPatients = xmlDocument.GetElementsByTagName("Fields");

                        if (listPatients.Count == 1) //just patients
                        {
                            var listFields = xmlDocument.GetElementsByTagName("Field");

                            var xmlAttribute = xmlDocument.CreateAttribute("Customizable");
                            var innerXml = string.Empty;
                            // Walks every Field element, adds a Customizable attribute where one
                            // is missing, and collects each field's outer XML, changed or not, for
                            // the rebuilt document.
                            for (var i = 0; i < listFields.Count; i++)
                            {
                                var field = listFields[i];
                                if (!IsAttributeInNode(listFields[i], "Customizable"))
                                {
                                    // Customizable becomes True when any attribute value of the
                                    // field contains the case-sensitive text Other, otherwise
                                    // False; for example a Field with ID='OtherPhone'
                                    // Active='False' ends up with Customizable='True' and
                                    // Active='True'.
                                    xmlAttribute.Value = !IsAttributeContainsInNodeValue(listFields[i], "Other")
                                        ? "False"
                                        : "True";
                                    // Fields marked customizable are also forced active.
                                    if (xmlAttribute.Value == "True")
                                    {
                                        foreach (XmlAttribute xa in field.Attributes)
                                        {
                                            if (xa.Name == "Active")
                                            {
                                                xa.Value = "True";
                                            }
                                        }

                                    }
                                    if (field.Attributes != null)
                                    {
                                        field.Attributes.Append(xmlAttribute);
                                    }
                                }
                                // Read after the append so the collected XML includes the new
                                // attribute.
                                innerXml += field.OuterXml;
                            }
                            // The document is replaced by a fixed Patients/Patient/Fields skeleton
                            // holding only the collected Field elements, so anything else in the
                            // stored XML is dropped.
                            xmlDocument.InnerXml = "<Patients><Patient><Fields>" + innerXml + "</Fields></Patient></Patients>";
                            arrayByte = ObjectConverter.ConvertToByeArray(xmlDocument.InnerXml);
                            // The rewritten XML is stored and then re-read; on a later call the
                            // fields already carry Customizable and pass through the loop
                            // unchanged.
                            _configDataFromDbViaGPDP.PutConfigData(_dataType, _userID, _localeID, arrayByte);
                            arrayByte = _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
                        }
                    }
                }

                return arrayByte;
            }
            catch (Exception ex)
            {
                Log.Error("CommonControlsLibrary.ConfigurationBase.GetConfigData() " + ex);
                throw;
            }
        }

        /// <summary>
        /// Gets the configuration data by country.
        /// </summary>
        /// <param name="defaultConfigData">The default configuration data.</param>
        /// <returns>byte[]</returns>
        /// <exception cref="System.Exception">CommonControlsLibrary.ConfigurationBase.GetConfigDataByCountry() </exception>
        protected byte[] GetConfigDataByCountry(string defaultConfigData)
        {
            try
            {
                _defaultConfigData = defaultConfigData;

                var arrayByte = _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
                var arrayDefaultByte = ObjectConverter.ConvertToByeArray(_defaultConfigData);
                var isEqual = false;

                if (arrayByte != null)
                    isEqual = arrayDefaultByte.SequenceEqual(arrayByte);

                // Same checks as GetConfigData: a stored blob equal to the default is returned,
                // and an empty or missing one is replaced by the default.
                if (!isEqual)
                {
                    if ((arrayByte == null) || (arrayByte.Length == 0))
                    {
                        _configDataFromDbViaGPDP.PutConfigData(_dataType, _userID, _localeID, arrayDefaultByte);
                        arrayByte = _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
                    }
                    else
                    {
                        var xmlDocument = new XmlDocument();
                        xmlDocument.XmlResolver = null;
                        var xmlStream = new MemoryStream(arrayByte);
                        xmlDocument.Load(xmlStream);

                        xmlDocument.GetElementsByTagName("Patients");
                        var listPatients = xmlDocument.GetElementsByTagName("Fields");

                        if (listPatients.Count == 1) //just patients
                        {
                            // The single Fields element whose content is extended and then copied
                            // into a fresh skeleton.
                            var nd = listPatients[0]; //only the first Patients
                            // The test is a plain substring search over the whole inner XML, so
                            // the text Category or Image anywhere, even inside an attribute value,
                            // counts as present, and the two fields are added only when both texts
                            // are absent.
                            if (!nd.InnerXml.Contains("Category") && !nd.InnerXml.Contains("Image"))
                            {
                                // Appends a Category field and an Image field, both active, not
                                // required and not customizable, at normal-view positions 10 and
                                // 11.
                                nd.InnerXml = nd.InnerXml + "<Field ID='Category' TranslatedName='' Active='True' Required='False' NormalView='10' AdvancedView='0'  Customizable='False' /><Field ID='Image' TranslatedName='' Active='True' Required='False' NormalView='11' AdvancedView='0'  Customizable='False' />";
                            }
                            // The document is rebuilt around the extended field list before the
                            // Customizable pass so that the Field lookup below also sees the two
                            // added fields.
                            xmlDocument.InnerXml = "<Patients><Patient><Fields>" + nd.InnerXml + "</Fields></Patient></Patients>";
                            var listFields = xmlDocument.GetElementsByTagName("Field");

                            var xmlAttribute = xmlDocument.CreateAttribute("Customizable");
                            var innerXml = string.Empty;
                            for (var i = 0; i < listFields.Count; i++)
                            {
                                var field = listFields[i];
                                if (!IsAttributeInNode(listFields[i], "Customizable"))
                                {
                                    // Same Customizable rule as in GetConfigData, but fields
                                    // marked True are not forced active here.
                                    xmlAttribute.Value = !IsAttributeContainsInNodeValue(listFields[i], "Other")
                                        ? "False"
                                        : "True";
                                    if (field.Attributes != null)
                                    {
                                        field.Attributes.Append(xmlAttribute);
                                    }
                                }
                                innerXml += field.OuterXml;
                            }
                            xmlDocument.InnerXml = "<Patients><Patient><Fields>" + innerXml + "</Fields></Patient></Patients>";
                            arrayByte = ObjectConverter.ConvertToByeArray(xmlDocument.InnerXml);
                            // Stores the rebuilt XML and returns the re-read copy.
                            _configDataFromDbViaGPDP.PutConfigData(_dataType, _userID, _localeID, arrayByte);
                            arrayByte = _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
                        }
                    }
                }

                return arrayByte;
            }
            catch (Exception ex)
            {
                Log.Error("CommonControlsLibrary.ConfigurationBase.GetConfigDataByCountry() " + ex);
                throw;
            }
        }

        /// <summary>
        /// Returns true if the node has an attribute with the given name.
        /// </summary>
        /// <param name="listField"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsAttributeInNode(XmlNode listField, string name)
        {
            // Matches the attribute name exactly and case-sensitively, stopping at the first hit;
            // a field with no attributes yields false.
            var found = false;
            foreach (XmlAttribute xa in listField.Attributes)
            {
                if (xa.Name == name)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// Returns true if the node has an attribute whose name contains the given text.
        /// </summary>
        /// <param name="listField"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsAttributeContainsInNode(XmlNode listField, string name)
        {
            // Unlike IsAttributeInNode, this matches any attribute whose name contains the text,
            // so an Active attribute would match a search for Act.
            return listField.Attributes.Cast<XmlAttribute>().Any(xa => xa.Name.Contains(name));
        }

        /// <summary>
        /// Returns true if the node has an attribute whose value contains the given text.
        /// </summary>
        /// <param name="listField"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool IsAttributeContainsInNodeValue(XmlNode listField, string name)
        {
            // Searches attribute values, not names, with an ordinal, case-sensitive substring
            // test; ID='OtherInfo' matches Other, while ID='other' does not.
            return listField.Attributes.Cast<XmlAttribute>().Any(xa => xa.Value.Contains(name));
        }

        /// <summary>
        /// Saves the configuration data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>object</returns>
        /// <exception cref="System.Exception">CommonControlsLibrary.ConfigurationBase.SaveConfigData() </exception>
        protected object SaveConfigData(string data)
        {
            try
            {
                var arrayByte = ObjectConverter.ConvertToByeArray(data);
                // Overwrites the stored blob for this data type, user and locale and passes back
                // whatever the store call returns.
                return _configDataFromDbViaGPDP.PutConfigData(_dataType, _userID, _localeID, arrayByte);
            }
            catch (Exception ex)
            {
                Log.Error("CommonControlsLibrary.ConfigurationBase.SaveConfigData() " + ex);
                throw;
            }

        }

        /// <summary>
        /// Gets the default configuration data.
        /// </summary>
        /// <returns>byte[]</returns>
        /// <exception cref="System.Exception">CommonControlsLibrary.ConfigurationBase.GetDefaultConfigData() </exception>
        protected byte[] GetDefaultConfigData()
        {
            try
            {
                // Uses the default remembered by the last GetConfigData or GetConfigDataByCountry
                // call; before either has run, the field is still null.
                var arrayByte = ObjectConverter.ConvertToByeArray(_defaultConfigData);
                _configDataFromDbViaGPDP.PutConfigData(_dataType, _userID, _localeID, arrayByte);
                // Returns the re-read stored copy rather than the local default bytes.
                return _configDataFromDbViaGPDP.GetConfigData(_dataType, _userID, _localeID);
            }
            catch (Exception ex)
            {
                Log.Error("CommonControlsLibrary.ConfigurationBase.GetDefaultConfigData() " + ex);
                throw;
            }
        }
    }
}
