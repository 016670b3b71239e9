/*
 * The events of _ItorlaLinEvents_Event on the provider, each reaching its add_ and remove_ method,
 * and the provider's finalizer, which unadvises the helpers still subscribed and releases the
 * connection point.
 */
namespace torlaLin {
    using System.Runtime.InteropServices;
    using System;
    
    
    internal sealed partial class _ItorlaLinEvents_EventProvider {
        
        /// <summary>
        /// Implemented explicitly, so the event is reachable only through a _ItorlaLinEvents_Event
        /// reference and is never a public member of the provider class.
        /// </summary>
        event _ItorlaLinEvents_SendReceiveStartedEventHandler _ItorlaLinEvents_Event.SendReceiveStarted {
            add { this.add_SendReceiveStarted(value); }
            remove { this.remove_SendReceiveStarted(value); }
        }

        event _ItorlaLinEvents_SendReceiveEndedEventHandler _ItorlaLinEvents_Event.SendReceiveEnded {
            add { this.add_SendReceiveEnded(value); }
            remove { this.remove_SendReceiveEnded(value); }
        }

        event _ItorlaLinEvents_UpdateAccountsFromWebServiceStartedEventHandler _ItorlaLinEvents_Event.UpdateAccountsFromWebServiceStarted {
            add { this.add_UpdateAccountsFromWebServiceStarted(value); }
            remove { this.remove_UpdateAccountsFromWebServiceStarted(value); }
        }

        event _ItorlaLinEvents_UpdateAccountsFromWebServiceFinishedEventHandler _ItorlaLinEvents_Event.UpdateAccountsFromWebServiceFinished {
            add { this.add_UpdateAccountsFromWebServiceFinished(value); }
            remove { this.remove_UpdateAccountsFromWebServiceFinished(value); }
        }

        /// <summary>
        /// None of these accessors holds logic of its own, so changing how a subscription behaves
        /// means changing the add_ and remove_ methods it forwards to, not the event.
        /// </summary>
        event _ItorlaLinEvents_TransactionAddedEventHandler _ItorlaLinEvents_Event.TransactionAdded {
            add { this.add_TransactionAdded(value); }
            remove { this.remove_TransactionAdded(value); }
        }

        event _ItorlaLinEvents_TransactionUpdatedEventHandler _ItorlaLinEvents_Event.TransactionUpdated {
            add { this.add_TransactionUpdated(value); }
            remove { this.remove_TransactionUpdated(value); }
        }

        event _ItorlaLinEvents_TransactionRemovedEventHandler _ItorlaLinEvents_Event.TransactionRemoved {
            add { this.add_TransactionRemoved(value); }
            remove { this.remove_TransactionRemoved(value); }
        }

        event _ItorlaLinEvents_TransactionItemAddedEventHandler _ItorlaLinEvents_Event.TransactionItemAdded {
            add { this.add_TransactionItemAdded(value); }
            remove { this.remove_TransactionItemAdded(value); }
        }

        event _ItorlaLinEvents_TransactionItemUpdatedEventHandler _ItorlaLinEvents_Event.TransactionItemUpdated {
            add { this.add_TransactionItemUpdated(value); }
            remove { this.remove_TransactionItemUpdated(value); }
        }

        event _ItorlaLinEvents_TransactionItemRemovedEventHandler _ItorlaLinEvents_Event.TransactionItemRemoved {
            add { this.add_TransactionItemRemoved(value); }
            remove { this.remove_TransactionItemRemoved(value); }
        }

        event _ItorlaLinEvents_StatusUpdateAddedEventHandler _ItorlaLinEvents_Event.StatusUpdateAdded {
            add { this.add_StatusUpdateAdded(value); }
            remove { this.remove_StatusUpdateAdded(value); }
        }

        event _ItorlaLinEvents_StatusUpdateUpdatedEventHandler _ItorlaLinEvents_Event.StatusUpdateUpdated {
            add { this.add_StatusUpdateUpdated(value); }
            remove { this.remove_StatusUpdateUpdated(value); }
        }
        
        /// <summary>
        /// The finalizer runs on the runtime's finalizer thread at no fixed time after the provider
        /// becomes unreachable, so helpers left subscribed stay advised until then.
        /// </summary>
        ~_ItorlaLinEvents_EventProvider() {
            this.UnadviseAll();
        }
        
        /// <summary>
        /// Unadvises every helper still in the list and releases the connection point. It runs from
        /// the finalizer, so an exception from the connection point is dropped.
        /// </summary>
        private void UnadviseAll() {
            // Starts false and is set by Monitor.Enter only once the lock is held, so the finally
            // block knows whether there is a lock to release.
            bool lockTaken = false;
            try {
                // The lock is on the provider object itself, so this waits for any other code
                // holding that same monitor before it reads the helper list and the connection
                // point.
                System.Threading.Monitor.Enter(this, ref lockTaken);
                // A null connection point leaves nothing to unadvise or release, and the method
                // just unlocks and returns.
                if ((this.m_ConnectionPoint != null)) {
                    foreach (_ItorlaLinEvents_SinkHelper helper in this.m_aEventSinkHelpers) {
                        // Each helper's m_dwCookie is passed back so the connection point detaches
                        // that helper; if one call throws, the later helpers stay advised and the
                        // release below is skipped.
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                    }
                    // Drops this wrapper's reference to the COM connection point once every helper
                    // in the list has been detached.
                    Marshal.ReleaseComObject(this.m_ConnectionPoint);
                }
            }
            catch (Exception) {
            }
            finally {
                // Exiting a monitor that was never acquired would throw, so the lock is released
                // only when Enter actually took it.
                if (lockTaken) {
                    System.Threading.Monitor.Exit(this);
                }
            }
        }
    }
}
