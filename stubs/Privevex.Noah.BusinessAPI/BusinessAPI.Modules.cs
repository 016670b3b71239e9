// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// modules installed on this PC. The module host that runs them is part of the client and not in
// the files: ModuleHost holds what it would report (modules, manufacturers, aliases) and the client
// it belongs to, and launching a module only records a running instance of it. The host's API for
// the modules is the stand-in Privevex.Noah.Modules, on this ModuleHost and the server's store.
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Collections.Generic;
    using Privevex.Noah.Exceptions;

    public class Manufacturer
    {
        public int Code { get; set; }

        public string Name { get; set; }
    }

    /// <summary>A module that can open the actions of the module ModuleID replaces.</summary>
    public class ModuleAlias
    {
        public int ModuleID { get; set; }

        public int CanReplaceModuleID { get; set; }
    }

    /// <summary>The running instances of a module, each with the action it was launched with.</summary>
    public class RunningModules : List<Action>
    {
    }

    public class Modules : List<Module>
    {
    }

    public class Module
    {
        public Module()
        {
            Show = true;
            CanShow = new List<DataType>();
            RunningModules = new RunningModules();
        }

        public int ModuleID { get; set; }

        public string Name { get; set; }

        /// <summary>The installed module's version, e.g. "4.1.2.30".</summary>
        public string ModuleVersionNumber { get; set; }

        public Manufacturer Manufacturer { get; set; }

        /// <summary>False for a module hidden from the module bar.</summary>
        public bool Show { get; set; }

        public DateTime RegistrationDate { get; set; }

        /// <summary>The data types the module can show.</summary>
        public List<DataType> CanShow { get; set; }

        public string PrintHandler { get; set; }

        public string LogoDLLPath { get; set; }

        public RunningModules RunningModules { get; private set; }

        public void LaunchWithAction(Action action)
        {
            Launch(action);
        }

        public void LaunchWithPrintAction(Action action)
        {
            Launch(action);
        }

        public void LaunchWithPrintActionGroup(Action action)
        {
            Launch(action);
        }

        private void Launch(Action action)
        {
            lock (RunningModules)
            {
                if (RunningModules.Count > 0)
                {
                    throw new Noah_E_Module_Already_LaunchedException(Name + " is running already");
                }
                RunningModules.Add(action);
            }
            BusinessAPI.RaiseEvent(new BusinessAPIEventArg(BusinessAPI.NOAHEventType.MODULE_CONNECTED) { ModuleId = ModuleID });
        }
    }

    /// <summary>The module host of this PC's client: the modules installed on this PC, and the client it is part of.</summary>
    public static class ModuleHost
    {
        public static readonly List<Module> Modules = new List<Module>();
        public static readonly List<Manufacturer> Manufacturers = new List<Manufacturer>();
        public static readonly List<ModuleAlias> ModuleAliases = new List<ModuleAlias>();

        /// <summary>The client the host is part of: its current patient and language are the modules'; null before the client starts.</summary>
        public static BusinessAPI Client;

        /// <summary>Whether the modules may change actions of earlier sessions.</summary>
        public static bool EditOldActionsAllowed;
    }

    public partial class BusinessAPI
    {
        /// <summary>The installed modules, in a new collection on every call.</summary>
        public Modules Modules
        {
            get
            {
                CheckConnected();
                Modules modules = new Modules();
                lock (ModuleHost.Modules)
                {
                    modules.AddRange(ModuleHost.Modules);
                }
                return modules;
            }
        }

        public List<Manufacturer> Manufactures
        {
            get { return new List<Manufacturer>(ModuleHost.Manufacturers); }
        }

        public List<ModuleAlias> ModuleAliases
        {
            get { return new List<ModuleAlias>(ModuleHost.ModuleAliases); }
        }
    }
}
