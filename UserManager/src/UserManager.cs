using System;
using System.Collections.Generic;
using System.Linq;
using NoahSystemCS_SharedLib;

namespace UserManager
{
    /// <summary>
    /// The users, roles and login system settings of the Noah system, read and written through the
    /// business server's user commands.
    /// </summary>
    public class UserManager
    {
        private const int StrongPasswordLength = 8;

        private Privevex.Noah.BusinessAPI.BusinessAPI _businessApi;

        public UserManager(Privevex.Noah.BusinessAPI.BusinessAPI businessApi)
        {
            _businessApi = businessApi;
        }

        /// <summary>
        /// The active user with these initials; when validatePassword is set, only if the password
        /// is the user's. Null when the login is refused.
        /// </summary>
        public User ValidateUser(string initials, string password, bool validatePassword)
        {
            Noah4ValidateUser login = new Noah4ValidateUser { UserName = initials, ValidatePassword = validatePassword, PasswordClientHash = PasswordHash.CreateClientHash(password ?? "") };
            return ToUser(DatabaseCommandHandler(Noah4SystemCommandEnum.ValidateUser, login) as Noah4User, GetUserRoles());
        }

        public User GetUser(int userID)
        {
            return ToUser(DatabaseCommandHandler(Noah4SystemCommandEnum.GetUser, userID) as Noah4User, GetUserRoles());
        }

        /// <summary>All users, the inactive (deleted) ones too.</summary>
        public List<User> GetUserList()
        {
            UserRole[] roles = GetUserRoles();
            Noah4User[] users = (Noah4User[])DatabaseCommandHandler(Noah4SystemCommandEnum.GetUsers, null);
            return users.Select(u => ToUser(u, roles)).ToList();
        }

        /// <summary>The user names by user id.</summary>
        public Dictionary<int, string> GetAllUserNames()
        {
            Noah4User[] users = (Noah4User[])DatabaseCommandHandler(Noah4SystemCommandEnum.GetUsers, null);
            return users.ToDictionary(u => u.ID, u => u.UserName);
        }

        /// <summary>Adds the user (Id 0) or stores its changes.</summary>
        public void PutUser(User user)
        {
            DatabaseCommandHandler(Noah4SystemCommandEnum.PutUser, user.ToNoah4User());
        }

        public UserRole GetUserRole(RoleID roleID)
        {
            return GetUserRoles().FirstOrDefault(r => r.RoleID == roleID);
        }

        public UserRole GetUserRoleFromUserID(int userID)
        {
            User user = GetUser(userID);
            return user == null ? null : user.Role;
        }

        public UserRole[] GetUserRoles()
        {
            return ToUserRoles(DatabaseCommandHandler(Noah4SystemCommandEnum.GetRoles, null));
        }

        public UserRole[] GetDefaultUserRoles()
        {
            return ToUserRoles(DatabaseCommandHandler(Noah4SystemCommandEnum.GetDefaultRoles, null));
        }

        public void PutUserRoles(UserRole[] roles)
        {
            foreach (UserRole role in roles)
            {
                DatabaseCommandHandler(Noah4SystemCommandEnum.PutRole, role.Noah4UserRole);
            }
        }

        public CoreUtil.LoginSystemInf GetLoginSystemInf()
        {
            return Util.FromNoah4LoginSystemInf((Noah4LoginSystemInf)DatabaseCommandHandler(Noah4SystemCommandEnum.GetLoginSystemInf, null));
        }

        public void SetLoginSystemInf(CoreUtil.LoginSystemInf loginSystemInf)
        {
            DatabaseCommandHandler(Noah4SystemCommandEnum.SetLoginSystemInf, Util.ToNoah4LoginSystemInf(loginSystemInf));
        }

        /// <summary>
        /// A strong password has at least 8 characters, with an upper case letter, a lower case
        /// letter and a digit.
        /// </summary>
        public bool IsPasswordStrong(string password)
        {
            return password != null
                && password.Length >= StrongPasswordLength
                && password.Any(char.IsUpper)
                && password.Any(char.IsLower)
                && password.Any(char.IsDigit);
        }

        /// <summary>
        /// Gives the role of the current user of the business API. With no user logged in and the
        /// login system off, the default user becomes the current user. False when there is none.
        /// </summary>
        public bool SetCurrentUserUM(out UserRole userRole)
        {
            userRole = null;
            if (_businessApi.CurrentUser == null)
            {
                Noah4LoginSystemInf loginSystemInf = (Noah4LoginSystemInf)DatabaseCommandHandler(Noah4SystemCommandEnum.GetLoginSystemInf, null);
                if (loginSystemInf.LoginSystemEnabled)
                {
                    return false;
                }
                _businessApi.SetCurrentUserID(loginSystemInf.DefaultUserID);
                if (_businessApi.CurrentUser == null)
                {
                    return false;
                }
            }
            userRole = GetUserRoleFromUserID(_businessApi.CurrentUser.UserID);
            return userRole != null;
        }

        private static User ToUser(Noah4User user, UserRole[] roles)
        {
            return user == null ? null : new User(user, roles.FirstOrDefault(r => (int)r.RoleID == user.Rights));
        }

        private static UserRole[] ToUserRoles(object roles)
        {
            return ((Noah4UserRole[])roles).Select(r => new UserRole(r)).ToArray();
        }

        private object DatabaseCommandHandler(Noah4SystemCommandEnum command, object data)
        {
            if (null == _businessApi)
            {
                throw new ApplicationException("BusinessAPI object not set in UserManager");
            }
            object obj = new Noah4SystemCommand { Command = command, Data = data };
            _businessApi.HandleNoahDataWrapper(ref obj);
            return obj;
        }
    }
}
