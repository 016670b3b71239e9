/*
 * Points the server settings at a folder, then stores and reads configuration data through the
 * configuration database's command interface. Each request is wrapped in an engine command, and
 * the reply replaces that command object. Data is written and read by type and two keys, and
 * properties are written and read by scope.
 */
using System;
using System.IO;
using System.Text;
using CoreUtil;
using NoahCfgDatabaseInterface;
using NoahDataInterfaces;
using NoahSystemCS_SharedLib;

namespace Examples
{
    /// <summary>012: the server's configuration database on a file in the given folder: data by type and keys, a scope's properties.</summary>
    public static class ConfigDatabaseExample
    {
        public static void Run(string folder)
        {
            ServerSettings.Instance.NoahDatabaseFolder = folder;
            INoah4CfgDatabase db = new NoahCfgDatabaseIF();

            Send(db, Noah4EngineCommandEnum.PutConfigurationData, new Noah4ConfigData { DataType = "Example", Key1 = 1, Key2 = 0, Data = Encoding.UTF8.GetBytes("saved " + DateTime.Now) });
            // Keys 1/7 were never stored here; the printed label expects the read to fall back to
            // the 1/0 entry just written.
            byte[] data = (byte[])Send(db, Noah4EngineCommandEnum.GetConfigurationData, new Noah4ConfigData { DataType = "Example", Key1 = 1, Key2 = 7 });
            Console.WriteLine("Example data, keys 1/7 (falls back to 1/0): " + Encoding.UTF8.GetString(data));

            Send(db, Noah4EngineCommandEnum.PutConfigurationDataByPropertyValue, new Noah4ConfigurationDataByPropertyValue { Scope = "WebServiceIntegration", Property = "UseWebService", Value = "True" });
            // Only the scope is given, and each returned object carries a property name and its
            // value.
            var properties = (Noah4ConfigurationDataByPropertyValue[])Send(db, Noah4EngineCommandEnum.GetConfigurationDataObjects, new Noah4ConfigurationDataByPropertyValue { Scope = "WebServiceIntegration" });
            foreach (Noah4ConfigurationDataByPropertyValue property in properties)
                Console.WriteLine("WebServiceIntegration: {0} = {1}", property.Property, property.Value);

            Console.WriteLine("Database file: " + Path.Combine(folder, "NOAHCfgDatabase.sdf"));
        }

        private static object Send(INoah4CfgDatabase db, Noah4EngineCommandEnum command, object data)
        {
            object o = new Noah4EngineCommand { Command = command, Data = data };
            // The command goes in by reference and comes back as the reply, so the callers' casts
            // assume the reply type of each command.
            db.HandleNoahEngineDataObject(ref o);
            return o;
        }
    }
}
