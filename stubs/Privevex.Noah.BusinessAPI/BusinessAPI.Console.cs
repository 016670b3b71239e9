// Stand-in for the product's client API of the business server (Privevex.Noah.BusinessAPI): the main
// program's server location, its notifications to the other clients, and its requests to the Noah
// console (the host of the administration plug-ins, not in the files: a request is written to the log).
namespace Privevex.Noah.BusinessAPI
{
    using NoahSystemCS_SharedLib;

    public partial class BusinessAPI
    {
        private string _serverLocation;

        /// <summary>The plug-in of the Noah console that a request asks it to show.</summary>
        public enum NoahConsoleAction
        {
            ShowDatabasePlugin,
            ShowLicensePlugin,
            ShowMessagesPlugin
        }

        /// <summary>The icon the Noah console shows with a request.</summary>
        public enum NoahConsoleActionIcon
        {
            None
        }

        /// <summary>The server this client connects to (the name given to Initialize); localhost before that.</summary>
        public string ServerLocation
        {
            get { return _serverLocation ?? "localhost"; }
            private set { _serverLocation = value; }
        }

        /// <summary>
        /// Hands the notification to the server, which sends it to every client: each gets it as a
        /// GPDP_SENDEVENT event carrying the notification.
        /// </summary>
        public void SendNotification(Noah4Notification notification)
        {
            object command = new Noah4SystemCommand { Command = Noah4SystemCommandEnum.SendNotificationToAll, Data = notification };
            HandleNoahDataWrapper(ref command);
        }

        /// <summary>Asks the Noah console to show one of its plug-ins.</summary>
        public void NoahConsoleActionRequest(NoahConsoleAction action, NoahConsoleActionIcon icon, string text, int value)
        {
            log4net.log.InfoFormat("Noah console request {0} ({1}, '{2}', {3})", action, icon, text, value);
        }
    }
}
