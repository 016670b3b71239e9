/*
 * Collects details of each network interface the system reports and checks whether DNS servers,
 * gateways and a server host can be reached. GetNetworkInfoforClient reads every adapter from
 * NetworkInterface and turns its status, type, address collections and MAC into strings through
 * the private helpers, giving one NoahNetworkInterface per adapter. Those objects are then passed
 * back into IsDnsAvailable and IsGatewaysAvailable, which ping the stored address strings and
 * return 0, 1 or 2. IsNoahServerAvailble opens a plain TCP connection, while
 * IsNoahServerConnectable hands the check to BusinessAPI.CheckServerAvailabilityNoInitCall. Apart
 * from the logger the class keeps no state, so its methods can be called in any order.
 */
using log4net;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using Privevex.Noah.BusinessAPI;

namespace NoahNetworkVerification
{
    public class NetworkTest
    {
        private readonly ILog log = LogManager.GetLogger(typeof(NetworkTest));

        public bool isAnyNetworkAvailable()
        {
            // Passes the framework's answer straight through; no ping or connection is attempted
            // here.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public int GetloopbackIndex()
        {
            // Index of the loopback interface as reported by NetworkInterface, returned unchanged.
            return NetworkInterface.LoopbackInterfaceIndex;
        }
       
        /// <summary>
        /// Gets the network interface for client infomation
        /// </summary>
        /// <returns></returns>
        public NoahNetworkInterface[] GetNetworkInfoforClient()
        {

            // Stays null if GetAllNetworkInterfaces throws, so callers must be ready for a null
            // result as well as an array.
            NoahNetworkInterface[] noahNetworkInterface = null;

            // Shared by all loop iterations, but GetUnicastAddress resets it to empty on every
            // call, so one adapter's mask cannot carry over to the next adapter.
            string subnetMask = string.Empty;

            try
            {
                //Get atached network interfaces info
                NetworkInterface[] networkAdapters = NetworkInterface.GetAllNetworkInterfaces();

                // Counts adapters as the foreach visits them, so after a full pass every slot of
                // the array holds one entry in adapter order.
                int i = 0;

                //instantiate the noahNetworkInterface
                noahNetworkInterface = new NoahNetworkInterface[networkAdapters.Length];

                //foreach network interface
                foreach (NetworkInterface adapter in networkAdapters)
                {
                    NoahNetworkInterface thisInterface = new NoahNetworkInterface();
                    //Set network interface values
                    thisInterface.Description = adapter.Description;
                    thisInterface.Name = adapter.Name;
                    thisInterface.NetWorkId = adapter.Id;
                    thisInterface.Speed = adapter.Speed;
                    thisInterface.SupportsMultiCast = adapter.SupportsMulticast;
                    // The text set here also decides the internal up flag in NoahNetworkInterface,
                    // which compares it against the exact Up string from GetOperationalStatus.
                    thisInterface.OperationalStatus = GetOperationalStatus(adapter.OperationalStatus);
                    thisInterface.ReceiveOnly = adapter.IsReceiveOnly;
                    thisInterface.NetworkInterfaceType = GetNetworkInterfaceType(adapter.NetworkInterfaceType);
                    thisInterface.DNSAddresses = GetAddresses(adapter.GetIPProperties().DnsAddresses);
                    thisInterface.isDNSEnabled = adapter.GetIPProperties().IsDnsEnabled;
                    thisInterface.GateAdresses = GetGateWayAddresses(adapter.GetIPProperties().GatewayAddresses);
                    thisInterface.GetPhysicalAddress = GetPhysicalAddr(adapter.GetPhysicalAddress());
                    // Only the last IPv4 unicast address and its mask are kept; an adapter with
                    // only IPv6 addresses ends up with a null Ipaddress and an empty SubnetMask.
                    thisInterface.Ipaddress = GetUnicastAddress(adapter.GetIPProperties().UnicastAddresses, out subnetMask);
                    thisInterface.SubnetMask = subnetMask;
                    // The same machine name is stored on every interface entry.
                    thisInterface.MachineName = System.Environment.MachineName;


                    //Add to array
                    noahNetworkInterface[i] = thisInterface;

                    //i++
                    i++;
                }
            }
            catch (System.Exception ex)
            {
                // A failure partway through ends the loop but the array is still returned, so
                // slots for adapters not yet reached stay null and callers must skip null entries.
                log.ErrorFormat("Exception: {0}", ex.Message);
            }

            return noahNetworkInterface;
        }

        /// <summary>
        /// Gets the unicast address and subnetmask
        /// </summary>
        /// <param name="unicastIpAddressInformationCollection"></param>
        /// <param name="subNetMask"></param>
        /// <returns></returns>
        private string GetUnicastAddress(UnicastIPAddressInformationCollection unicastIpAddressInformationCollection, out string subNetMask)
        {
            // Returned as null when the collection holds no IPv4 address at all.
            string ipAddr = null;            
            subNetMask = string.Empty;
                    
            if (unicastIpAddressInformationCollection != null)
            {
                foreach (System.Net.NetworkInformation.UnicastIPAddressInformation unicastIpAddressInfoCollection in unicastIpAddressInformationCollection)
                {

                    // IPv6 entries are skipped, and each later IPv4 entry overwrites the earlier
                    // one, so with addresses A then B the method returns B.
                    if (unicastIpAddressInfoCollection.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipAddr = unicastIpAddressInfoCollection.Address.ToString();

                        // When an entry has no mask, subNetMask keeps its previous value, which is
                        // either empty or the mask of an earlier IPv4 address.
                        if (unicastIpAddressInfoCollection.IPv4Mask != null)
                        {
                            subNetMask = unicastIpAddressInfoCollection.IPv4Mask.ToString();
                        }
                        
                    }

                }
            }

            return ipAddr;
        }

        /// <summary>
        /// Get the physical (MAC) address of the given network interface
        /// </summary>
        /// <param name="physicalAddress">Pass in a valid adapter.GetPhysicalAddress</param>
        /// <returns>The MAC address of the adapter</returns>
        private string GetPhysicalAddr(PhysicalAddress physicalAddress)
        {
            // PhysicalAddress.ToString gives the address bytes as hex digits with no separators.
            return physicalAddress.ToString();
        }

        /// <summary>
        /// Gets the gateway(router) addreses
        /// </summary>
        /// <param name="ipAddressInformationCollection"></param>
        /// <returns></returns>
        private string[] GetGateWayAddresses(GatewayIPAddressInformationCollection ipAddressInformationCollection)
        {
            string[] retValue = null;

            if (ipAddressInformationCollection != null)
            {
                int i = 0;
                // Sized to the collection count, one string per gateway in collection order; an
                // empty collection gives an empty array rather than null, which the ping checks
                // treat differently.
                retValue = new string[ipAddressInformationCollection.Count];

                foreach (GatewayIPAddressInformation gatewayInformation in ipAddressInformationCollection)
                {
                    retValue[i] = gatewayInformation.Address.ToString();

                    i++;
                }
            }

            return retValue;

        }

        /// <summary>
        /// Gets the Domain Name Server (DNS) addreses
        /// </summary>
        /// <param name="ipAddressCollection"></param>
        /// <returns></returns>
        private string[] GetAddresses(IPAddressCollection ipAddressCollection)
        {
            string[] retValue = null;

            if (ipAddressCollection != null)
            {
                int i = 0;
                // One string per DNS server in collection order; null comes back only when the
                // collection itself is null.
                retValue = new string[ipAddressCollection.Count];

                foreach (IPAddress addr in ipAddressCollection)
                {
                    retValue[i] = addr.ToString();

                    i++;
                }
            }

            return retValue;
        }

        /// <summary>
        /// Get a meaningfull string out of the network interface type      
        /// </summary>
        /// <param name="networkInterfaceType"></param>
        /// <returns></returns>
        private string GetNetworkInterfaceType(NetworkInterfaceType networkInterfaceType)
        {
            string retValue = string.Empty;

            // Maps each listed enum value to fixed display text; values not named in this switch
            // fall through to the default text.
            switch (networkInterfaceType)
            {
                case NetworkInterfaceType.Unknown:
                    retValue = "Network interface type is unknown";
                    break;
                case NetworkInterfaceType.Ethernet:
                    retValue = "Ethernet connection";
                    break;
                case NetworkInterfaceType.TokenRing:
                    retValue = "Token ring";
                    break;
                case NetworkInterfaceType.Fddi:
                    retValue = "Fiber distributed data interface";
                    break;
                case NetworkInterfaceType.BasicIsdn:
                    retValue = "Basic ISDN";
                    break;
                case NetworkInterfaceType.PrimaryIsdn:
                    retValue = "Primary ISDN";
                    break;
                case NetworkInterfaceType.Ppp:
                    retValue = "Point to point protocol";
                    break;
                case NetworkInterfaceType.Loopback:
                    retValue = "Loopback - no traffic is sent over the wire";
                    break;
                case NetworkInterfaceType.Ethernet3Megabit:
                    retValue = "Ethernet 3 magabit/sec connection";
                    break;
                case NetworkInterfaceType.Slip:
                    retValue = "The network interface uses a serial line internet protocol";
                    break;
                case NetworkInterfaceType.Atm:
                    retValue = "Asynchonous transmit mode";
                    break;
                case NetworkInterfaceType.GenericModem:
                    retValue = "The network interface uses generic modem";
                    break;
                case NetworkInterfaceType.FastEthernetT:
                    retValue = "Fast ethernet over twisted pair";
                    break;
                case NetworkInterfaceType.Isdn:
                    retValue = "ISDN";
                    break;
                case NetworkInterfaceType.FastEthernetFx:
                    retValue = "Fast ethernet over optical connection";
                    break;                
                case NetworkInterfaceType.Wireless80211:
                    retValue = "Wireless 80211";
                    break;
                case NetworkInterfaceType.AsymmetricDsl:
                    retValue = "ADSL";
                    break;
                case NetworkInterfaceType.RateAdaptDsl:
                    retValue = "Rate adaptive DSL";
                    break;
                case NetworkInterfaceType.SymmetricDsl:
                    retValue = "Symmetric DSL";
                    break;
                case NetworkInterfaceType.VeryHighSpeedDsl:
                    retValue = "Very High speed DSL";
                    break;
                case NetworkInterfaceType.IPOverAtm:
                    retValue = "The network interface uses IP connection in combination with asyncronous transfer mode (ATM)";
                    break;
                case NetworkInterfaceType.GigabitEthernet:
                    retValue = "The network interface uses a gigabit ethernet connection";
                    break;
                case NetworkInterfaceType.Tunnel:
                    retValue = "The Network interface uses a tunnel";
                    break;
                case NetworkInterfaceType.MultiRateSymmetricDsl:
                    retValue = "Multi digital subscription line";
                    break;
                case NetworkInterfaceType.HighPerformanceSerialBus:
                    retValue = "High performance serial bus";
                    break;

                default:
                    retValue = "Network interface type is undefined";
                    break;

            }

            return retValue;
        }

        /// <summary>
        /// Gets a meaningful string
        /// </summary>
        /// <param name="operationalStatus"></param>
        /// <returns></returns>
        private string GetOperationalStatus(OperationalStatus operationalStatus)
        {
            string retValue = string.Empty;

            switch (operationalStatus)
            {
                // This exact text is compared in NoahNetworkInterface.OperationalStatus to set its
                // up flag, so changing the wording here changes that check too.
                case OperationalStatus.Up:
                    retValue = "The network interface is up; it can transmit data packets";
                    break;
                case OperationalStatus.Down:
                    retValue = "The network interface is unable to transmit data packets";
                    break;
                case OperationalStatus.Dormant:
                    retValue = "The network interface is not in a condition to transmit data pakets, it is waiting for an external event";
                    break;
                case OperationalStatus.LowerLayerDown:
                    retValue = "The network interface is unable to transmit data packets because it runs on one or more other interfaces, and at least one of these lower layers are down";
                    break;
                case OperationalStatus.NotPresent:
                    retValue = "The network interface is unable to transmit data pakets because of a missing component, typpically a hardware component";
                    break;
                case OperationalStatus.Testing:
                    retValue = "The network interface is running a test";
                    break;
                case OperationalStatus.Unknown:
                    retValue = "The network interface status is unknown";
                    break;
                // Reached for values outside the listed members, for example a number cast to
                // OperationalStatus.
                default:
                    retValue = "Operational status is undefined";
                    break;
            }

            return retValue;
        }

        /// <summary>
        /// Check if we can ping the DNS servers
        /// </summary>
        /// <returns>0 if the last pinged DNS answered, 1 if it did not or the ping failed, 2 if there are no DNS addresses</returns>
        public int IsDnsAvailable(NoahNetworkInterface noahNetworkInterface)
        {
            // Also the result when the array is empty or no entry parses as an address, because
            // the loop then never changes it.
            int retValue = 2; // Dns values not supported

            try
            {
                if (noahNetworkInterface.DNSAddresses == null)
                {
                    return retValue;
                }

                foreach (string dnsAddress in noahNetworkInterface.DNSAddresses)
                {
                    // A fresh Ping per address, disposed when that address is done.
                    using (Ping ping = new Ping())
                    {


                    IPAddress tempAddress;
                    // Strings that do not parse are skipped and leave the current result
                    // unchanged.
                    if (IPAddress.TryParse(dnsAddress, out tempAddress))
                    {
                        // Send blocks until a reply or timeout, and each reply overwrites
                        // retValue, so only the last parsed address counts: if the first server
                        // answers and the second times out, the result is 1.
                        PingReply reply = ping.Send(tempAddress);
                        switch (reply.Status)
                        {
                            case IPStatus.Success:
                                retValue = 0;                                
                                break;
                            default:
                                retValue = 1;
                                break;
                        }
                    }
                    }
                }
            }
            catch (PingException pingEx)
            {
                if(this.log.IsDebugEnabled)
                {
                    this.log.DebugFormat("pingException: {0}", pingEx.Message);
                }

                // A PingException stops the loop and returns 1 even if earlier servers answered;
                // exception types other than PingException are not caught here.
                return 1;
            }

            return retValue;
        }

        /// <summary>
        /// Check if we can ping the gateways
        /// </summary>
        /// <returns>0 if the last pinged gateway answered, 1 if it did not or the ping failed, 2 if there are no gateway addresses</returns>
        public int IsGatewaysAvailable(NoahNetworkInterface noahNetworkInterface)
        {
            // As with DNS, 2 also comes back for an empty array or when every entry is skipped.
            int retValue = 2; // Gateway values not supported

            try
            {
                if (noahNetworkInterface.GateAdresses == null)
                {
                    return retValue;
                }

                foreach (string gateAddress in noahNetworkInterface.GateAdresses)
                {
                    IPAddress dump;
                    IPAddress.TryParse("0.0.0.0", out dump);

                    using (Ping ping = new Ping())
                    {


                    IPAddress tempAddress;
                    if (IPAddress.TryParse(gateAddress, out tempAddress))
                    {
                        if (!tempAddress.Equals(dump))
                        {
                            // Each reply overwrites retValue, so the result reflects only the last
                            // gateway actually pinged.
                            PingReply reply = ping.Send(tempAddress);
                            switch (reply.Status)
                            {
                                case IPStatus.Success:
                                    retValue = 0;                                    
                                    break;
                                default:
                                    retValue = 1;
                                    break;
                            }
                        }
                    }
                    }
                }
            }
            catch (PingException pingEx)
            {
                if (this.log.IsDebugEnabled)
                {
                    this.log.DebugFormat("pingException: {0}", pingEx.Message);
                }

                // Ends the whole check with 1 regardless of gateways that already answered.
                return 1;
            }

            return retValue;
        }

        /// <summary>
        /// Check if we can connect to the Noah destination specified ports
        /// </summary>
        /// <returns>always false</returns>
        public bool isNoahConfiguredPortsOpen()
        {
            return false;
        }

        /// <summary>
        /// Check if we can connect to a Noah Server
        /// </summary>
        /// <returns>true - available, false - not available</returns>
        public bool IsNoahServerAvailble(string NoahServerHost, int portNumber)
        {
            bool retValue = false;

            int PortNum = portNumber;

            try
            {
                // Only the first resolved address is tried; the socket is created with that
                // address's family, so it works for an IPv4 or IPv6 result alike.
                IPAddress IpAddr = Dns.GetHostAddresses(NoahServerHost)[0];
                using (Socket sock = new Socket(IpAddr.AddressFamily, SocketType.Stream, ProtocolType.Tcp))
                {
                    // Blocking connect; failures surface as SocketException and are handled below
                    // instead of reaching the Connected check.
                    sock.Connect(IpAddr, PortNum);
                    if (sock.Connected == true)
                    {
                        retValue = true;
                    }

                    sock.Close();
                }
            }
            catch (SocketException socketException)
            {
                // A refused connection and any other socket error both leave the result false;
                // failed name resolution from Dns.GetHostAddresses also arrives here as a
                // SocketException.
                if (socketException.ErrorCode == (int)SocketError.ConnectionRefused)
                {
                    retValue = false;
                }
            }

            return retValue;
        }

        public bool IsNoahServerConnectable(string noahServer)
        {
            try
            {
                // Only the host varies between calls; the port and the third argument are the
                // fixed values 8200 and 2500.
                bool noahServerAvailability = BusinessAPI.CheckServerAvailabilityNoInitCall(noahServer, 8200, 2500);

                if (this.log.IsInfoEnabled)
                {
                    this.log.InfoFormat("IsNoahServerConnectable: Availability of server '{0} is '{1}'", noahServer, noahServerAvailability);
                }

                return noahServerAvailability;
            }
            catch (System.Exception Ex)
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat("Exception: {0}", Ex.Message);
                }

                // Any exception counts as unreachable, and the reason is logged only when debug
                // logging is on.
                return false;
            }
        }
    }
}
