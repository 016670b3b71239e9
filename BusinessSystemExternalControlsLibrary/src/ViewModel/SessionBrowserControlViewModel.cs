/*
 * Keeps the list of sessions shown for the business server's current patient. The list is rebuilt
 * by Init, by Reload and by action-added events, and patched by ActionAdded. Init must run first:
 * it stores the server, subscribes to its event and copies the permission flags that the read-only
 * Can properties expose. Every rebuild assigns a new List to SessionList, so the setter, which
 * compares references, raises PropertyChanged. Hosts may also attach delegates that supply context
 * menus or a custom action-group element.
 */
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.ViewModel.Helpers;
using Privevex.Noah.BusinessAPI;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Action = Privevex.Noah.BusinessAPI.Action;

namespace BusinessSystemExternalControlsLibrary.ViewModel
{
    public class SessionBrowserControlViewModel : ViewModelBase
    {
        #region private members
        private BusinessAPI _businessServer;
        private List<Session> _sessionList;
        private string _sessionListHeader;
        private bool _showArchivedActions;
        private bool _canPrintNoahRelatedActions;
        private bool _canDeleteData;
        private bool _canViewNoahRelatedActions;
        #endregion

        #region AddCustomContextMenu CLASS
        public class AddCustomContextMenuEventArgs : EventArgs
        { 
            public ContextMenu cm;
            public object tag;
        }
        public delegate void delAddCustomContextMenu(object sender, AddCustomContextMenuEventArgs args);
        /// <summary>
        /// Public delegate field for hosts to supply a context menu for a tagged item.
        /// </summary>
        public delAddCustomContextMenu AddCustomContextMenu;
        #endregion

        #region CUSTOM ACTION GROUP BUTTON
        public class AddCustomActionGroupButtonEventArgs : EventArgs
        {
            public UIElement CustomElement;
            public object tag;
        }
        public delegate void delAddCustomActionGroupButton(object sender, AddCustomActionGroupButtonEventArgs args);

        delAddCustomActionGroupButton _AddCustomActionGroupButton;
        public delAddCustomActionGroupButton AddCustomActionGroupButton
        {
            get { return _AddCustomActionGroupButton; }
            set
            {
                // Keeps IsCustomActionGroupButtonEnabled in step with the delegate: true when a
                // handler is assigned, false when it is cleared to null.
                _AddCustomActionGroupButton = value;
                IsCustomActionGroupButtonEnabled = _AddCustomActionGroupButton == null ? false : true;
            }
        }

        bool _iscustomactiongroupbuttonenabled;
        public bool IsCustomActionGroupButtonEnabled
        {
            get { return _iscustomactiongroupbuttonenabled; }
            set { if (_iscustomactiongroupbuttonenabled != value) { _iscustomactiongroupbuttonenabled = value; OnPropertyChanged("IsCustomActionGroupButtonEnabled"); } }
        }
        #endregion

        #region external attributes
        public BusinessAPI BusinessAPI
        {
            get { return _businessServer; }
            set { if (_businessServer != value) { _businessServer = value; OnPropertyChanged("BusinessAPI"); } }
        }

        /// <summary>
        /// Written straight to the field by Init, so no PropertyChanged is raised there. When
        /// false, sessions are ordered newest first.
        /// </summary>
        private bool _isSessionListAscending;

        public bool IsSessionListAscending
        {
            get { return _isSessionListAscending; }
            set
            {
                if (_isSessionListAscending != value)
                {
                    _isSessionListAscending = value;
                    OnPropertyChanged("IsSessionListAscending");
                }
            }
        }

        public List<Session> SessionList
        {
            get { return _sessionList; }
            set
            {
                if (_sessionList != value)
                {
                    _sessionList = value;
                    OnPropertyChanged("SessionList");
                }
            }
        }

        public bool ShowArchivedActions
        {
            get { return _showArchivedActions; }
            set
            {
                if (_showArchivedActions != value)
                {
                    _showArchivedActions = value;
                    OnPropertyChanged("ShowArchivedActions");
                }
            }
        }

        public string SessionListHeader
        {
            get { return _sessionListHeader; }
            set { _sessionListHeader = value; OnPropertyChanged("SessionListHeader"); }
        }

