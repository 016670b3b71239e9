/*
 * Exposes a web service that lets local callers look up patients by name, select a patient by
 * backend system patient id and start the Noah GUI, passing each request on to a NoahAPI client.
 * One service object serves every request, so all operations share a lazily created client and a
 * two-minute timer that disconnects it. The operations and the timer handler are synchronized on
 * the instance, so a disconnect cannot run in the middle of a request. Each operation first checks
 * the caller's address, then obtains the client, and turns any failure into a log entry plus a
 * default result object.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using log4net;
using Privevex.Noah.NoahAPI;
namespace Privevex.Noah.NoahWebIntegrationGUIStart
{
    /// <summary>
    /// Single instance mode makes WCF send every request to one object, which is what lets
    /// _NoahClient and _Timer persist between calls.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class NoahWSIGUIStart : INoahWSIGUIStart, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NoahWSIGUIStart));
     
        /// <summary>
        /// Null until the first request and again after the idle timer disconnects it;
        /// GetNoahClientConnection recreates it on demand.
        /// </summary>
        private NoahAPI.NoahAPI _NoahClient;
        /// <summary>
        /// One-shot idle timer; when it fires, the client is disconnected and dropped.
        /// </summary>
        private System.Timers.Timer _Timer;

        /// <summary>
        /// Returns back all bespids
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public PatientsBespid GetPatientByFirstLastName(string firstname, string lastname)
        {
            // Returned as is on any failure, so the caller then gets null names and Bespids rather
            // than an error.
            PatientsBespid patientBespids = new PatientsBespid();
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("NoahWSIGUIStart.GetPatientByFirstLastName: Enter");
                }
                // A non-local caller causes an exception that the catch below logs, so the
                // response is the empty object, not a fault.
                if (!IsLocalCall())
                {
                    throw new Exception("Outside calls to this service is not allowed");
                }
                GetNoahClientConnection();
                patientBespids.Firstname = firstname;
                patientBespids.Lastname = lastname;
                patientBespids.Bespids = _NoahClient.GetPatientByFirstLastName(firstname, lastname);

            }
            catch (Exception ex)
            {
                log.ErrorFormat("NoahWSIGUIStart.GetPatientByFirstLastName: Exception caught: {0}", ex);
            }
            return patientBespids;
        }

        /// <summary>
        /// if Noah4 is not in smartlaunch mode this method will return status code -1 in patient id
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Patient SetPatientByBESPID(string bespid)
        {
            // Default result, with ID 0 and a null id, if anything below throws.
            Patient patient = new Patient();
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("NoahWSIGUIStart.SetPatientByBESPID: Enter");
                }
                if (!IsLocalCall())
                {
                    throw new Exception("Outside calls to this service is not allowed");
                }
                GetNoahClientConnection();
                int ret = _NoahClient.SetPatientByInfo(bespid);
                // ID carries SetPatientByInfo's return code unchanged; for example bespid "A7"
                // with a return of 15 yields ID 15 and BackEndSystemPatientId "A7".
                patient = new Patient(){BackEndSystemPatientId = bespid,ID = ret};
            }
            catch (Exception ex)
            {
                log.ErrorFormat("NoahWSIGUIStart.SetPatientByBESPID: Exception caught: {0}", ex);
            }
            return patient;
        }
        /// <summary>
        /// If patient is already loaded in Noah Smartlaunch mode, Noah will not clear the patient and will not launch a new GUI
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public Patient SetPatientByBESPIDAandStartsGUI(string bespid)
        {
            Patient patient = new Patient();
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("NoahWSIGUIStart.SetPatientByBESPIDAandStartsGUI: Enter");
                }
                if (!IsLocalCall())
                {
                    throw new Exception("Outside calls to this service is not allowed");
                }
                GetNoahClientConnection();
                int ret = _NoahClient.SetPatientByInfo(bespid);
                patient = new Patient() { BackEndSystemPatientId = bespid, ID = ret };
                // Per the interface, -1 means Noah is not in smartlaunch mode, so the GUI is
                // started only for other return codes; the patient object is returned either way,
                // with ID -1 included.
                if (ret != -1)
                {
                    _NoahClient.StartsGUI();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("NoahWSIGUIStart.SetPatientByBESPIDAandStartsGUI: Exception caught: {0}", ex);
            }
            return patient;
        }

        /// <summary>
        ///  starts the Noah4 GUI
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public StartResult StartsGUI()
        {
            StartResult startResult = new StartResult();
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("NoahWSIGUIStart.StartsGUI: Enter");
                }
                if(!IsLocalCall())
                {
                    throw new Exception("Outside calls to this service is not allowed");
                }
                GetNoahClientConnection();
                // IsStarted stays false if the address check, the connection or the start call
                // throws.
                startResult.IsStarted =_NoahClient.StartsGUI();
            }
            catch (Exception ex)
            {
                log.ErrorFormat("Privevex.Noah.NoahWebIntegrationGUIStart::NoahWSIGUIStart.StartsGUI: {0}", ex);
            }
            return startResult;
        }

        /// <summary>
        ///  makes sure the call is not coming from the outside, if it does we will return false
        /// </summary>
        private bool IsLocalCall()
        {
            // Stays false when the message carries no remote endpoint property, so such calls are
            // refused.
            bool result = false;

            System.ServiceModel.OperationContext context = System.ServiceModel.OperationContext.Current;
            System.ServiceModel.Channels.MessageProperties prop = context.IncomingMessageProperties;
            System.ServiceModel.Channels.RemoteEndpointMessageProperty endpoint =
                prop[System.ServiceModel.Channels.RemoteEndpointMessageProperty.Name] as System.ServiceModel.Channels.RemoteEndpointMessageProperty;
            if (endpoint != null)
            {
                // Accepts the IPv6 and IPv4 loopback addresses, plus the host's first resolved
                // address when that address is IPv6.
                if (endpoint.Address == "::1" ||
                    endpoint.Address == "127.0.0.1" ||
                    endpoint.Address == GetLocalIPV6())
                {
                    result = true;
                }
                return result;
            }
           return result;
        }

        /// <summary>
        /// Resolves this machine's name and returns the first address in the list only if it is
        /// IPv6, otherwise an empty string. The DNS lookup runs on every call that reaches the
        /// third comparison in IsLocalCall.
        /// </summary>
        private string GetLocalIPV6()
        {

            string localIP = string.Empty;

            string strHostName = System.Net.Dns.GetHostName();


            System.Net.IPHostEntry ipEntry = System.Net.Dns.GetHostEntry(strHostName);


            System.Net.IPAddress[] addr = ipEntry.AddressList;

           
            
                if (addr[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
                {
                    localIP = addr[0].ToString();
                   
                }

            return localIP;
        }

        #region connection
        /// <summary>
        /// Rethrows after logging, so _NoahClient is cleared only when the client's own disconnect
        /// succeeds.
        /// </summary>
        private void Disconnect()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("NoahWSIGUIStart.Disconnect: ");
                }
                _NoahClient.Disconnect();
                _NoahClient = null;
            }
            catch (Exception e)
            {
                log.ErrorFormat("NoahWSIGUIStart.Disconnect: {0}",e);
                throw;
            }
           
        }

        /// <summary>
        /// Creates and connects the client on first use and starts the idle timer; later calls only
        /// re-enable the existing timer. Any failure is logged and swallowed with _NoahClient reset
        /// to null, so the calling operation continues and its next use of the client throws into
        /// its own catch.
        /// </summary>
        private void GetNoahClientConnection()
        {
            try
            {
                if (_NoahClient == null)
                {
                    _NoahClient =  new NoahAPI.NoahAPI();
                    _NoahClient.NoahExtensionConnect(null, "" ,null);
                    // 120000 ms, which is two minutes before the client is disconnected.
                    int time2disconnect = 120000;
                    //create timer
                    _Timer = new System.Timers.Timer(time2disconnect);
                    // Fires once; a new timer is made the next time the client is created.
                    _Timer.AutoReset = false;
                    _Timer.Elapsed += new System.Timers.ElapsedEventHandler(_Timer_Elapsed);
                    _Timer.Start();
                    if (_NoahClient == null)
                    {
                        throw new InvalidOperationException("Failed connect to NoahClient");
                    }
                }
                else
                {
                    _Timer.Start();
                }
            }
            catch (Exception er)
            {
                log.Error("NoahAPIConnection.GetNoahClientConnection: ", er);
                _NoahClient = null;
            }
        }

        /// <summary>
        /// Synchronized like the operations, so the disconnect waits for any running request to
        /// finish.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private void _Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat("NoahWSIGUIStart._Timer_Elapsed: ");
            }
            _Timer.Stop();
            Disconnect();
        }
        #region IDisposable Members
        /// <summary>
        /// Does nothing when the timer has already dropped the client or no request ever connected.
        /// </summary>
        public void Dispose()
        {
            if (_NoahClient != null)
            {
                Disconnect();
            }
        }
        #endregion
        #endregion connection

    }

    /// <summary>
    /// Result objects returned by the service operations.
    /// </summary>
    public class StartResult
    {
        public bool IsStarted { get; set; }
    }
    public class Patient
    {
        public int ID { get; set; }
        public string BackEndSystemPatientId { get; set; }
    }
    public class PatientsBespid
    {
        public string Firstname { get; set; }
        public string Lastname { get; set; }
        public string[] Bespids { get; set; }
    }
}
