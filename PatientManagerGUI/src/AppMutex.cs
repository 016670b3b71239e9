/*
 * Keeps the tool to one running instance with a system-wide named mutex and connects it to the
 * business server. Start takes the mutex without waiting and reads how the process was launched.
 * It then registers a connect-request callback with Noah pre-initialization and runs Initialize.
 * Initialize creates the shared patient manager, callback object and business server in App, and
 * applies the calling module's style. It also loads all user names into the patient manager.
 * Cleanup undoes the pre-initialization and releases and closes the mutex. It runs on failure
 * inside Start and again through Dispose at exit.
 */
using Privevex.Noah.BusinessAPI;
using BusinessSystemExternalControlsLibrary.Implementation;

using log4net;
using System;
using System.Threading;

namespace PatientManagerGUI
{
    public class AppMutex
    {
        /// <summary>
        /// The Global prefix puts the name in the machine-wide namespace, so instances in different
        /// user sessions see the same mutex.
        /// </summary>
        public const string PatientManagerGUIMutexName = @"Global\PRIVEVEXPatientManagerGUIMutex";

        private Mutex mutex;
        /// <summary>
        /// Set only after WaitOne succeeds; ReleaseMutex may be called only by the owner, so
        /// Cleanup releases only when this is true.
        /// </summary>
        private bool _locked;

        /// <summary>
        /// Null unless LaunchInfo reports a starting module, in which case that module's style is
        /// looked up.
        /// </summary>
        private int? _moduleID;

        private BusinessSystemExternalControlsLibrary.Implementation.BusinessSystemSettings _businessSystemSettings;
        public AppMutex(BusinessSystemExternalControlsLibrary.Implementation.BusinessSystemSettings businessSystemSettings)
        {
            try
            {
                _businessSystemSettings = businessSystemSettings;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }

        /// <summary>
        /// Returns false if Start already created a mutex or another process owns it, and true once
        /// initialization has finished. On any exception it cleans up and rethrows.
        /// </summary>
        public bool Start(string[] args)
        {
            if (mutex == null)
            {
                try
                {
                    mutex = new Mutex(false, PatientManagerGUIMutexName);
                    // A timeout of zero checks ownership and returns at once instead of blocking.
                    if (!mutex.WaitOne(0))
                    {
                        // The mutex object is kept, so Cleanup later closes it without releasing,
                        // since _locked is still false.
                        return false;
                    }

                    _locked = true;

                    LaunchInfo launchInfo = new LaunchInfo();

                    // App and BSCallBackImp read this flag to choose between desktop and callback
                    // behavior.
                    GlobalAppSettings.IsLaunchedFromNoah = launchInfo.StartedFromNoah;
                    _moduleID = launchInfo.StartedFromModuleID;

                    // The init code require the business API to exist
                    PreInitialize();

                    Initialize();

                    return true;
                }
                catch (Exception ex)
                {
                    // Releasing the mutex before rethrowing lets a later instance start.
                    Cleanup();
                    log.Debug(ex.Message);
                    log.ErrorFormat("Start: Exception caught:{0}", ex.Message);
                    throw;
                }
            }
            return false;
        }

        public void Dispose()
        {
            Cleanup();
        }

        private void Cleanup()
        {
            try
            {
                // Runs even when Start never succeeded; errors are logged and the mutex is still
                // handled.
                Privevex.Noah.BusinessAPI.NoahPreInit.PreUninit();
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }

            if (mutex == null)
            {
                return;
            }

            if (_locked)
            {
                mutex.ReleaseMutex();
                _locked = false;
            }

            mutex.Close();
            // Clearing the field makes a second Cleanup skip the mutex steps.
            mutex = null;
        }

        private void PreInitialize()
        {
            try
            {
                log.DebugFormat("PatientManagerGUI.App.PreInitialize() called");
                // Registers ConnectRequestCallback as the connect-request delegate.
                Privevex.Noah.BusinessAPI.NoahPreInit.PreInit(new RequestBSConnectNC(ConnectRequestCallback));
            }
            catch (Exception ex)
            {
                log.ErrorFormat("PatientManagerGUI.App.PreInitialize() ex:{0}", ex);
                throw;
            }
        }

        private bool ConnectRequestCallback()
        {
            log.ErrorFormat("PatientManagerGUI.App.ConnectRequestCallback() - Noah connect callback called");
            // The null checks in Initialize make this call do nothing if the objects already
            // exist.
            Initialize();
            return true;
        }

        private void Initialize()
        {
            try
            {
                // Each object is created only if it is missing, so Initialize can run from both
                // Start and the connect callback without creating a second server.
                if (App._patientManager == null)
                {
                    App._patientManager = new PatientManagerServer.PatientManager();
                    App._bsCallback = new BSCallBackImp(App._patientManager);
                }

                if (App._businessServer == null)
                {
                    App._businessServer = new Privevex.Noah.BusinessAPI.BusinessAPI();
                    string urlServerName = string.Empty;
                    int? urlPortNo = null;
                    ServerProfile lastUsedServerProfile = _businessSystemSettings.GetLastUsedProfile();
                    if (lastUsedServerProfile != null)
                    {
                        urlServerName = lastUsedServerProfile.ServerName;
                        // A blank port becomes null; "8080" becomes 8080. A non-numeric port
                        // throws FormatException, which reaches the outer catch and is rethrown.
                        // With no saved profile, the server name stays empty and the port null.
                        urlPortNo = string.IsNullOrWhiteSpace(lastUsedServerProfile.PortNo) ? ((int?)null) : Convert.ToInt32(lastUsedServerProfile.PortNo);
                    }

                    try
                    {
                        // A failure here is logged, the server is cleared so a later call can
                        // create it again, and the exception is rethrown.
                        App._businessServer.Initialize(urlServerName, urlPortNo, App._bsCallback, App.AppType);
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("PatientManagerGUI.App::Initialize() " + ex);
                        App._businessServer.Dispose();
                        App._businessServer = null;
                        throw;
                    }
                    Modules modules = App._businessServer.Modules;

                    Module srcModule = null;
                    if (_moduleID != null)
                    {
                        // Linear search for the module that launched this tool; when found, its
                        // style is written into App.StyleProperties.
                        foreach (Module module in modules)
                        {
                            if (module.ModuleID == _moduleID)
                            {
                                srcModule = module;
                                break;
                            }
                        }

                        if (srcModule != null)
                        {
                            CommonControlsLibrary.Implementation.ModuleStyleReader moduleStyleReader = new CommonControlsLibrary.Implementation.ModuleStyleReader();
                            moduleStyleReader.ReadStyle(srcModule, App.StyleProperties);
                        }
                    }


                    UserManager.UserManager _userManager = new UserManager.UserManager(App._businessServer);

                    {
                        var allUsers = _userManager.GetAllUserNames();
                        // The patient manager is initialized with the server and the names of all
                        // users.
                        App._patientManager.Init(App._businessServer, allUsers);
                    }

                }

            }
            catch (Exception ex)
            {
                log.ErrorFormat("PatientManagerGUI.App::Initialize() " + ex);
                // Rethrown so that Start's catch releases the mutex.
                throw;
            }
        }
    }
}
