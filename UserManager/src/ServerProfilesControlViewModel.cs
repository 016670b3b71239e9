using System.Collections.Generic;
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;

namespace UserManager
{
    /// <summary>
    /// The server profiles of this client, from its business system settings, for the server
    /// profile editor.
    /// </summary>
    public class ServerProfilesControlViewModel : ViewModelBase
    {
        public ServerProfilesControlViewModel()
        {
            ServerProfiles = new BusinessSystemSettings().GetServerProfiles();
        }

        public List<ServerProfile> ServerProfiles { get; private set; }
    }
}
