/*
 * Hosts the server-administration page as a console plug-in: the console reads its captions, icon
 * and tab list, and selects a tab by the Guid each tab got at construction. Loading the control
 * opens a business API session, fills the client grid from the server's list of connected PCs and
 * binds the numbering radio buttons to a PNViewModel on that same session; unloading clears the
 * grid and disposes the session. The Apply handler changes the stored numbering mode only after a
 * warning, an administrator login through AdminDialogue and a role check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using PRIVEVEX.Noah.CommonUtil;
using log4net;
using log4net.Config;
using NOAHConsoleLib.Common;
using System.Drawing;
using BusinessSystemExternalControlsLibrary;
using Privevex.Noah.BusinessAPI;
using NoahSystemCS_SharedLib;
using NoahServerAdministration.ViewModel;

namespace NoahServerAdministration
{
    /// <summary>
    /// Interaction logic for NoahServerAdministrationCtrl.xaml
    /// </summary>
    public partial class NoahServerAdministrationCtrl : UserControl, IPlugin
    {
        /// <summary>
        /// Cast to the API's application-type enum and passed to Initialize when the control loads.
        /// </summary>
        private const int ServerAdminAppType = 0x2000000;

        private System.Windows.Forms.ContextMenu _pluginMenu;

        private ILog _log;
        private INOAHConsoleObject _NOAHConsoleObject;
        private int LoadCalled;
        private bool dirty;
        /// <summary>
        /// Created in the Loaded handler and disposed and set to null in Unloaded; all database
        /// calls in this control go through it.
        /// </summary>
        private BusinessAPI _businessAPI;
        /// <summary>
        /// DataContext for the numbering radio buttons, built in the Loaded handler on the same API
        /// session.
        /// </summary>
        private  PNViewModel pnvm;

        public NoahServerAdministrationCtrl()
        {
            InitializeComponent();
            InitLogging();
            // The API session lives between these two events, so each Loaded opens a new session
            // and each Unloaded ends it.
            this.Loaded += new RoutedEventHandler(NoahServerAdministrationCtrl_Loaded);
            this.Unloaded += new RoutedEventHandler(NoahServerAdministrationCtrl_Unloaded);

            //assign all tabitems a new Guid
            foreach (TabItem ti in this.TabControl_ServerAdmin.Items)
            {
                // One Guid per tab for this control instance; SubItems hands these out as ids and
                // ActivateSubItem matches them back, so each Tag must stay a Guid.
                ti.Tag = Guid.NewGuid();
            }
        }

        /// <summary>
        /// Looks for "&lt;assembly file&gt;.config" first in a fixed ConfigFiles folder under the
        /// common application data folder, then beside the assembly; e.g. for C:\X\A.dll it tries
        /// ...\ConfigFiles\A.dll.config, then C:\X\A.dll.config. If neither exists log4net is left
        /// unconfigured, but a logger is still obtained, so _log is set after the constructor
        /// either way.
        /// </summary>
        private void InitLogging()
        {
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string configFile = assemblyPath + ".config";
            string configFile2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                string.Format("PRIVEVEX{0}Noah{0}ConfigFiles{0}{1}", Path.DirectorySeparatorChar, Path.GetFileName(configFile)));

            FileInfo cfInfo = new FileInfo(configFile2);
            if (!cfInfo.Exists)
            {
                cfInfo = new FileInfo(configFile);
            }

            if (cfInfo.Exists)
            {
                // ConfigureAndWatch also reapplies the configuration whenever that file changes.
                XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), cfInfo);
            }

            _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        private void NoahServerAdministrationCtrl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null check makes a repeated Unloaded do nothing.
            if (_businessAPI != null)
            {
                // The grid is emptied before its session ends; the next Loaded fills it again from
                // a new session.
                ClearItems();
                _businessAPI.Dispose();
                _businessAPI = null;
            }
        }

        private void NoahServerAdministrationCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                _businessAPI = new Privevex.Noah.BusinessAPI.BusinessAPI();
                // Initialize must run before the calls below, which all use this session.
                _businessAPI.Initialize(null, (Privevex.Noah.BusinessAPI.NoahAppType)ServerAdminAppType);

                GetConnectedClients();
                pnvm=new PNViewModel(_businessAPI);
                // DataContext is set before updateRadioButton so the TwoWay bindings receive the
                // stored mode when the view model raises its change notifications.
                this.DataContext = pnvm;
                pnvm.updateRadioButton();

            }
            catch (Exception ex)
            {
                // Any setup failure is only shown as its message text; it is neither logged nor
                // rethrown.
                MessageBox.Show(ex.Message);
            }
        }

        #region IPlugin Members

        public INOAHConsoleObject NOAHConsoleObject
        {
            get { return _NOAHConsoleObject; }
            set { _NOAHConsoleObject = value;}
        }
        #endregion
        #region IMainPlugin Members

        public string GroupCaption
        {
            get { return Text.Get("NoahServerAdministrationRes:GroupCaption"); }
        }

        public string Caption
        {
            get { return Text.Get("NoahServerAdministrationRes:Caption"); }
        }

        public int Group
        {
            get { return 3; }
        }

        public int SubIndex
        {
            get { return 0; }
        }

        /// <summary>
        /// Builds the icon from an embedded manifest resource. It returns null when the resource is
        /// absent or loading fails, logging a failure as a warning. The finally block writes a
        /// debug "Leave" entry on every path.
        /// </summary>
        public Icon CaptionIcon
        {
            get
            {
                try
                {
                    Assembly assembly = Assembly.GetExecutingAssembly();
                    Stream stream = assembly.GetManifestResourceStream("NoahServerAdministration.Plugin.ico");
                    if (stream != null)
                    {
                        Icon retVal = new Icon(stream);
                        stream.Close();
                        return retVal;
                    }
                }
                catch (Exception ex)
                {
                    _log.Warn(ex);
                }
                finally
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Leave: {0}", MethodBase.GetCurrentMethod().Name);
                    }
                }

                return null;
            }
        }

        public bool HasTrayMenu
        {
            get { return false; }
        }

        /// <summary>
        /// Sets the item text to this plug-in's caption and copies the items of _pluginMenu into it
        /// only while it has no sub-items, so repeated calls add no duplicates; any exception is
        /// logged, not rethrown.
        /// </summary>
        public void AddTrayMenu(System.Windows.Forms.MenuItem itm)
        {
            try
            {
                itm.Text = ((IPlugin)this).Caption;
                if (itm.MenuItems.Count == 0)
                {
                    foreach (System.Windows.Forms.MenuItem subject in this._pluginMenu.MenuItems)
                    {
                        itm.MenuItems.Add(subject.CloneMenu());
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex);
            }
        }

        #endregion

        public PluginType Plugin
        {
            get { return PluginType.Settings; }
        }

        /// <summary>
        /// One SubItem per tab, in tab order, from its header text and Guid tag; an exception is
        /// logged and rethrown.
        /// </summary>
        public List<SubItem> SubItems 
        {
            get 
            {
                try
                {

                    List<SubItem> subItems = new List<SubItem>();
                    foreach (TabItem ti in this.TabControl_ServerAdmin.Items)
                    {
                        SubItem si = new SubItem(ti.Header.ToString(), (Guid)ti.Tag);
                        subItems.Add(si);
                    }
                    return subItems; 

                }
                catch (Exception ex)
                {
                    _log.Error(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Selects each tab whose Tag equals the Guid; an unknown Guid selects nothing.
        /// Guid.CompareTo(object) returns 0 only for an equal Guid and throws if the Tag is not a
        /// Guid, which is logged and rethrown.
        /// </summary>
        public void ActivateSubItem(Guid guid)
        {
            try
            {
                

                foreach (TabItem ti in this.TabControl_ServerAdmin.Items)
                {
                   
                    if (guid.CompareTo(ti.Tag) == 0)
                    {
                        this.TabControl_ServerAdmin.SelectedItem = ti;
                    }
                }



            }
            catch (Exception ex)
            {
                _log.Error(ex);
                throw;
            }
            
        }

        #region IPlugin Members


        /// <summary>
        /// Closing is never blocked, and Initialize reports success because setup happens in the
        /// Loaded handler.
        /// </summary>
        public bool CanClose()
        {
            return true;
        }

        public bool Initialize()
        {
            return true;
        }
        #endregion

        /// <summary>
        /// Any message, whatever its kind, re-reads the connected clients; the result is always
        /// null.
        /// </summary>
        public object SendMessage(PluginMsg Msg)
        {

            ClearItems();
            GetConnectedClients();
            return null;
        }


            /// <summary>
            /// Acts only when the radio selection differs from the stored mode, where true means
            /// automatic. E.g. stored automatic with Manual selected: the guard and first branch
            /// are skipped, and the second branch warns, asks for a login, validates it, requires
            /// the Administrator role and stores false. Declining the warning, a rejected login or
            /// a non-administrator role calls updateRadioButton to reset the buttons to the stored
            /// mode.
            /// </summary>
            private void button1_Click(object sender, RoutedEventArgs e)
            {
                if (pnvm.PatientNumberingAutoSelected && pnvm.getDBValue() ||
                    pnvm.PatientNumberingManuallySelected && !pnvm.getDBValue())
                {
                    return; // Gjør ingenting, du trykker på samme knapp som tidligere
                }

                // hvis du allerede har fått den til og du trykker på den Så skal den ikke kjøre 
                //  pnvm.PatientNumberingAutoSelected == true && pnvm.getDBValue = true -----> om du trykker på AutoNumber og den allerede er auto så skal den ikke gjøre noe.
                // pnvm.PatientNumbertingManuallySelected == true && pnvm.getDBValue = false ----> osv
                


                if (!pnvm.getDBValue() && pnvm.PatientNumberingAutoSelected)
                {
                    // Switching to automatic goes ahead only if the user confirms the warning.
                    if (MessageBox.Show(Text.Get("NumberingManagerRes:nmAutoNumberWarning"), Text.Get("NumberingManagerRes:nmWarning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {
                        AdminDialogue ad = new AdminDialogue();
                        // ShowDialog blocks until the window closes; OK stores the typed name and
                        // password in globalClass before setting DialogResult, so they are ready
                        // here.
                        ad.ShowDialog();

                        if (ad.DialogResult == true)
                        {

                            UserManager.UserManager userManager = new UserManager.UserManager(_businessAPI);
                            // A null user means the name and password were not accepted.
                            UserManager.User user = userManager.ValidateUser(globalClass.UserInput, globalClass.PasswordInput, true);
                            if (user != null)
                            {
                                UserManager.UserRole usrRole = userManager.GetUserRoleFromUserID(user.Id);
                                // Only the Administrator role may change the mode; any other role
                                // resets the buttons and leaves the database unchanged.
                                if (usrRole.RoleID != NoahSystemCS_SharedLib.RoleID.Administrator)
                                {
                                    MessageBox.Show(Text.Get("NumberingManagerRes:nmYouNeedAdmin"), Text.Get("NumberingManagerRes:nmInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                                    pnvm.updateRadioButton();
                                    return;
                                }
                                // true stores automatic numbering, the same value getDBValue
                                // reports for automatic.
                                pnvm.changepatientNumbering(true);
                            }
                            else
                            {
                                MessageBox.Show(Text.Get("NumberingManagerRes:nmIllegalUserPass"), Text.Get("NumberingManagerRes:nmInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                                pnvm.updateRadioButton();
                            }
                        }
                        else
                        {
                            pnvm.updateRadioButton();
                        }
                    }
                    else
                    {
                        pnvm.updateRadioButton();
                        return;
                    }
                }
                else if(pnvm.getDBValue() && pnvm.PatientNumberingManuallySelected)
                {

                    // Mirrors the automatic branch but switches to manual numbering and stores
                    // false.
                    if (MessageBox.Show(Text.Get("NumberingManagerRes:nmManualNumberWarning"), Text.Get("NumberingManagerRes:nmWarning"), MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                    {

                        AdminDialogue ad = new AdminDialogue();
                        ad.ShowDialog();

                        if (ad.DialogResult == true)
                        {


                            UserManager.UserManager userManager = new UserManager.UserManager(_businessAPI);
                            UserManager.User user = userManager.ValidateUser(globalClass.UserInput,
                                globalClass.PasswordInput, true);
                            if (user != null)
                            {
                                UserManager.UserRole usrRole = userManager.GetUserRoleFromUserID(user.Id);
                                if (usrRole.RoleID != NoahSystemCS_SharedLib.RoleID.Administrator)
                                {
                                    MessageBox.Show(Text.Get("NumberingManagerRes:nmYouNeedAdmin"), Text.Get("NumberingManagerRes:nmInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                                    pnvm.updateRadioButton();
                                    return;
                                }
                                pnvm.changepatientNumbering(false);
                            }
                            else
                            {
                                MessageBox.Show(Text.Get("NumberingManagerRes:nmIllegalUserPass"), Text.Get("NumberingManagerRes:nmInfo"), MessageBoxButton.OK, MessageBoxImage.Information);
                                pnvm.updateRadioButton();

                            }
                        }
                        else
                        {
                            pnvm.updateRadioButton();
                        }
                    }
                    else
                    {
                        pnvm.updateRadioButton();
                    }
                }
            }


            /// <summary>
            /// The grid is filled through Items rather than ItemsSource, so clearing Items empties
            /// it.
            /// </summary>
            void ClearItems()
            {
                //Thread safe way to clear items from a separate thread
                this.Dispatcher.InvokeIfRequired(delegate
                {
                    this.ClientsConnected.Items.Clear();
                }, DispatcherPriority.Normal);
            }


            /// <summary>
            /// Sends a GetPatient command with the id and joins first and last name with
            /// a space, e.g. "Ann Berg". The "as" cast yields null for no answer or another type,
            /// which returns an empty string.
            /// </summary>
            string GetPatientName(int id)
            {
                string PatientName=string.Empty;

                Noah4Patient Noah4Pat = (DatabaseCommandHandler(
                    new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatient, Data = id }) as Noah4Patient);

                if (Noah4Pat != null)
                {
                    PatientName = Noah4Pat.FirstName + " " + Noah4Pat.LastName;
                }

                return PatientName;
            }

            /// <summary>
            /// The API writes its result back into the ref argument, replacing the command, so the
            /// returned object is the answer. While no session exists it returns null, which
            /// GetPatientName turns into an empty name.
            /// </summary>
            private object DatabaseCommandHandler(Object cmd)
            {
                if (_businessAPI != null)
                {
                    Object result = cmd;
                    _businessAPI.HandleNoahDataWrapper(ref result);
                    return result;
                }
                return null;
            }

            /// <summary>
            /// For the client on this computer the name is read from the local client-connection
            /// data without connecting, not looked up by id; any exception yields an empty string.
            /// </summary>
            string GetLocalCurrentPatientName()
            {
                string PatientInformation="",strDOB = "", connectString = "", strNoahPatientName;
                int ID, PatientIndex;
                Nullable<Boolean> showError;

                try
                {
                    Privevex.Noah.ClientIF.NoahClientConnect noahClientConnect = new Privevex.Noah.ClientIF.NoahClientConnect();
                    noahClientConnect.GetNoahClientDataNoConnectCall(out ID, out strDOB, out PatientIndex, out strNoahPatientName, out PatientInformation, false, out showError);

                    return strNoahPatientName;
                }
                catch (Exception ex)
                {
                   
                }
                return string.Empty;

            }

            /// <summary>
            /// Appends one grid row per connected PC reported by the server.
            /// </summary>
            void GetConnectedClients()
            {
                List<ConnectedPcClientInfo> connectionsInfo = _businessAPI.GetListOfConnectedPcClients();
                List<ConnectedClientPc> connectedClients = new List<ConnectedClientPc>(connectionsInfo.Count);
                string currentPatientName = string.Empty;

                string thisComputer = System.Environment.MachineName;

                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Number of Clients connected: {0}", connectionsInfo.Count);
                }

                foreach (ConnectedPcClientInfo pcClientInfo in connectionsInfo)
                {
                    currentPatientName = string.Empty;
                    // A PatientId of -1 or below means no active patient, so the name stays empty.
                    // E.g. id 42 on a PC whose name matches this machine, compared
                    // case-insensitively through ToUpper, is resolved locally; id 42 on another PC
                    // is looked up by id.
                    if (pcClientInfo.PatientId > -1)
                    {
                        if (thisComputer.ToUpper() == pcClientInfo.ComputerName.ToUpper())
                        {
                            
                            currentPatientName=GetLocalCurrentPatientName();
                            
                        }
                        else
                        {
                            currentPatientName=GetPatientName(pcClientInfo.PatientId);
                        }
                    }

                    ConnectedClientPc ClientPc = new ConnectedClientPc
                    {
                        ActivePatient = currentPatientName,
                        ComputerName = pcClientInfo.ComputerName,
                        IpAddress = pcClientInfo.IpAddress,
                        ProcessId = pcClientInfo.ProcessId,
                    };


                    connectedClients.Add(ClientPc);


                    // Rows are added through the dispatcher so the grid only changes on its UI
                    // thread.
                    this.Dispatcher.InvokeIfRequired(delegate
                    {
                        ClientsConnected.Items.Add(ClientPc);
                    }, DispatcherPriority.Normal);
                }

            }

            
    }
}
