using System.Linq;

namespace BusinessSystemExternalControlsLibrary.Implementation
{
    /// <summary>
    /// Wrapper for object containing the Server Profile object loaded from XML file.
    /// </summary>
    public class ServerProfile
    {
        public ServerProfile()
        {

        }
        /// <summary>
        /// Gets the profile name.
        /// </summary>
        /// <value>The profile name.</value>
        public string ProfileName { get; set; }
        /// <summary>
        /// Gets the name of the server.
        /// </summary>
        /// <value>The name of the server.</value>
        public string ServerName { get; set; }
        /// <summary>
        /// Gets the port no.
        /// </summary>
        /// <value>The port no.</value>
        public string PortNo { get; set; }
        /// <summary>
        /// Gets a value indicating whether [is last used profile].
        /// </summary>
        /// <value><c>true</c> if [is last used profile]; otherwise, <c>false</c>.</value>
        public bool IsLastUsedProfile { get; set; }
        public bool IsLoginSystemEnabled {get; set;}

    }
}