        public bool CanPrintNoahRelatedActions
        {
            // The three capability flags have no setters; only Init changes them, and it raises no
            // notifications for them.
            get { return _canPrintNoahRelatedActions; }
        }

        public bool CanDeleteData
        {
            get { return _canDeleteData; }
        }

        public bool CanViewNoahRelatedActions
        {
            get { return _canViewNoahRelatedActions; }
        }
        #endregion
        #region common Methods
        private Action GetActionFromSession(int sessionID, int actionID)
        {
            {
                // Searches only the displayed SessionList, which must be non-null. The result is
                // null when either the session ID or the action ID is not found.
                foreach (Session s in SessionList)
                {
                    if (s.ID == sessionID)
                    {
                        foreach (Action a in s.Actions)
                        {
                            if (a.ID == actionID)
                            {
                                return a;
                            }
                        }
                    }
                }
                return null;
            }
        }
        #endregion
        #region external EVENT
        //declare external event
        public event PMActivePatientChanged ActivePatientChanged;

        //move event hosting outside of user control
        public void InvokeActivePatientChanged(PatientManagerEventArgs args)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null invocation.
            PMActivePatientChanged h = ActivePatientChanged;
            if (h != null)
                h(this, args);
        }

        #endregion
        #region FILLING VIEW
        private List<Session> SetSessionBrowser()
        {
            try
            {
                Privevex.Noah.BusinessAPI.Patient p = _businessServer.CurrentPatient;
                List<Session> result = new List<Session>();
                List<Action> actionresult = new List<Action>();

                // No patient, an inactive patient or a null Sessions collection yields an empty
                // list instead of an error.
                if (p == null || p.ActivePatient == 0 || p.Sessions == null)
                {
                    return result;
                }

                foreach (Session session in p.Sessions)
                {
                    // The list is reused for each session and only counts visible actions; the
                    // session object itself is added unchanged, hidden actions included.
                    actionresult.Clear();
                    foreach (Action action in session.Actions)
                    {
                        if (!action.Removed && !action.Hidden)
                        {
                            actionresult.Add(action);
                        }
                    }
                    if (actionresult.Count > 0)
                    {
                        result.Add(session);
                    }
                }

                // Newest first by CreateDate when descending. In ascending mode no sort runs, so
                // the source order of the patient's sessions is kept.
                if (!this.IsSessionListAscending)
                    result.Sort((Session s1, Session s2) =>
                    {
                        return s2.CreateDate.CompareTo(s1.CreateDate);
                    });

                return result;
            }
            catch (Exception e)
            {
                // Failures are logged and rethrown, so Init and Reload see the exception.
                log.Log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.SessionBrowserControlViewModel::SetSessionBrowser() " + e);
                throw;
            }
        }

