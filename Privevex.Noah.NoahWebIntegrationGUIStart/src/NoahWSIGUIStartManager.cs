/*
 * Noah extension entry point that starts and stops the web service host inside the process that
 * loads it. A static constructor configures log4net from the assembly's own .dll.config file
 * before the logger is created. The class is remotable and has an unlimited remoting lifetime.
 */
using System;
using System.Reflection;
using System.IO;
using log4net;
using log4net.Config;
using log4net.Repository;
using Privevex.Noah.NoahAPI;
using System.Diagnostics;

namespace Privevex.Noah.NoahWebIntegrationGUIStart
{
    public class NoahWSIGUIStartManager : MarshalByRefObject, INoahExtension, IDisposable
    {
        NoahWSIGUIStartHost _Host;
        private static readonly ILog log;
        static NoahWSIGUIStartManager()
        {
            // Exposes the process id as a log4net global property so log layouts can include it.
            log4net.GlobalContext.Properties["ProcessID"] = Process.GetCurrentProcess().Id.ToString();
            string assemblyName = log4net.Util.SystemInfo.AssemblyShortName(Assembly.GetExecutingAssembly()) + ".dll.config";
            FileInfo applicationConfigPath = new FileInfo(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), assemblyName));
            // Watches the file, so logging changes take effect without a restart.
            XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), applicationConfigPath);

            
            log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public void Start()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(
                        "NoahWSIGUIStartManager.NoahWSIGUIStartManager: Enter");

                }
                // Start failures are logged here and are not rethrown to the caller.
                StartWebSerice();

            }
            catch (Exception er)
            {
                log.ErrorFormat(
                    "NoahWSIGUIStartManager.Start: Exception caught: {0}", er);
            }
        }

        public void Stop()
        {
            this.Dispose();
        }

        public void StartWebSerice()
        {
            _Host = new NoahWSIGUIStartHost();
            _Host.Open();
        }

        /// <summary>
        /// Returning null gives the remoting lease no expiry, so a cross-domain proxy to this
        /// object stays valid.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// Both Stop and Dispose end up here; it closes the host created by StartWebSerice.
        /// </summary>
        public void StopWebSerice()
        {
            _Host.Close();
            _Host = null;
        }

        #region IDisposable Members

        public void Dispose()
        {
           StopWebSerice();
        }

        #endregion
    }
}
