/*
 * Bridges a COM object's connection-point events to .NET delegates. Each add_ method advises a new
 * sink helper on the container's connection point and stores the handler with the returned cookie.
 * Each remove_ method finds the first helper holding an equal handler for that event, unadvises it
 * by its cookie and drops it from the list. Init looks up the connection point lazily on the first
 * add. When the last helper is removed, the connection point is released and the helper list set
 * to null, so a later add looks it up again. Every add and remove locks on the provider instance,
 * so the list, the connection point and the lazy Init change on one thread at a time.
 */
namespace torlaLin {
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System;
    
    
    internal sealed partial class _ItorlaLinEvents_EventProvider : _ItorlaLinEvents_Event, System.IDisposable {
        
        /// <summary>
        /// Holds the object passed to the constructor only weakly, so the provider does not keep it
        /// alive. Init reads Target each time a connection point has to be found.
        /// </summary>
        private System.WeakReference m_wkConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per subscribed handler, in subscription order. Each helper has
        /// exactly one non-null delegate field plus its cookie. The list is null before the first
        /// add and again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null means no subscription is active. Add methods test this field to decide whether to
        /// call Init, while remove methods test the helper list instead. The two fields are set
        /// together in Init and cleared together on the last removal.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Finds the event connection point on the container and starts an empty helper list. Only
        /// add methods call it, with the lock held and the connection point null. If the container
        /// has been collected, Target is null, the cast yields null and FindConnectionPoint throws
        /// NullReferenceException, leaving both fields unchanged.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;
            // Interface identifier of the event source, built from a fixed 16-byte array. It is a
            // local because FindConnectionPoint takes it by ref.
            System.Guid tmp = new System.Guid(new byte[] { 29, 211, 217, 189, 159, 13, 113, 72, 143, 79, 34, 8, 175, 177, 108, 71 });
            ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(this.m_wkConnectionPointContainer.Target)).FindConnectionPoint(ref tmp, out pCP);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.ComTypes.IConnectionPoint)(pCP));
            // The list is created only after the lookup succeeds. A failed lookup leaves the
            // connection point null, so the next add calls Init again.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Subscribes one handler. Every call advises its own helper, so adding the same handler
        /// twice makes two COM subscriptions and needs two removes. A null handler is stored as is,
        /// and no remove method can match it later because they skip null delegate fields.
        /// </summary>
        public void add_SendReceiveStarted(_ItorlaLinEvents_SendReceiveStartedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                // This overload sets lockTaken only once the monitor is held, so the finally block
                // exits only a lock that was actually entered.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // This is the first subscription, or the first since the last removal, so the
                // connection point is looked up before advising.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                // The helper is the sink object, and Advise returns the cookie that identifies
                // this one subscription. If Advise throws, the helper is never stored and the list
                // is unchanged.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only this one delegate field is set. The remove methods rely on that to tell
                // which event a helper belongs to.
                helper.m_SendReceiveStartedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Unsubscribes the first helper whose SendReceiveStarted delegate equals handler under
        /// Delegate.Equals, meaning the same target and method. It does nothing when nothing is
        /// subscribed or no helper matches, and it removes at most one helper per call.
        /// </summary>
        public void remove_SendReceiveStarted(_ItorlaLinEvents_SendReceiveStartedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // The list is null when nothing is subscribed, so a remove then is a no-op with no
                // exception.
                if ((this.m_aEventSinkHelpers != null)) {
                    // len is read once before the loop. Every path that calls RemoveAt breaks
                    // right after it, so the shortened list is never indexed with the old count.
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Helpers for other events have this field null and are skipped. A
                            // handler that was subscribed only to another event therefore never
                            // matches here.
                            if (((helper.m_SendReceiveStartedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_SendReceiveStartedDelegate.Equals(handler)) != false))) {
                                // The helper leaves the list before Unadvise runs on its cookie,
                                // all while the lock is still held.
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // len is the count before removal, so len > 1 means helpers
                                // remain. Example: helpers for SendReceiveStarted and
                                // TransactionAdded give len 2. Removing the first leaves one
                                // helper, and the connection point stays open for it.
                                if ((len > 1)) {
                                    break;
                                }
                                // Reached only when len was 1, so the removed helper was the last.
                                // The connection point is released and both fields set to null,
                                // which makes the next add run Init again.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a SendReceiveEnded handler in the same way as the other add methods: lock,
        /// connect on first use, advise a new helper, then store its cookie and this handler.
        /// </summary>
        public void add_SendReceiveEnded(_ItorlaLinEvents_SendReceiveEndedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Null here also means the helper list is null, so Init must run before the list
                // is touched below.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                // Each call gets its own cookie, so two handlers for this event are two separate
                // COM subscriptions.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // The delegate is assigned after Advise returns, all while the lock is held.
                helper.m_SendReceiveEndedDelegate = handler;
                // The helper is recorded only after Advise succeeded, so every listed helper has a
                // valid cookie for Unadvise.
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                // Runs on every path, including an exception from Init or Advise, so the monitor
                // is never left held.
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the first SendReceiveEnded subscription whose handler equals the one given. The
        /// other events' helpers and the connection point are left alone unless this was the last
        /// helper.
        /// </summary>
        public void remove_SendReceiveEnded(_ItorlaLinEvents_SendReceiveEndedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Without this check, a remove before any add would index a null list.
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // If the same handler was added twice, only the earliest helper
                            // matches on this call. A second remove finds the later one.
                            if (((helper.m_SendReceiveEndedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_SendReceiveEndedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // Example: three helpers, and this match is at index 1, so len is
                                // 3. After RemoveAt two remain and the loop stops without
                                // releasing anything.
                                if ((len > 1)) {
                                    break;
                                }
                                // The list had one entry, which is now gone, so the COM reference
                                // to the connection point is released before the field is cleared.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes an UpdateAccountsFromWebServiceStarted handler. Apart from the delegate field
        /// it sets, this follows the same steps as the other add methods.
        /// </summary>
        public void add_UpdateAccountsFromWebServiceStarted(_ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // Connection is lazy: no COM lookup happens until some handler is added.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                // The cookie comes back through an out parameter; initialising it to 0 above only
                // satisfies definite assignment.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only this field is set, so this helper matches only in
                // remove_UpdateAccountsFromWebServiceStarted.
                helper.m_UpdateAccountsFromWebServiceStartedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes one UpdateAccountsFromWebServiceStarted subscription. A handler that is not
        /// found is ignored silently.
        /// </summary>
        public void remove_UpdateAccountsFromWebServiceStarted(_ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // A null list means Init has not run since the last release.
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Delegate.Equals compares target and method, so a new delegate built
                            // from the same instance method on the same object still matches.
                            if (((helper.m_UpdateAccountsFromWebServiceStartedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_UpdateAccountsFromWebServiceStartedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // Helpers of any event count toward len, so the connection point
                                // stays open while any event still has a subscriber.
                                if ((len > 1)) {
                                    break;
                                }
                                // Reached only when no helpers remain, for any event.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes an UpdateAccountsFromWebServiceFinished handler through its own new helper
        /// and cookie.
        /// </summary>
        public void add_UpdateAccountsFromWebServiceFinished(_ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // After a full release, this check makes the provider reconnect through Init
                // instead of using a released connection point.
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                // Because each handler gets a separate Advise, the source keeps one connection per
                // handler.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Stores the handler that remove_UpdateAccountsFromWebServiceFinished later
                // compares against.
                helper.m_UpdateAccountsFromWebServiceFinishedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the first matching UpdateAccountsFromWebServiceFinished subscription and
        /// unadvises it by the cookie stored when it was added.
        /// </summary>
        public void remove_UpdateAccountsFromWebServiceFinished(_ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // No subscriptions exist, so there is nothing to search.
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // A null field marks a helper subscribed for a different event.
                            if (((helper.m_UpdateAccountsFromWebServiceFinishedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_UpdateAccountsFromWebServiceFinishedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // With other helpers still present, only this one subscription is
                                // ended.
                                if ((len > 1)) {
                                    break;
                                }
                                // Sets both fields to null so the next add reconnects.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a TransactionAdded handler. The lock keeps this Advise from racing with Init
        /// or with a release done by a concurrent remove.
        /// </summary>
        public void add_TransactionAdded(_ItorlaLinEvents_TransactionAddedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                // The cookie is unique to this subscription and is what Unadvise needs later.
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                // Only this field is set, marking the helper as a TransactionAdded subscription.
                helper.m_TransactionAddedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes one TransactionAdded subscription. Helpers listed for other events are skipped
        /// even when they hold the same delegate object.
        /// </summary>
        public void remove_TransactionAdded(_ItorlaLinEvents_TransactionAddedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            // Matching uses the delegate, not the helper, so the caller must pass
                            // a handler equal to the one it added.
                            if (((helper.m_TransactionAddedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_TransactionAddedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                // Other helpers remain, so the loop ends without releasing the
                                // connection point.
                                if ((len > 1)) {
                                    break;
                                }
                                // The last helper is gone, so the connection point is released.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a TransactionUpdated handler, connecting first when no connection point is
        /// held.
        /// </summary>
        public void add_TransactionUpdated(_ItorlaLinEvents_TransactionUpdatedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TransactionUpdatedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the first TransactionUpdated subscription equal to handler, if there is one.
        /// </summary>
        public void remove_TransactionUpdated(_ItorlaLinEvents_TransactionUpdatedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_TransactionUpdatedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_TransactionUpdatedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                // Ends only this helper's subscription with the source, using its
                                // stored cookie.
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                // Runs only when this removal emptied the list.
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a TransactionRemoved handler with its own helper and cookie.
        /// </summary>
        public void add_TransactionRemoved(_ItorlaLinEvents_TransactionRemovedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TransactionRemovedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the first matching TransactionRemoved subscription, if any.
        /// </summary>
        public void remove_TransactionRemoved(_ItorlaLinEvents_TransactionRemovedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_TransactionRemovedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_TransactionRemovedDelegate.Equals(handler)) != false))) {
                                // The helper leaves the list first, then Unadvise runs on its
                                // cookie.
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a TransactionItemAdded handler. A second add of the same handler makes a
        /// second, independent subscription.
        /// </summary>
        public void add_TransactionItemAdded(_ItorlaLinEvents_TransactionItemAddedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TransactionItemAddedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the earliest matching TransactionItemAdded subscription.
        /// </summary>
        public void remove_TransactionItemAdded(_ItorlaLinEvents_TransactionItemAddedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_TransactionItemAddedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_TransactionItemAddedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a TransactionItemUpdated handler through a new helper advised on the shared
        /// connection point.
        /// </summary>
        public void add_TransactionItemUpdated(_ItorlaLinEvents_TransactionItemUpdatedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TransactionItemUpdatedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the earliest matching TransactionItemUpdated subscription. The connection is
        /// released only if no helpers of any event remain.
        /// </summary>
        public void remove_TransactionItemUpdated(_ItorlaLinEvents_TransactionItemUpdatedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_TransactionItemUpdatedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_TransactionItemUpdatedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a TransactionItemRemoved handler in the same way as the other events.
        /// </summary>
        public void add_TransactionItemRemoved(_ItorlaLinEvents_TransactionItemRemovedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_TransactionItemRemovedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes one matching TransactionItemRemoved subscription. It is a no-op when nothing is
        /// subscribed.
        /// </summary>
        public void remove_TransactionItemRemoved(_ItorlaLinEvents_TransactionItemRemovedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_TransactionItemRemovedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_TransactionItemRemovedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a StatusUpdateAdded handler, calling Init first when no connection point is
        /// held.
        /// </summary>
        public void add_StatusUpdateAdded(_ItorlaLinEvents_StatusUpdateAddedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_StatusUpdateAddedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes the first StatusUpdateAdded subscription whose delegate equals handler.
        /// </summary>
        public void remove_StatusUpdateAdded(_ItorlaLinEvents_StatusUpdateAddedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_StatusUpdateAddedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_StatusUpdateAddedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Subscribes a StatusUpdateUpdated handler through its own helper and cookie.
        /// </summary>
        public void add_StatusUpdateUpdated(_ItorlaLinEvents_StatusUpdateUpdatedEventHandler handler) {
            _ItorlaLinEvents_SinkHelper helper;
            int cookie;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                helper = new _ItorlaLinEvents_SinkHelper();
                cookie = 0;
                this.m_ConnectionPoint.Advise(helper, out cookie);
                helper.m_dwCookie = cookie;
                helper.m_StatusUpdateUpdatedDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Removes one StatusUpdateUpdated subscription. It releases the connection point when this
        /// was the last helper of any event.
        /// </summary>
        public void remove_StatusUpdateUpdated(_ItorlaLinEvents_StatusUpdateUpdatedEventHandler handler) {
            int len;
            int index;
            _ItorlaLinEvents_SinkHelper helper;
            bool lockTaken = false;
            try {
                System.Threading.Monitor.Enter(this, ref lockTaken);
                if ((this.m_aEventSinkHelpers != null)) {
                    len = this.m_aEventSinkHelpers.Count;
                    index = 0;
                    if ((0 < len)) {
                        for (; (index < len); index = (index + 1)) {
                            helper = ((_ItorlaLinEvents_SinkHelper)(this.m_aEventSinkHelpers[index]));
                            if (((helper.m_StatusUpdateUpdatedDelegate != null) 
                                        && (Convert.ToBoolean(helper.m_StatusUpdateUpdatedDelegate.Equals(handler)) != false))) {
                                this.m_aEventSinkHelpers.RemoveAt(index);
                                this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                                if ((len > 1)) {
                                    break;
                                }
                                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                                this.m_ConnectionPoint = null;
                                this.m_aEventSinkHelpers = null;
                                break;
                            }
                        }
                    }
                }
            }
            finally {
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
        
        /// <summary>
        /// Only stores the container. No COM call is made until the first add. Casting a COM object
        /// that lacks IConnectionPointContainer throws InvalidCastException here. A null container
        /// passes the cast and fails only once Init reads the weak reference.
        /// </summary>
        public _ItorlaLinEvents_EventProvider(object container) {
            // trackResurrection is false, so the reference stops tracking the object once it is
            // finalized.
            this.m_wkConnectionPointContainer = new System.WeakReference(((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container)), false);
        }
        
        /// <summary>
        /// Runs the provider's finalizer work (UnadviseAll) directly, then suppresses finalization
        /// so the garbage collector does not run it again for this object.
        /// </summary>
        public void Dispose() {
            this.UnadviseAll();
            GC.SuppressFinalize(this);
        }
    }
}
