// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the Noah
// programs registered with the server, and how the Noah client started a program. The Noah client,
// which launches the registered programs and asks them to connect, is a host program not in the
// files: nothing here starts a program through it, so a LaunchInfo tells a start from the desktop
// and NoahPreInit keeps no connect request (none is ever made).
namespace Privevex.Noah.BusinessAPI
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>The Noah client asks the program to connect to the business server; true when it did.</summary>
    public delegate bool RequestBSConnectNC();

    /// <summary>A program registered with the business server.</summary>
    public class NoahApp
    {
        public string CompanyName { get; set; }
        public string AppName { get; set; }
        public NoahAppType AppType { get; set; }

        /// <summary>The program the Noah client starts for its type.</summary>
        public bool Preferred { get; set; }
    }

    /// <summary>How the Noah client started this process.</summary>
    public class LaunchInfo
    {
        /// <summary>True when the Noah client started the process, false for a start from the desktop.</summary>
        public bool StartedFromNoah { get; private set; }

        /// <summary>The module that had the Noah client start the process; null when none did.</summary>
        public int? StartedFromModuleID { get; private set; }
    }

    /// <summary>What a program sets up before it connects to the business server.</summary>
    public static class NoahPreInit
    {
        /// <summary>Takes the callback through which the Noah client asks the program to connect; no Noah client runs here to call it.</summary>
        public static void PreInit(RequestBSConnectNC connectRequest)
        {
        }

        /// <summary>Ends what PreInit set up (nothing here).</summary>
        public static void PreUninit()
        {
        }
    }

    public partial class NoahServer
    {
        public readonly List<NoahApp> Apps = new List<NoahApp>();
    }

    public partial class BusinessAPI
    {
        /// <summary>
        /// Registers the program (again, if it is registered already) and makes it the preferred
        /// program of its type; with onlySetIfNoPreferredApp only when that type has none yet.
        /// </summary>
        public static bool RegisterNoahApp(string companyName, string appName, NoahAppType appType, string exeFullPath, string exeStartIn, string cmdLineArgs, bool modulesCanSetPatient, bool onlySetIfNoPreferredApp)
        {
            List<NoahApp> apps = NoahServer.Instance.Apps;
            lock (NoahServer.Instance)
            {
                apps.RemoveAll(a => a.CompanyName == companyName && a.AppName == appName);
                NoahApp app = new NoahApp { CompanyName = companyName, AppName = appName, AppType = appType };
                if (!onlySetIfNoPreferredApp || !apps.Any(a => a.AppType == appType && a.Preferred))
                {
                    apps.Where(a => a.AppType == appType).ToList().ForEach(a => a.Preferred = false);
                    app.Preferred = true;
                }
                apps.Add(app);
                return true;
            }
        }

        /// <summary>Removes the program's registration; false when it is not registered.</summary>
        public static bool UnregisterNoahApp(string companyName, string appName)
        {
            lock (NoahServer.Instance)
            {
                return NoahServer.Instance.Apps.RemoveAll(a => a.CompanyName == companyName && a.AppName == appName) > 0;
            }
        }
    }
}
