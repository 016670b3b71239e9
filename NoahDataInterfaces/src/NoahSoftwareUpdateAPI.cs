namespace NoahDataInterfaces
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Fetches the update packages of the Noah client and of modules from the business server's
    /// update service. That service is not in the files, and the business server stand-in offers
    /// no package: none is valid, and fetching one fails.
    /// </summary>
    public class NoahSoftwareUpdateAPI : IDisposable
    {
        private string _serverName;

        public void Initialize(string serverName, int? portNo, BackgroundWorker worker)
        {
            _serverName = serverName;
        }

        public bool IsNoahUpdateFileValid()
        {
            return false;
        }

        public void GetNoahUpdateFile(ref string updateFile)
        {
            throw new NotSupportedException("The business server " + _serverName + " offers no update package.");
        }

        public void GetNoahModuleUpdateFile(ref string updateFile, string moduleName, string version)
        {
            throw new NotSupportedException("The business server " + _serverName + " offers no update package for " + moduleName + " " + version + ".");
        }

        public void Dispose()
        {
        }
    }
}
