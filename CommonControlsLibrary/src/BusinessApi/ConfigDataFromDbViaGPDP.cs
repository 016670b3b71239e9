using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;

namespace CommonControlsLibrary.BusinessApi
{
    /// <summary>
    /// Reads and writes the configuration data kept by the business server (a block of bytes
    /// filed under a data type and two keys, e.g. user and locale) through its configuration-data
    /// commands.
    /// </summary>
    public class ConfigDataFromDbViaGPDP
    {
        /// <summary>
        /// The business server
        /// </summary>
        private readonly BusinessAPI _businessServer;

        public ConfigDataFromDbViaGPDP(BusinessAPI businessServer)
        {
            _businessServer = businessServer;
        }

        /// <summary>
        /// Gets the configuration data of the data type and keys; null when there is none.
        /// </summary>
        public byte[] GetConfigData(string dataType, int key1, int key2)
        {
            return HandleCommand(Noah4SystemCommandEnum.GetConfigurationData, new Noah4ConfigData { DataType = dataType, Key1 = key1, Key2 = key2 }) as byte[];
        }

        /// <summary>
        /// Stores the configuration data under the data type and keys; returns the server's reply.
        /// </summary>
        public object PutConfigData(string dataType, int key1, int key2, byte[] data)
        {
            return HandleCommand(Noah4SystemCommandEnum.PutConfigurationData, new Noah4ConfigData { DataType = dataType, Key1 = key1, Key2 = key2, Data = data });
        }

        private object HandleCommand(Noah4SystemCommandEnum command, Noah4ConfigData configData)
        {
            object data = new Noah4SystemCommand { Command = command, Data = configData };
            _businessServer.HandleNoahDataWrapper(ref data);
            return data;
        }
    }
}
