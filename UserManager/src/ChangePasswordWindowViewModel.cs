/*
 * Changes one user's password from a dialog. The window's code-behind copies the three PasswordBox
 * values into OldPassword, NewPassword and ConfirmPassword as they are typed. OkCommand runs
 * ChangePassword with the window as parameter and closes the dialog only on success.
 * ChangePassword checks the old password, then that the two new entries match, then strength when
 * the policy demands it, and only after all three saves the user.
 */
using System;
using System.Windows;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using PRIVEVEX.Noah.CommonUtil;

namespace UserManager
{
    /// <summary>
    /// Changes one user's password: the old password must be the user's, the new one typed twice
    /// alike, and strong when the logon policy forces strong passwords.
    /// </summary>
    public class ChangePasswordWindowViewModel : ViewModelBase
    {
        private readonly UserManager _userManager;
        private readonly int _userID;
        private string _description;
        private string _message;
        private ICommand _okCommand;

        public ChangePasswordWindowViewModel(Privevex.Noah.BusinessAPI.BusinessAPI businessApi, int userID)
        {
            _userManager = new UserManager(businessApi);
            _userID = userID;
        }

        /// <summary>Why the password must be changed.</summary>
        public string Description
        {
            get { return _description; }
            set
            {
                // Change notification is raised only when the value really changes.
                if (_description != value)
                {
                    _description = value;
                    OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// These have no change notification because nothing binds to them; the window code-behind
        /// sets them.
        /// </summary>
        public string OldPassword { get; set; }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }

        /// <summary>Why the new password was refused.</summary>
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    OnPropertyChanged("Message");
                }
            }
        }

        public ICommand OkCommand
        {
            get
            {
                // The command is created on first use and the same instance is returned
                // afterwards.
                if (_okCommand == null)
                    _okCommand = new DelegateCommand<object>(OnOkCommand);
                return _okCommand;
            }
        }

        private void OnOkCommand(object obj)
        {
            // The parameter must be the dialog's Window. Setting DialogResult closes a window
            // shown with ShowDialog, and on failure the window stays open with Message set.
            if (ChangePassword())
            {
                ((Window)obj).DialogResult = true;
            }
        }

        /// <summary>
        /// Stores the new password, changed now; false, with the reason in Message, when refused.
        /// </summary>
        public bool ChangePassword()
        {
            User user = _userManager.GetUser(_userID);
            // The checks run in order and stop at the first failure, so Message holds only one
            // reason. Message is not cleared on success.
            if (_userManager.ValidateUser(user.Initials, OldPassword, true) == null)
            {
                Message = Text.Get("ErrorMessagesRes:tbInvalidLogin");
            }
            else if (NewPassword != ConfirmPassword)
            {
                Message = Text.Get("UserAdministrationRes:txtPasswordNotMatch");
            }
            else if (_userManager.GetLoginSystemInf().ForceStrongPassword && !_userManager.IsPasswordStrong(NewPassword))
            {
                Message = Text.Get("UserAdministrationRes:txtForceStrongPasswordMessage");
            }
            else
            {
                // Two null entries pass the match check, and the password is then stored as an
                // empty string.
                user.Password = NewPassword ?? "";
                // Local time is stored as the time of the last change.
                user.LastChangedPswd = DateTime.Now;
                _userManager.PutUser(user);
                return true;
            }
            return false;
        }
    }
}
