/*
 * Reads and writes the server name stored as the "Server" value under a fixed client key in
 * HKEY_LOCAL_MACHINE. SetServerName opens the key for writing and writes only when the stored
 * value differs; if the key does not exist, nothing is created. GetServerName returns the value,
 * or an empty string when the key or value is missing or any error occurs. Errors such as denied
 * access are logged and not rethrown.
 */
using Microsoft.Win32;
using System;

namespace CommonControlsLibrary.Implementation
{
    public class NoahRegistry
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(NoahRegistry));

        private const string registryServerNamePath = @"Software\PRIVEVEX\Noah\Version 3.0\Client";
        private const string registryServerNameKey = "Server";

        public static void SetServerName(string serverName)
        {
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey registryKey = localMachine.OpenSubKey(registryServerNamePath, true);
                if (registryKey != null)
                {
                    // A missing value reads as "", so the comparison needs no null check.
                    string registryServer = (string)registryKey.GetValue(registryServerNameKey, "");
                    if (!registryServer.Equals(serverName))
                    {
                        registryKey.SetValue(registryServerNameKey, serverName);
                    }
                    registryKey.Close();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CommonControlsLibrary.Implementation.NoahRegistryReadWrite.SetServerName() " + ex);
            }
        }

        public static string GetServerName()
        {
            string retVal = "";
            try
            {
                RegistryKey localMachine = Registry.LocalMachine;
                RegistryKey registryKey = localMachine.OpenSubKey(registryServerNamePath, false);
                if (registryKey != null)
                {
                    retVal = (string)registryKey.GetValue(registryServerNameKey, "");
                    registryKey.Close();
                }
            }
            catch (Exception ex)
            {
                log.ErrorFormat("CommonControlsLibrary.Implementation.NoahRegistryReadWrite.GetServerName() " + ex);
            }
            return retVal;
        }
    }
}
