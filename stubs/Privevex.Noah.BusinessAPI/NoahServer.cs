// Stand-in for the business server, which is not in the files: one in-process server that every
// BusinessAPI instance of the process talks to. It keeps its data in memory and answers the
// Noah4SystemCommand that BusinessAPI.HandleNoahDataWrapper hands on; each group of commands is
// added by its own file (NoahServer.<group>.cs).
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Collections.Generic;
    using NoahSystemCS_SharedLib;

    public partial class NoahServer
    {
        /// <summary>The server the process talks to; a new one starts empty.</summary>
        public static NoahServer Instance = new NoahServer();

        private readonly Dictionary<Noah4SystemCommandEnum, Func<object, object>> handlers = new Dictionary<Noah4SystemCommandEnum, Func<object, object>>();
        private int lastId;

        public readonly List<Noah4Patient> Patients = new List<Noah4Patient>();
        public readonly List<Noah4Session> Sessions = new List<Noah4Session>();
        public readonly List<Noah4Action> Actions = new List<Noah4Action>();
        public readonly List<Noah4ActionRefs> ActionRefs = new List<Noah4ActionRefs>();
        public readonly List<Noah4PatientComment> Comments = new List<Noah4PatientComment>();
        public readonly List<Noah4PatientIdentification> Identifications = new List<Noah4PatientIdentification>();
        public readonly List<Noah4PatientModuleSetupData> ModuleSetupData = new List<Noah4PatientModuleSetupData>();
        public readonly List<Noah4Category> Categories = new List<Noah4Category>();
        public readonly List<Noah4CategoryReference> CategoryReferences = new List<Noah4CategoryReference>();
        public readonly List<Noah4User> Users = new List<Noah4User>();
        public readonly List<Noah4UserRole> Roles = new List<Noah4UserRole>();
        public readonly List<Noah4ConfigData> ConfigData = new List<Noah4ConfigData>();
        public readonly List<Noah4Message> Messages = new List<Noah4Message>();
        public Noah4LoginSystemInf LoginSystemInf = new Noah4LoginSystemInf();
        public bool AutomaticPatientNumbering;

        public NoahServer()
        {
            AddPatientCommands();
            AddConfigurationCommands();
            AddUserCommands();
            AddMessageCommands();
            AddClientCommands();
            AddWebExportCommands();
        }

        partial void AddPatientCommands();
        partial void AddConfigurationCommands();
        partial void AddUserCommands();
        partial void AddMessageCommands();
        partial void AddClientCommands();
        partial void AddWebExportCommands();

        /// <summary>A new id, unique among all the server's records.</summary>
        public int NextId()
        {
            return ++lastId;
        }

        internal void Add(Noah4SystemCommandEnum command, Func<object, object> handler)
        {
            handlers[command] = handler;
        }

        /// <summary>Carries out one command and returns its reply.</summary>
        public object Handle(Noah4SystemCommand command)
        {
            Func<object, object> handler;
            if (command == null || !handlers.TryGetValue(command.Command, out handler))
            {
                throw new NotSupportedException("The business server does not answer " + (command == null ? "null" : command.Command.ToString()));
            }
            lock (this)
            {
                return handler(command.Data);
            }
        }
    }
}
