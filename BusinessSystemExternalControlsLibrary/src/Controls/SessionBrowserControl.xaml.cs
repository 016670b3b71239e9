/*
 * Builds a WPF tree of a session's actions and handles launching, printing and deleting them. When
 * the tree view loads, the visible actions of its Session DataContext are grouped by ActionGroup
 * into TreeViewItems. Each item's Tag holds its group list, and its tooltip and delete/print
 * context menu carry the same list. The delete handler reads that list back, adds every action
 * that references it directly or through a chain, asks for confirmation and purges both sets.
 * Launch requests from buttons go through LaunchAction, which waits until calls stop for one
 * second and then launches a module on the Dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Privevex.Noah.BusinessAPI;
using log4net;
using System.Threading;
using BusinessSystemExternalControlsLibrary.ViewModel;
using BusinessSystemExternalControlsLibrary.Implementation;
using System.Windows.Input;
using System.Windows.Threading;
using WPFLocalizeExtension.Extensions;
using Privevex.Noah.Common;
using Action = Privevex.Noah.BusinessAPI.Action;
using Module = Privevex.Noah.BusinessAPI.Module;
using DataType = Privevex.Noah.BusinessAPI.DataType;
using Session = Privevex.Noah.BusinessAPI.Session;
using ModuleAlias = Privevex.Noah.BusinessAPI.ModuleAlias;

namespace BusinessSystemExternalControlsLibrary.Controls
{
    /// <summary>
    /// Interaction logic for SessionBrowserControl.xaml
    /// </summary>
    public partial class SessionBrowserControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Static, so one event is shared by every SessionBrowserControl instance. It is non-null
        /// only while a LaunchAction worker is waiting, and later launch calls signal it instead of
        /// starting their own launch.
        /// </summary>
        static AutoResetEvent _resetEvent = null;
        /// <summary>
        /// Guards every read and write of _resetEvent so that only one worker thread at a time can
        /// decide whether it is the first caller.
        /// </summary>
        private static System.Object _resetEventLock = new System.Object();
        /// <summary>
        /// Written by the LaunchAction worker thread on each wait; true means another launch call
        /// arrived within the last second.
        /// </summary>
        bool _isSignelled;

        /// <summary>
        /// Backing field for _ViewModel. LaunchAction's dialog path reads it directly, which gives
        /// the same object because the property getter and setter add no logic.
        /// </summary>
        private SessionBrowserControlViewModel __ViewModel;
        private SessionBrowserControlViewModel _ViewModel
        {
            get { return __ViewModel; }
            set { __ViewModel = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public SessionBrowserControl()
        {
            // DataContext may still be null at this point, so _ViewModel can start out null. It is
            // assigned again from the tree view's Tag on load and from DataContext before each
            // launch.
            _ViewModel = this.DataContext as BusinessSystemExternalControlsLibrary.ViewModel.SessionBrowserControlViewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Event filter, when SessionsTreeView loaded CreateTreeViewItems will be executed
        /// </summary>
        /// <param name="sender">SessionsTreeView</param>
        /// <param name="e">Event arguments</param>
        private void OnSessionsTreeViewLoaded(object sender, RoutedEventArgs e)
        {
            // Errors here are logged and then rethrown, unlike CreateTreeViewItems, which logs and
            // swallows its own errors.
            try
            {
                var tv = sender as TreeView;
                if (tv != null)
                {
                    // Loaded can fire again when the tree view re-enters the visual tree, so an
                    // already filled tree is left alone instead of getting duplicate items.
                    if (tv.Items.Count != 0)
                        return;
                    // Get the viewmodel
                    _ViewModel = tv.Tag as SessionBrowserControlViewModel;
                    // Get the action list of the current session
                    Actions myactionlist = ((Session)tv.DataContext).Actions;
                    // Create data for tree view
                    CreateTreeViewItems(tv, myactionlist);
                }
            }
            catch (Exception ex)
            {
                // The cast of DataContext to Session throws when the context is some other type,
                // and a null context fails on .Actions; both failures end up here.
                log4net.l.log.ErrorFormat(@"BusinessSystemControlsLibrary.Controls.SessionBrowserControl::OnSessionsTreeViewLoaded " + ex);
                throw;
            }
        }

        /// <summary>
        /// Create TreeView data
        /// </summary>
        /// <param name="tv">Session tree view</param>
        /// <param name="actionList">Session's action list</param>
        private void CreateTreeViewItems(TreeView tv, Actions actionList)
        {
            try
            {
                // A session with no action collection leaves the tree view empty.
                if (actionList == null)
                {
                    return;
                }
                List<Action> sortedActionList = new List<Action>();
                foreach (Action candidate in actionList)
                {
                    // Only actions that are neither removed nor hidden are shown.
                    if (candidate.Removed == false)
                    {
                        if (candidate.Hidden == false)
                        {
                            sortedActionList.Add(candidate);
                        }
                    }
                }

                // In ascending mode the list keeps the order of the session's collection; only
                // descending mode sorts it explicitly.
                if (!_ViewModel.IsSessionListAscending)
                {
                    // Sorts newest first, and breaks ties on equal CreateDate by the higher ID.
                    // Example: IDs 5 and 7 created at the same moment come out in the order 7, 5.
                    sortedActionList.Sort((s1, s2) => { if (s1.CreateDate == s2.CreateDate) return s2.ID.CompareTo(s1.ID); else return s2.CreateDate.CompareTo(s1.CreateDate); });
                }

                // Creates a subgroup that contains actions created at the same time or modified 
                List<KeyValuePair<DateTime, List<Action>>> resultlist = new List<KeyValuePair<DateTime, List<Action>>>();
                // Groups keep the order in which each key first appears. Actions whose ActionGroup
                // is DateTime.MinValue never set found, so each gets its own group. Example:
                // A(T1), B(Min), C(T1), D(Min) give [T1: A, C], [Min: B], [Min: D].
                foreach (Action act in sortedActionList)
                {
                    bool found = false;
                    if (act.ActionGroup != DateTime.MinValue)
                    {
                        foreach (KeyValuePair<DateTime, List<Action>> existing in resultlist)
                        {
                            if (existing.Key == act.ActionGroup)
                            {
                                found = true;
                            }
                        }
                    }

                    if (found == true)
                    {
                        // KeyValuePair is a struct, but its Value is a List reference, so adding
                        // through this copy changes the list that is stored in resultlist.
                        var find = resultlist.Find(o => o.Key == act.ActionGroup);
                        find.Value.Add(act);
                    }
                    else
                    {
                        KeyValuePair<DateTime, List<Action>> newGroup = new KeyValuePair<DateTime, List<Action>>(act.ActionGroup, new List<Action>());
                        newGroup.Value.Add(act);
                        resultlist.Add(newGroup);
                    }
                }

                // Fetched once per build and looked up by action ID below, instead of being
                // queried for each action.
                Dictionary<int, List<ArchivedActionInfo>> archivedActionsInfo = null;
                
                if (_ViewModel.ShowArchivedActions)
                {
                    archivedActionsInfo = _ViewModel.BusinessAPI.GetArchivedActionInfo();
                }

                // Display the current session's actions through the tree view
                foreach (KeyValuePair<DateTime, List<Action>> action in resultlist)
                {
                    //maken van de items
                    TreeViewItem tim = new TreeViewItem();
                    // An empty header marks that no action of the group has set it yet. Every
                    // format below includes a colon, so only the first action in a group decides
                    // the header.
                    tim.Header = string.Empty;

                    foreach (Action act in action.Value)
                    {
                        if (string.Empty == (string)tim.Header)
                        {
                            // When the action has no Module object, the module is looked up by ID
                            // or alias. If none is found, a manufacturer-only header or a fallback
                            // label is used instead.
                            if (act.Module == null)
                            {
                                Module mod = AvaliableTest(act);
                                if (mod != null)
                                {
                                    tim.Header = string.Format(" {0}:{1} - {2}", act.UserInitials, mod.Manufacturer.Name, mod.Name);
                                }
                                else if (act.ModuleID != 0)
                                {
                                        // The upper 16 bits of ModuleID are compared with
                                        // Manufacturer.Code. Example: ModuleID 196613 (0x30005) >>
                                        // 16 gives 3.
                                        int manuCode = (act.ModuleID >> 16);

                                        // Stays empty when no manufacturer has the matching code,
                                        // so the header then shows only the initials.
                                        string manName = "";

                                        foreach (Manufacturer man in _ViewModel.BusinessAPI.Manufactures)
                                        {
                                            if (man.Code == manuCode)
                                            {
                                                manName = man.Name;
                                                break;
                                            }
                                        }

                                        tim.Header = string.Format(" {0}:{1} ", act.UserInitials, manName);
                                }
                                else
                                {
                                    tim.Header = string.Format(" {0}:{1} ", act.UserInitials, DefaultConfigurationData.GetEmbeddedResourceByName("tbBusinessSystem"));
                                }
                            }
                            else
                            {
                                tim.Header = string.Format("{0}:{1} - {2}", act.UserInitials, act.Module.Manufacturer.Name, act.Module.Name);
                            }
                        }

                        //ARCHIVED ACTION CREATION
                        if (_ViewModel.ShowArchivedActions)
                        {
                            // Archived entries become child nodes of the group item. They are
                            // added for every action in the group that has entries in the
                            // dictionary.
                            if (archivedActionsInfo != null)
                            {
                                List<ArchivedActionInfo> archactionlist;
                                if (archivedActionsInfo.TryGetValue(act.ID, out archactionlist))
                                {
                                    if (archactionlist.Count > 0)
                                    {
                                        foreach (ArchivedActionInfo action1 in archactionlist)
                                        {
                                            TreeViewItem archivedaction = new TreeViewItem();
                                            archivedaction.MouseRightButtonUp += new MouseButtonEventHandler(aActionNode_MouseRightButtonUp);
                                            // This string Tag lets OnLaunchModuleWithAction tell
                                            // archived nodes apart from groups, whose Tag is a
                                            // List<Action>.
                                            archivedaction.Tag = "ArchivedAction";
                                            archivedaction.IsEnabled = true;
                                            archivedaction.IsExpanded = true;
                                            archivedaction.Header = string.Format("{0}:{1} - {2}", action1.UserInitials, action1.Description, action1.LastModifiedDate);
                                            tim.Items.Add(archivedaction);
                                        }
                                    }                                
                                }
                            }                            
                        }
                        //ARCHIVED ACTION CREATION END
                        ToolTip toolTip = new ToolTip();

                        // Show times are bound to life of owning element. However, in this case,
                        // we really want to set them on tooltip itself, as the tooltip has its own
                        // life time.
                        ToolTipService.SetShowDuration(tim, 100000);
                        // Durations are in milliseconds: the tooltip stays up for 100 s, with a 1
                        // s between-show delay.
                        ToolTipService.SetBetweenShowDelay(tim, 1000);

                        // Get a list of actions that belongs to the same action group
                        toolTip.DataContext = action.Value.ToList();

                        // Associate tooltip with TreeViewItem
                        tim.ToolTip = toolTip;

                        //associeer alle acties aan de parent,zodat we access hebben tot alle eigenschappen
                        tim.Tag = action.Value.ToList();

                        // The tooltip, Tag and context menu are rebuilt on each pass over the
                        // group and replace the previous ones. All of them come from the same
                        // group list, so the last pass gives the same result.
                        tim.IsExpanded = true;

                        // Setup the labels delete and print for the context menu
                        var deleteMenu = new MenuItem();
                        // The delete and print items share tim.Tag by reference, and their
                        // handlers cast it back to List<Action>.
                        deleteMenu.Header = DefaultConfigurationData.GetEmbeddedResourceByName("tbDeleteAction");
                        deleteMenu.IsEnabled = _ViewModel.CanDeleteData;
                        deleteMenu.Tag = tim.Tag;
                        deleteMenu.Click += new RoutedEventHandler(OnMenuDeleteActionCommand);

                        var printMenu = new MenuItem();
                        printMenu.Header = DefaultConfigurationData.GetEmbeddedResourceByName("tbPrint");
                        printMenu.IsEnabled = _ViewModel.CanPrintNoahRelatedActions;

                        printMenu.Tag = tim.Tag;
                        printMenu.Click += new RoutedEventHandler(OnMenuPrintActionCommand);

                        // Setup the context menu
                        var cMenu = new ContextMenu();

                        // The cast with as yields null when the resource is missing or is not a
                        // Style, and the menu then uses its default look.
                        cMenu.Style = Application.Current.Resources["ModuleBarButtonsContextMenuStyle"] as Style;

                        cMenu.Items.Add(deleteMenu);
                        cMenu.Items.Add(printMenu);

                        // Add custom context menu
                        if (_ViewModel.AddCustomContextMenu != null)
                        {
                            // Gives the host the menu and the group list so that it can add its
                            // own items before the menu is attached.
                            SessionBrowserControlViewModel.AddCustomContextMenuEventArgs ev = new SessionBrowserControlViewModel.AddCustomContextMenuEventArgs();
                            ev.cm = cMenu;
                            ev.tag = tim.Tag;
                            _ViewModel.AddCustomContextMenu.Invoke(this, ev);
                        }

                        //associer le menu au contexte
                        tim.ContextMenu = cMenu;
                    }
                    //ajouter les items crees au tree
                    tv.Items.Add(tim);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed. Groups already added to the tree stay, and
                // the rest are missing.
                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.CreateTreeViewItems() {0}", ex);
            }
        }

        /// <summary>
        /// Get the button with parent
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="targetType"></param>
        /// <param name="ButtonName"></param>
        /// <returns></returns>
        private Button GetButtonWithParent(UIElement parent, Type targetType, string ButtonName)
        {
            // Depth-first search that returns the first Button with the given name in visual-tree
            // order, or null when none is found.
            if (parent.GetType() == targetType && ((Button)parent).Name == ButtonName)
            {
                return (Button)parent;
            }

            Button result = null;

            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                var child = (UIElement)VisualTreeHelper.GetChild(parent, i);

                // The matching subtree is searched twice: once to test it and once to fetch the
                // result.
                if (GetButtonWithParent(child, targetType, ButtonName) != null)
                {
                    result = GetButtonWithParent(child, targetType, ButtonName);
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Visual tree traverse
        /// </summary>
        /// <typeparam name="T">Dependency object</typeparam>
        /// <param name="start"></param>
        /// <param name="eval"></param>
        /// <returns></returns>
        private static IEnumerable<T> EnumerateVisualTree<T>(T start, Predicate<T> eval) where T : DependencyObject
        {
            // Walks the tree lazily and yields only the descendants that pass eval, not start
            // itself. A child that fails eval or is not a T is skipped together with its whole
            // subtree, and a null eval yields nothing.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(start); i++)
            {
                T child = VisualTreeHelper.GetChild(start, i) as T;

                if (child != null && eval != null && eval(child))
                {
                    yield return child;

                    foreach (T childOfChild in EnumerateVisualTree(child, eval))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Stops the right-click event of an archived action node from routing further.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void aActionNode_MouseRightButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Archived nodes get no ContextMenu of their own. Marking the event handled keeps it
            // from bubbling to the parent group item, which carries the delete and print menu.
            e.Handled = true; // The event is handled; event routing stops.
        }

        /// <summary>
        /// Remove the action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMenuDeleteActionCommand(object sender, RoutedEventArgs e)
        {
            try
            {
                var menu = sender as MenuItem;
                if (menu != null)
                {
                    // This is the group list that CreateTreeViewItems stored in the menu Tag.
                    List<Action> actionsToRemove = (List<Action>)menu.Tag;
                    List<Action> refActionsToRemove = new List<Action>();
                    String strReferencedActions = "";
                    // GetResult fills refActionsToRemove, the same list object, with every action
                    // that references the group. It also builds the confirmation text internally.
                    MessageBoxResult mbres = GetResult(actionsToRemove, strReferencedActions, refActionsToRemove);

                    if (mbres == MessageBoxResult.OK)
                    {
                        // The group is removed before the actions that reference it. Raising the
                        // patient change with an empty string lets listeners reload the session
                        // view.
                        RemoveActions(actionsToRemove);
                        RemoveActions(refActionsToRemove);
                        _ViewModel.InvokeActivePatientChanged(new PatientManagerEventArgs(""));
                        }
                    }
            }
            catch (Privevex.Noah.Exceptions.Noah_E_Action_Already_RemovedException ex)
            {
                // Each of the three specific action exceptions maps to its own localized message.
                // Anything else gets the generic one.
                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.OnMenuDeleteActionCommand {0}", ex);
                CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("noah4GuiActionAlreadyRemovedException"));
            }
            catch (Privevex.Noah.Exceptions.Noah_E_Action_Not_RemovedException ex)
            {
                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.OnMenuDeleteActionCommand {0}", ex);
                CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("noah4GuiActionNotRemovedException"));
            }
            catch (Privevex.Noah.Exceptions.Noah_E_Action_Not_PurgedException ex)
            {
                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.OnMenuDeleteActionCommand {0}", ex);
                CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("noah4GuiActionNotPurgedException"));
            }
            catch (Exception ex)
            {
                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.OnMenuDeleteActionCommand {0}", ex);
                CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("noah4GUIEncounteredAnException"));
            }
        }

        /// <summary>
        /// Print action
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMenuPrintActionCommand(object sender, RoutedEventArgs e)
        {
            try
            {
                var menu = sender as MenuItem;
                if (menu == null)
                    return;
                // Group lists built by CreateTreeViewItems always hold at least one action. The
                // first action stands for the whole group.
                List<Action> alist = (List<Action>)menu.Tag;

                    Action purineact = alist[0];
                    // Modules are found only through aliases when the action has no Module object,
                    // because AvaliableTest's direct match requires one.
                    Module selmod = AvaliableTest(purineact);
                    if (selmod != null)
                    {
                        // A module without a print handler cannot print, so the user is told and
                        // nothing is launched.
                        if (selmod.PrintHandler == "" || selmod.PrintHandler == null)
                        {
                            CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("txtNoPrinthandlerForModule"));
                            return;
                        }
                        // One action prints alone. A larger group is printed as a group, starting
                        // from its first action.
                        if (alist.Count == 1)
                        {
                            selmod.LaunchWithPrintAction(purineact);
                        }
                        else
                        {
                            selmod.LaunchWithPrintActionGroup(purineact);
                        }
                    }
                    else //open module selection window to so those modules, which accept this genealogy
                    {
                        //Get all modules that can show ACTION's DATATYPE
                        Modules ali = CanShowList((DataType)purineact.DataType);
                        // When no installed module can show the data type, a message replaces the
                        // picker dialog.
                        if (ali.Count == 0)
                        {
                            CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("tbCanShowModulesNotInstalled"));
                        }
                        else
                        {
                            SelectModuleViewModel selmc = new SelectModuleViewModel();
                            if (alist.Count == 1)
                            {
                                // The third Init argument is 1 for a single action and 2 for a
                                // group here; LaunchAction passes 0.
                                selmc.Init(ali, purineact, 1, _ViewModel.BusinessAPI.LanguageID);
                            }
                            else
                            {
                                selmc.Init(ali, purineact, 2, _ViewModel.BusinessAPI.LanguageID);
                            }

                            SelectModuleWindow msm = new SelectModuleWindow();
                            msm.DataContext = selmc;
                            msm.ShowDialog();
                        }
                    }
            }
            catch (Privevex.Noah.Exceptions.Noah_E_Module_Already_LaunchedException)
            {
                int errorCode;
                string errorCaption;
                string errorMessage;
                // The caption and text come from the embedded error table in the API's current
                // language.
                DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_Already_LaunchedException", out errorCode, out errorCaption, out errorMessage, _ViewModel.BusinessAPI.LanguageID);
                CustomMessageBox.Show(errorMessage, errorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControlOnMenuPrintActionCommand {0}", ex);
                CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("noah4GUIEncounteredAnException"));
                return;
            }
        }

        /// <summary>
        /// Determine whether the actions contains the action with the idToMatch.
        /// </summary>
        /// <param name="actionList">Action list</param>
        /// <param name="idToMatch">Action's id</param>
        /// <returns></returns>
        private Boolean AreInActionList(List<Action> actionList, Int32 idToMatch)
        {
            // Linear scan by ID only, so two different Action objects with the same ID count as a
            // match.
            foreach (Action action in actionList)
            {
                if (action.ID == idToMatch)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the modality result window
        /// </summary>
        /// <param name="actionsToRemove">The actions that need to delete</param>
        /// <param name="strRefActions">Actions that reference our actions</param>
        /// <param name="refActionsToRemove">Actions to delete accompany by</param>
        /// <returns></returns>
        private MessageBoxResult GetResult(List<Action> actionsToRemove, String strRefActions, List<Action> refActionsToRemove)
        {
            String msg;
            // The caption reuses the delete menu label.
            String cap = DefaultConfigurationData.GetEmbeddedResourceByName("tbDeleteAction");

            // The reassignment changes only this method's copy; the caller's list is not
            // deduplicated.
            actionsToRemove = ActionUtil.Deduplicate(actionsToRemove);

            // Fills refActionsToRemove and appends one text line per referencing action to
            // strRefActions.
            GetActionsThatRefsUs2Remove(_ViewModel.BusinessAPI, actionsToRemove, refActionsToRemove, ref strRefActions);

            // Without referencing actions, only the plain confirmation is shown. Otherwise the
            // warning, the confirmation and the list of affected actions are joined with blank
            // lines between them.
            if (String.IsNullOrEmpty(strRefActions))
            {
                msg = DefaultConfigurationData.GetEmbeddedResourceByName("tbConfirmDeleteAction");
            }
            else
            {
                msg = String.Format("{0}\n{1}\n\n{2}", DefaultConfigurationData.GetEmbeddedResourceByName("tbConfirmDeleteRefAction"), DefaultConfigurationData.GetEmbeddedResourceByName("tbConfirmDeleteAction"), strRefActions);
            }

            // The caller proceeds only on OK; Cancel or closing the box leaves everything
            // unchanged.
            MessageBoxResult out_msgBoxRes = CustomMessageBox.Show(msg, cap, System.Windows.MessageBoxButton.OKCancel,
                System.Windows.MessageBoxImage.Question);

            return out_msgBoxRes;
        }

        /// <summary>
        /// Determine whether the action references our actiono through isfrom
        /// </summary>
        /// <param name="businessserver">Interact with NOAH server</param>
        /// <param name="actions2remove">Deal with the operating the actions</param>
        /// <param name="newactions2remove">Actions reference by the actions2remove</param>
        /// <param name="strRefActions">Actions reference by our actions</param>
        public void GetActionsThatRefsUs2Remove
            (Privevex.Noah.BusinessAPI.BusinessAPI businessserver, List<Action> actions2remove, List<Action> newactions2remove, ref String strRefActions)
        {
            // Each action to be deleted is searched for separately, so references to any member of
            // the group are collected.
            foreach (Action action in actions2remove)
            {
                AddRefs2Us(businessserver, action, actions2remove, newactions2remove, ref strRefActions);
            }
        }

        /// <summary>
        /// Scans every action in every session of the current patient, including removed or hidden
        /// ones, for a ReferencedActions entry whose ID equals usaction's ID. Each new referencing
        /// action is recorded and then searched for in turn. Example: deleting A, where B
        /// references A and C references B, gives [B, C].
        /// </summary>
        internal void AddRefs2Us
            (BusinessAPI businessserver, Action usaction, List<Action> actions2remove, List<Action> newactions2remove, ref String strRefActions)
        {
            foreach (Session session in businessserver.CurrentPatient.Sessions)
            {
                foreach (Action ac in session.Actions)
                {
                    if (ac.ReferencedActions != null)
                    {
                        Actions acs = ac.ReferencedActions;
                        IEnumerable<Action> q = from referenced in acs
                                                where usaction.ID == referenced.ID
                                                select referenced;


                        // Any reference to usaction qualifies, whatever the position in
                        // ReferencedActions.
                        if (q.Count() > 0)
                        {
                            // Skipping actions already in either list, as judged by
                            // ActionUtil.ContainsSameAction, stops reference cycles from recursing
                            // forever and keeps the listed text free of repeats.
                            if (!ActionUtil.ContainsSameAction(actions2remove, ac) && !ActionUtil.ContainsSameAction(newactions2remove, ac))
                            {
                                newactions2remove.Add(ac);
                                // Each line shows the session's date, the user's initials, the
                                // action's creation time and its description.
                                strRefActions = strRefActions + String.Format
                                    ("\nSession: {0} - {1}: {2} - {3}", new object[] { session.CreateDate.ToShortDateString(), 
                                        ac.UserInitials, ac.CreateDate.ToShortTimeString(), ac.Description });
                                // Recursion finds actions that reference this referencing action,
                                // so whole chains get deleted together.
                                AddRefs2Us(businessserver, ac, actions2remove, newactions2remove, ref strRefActions);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Delete action
        /// </summary>
        /// <param name="actions"></param>
        private void RemoveActions(List<Action> actions)
        {
            // An empty list skips the walk over the sessions. This is common for the
            // referencing-actions list.
            if (actions.Count == 0)
            {
                return;
            }

            // Every session of the current patient is searched, since referencing actions can live
            // in other sessions than the one shown.
            Sessions ss = _ViewModel.BusinessAPI.CurrentPatient.Sessions;
            foreach (Session session in ss)
            {
                Actions acs = session.Actions;
                //事前検査
                if (acs != null)
                {
                    for (int i = 0; i < actions.Count; i++)
                    {
                        // index follows each action's position in the collection's enumeration
                        // order and is passed to CanPurge, Remove and Purge.
                        int index = 0;
                        foreach (Action current in acs)
                        {
                            if (current.ID == actions[i].ID)
                            {
                                // Actions that CanPurge rejects are skipped without any message
                                // and stay in the session.
                                if (acs.CanPurge(index))
                                {
                                    acs.Remove(index);
                                    acs.Purge(index);
                                }
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Find the available module
        /// </summary>
        /// <param name="act"></param>
        /// <returns></returns>
        private Module AvaliableTest(Action act)
        {
            // The direct match fires only when the action has a Module object. Otherwise only the
            // alias loop below can find a module.
            Module found = new Module();
            foreach (Module m in _ViewModel.BusinessAPI.Modules)
            {
                if (act.Module != null)
                {
                    if (m.ModuleID == act.ModuleID)
                    {
                        found = m;
                        return found;
                    }
                }
            }

            // Falls back to an alias whose CanReplaceModuleID equals the action's ModuleID and
            // returns the installed module with the alias's ModuleID. Example: an action of module
            // 10 with alias 10→20 returns module 20 if it is installed.
            foreach (ModuleAlias ma in _ViewModel.BusinessAPI.ModuleAliases)
            {
                if (ma.CanReplaceModuleID == act.ModuleID)
                {
                    foreach (Module m in _ViewModel.BusinessAPI.Modules)
                    {
                        if (m.ModuleID == ma.ModuleID)
                        {
                            found = m;
                            return found;
                        }
                    }
                }
            }

            // Null means neither a direct match nor an installed alias target was found.
            return null;
        }


        /// <summary>
        /// 与えられた DataType を表示できるすべてのモジュールの取得
        /// </summary>
        /// <param name="dt">Data type</param>
        /// <returns></returns>
        private Modules CanShowList(DataType dt)
        {
            // A module qualifies when any DataType in its CanShow list has the same Format and
            // Code.
            Modules list = new Modules();
            foreach (Module m in _ViewModel.BusinessAPI.Modules)
            {
                foreach (DataType dt1 in m.CanShow)
                {
                    if (dt1.Format == dt.Format && dt1.Code == dt.Code)
                    {
                        list.Add(m);
                        // Stopping after the first match adds each module at most once.
                        break;
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Launch module base on action
        /// </summary>
        /// <param name="sender"></param>
        private void OnLaunchModuleWithAction(object sender)
        {
            // Buttons whose Tag is not a group list are filtered out here. The string tag marks an
            // archived entry, which is never launched.
            var btn = sender as Button;

            if (btn == null)
                return;

            if (btn.Tag.ToString() == "ArchivedAction")
            {
                return;
            }

            //get all list of actions asigned to the button tag
            List<Action> alist = (List<Action>)btn.Tag;

            //take as an action the first one
            //взятие в качестве действия первый из списка
            Action act = alist[0];

            // Only the first action of the group is launched.
            LaunchAction(act);
        }

        /// <summary>
        /// Launch all modules after user edit, no matter actions have valid
        /// </summary>
        /// <param name="sender"></param>
        private void OnLaunchJournalModuleAction(object sender)
        {
            // A Tag that is not an Action gives null. LaunchAction treats null as a request to
            // open the fixed-ID module.
            var act = ((System.Windows.Controls.Button)sender).Tag as Action;
            LaunchAction(act);
        }

        /// <summary>
        /// Launch module based on action
        /// </summary>
        /// <param name="action">Editing action</param>
        private void LaunchAction(Action action)
        {
            // Each call starts a new thread that waits until no further call has arrived for one
            // second. Only the first of a burst of calls launches a module, and it uses its own
            // action, not the latest one.
            Thread newthread = new Thread(new ThreadStart(delegate()
            {
                {
                    bool lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(_resetEventLock, ref lockTaken);
                        // The first caller creates the event. Later callers find it non-null,
                        // signal it to extend the wait and exit.
                        if (_resetEvent == null)
                            _resetEvent = new System.Threading.AutoResetEvent(false);
                        else
                        {
                            _resetEvent.Set();
                            return; // nothing to do here, LaunchAction is already running
                        }
                    }
                    finally
                    {
                        if (lockTaken) System.Threading.Monitor.Exit(_resetEventLock);
                    }

                    // WaitOne returns true when another call signalled within 1000 ms, which
                    // restarts the wait. Example: calls at 0 s and 0.5 s lead to a launch at about
                    // 1.5 s.
                    do
                    {
                        //I wait here till 1 second to see if there is any further calls and grater my status is cleared.
                        _isSignelled = _resetEvent.WaitOne(1000);
                    } while (_isSignelled); //while I have been stalled let me wait for some more time.

                    lockTaken = false;
                    try
                    {
                        System.Threading.Monitor.Enter(_resetEventLock, ref lockTaken);
                        // Clearing the event under the lock lets the next burst of calls start a
                        // new worker.
                        _resetEvent = null;  //空にする。
                    }
                    finally
                    {
                        if (lockTaken) System.Threading.Monitor.Exit(_resetEventLock);
                    }

                    // Module launch and the picker dialog run through the control's Dispatcher
                    // instead of on the worker thread.
                    this.Dispatcher.InvokeIfRequired(() =>
                        {
                            try
                            {
                                // The view model is read again at launch time, because the
                                // control's DataContext may have changed since the tree was built.
                                _ViewModel = this.DataContext as BusinessSystemExternalControlsLibrary.ViewModel.SessionBrowserControlViewModel;
                                // When related actions may not be viewed, the launch is skipped
                                // and only printing from the menu remains.
                                if (_ViewModel != null && !_ViewModel.CanViewNoahRelatedActions)
                                    return; //print only case

                                if (action != null)
                                {
                                    //get the list of the modules that CANREPLACE the act.ModuleID

                                    Module module = AvaliableTest(action);
                                    if (module != null)
                                    {
                                        module.LaunchWithAction(action);
                                    }
                                    else
                                    {
                                        //Get all modules that can show ACTION's DATATYPE

                                        Modules modules = CanShowList((DataType)action.DataType);
                                        if (modules.Count == 0)
                                        {
                                            CustomMessageBox.Show(DefaultConfigurationData.GetEmbeddedResourceByName("tbCanShowModulesNotInstalled"));
                                        }
                                        else
                                        {
                                            SelectModuleViewModel selmc = new SelectModuleViewModel();
                                            // Mode 0 marks a plain launch; the print paths use 1
                                            // and 2.
                                            selmc.Init(modules, action, 0, __ViewModel.BusinessAPI.LanguageID);
                                            SelectModuleWindow msm = new SelectModuleWindow();
                                            msm.DataContext = selmc;
                                            msm.ShowDialog();
                                        }
                                    }
                                }
                                else
                                {
                                    // Энкодер
                                    // Open module ENCODER
                                    foreach (Module m in _ViewModel.BusinessAPI.Modules)
                                    {
                                        // Every module with this fixed ModuleID is launched
                                        // without an action.
                                        if (m.ModuleID == 65576)
                                        {
                                            m.LaunchWithAction(null);
                                        }
                                    }
                                }
                            }
                            catch (Privevex.Noah.Exceptions.Noah_E_Module_Already_LaunchedException)
                            {
                                int errorCode;
                                string errorCaption;
                                string errorMessage;
                                DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_Already_LaunchedException",out errorCode, out errorCaption, out errorMessage, _ViewModel.BusinessAPI.LanguageID);
                                CustomMessageBox.Show(errorMessage, errorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                            catch (Privevex.Noah.Exceptions.Noah_E_Module_OfSameType_Already_LaunchedException)
                            {
                                int errorCode;
                                string errorCaption;
                                string errorMessage;
                                DefaultConfigurationData.GetEmbeddedError("Noah_E_Module_OfSameType_Already_LaunchedException", out errorCode, out errorCaption, out errorMessage, _ViewModel.BusinessAPI.LanguageID);
                                CustomMessageBox.Show(errorMessage, errorCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                            }
                            catch (Exception ex)
                            {
                                // Other failures are only logged; the user sees no message.
                                log4net.l.log.ErrorFormat("BusinessSystemControlsLibrary.Controls.SessionBrowserControl.LaunchAction {0}", ex);
                            }
                        }, DispatcherPriority.Normal);

                }
            }
            ));
            newthread.Start();
        }

        /// <summary>
        /// OnToolTipLoaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnToolTipLoaded(object sender, RoutedEventArgs e)
        {
            // Uses e.Source because the tooltip's ItemsControl raises the event, not sender.
            var itemsControl = e.Source as ItemsControl;
            if (itemsControl != null)
            {
                var actionsForToolTip = itemsControl.ItemsSource as Actions;
                if (actionsForToolTip != null)
                {
                    // Distinct relies on Action's own equality, so repeated entries in the
                    // tooltip's collection are shown once.
                    List<Action> sortedActionList = (from item in actionsForToolTip select item).Distinct().ToList();

                    itemsControl.ItemsSource = sortedActionList;
                }
            }
        }
        #region Event Filter Methods

        /// <summary>
        /// Preview key up event filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLaunchModule_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key launches; other keys are ignored.
            if (e.Key == Key.Return)
            {
                OnLaunchModuleWithAction(sender);
            }
        }

        /// <summary>
        /// Основное событие - обрабатываем нажатие на кнопку
        /// основного интерфейса
        /// Main event - handles button press in SVP interface
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLaunchModule_MouseClick(object sender, RoutedEventArgs e)
        {
            OnLaunchModuleWithAction(sender);
        }

        /// <summary>
        /// Основное событие - обрабатываем нажатие на кнопку
        /// основного интерфейса
        /// Main event - handles button press in SVP interface
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLaunchJournalModule_MouseClick(object sender, RoutedEventArgs e)
        {
            OnLaunchJournalModuleAction(sender);
        }

        /// <summary>
        /// Preview key up event filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnLaunchJournalModule_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Only the Return key launches the journal action; other keys are ignored.
            if (e.Key == Key.Return)
            {
                OnLaunchJournalModuleAction(sender);
            }
        }

        /// <summary>
        /// Export data event filter
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWSI_Export_Clicked(object sender, RoutedEventArgs e)
        {
        }
        #endregion
    }
}
