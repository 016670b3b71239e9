/*
 * Hosts NoahWSIGUIStart as a WCF web service, either as a Windows service through OnStart and
 * OnStop or in process through Open and Close. The listening address comes from a named endpoint
 * in a shared configuration file under the common application data folder, falling back to port
 * 8080 on the machine name. Start-up steps and errors are written both to log4net and to the
 * Windows Application event log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Configuration;
using System.ServiceModel.Configuration;
using System.ServiceModel.Web;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Diagnostics;
using log4net;

namespace Privevex.Noah.NoahWebIntegrationGUIStart
{
    public class NoahWSIGUIStartHost: ServiceBase
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NoahWSIGUIStartHost));

        /// <summary>
        /// Set by OnStart and left null if start-up fails before the host is created; OnStop checks
        /// for that.
        /// </summary>
        WebServiceHost serviceHost;
        public void Open()
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(
                    "Privevex.Noah.NoahWebIntegrationGUIStart::Open: Enter ");
            }
            // Runs the same start logic without the service control manager; OnStart never reads
            // its args, so null is fine.
            OnStart(null);
        }
        protected override void OnStart(string[] args)
        {
            try
            {

                var baseAddress = new List<Uri>();
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(
                        "NoahWSIGUIStartHost.OnStart: ");

                }
                Uri serviceAddress = GetConfiguredAddress() ?? new Uri(string.Format(_DefaultAddress, Environment.MachineName));
                if (serviceAddress != null)
                {
                    
                    baseAddress.Add(serviceAddress);
                    // WebServiceHost sets up web HTTP endpoints for the contract, so the
                    // UriTemplate routes on INoahWSIGUIStart resolve under this base address.
                    serviceHost = new WebServiceHost(typeof(NoahWSIGUIStart), baseAddress.ToArray());
                }
              
               

                serviceHost.Open();

            }
            catch (Exception err)
            {
                WriteEventToWindowsLog("NoahWebIntegrationGUIStart", "OnStart Exception: " + err);
                log.ErrorFormat(
                   "Privevex.Noah.NoahWebIntegrationGUIStart::OnStart Exception: {0}", err);
                // Rethrown so the service start, or the caller of Open, sees the failure.
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                if (serviceHost != null)
                {
                    // A faulted host cannot be closed gracefully, so it is aborted instead.
                    if (serviceHost.State == CommunicationState.Faulted)
                        serviceHost.Abort();
                    else
                        serviceHost.Close();
                }
            }
            catch (Exception err)
            {
                // Abort releases the host when Close itself failed; the error is logged, not
                // rethrown.
                if (serviceHost != null)
                    serviceHost.Abort();
                log.ErrorFormat(
                   "Privevex.Noah.NoahWebIntegrationGUIStart::OnStop Exception: {0}", err);
            }
        }
        public void Close()
        {
            this.OnStop();
        }

        private string _DefaultAddress = "http://{0}:8080/NoahWebIntegrationGUIStart";
        /// <summary>
        /// Reads the mapped config file rather than the process's own config, and returns the
        /// address of the endpoint named NoahWebIntegrationGUIStart. If several services declare
        /// that name, the last one scanned wins. Returns null when the file is missing or no
        /// endpoint matches.
        /// </summary>
        private Uri GetConfiguredAddress()
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(
                   "Privevex.Noah.NoahWebIntegrationGUIStart::GetConfiguredAddress: Enter");

            }
            WriteEventToWindowsLog("NoahWebIntegrationGUIStart", "Getting Service port");
            Uri baseAddress = null;
            //find location of config file
            string configFileName =
                System.IO.Path.GetFileName(System.Reflection.Assembly.GetExecutingAssembly().Location + ".config");
            // For an assembly named X.dll this gives
            // CommonApplicationData\PRIVEVEX\Noah\ConfigFiles\X.dll.config.
            string configFileLocation = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                  string.Format(@"PRIVEVEX{0}Noah{0}ConfigFiles{0}{1}", System.IO.Path.DirectorySeparatorChar, System.IO.Path.GetFileName(configFileName)));

            FileInfo fI = new FileInfo(configFileLocation);
            if (fI.Exists)
            {
                //change config file location
                ExeConfigurationFileMap map = new ExeConfigurationFileMap();
                map.ExeConfigFilename = configFileLocation;

                System.Configuration.Configuration config =
                    ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
                ServicesSection serviceSection = config.GetSection("system.serviceModel/services") as ServicesSection;
                foreach (ServiceElement servElement in serviceSection.Services)
                {
                    foreach (ServiceEndpointElement endElem in servElement.Endpoints)
                    {
                        if (endElem.Name == "NoahWebIntegrationGUIStart")
                        {
                            baseAddress = endElem.Address;
                            WriteEventToWindowsLog("NoahWebIntegrationGUIStart", string.Format("Address: {0}", endElem.Address));
                        }
                    }

                }
            }
            else
            {
                WriteEventToWindowsLog("NoahWebIntegrationGUIStart", string.Format("Config file was not found: {0}", configFileLocation));
            }
            return baseAddress;
        }

        public void WriteEventToWindowsLog(string strMyApp, string strEvent)
        {
            // Creates the event source under the Application log the first time a given name is
            // used.
            if (!EventLog.SourceExists(strMyApp))
            {
                EventLog.CreateEventSource(strMyApp, "Application");
            }

            using (EventLog elog = new EventLog())
            {
                elog.Source = strMyApp;
                elog.WriteEntry(strEvent, EventLogEntryType.Information);
            }

        }
    }
}
