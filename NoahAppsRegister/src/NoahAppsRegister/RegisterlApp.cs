/*
 * Registers and unregisters a fixed list of executables with the client connection, writing each
 * outcome to the console. Connect must run first, because Register and Uninstall use m_NOAHClient
 * and m_InstanceID, which only Connect sets; Disconnect releases them. Register looks for each exe
 * in one folder and registers the ones it finds. It can also make each of them the preferred app.
 */
using System;
using System.IO;
using Privevex.Noah.ClientIF;
using System.Diagnostics;

namespace NoahAppsRegister
{
    internal class RegisterlApp
    {
        /// <summary>
        /// Null until Connect succeeds and again after Disconnect, so every Register or Uninstall
        /// call needs a Connect before it.
        /// </summary>
        INoahClient m_NOAHClient = null;
        NoahClientConnect NCConnect;
        int m_InstanceID;

 
       internal class AppDescr
        {
            public string AppName;
            public NoahAppType AppType;
            public string ExeName;
            public string CmdLineArgs;

            public AppDescr( string appName, NoahAppType appType, string exeName, string cmdLineArgs )
            {
                AppName = appName;
                AppType = appType;
                ExeName = exeName;
                CmdLineArgs = cmdLineArgs;
            }
        }
        

        /// <summary>
        /// Registration and unregistration follow this order; CmdLineArgs goes to the client
        /// unchanged, whether "2", empty, or null for the network tool.
        /// </summary>
        internal static AppDescr[] Applications = {
                new AppDescr( "PatientManagerGUI", NoahAppType.ntPatientManager, "PatientManagerGUI.exe", "2" ),
                new AppDescr( "Noah4", NoahAppType.ntExamPlacer, "Noah4.exe", "" ),
                new AppDescr( "Noah4UserLogin", NoahAppType.ntUserManager, "Noah4UserLogin.exe", ""), 
                new AppDescr( "NoahConsole", NoahAppType.ntAnyNoahApp, "NoahConsole.exe", "" ),
                new AppDescr( "NoahNetworkTool", NoahAppType.ntNetPerfDisplay, "NoahNetworkTool.exe", null )};

        /// <summary>
        /// Builds one line per application name, each indented by the same run of spaces and joined
        /// with CRLF, with no break after the last; two apps give two indented lines and one CRLF.
        /// </summary>
        internal static string GetAppNames()
        {
            String s = "";
            for( int i = 0; i<Applications.Length; i++ )
            {
                if( i != 0 ) s += "\r\n";
                s += "              " + Applications[i].AppName;
            }
            return s; 
        }
               
        private String _companyName = "PRIVEVEX";

        public RegisterlApp()
        {
        }

        /// <summary>
        /// Any failure, including a null client, is logged, clears NCConnect and is rethrown to the
        /// caller. A null client is logged twice: once at debug level and once as an error from the
        /// catch.
        /// </summary>
        public void Connect()
        {
            try
            {
                NCConnect = new NoahClientConnect();
                m_NOAHClient = NCConnect.Connect(null, NoahAppType.ntInstaller, out m_InstanceID);
                if (m_NOAHClient == null)
                {
                    log4net.l.log.Debug("Failed connect to NOAH Client");
                    throw new InvalidOperationException("Failed connect to NOAH Client");
                }
            }
            catch( Exception ex)
            {
                NCConnect = null;
                log4net.l.log.ErrorFormat("InstallApp.Connect() ex: {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Does nothing when NCConnect is null. If the client's Disconnect throws, the error is
        /// logged and rethrown, and both fields keep their values.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (NCConnect != null)
                {
                    NCConnect.Disconnect(m_InstanceID);
                    NCConnect = null;
                    m_NOAHClient = null;
                }
            }
            catch( Exception ex)
            {
                log4net.l.log.ErrorFormat("InstallApp.Disconnect() ex: {0}", ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// A false result from RegisterNoahApp is only reported as "already registered"; the
        /// preferred settings are still applied.
        /// </summary>
        private void Register( bool InstallAsPreferredApp, String AppName, NoahAppType AppType, String ExeName, String ExeStartIn, String CmdLineArgs, bool OnlyPreferredIfNoPreferred)
        {
            String exeFullPath = Path.Combine( ExeStartIn, ExeName);
            // The full path joins the start folder and the exe name, e.g. C:\Apps and Noah4.exe
            // give C:\Apps\Noah4.exe; a missing file skips registration.
            if( File.Exists(exeFullPath) )
            {
                bool success = m_NOAHClient.RegisterNoahApp(m_InstanceID, _companyName, AppName,
                                                                   AppType, exeFullPath,
                                                                   ExeStartIn, CmdLineArgs);
                if( InstallAsPreferredApp )
                {
                        m_NOAHClient.SetPreferredNoahApp(m_InstanceID, _companyName, AppName,
							AppType, exeFullPath, OnlyPreferredIfNoPreferred );

                        // Only the exam placer type, and only when it is installed as preferred,
                        // lets modules set the patient.
                        if (AppType == NoahAppType.ntExamPlacer)
                        {
                            m_NOAHClient.ModulesCanSetPatient(m_InstanceID, true);
                            Console.WriteLine("ModulesCanSetPatient was set to 'True'");
                        }
                }
                    
                Console.WriteLine(String.Format("Application '{0}' {1}", AppName, success ? "registered" : "already registered"));
                
             }
             else
             {
                 Console.WriteLine(String.Format("Exe file {0} do not exist, application {1} not registered.", exeFullPath, AppName ));

				// Disable start of Network Tool in the Noah client if the Network tool exe file can not be found.
				if( ExeName == "NoahNetworkTool.exe" )
				{
					m_NOAHClient.SetNetPerfThreshold(m_InstanceID, -1);
					Console.WriteLine("Disabling start of Network Tool in Noah Client");
				}
             }              
          }


        public void Register(bool InstallAsPreferredApp, String exeStartIn, bool OnlyPreferredIfNoPreferred)
        {       
            Console.WriteLine("Applications installed in: " + exeStartIn );

            foreach( AppDescr ad in Applications )
            {
                Register(InstallAsPreferredApp, ad.AppName, ad.AppType, ad.ExeName, exeStartIn, ad.CmdLineArgs, OnlyPreferredIfNoPreferred);
            }
            Console.WriteLine("Applications registered");
        }

        /// <summary>
        /// Unregisters by company and app name only; a false result is printed and the loop goes on
        /// with the next app.
        /// </summary>
        public void Uninstall()
        {
            foreach( AppDescr ad in Applications )
            {
                bool success = m_NOAHClient.UnregisterNoahApp(m_InstanceID, _companyName, ad.AppName);
                Console.WriteLine(String.Format("Application '{0}' {1}",ad.AppName, success ? "unregistered" : "not unregistered"));
            }
            Console.WriteLine("Applications unregistered");
        }

    }
}
