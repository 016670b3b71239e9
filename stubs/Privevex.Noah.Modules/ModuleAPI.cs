// Stand-in for the module host's API (Privevex.Noah.Modules; Privevex.Velnelin.Modules is the same
// API): the host program that runs the modules is not in the files. Only the members the journal
// calls. One in-process host (ModuleHost.Instance) keeps the patients with their sessions and
// actions in memory, knows the connected module and its callback handler, asks that handler before
// it switches the patient or closes, and raises the host's notifications.
namespace Privevex.Noah.Modules
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;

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

        internal void Raise(NotificationType notification)
        {
            EventHandler notify = Notify;
            if (notify != null)
            {
                notify(this, new NotifyEventArgs(notification));
            }
        }
    }

    /// <summary>The host itself, in process: its patients, the current one, the connected module.</summary>
    public class ModuleHost
    {
        /// <summary>The host the process talks to; a new one starts empty.</summary>
        public static ModuleHost Instance = new ModuleHost();

        public readonly List<Patient> Patients = new List<Patient>();
        public readonly List<RegistrationData> Modules = new List<RegistrationData>();
        public readonly EventPublisher EventPublisher = new EventPublisher();
        public readonly LaunchInfo LaunchInfo = new LaunchInfo();
        public Patient CurrentPatient;
        public bool EditOldActionsAllowed;
        public int LanguageId = CultureInfo.CurrentUICulture.LCID;
        public string ReportsFolder = Path.Combine(Path.GetTempPath(), "NoahReports");
        public int ConnectedModuleId;
        public ICallbackHandler CallbackHandler;
        private int lastId;

        internal int NextId()
        {
            return ++lastId;
        }

        /// <summary>The host selects another patient, if the connected module lets it.</summary>
        public bool SwitchPatient(Patient patient)
        {
            if (CallbackHandler != null && !CallbackHandler.CanSwitchPatient())
            {
                return false;
            }
            CurrentPatient = patient;
            EventPublisher.Raise(NotificationType.NOTIFY_PATIENT_CHANGED);
            return true;
        }

        /// <summary>The host's language changes.</summary>
        public void ChangeLanguage(int languageId)
        {
            LanguageId = languageId;
            EventPublisher.Raise(NotificationType.NOTIFY_LANGUAGE_CHANGED);
        }

        /// <summary>The host closes, if the connected module accepts to be disconnected.</summary>
        public bool Exit()
        {
            if (CallbackHandler != null && !CallbackHandler.AcceptToDisconnect())
            {
                return false;
            }
            EventPublisher.Raise(NotificationType.NOTIFY_NOAH_EXIT);
            CallbackHandler = null;
            ConnectedModuleId = 0;
            return true;
        }
    }

    /// <summary>A module's handle on the host.</summary>
    public class ModuleAPI
    {
        private static ModuleHost Host
        {
            get { return ModuleHost.Instance; }
        }

        public static EventPublisher EventPublisher
        {
            get { return Host.EventPublisher; }
        }

        /// <summary>Connects the module with the given id ((manufacturer &lt;&lt; 16) + module); the actions it adds carry that id.</summary>
        public static void Connect(int moduleId, ICallbackHandler callbackHandler)
        {
            Host.ConnectedModuleId = moduleId;
            Host.CallbackHandler = callbackHandler;
        }

        /// <summary>Selects the patient whose id is given; with null the host keeps its current patient (it has no chooser dialog).</summary>
        public static bool SetPatientByInfo(object pidParams, out int patientId)
        {
            Patient patient = pidParams == null ? Host.CurrentPatient : Host.Patients.Find(p => p.Id == Convert.ToInt32(pidParams));
            patientId = patient == null ? 0 : patient.Id;
            return patient != null && (patient == Host.CurrentPatient || Host.SwitchPatient(patient));
        }

        public void Disconnect()
        {
            Host.CallbackHandler = null;
            Host.ConnectedModuleId = 0;
        }

        public Patient CurrentPatient
        {
            get { return Host.CurrentPatient; }
        }

        /// <summary>Today's session of the current patient.</summary>
        public Session CurrentSession
        {
            get { return CurrentPatient == null ? null : CurrentPatient.SessionOf(DateTime.Today); }
        }

        public bool EditOldActionsAllowed
        {
            get { return Host.EditOldActionsAllowed; }
        }

        public int LanguageId
        {
            get { return Host.LanguageId; }
        }

        public LaunchInfo GetLaunchInfo()
        {
            return Host.LaunchInfo;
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
            return ModuleHost.Instance.ReportsFolder;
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

    public class Patient
    {
        public Patient()
        {
            Sessions = new Sessions();
        }

        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Title { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Number { get; set; }
        public string SSNumber { get; set; }
        public DateTime BirthDate { get; set; }
        public short Gender { get; set; }

        public string PatientName
        {
            get { return FirstName + " " + LastName; }
        }
        public Sessions Sessions { get; private set; }

        /// <summary>Adds an action to the session of the given day (made when missing), dated as given.</summary>
        public void AddNonCurrentAction(DateTime date, Action action)
        {
            SessionOf(date).Actions.Add(action, date);
        }

        internal Session SessionOf(DateTime date)
        {
            int i = 0;
            while (i < Sessions.Count && Sessions[i].Date < date.Date)
            {
                i++;
            }
            if (i == Sessions.Count || Sessions[i].Date != date.Date)
            {
                Sessions.Insert(i, new Session(date.Date));
            }
            return Sessions[i];
        }
    }

    /// <summary>A patient's sessions, oldest first.</summary>
    public class Sessions : IEnumerable<Session>
    {
        private readonly List<Session> sessions = new List<Session>();

        public int Count
        {
            get { return sessions.Count; }
        }

        public Session this[int index]
        {
            get { return sessions[index]; }
        }

        internal void Insert(int index, Session session)
        {
            sessions.Insert(index, session);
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

    public class Session
    {
        public Session(DateTime date)
        {
            Date = date;
            Actions = new Actions();
        }

        public DateTime Date { get; private set; }
        public Actions Actions { get; private set; }
    }

    /// <summary>The actions of one session.</summary>
    public class Actions : IEnumerable<Action>
    {
        private readonly List<Action> actions = new List<Action>();

        public int Count
        {
            get { return actions.Count; }
        }

        public Action this[int index]
        {
            get { return actions[index]; }
        }

        /// <summary>Stores the action now, for the connected module.</summary>
        public void Add(Action action)
        {
            Add(action, DateTime.Now);
        }

        internal void Add(Action action, DateTime createDate)
        {
            action.Id = ModuleHost.Instance.NextId();
            action.ModuleId = ModuleHost.Instance.ConnectedModuleId;
            action.CreateDate = createDate;
            action.Parent = this;
            actions.Add(action);
        }

        /// <summary>Deletes the action with the given id.</summary>
        public void Remove(int actionId)
        {
            actions.RemoveAll(action => action.Id == actionId);
        }

        public IEnumerator<Action> GetEnumerator()
        {
            return actions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>A stored action: its data type, description and data; an update keeps the former version archived.</summary>
    public class Action
    {
        private readonly List<Action> archivedActions = new List<Action>();
        private byte[] publicData;
        private byte[] privateData;

        public int Id { get; internal set; }
        public int ModuleId { get; internal set; }
        public DateTime CreateDate { get; internal set; }
        public Actions Parent { get; internal set; }
        public DataType DataType { get; set; }
        public string Description { get; set; }
        public bool Hidden { get; set; }

        /// <summary>The host the action belongs to.</summary>
        public ModuleAPI ModuleAPI
        {
            get { return new ModuleAPI(); }
        }

        public byte[] GetPublicData()
        {
            return publicData;
        }

        public void SetPublicData(byte[] data)
        {
            publicData = data;
        }

        public byte[] GetPrivateData()
        {
            return privateData;
        }

        public void SetPrivateData(byte[] data)
        {
            privateData = data;
        }

        /// <summary>Takes the contents of the given action; the former contents stay as an archived action.</summary>
        public void Update(Action action)
        {
            archivedActions.Add(new Action { Id = Id, ModuleId = ModuleId, CreateDate = CreateDate, DataType = DataType, Description = Description, Hidden = Hidden, publicData = publicData, privateData = privateData });
            DataType = action.DataType;
            Description = action.Description;
            Hidden = action.Hidden;
            publicData = action.publicData;
            privateData = action.privateData;
        }

        /// <summary>The former versions, oldest first.</summary>
        public List<Action> GetArchivedActions()
        {
            return new List<Action>(archivedActions);
        }

        public int GetArchivedActionsCount()
        {
            return archivedActions.Count;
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
