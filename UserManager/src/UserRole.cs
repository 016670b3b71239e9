using NoahSystemCS_SharedLib;

namespace UserManager
{
    /// <summary>
    /// A user role and its rights, as the business server keeps it in a Noah4UserRole.
    /// </summary>
    public class UserRole
    {
        private readonly Noah4UserRole _role;

        internal UserRole(Noah4UserRole role)
        {
            _role = role;
        }

        internal Noah4UserRole Noah4UserRole
        {
            get { return _role; }
        }

        public RoleID RoleID
        {
            get { return _role.RoleID; }
        }

        public UserRights Rights
        {
            get { return _role.Rights; }
            set { _role.Rights = value; }
        }

        public bool HasRight(UserRights right)
        {
            return (Rights & right) == right;
        }
    }
}
