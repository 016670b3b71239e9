using System;
using NoahSystemCS_SharedLib;
using Privevex.Noah.BusinessAPI;
using Privevex.Noah.UserAdministration.ViewModel;

namespace Examples
{
    /// <summary>
    /// 020: an administrator's user administration on the in-process business server. It begins
    /// behind the login (whose licence check the stand-in refuses): the administrator is added and
    /// set as the current user directly.
    /// </summary>
    public static class UserAdministrationExample
    {
        public static void Run()
        {
            BusinessAPI api = new BusinessAPI();
            UserManager.UserManager userManager = new UserManager.UserManager(api);
            userManager.PutUser(new UserManager.User { Initials = "AD", UserName = "admin", Name = "Administrator", Password = "Admin123", UserActive = true, CreateDate = DateTime.Now, LastChangedPswd = DateTime.Now, Role = userManager.GetUserRole(RoleID.Administrator) });
            api.SetCurrentUserID(userManager.ValidateUser("AD", "Admin123", true).Id);

            AdminCtrlViewModel administration = new AdminCtrlViewModel(api);
            Console.WriteLine("users: " + administration.Users.Count + ", level 2 rights: " + userManager.GetUserRoles()[2].Rights);
            administration.DeleteData2 = true;
            administration.OkCommand.Execute(null);
            Console.WriteLine("after OK, level 2 rights: " + userManager.GetUserRoles()[2].Rights);
        }
    }
}
