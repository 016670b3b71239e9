// Stand-in for the module host's API (Privevex.Noah.Modules; Privevex.Velnelin.Modules is the same
// API): the host program that runs the modules is not in the files. Only the members the journal
// calls. The host is part of the client (Privevex.Noah.BusinessAPI.ModuleHost, with the client it
// belongs to) and keeps no data of its own: the current patient is its client's, and the patient's
// sessions and actions are read from and written to the business server's store
// (NoahServer.Instance); an updated action leaves its former version there as an archived copy.
// The client's language changes reach the connected module as the host's notifications.
namespace Privevex.Noah.Modules
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using NoahSystemCS_SharedLib;
    using Server = Privevex.Noah.BusinessAPI;

    /// <summary>The module's answers to the host.</summary>
    public interface ICallbackHandler
    {
        /// <summary>Asked before the host switches to another patient.</summary>
        bool CanSwitchPatient();

        /// <summary>Asked before the host closes and disconnects the module.</summary>
        bool AcceptToDisconnect();
    }

    public enum NotificationType
    {
        NOTIFY_PATIENT_CHANGED,
        NOTIFY_LANGUAGE_CHANGED,
        NOTIFY_NOAH_EXIT
    }

    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(NotificationType notification)
        {
            Notification = notification;
        }

        public NotificationType Notification { get; private set; }
    }

    public class EventPublisher
    {
        public event EventHandler Notify;

        /// <summary>Hands the client's events on to the connected module.</summary>
        internal void OnClientEvent(Server.IBusinessAPIEventArg arg)
        {
            EventHandler notify = Notify;
            if (notify != null && arg.EventType == Server.BusinessAPI.NOAHEventType.LANGUAGE_CHANGED)
            {
                notify(this, new NotifyEventArgs(NotificationType.NOTIFY_LANGUAGE_CHANGED));
            }
        }
    }

    /// <summary>A module's handle on the host.</summary>
    public class ModuleAPI
    {
        private static readonly EventPublisher eventPublisher = new EventPublisher();
        private static int connectedModuleId;

        public static EventPublisher EventPublisher
        {
            get { return eventPublisher; }
        }

        /// <summary>The id of the connected module; the actions it adds carry it.</summary>
        internal static int ConnectedModuleId
        {
            get { return connectedModuleId; }
        }

        /// <summary>Connects the module with the given id ((manufacturer &lt;&lt; 16) + module); it hears the client's events until it disconnects.</summary>
        public static void Connect(int moduleId, ICallbackHandler callbackHandler)
        {
            connectedModuleId = moduleId;
            // Every BusinessAPI of the process hears every event of the client.
            Server.BusinessAPI events = new Server.BusinessAPI();
            events.BusinessAPIEvent -= eventPublisher.OnClientEvent;
            events.BusinessAPIEvent += eventPublisher.OnClientEvent;
        }

        /// <summary>Selects the patient whose id is given; with null the host keeps its current patient (it has no chooser dialog).</summary>
        public static bool SetPatientByInfo(object pidParams, out int patientId)
        {
            int userID;
            Server.BusinessAPI client = Server.ModuleHost.Client;
            bool selected = client != null && (pidParams == null || client.SetCurrentPatientID(Convert.ToInt32(pidParams), out userID));
            Patient patient = selected ? new ModuleAPI().CurrentPatient : null;
            patientId = patient == null ? 0 : patient.Id;
            return patient != null;
        }

        public void Disconnect()
        {
            new Server.BusinessAPI().BusinessAPIEvent -= eventPublisher.OnClientEvent;
            connectedModuleId = 0;
        }

        /// <summary>The client's current patient; null when it has none.</summary>
        public Patient CurrentPatient
        {
            get
            {
                Server.Patient current = Server.ModuleHost.Client == null ? null : Server.ModuleHost.Client.CurrentPatient;
                lock (Server.NoahServer.Instance)
                {
                    Noah4Patient stored = current == null ? null : Server.NoahServer.Instance.Patients.FirstOrDefault(p => p.ID == current.ID);
                    return stored == null ? null : new Patient(stored);
                }
            }
        }

        /// <summary>Today's session of the current patient, started on the server when there is none yet.</summary>
        public Session CurrentSession
        {
            get
            {
                Server.Session current = Server.ModuleHost.Client == null ? null : Server.ModuleHost.Client.CurrentSession;
                lock (Server.NoahServer.Instance)
                {
                    return current == null ? null : new Session(Server.NoahServer.Instance.Sessions.First(s => s.ID == current.ID));
                }
            }
        }

        public bool EditOldActionsAllowed
        {
            get { return Server.ModuleHost.EditOldActionsAllowed; }
        }

        /// <summary>The client's language (an LCID).</summary>
        public int LanguageId
        {
            get { return Server.ModuleHost.Client == null ? CultureInfo.CurrentUICulture.LCID : Server.ModuleHost.Client.LanguageID; }
        }

        /// <summary>The action the client launched the connected module with, if any.</summary>
        public LaunchInfo GetLaunchInfo()
        {
            Server.Action launched;
            lock (Server.ModuleHost.Modules)
            {
                launched = Server.ModuleHost.Modules.Where(m => m.ModuleID == connectedModuleId).SelectMany(m => m.RunningModules).FirstOrDefault(a => a != null);
            }
            lock (Server.NoahServer.Instance)
            {
                Noah4Action stored = launched == null ? null : Server.NoahServer.Instance.Actions.FirstOrDefault(a => a.ID == launched.ID && !a.IsArchived);
                return new LaunchInfo { Action = stored == null ? null : Action.Of(stored) };
            }
        }

        public ModuleHelper ModuleHelper
        {
            get { return new ModuleHelper(); }
        }
    }

    public class ModuleHelper
    {
        /// <summary>The folder the host keeps reports in.</summary>
        public string GetReportsFolder()
        {
            return Path.Combine(Path.GetTempPath(), "NoahReports");
        }
    }

    /// <summary>A message of the host to the module, told by its code.</summary>
    public class Callback
    {
        public int Code { get; set; }
    }

    /// <summary>What the module was started with.</summary>
    public class LaunchInfo
    {
        /// <summary>The action the module was launched with; null when started from the module bar.</summary>
        public Action Action { get; set; }
    }

    /// <summary>A patient of the server's store.</summary>
    public class Patient
    {
        private readonly Noah4Patient stored;

        internal Patient(Noah4Patient stored)
        {
            this.stored = stored;
        }

        public int Id
        {
            get { return stored.ID; }
        }

        public string FirstName
        {
            get { return stored.FirstName; }
        }

        public string LastName
        {
            get { return stored.LastName; }
        }

        public string Title
        {
            get { return stored.Title; }
        }

        public string Address1
        {
            get { return stored.Address1; }
        }

        public string Address2
        {
            get { return stored.Address2; }
        }

        public string Number
        {
            get { return stored.PatientNo; }
        }

        public string SSNumber
        {
            get { return stored.SSNumber; }
        }

        public DateTime BirthDate
        {
            get { return stored.BirthDate; }
        }

        public short Gender
        {
            get { return stored.Gender; }
        }

        public string PatientName
        {
            get { return FirstName + " " + LastName; }
        }

        /// <summary>The patient's sessions on the server now, oldest first.</summary>
        public Sessions Sessions
        {
            get
            {
                lock (Server.NoahServer.Instance)
                {
                    return new Sessions(Server.NoahServer.Instance.Sessions.Where(s => s.PatientID == stored.ID).OrderBy(s => s.CreateDate).Select(s => new Session(s)).ToList());
                }
            }
        }

        /// <summary>Adds an action to the session of the given day (started when missing), dated as given.</summary>
        public void AddNonCurrentAction(DateTime date, Action action)
        {
            Noah4Session session = (Noah4Session)Server.NoahServer.Instance.Handle(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPutNoah4Session, Data = new Noah4Session { PatientID = stored.ID, CreateDate = date.Date } });
            new Session(session).Actions.Add(action, date);
        }
    }

    /// <summary>A patient's sessions, oldest first.</summary>
    public class Sessions : IEnumerable<Session>
    {
        private readonly List<Session> sessions;

        internal Sessions(List<Session> sessions)
        {
            this.sessions = sessions;
        }

        public int Count
        {
            get { return sessions.Count; }
        }

        public Session this[int index]
        {
            get { return sessions[index]; }
        }

        public IEnumerator<Session> GetEnumerator()
        {
            return sessions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A session of the server's store.</summary>
    public class Session
    {
        private readonly Noah4Session stored;

        internal Session(Noah4Session stored)
        {
            this.stored = stored;
        }

        public DateTime Date
        {
            get { return stored.CreateDate.Date; }
        }

        public Actions Actions
        {
            get { return new Actions(stored.ID); }
        }
    }

    /// <summary>The actions of one session on the server now, neither archived nor removed.</summary>
    public class Actions : IEnumerable<Action>
    {
        private readonly int sessionID;

        internal Actions(int sessionID)
        {
            this.sessionID = sessionID;
        }

        private List<Action> Current
        {
            get
            {
                lock (Server.NoahServer.Instance)
                {
                    return Server.NoahServer.Instance.Actions.Where(a => a.SessionID == sessionID && !a.IsArchived && !a.Removed).Select(Action.Of).ToList();
                }
            }
        }

        public int Count
        {
            get { return Current.Count; }
        }

        public Action this[int index]
        {
            get { return Current[index]; }
        }

        /// <summary>Stores the action now, for the connected module.</summary>
        public void Add(Action action)
        {
            Add(action, DateTime.Now);
        }

        internal void Add(Action action, DateTime createDate)
        {
            lock (Server.NoahServer.Instance)
            {
                action.Store(Server.NoahServer.Instance.NextId(), sessionID, createDate);
                Server.NoahServer.Instance.Actions.Add(action.Stored);
            }
        }

        /// <summary>Removes the action with the given id, with its archived versions, as the server removes one.</summary>
        public void Remove(int actionId)
        {
            lock (Server.NoahServer.Instance)
            {
                Server.NoahServer.Instance.Actions.Where(a => a.ID == actionId).ToList().ForEach(a => a.Removed = true);
            }
        }

        public IEnumerator<Action> GetEnumerator()
        {
            return Current.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>An action: its data type, description and data, kept in the server's store once added; an update keeps the former version archived.</summary>
    public class Action
    {
        // One Action for each stored action, as long as it is in use.
        private static readonly ConditionalWeakTable<Noah4Action, Action> actions = new ConditionalWeakTable<Noah4Action, Action>();
        internal readonly Noah4Action Stored;

        public Action()
            : this(new Noah4Action())
        {
        }

        private Action(Noah4Action stored)
        {
            Stored = stored;
        }

        internal static Action Of(Noah4Action stored)
        {
            return actions.GetValue(stored, s => new Action(s));
        }

        internal void Store(int id, int sessionID, DateTime createDate)
        {
            Stored.ID = id;
            Stored.SessionID = sessionID;
            Stored.ModuleID = ModuleAPI.ConnectedModuleId;
            Stored.CreateDate = createDate;
            Stored.LastModifiedDate = createDate;
            actions.Add(Stored, this);
        }

        public int Id
        {
            get { return Stored.ID; }
        }

        public int ModuleId
        {
            get { return Stored.ModuleID; }
        }

        public DateTime CreateDate
        {
            get { return Stored.CreateDate; }
        }

        /// <summary>The actions of its session; null for an archived version.</summary>
        public Actions Parent
        {
            get { return Stored.IsArchived ? null : new Actions(Stored.SessionID); }
        }

        public DataType DataType
        {
            get { return new DataType { Code = Stored.DataTypeCode, Format = Stored.DataFmtStd, FormatExt = Stored.DataFmtExt }; }
            set
            {
                Stored.DataTypeCode = (short)value.Code;
                Stored.DataFmtStd = (short)value.Format;
                Stored.DataFmtExt = (short)value.FormatExt;
            }
        }

        public string Description
        {
            get { return Stored.Description; }
            set { Stored.Description = value; }
        }

        public bool Hidden
        {
            get { return Stored.Hidden; }
            set { Stored.Hidden = value; }
        }

        /// <summary>The host the action belongs to.</summary>
        public ModuleAPI ModuleAPI
        {
            get { return new ModuleAPI(); }
        }

        public byte[] GetPublicData()
        {
            return Stored.PublicBlob;
        }

        public void SetPublicData(byte[] data)
        {
            Stored.PublicBlob = data;
        }

        public byte[] GetPrivateData()
        {
            return Stored.PrivateBlob;
        }

        public void SetPrivateData(byte[] data)
        {
            Stored.PrivateBlob = data;
        }

        /// <summary>Takes the contents of the given action; the former contents stay on the server as an archived copy.</summary>
        public void Update(Action action)
        {
            lock (Server.NoahServer.Instance)
            {
                Noah4Action archived = new Noah4Action
                {
                    ID = Stored.ID, CreateDate = Stored.CreateDate, SessionID = Stored.SessionID, UserID = Stored.UserID, UserInitials = Stored.UserInitials,
                    ModuleID = Stored.ModuleID, Description = Stored.Description, DeviceType = Stored.DeviceType, DataTypeCode = Stored.DataTypeCode,
                    DataFmtStd = Stored.DataFmtStd, DataFmtExt = Stored.DataFmtExt, LastModifiedDate = Stored.LastModifiedDate, PublicBlob = Stored.PublicBlob,
                    PrivateBlob = Stored.PrivateBlob, Removed = Stored.Removed, Hidden = Stored.Hidden, ActionGroup = Stored.ActionGroup, IsArchived = true
                };
                Server.NoahServer.Instance.Actions.Add(archived);
                DataType = action.DataType;
                Description = action.Description;
                Hidden = action.Hidden;
                Stored.PublicBlob = action.Stored.PublicBlob;
                Stored.PrivateBlob = action.Stored.PrivateBlob;
                Stored.LastModifiedDate = DateTime.Now;
            }
        }

        /// <summary>The former versions, oldest first.</summary>
        public List<Action> GetArchivedActions()
        {
            lock (Server.NoahServer.Instance)
            {
                return Server.NoahServer.Instance.Actions.Where(a => a.IsArchived && a.ID == Stored.ID).Select(Of).ToList();
            }
        }

        public int GetArchivedActionsCount()
        {
            return GetArchivedActions().Count;
        }
    }

    public class DataType
    {
        public int Code { get; set; }
        public int Format { get; set; }
        public int FormatExt { get; set; }
    }

    public class DataTypes : List<DataType>
    {
    }

    public class SessionFilter
    {
        public DataTypes DataTypes { get; set; }
    }
}
