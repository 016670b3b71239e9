/*
 * Configures the Windows recovery actions of one named service on the local machine through the
 * Service Control Manager API. A caller sets ServiceName and the three failure action and delay
 * properties, then calls SetRecovryActions. That method opens the manager and the service, packs
 * the three steps into an unmanaged array of SC_ACTION entries, and passes it inside a
 * SERVICE_FAILURE_ACTIONS block to ChangeServiceConfig2. Errors are written to the log through
 * log4net rather than thrown to the caller. The finally block releases the unmanaged buffer and
 * both handles whenever they were obtained.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace NoahCfgDatabaseInterface
{
    public class NoahCfgSetRecoveryActions
    {
        #region Api Declarations

        /// <summary>
        /// Mirrors the native structure field for field in sequential layout. The two strings are
        /// marshalled as wide character pointers, and lpsaActions points at an unmanaged block of
        /// SC_ACTION entries that the caller builds itself.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpRebootMsg;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }
        /// <summary>
        /// One native recovery entry of eight bytes: a four-byte action type followed by a
        /// four-byte delay. SetRecovryActions writes this layout directly as int pairs instead of
        /// marshalling instances of this class.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class SC_ACTION
        {
            public int type;
            public uint dwDelay;
        }
    
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManager")]
        public static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, int dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenService")]
        public static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, int dwDesiredAccess);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a false return.
        /// The C# method name differs from the native entry point it binds to.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2", SetLastError = true)]
        public static extern bool ChangeServiceFailureActions(IntPtr hService, int dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_FAILURE_ACTIONS lpInfo);

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
        private static extern bool CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "QueryServiceConfig2W", SetLastError = true)]
        public static extern bool QueryServiceConfig2(IntPtr hService, uint dwInfoLevel, IntPtr buffer, uint cbBufSize, out uint pcbBytesNeeded);

        [DllImport("kernel32.dll", EntryPoint = "GetLastError")]
        public static extern int GetLastError();

        //Flags
        //For OpenSCManager 
        private const int SERVICE_ALL_ACCESS = 0xF01FF;
        private const int SC_MANAGER_ALL_ACCESS = 0xF003F;

        //for ChangeServiceConfig
        private const int SERVICE_CONFIG_DESCRIPTION = 0x1;
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 0x2;

        // No change in the service type, load order tag, 
        // error control, or binary file name
        private const int SERVICE_NO_CHANGE = -1;
        private const int ERROR_ACCESS_DENIED = 5;
        #endregion

        /// <summary>
        /// Returns silently when either handle cannot be opened. Failures from the configuration
        /// call are thrown inside the try and end up only in the log.
        /// </summary>
        public void SetRecovryActions()
        {
           
            IntPtr hSCManager = IntPtr.Zero;
            IntPtr hService = IntPtr.Zero;
            IntPtr lpsaActions = IntPtr.Zero;
            bool success = false;
            int error;

            try
            {
                // Null machine and database names select the local machine's active service
                // database.
                hSCManager = OpenSCManager(null, null,
                                          SC_MANAGER_ALL_ACCESS);

                if (hSCManager == IntPtr.Zero)
                {
                    // Failed to open the service control manager
                    return;
                }

                hService = OpenService(hSCManager, ServiceName,
                                      SERVICE_ALL_ACCESS);

                if (hService == IntPtr.Zero)
                {
                    // Failed to open service.
                    return;
                }

                // Order matters: the service control manager applies the first entry to the first
                // failure, the second entry to the second failure, and the last entry to every
                // later failure.
                List<FailureAction> FailureActionsList = new List<FailureAction>();

                FailureActionsList.Add(new FailureAction(this.FirstFailure, this.FirstFailureDelay));
                FailureActionsList.Add(new FailureAction(this.SecondFailure, this.SecondFailureDelay));
                FailureActionsList.Add(new FailureAction(this.SubsequentFailure, this.SubsequentFailureDelay));
                int NumberOfFailureActions = FailureActionsList.Count;

                //SC_ACTION each contain two variables 
                int[] Actions = new int[NumberOfFailureActions * 2];

                // Each pass writes the type and then the delay, advancing idx by two. With the
                // default delays the array becomes [(int)FirstFailure, 60000, (int)SecondFailure,
                // 120000, (int)SubsequentFailure, 0].
                int idx = 0;

                foreach (FailureAction failureAction in FailureActionsList)
                {
                    Actions[idx] = (int)failureAction.Type;
                    Actions[++idx] = failureAction.Delay;
                    idx++;
                }

                // Each entry takes eight bytes, so three entries take 24 bytes. Marshal.Copy
                // counts in ints, which is why it copies six elements.
                lpsaActions = Marshal.AllocHGlobal(NumberOfFailureActions * 8);
                Marshal.Copy(Actions, 0, lpsaActions,NumberOfFailureActions * 2);

                SERVICE_FAILURE_ACTIONS FailureActions = new SERVICE_FAILURE_ACTIONS();

                // Fixed at three, which equals the three entries added above. The native call
                // reads this many entries from lpsaActions.
                FailureActions.cActions = 3;
                // A reset period of zero seconds. The null reboot message and command leave those
                // two settings unchanged.
                FailureActions.dwResetPeriod = 0;
                FailureActions.lpCommand = null;

                FailureActions.lpRebootMsg = null;

                FailureActions.lpsaActions = lpsaActions;

                success = ChangeServiceFailureActions(hService, SERVICE_CONFIG_FAILURE_ACTIONS, ref FailureActions);


                // Access denied gets its own message, and any other code is reported with its
                // number. Both throws are caught by the catch block below and logged.
                if (!success)
                {
                    error = Marshal.GetLastWin32Error();
                    if (error != ERROR_ACCESS_DENIED)
                    {
                        throw new Exception("Failed to set Failure Actions, error " + error);
                    }
                    if (error == ERROR_ACCESS_DENIED)
                    {
                        throw new Exception("Access Denied while setting Failure Actions");

                    }
                   
                }
                // Freed here and zeroed so that the finally block does not free the same buffer a
                // second time.
                Marshal.FreeHGlobal(lpsaActions);
                lpsaActions = IntPtr.Zero;
               
            }
            catch (Exception ex)
            {
				// The logger is looked up in the repository of the executing assembly and keyed by
				// this type.
				log4net.ILog iLog = log4net.LogManager.GetLogger(log4net.Core.LoggerManager.GetRepository(System.Reflection.Assembly.GetExecutingAssembly()).Name, typeof(NoahCfgSetRecoveryActions));
				iLog.ErrorFormat("NoahCfgSetRecoveryActions::SetRecovryActions: {0}", ex); 
            }
            finally
            {
                if (lpsaActions != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(lpsaActions);
                    lpsaActions = IntPtr.Zero;
                }
                if (hService != IntPtr.Zero)
                {
                    CloseServiceHandle(hService);
                }
                if (hSCManager != IntPtr.Zero)
                {
                    CloseServiceHandle(hSCManager);
                }
 			}
        }

        public RecoverAction FirstFailure { get; set; }
        /// <summary>
        /// Delays are in milliseconds: 60000 is one minute and 120000 is two minutes.
        /// SubsequentFailureDelay defaults to zero, so the last action runs without waiting.
        /// </summary>
        public int FirstFailureDelay { get; set; } = 60000;
        public RecoverAction SecondFailure { get; set; }
        public int SecondFailureDelay { get; set; } = 120000;
        public RecoverAction SubsequentFailure { get; set; }
        public int SubsequentFailureDelay { get; set; }
        /// <summary>
        /// The service to configure, passed to OpenService. It must be set before SetRecovryActions
        /// is called.
        /// </summary>
        public string ServiceName { get; set; }

        public NoahCfgSetRecoveryActions()
        {
            
        }

    }
}
