using System;
using NoahSystemCS_SharedLib;

namespace UserManager
{
    /// <summary>
    /// A user of the Noah system, as the business server keeps it in a Noah4User; the user's role
    /// is kept there by its RoleID (Noah4User.Rights).
    /// </summary>
    public class User
    {
        private readonly Noah4User _user;

        public User()
            : this(new Noah4User(), null)
        {
        }

        internal User(Noah4User user, UserRole role)
        {
            _user = user;
            Role = role;
        }

        internal Noah4User ToNoah4User()
        {
            if (Role != null)
            {
                _user.Rights = (int)Role.RoleID;
            }
            return _user;
        }

        public int Id
        {
            get { return _user.ID; }
            set { _user.ID = value; }
        }

        public string Initials
        {
            get { return _user.Initials; }
            set { _user.Initials = value; }
        }

        public string Name
        {
            get { return _user.Name; }
            set { _user.Name = value; }
        }

        public string UserName
        {
            get { return _user.UserName; }
            set { _user.UserName = value; }
        }

        /// <summary>
        /// A new password to set; as read from the server, the stored hash, which the server keeps
        /// when it is sent back unchanged (null keeps it too).
        /// </summary>
        public string Password
        {
            get { return _user.Password; }
            set { _user.Password = value; }
        }

        public DateTime CreateDate
        {
            get { return _user.CreateDate; }
            set { _user.CreateDate = value; }
        }

        public DateTime LastChangedPswd
        {
            get { return _user.LastChangedPswd; }
            set { _user.LastChangedPswd = value; }
        }

        public bool UserActive
        {
            get { return _user.UserActive; }
            set { _user.UserActive = value; }
        }

        public string BusinessSystemSigning
        {
            get { return _user.BusinessSystemSigning; }
            set { _user.BusinessSystemSigning = value; }
        }

        public string BusinessSystemUserID
        {
            get { return _user.BusinessSystemUserID; }
            set { _user.BusinessSystemUserID = value; }
        }

        public UserRole Role { get; set; }

        /// <summary>The translated name of the role, shown in the user list.</summary>
        public string RoleName { get; set; }
    }
}
