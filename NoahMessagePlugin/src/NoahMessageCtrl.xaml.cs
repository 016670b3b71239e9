/*
 * Hosts the message list as a console plugin. The constructor sets up log4net and hooks Loaded and
 * Unloaded, so the real setup happens in Init each time the control is loaded, and teardown
 * happens in UnInit on unload or when the host calls CanClose. Init creates and initializes a
 * BusinessAPI, sets the text language from it and checks the current user. On success the data
 * context becomes a view model that loads messages through that API; otherwise, or on any
 * exception, it becomes an empty view model with its drop-downs disabled. The IPlugin members
 * mostly return fixed values or localized captions looked up under the NoahMessageRes prefix.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using BusinessSystemExternalControlsLibrary.Controls;
using Privevex.Noah.BusinessAPI;
using PRIVEVEX.Noah.CommonUtil;
using log4net;
using log4net.Config;
using NOAHConsoleLib.Common;
using NoahMessagePlugin.ViewModel;
using UserManager;
using BasePlugin = System.Windows.Controls.UserControl;
using Timer = System.Threading.Timer;


namespace NoahMessagePlugin
{
    /// <summary>
    /// Interaction logic for NoahMessageCtrl.xaml
    /// </summary>
    public partial class NoahMessageCtrl : IPlugin
    {
        /// <summary>
        /// Created by InitLog in the constructor, so it exists before any IPlugin member logs
        /// through it.
        /// </summary>
        private ILog _log;
        private INOAHConsoleObject _NOAHConsoleObject;

        /// <summary>
        /// Source of the items that AddTrayMenu clones into the host's tray menu.
        /// </summary>
        private System.Windows.Forms.ContextMenu _pluginMenu;
        private System.Windows.Forms.MenuItem _mnuItem1;

        private BusinessAPI _businessAPI;
        private NoahMessageViewModel viewModel;
        /// <summary>
        /// Filled through the out parameter of SetCurrentUserUM in Init.
        /// </summary>
        private UserRole _userRole;

        public NoahMessageCtrl()
        {
            InitializeComponent();
            InitLog();

            Loaded += NoahMessageCtrl_Loaded;
            Unloaded += NoahMessageCtrl_Unloaded;
        }

        private void InitLog()
        {
            //log4net
            string myFileInfo = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";

            string path = System.IO.Path.Combine(
                Environment.GetFolderPath(
                   Environment.SpecialFolder.CommonApplicationData),
                   string.Format(@"PRIVEVEX{0}Noah{0}ConfigFiles{0}{1}",
                       System.IO.Path.DirectorySeparatorChar,
           System.IO.Path.GetFileName(myFileInfo)));

            FileInfo fileConfig = new FileInfo(path);

            // The shared config file takes priority, and the file beside the assembly is used only
            // when the shared one is missing.
            if (!fileConfig.Exists)
            {
                fileConfig = new FileInfo(myFileInfo);
            }

            // When neither file exists, log4net stays unconfigured, but a logger is still obtained
            // below, so later _log calls work without a null check; ConfigureAndWatch reloads the
            // settings whenever the file changes.
            if (fileConfig.Exists)
            {
                XmlConfigurator.ConfigureAndWatch(LogManager.GetRepository(), fileConfig);
            }

            // DeclaringType names the logger after this class.
            _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }

        #region IPlugin Members

        public System.Drawing.Icon CaptionIcon
        {
            get
            {
                try
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }

                    Assembly myAssembly = Assembly.GetExecutingAssembly();

                    // The embedded stream is fetched twice: once to test that the resource exists
                    // and once to build the Icon. A missing resource or any failure gives null, so
                    // the host gets no icon rather than an exception.
                    return myAssembly.GetManifestResourceStream("NoahMessagePlugin.Plugin.ico") != null
                        ? new System.Drawing.Icon(myAssembly.GetManifestResourceStream("NoahMessagePlugin.Plugin.ico"))
                        : null;
                }
                catch (Exception exp)
                {
                    _log.Warn(exp);
                    return null;
                }
                finally
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
        }

        public string Caption
        {
            get
            {
                return GetText("txtCaption");
            }
        }

        public int SubIndex
        {
            get
            {
                return (0);
            }
        }

        public bool HasTrayMenu
        {
            get
            {
                return (false);
            }
        }

        /// <summary>
        /// Releases the BusinessAPI before agreeing to close, and closing is never refused.
        /// </summary>
        public bool CanClose()
        {
            UnInit();
            return (true);
        }

        public INOAHConsoleObject NOAHConsoleObject
        {
            get
            {
                return (_NOAHConsoleObject);
            }
            set
            {
                _NOAHConsoleObject = value;
            }
        }

        public string GroupCaption
        {
            get
            {
                return GetText("txtGroupCaption");
            }
        }

        public void AddTrayMenu(System.Windows.Forms.MenuItem itm)
        {
            try
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }

                itm.Text = Caption;
                // Items are added only to an empty submenu, so repeated calls do not duplicate
                // entries. A WinForms MenuItem can have only one parent, so clones are added and
                // the originals stay in _pluginMenu.
                if (itm.MenuItems.Count == 0)
                {
                    foreach (System.Windows.Forms.MenuItem menuItem in _pluginMenu.MenuItems)
                    {
                        itm.MenuItems.Add(menuItem.CloneMenu());
                    }
                }
            }
            catch (Exception exp)
            {
                // Failures are logged and swallowed, so the host's tray menu setup continues.
                _log.Error(exp);
            }
            finally
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        public int Group
        {
            get
            {
                return (2);
            }
        }

        public System.Collections.Generic.List<SubItem> SubItems
        {
            get
            {
                try
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }

                    // Returns a new empty list on each call, so the host gets no sub items from
                    // this plugin.
                    System.Collections.Generic.List<SubItem> lstSubItems = new System.Collections.Generic.List<SubItem>();
                    return lstSubItems;
                }
                catch (Exception exp)
                {
                    _log.Error(exp);
                    throw exp;
                }
                finally
                {
                    if (_log.IsDebugEnabled)
                    {
                        _log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                    }
                }
            }
        }

        public void ActivateSubItem(Guid guid)
        {
            try
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }

                // Only traces the requested id; nothing is activated.
                System.Diagnostics.Trace.WriteLine("ActivateSubItem(" + guid.ToString() + ")");
            }
            catch (Exception exp)
            {
                _log.Error(exp);
                throw exp;
            }
            finally
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        /// <summary>
        /// Returns true without doing any work; the connection setup happens in Init when the
        /// control raises Loaded.
        /// </summary>
        public bool Initialize()
        {
            return (true);
        }

        public PluginType Plugin
        {
            get
            {
                return (PluginType.BUSINESS); ;
            }
        }

        /// <summary>
        /// Every message from the host is ignored and answered with null.
        /// </summary>
        public object SendMessage(PluginMsg Msg)
        {
            return (null);
        }

        #endregion

        void PluginMenu_Popup(object sender, EventArgs e)
        {
        }

        private void mnuItem1_Click(object sender, EventArgs e)
        {
            try
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Enter: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
               
                CustomMessageBox.Show("Not implemented.", "", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
            catch (Exception exp)
            {
                _log.Error(exp);
                throw exp;
            }
            finally
            {
                if (_log.IsDebugEnabled)
                {
                    _log.DebugFormat("Leave: {0}", System.Reflection.MethodBase.GetCurrentMethod().Name);
                }
            }
        }

        private void UnInit()
        {
            // The view model is dropped only together with disposing the API it was built on.
            if (_businessAPI != null)
            {
                _businessAPI.Dispose();
                viewModel = null;
            }
        }

        private string GetText(string ResID)
        {
            // Prefixes the resource file name, so "txtCaption" is looked up as
            // "NoahMessageRes:txtCaption" in the language set by Init.
            return Text.Get("NoahMessageRes:" + ResID);
        }

        private void Init()
        {
            try
            {
                _businessAPI = new BusinessAPI();
                // Must run before LanguageID is read and before the user manager and view model
                // use the API.
                _businessAPI.Initialize(null, NoahAppType.NoahMessagePlugin);
                // Sets the language for all later Text lookups, including the captions and the
                // view model's message texts.
                Text.SetLanguage(_businessAPI.LanguageID);
                
                UserManager.UserManager um = new UserManager.UserManager(_businessAPI);
                // SetCurrentUserUM reports whether a current user could be set and returns the
                // role through _userRole; messages are loaded only when it succeeds.
                if (um.SetCurrentUserUM(out _userRole))
                {
                    viewModel = new NoahMessageViewModel(_businessAPI);
                    this.DataContext = viewModel;

                }
                else
                {
                    // Without a user, the parameterless view model holds no API and no data, and
                    // NoDataInView turns its drop-downs off.
                    viewModel = new NoahMessageViewModel();
                    this.DataContext = viewModel;
                    NoDataInView();
                }
            }
            catch (Exception e)
            {
                // Any failure while connecting ends in the same empty, disabled view as a failed
                // user check, but only after the user has seen the error.
                l.log.ErrorFormat("NoahMessageCtrl.Init: Exception caught: {0}", e.ToString());
                ShowErrorMsg("PluginFailedToConnectToNoah");
                viewModel = new NoahMessageViewModel();
                this.DataContext = viewModel;
                NoDataInView();
            }
        }

        void NoahMessageCtrl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Runs on every Loaded event, so a control that is unloaded and loaded again builds a
            // new BusinessAPI and a new view model.
            Init();
        }

        void NoahMessageCtrl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            UnInit();
        }

        void NoDataInView()
        {
            // The EnableDropDown setter always raises a change notification, so bound drop-downs
            // turn off even if the flag was already false.
            viewModel.EnableDropDown = false;
        }

        public void ShowErrorMsg(string ResID)
        {
            int num;
            string title, message;
            // GetError fills in the error number, title and message for the given resource id.
            Text.GetError(ResID, out num, out title, out message, Privevex.Noah.EQATECLog.EQATECLog.Noah4ErrorLog);
            // Example: number 5 with title T and message M shows "5: T", then a blank line, then
            // M, under the plugin caption.
            CustomMessageBox.Show(
                string.Format("{0}: {1} \r\n\r\n{2}", num, title, message),
                GetText("txtCaption"),
                System.Windows.MessageBoxButton.OK,
                System.Windows.MessageBoxImage.Hand);
        }
    }
}
