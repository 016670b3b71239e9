/*
 * An ObservableCollection whose changes are routed to the dispatcher of the thread that built it,
 * so worker threads can change a collection that UI bindings observe. Each overridden change wraps
 * the base call in InvokeIfRequired on that dispatcher and skips indexes past the end. Move,
 * remove and set also take the write side of a ReaderWriterLockSlim that ToSyncArray reads under.
 * AddRange mutes CollectionChanged while adding, then raises one Reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Threading;
using BusinessSystemExternalControlsLibrary;
using log4net;

namespace CommonControlsLibrary
{
    // This existing binding collection is thread-safe and this class provides that functionality. 
    // This collection expects N readers and 1 writer for concurrency. 
    // If you are expecting a 2nd writer you will have to alter the _lock object and use EnterWriteLock where 
    // suited.
    public class ThreadSafeObservableCollection<T> : ObservableCollection<T>
    {
        // Used to sync the Dispatcher thread with the GUI thread.
        private readonly Dispatcher _dispatcher;

        /*
         * This lock is the simplest implementation of our thread safety, it is used EVERY time we want to access the 
         * collection, when we read things (like Copy to) we "EnterReadLock()", then when we are done (next line is the
         * very next line) we exit the read lock with "ExitReadLock()".  This relationship must be 1:1 in order to 
         * preserve the state.
         */
        private readonly ReaderWriterLockSlim _lock;

        /* 
         * This helps us prevent spamming the CollectionChanged event when we are doing a lot of operations at once 
         * like adding a range or clearing the list etc. 
         */
        private bool _suppressNotification;

        /// <summary>
        /// Must be constructed on the UI thread. CurrentDispatcher belongs to the constructing
        /// thread and is created for it if it has none, so a collection built on a worker is tied
        /// to that worker's dispatcher.
        /// </summary>
        public ThreadSafeObservableCollection()
        {
            // Save off the dispatcher so we can Invoke methods on the GUI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            // Uses the default no-recursion policy, so a thread that already holds this lock and
            // enters it again gets a LockRecursionException.
            _lock = new ReaderWriterLockSlim();
        }

        /// <summary>
        /// The base constructor copies the initial items before the dispatcher and lock exist, and
        /// those items raise no change events.
        /// </summary>
        public ThreadSafeObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
            // Save off the dispatcher so we can Invoke methods on the GUI thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            _lock = new ReaderWriterLockSlim();
        }


        protected override void ClearItems()
        {
            // Invoke on the Gui thread.
            try
            {
                // Send is the highest dispatcher priority, so when this clear goes through the
                // dispatcher queue it is handled ahead of the DataBind-priority work the other
                // overrides post.
                _dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     _lock.EnterWriteLock();
                                                     try
                                                     {
                                                         base.ClearItems();
                                                     }
                                                     finally
                                                     {
                                                         _lock.ExitWriteLock();
                                                     }
                                                 },
                                             DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                // Passed to l.log.Error with the method name and not rethrown, so callers see no
                // failure; insert, remove and AddRange do the same.
                l.log.Error("CommonControlsLibrary.ThreadSafeObservableCollection.ClearItems() " + ex);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            // Invoke on the Gui thread.
            try
            {
                // An index past Count makes the call return without inserting, so the item is
                // dropped; an index equal to Count appends. With 3 items, index 3 appends and
                // index 4 is ignored.
                _dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     // Do a precheck to see if we can actually insert this item.
                                                     if (index > Count)
                                                         return;
                                                     // Thread-safey.
                                                     _lock.EnterWriteLock();
                                                     try
                                                     {
                                                         base.InsertItem(index, item);
                                                     }
                                                     finally
                                                     {
                                                         _lock.ExitWriteLock();
                                                     }
                                                 },
                                             DispatcherPriority.DataBind);
            }
            catch (Exception ex)
            {
                l.log.Error("CommonControlsLibrary.ThreadSafeObservableCollection.InsertItem() " + ex);
            }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            // Invoke on the Gui thread.
            _dispatcher.InvokeIfRequired(() =>
                                             {
                                                 // Are we moving more indexes than we even have in our list?
                                                 _lock.EnterReadLock();
                                                 // Count is read under the read lock, which is
                                                 // released before the write lock is taken, because
                                                 // one thread cannot move from a held read lock to
                                                 // the write lock.
                                                 int count = Count;
                                                 _lock.ExitReadLock();
                                                 // With 3 items, a move from 1 to 3 returns because 3
                                                 // is not below the count, and a move from 2 to 2
                                                 // returns because nothing would change.
                                                 if (oldIndex >= count | newIndex >= count | oldIndex == newIndex)
                                                     return;
                                                 _lock.EnterWriteLock();
                                                 try
                                                 {
                                                     base.MoveItem(oldIndex, newIndex);
                                                 }
                                                 finally
                                                 {
                                                     _lock.ExitWriteLock();
                                                 }
                                             },
                                         DispatcherPriority.DataBind);
        }

        protected override void RemoveItem(int index)
        {
            // Invoke on the Gui thread.
            try
            {
                // Same past-the-end check as insert but with >=, since Count itself is not a
                // removable index; with 3 items, index 3 is ignored.
                _dispatcher.InvokeIfRequired(() =>
                                                 {
                                                     // Do a precheck to see if we can actually remove this item.
                                                     if (index >= Count)
                                                         return;
                                                     _lock.EnterWriteLock();
                                                     try
                                                     {
                                                         base.RemoveItem(index);
                                                     }
                                                     finally
                                                     {
                                                         _lock.ExitWriteLock();
                                                     }
                                                 },
                                             DispatcherPriority.DataBind);
            }
            catch (Exception ex)
            {
                l.log.Error("CommonControlsLibrary.ThreadSafeObservableCollection.RemoveItem() " + ex);
            }
        }

        protected override void SetItem(int index, T item)
        {
            // Invoke on the Gui thread.
            _dispatcher.InvokeIfRequired(() =>
                                             {
                                                 // There is no bounds check here; an index outside 0
                                                 // to Count-1 is left to the base class to reject.
                                                 _lock.EnterWriteLock();
                                                 try
                                                 {
                                                     base.SetItem(index, item);
                                                 }
                                                 finally
                                                 {
                                                     _lock.ExitWriteLock();
                                                 }
                                             },
                                         DispatcherPriority.DataBind);
        }

        /// <summary>
        /// Only CollectionChanged is muted. The base class still raises PropertyChanged for Count
        /// and the indexer for each item added during AddRange.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Only notify if onBulkChange is set to false
            if (!_suppressNotification)
                base.OnCollectionChanged(e);
        }


        /// <summary>
        /// Gets an array containing a synchronized copy of the contents of the list.
        /// </summary>
        public T[] ToSyncArray()
        {
            // The read lock keeps move, remove and set from running between sizing the array by
            // Count and copying into it. The caller gets a separate array that later changes do
            // not touch.
            _lock.EnterReadLock();
            try
            {
                var _syncRoot = new T[Count];
                CopyTo(_syncRoot, 0);
                return _syncRoot;
            }
            finally
            {
                _lock.ExitReadLock();
            }
        }

        public void AddRange(IEnumerable<T> list)
        {
            try
            {
                // This exception is caught by the method's own handler and only logged, so a
                // caller passing null sees nothing happen.
                if (list == null)
                    throw new ArgumentNullException("list");

                _suppressNotification = true;
                // Add calls the overridden InsertItem at index Count, so each item goes through
                // the dispatcher one by one.
                try
                {
                    foreach (T item in list)
                        Add(item);
                }
                finally
                {
                    _suppressNotification = false;
                }
                // One Reset event tells bound views to re-read the whole collection, in place of
                // the per-item events muted above.
                _dispatcher.InvokeIfRequired(() => OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)),
                                             DispatcherPriority.DataBind);
            }
            catch (Exception ex)
            {
                l.log.Error("CommonControlsLibrary.ThreadSafeObservableCollection.AddRange() " + ex);
            }
        }
    }
}
