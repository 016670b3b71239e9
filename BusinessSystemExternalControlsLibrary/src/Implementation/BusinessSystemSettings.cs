/*
 * Persists application settings in one XML file under the common application data folder. The
 * settings are server connection profiles, per-user module lists with positions, one-time launch
 * flags, language, country, installation type, a user name, and a semicolon-joined list of modules
 * not to be installed. GetDoc loads the file once into a cached XDocument, creating it with
 * default children if it does not exist. Every getter and updater then queries or edits that
 * in-memory tree through GetElement and writes the whole tree back through SaveDoc. Most methods
 * that catch errors log and rethrow them; the language, country and installation-type methods and
 * UpdateDisabledModules log and fall back instead. Some readers repair the file by adding a
 * missing element or attribute with a default value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using System.Globalization;
using BusinessSystemExternalControlsLibrary.Model;
using System.Windows.Forms;

namespace BusinessSystemExternalControlsLibrary.Implementation
{
    #region BusinessSystemSettings

    public class BusinessSystemSettings
    {
        /// <summary>
        /// All element and attribute names below are matched case-sensitively by LINQ to XML, so
        /// renaming any of them makes existing files unreadable for that setting.
        /// </summary>
        private const string FILE_NAME = "BusinessSystemSettings.xml";
        private const string ROOT_ELEMENT = "Settings";
        private const string SERVER_PROFILES_ELEMENT = "ServerProfiles";
        private const string PROFILE_ELEMENT = "Profile";
        private const String PROFILE_NAME_ATTRIB = "ProfileName";
        private const String SERVER_NAME_ATTRIB = "ServerName";
        private const String PORT_NO_ATTRIB = "PortNo";
        private const String LOGIN_SYSTEM_ENABLED_ATTRIB = "LoginSystemEnabled";
        private const String LAST_USED_PROFILE_NAME_ATTRIB = "LastUsedProfile";
        private const Boolean LOGIN_SYSTEM_ENABLED_ATTRIB_DEFAULT_VALUE = false;

        private const string MODULES_ELEMENT = "Modules";
        private const string MODULE_ELEMENT = "Module";
        /// <summary>
        /// UserName here is an attribute on each Modules element and is compared with _userName; it
        /// is separate from the top-level element named by USER_NAME_ELEMENT.
        /// </summary>
        private const string USER_NAME_ATTRIBUTE = "UserName";

        /// <summary>
        /// Name of the top-level element that GetUserName and UpdateUserName read and write; its
        /// default content is written only when GetDoc creates a new file.
        /// </summary>
        private const string USER_NAME_ELEMENT = "Field1";
        private const string USER_NAME_ELEMENT_DEFAULT_VALUE = "ABC";

        private const string WIZARD_ALREADY_LAUNCHED_ELEMENT = "IsNoahConfigWizardAlreadyLaunched";
        private const Boolean WIZARD_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE = false;

        private const string MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT = "IsNoahMigrationWizardAlreadyLaunched";
        private const Boolean MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE = false;

        private const string LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT = "IsNoahLicenseUpgradeUtilityLaunched";
        private const Boolean LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE = false;

        private const string LANGUAGE_ELEMENT = "Language";
        private const int DEFAULT_LANGUAGE_ID = 0; //Current Culture

        private const string COUNTRY_ELEMENT = "Country";
        private const int DEFAULT_COUNTRY_ID = 0; //Current Culture

        private const string INSTALLATION_TYPE_ELEMENT = "InstallationType";
        private const int DEFAULT_INSTALLATION_TYPE = default(int);

        /// <summary>
        /// Holds module entries joined with ';' by UpdateDisabledModules; a new file starts with it
        /// empty.
        /// </summary>
        private const string MODULES_NOT_TO_BE_INSTALLED = "ModulesNotToBeInstalled";
        private const string MODULES_NOT_TO_BE_INSTALLED_DEFAULT_VALUE = "";

        /// <summary>
        /// Lazily filled by GetDoc and then shared by every method; edits are made to this tree and
        /// persisted by SaveDoc, and it is never reloaded, so changes made to the file by other
        /// processes after the first load are not seen.
        /// </summary>
        private XDocument _document = default(XDocument);

        private string _filePath;
        private string _fullFileName;
        /// <summary>
        /// Only the module methods use this; it selects which Modules element belongs to the
        /// current user.
        /// </summary>
        private string _userName;


        #region Constructors

        /// <summary>
        /// Without a user name, _userName stays null, so GetModulesByUserName matches no Modules
        /// element because attribute values are never null.
        /// </summary>
        public BusinessSystemSettings()
        {
            // Both constructors build the same fixed path; nothing is read from disk until the
            // first call to GetDoc.
            this._filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVEVEX\\Noah");
            this._fullFileName = Path.Combine(_filePath, FILE_NAME);
        }

        /// <summary>
        /// Use this constructor when working with modules; the name must equal the UserName
        /// attribute given to CreateModulesNode or the module queries find nothing.
        /// </summary>
        public BusinessSystemSettings(string userName)
        {
            this._filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PRIVEVEX\\Noah");
            this._fullFileName = Path.Combine(_filePath, FILE_NAME);
            this._userName = userName;
        }

        #endregion

        #region Common

        /// <summary>
        /// Returns the cached document, loading or creating it on the first call; every other
        /// method goes through here, so the file and its folder exist after any public call
        /// succeeds.
        /// </summary>
        public XDocument GetDoc()
        {
            try
            {
                if (_document == default(XDocument))
                {
                    try
                    {
                        // The folder is created first so that the Save in the not-found branch has
                        // somewhere to write; CreateDirectory does nothing if the folder already
                        // exists.
                        Directory.CreateDirectory(Path.GetDirectoryName(_fullFileName));
                        // Only a missing file leads to the defaults below; a file that exists but
                        // is not valid XML throws here, is logged and rethrown, and leaves
                        // _document null so the next call tries again.
                        _document = XDocument.Load(_fullFileName);
                    }
                    catch (System.IO.FileNotFoundException)
                    {
                        //Create a new xml document
                        var element = new XElement(ROOT_ELEMENT);
                        // The new file gets every top-level setting the getters expect, but no
                        // Modules element; CreateModulesNode must add one before AddModule or
                        // UpdateModulesPosition can work.
                        element.Add(new XElement(SERVER_PROFILES_ELEMENT));
                        element.Add(new XElement(WIZARD_ALREADY_LAUNCHED_ELEMENT, WIZARD_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE));
                        element.Add(new XElement(MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT, MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE));
                        element.Add(new XElement(LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT, LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE));
                        element.Add(new XElement(LANGUAGE_ELEMENT, DEFAULT_LANGUAGE_ID));
                        element.Add(new XElement(COUNTRY_ELEMENT, DEFAULT_COUNTRY_ID));
                        element.Add(new XElement(INSTALLATION_TYPE_ELEMENT, DEFAULT_INSTALLATION_TYPE));
                        element.Add(new XElement(USER_NAME_ELEMENT, USER_NAME_ELEMENT_DEFAULT_VALUE));
                        element.Add(new XElement(MODULES_NOT_TO_BE_INSTALLED, MODULES_NOT_TO_BE_INSTALLED_DEFAULT_VALUE));
                        _document = new XDocument(element);
                        // The defaults are written at once, so SaveDoc can later read the file's
                        // attributes.
                        _document.Save(_fullFileName);
                    }
                }
                return _document;
            }
            catch (Exception EX)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetDoc() " + EX.ToString());
                throw;
            }
        }

        /// <summary>
        /// Yields only direct children of the root Settings element with the given name; an element
        /// at any other depth is not found.
        /// </summary>
        private IEnumerable<XElement> GetElement(string elementName)
        {
            return from e in GetDoc().Elements(ROOT_ELEMENT).Elements(elementName)
                   select e;
        }

        /// <summary>
        /// Builds an unattached Profile element; booleans are stored through XAttribute's
        /// formatting, as "true" or "false".
        /// </summary>
        private XElement GetSubNode(string profileName, String serverName, String portNo,
            bool lastUsedProfileName, bool isLoginSystemEnabled)
        {
            var element = new XElement(PROFILE_ELEMENT);

            var profileNameAttr = new XAttribute(PROFILE_NAME_ATTRIB, profileName);
            var serverNameAttr = new XAttribute(SERVER_NAME_ATTRIB, serverName);
            var portNoAttr = new XAttribute(PORT_NO_ATTRIB, portNo);
            var loginSystemAttr = new XAttribute(LOGIN_SYSTEM_ENABLED_ATTRIB, isLoginSystemEnabled);
            var lastUsedProfileAttr = new XAttribute(LAST_USED_PROFILE_NAME_ATTRIB, lastUsedProfileName);

            element.Add(profileNameAttr);
            element.Add(serverNameAttr);
            element.Add(portNoAttr);
            element.Add(loginSystemAttr);
            element.Add(lastUsedProfileAttr);

            return element;
        }

        /// <summary>
        /// Clears the given flags with a bitwise AND-NOT; for example Hidden | Archive with Hidden
        /// removed leaves Archive.
        /// </summary>
        FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            return attributes & ~attributesToRemove;
        }

        /// <summary>
        /// Writes the whole cached document over the file, temporarily clearing the Hidden flag
        /// because Windows refuses to overwrite a hidden file opened in create mode, then putting
        /// the original attributes back.
        /// </summary>
        private void SaveDoc()
        {
            // GetAttributes needs the file to exist; callers have always gone through GetDoc
            // first, which loads or creates it.
            FileAttributes attributes = File.GetAttributes(_fullFileName);

            bool isHidden = ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden);

            if (isHidden)
            {
                File.SetAttributes(_fullFileName, RemoveAttribute(attributes, FileAttributes.Hidden));
            }

            GetDoc().Save(_fullFileName);

            if (isHidden)
            {
                // Restores the full original attribute set, not only Hidden, so other flags such
                // as ReadOnly or Archive are kept as they were before the save.
                File.SetAttributes(_fullFileName, attributes);
            }
        }

        /// <summary>
        /// Appends a new child to the root and saves at once; it does not check for an existing
        /// element of the same name, so callers call it only after finding none.
        /// </summary>
        private void AddElement(string name, string content)
        {
            try
            {
                // First throws if the document's root is not named Settings, so the null check
                // after it never sees a missing root.
                var element = GetDoc().Elements(ROOT_ELEMENT).First();
                if (element != null)
                {
                    var newElement = new XElement(name, content);
                    element.Add(newElement);
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetDoc() " + ex.ToString());
                throw;
            }
        }

        #endregion

        #region Modules

        /// <summary>
        /// The query is deferred: the filter runs when the caller enumerates the result, so errors
        /// raised there, such as a Modules element with no UserName attribute, surface in the
        /// caller rather than in this catch.
        /// </summary>
        public IEnumerable<XElement> GetModulesByUserName()
        {
            try
            {
                return from e in GetElement(MODULES_ELEMENT)
                       where e.Attribute(USER_NAME_ATTRIBUTE).Value == this._userName
                       select e;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetModulesByUserName() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Flattens every descendant of this user's Modules elements, which are the Module entries
        /// added by AddModule.
        /// </summary>
        public IEnumerable<XElement> GetModules()
        {
            return GetModulesByUserName().Descendants();
        }

        /// <summary>
        /// Returns the Text of the first Description attribute on the enum member, or the member
        /// name when there is none; for example, a member without the attribute gives its own name,
        /// such as "ByInstalledDate".
        /// </summary>
        private string GetDescription(Enum en)
        {
            Type type = en.GetType();

            // GetMember uses the value's name, so a value with no named member, or a combination
            // of flags, finds no member and falls back to ToString.
            MemberInfo[] memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(Description), false);

                if (attrs != null && attrs.Length > 0)
                    return ((Description)attrs[0]).Text;
            }
            return en.ToString();
        }

        /// <summary>
        /// Adds a new Modules element for the given user with the default order type; it does not
        /// check for an existing one, so calling it twice leaves two, and the module methods then
        /// use only the first.
        /// </summary>
        public void CreateModulesNode(string userName)
        {
            try
            {
                var rootElement = GetDoc().Elements(ROOT_ELEMENT).First();
                var moduleElement = new XElement(MODULES_ELEMENT);
                var userNameAttr = new XAttribute(USER_NAME_ATTRIBUTE, userName);
                // The order type is stored as the enum's description text, the same form
                // UpdateModulesPosition compares against and writes.
                var orderTypeAttr = new XAttribute("OrderType", GetDescription(ModuleOrderType.ByInstalledDate));
                moduleElement.Add(userNameAttr);
                moduleElement.Add(orderTypeAttr);
                rootElement.Add(moduleElement);
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.CreateModulesNode() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Appends a Module under the first Modules element of _userName; throws if
        /// CreateModulesNode has not created one for that user. IDs are not checked for duplicates.
        /// </summary>
        public void AddModule(int moduleID, int position, string name)
        {
            try
            {
                var modulesNode = GetModulesByUserName().First();
                var moduleElement = new XElement(MODULE_ELEMENT);
                moduleElement.Add(new XAttribute("Name", name));
                moduleElement.Add(new XAttribute("ID", moduleID.ToString()));
                moduleElement.Add(new XAttribute("Position", position.ToString()));
                modulesNode.Add(moduleElement);
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.AddModule() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Pairs moduleIDs[i] with positions[i]; positions needs at least as many entries as
        /// moduleIDs. For example, IDs {3, 7} with positions {0, 1} set module 3 to Position "0"
        /// and module 7 to "1".
        /// </summary>
        public void UpdateModulesPosition(int[] moduleIDs, int[] positions, ModuleOrderType orderType)
        {
            try
            {
                XElement modulesNode = GetModulesByUserName().First();
                IEnumerable<XElement> childElements = modulesNode.Descendants(); //Parent is <Modules>

                if (childElements == null)
                    return;

                // Every ID is compared with every module, so a duplicated ID updates all its
                // entries; IDs with no matching module are ignored.
                for (int i = 0; i < moduleIDs.Length; i++)
                {
                    foreach (var e in childElements)
                    {
                        // IDs are compared as text, so a stored "03" would not match the ID 3.
                        if (e.Attribute("ID").Value == moduleIDs[i].ToString())
                        {
                            e.Attribute("Position").Value = positions[i].ToString();
                        }
                    }
                }

                var newValue = GetDescription(orderType);


                // The order type is changed only if the Modules element already has an OrderType
                // attribute; an element without one is left without it.
                var attribOrderType = modulesNode.Attribute("OrderType");
                if (attribOrderType != null)
                {
                    if (attribOrderType.Value != newValue)
                    {
                        attribOrderType.Value = newValue;
                    }
                }

                // Saves even if no position or order type changed.
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateModulesPosition() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Looks at Module children of every Modules element for this user and removes those whose
        /// ID matches, then saves even when nothing was removed.
        /// </summary>
        public void RemoveModule(int moduleID)
        {
            try
            {
                var elements = GetModulesByUserName().Elements(MODULE_ELEMENT);
                foreach (var e in elements)
                {
                    if (e.Attribute("ID").Value == moduleID.ToString())
                    {
                        e.Remove();
                    }
                }
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.RemoveModule() " + ex.ToString());
                throw;
            }
        }

        #endregion

        #region ServerProfiles

        /// <summary>
        /// Returns null, not an empty list, when there are no profiles, so callers must check for
        /// null.
        /// </summary>
        public List<ServerProfile> GetServerProfiles()
        {
            try
            {
                // The query is lazy and is walked twice, once by Count and again by foreach.
                IEnumerable<XElement> elements = from e in GetElement(SERVER_PROFILES_ELEMENT).Elements(PROFILE_ELEMENT)
                                                 select e;
                List<ServerProfile> list = null;

                if (elements.Count() > 0)
                {
                    list = new List<ServerProfile>();
                    foreach (var e in elements)
                    {
                        var serverProfile = new ServerProfile();
                        serverProfile.ProfileName = e.Attribute(PROFILE_NAME_ATTRIB).Value;
                        serverProfile.ServerName = e.Attribute(SERVER_NAME_ATTRIB).Value;
                        serverProfile.PortNo = e.Attribute(PORT_NO_ATTRIB).Value;
                        // This read may add the login attribute and write the file to disk as a
                        // side effect.
                        serverProfile.IsLoginSystemEnabled = GetIsLoginSystemEnabled(e);
                        // Convert.ToBoolean accepts "True" or "false" in any letter case and
                        // throws FormatException on other text; a missing attribute throws before
                        // that.
                        serverProfile.IsLastUsedProfile = Convert.ToBoolean(e.Attribute(LAST_USED_PROFILE_NAME_ATTRIB).Value);

                        list.Add(serverProfile);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetServerProfiles() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Reads the login flag, first adding it as false and saving the file when the attribute is
        /// absent, so later reads find it.
        /// </summary>
        private bool GetIsLoginSystemEnabled(XElement element)
        {
            if (element.Attribute(LOGIN_SYSTEM_ENABLED_ATTRIB) == null)
            //We need to create one for all User Profiles Created prior to 20/06/2012
            {
                element.SetAttributeValue(LOGIN_SYSTEM_ENABLED_ATTRIB, false);
                SaveDoc();
            }
            return Convert.ToBoolean(element.Attribute(LOGIN_SYSTEM_ENABLED_ATTRIB).Value);
        }
        /// <summary>
        /// Writes the nullable value's text, "True" or "False", and saves the file.
        /// </summary>
        private void UpdateIsLoginSystemEnabled(XElement element, bool? isLoginSystemEnabled)
        {
            if (element.Attribute(LOGIN_SYSTEM_ENABLED_ATTRIB) == null)
            {
                element.SetAttributeValue(LOGIN_SYSTEM_ENABLED_ATTRIB, isLoginSystemEnabled.ToString());
            }
            else
            {
                element.Attribute(LOGIN_SYSTEM_ENABLED_ATTRIB).Value = isLoginSystemEnabled.ToString();
            }
            SaveDoc();
        }
        /// <summary>
        /// A server name written as "host:port" is split into separate attributes; without a colon
        /// the port is stored empty.
        /// </summary>
        public void AddServerProfile(string profileName, string serverName, bool lastUsedProfile,
            bool isLoginSystemEnabled)
        {
            try
            {
                XElement element;
                if (serverName.Contains(":"))
                {
                    // Only the first two parts are kept: "srv:1433" gives server "srv" and port
                    // "1433", while "a:b:c" gives "a" and "b" and drops "c".
                    string[] words = serverName.Split(':');
                    string sn = words[0]; //Server Name
                    string port = words[1]; //Port
                    element = GetSubNode(profileName, sn, port, lastUsedProfile, isLoginSystemEnabled);
                }
                else
                {
                    element = GetSubNode(profileName, serverName, string.Empty, lastUsedProfile, isLoginSystemEnabled);
                }

                // Profiles go under the first ServerProfiles element; names are not checked here,
                // so callers use IsProfileAlreadyExists to avoid duplicates.
                var serverProfiles = GetElement(SERVER_PROFILES_ELEMENT).First();

                serverProfiles.Add(element);
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.AddServerProfile() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Finds the profile by its old name and rewrites server, port and name; a null flag leaves
        /// that attribute unchanged. Setting the last-used flag here does not clear it on other
        /// profiles, unlike UpdateLastUsedProfile.
        /// </summary>
        public void UpdateServerProfile(string oldProfileName, string newProfileName, string newServerName, bool? lastUsedProfile,
            bool? isLoginSystemEnabled)
        {
            try
            {
                // First throws when no profile has the old name; the exception is logged and
                // rethrown.
                XElement element = (from e in GetElement(SERVER_PROFILES_ELEMENT).Elements(PROFILE_ELEMENT)
                                    where e.Attribute(PROFILE_NAME_ATTRIB).Value == oldProfileName
                                    select e).First();

                if (element != null)
                {
                    if (newServerName.Contains(":"))
                    {
                        string[] words = newServerName.Split(':');
                        string sn = words[0]; //Server Name
                        string port = words[1]; //Port
                        element.Attribute(SERVER_NAME_ATTRIB).Value = sn;
                        element.Attribute(PORT_NO_ATTRIB).Value = port;
                    }
                    else
                    {
                        element.Attribute(SERVER_NAME_ATTRIB).Value = newServerName;
                        // SetAttributeValue creates the port attribute if absent; empty text
                        // removes the port left from an earlier "host:port" value.
                        element.SetAttributeValue(PORT_NO_ATTRIB, string.Empty);
                    }


                    element.Attribute(PROFILE_NAME_ATTRIB).Value = newProfileName;
                    if (lastUsedProfile != null)
                        element.Attribute(LAST_USED_PROFILE_NAME_ATTRIB).Value = lastUsedProfile.ToString();

                    if (isLoginSystemEnabled != null)
                        UpdateIsLoginSystemEnabled(element, isLoginSystemEnabled);

                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateServerProfile() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Removes only the first profile with this exact name; when none exists, First throws and
        /// the error is logged and rethrown.
        /// </summary>
        public void DeleteServerProfile(string profileName)
        {
            try
            {
                XElement element = (from e in GetElement(SERVER_PROFILES_ELEMENT).Elements(PROFILE_ELEMENT)
                                    where e.Attribute(PROFILE_NAME_ATTRIB).Value == profileName
                                    select e).First();
                element.Remove();
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.DeleteServerProfile() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the profile name; "Main" and "main" count as different
        /// profiles.
        /// </summary>
        public bool IsProfileAlreadyExists(string profileName)
        {
            try
            {
                var elements = from e in GetElement(SERVER_PROFILES_ELEMENT).Elements(PROFILE_ELEMENT) select e;
                if (elements.Count() > 0)
                {
                    foreach (var e in elements)
                    {
                        if (e.Attribute(PROFILE_NAME_ATTRIB).Value == profileName)
                            return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.IsProfileAlreadyExists() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Returns the first profile whose last-used flag reads "true" in any case, or null when
        /// none is flagged.
        /// </summary>
        public ServerProfile GetLastUsedProfile()
        {
            try
            {
                var element = from e in GetElement(SERVER_PROFILES_ELEMENT).Elements(PROFILE_ELEMENT)
                              where e.Attribute(LAST_USED_PROFILE_NAME_ATTRIB).Value.ToLower() == "true"
                              select e;

                if (0 == element.Count())
                    return null;

                var e2 = element.First();

                ServerProfile serverProfile = null;

                if (e2 != null)
                {
                    serverProfile = new ServerProfile();
                    serverProfile.ProfileName = e2.Attribute(PROFILE_NAME_ATTRIB).Value;
                    serverProfile.ServerName = e2.Attribute(SERVER_NAME_ATTRIB).Value;
                    serverProfile.PortNo = e2.Attribute(PORT_NO_ATTRIB).Value;
                    serverProfile.IsLoginSystemEnabled = GetIsLoginSystemEnabled(e2);
                    serverProfile.IsLastUsedProfile = Convert.ToBoolean(e2.Attribute(LAST_USED_PROFILE_NAME_ATTRIB).Value);
                }
                return serverProfile;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetLastUsedProfile() " + ex.ToString());
                throw;
            }
        }


        /// <summary>
        /// Marks exactly the profiles named like value as last used, clears the flag on all others,
        /// and copies value's login flag onto the match, so at most one name is flagged afterwards.
        /// </summary>
        public void UpdateLastUsedProfile(ServerProfile value)
        {
            try
            {
                var elements = from e in GetElement(SERVER_PROFILES_ELEMENT).Elements(PROFILE_ELEMENT)
                               select e;
                foreach (var e in elements)
                {
                    if (e.Attribute(PROFILE_NAME_ATTRIB).Value == value.ProfileName)
                    {
                        e.Attribute(LAST_USED_PROFILE_NAME_ATTRIB).Value = true.ToString();
                        // This assignment needs the login attribute to exist already;
                        // GetServerProfiles and GetLastUsedProfile add it when it is missing.
                        e.Attribute(LOGIN_SYSTEM_ENABLED_ATTRIB).Value = value.IsLoginSystemEnabled.ToString();
                    }
                    else
                    {
                        e.Attribute(LAST_USED_PROFILE_NAME_ATTRIB).Value = false.ToString();
                    }
                }
                SaveDoc();
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateLastUsedProfile() " + ex.ToString());
                throw;
            }
        }

        #endregion
        #region ConfigWizard
        /// <summary>
        /// Throws, after logging, when the flag element is missing or its text is not a boolean.
        /// </summary>
        public bool IsNoahConfigWizardAlreadyLaunched()
        {
            try
            {
                Boolean retValue = false;
                var value = (from e in GetElement(WIZARD_ALREADY_LAUNCHED_ELEMENT) select e).First();
                if (value != null)
                {
                    retValue = Convert.ToBoolean(value.Value);
                }
                return retValue;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.IsNoahConfigWizardAlreadyLaunched() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Overwrites the first flag element with "True" or "False"; a missing element throws from
        /// First and is logged and rethrown, so nothing is added.
        /// </summary>
        public void UpdateIsNoahConfigWizardAlreadyLaunched(Boolean isLaunched)
        {
            try
            {
                var value = (from e in GetElement(WIZARD_ALREADY_LAUNCHED_ELEMENT) select e).First();

                if (value != null)
                {
                    value.Value = isLaunched.ToString();
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetLanguageID() " + ex.ToString());
                throw;
            }
        }

        #endregion

        #region MigrationWizard
        /// <summary>
        /// Unlike the other flag readers, any failure here leads to a recovery path instead of an
        /// error.
        /// </summary>
        public bool IsNoahMigrationWizardAlreadyLaunched()
        {
            try
            {
                Boolean retValue = false;
                var value = (from e in GetElement(MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT) select e).First();
                if (value != null)
                {
                    retValue = Convert.ToBoolean(value.Value);
                }
                return retValue;
            }
            catch (Exception)
            {
                //Could fail because ofupgrade from 3.0.0 to 3.0.1
                try
                {
                    // The recovery stores true so that callers treat the wizard as already done
                    // and do not launch it.
                    bool isLaunched = true; //=> migration should not be launched during fresh install
                    // Root is the Settings element, so this is the same place GetElement searches.
                    var element = GetDoc().Root;
                    element.Add(new XElement(MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT, isLaunched));
                    SaveDoc();
                    log4net.l.log.DebugFormat("BusinessSystemSettings.IsNoahMigrationWizardAlreadyLaunched: Element {0} with value {1} added to BusinessSystemSettings.xml", MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT, isLaunched);
                    return isLaunched;
                }
                catch (Exception ex)
                {
                    log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.IsNoahMigrationWizardAlreadyLaunched() " + ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as the config wizard update: changes only an existing element and throws,
        /// after logging, when it is absent.
        /// </summary>
        public void UpdateIsNoahMigrationWizardAlreadyLaunched(Boolean isLaunched)
        {
            try
            {
                var value = (from e in GetElement(MIGRATION_WIZARD_ALREADY_LAUNCHED_ELEMENT) select e).First();

                if (value != null)
                {
                    value.Value = isLaunched.ToString();
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateIsNoahMigrationWizardAlreadyLaunched() " + ex.ToString());
                throw;
            }
        }

        #endregion

        #region UserName

        /// <summary>
        /// FirstOrDefault makes a missing element fall back to the default name instead of
        /// throwing; the file is not changed.
        /// </summary>
        public string GetUserName()
        {
            try
            {
                string retValue = USER_NAME_ELEMENT_DEFAULT_VALUE;
                var value = (from e in GetElement(USER_NAME_ELEMENT) select e).FirstOrDefault();
                if (value != null)
                {
                    retValue = value.Value;
                }
                return retValue;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetUserName() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Updates the element if it exists, otherwise appends it through AddElement; both paths
        /// save the file.
        /// </summary>
        public void UpdateUserName(string userName)
        {
            try
            {
                var userNameElement = (from e in GetElement(USER_NAME_ELEMENT) select e).FirstOrDefault();

                if (userNameElement != null)
                {
                    userNameElement.Value = userName;
                    SaveDoc();
                }
                else
                {
                    AddElement(USER_NAME_ELEMENT, userName);
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateUserName() " + ex.ToString());
                throw;
            }
        }
        #endregion

        #region Language
        /// <summary>
        /// A stored 0 stands for the current culture, so for example "0" on an en-US system returns
        /// 1033; any failure, including a missing element or text that is not a number, is logged
        /// and also returns the current culture's LCID.
        /// </summary>
        public int GetLanguageID()
        {
            int LCID = System.Globalization.CultureInfo.CurrentCulture.LCID;
            try
            {
                var value = (from e in GetElement(LANGUAGE_ELEMENT) select e).First();
                if (value != null)
                {
                    LCID = Convert.ToInt32(value.Value);
                    if (LCID == 0)
                    {
                        LCID = System.Globalization.CultureInfo.CurrentCulture.LCID;
                    }
                }
                return LCID;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetLanguageID() " + ex.ToString());
            }
            return LCID;
        }

        /// <summary>
        /// Failures are logged and swallowed, so callers cannot tell whether the value was stored.
        /// </summary>
        public void UpdateLanguageID(int languageID)
        {
            try
            {
                var languageElement = (from e in GetElement(LANGUAGE_ELEMENT) select e).First();

                if (languageElement != null)
                {
                    languageElement.Value = languageID.ToString();
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateLanguageID() " + ex.ToString());
            }
        }
        #endregion

        #region Country
        /// <summary>
        /// Same rules as GetLanguageID: 0 or any failure gives the current culture's LCID, and
        /// errors are logged but not thrown.
        /// </summary>
        public int GetCountryID()
        {
            int LCID = System.Globalization.CultureInfo.CurrentCulture.LCID;
            try
            {
                var value = (from e in GetElement(COUNTRY_ELEMENT) select e).First();
                if (value != null)
                {
                    LCID = Convert.ToInt32(value.Value);
                    if (LCID == 0)
                    {
                        LCID = System.Globalization.CultureInfo.CurrentCulture.LCID;
                    }
                }
                return LCID;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetCountryID() " + ex.ToString());
            }
            return LCID;
        }

        /// <summary>
        /// Like UpdateLanguageID, errors are logged and swallowed.
        /// </summary>
        public void UpdateCountryID(int countryID)
        {
            try
            {
                var countryElement = (from e in GetElement(COUNTRY_ELEMENT) select e).First();

                if (countryElement != null)
                {
                    countryElement.Value = countryID.ToString();
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateCountryID() " + ex.ToString());
            }
        }
        #endregion

        #region InstallationType
        /// <summary>
        /// Returns the stored integer, or 0 when the element is missing or not a number; errors are
        /// logged, not thrown.
        /// </summary>
        public int GetInstallationType()
        {
            int installationType = DEFAULT_INSTALLATION_TYPE;
            try
            {
                var value = (from e in GetElement(INSTALLATION_TYPE_ELEMENT) select e).First();
                if (value != null)
                {
                    installationType = Convert.ToInt32(value.Value);
                }
                return installationType;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetInstallationType() " + ex.ToString());
            }
            return installationType;
        }

        /// <summary>
        /// Errors are logged and swallowed, so a missing element leaves the setting unchanged
        /// without telling the caller.
        /// </summary>
        public void UpdateInstallationType(int installationType)
        {
            try
            {
                var element = (from e in GetElement(INSTALLATION_TYPE_ELEMENT) select e).First();

                if (element != null)
                {
                    element.Value = installationType.ToString();
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateInstallationType() " + ex.ToString());
            }
        }
        #endregion

        #region LicenseUpgradeUtility
        /// <summary>
        /// When the flag element is missing it is added with "False" and saved, and false is
        /// returned; otherwise the stored text is parsed as a boolean.
        /// </summary>
        public bool IsNoahLicenseUpgradeUtilityLaunched()
        {
            try
            {
                Boolean isLicenseUpgradeUtilitylaunched = false;
                List<XElement> element = (from e in GetElement(LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT) select e).ToList<XElement>();
                if (element.Count == 0)
                {
                    AddElement(LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT, LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT_DEFAULT_VALUE.ToString());
                }
                else
                {
                    var value = element.First<XElement>();
                    if (value != null)
                    {
                        isLicenseUpgradeUtilitylaunched = Convert.ToBoolean(value.Value);
                    }
                }
                return isLicenseUpgradeUtilitylaunched;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.IsNoahLicenseUpgradeUtilityLaunched() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Changes only an existing element; since the reader above adds it when missing, call that
        /// first on files that lack it.
        /// </summary>
        public void UpdateIsNoahLicenseUpgradeUtilityLaunched(Boolean isLaunched)
        {
            try
            {
                var value = (from e in GetElement(LICENSE_UPGRADE_UTILITY_ALREADY_LAUNCHED_ELEMENT) select e).First();

                if (value != null)
                {
                    value.Value = isLaunched.ToString();
                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateIsNoahLicenseUpgradeUtilityLaunched() " + ex.ToString());
                throw;
            }
        }
        #endregion

        #region ModulesToBeInstalled
        /// <summary>
        /// Ensures the element exists, adding it empty if needed, then returns its text; a new
        /// element gives an empty string.
        /// </summary>
        public string GetDisabledModules()
        {
            try
            {
                string moduleInfo = "";
                List<XElement> element = (from e in GetElement(MODULES_NOT_TO_BE_INSTALLED) select e).ToList<XElement>();
                if (element.Count == 0)
                {
                    AddElement(MODULES_NOT_TO_BE_INSTALLED, MODULES_NOT_TO_BE_INSTALLED_DEFAULT_VALUE);
                    moduleInfo = string.Empty;
                }
                // Read again after the possible add, so both paths return the element's current
                // text.
                var newElement = (from e in GetElement(MODULES_NOT_TO_BE_INSTALLED) select e).First();
                moduleInfo = newElement.Value;
                return moduleInfo;
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.GetDisabledModules() " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Appends rather than replaces: starting from empty, "A" gives "A" and then "B" gives
        /// "A;B". Errors are logged and not rethrown.
        /// </summary>
        public void UpdateDisabledModules(string moduleInfo)
        {
            try
            {
                var value = (from e in GetElement(MODULES_NOT_TO_BE_INSTALLED) select e).First();

                if (value != null)
                {
                    // The explicit string cast returns the element's text, the same as
                    // value.Value.
                    if ((string)value == string.Empty)
                    {
                        value.Value = moduleInfo;
                    }
                    else
                    {
                        value.Value = value.Value + ";" + moduleInfo;
                    }

                    SaveDoc();
                }
            }
            catch (Exception ex)
            {
                log4net.l.log.Error("CommonControlsLibrary.Implementation.BusinessSystemSettings.UpdateDisabledModules() " + ex.ToString());
            }
        }
        #endregion
    }
    #endregion
}
