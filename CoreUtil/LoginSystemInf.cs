/*
 * Holds the login system's settings as settable properties that the constructor fills in parameter
 * order; nothing here checks or applies them.
 */
namespace CoreUtil
{
    /// <summary>
    /// The login system's settings: account lock, password expiry and strength rules.
    /// </summary>
    public class LoginSystemInf
    {
        public LoginSystemInf(bool loginSystemEnabled, int lockAccountAfterBadAtempts, bool passwordNeverExpires, int passwordExpiresAfter, bool forcePasswordChange, bool passwordReminder, bool forceStrongPassword)
        {
            LoginSystemEnabled = loginSystemEnabled;
            LockAccountAfterBadAtempts = lockAccountAfterBadAtempts;
            PasswordNeverExpires = passwordNeverExpires;
            PasswordExpiresAfter = passwordExpiresAfter;
            ForcePasswordChange = forcePasswordChange;
            PasswordReminder = passwordReminder;
            ForceStrongPassword = forceStrongPassword;
        }

        public bool LoginSystemEnabled { get; set; }
        /// <summary>
        /// The number of bad attempts after which the account is locked; no range is enforced.
        /// </summary>
        public int LockAccountAfterBadAtempts { get; set; }
        public bool PasswordNeverExpires { get; set; }
        /// <summary>
        /// Stored as given, whatever PasswordNeverExpires holds; the constructor does not check
        /// that the two agree.
        /// </summary>
        public int PasswordExpiresAfter { get; set; }
        public bool ForcePasswordChange { get; set; }
        public bool PasswordReminder { get; set; }
        public bool ForceStrongPassword { get; set; }
    }
}
