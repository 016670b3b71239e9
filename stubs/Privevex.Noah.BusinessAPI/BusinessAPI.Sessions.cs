// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the
// current patient with its sessions and actions, read from and written to the in-process
// server's store (NoahServer.Instance).
namespace Privevex.Noah.BusinessAPI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using NoahSystemCS_SharedLib;
    using Privevex.Noah.Exceptions;

    /// <summary>The patient a client works with, and the patient's sessions.</summary>
    public class Patient : Privevex.Noah.Common.Patient
    {
        public short ActivePatient { get; set; }

        public Sessions Sessions { get; set; }
    }

    public class Sessions : List<Session>
    {
    }

    public class Session
    {
        public int ID { get; set; }

        public DateTime CreateDate { get; set; }

        public Actions Actions { get; set; }
    }

    /// <summary>The code and format of an action's data.</summary>
    public class DataType
    {
        public int Code { get; set; }

        public int Format { get; set; }

        public int FormatExt { get; set; }
    }

    public class Action
    {
        public int ID { get; set; }

        public int SessionID { get; set; }

        public DateTime CreateDate { get; set; }

        public DateTime ActionGroup { get; set; }

        /// <summary>The data type; a new action's is set on the one it starts with.</summary>
        public DataType DataType { get; set; } = new DataType();

        public string Description { get; set; }

        public bool Hidden { get; set; }

        public bool Removed { get; set; }

        public int ModuleID { get; set; }

        /// <summary>The installed module that made the action; null when it is not installed.</summary>
        public Module Module { get; set; }

        public byte[] PublicData { get; set; }

        public string UserInitials { get; set; }

        /// <summary>The actions this one refers to; a new action adds them to the list it starts with.</summary>
        public Actions ReferencedActions { get; set; } = new Actions();

        /// <summary>
        /// The action with its public data in another format: itself in its own format; null where no
        /// installed module converts it (the converters' code lives in the modules, not run here).
        /// </summary>
        public void ConvertData(int format, out Action converted)
        {
            converted = DataType != null && DataType.Format == format ? this : null;
        }
    }

    /// <summary>An earlier version of an action.</summary>
    public class ArchivedActionInfo
    {
        public string Description { get; set; }

        public DateTime LastModifiedDate { get; set; }

        public string UserInitials { get; set; }
    }

    /// <summary>The actions of a session; removing and purging reach the server's store.</summary>
    public class Actions : IEnumerable<Action>
    {
        private readonly List<Action> _actions = new List<Action>();
        private readonly Session _session;

        public Actions()
        {
        }

        internal Actions(Session session)
        {
            _session = session;
        }

        public bool IsReversed { get; private set; }

        public void Reverse()
        {
            _actions.Reverse();
            IsReversed = !IsReversed;
        }

        /// <summary>Adds a new action to the session and stores it, with its references, on the server.</summary>
        public void AddAction(Action action)
        {
            if (_session != null)
            {
                Noah4Action stored = new Noah4Action
                {
                    SessionID = _session.ID,
                    CreateDate = action.CreateDate == DateTime.MinValue ? DateTime.Now : action.CreateDate,
                    ModuleID = action.ModuleID,
                    Description = action.Description,
                    UserInitials = action.UserInitials,
                    DataTypeCode = action.DataType == null ? (short)0 : (short)action.DataType.Code,
                    DataFmtStd = action.DataType == null ? (short)0 : (short)action.DataType.Format,
                    DataFmtExt = action.DataType == null ? (short)0 : (short)action.DataType.FormatExt,
                    PublicBlob = action.PublicData,
                    ActionGroup = action.ActionGroup
                };
                int patientID;
                lock (NoahServer.Instance)
                {
                    stored.ID = NoahServer.Instance.NextId();
                    stored.LastModifiedDate = stored.CreateDate;
                    NoahServer.Instance.Actions.Add(stored);
                    if (action.ReferencedActions.Any())
                    {
                        NoahServer.Instance.ActionRefs.Add(new Noah4ActionRefs { ActionID = stored.ID, ActionRefs = action.ReferencedActions.Select(r => r.ID).ToArray() });
                    }
                    patientID = NoahServer.Instance.Sessions.Where(s => s.ID == _session.ID).Select(s => s.PatientID).FirstOrDefault();
                }
                action.ID = stored.ID;
                action.SessionID = _session.ID;
                action.CreateDate = stored.CreateDate;
                BusinessAPI.RaiseEvent(new BusinessAPIEventArg(BusinessAPI.NOAHEventType.NoahEvtActionAdded) { PatientId = patientID, SessionId = _session.ID, ActionId = action.ID });
            }
            _actions.Add(action);
        }

        public void AddActions(Action[] actions)
        {
            foreach (Action action in actions)
            {
                AddAction(action);
            }
        }

        public bool CanPurge(int index)
        {
            return index >= 0 && index < _actions.Count && !_actions[index].Removed;
        }

        /// <summary>Marks the action at index as removed, here and on the server.</summary>
        public void Remove(int index)
        {
            Action action = _actions[index];
            if (action.Removed)
            {
                throw new Noah_E_Action_Already_RemovedException("Action " + action.ID + " is removed already");
            }
            lock (NoahServer.Instance)
            {
                List<Noah4Action> stored = NoahServer.Instance.Actions.Where(a => a.ID == action.ID).ToList();
                if (stored.Count == 0)
                {
                    throw new Noah_E_Action_Not_RemovedException("Action " + action.ID + " is not on the server");
                }
                stored.ForEach(a => a.Removed = true);
            }
            action.Removed = true;
        }

        /// <summary>Deletes the removed action at index, with its earlier versions, from the server.</summary>
        public void Purge(int index)
        {
            Action action = _actions[index];
            if (!action.Removed)
            {
                throw new Noah_E_Action_Not_PurgedException("Action " + action.ID + " must be removed before it is purged");
            }
            lock (NoahServer.Instance)
            {
                NoahServer.Instance.Actions.RemoveAll(a => a.ID == action.ID);
                NoahServer.Instance.ActionRefs.RemoveAll(r => r.ActionID == action.ID);
            }
        }

        internal void Load(Action action)
        {
            _actions.Add(action);
        }

        public IEnumerator<Action> GetEnumerator()
        {
            return _actions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public partial class BusinessAPI
    {
        private int _currentPatientID;

        /// <summary>The current patient as the server holds it now; null when none is set.</summary>
        public Patient CurrentPatient
        {
            get
            {
                CheckConnected();
                lock (NoahServer.Instance)
                {
                    Noah4Patient stored = NoahServer.Instance.Patients.FirstOrDefault(p => p.ID == _currentPatientID);
                    if (stored == null)
                    {
                        return null;
                    }
                    Patient patient = new Patient { ID = stored.ID, FirstName = stored.FirstName, LastName = stored.LastName, ActivePatient = stored.ActivePatient, Sessions = new Sessions() };
                    foreach (Noah4Session session in NoahServer.Instance.Sessions.Where(s => s.PatientID == stored.ID))
                    {
                        patient.Sessions.Add(CreateSession(session));
                    }
                    return patient;
                }
            }
        }

        /// <summary>Today's session of the current patient, started on the server when there is none yet.</summary>
        public Session CurrentSession
        {
            get
            {
                CheckConnected();
                lock (NoahServer.Instance)
                {
                    if (!NoahServer.Instance.Patients.Any(p => p.ID == _currentPatientID))
                    {
                        return null;
                    }
                    Noah4Session session = NoahServer.Instance.Sessions.LastOrDefault(s => s.PatientID == _currentPatientID && s.CreateDate.Date == DateTime.Today);
                    if (session == null)
                    {
                        session = new Noah4Session { ID = NoahServer.Instance.NextId(), PatientID = _currentPatientID, CreateDate = DateTime.Now };
                        NoahServer.Instance.Sessions.Add(session);
                    }
                    return CreateSession(session);
                }
            }
        }

        /// <summary>
        /// Makes the patient with that id the current one (0: none); false when the server has no such patient or
        /// a connected client holds it. userID is the user who holds the patient (this client's user when it is set).
        /// </summary>
        public bool SetCurrentPatientID(int patientID, out int userID)
        {
            CheckConnected();
            userID = CurrentUser == null ? 0 : CurrentUser.UserID;
            lock (NoahServer.Instance)
            {
                if (patientID != 0 && !NoahServer.Instance.Patients.Any(p => p.ID == patientID))
                {
                    return false;
                }
                // A connected client whose current patient it is holds the patient; the server knows no user
                // of it (userID 0).
                if (NoahServer.Instance.ConnectedClients.Any(c => c.PatientId == patientID))
                {
                    userID = 0;
                    return false;
                }
            }
            _currentPatientID = patientID;
            return true;
        }

        /// <summary>The earlier versions of the current patient's actions, by action id.</summary>
        public Dictionary<int, List<ArchivedActionInfo>> GetArchivedActionInfo()
        {
            CheckConnected();
            Dictionary<int, List<ArchivedActionInfo>> result = new Dictionary<int, List<ArchivedActionInfo>>();
            lock (NoahServer.Instance)
            {
                HashSet<int> sessionIDs = new HashSet<int>(NoahServer.Instance.Sessions.Where(s => s.PatientID == _currentPatientID).Select(s => s.ID));
                foreach (Noah4Action archived in NoahServer.Instance.Actions.Where(a => a.IsArchived && sessionIDs.Contains(a.SessionID)))
                {
                    if (!result.ContainsKey(archived.ID))
                    {
                        result[archived.ID] = new List<ArchivedActionInfo>();
                    }
                    result[archived.ID].Add(new ArchivedActionInfo { Description = archived.Description, LastModifiedDate = archived.LastModifiedDate, UserInitials = archived.UserInitials });
                }
            }
            return result;
        }

        private Session CreateSession(Noah4Session stored)
        {
            Session session = new Session { ID = stored.ID, CreateDate = stored.CreateDate };
            session.Actions = new Actions(session);
            foreach (Noah4Action action in NoahServer.Instance.Actions.Where(a => a.SessionID == stored.ID && !a.IsArchived))
            {
                session.Actions.Load(CreateAction(action, true));
            }
            return session;
        }

        private Action CreateAction(Noah4Action stored, bool withReferences)
        {
            Action action = new Action
            {
                ID = stored.ID,
                SessionID = stored.SessionID,
                CreateDate = stored.CreateDate,
                ActionGroup = stored.ActionGroup,
                DataType = new DataType { Code = stored.DataTypeCode, Format = stored.DataFmtStd, FormatExt = stored.DataFmtExt },
                Description = stored.Description,
                Hidden = stored.Hidden,
                Removed = stored.Removed,
                ModuleID = stored.ModuleID,
                Module = ModuleHost.Modules.FirstOrDefault(m => m.ModuleID == stored.ModuleID),
                PublicData = stored.PublicBlob,
                UserInitials = stored.UserInitials
            };
            Noah4ActionRefs refs = NoahServer.Instance.ActionRefs.FirstOrDefault(r => r.ActionID == stored.ID);
            if (withReferences && refs != null && refs.ActionRefs != null)
            {
                action.ReferencedActions = new Actions();
                foreach (Noah4Action referenced in NoahServer.Instance.Actions.Where(a => !a.IsArchived && refs.ActionRefs.Contains(a.ID)))
                {
                    action.ReferencedActions.Load(CreateAction(referenced, false));
                }
            }
            return action;
        }
    }
}
