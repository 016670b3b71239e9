// Stand-in for the local Noah client service (a host program not in the files), as its client API
// reaches it: the registered applications, their preferred flags and the client settings are kept in
// one small XML file under the user's application data folder, so they stay between runs.
namespace Privevex.Noah.ClientIF
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    internal class NoahClient : INoahClient
    {
        private static string FileName
        {
            get
            {
                string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(Path.Combine(folder, "Privevex"), "NoahClientService.xml");
            }
        }

        public bool RegisterNoahApp(int instanceID, string companyName, string appName, NoahAppType appType, string exeFullPath, string exeStartIn, string cmdLineArgs)
        {
            XElement data = Load(instanceID);
            if (FindApp(data, companyName, appName) != null)
                return false;
            data.Add(new XElement("App",
                new XAttribute("Company", companyName),
                new XAttribute("Name", appName),
                new XAttribute("Type", appType),
                new XAttribute("ExeFullPath", exeFullPath),
                new XAttribute("ExeStartIn", exeStartIn),
                new XAttribute("CmdLineArgs", cmdLineArgs ?? ""),
                new XAttribute("Preferred", false)));
            Save(data);
            return true;
        }

        public void SetPreferredNoahApp(int instanceID, string companyName, string appName, NoahAppType appType, string exeFullPath, bool onlyPreferredIfNoPreferred)
        {
            XElement data = Load(instanceID);
            XElement app = FindApp(data, companyName, appName);
            if (app == null)
                return;
            XElement[] sameType = data.Elements("App").Where(a => (string)a.Attribute("Type") == appType.ToString()).ToArray();
            if (onlyPreferredIfNoPreferred && sameType.Any(a => (bool)a.Attribute("Preferred")))
                return;
            foreach (XElement a in sameType)
                a.SetAttributeValue("Preferred", a == app);
            Save(data);
        }

        public void ModulesCanSetPatient(int instanceID, bool canSetPatient)
        {
            XElement data = Load(instanceID);
            data.SetAttributeValue("ModulesCanSetPatient", canSetPatient);
            Save(data);
        }

        public void SetNetPerfThreshold(int instanceID, int threshold)
        {
            XElement data = Load(instanceID);
            data.SetAttributeValue("NetPerfThreshold", threshold);
            Save(data);
        }

        public bool UnregisterNoahApp(int instanceID, string companyName, string appName)
        {
            XElement data = Load(instanceID);
            XElement app = FindApp(data, companyName, appName);
            if (app == null)
                return false;
            app.Remove();
            Save(data);
            return true;
        }

        private static XElement FindApp(XElement data, string companyName, string appName)
        {
            return data.Elements("App").FirstOrDefault(a => (string)a.Attribute("Company") == companyName && (string)a.Attribute("Name") == appName);
        }

        private static XElement Load(int instanceID)
        {
            if (!NoahClientConnect.IsConnected(instanceID))
                throw new InvalidOperationException("Instance " + instanceID + " is not connected to the Noah client service");
            return File.Exists(FileName) ? XElement.Load(FileName) : new XElement("NoahClientService");
        }

        private static void Save(XElement data)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            data.Save(FileName);
        }
    }
}
