// Stand-in for the module host's registration API (Privevex.Noah.Modules): a registered module is
// one of the modules installed on this PC (Privevex.Noah.BusinessAPI.ModuleHost.Modules, with its aliases).
namespace Privevex.Noah.Modules
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Server = Privevex.Noah.BusinessAPI;

    public class RegistrationData : IDisposable
    {
        public string ModuleName { get; set; }
        public int ModuleCategory { get; set; }
        public string ExePath { get; set; }
        public int ManufacturerId { get; set; }
        public int ManufacturerModuleId { get; set; }
        public string ButtonDLLPath { get; set; }
        public string HelpPath { get; set; }
        public string PrintHandler { get; set; }
        public bool Show { get; set; }
        public string Version { get; set; }
        public List<Registration.DataType> ActionShow { get; set; }
        public List<Registration.DataType> ActionMake { get; set; }
        public string IMCServer { get; set; }
        public string UninstallCmd { get; set; }
        public List<Registration.ModuleAlias> ModuleAlias { get; set; }
        public object Protocols { get; set; }

        public void Dispose()
        {
        }
    }

    public class Registration : IDisposable
    {
        public class DataType
        {
            public int DataTypeCode { get; set; }
            public int DataFmtStd { get; set; }
        }

        public class ModuleAlias
        {
            public int ManufacturerId { get; set; }
            public int ModuleId { get; set; }
        }

        /// <summary>Registers the module, replacing an earlier registration of the same module.</summary>
        public bool RegisterModule(RegistrationData data)
        {
            UnRegisterModule(data.ManufacturerId, data.ManufacturerModuleId);
            int moduleID = (data.ManufacturerId << 16) + data.ManufacturerModuleId;
            Server.Module module = new Server.Module
            {
                ModuleID = moduleID,
                Name = data.ModuleName,
                ModuleVersionNumber = data.Version,
                Manufacturer = Server.ModuleHost.Manufacturers.FirstOrDefault(m => m.Code == data.ManufacturerId),
                Show = data.Show,
                RegistrationDate = DateTime.Now,
                CanShow = (data.ActionShow ?? new List<DataType>()).Select(t => new Server.DataType { Code = t.DataTypeCode, Format = t.DataFmtStd }).ToList(),
                PrintHandler = data.PrintHandler,
                LogoDLLPath = data.ButtonDLLPath
            };
            lock (Server.ModuleHost.Modules)
            {
                Server.ModuleHost.Modules.Add(module);
                Server.ModuleHost.ModuleAliases.AddRange((data.ModuleAlias ?? new List<ModuleAlias>()).Select(a => new Server.ModuleAlias { ModuleID = moduleID, CanReplaceModuleID = (a.ManufacturerId << 16) + a.ModuleId }));
            }
            return true;
        }

        public void UnRegisterModule(int manufacturerId, int moduleId)
        {
            int moduleID = (manufacturerId << 16) + moduleId;
            lock (Server.ModuleHost.Modules)
            {
                Server.ModuleHost.Modules.RemoveAll(m => m.ModuleID == moduleID);
                Server.ModuleHost.ModuleAliases.RemoveAll(a => a.ModuleID == moduleID);
            }
        }

        public void Dispose()
        {
        }
    }
}
