// Stand-in for the module host's registration API (Privevex.Noah.Modules): a registered module is
// kept in the in-process host's list of modules (ModuleHost.Instance.Modules).
namespace Privevex.Noah.Modules
{
    using System;
    using System.Collections.Generic;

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
            ModuleHost.Instance.Modules.Add(data);
            return true;
        }

        public void UnRegisterModule(int manufacturerId, int moduleId)
        {
            ModuleHost.Instance.Modules.RemoveAll(m => m.ManufacturerId == manufacturerId && m.ManufacturerModuleId == moduleId);
        }

        public void Dispose()
        {
        }
    }
}
