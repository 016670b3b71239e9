// Stand-in for the business server: its user commands. Users, roles and the login system's
// settings live in the server's store. A password is kept only as the server hash (016
// PasswordHash) of its client hash, and a login is checked against that hash.
namespace Privevex.Noah.BusinessAPI
{
    using System.Collections.Generic;
    using System.Linq;
    using NoahSystemCS_SharedLib;

    public partial class NoahServer
    {
        partial void AddUserCommands()
        {
            Add(Noah4SystemCommandEnum.ValidateUser, data => ValidateUser((Noah4ValidateUser)data));
            Add(Noah4SystemCommandEnum.GetUsers, data => Users.Select(CopyOf).ToArray());
            Add(Noah4SystemCommandEnum.GetUser, data => Users.Where(u => u.ID == (int)data).Select(CopyOf).FirstOrDefault());
            Add(Noah4SystemCommandEnum.GetUserIdFromUserInitials, data => Users.Where(u => u.Initials == (string)data).Select(u => u.ID).FirstOrDefault());
            Add(Noah4SystemCommandEnum.PutUser, data => PutUser((Noah4User)data));
            Add(Noah4SystemCommandEnum.GetRoles, data => StoredRoles().OrderBy(r => r.RoleID).Select(CopyOf).ToArray());
            Add(Noah4SystemCommandEnum.GetDefaultRoles, data => Util.DefaultUserRoles.Select(CopyOf).ToArray());
            Add(Noah4SystemCommandEnum.PutRole, data => { Noah4UserRole role = (Noah4UserRole)data; return Put(StoredRoles(), role, r => r.RoleID == role.RoleID); });
            Add(Noah4SystemCommandEnum.GetLoginSystemInf, data => CopyOf(LoginSystemInf));
            Add(Noah4SystemCommandEnum.SetLoginSystemInf, data => LoginSystemInf = CopyOf((Noah4LoginSystemInf)data));
        }

        /// <summary>
        /// The active user with these initials; with ValidatePassword set, only when the client
        /// hash of the password matches the stored server hash. Null when refused.
        /// </summary>
        private Noah4User ValidateUser(Noah4ValidateUser login)
        {
            Noah4User user = Users.FirstOrDefault(u => u.UserActive && u.Initials == login.UserName);
            if (user == null || (login.ValidatePassword && !PasswordHash.ValidatePassword(login.PasswordClientHash, user.Password)))
            {
                return null;
            }
            return CopyOf(user);
        }

        /// <summary>
        /// Adds a user (an id not in the store gets a new one) or replaces the stored one. A null
        /// password, or the stored hash sent back, keeps the stored password; any other is hashed.
        /// </summary>
        private int PutUser(Noah4User user)
        {
            Noah4User stored = CopyOf(user);
            int index = Users.FindIndex(u => u.ID == user.ID);
            if (index >= 0 && (user.Password == null || user.Password == Users[index].Password))
            {
                stored.Password = Users[index].Password;
            }
            else
            {
                stored.Password = PasswordHash.CreateServerHash(PasswordHash.CreateClientHash(user.Password ?? ""));
            }
            if (index >= 0)
            {
                Users[index] = stored;
            }
            else
            {
                stored.ID = NextId();
                Users.Add(stored);
            }
            return stored.ID;
        }

        /// <summary>The roles; a server that has none stored starts from 016's default roles.</summary>
        private List<Noah4UserRole> StoredRoles()
        {
            if (Roles.Count == 0)
            {
                Roles.AddRange(Util.DefaultUserRoles.Select(CopyOf));
            }
            return Roles;
        }
    }
}
