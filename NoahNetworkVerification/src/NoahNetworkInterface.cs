/*
 * Holds one network adapter's details as strings and flags, filled by
 * NetworkTest.GetNetworkInfoforClient and read back by its DNS and gateway ping checks. The
 * properties are plain get/set wrappers over backing fields that start with non-null defaults,
 * except the two address arrays, which start null. The OperationalStatus setter also watches for
 * the exact Up text and raises an internal flag when it sees it. GetInfoString turns the current
 * values into thirteen text entries for logging or display.
 */
using System;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using log4net;

namespace NoahNetworkVerification
{
    public class NoahNetworkInterface
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(NoahNetworkInterface));

        private string _Description = string.Empty;            
        private string _NetWorkId = string.Empty;    
        private string _Name = string.Empty;
        private bool _ReceiveOnly = false;
        private long _Speed = 0;
        private bool _SupportsMultiCast = false;
        private string _OperationalStatus = string.Empty;
        private string _NetworkInterfaceType = string.Empty;
        private string _GetPhysicalAddress = string.Empty;
        /// <summary>
        /// Null means no collection was read; the ping checks return 2 for it and GetInfoString
        /// prints an empty DNS entry.
        /// </summary>
        private string[] _DNSAddresses = null;
        private bool _isDNSEnabled = false;
        /// <summary>
        /// GetNetworkInfoforClient does not fill this, so it keeps its empty default unless a
        /// caller sets it.
        /// </summary>
        private string _DNSSuffix = string.Empty;
        private string[] _GateAdresses = null;
        private string _MachineName = string.Empty;
        private string _Ipaddress = string.Empty;
        private string _SubnetMask = string.Empty;
        /// <summary>
        /// Changed only by the OperationalStatus setter; no property reads it.
        /// </summary>
        private bool _IsNetworkUp = false;
        

        #region Public Properties

        public string Description   
        {
            get { return _Description; }
            set { _Description = value; }
        }


        public string NetWorkId
        {
            get { return _NetWorkId; }
            set { _NetWorkId = value; }
        }

        public bool ReceiveOnly
        {
            get { return _ReceiveOnly; }
            set { _ReceiveOnly = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public long Speed
        {
            get { return _Speed; }
            set { _Speed = value; }
        }

        public bool SupportsMultiCast
        {
            get { return _SupportsMultiCast; }
            set { _SupportsMultiCast = value; }
        }

        public string OperationalStatus
        {
            get { return _OperationalStatus; }
            set 
            {
                _OperationalStatus = value;
                
                // Exact, case-sensitive match with the Up text from
                // NetworkTest.GetOperationalStatus; any other value leaves the flag as it was, so
                // once true it stays true even if the status is later set to a Down text.
                if (_OperationalStatus == "The network interface is up; it can transmit data packets")
                {
                    _IsNetworkUp = true;
                }

            }
        }

        public string NetworkInterfaceType
        {
            get { return _NetworkInterfaceType; }
            set { _NetworkInterfaceType = value; }
        }

        public string GetPhysicalAddress
        {
            get { return _GetPhysicalAddress; }
            set { _GetPhysicalAddress = value; }
        }
        
        public string[] DNSAddresses
        {
            get { return _DNSAddresses; }
            set { _DNSAddresses = value; }
        }

        public bool isDNSEnabled
        {
            get { return _isDNSEnabled; }
            set { _isDNSEnabled = value; }
        }

        public string DNSSuffix
        {
            get { return _DNSSuffix; }
            set { _DNSSuffix = value; }
        }

        public string[] GateAdresses
        {
            get { return _GateAdresses; }
            set { _GateAdresses = value; }
        }

        public string MachineName
        {
            get { return _MachineName; }
            set { _MachineName = value; }
        }

        public string Ipaddress
        {
            get { return _Ipaddress; }
            set { _Ipaddress = value; }
        }

        public string SubnetMask
        {
            get{ return _SubnetMask; }
            set{_SubnetMask = value;}
        }
        #endregion


        /// <summary>
        /// Gets a string array with the network interface information
        /// </summary>
        /// <returns></returns>
        public string[] GetInfoString()
        {
            // Fixed layout: entries 0 to 9 hold single fields, 10 the DNS servers, 11 the gateways
            // and 12 a separator line.
            string[] retValue = new string[13];

            string LogEndString = "\r\n";

            try
            {
                // Unlike entries 1 to 9, this entry has no line ending.
                retValue[0] = "Network interface name: " + this.Name;
                retValue[1] = "Network interface desc: " + this.Description + LogEndString;
                // Using += on a fresh null slot works like plain assignment, because string
                // concatenation treats null as empty.
                retValue[2] += "Network interface type: " + this.NetworkInterfaceType + LogEndString;
                retValue[3] += "Is DNS enabled: " + this.isDNSEnabled.ToString() + LogEndString;
                retValue[4] += "DNS Suffix: " + this.DNSSuffix + LogEndString;
                retValue[5] += "Ip address: " + this.Ipaddress + LogEndString;
                retValue[6] += "Subnet mask: " + this.SubnetMask + LogEndString;
                retValue[7] += "Mac address: " + this.GetPhysicalAddress + LogEndString;
                retValue[8] += "Operational status: " + this.OperationalStatus + LogEndString;
                retValue[9] += "Speed: " + this.Speed.ToString() + LogEndString;
                if (this.DNSAddresses != null)
                {
                    foreach (string dnsAddress in this.DNSAddresses)
                    {
                        // All DNS servers share one entry with no line endings, so two servers
                        // give " DNS address: A DNS address: B"; an empty array leaves entry 10
                        // null.
                        retValue[10] += " DNS address: " + dnsAddress;
                    }
                }
                else
                {
                    retValue[10] = string.Empty;
                }

                if (this.GateAdresses != null)
                {
                    foreach (string gateWayAddress in this.GateAdresses)
                    {
                        // Each gateway gets its own label and line ending inside entry 11; an
                        // empty array leaves that entry null.
                        retValue[11] += "Gate ways: " + gateWayAddress + LogEndString;
                    }
                }
                else
                {
                    retValue[11] = string.Empty;
                }

                retValue[12] += "----------------------------------------------------------------------" + LogEndString;
            }
            catch (System.Exception Ex)
            {

                // Failures are logged only at debug level, and the array is still returned with
                // whatever entries were filled before the error.
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Exception: {0}", Ex.Message);
                }
            }

            return retValue;

        }
    }
}
