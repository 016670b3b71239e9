/*
 * Declares an empty view model with only a parameterless constructor, which adds nothing beyond
 * ViewModelBase.
 */
using BusinessSystemExternalControlsLibrary;
using UserManager;
using NoahSystemCS_SharedLib;
using PRIVEVEX.Noah.CommonUtil;
using System.Windows;
using log4net;
using System.Security.Principal;
using System.Windows.Ink;
using System.Windows.Interop;


namespace Privevex.Noah.UserAdministration.ViewModel
{
    public class NoahUser : ViewModelBase
    {
        public NoahUser()
        {
        }
    }
}
