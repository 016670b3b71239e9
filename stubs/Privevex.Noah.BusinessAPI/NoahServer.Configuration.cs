// Stand-in for the business server (see NoahServer.cs): its configuration-data commands. Data is
// kept under a data type and two keys (ConfigData), and texts as property values under a scope
// (ConfigPropertyValues, e.g. the custom labels of patient fields); replies are copies, as they
// would come over the wire.
namespace Privevex.Noah.BusinessAPI
{
    using System.Collections.Generic;
    using System.Linq;
    using NoahSystemCS_SharedLib;

    public partial class NoahServer
    {
        public readonly List<Noah4ConfigurationDataByPropertyValue> ConfigPropertyValues = new List<Noah4ConfigurationDataByPropertyValue>();

        partial void AddConfigurationCommands()
        {
            Add(Noah4SystemCommandEnum.GetConfigurationData, data =>
            {
                Noah4ConfigData found = FindConfigData((Noah4ConfigData)data);
                return found == null || found.Data == null ? null : (byte[])found.Data.Clone();
            });
            Add(Noah4SystemCommandEnum.PutConfigurationData, data =>
            {
                Noah4ConfigData put = (Noah4ConfigData)data;
                return Put(ConfigData, put, c => c.DataType == put.DataType && c.Key1 == put.Key1 && c.Key2 == put.Key2);
            });
            Add(Noah4SystemCommandEnum.DeleteConfigurationData, data =>
            {
                ConfigData.Remove(FindConfigData((Noah4ConfigData)data));
                return null;
            });
            Add(Noah4SystemCommandEnum.PutConfigurationDataByPropertyValue, data =>
            {
                Noah4ConfigurationDataByPropertyValue put = (Noah4ConfigurationDataByPropertyValue)data;
                return Put(ConfigPropertyValues, put, p => p.Scope == put.Scope && p.Property == put.Property);
            });
            Add(Noah4SystemCommandEnum.DeleteConfigurationDatabyScope, data =>
            {
                string scope = ((Noah4ConfigurationDataByPropertyValue)data).Scope;
                ConfigPropertyValues.RemoveAll(p => p.Scope == scope);
                return null;
            });
            Add(Noah4SystemCommandEnum.GetConfigurationDataObjects, data =>
            {
                string scope = ((Noah4ConfigurationDataByPropertyValue)data).Scope;
                Noah4ConfigurationDataByPropertyValue[] values = ConfigPropertyValues.Where(p => p.Scope == scope).Select(CopyOf).ToArray();
                return values.Length == 0 ? null : values;
            });
            Add(Noah4SystemCommandEnum.GetPatientNumbering, data => AutomaticPatientNumbering);
        }

        private Noah4ConfigData FindConfigData(Noah4ConfigData key)
        {
            return ConfigData.FirstOrDefault(c => c.DataType == key.DataType && c.Key1 == key.Key1 && c.Key2 == key.Key2);
        }
    }
}
