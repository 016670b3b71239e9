/*
 * Stores and reads configuration in two shapes through the singleton access layer: opaque byte
 * blobs keyed by a data type plus two integer keys, and scope blobs that hold an XML document
 * whose root has Property child elements, each attribute giving a property name and its value.
 * Reading a scope parses its blob into CfgProperty pairs. Writing one property reads the blob,
 * merges or adds the attribute and writes the whole blob back. HandleNoahEngineDataObject
 * dispatches engine commands to these methods and hands the result back through its ref argument.
 * The update-service methods read stored settings, pass registry, installation and start-mode
 * checks, then start or stop the service on a background thread that waits up to 45 seconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Xml;

using log4net;
using log4net.Config;

using Microsoft.Win32;

using NoahDataInterfaces;
using NoahDataInterfacesExt;
using NoahSystemCS_SharedLib;
using Noah_E_ConcurrentAccessErrorException = NoahDataInterfaces.Noah_E_ConcurrentAccessErrorException;
using Noah_E_DiskFullErrorException = NoahDataInterfaces.Noah_E_DiskFullErrorException;
using Noah_E_InvalidConfigStructureException = NoahDataInterfaces.Noah_E_InvalidConfigStructureException;
using Noah_E_NullArgumentPassedException = NoahDataInterfaces.Noah_E_NullArgumentPassedException;

namespace NoahCfgDatabaseInterface
{
    /// <summary>
    /// Represents: Noah 4.5 configuration database interface
    /// </summary>

    public class NoahCfgDatabaseIF : INoah4CfgDatabase, IDisposable
    {

        const string _NoahUpdateServiceName = "Noah4UpdateService";
        /// <summary>
        /// Runs once, before any instance or static member is used, so the static logger below is
        /// always assigned before the first log call. The ProcessID global property is set first so
        /// that log layouts using it see a value from the first message on.
        /// </summary>
        static NoahCfgDatabaseIF()
        {
            log4net.GlobalContext.Properties["ProcessID"] = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            // The log4net settings come from a file named after the assembly's short name plus
            // ".dll.config", sitting next to the assembly. For an assembly
            // "NoahCfgDatabaseInterface" that is "NoahCfgDatabaseInterface.dll.config" in the same
            // folder. ConfigureAndWatch reloads the settings whenever that file changes.
            string confFile = log4net.Util.SystemInfo.AssemblyShortName(System.Reflection.Assembly.GetExecutingAssembly()) + ".dll.config";
            FileInfo fileInfo = new FileInfo(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), confFile));
            XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), fileInfo);
            // Inside the static constructor GetCurrentMethod().DeclaringType is this class, so the
            // logger takes its name.
            log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        }
        /// <summary>
        /// One controller per instance for the update service, shared by the start and stop paths
        /// and by the background threads they launch.
        /// </summary>
        readonly ServiceController _sc = new ServiceController(_NoahUpdateServiceName);

        /// <summary>
        /// Assigned only in the static constructor; every method logs through it.
        /// </summary>
        private static readonly ILog log;
        private bool disposed;

          /// <summary>
        /// Database dataaccess instance 
        /// </summary>

        private NoahCfgDatabaseAccesslayer _NoahCfgDatabaseAccesslayer
        {

            // Every access returns the shared singleton, so all instances of this class work
            // against the same access layer and hold no database state of their own.
            get { return NoahCfgDatabaseAccesslayer.Instance; }
        }


        /// <summary>
        /// Constructor 
        /// </summary>
        /// 
     

        public NoahCfgDatabaseIF()
        {
            // The empty try exists only so that the finally block writes the Leave trace when
            // debug logging is on.
            try
            {
            }
            finally
            {
              if ( log.IsDebugEnabled )
                  log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Function Dispose() to fullfill IDispose interface
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) only logs and sets the flag, and the finalizer reaches the same code
            // with false; SuppressFinalize stops that second call after an explicit Dispose.
            Dispose(true);

            //Need to suppress the Dispose method call to Destructor
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disopse pattern
        /// </summary>
        /// <param name="disposing"> </param>
        protected virtual void Dispose(bool disposing)
        {
            if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);

            disposed = true;
        }

        /// <summary>
        /// Destructor: not garranteed to run (so preferable to use explicit 
        /// "Dispose()" method)
        /// </summary>
        /// 
        ~NoahCfgDatabaseIF()
        {
            Dispose(false);
        }

        /// <summary>
        /// Checks if web integration is enabled from database
        /// </summary>
        public bool LoadNoahwebIntegrationProcess()
        {
            // Stays false when the scope is absent, the property is missing, the value does not
            // parse, or the read throws; the exception is logged as Fatal and not rethrown, so
            // callers always get a bool.
            bool useWebService = false;

            try
            {

              if ( log.IsDebugEnabled )
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
              // The scope "WebServiceIntegration" is the one that ToggelWebServiceIntegration
              // rewrites.
              CfgProperty[] CfgProperties = GetConfigurationData("WebServiceIntegration");

                if (CfgProperties != null)
                {
                    foreach (CfgProperty c in CfgProperties)
                    {
                      if (log.IsDebugEnabled)
                        log.DebugFormat("property: {0} Value: {1}", c.Property, c.Value);

                    
                        if (c.Property == "UseWebService")
                        {
                            // Boolean.TryParse ignores case and writes false on failure, so "True"
                            // and "true" both give true while "yes" gives false. If several
                            // UseWebService entries appear, the last one decides.
                            Boolean.TryParse(c.Value, out useWebService);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Fatal(e);
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }

            return useWebService;
        }
        /// <summary>
        /// Sets the web service integration toggle
        /// </summary>
        /// <param name="value">boolean value</param>
        public void ToggelWebServiceIntegration(bool value)
        {
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
              string boolValueToString = value.ToString();
                // Deleting the whole scope first means the following put leaves only the
                // UseWebService property in that scope; any other property stored there is
                // dropped. Exceptions from either step are logged and swallowed.
                DeleteConfigurationData("WebServiceIntegration");
                // bool.ToString() writes "True" or "False", which LoadNoahwebIntegrationProcess
                // parses back.
                PutConfigurationData("WebServiceIntegration", "UseWebService", boolValueToString);
            }
            catch (Exception e)
            {
                log.Fatal(e);
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Checks if web service integration is enabled
        /// </summary>
        /// <returns>boolean value</returns>
        public bool IsWSIEnabled()
        {
            // Constant result; it does not read the stored toggle that
            // LoadNoahwebIntegrationProcess reads.
            return true;
        }



        /// <summary>
        /// Set DataBaseAccessLayer ready 
        /// </summary>
        private void setNoahCfgDatabaseAccesslayerReady()
        {
        }

        /// <summary>
        /// Checks if Noah download service should be stopped based on host settings
        /// </summary>
        public void CheckIfNoahDownloadStop()
        {
            // Only ever stops the service: a stored value of exactly "False" (case-sensitive)
            // triggers StopNoahDownloadService, and any other value or a missing scope does
            // nothing. Read errors are logged and rethrown.
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
              // The scope name follows the prefix_property pattern that SaveToCfgDb writes, here
              // "UseInternetUpdate" + "_" + "UseInternetUpdate".
              CfgProperty[] CfgProperties = GetConfigurationData("UseInternetUpdate_UseInternetUpdate");

                if (CfgProperties != null)
                {
                    foreach (CfgProperty c in CfgProperties)
                    {

                        if (c.Property == "UseInternetUpdate")
                        {
                            if (c.Value == "False")
                            {
                                StopNoahDownloadService();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Checks if Noah download service should be started based on database settings
        /// </summary>
        public void CheckIfNoahDownloadStart()
        {
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
              // Unlike CheckIfNoahDownloadStop, this reacts to both states: exactly "True" starts
              // the service, and any other stored value, "true" included, stops it.
              CfgProperty[] CfgProperties = GetConfigurationData("UseInternetUpdate_UseInternetUpdate");

                if (CfgProperties != null)
                {

                    foreach (CfgProperty c in CfgProperties)
                    {
                      if (log.IsDebugEnabled)
                        log.DebugFormat("CfgProperties != null");
                        if (c.Property == "UseInternetUpdate")
                        {
                          if (log.IsDebugEnabled)
                            log.DebugFormat("CfgProperties == UseInternetUpdate");
                          if (c.Value == "True")
                            {
                                StartNoahDownloadService();
                              // Records the setting state through the feature-usage log after the
                              // start request; a matching call records the off state below.
                              Privevex.Noah.EQATECLog.EQATECLog.GenericServerLog(Privevex.Noah.EQATECLog.DataCollectorFeatureLog.NOAH_INTERNETUPDATE_SETTING_ON);
                            }
                            else
                            {
                                StopNoahDownloadService();
                              Privevex.Noah.EQATECLog.EQATECLog.GenericServerLog(Privevex.Noah.EQATECLog.DataCollectorFeatureLog.NOAH_INTERNETUPDATE_SETTING_OFF);
                            }
                        }
                    }
                }
                else
                {
                  if (log.IsDebugEnabled)
                    log.DebugFormat("Put Configuration: UseInternetUpdate_UseInternetUpdate, UseInternetUpdate, True");
                    // When the scope does not exist yet, the defaults are written first, including
                    // UseInternetUpdate=True, so the next call finds the scope and takes the
                    // branch above instead of seeding again.
                    SaveToCfgDb();
                    StartNoahDownloadService();
                }
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }


        /// <summary>
        /// Writes the default update settings, each into its own scope named prefix + "_" +
        /// property, for example "UseInternetUpdate_DownloadFolder" or "LastNoahVersion_FileName".
        /// Each write goes through PutConfigurationData(scope, property, value), which merges into
        /// an existing scope or creates it.
        /// </summary>
        void SaveToCfgDb()
        {
            List<string> propertyNames = new List<string>()
            {
                "DownloadFolder",
                "UseInternetUpdate",
                "AutomaticDownload",
                "Email",
                "ProductName",
                "BuildNumber",
                "FileName",
                "RemoteUrl",
                "LocalHttpServerPath",
                "RemoteHttpServerPath"};

            string prefix = "UseInternetUpdate";

            string prefix2 = "LastNoahVersion";
            string localHttpServerPath = string.Empty;
            string remoteHttpServerPath = string.Empty;
            string downloadPath;

            foreach (string s in propertyNames)
            {
                switch (s)
                {
                    case "DownloadFolder":
                        // The download folder sits under the machine-wide CommonApplicationData
                        // folder, with the subfolders joined by the platform separator so the path
                        // is correct on each OS.
                        downloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                          string.Format("PRIVEVEX{0}Noah{0}Downloads{0}Noah4", Path.DirectorySeparatorChar));
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} {2}", prefix, s, downloadPath);
                        PutConfigurationData(prefix + "_" + s, s, downloadPath);
                        break;
                    case "UseInternetUpdate":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} {2}", prefix, s, "True");
                        PutConfigurationData(prefix + "_" + s, s, "True");
                        break;
                    case "AutomaticDownload":
                        bool autoDownload = false;
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} {2}", prefix, s, Convert.ToString(autoDownload));
                        PutConfigurationData(prefix + "_" + s, s, "False");
                        break;
                    case "Email":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} {2}", prefix, s, string.Empty);
                        PutConfigurationData(prefix + "_" + s, s, string.Empty);
                        break;
                    case "ProductName":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} Noah 4", prefix2, s);
                        // ProductName, FileName and RemoteUrl use the second prefix, so they land
                        // in scopes such as "LastNoahVersion_ProductName".
                        // GetUnInstalledModulesDef later reads scopes named this way.
                        PutConfigurationData(prefix2 + "_" + s, s, "Noah4");
                        break;
                    case "FileName":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} Setup.exe", prefix2, s);
                        PutConfigurationData(prefix2 + "_" + s, s, "Setup.exe");
                        break;
                    case "RemoteUrl":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} http://localhost/BITStest/Noah4.zip", prefix2, s);
                        PutConfigurationData(prefix2 + "_" + s, s, "http://localhost/BITStest/Noah4.zip"); // dummy
                        break;
                    case "LocalHttpServerPath":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} {2}", prefix, s, localHttpServerPath);
                        // Both server paths are stored as empty strings, the values initialised
                        // above.
                        PutConfigurationData(prefix + "_" + s, s, localHttpServerPath);
                        break;
                    case "RemoteHttpServerPath":
                      if (log.IsDebugEnabled)
                        log.DebugFormat("Saving: {0} {1} {2}", prefix, s, remoteHttpServerPath);
                        PutConfigurationData(prefix + "_" + s, s, remoteHttpServerPath);
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Gets the major number of the build of Noah current build
        /// </summary>
        /// <returns>The major number of the build</returns>
        string GetVersionNumber()
        {
            string buildNumber = string.Empty;

            // This opens the key in the registry view that matches the process bitness, whereas
            // IsOASInstallation asks explicitly for the 32-bit view.
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\PRIVEVEX\Installationinfo\Noah\v4", false);
            if (regKey != null)
            {
                string noahVersion = (string)regKey.GetValue("Version");
                if (noahVersion != null)
                {
                    string[] version = noahVersion.Split('.');
                    // Keeps the first three dot-separated parts, so "4.5.1234.7" gives "4.5.1234".
                    // A value with fewer than three parts makes the indexing throw
                    // IndexOutOfRangeException.
                    buildNumber = version[0] + "." + version[1] + "." + version[2];
                }
            }

            return buildNumber;
        }
        /// <summary>
        /// Checks whether the service <paramref name="serviceName" /> is installed
        /// </summary>
        /// <param name="serviceName">Name of the service to look for</param>
        static bool IsServiceInstalled(string serviceName)
        {
            // Enumerates every installed service and compares names with case-sensitive string
            // equality.
            ServiceController[] services = ServiceController.GetServices();
            var serviceInstance = services.Any(service => service.ServiceName == serviceName);

            if (log.IsDebugEnabled)
                log.DebugFormat("ServiceName='{0}' is installed = '{1}'", serviceName, serviceInstance);
            return serviceInstance;
        }
        static string GetServiceStartUpMode(string serviceName)
        {
          // Queries WMI's Win32_Service class by name and returns the StartMode text of the first
          // match, such as "Auto", "Manual" or "Disabled". "<null>" is the sentinel for no match
          // or a failed query, and callers compare it only against "Disabled".
          string query = string.Format("SELECT * FROM Win32_Service WHERE Name = '{0}'", serviceName);
          System.Management.ManagementObjectSearcher wmi_searcher = new System.Management.ManagementObjectSearcher(query);
          if (wmi_searcher == null)
            return "<null>";
          try
          {
            System.Management.ManagementObjectCollection collection = wmi_searcher.Get();
            foreach (System.Management.ManagementObject serviceObject in collection)
            {
              var startMode = serviceObject.GetPropertyValue("StartMode");
              return startMode.ToString();
            }
          }
          catch (Exception)
          {
            return "<null>";
          }
          return "<null>";
        }

        static bool IsOASInstallation()
        {
          bool result = false;
          // Opens the 32-bit registry view explicitly, so on a 64-bit OS the key is read from the
          // redirected 32-bit location whatever the bitness of this process. A missing key or
          // value leaves the result false.
          using (RegistryKey regKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\PRIVEVEX\\Installationinfo\\Noah\\v4"))
          {
            if (regKey != null)
            {
              object oas = regKey.GetValue("OAS");
              if (oas != null)
              {
                // The value is used only when it is a DWORD. The boxed value then casts to int, so
                // 1 gives true and 0 gives false, and a DWORD of 0x80000000 or above becomes
                // negative and also gives false. Any other value kind is logged as a warning and
                // treated as false.
                if (regKey.GetValueKind("OAS") == RegistryValueKind.DWord)
                {
                  if ((int)oas > 0)
                    result = true;
                  if (log.IsDebugEnabled)
                    log.DebugFormat("OAS='{0}'", oas);
                }
                else
                {
                  if (log.IsWarnEnabled)
                    log.Warn("IsOASInstallation: OAS value has an unexpected value kind");
                }
              }
            }
          }
          if (log.IsDebugEnabled)
            log.DebugFormat("OAS Installation = '{0}'", result);

          return result;

        }

         /// <summary>
         /// Body of the background start thread. Every exception is caught and logged here, because
         /// an unhandled exception on a worker thread would terminate the whole process.
         /// </summary>
         public void FuncToExec()
         {
           // WaitForStatus gives up after 45 seconds and throws the TimeoutException logged below,
           // where timeout.Seconds prints 45.
           TimeSpan timeout = new TimeSpan(0, 0, 45);
             try
             {
              if (log.IsDebugEnabled)
                log.DebugFormat("Current Service status: '{0}'", _sc.Status);
                
              _sc.Start();
               _sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
             }
             catch (System.ServiceProcess.TimeoutException)
             {
               if (log.IsWarnEnabled)
                 log.WarnFormat("Service '{0}' failed to start within '{1}' seconds", _NoahUpdateServiceName, timeout.Seconds);
             }
             catch (InvalidOperationException ex)
             {
              if (log.IsWarnEnabled)
                log.WarnFormat("Service host failed to open service: {0}", ex);
             }
             catch (System.ComponentModel.Win32Exception ex)
             {
              if ( log.IsWarnEnabled )
                log.WarnFormat("Service host failed with a Win32Exception: {0}", ex);
             }
             catch (Exception ex)
             {
               log.ErrorFormat("Service {0} failed to start: {1} ", _NoahUpdateServiceName, ex);
             }
             finally
             {
              if (log.IsDebugEnabled)
                log.DebugFormat("New Service status: '{0}'", _sc.Status);
             }

         }
        /// <summary>
        /// Start the instance of the Noah update service
        /// </summary>
        public  void StartNoahDownloadService( )
        {
            // Gates run in order: an OAS installation, a service that is not installed, a start
            // mode of "Disabled", or a service already Running each returns without action.
            // Otherwise the start runs on a background thread and this method returns at once,
            // without waiting for the service to come up. Exceptions are logged and not rethrown.
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);

              if (IsOASInstallation())
                return;
              if (!IsServiceInstalled(_NoahUpdateServiceName))
                  return;

              var startUpMode = GetServiceStartUpMode(_NoahUpdateServiceName);
              // Exact match on WMI's text. When the lookup returned "<null>", the check fails and
              // the start goes ahead.
              if ("Disabled" == startUpMode)
              {
                log.InfoFormat("Service StartUpMode: Disabled");
                return;
              }

              // Only Running short-circuits; states such as Stopped or StartPending fall through
              // to the start thread.
              if (_sc.Status == ServiceControllerStatus.Running)
              {
                return;
              }

              // The 45-second wait happens on this thread, so the caller is not blocked.
              // IsBackground keeps the thread from holding the process open at shutdown.
              Thread thread = new Thread(FuncToExec);
              thread.IsBackground = true;
              thread.Start();
            }
            catch (Exception ex)
            {
              log.Error("StartNoahDownloadService", ex);
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }
        /// <summary>
        /// Body of the background stop thread: Stop, then wait up to 45 seconds for Stopped.
        /// Timeouts and InvalidOperationException are logged as warnings.
        /// </summary>
        public void FuncToExecStopService()
        {

          TimeSpan timeout = new TimeSpan(0, 0, 45);
          try
          {
            if (log.IsDebugEnabled)
              log.DebugFormat("Current Service status: '{0}'", _sc.Status);
                
            _sc.Stop();
            _sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
          }
          catch (System.ServiceProcess.TimeoutException)
          {
            if (log.IsWarnEnabled)
              log.WarnFormat("Service '{0}' failed to start within '{1}' seconds", _NoahUpdateServiceName, timeout.Seconds);
          }
          catch (InvalidOperationException ex)
          {
            if (log.IsWarnEnabled)
              log.WarnFormat("Service '{0}' could not be stopped: {1}", _NoahUpdateServiceName, ex);
          }
          finally
          {
            if (log.IsDebugEnabled)
              log.DebugFormat("New Service status: '{0}'", _sc.Status);
          }

        }
        /// <summary>
        /// Stop the instance of the Noah update service
        /// </summary>
        public  void StopNoahDownloadService( )
        {
            
            // Same gates as the start path except the start-mode check. A stop is requested only
            // when the service is currently Running, so pending states are left alone.
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);

              if (IsOASInstallation())
                return;
              if (!IsServiceInstalled(_NoahUpdateServiceName))
                  return;
                
              if (_sc.Status == ServiceControllerStatus.Running)
              {
                  Thread thread = new Thread(FuncToExecStopService);
                  thread.IsBackground = true;
                  thread.Start();
              }
            }
            catch (Exception ex)
            {
              log.Error("StopNoahDownloadService", ex);  
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

          /// <summary>
          /// Forwards the argument unchanged to the access layer; failures are logged as Fatal and
          /// swallowed rather than rethrown.
          /// </summary>
          public void DbRepair(object o)
        {
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);

              setNoahCfgDatabaseAccesslayerReady();
                _NoahCfgDatabaseAccesslayer.DbRepair(o);
            }
            catch (Exception e)
            {
                log.Fatal(e);
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// The full path of a file in the server's log folder, where a bare file name is looked up; null for a path outside it
        /// </summary>
        private static string GetLogFilePath(string fileName)
        {
            // A null name gives null, so the command handlers can test a single result for both a
            // missing and a rejected path.
            if (fileName == null)
                return null;
            string logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("PRIVEVEX{0}Noah{0}Logs", Path.DirectorySeparatorChar));
            // Path.Combine returns the second argument unchanged when it is rooted, so absolute
            // paths are checked as given, and GetFullPath collapses "." and ".." segments before
            // the check.
            string logFilePath = Path.GetFullPath(Path.Combine(logFolder, fileName));
            // The prefix includes a trailing separator, so the log folder itself and sibling
            // folders such as "Logs2" are rejected. The comparison ignores case. For example
            // "sub\a.log" resolves inside the folder and is returned, while "..\x.txt" resolves to
            // the parent folder and gives null.
            return logFilePath.StartsWith(logFolder + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ? logFilePath : null;
        }

        /// <summary>
        ///  HandleNoahEngineDataObject each individual command sent to the Noah Engine  
        /// </summary>
        /// <param name="noahEngineDataObject"></param>
        public void HandleNoahEngineDataObject(ref object noahEngineDataObject)
        {
            // The ref argument carries the command in and the result out. Most cases replace it
            // with the result or with null, but a payload that is not a Noah4EngineCommand is left
            // untouched, and some cases noted below leave the command object in place. Any
            // exception is logged as Fatal and rethrown to the caller.
            try
            {
                Noah4EngineCommand c = noahEngineDataObject as Noah4EngineCommand;

                if (c != null)
                {
                    switch (c.Command)
                    {
                        case Noah4EngineCommandEnum.DeleteConfigurationDatabyScope:
                            Noah4ConfigurationDataByPropertyValue noah4ConfigurationDataByPropertyValue = c.Data as Noah4ConfigurationDataByPropertyValue;

                            if (noah4ConfigurationDataByPropertyValue != null)
                            {
                                DeleteConfigurationData(noah4ConfigurationDataByPropertyValue.Scope);
                            }
                            // Cleared even when the payload had the wrong type and nothing was
                            // deleted.
                            noahEngineDataObject = null;
                            break;
                        case Noah4EngineCommandEnum.DeleteConfigurationData:
                            Noah4ConfigData dataDeleteCfgDatabase = c.Data as Noah4ConfigData;

                            if (dataDeleteCfgDatabase != null)
                            {
                                DeleteConfigurationData(dataDeleteCfgDatabase.DataType,
                                              dataDeleteCfgDatabase.Key1,
                                              dataDeleteCfgDatabase.Key2);
                            }

                            // Unlike the scope delete above, this case does not clear the ref
                            // argument, so the caller gets its command object back.
                            break;

                        case Noah4EngineCommandEnum.GetConfigurationData:
                            Noah4ConfigData getData = c.Data as Noah4ConfigData;

                            if (getData != null)
                            {
                                // The out argument is the payload's own Data field, so the stored
                                // bytes are written into the request object and also returned;
                                // they are null when nothing is stored.
                                GetConfigurationData(
                                getData.DataType,
                                getData.Key1,
                                getData.Key2,
                                out getData.Data);
                                noahEngineDataObject = getData.Data;

                            }
                            break;
                        case Noah4EngineCommandEnum.PutConfigurationData:
                            Noah4ConfigData putData = c.Data as Noah4ConfigData;

                            if (putData != null)
                            {
                                PutConfigurationData(
                                    putData.DataType,
                                    putData.Key1,
                                    putData.Key2,
                                    putData.Data);
                            }
                            noahEngineDataObject = null;
                            break;
                        case Noah4EngineCommandEnum.DeleteConfigurationById:
                            // Convert.ToInt32 accepts boxed numbers and numeric strings and turns
                            // null into 0. Anything it cannot convert throws, which reaches the
                            // outer catch and is rethrown.
                            int id = Convert.ToInt32(c.Data);
                            DeleteConfigurationDatabyId(id);
                            noahEngineDataObject = null;
                            break;

                        case Noah4EngineCommandEnum.GetAllConfigurationDataByScope:
                            CfgScopeValues scopeValuesToGet = c.Data as CfgScopeValues;

                            if (scopeValuesToGet != null)
                            {
                                // Only the request's Scope is read; the same variable then
                                // receives a new CfgScopeValues built from the access layer's
                                // lists, and that object becomes the result.
                                GetAllConfigurationDataByScope(scopeValuesToGet.Scope, out scopeValuesToGet);
                                noahEngineDataObject = scopeValuesToGet;
                            }
                            else
                                noahEngineDataObject = null;

                            break;
                        case Noah4EngineCommandEnum.PutConfigurationdataByScope:
                            CfgScopeValues dataPutAllByScope = c.Data as CfgScopeValues;

                            if (dataPutAllByScope != null)
                            {
                                // Each byte array in the payload is stored with its own call, and
                                // null entries are skipped.
                                foreach (byte[] scopeValue in dataPutAllByScope.Values)
                                {
                                    if(scopeValue != null)
                                    PutConfigurationdataByScope(dataPutAllByScope.Scope, scopeValue);
                                }
                            }
                            noahEngineDataObject = null;
                            break;

                        case Noah4EngineCommandEnum.UpdateConfigurrationDataById:
                            Noah4ConfigData config = c.Data as Noah4ConfigData;

                            if (config != null)
                            {
                                // Key1 of the payload serves as the row id for the update.
                                UpdateConfigurrationDataById(
                                    config.Key1,
                                    config.Data);
                            }
                            noahEngineDataObject = null;
                            break;

                        case Noah4EngineCommandEnum.GetConfigurationDataObjects:
                            Noah4ConfigurationDataByPropertyValue c4 = c.Data as Noah4ConfigurationDataByPropertyValue;

                            if (c4 != null)
                            {
                                // This is the XML-parsing overload, so the result is one
                                // name/value pair per Property attribute stored in the scope.
                                CfgProperty[] CfgProperties = GetConfigurationData(c4.Scope);
                                if (CfgProperties != null)
                                {
                                    
                                    // The copy has the same length as the source array. Each entry
                                    // is read through c1.Property, so the source must have every
                                    // slot filled, as it is when each root child is a Property
                                    // element with a single attribute.
                                    Noah4ConfigurationDataByPropertyValue[] list = new Noah4ConfigurationDataByPropertyValue[CfgProperties.Length];
                                    int count = 0;
                                    foreach (CfgProperty c1 in CfgProperties)
                                    {
                                        Noah4ConfigurationDataByPropertyValue propertyValue = new Noah4ConfigurationDataByPropertyValue();

                                        propertyValue.Property = c1.Property;
                                        propertyValue.Value = c1.Value;
                                        list[count] = propertyValue;
                                        count++;
                                    }
                                    noahEngineDataObject = list;
                                }
                                else
                                    noahEngineDataObject = null;
                            }


                            break;
                        case Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue:
                            Noah4ConfigurationDataByPropertyValue noah4ConfigurationDataByPropertyValue1 = c.Data as Noah4ConfigurationDataByPropertyValue;

                            if (noah4ConfigurationDataByPropertyValue1 != null)
                            {
                                PutConfigurationData(noah4ConfigurationDataByPropertyValue1.Scope,
                                                noah4ConfigurationDataByPropertyValue1.Property,
                                                noah4ConfigurationDataByPropertyValue1.Value);
                            }
                            noahEngineDataObject = null;
                            break;

                        case Noah4EngineCommandEnum.GetNumberOfChuncksFromFile:

                            string logChunkPathNoOfChunks = c.Data as string;
                            
                            // The bare name of the server service log is expanded to its full path
                            // under the log folder. Any other string is resolved relative to that
                            // folder by GetLogFilePath, and a non-string payload becomes null and
                            // is rejected there.
                            if (logChunkPathNoOfChunks == "NoahServerService.log")
                              logChunkPathNoOfChunks = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("PRIVEVEX{0}Noah{0}Logs{0}{1}",Path.DirectorySeparatorChar, "NoahServerService.log"));
                            logChunkPathNoOfChunks = GetLogFilePath(logChunkPathNoOfChunks);

                            if (logChunkPathNoOfChunks != null)
                            {
                                SmartFileSplitter splitter = new SmartFileSplitter();
                                // The result is the chunk count that SmartFileSplitter computes
                                // for the validated file.
                                noahEngineDataObject = splitter.GetNumberOfFileChunks(logChunkPathNoOfChunks);
                            }
                            else
                                noahEngineDataObject = null;
                            break;

                        case Noah4EngineCommandEnum.GetChunckFromFile:
                          string logChunkIndexAndPath = c.Data as string;

                            if (logChunkIndexAndPath != null)
                            {
                                
                                // The payload has the form "index;path" and is split at the first
                                // ';' only, so the path part may itself contain semicolons;
                                // "3;sub\a.log" gives index 3 and path "sub\a.log".
                                string[] tmp = logChunkIndexAndPath.Split(new char[] { ';' }, 2);
                                string logChunkPath = null;
                                // A payload that mentions the server service log anywhere always
                                // reads that fixed log file, whatever its path part says, and
                                // skips GetLogFilePath. Other payloads need both parts and a path
                                // that passes that check.
                                if (logChunkIndexAndPath.Contains("NoahServerService.log"))
                                  logChunkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("PRIVEVEX{0}Noah{0}Logs{0}{1}", Path.DirectorySeparatorChar, "NoahServerService.log"));
                                else if (tmp.Length == 2)
                                  logChunkPath = GetLogFilePath(tmp[1]);

                                // A rejected path yields null. A path that passes with an index
                                // that does not parse as an int, such as "x;a.log", leaves the ref
                                // argument holding the command object.
                                int i = -1;
                                if (logChunkPath == null)
                                    noahEngineDataObject = null;
                                else if (Int32.TryParse(tmp[0], out i))
                                {
                                SmartFileSplitter splitter = new SmartFileSplitter();
                                noahEngineDataObject = splitter.GetFileChunk(logChunkPath, i);
                            }
                            }
                            else
                                noahEngineDataObject = null;
                            break;

                        case Noah4EngineCommandEnum.GetCollectComand:

                          string logFilePath = c.Data as string;

                          if (logFilePath == "NoahServerService.log")
                            logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), string.Format("PRIVEVEX{0}Noah{0}Logs{0}{1}", Path.DirectorySeparatorChar, "NoahServerService.log"));
                          // Same name mapping and folder check as the chunk-count command, and
                          // then SmartFileSplitter builds the collect command for the file.
                          logFilePath = GetLogFilePath(logFilePath);

                          if (logFilePath != null)
                          {
                            SmartFileSplitter splitter = new SmartFileSplitter();
                            noahEngineDataObject = splitter.GetCollectCommand(logFilePath);
                          }
                          else
                            noahEngineDataObject = null;
                          break;

                        case Noah4EngineCommandEnum.CreateCFGBackup:
                            string backUpPath = c.Data as string;
                            if (backUpPath != null)
                                CreateBackUp(backUpPath);
                            break;

                        default:
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                log.Fatal(e);
                // Logged here and rethrown so that the caller sees the original exception.
                throw;
            }
        }

        /// <summary>
        /// Deletes data identified by dataType and keys
        /// </summary>
        /// <param name="dataType">Type of persisted data</param>
        /// <param name="key1">First key of persisted data type</param>
        /// <param name="key2">Second key of persisted data type</param>
        public void DeleteConfigurationData(string dataType, int key1, int key2)
        {
            try
            {
                // The null check sits inside the try, so a null argument is also logged as Fatal
                // before the exception propagates. The same pattern repeats in the methods below.
                if (dataType == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Delete method recived a null argument");
                }

                setNoahCfgDatabaseAccesslayerReady();

                _NoahCfgDatabaseAccesslayer.DeleteConfigurationData(dataType, key1, key2);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        public void DeleteConfigurationData(string scope)
        {
            try
            {
                if (scope == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Delete method recived a null argument");
                }

                setNoahCfgDatabaseAccesslayerReady();
                // Removes every row of the scope; ToggelWebServiceIntegration relies on this
                // before it writes the scope afresh.
                _NoahCfgDatabaseAccesslayer.DeleteConfigurationData(scope);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        public void DeleteConfigurationDatabyId(int id)
        {
            try
            {
                setNoahCfgDatabaseAccesslayerReady();
                // No argument check is made here; the id is passed straight to the access layer.
                _NoahCfgDatabaseAccesslayer.DeleteConfigurationDatabyId(id);

            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        /// <summary>
        /// Returns null when the scope has no blob or the root element has no children. Otherwise
        /// each attribute of each Property child becomes one CfgProperty, for example an element
        /// Property with UseWebService="True" gives one pair with Property "UseWebService" and
        /// Value "True".
        /// </summary>
        public NoahDataInterfacesExt.CfgProperty[] GetConfigurationData(string scope)
        {
            NoahDataInterfacesExt.CfgProperty[] spValues = null;
            int spValuesCount = 0;

            byte[] ScopeValues = null;
            XmlDocument xdoc;
            NoahDataInterfacesExt.CfgProperty property;

            try
            {
                if (scope == null)
                {
                  // This overload signals a null scope with NoahDatabaseException, whereas the
                  // key-based methods throw Noah_E_NullArgumentPassedException.
                  throw new NoahDatabaseException(NOAHErrorLib.NOAHErrorType.NOAHError_NullArgumentPassed);
                }

                GetConfigurationData(scope, out ScopeValues);
                if (ScopeValues != null)
                {
                    xdoc = this.ByteToXMLDoc(ScopeValues);
                    // LastChild is used as the root because an XML declaration, when present, is
                    // the document's first child.
                    XmlNode ScopeNode = xdoc.LastChild;
                    if (ScopeNode.HasChildNodes)
                    {
                        // One slot per child node of the root, filled by a separate counter that
                        // advances once per attribute of each Property child.
                        spValues = new NoahDataInterfacesExt.CfgProperty[ScopeNode.ChildNodes.Count];

                        foreach (XmlNode n in ScopeNode.ChildNodes)
                        {

                            if (n.Name == "Property")
                            {
                                foreach (XmlAttribute a in n.Attributes)
                                {

                                    property = new NoahDataInterfacesExt.CfgProperty(a.Name, a.Value);
                                    spValues[spValuesCount] = property;
                                    spValuesCount++;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A root with no children is reported as null, the same as a missing
                        // scope, so callers only test for null.
                        spValues = null;

                    }
                }

            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }

            return spValues;
        }

        /// <summary>
        /// Retrieves persistent data identified by scope
        /// </summary>
        /// <param name="scope">Scope of persisted data</param>
        /// <param name="scopeValues">The persisted data - null if no data was persisted for this scope</param>
        public void GetConfigurationData(string scope, out byte[] scopeValues)
        {
            // Set before the try so that the out parameter is assigned even when the null check
            // throws.
            scopeValues = null;

            try
            {
                if (scope == null)
                {
                  throw new NoahDatabaseException(NOAHErrorLib.NOAHErrorType.NOAHError_NullArgumentPassed);
                }

                setNoahCfgDatabaseAccesslayerReady();

                _NoahCfgDatabaseAccesslayer.GetConfigurationData(scope, out scopeValues);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        public void GetAllConfigurationDataByScope(string scope, out CfgScopeValues scopeValues)
        {
            scopeValues = null;
            try
            {
                if (scope == null)
                {
                  throw new NoahDatabaseException(NOAHErrorLib.NOAHErrorType.NOAHError_NullArgumentPassed);
                }

                List<byte[]> valueList = new List<byte[]>();
                List<int> keyList = new List<int>();
                List<DateTime> tsList = new List<DateTime>();

                setNoahCfgDatabaseAccesslayerReady();

                // The lists created above are out arguments, so the access layer supplies the
                // lists that are actually used.
                _NoahCfgDatabaseAccesslayer.GetAllConfigurationDataByScope(scope, out valueList, out keyList, out tsList);
                // The result keeps the values, keys and timestamps as the access layer returned
                // them, together with the requested scope name.
                scopeValues = new CfgScopeValues(scope, valueList, keyList, tsList);

            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }
        /// <summary>
        /// Retrieves persistent data identified by dataType and keys
        /// </summary>
        /// <param name="dataType">Type of persisted data</param>
        /// <param name="key1">First key of persisted data type</param>
        /// <param name="key2">Second key of persisted data type</param>
        /// <param name="data">The persisted data - null if no data was persisted for this key</param>
        public void GetConfigurationData(string dataType, int key1, int key2, out byte[] data)
        {
            // Null until the access layer supplies data, which is how a missing entry is reported.
            data = null;

            try
            {
                if (dataType == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Get method recived a null argument");
                }
                setNoahCfgDatabaseAccesslayerReady();

                _NoahCfgDatabaseAccesslayer.GetConfigurationData(dataType, key1, key2, out data);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        /// <summary>
        /// Persists data identified by dataType and keys
        /// </summary>
        /// <param name="dataType">Type of data to persist</param>
        /// <param name="key1">First key of data type to persist</param>
        /// <param name="key2">Second key of data type to persist</param>
        /// <param name="data">Data to persist</param>
        public void PutConfigurationData(string dataType, int key1, int key2, byte[] data)
        {
            try
            {
                if (dataType == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Put method recived a null argument");
                }
                setNoahCfgDatabaseAccesslayerReady();
                
                _NoahCfgDatabaseAccesslayer.PutConfigurationData(dataType, key1, key2, data);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        public void PutConfigurationData(string scope, byte[] scopeValues)
        {
            try
            {
                if (scope == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Put method recived a null argument");
                }

                setNoahCfgDatabaseAccesslayerReady();
                // This is the call through which every property-level writer in this class stores
                // a whole scope blob.
                _NoahCfgDatabaseAccesslayer.PutConfigurationData(scope, scopeValues);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        public void PutConfigurationdataByScope(string scope, byte[] scopeValues)
        {
            try
            {
                if (scope == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Put method recived a null argument");
                }

                setNoahCfgDatabaseAccesslayerReady();
                // Used by the PutConfigurationdataByScope command, once for each byte array in the
                // payload.
                _NoahCfgDatabaseAccesslayer.PutConfigurationdataByScope(scope, scopeValues);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }

        }

        public void UpdateConfigurrationDataById(int id, byte[] scopeValues)
        {
            try
            {
                setNoahCfgDatabaseAccesslayerReady();
                // No argument check here; a null byte array is passed on as it is.
                _NoahCfgDatabaseAccesslayer.UpdateConfigurrationDataById(id, scopeValues);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        /// <summary>
        /// Takes one of two paths. A scope with no rows gets a new document holding just this
        /// property. Otherwise the stored blob is loaded, the property is updated or appended, and
        /// the whole blob is written back, so a single call replaces the complete scope.
        /// </summary>
        public void PutConfigurationData(string scope, string property, string value)
        {
            try
            {
                if (scope == null)
                {
                    throw new Noah_E_NullArgumentPassedException("Put method recived a null argument");
                }

                setNoahCfgDatabaseAccesslayerReady();
                // The row count decides between inserting a new scope and editing the existing
                // blob.
                if (_NoahCfgDatabaseAccesslayer.GetScopeCount(scope) == 0)
                {
                    InsertPropertyIntoDb(scope, property, value);
                    return;
                }

                byte[] ScopeValues = null;
                GetConfigurationData(scope, out ScopeValues);
                XmlDocument xdoc = this.ByteToXMLDoc(ScopeValues);
                // AddPropertyToXMLDoc updates an attribute that already exists and appends a new
                // Property element otherwise; an existing property is never duplicated.
                xdoc = AddPropertyToXMLDoc(xdoc, scope, property, value);
                ScopeValues = XMLDocToByte(xdoc);

                this.PutConfigurationData(scope, ScopeValues);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }

        }

        /// <summary>
        /// To Create the Noah 4 database backup
        /// </summary>
        /// <param name="destPath">Backup path for the database</param>
        /// <returns></returns>
        public bool CreateBackUp(string destPath)
        {
            try
            {
                setNoahCfgDatabaseAccesslayerReady();
                // The access layer's result is returned unchanged; failures are logged and
                // rethrown.
                return _NoahCfgDatabaseAccesslayer.CreateBackUp(destPath);
            }

            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        public bool DbRestore(string restorePath)
        {
            try
            {
                // Only the directory part is passed on, so "C:\b\cfg.bak" becomes "C:\b", and a
                // path ending in a separator such as "C:\b\" also becomes "C:\b". The @ before the
                // argument below is the verbatim-identifier form and names the same variable.
                restorePath = Path.GetDirectoryName(restorePath);
                setNoahCfgDatabaseAccesslayerReady();
                return _NoahCfgDatabaseAccesslayer.DbRestore(@restorePath);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
        }

        /// <summary>
        /// With no document, creates one whose root is "Scope" and holds one Property element for
        /// the pair. With a document, finds the top-level Scope element; if none exists, the
        /// document is returned unchanged.
        /// </summary>
        private XmlDocument AddPropertyToXMLDoc(XmlDocument doc, string scope, string property, string value)
        {
            XmlNode scopeNode = null;
            // The value is wrapped in an array because the XmlHelper calls take their values that
            // way.
            string[] values = { value };

            if (doc == null)
            {
                doc = XmlHelper.CreateXmlDocument("Scope");
                scopeNode = doc.LastChild;
                XmlHelper.CreateChildNodes(scopeNode, "Property", property, values);
            }
            else
            {

                // Scans every top-level node, so with more than one Scope element the last one is
                // used.
                foreach (XmlNode n in doc.ChildNodes)
                {
                  if (n.Name == "Scope")
                  {
                      scopeNode = n;
                  }
                }
                if (scopeNode != null)
                {
                    // Returns at the first Property element carrying an attribute named after the
                    // property; the property is appended only when no such attribute is found.
                    foreach (XmlNode cn in scopeNode.ChildNodes)
                    {
                        if (cn.Name == "Property")
                        {
                            XmlAttributeCollection collection = cn.Attributes;
                            foreach (XmlAttribute child in collection)
                            {
                                if (child.Name == property)
                                {
                                    XmlHelper.Update(scopeNode.OwnerDocument, "Property", property, values[0]);
                                    return doc;
                                }
                            }
                        }
                    }

                    XmlHelper.CreateChildNodes(scopeNode, "Property", property, values);
                }
            }

            return doc;

        }

        private XmlDocument ByteToXMLDoc(byte[] ScopeValues)
        {
            XmlDocument xdoc;

            using (MemoryStream ms = new MemoryStream(ScopeValues))
            {
                xdoc = new XmlDocument();
                // With no resolver, loading does not fetch any external DTD or entity that the
                // blob refers to.
                xdoc.XmlResolver = null;
                xdoc.Load(ms);
            }
            return xdoc;
        }




        /// <summary>
        /// Inserts a property into a scope that is not yet in the database
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        private void InsertPropertyIntoDb(string scope, string property, string value)
        {
            // Passing a null document makes AddPropertyToXMLDoc build a new Scope document holding
            // only this property.
            XmlDocument xdoc = null;

            xdoc = AddPropertyToXMLDoc(xdoc, scope, property, value);
            byte[] ScopeVal = XMLDocToByte(xdoc);
            this.PutConfigurationData(scope, ScopeVal);
        }

        private byte[] XMLDocToByte(XmlDocument doc)
        {
            Byte[] byteArray;

            using (MemoryStream ms = new MemoryStream())
            {
                // Saves the whole document, including any declaration, so ByteToXMLDoc can load
                // the bytes back.
                doc.Save(ms);
                byteArray = ms.ToArray();
            }
            return byteArray;
        }

        public void GetScopes(out string[] scopes)
        {
            scopes = null;
            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
              // The scope names come straight from the access layer; failures are logged and
              // rethrown.
              _NoahCfgDatabaseAccesslayer.GetScopes(out scopes);
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            }
        }

        /// <summary>
        /// Builds candidate modules from scope names of the form prefix_suffix. For each prefix it
        /// reads the first property of the _ProductName, _FileName, _BuildNumber and _NewVersion
        /// scopes, and a candidate is kept only when _NewVersion exists and the other three gave
        /// values. BuildUpdateList then compares the candidates with confDatas. The result is null
        /// when nothing needs updating.
        /// </summary>
        public Noah4Module[] GetUnInstalledModulesDef(Noah4Module[] confDatas)
        {
            Noah4Module[] returnVal = null;

            List<Noah4Module> moduleList = new List<Noah4Module>();
            string[] scopes = null;

            try
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
              _NoahCfgDatabaseAccesslayer.GetScopes(out scopes);

                if (scopes != null)
                {
                    foreach (string s in scopes)
                    {
                        char delimChar = '_';
                        // Only names with exactly one underscore count: "LastNoahVersion_FileName"
                        // gives the prefix "LastNoahVersion", while a name with two underscores is
                        // skipped.
                        string[] scopearr = s.Split(delimChar);

                        if (scopearr.Length == 2) // should have 2 strings
                        {
                            Noah4Module moduleCfg = new Noah4Module();
                            moduleCfg.BuildNo = null;
                            moduleCfg.FileName = null;
                            moduleCfg.Name = null;

                            // Each scope sharing a prefix rebuilds the same module, so the list
                            // can hold duplicates; BuildUpdateList keeps one per Name.
                            CfgProperty[] CfgProperties = GetConfigurationData(scopearr[0] + "_ProductName");
                            if (CfgProperties != null)
                                moduleCfg.Name = CfgProperties[0].Value;

                            CfgProperties = GetConfigurationData(scopearr[0] + "_FileName");
                            if (CfgProperties != null)
                                moduleCfg.FileName = CfgProperties[0].Value;

                            CfgProperties = GetConfigurationData(scopearr[0] + "_BuildNumber");
                            if (CfgProperties != null)
                                moduleCfg.BuildNo = CfgProperties[0].Value;

                            CfgProperties = GetConfigurationData(scopearr[0] + "_NewVersion");
                            if (CfgProperties != null)
                            {
                                string b = CfgProperties[0].Value;
                                if (moduleCfg.BuildNo != null && moduleCfg.FileName != null && moduleCfg.Name != null)
                                    moduleList.Add(moduleCfg);
                            }
                        }
                    }
                }
                // The candidates are compared with the caller's list; a null result leaves
                // returnVal null.
                List<Noah4Module> modulesToUpdate = BuildUpdateList(moduleList, confDatas);
                if (modulesToUpdate != null)
                    returnVal = modulesToUpdate.ToArray();
            }
            catch (Exception e)
            {
                log.Fatal(e);
                throw;
            }
            finally
            {
              if (log.IsDebugEnabled)
                log.DebugFormat("Leave NoahCfgDatabaseIF.GetUnInstalledModulesDef");
            }

            return returnVal;
        }

        /// <summary>
        /// Returns the candidates that confDatas lacks by Name, and those whose build number is
        /// higher than the matching entry's. Each name is added once. A null confDatas or an empty
        /// outcome returns null.
        /// </summary>
        private List<Noah4Module> BuildUpdateList(List<Noah4Module> moduleList, Noah4Module[] confDatas)
        {
            List<Noah4Module> returnVal = new List<Noah4Module>();

            if (log.IsDebugEnabled)
              log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
            if (confDatas != null)
            {
                List<Noah4Module> confList = new List<Noah4Module>(confDatas);

                if (moduleList != null)
                {
                    foreach (Noah4Module module in moduleList)
                    {
                        Noah4Module foundListModule = confList.Find(delegate(Noah4Module item)
                        {
                            // Names are compared with case-sensitive equality, and a candidate
                            // with a null name never matches an entry.
                            return module.Name != null && item.Name == module.Name;
                        }
                        );

                        if (foundListModule == null)
                        {
                            // bygg listan av den som saknas i uppsattning
                            if (returnVal.Find(delegate(Noah4Module item)
                            {
                                // Duplicate candidates with the same name are added only once, the
                                // first time they are seen.
                                return item.Name == module.Name;
                            }) == null)
                            {
                              if (log.IsDebugEnabled)
                                log.DebugFormat("Adding module: {0} version {1}", module.Name, module.BuildNo);
                              returnVal.Add(module);
                            }
                        }
                        else
                        {
                            char[] delimChar = { '.' };
                            // An entry in confDatas with a null build number is never treated as
                            // older, so that candidate is skipped.
                            if (foundListModule.BuildNo != null)
                            {
                                // Both build numbers need at least three dot-separated parts;
                                // fewer makes the indexing throw, and GetUnInstalledModulesDef
                                // logs and rethrows that.
                                string[] newver = module.BuildNo.Split(delimChar);
                                string[] oldver = foundListModule.BuildNo.Split(delimChar);
                                Version iVal;
                                if (Version.TryParse(newver[0] + "." + newver[1] + "." + newver[2], out iVal))
                                {
                                    Version curVal;
                                    Version.TryParse(oldver[0] + "." + oldver[1] + "." + oldver[2], out curVal);
                                    if (curVal < iVal)
                                    {
                                        if (returnVal.Find(delegate(Noah4Module item)
                                        {
                                            return item.Name == module.Name;
                                        }) == null)
                                        {
                                          if (log.IsDebugEnabled)
                                            log.DebugFormat("Adding module: {0} version {1}", module.Name, module.BuildNo);
                                            returnVal.Add(module);
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }

            // An empty list is returned as null, so callers test for null instead of checking the
            // count.
            return returnVal.Count > 0 ? returnVal : null;
        }
    }
}