        //initialize control when new patient is picked
        public void Init(BusinessAPI businessServer, bool canDeleteData, bool canPrintNoahRelatedActions, bool canViewNoahRelatedActions, bool isSessionListAscending = false)
        {
            try
            {
                // Detaching from the previous server stops its events from reloading this view
                // model after a switch.
                if (_businessServer != null)
                    _businessServer.BusinessAPIEvent -= OnNoahBusinessAPIEvent;
                _businessServer = businessServer;
                // Removing before adding keeps exactly one subscription even when the same server
                // is passed to Init again.
                _businessServer.BusinessAPIEvent -= OnNoahBusinessAPIEvent;
                _businessServer.BusinessAPIEvent += OnNoahBusinessAPIEvent;
                _canViewNoahRelatedActions = canViewNoahRelatedActions;
                _canDeleteData = canDeleteData;
                _canPrintNoahRelatedActions = canPrintNoahRelatedActions;
                _isSessionListAscending = isSessionListAscending;
                // Runs after the flags are set, because SetSessionBrowser reads
                // IsSessionListAscending.
                SessionList = SetSessionBrowser();
                // Dispatcher.CurrentDispatcher belongs to the calling thread, so InvokeIfRequired
                // runs this assignment inline. Init clears the header, while Reload fills in the
                // localized text.
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                    {
                        SessionListHeader = "";
                    }, DispatcherPriority.Normal);
            }
            catch (Exception e)
            {
                log.Log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.SessionBrowserControlViewModel::Init() " + e);
                throw;
            }
        }

        public void OnNoahBusinessAPIEvent(IBusinessAPIEventArg arg)
        {
            switch (arg.EventType)
            {
                // Only the action-added event triggers a full Reload; every other event type is
                // ignored.
                case BusinessAPI.NOAHEventType.NoahEvtActionAdded:
                    Reload();
                    break;

                default:
                    break;
            }
        }

        //reload the information on current window
        public void Reload()
        {
            try
            {
                // Before Init has supplied a server, Reload does nothing.
                if (_businessServer == null)
                {
                    return;                        
                }

                SessionList = SetSessionBrowser();
                Dispatcher.CurrentDispatcher.InvokeIfRequired(() =>
                {
                    SessionListHeader = DefaultConfigurationData.GetEmbeddedResourceByName("tbSessionsHeader", _businessServer.LanguageID);
                }, DispatcherPriority.Normal);
            }
            catch (Exception e)
            {
                log.Log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.SessionBrowserControlViewModel.Reload() " + e);
                throw;
            }
        }

        //an Action is updated, handle 
        public void ActionUpdated(IBusinessAPIEventArg args, Action action)
        {
            try
            {
                // Only actions already in the displayed sessions are processed; updates to
                // sessions not on screen are ignored.
                Action ac = GetActionFromSession(args.SessionId, args.ActionId);
                if (ac != null)
                {
                    ActionAdded(args);
                }
            }
            catch (Exception e)
            {
                log.Log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.SessionBrowserControlViewModel.ActionUpdated() " + e);
                throw;
            }
        }

        //an Action was added; handle it please
        public void ActionAdded(IBusinessAPIEventArg args)
        {
            try
            {
                Session sNewOrUpdated = null;
                Session sFriendlyFirstOrUpdated;
                List<Session> sessionListWithNew = new List<Session>();
                // Copying into a new list gives SessionList a different reference, so its setter
                // raises PropertyChanged when the list is assigned back.
                foreach (Session session in SessionList)
                {
                    sessionListWithNew.Add(session);
                }

                foreach (Session session in _businessServer.CurrentPatient.Sessions)
                {
                    if (session.ID == args.SessionId)
                    {
                        sNewOrUpdated = session;

                        // The server session's action collection is reversed in place, unless its
                        // IsReversed flag shows that has already been done.
                        if (!sNewOrUpdated.Actions.IsReversed)
                        {
                            sNewOrUpdated.Actions.Reverse();
                        }
                    }
                }

                // If the current patient has no session with the event's ID, the displayed list is
                // left untouched.
                if (sNewOrUpdated == null)
                {
                    return;                    
                }

                sFriendlyFirstOrUpdated = sessionListWithNew.Find(s => s.ID == args.SessionId);

                if (sFriendlyFirstOrUpdated == null)
                {
                    // A session not yet shown goes to the end in ascending mode and to the front
                    // otherwise. Example: a shown list of S3, S2, S1 with a new S4 becomes S4, S3,
                    // S2, S1.
                    if (this.IsSessionListAscending)
                        sessionListWithNew.Add(sNewOrUpdated);
                    else
                        sessionListWithNew.Insert(0, sNewOrUpdated);
                }
                else
                {
                    // An already shown session is replaced by the server's object at the same
                    // index, so its position does not change.
                    int index = sessionListWithNew.IndexOf(sFriendlyFirstOrUpdated);
                    sessionListWithNew.RemoveAt(index);
                    sessionListWithNew.Insert(index, sNewOrUpdated);
                }

                SessionList = sessionListWithNew;
            }
            catch (Exception e)
            {
                log.Log.ErrorFormat("BusinessSystemControlsLibrary.ViewModel.SessionBrowserControlViewModel.ActionAdded() " + e);
                throw;
            }
        }
        #endregion

        #region CUSTOM ACTION GROUP BUTTON

        internal UIElement CallAddCustomActionGroupButton(object value)
        {
            if (AddCustomActionGroupButton != null)
            {
                AddCustomActionGroupButtonEventArgs arg = new AddCustomActionGroupButtonEventArgs();
                arg.tag = value;
                // Invoked with a null sender. The handler is expected to fill CustomElement, which
                // is returned as is; the result is null when no handler is set or when the handler
                // leaves it empty.
                AddCustomActionGroupButton(null, arg);
                return arg.CustomElement;
            }
            else
                return null;
        }
        #endregion
    }
}
