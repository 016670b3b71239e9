/*
 * Holds one server name in a static field shared by the whole process. It is null until something
 * sets it, and each set replaces the previous value with no locking.
 */
namespace CommonControlsLibrary
{
    /// <summary>
    /// This class provides the static property ServerName used to store the BA server name
    /// On of the steps in the BA login process, after the BA server have been resolved, the 
    /// BA server name is set through this property and accessed globally throughout the application
    /// </summary>
    public class ServerProperty
    {
        private static string _serverName;

        public static string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }
    }
}
