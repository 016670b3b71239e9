/*
 * Backs a WPF dialog for adding or editing a user. The constructor fills the fields from an
 * existing user, or leaves them blank for a new one, and sets which inputs are editable from the
 * current user's role and rights. Each input setter records whether its required field is filled
 * and recomputes IsOkEnabled from all six flags. The OK command runs its checks in order and stops
 * at the first refusal: password match, strong-password policy, duplicate user name and initials
 * among active users, an offer to reuse a matching inactive user, and an edit confirmation. It
 * then builds a new User, saves it through the user manager and closes the window with
 * DialogResult true.
 */
using System;
using System.Collections.Generic;
using NoahSystemCS_SharedLib;
using UserManager;
using PRIVEVEX.Noah.CommonUtil;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using CommonControlsLibrary.Model;
using System.Windows.Interop;
using CommonControlsLibrary;

namespace Privevex.Noah.UserAdministration.ViewModel
{
    public class AddEditUserWindowViewModel : ViewModelBase
    {
        #region Private fields

        private ICommand _okCommand;
        private ICommand _cancelButtonCommand;
        private bool _isOkEnabled;
        /// <summary>
        /// Starts true and is turned off only when a non-administrator opens an existing user.
        /// </summary>
        private bool _isTextBoxesExceptPasswordEnabled = true;
        private string _caption;
        private string _userName;
        private string _userFullName;
        private string _userInitials;
        private string _userPassword;
        private string _userConfirmPassword;
        private List<CommonControlsLibrary.Model.UserLevel> _userLevels;
        private CommonControlsLibrary.Model.UserLevel _selectedUserLevel;
        private bool _isPasswordsEnabled = true;
        /// <summary>
        /// Assigned only when editing, so a new user keeps 0 and the saved User gets Id 0 unless an
        /// inactive record is reused.
        /// </summary>
        int UserID;

        /// <summary>
        /// True only when the constructor received a selected user; it switches the duplicate
        /// checks, the confirmation prompt and how dates are carried over.
        /// </summary>
        bool EditUser = false;
        User SelectedUser;
        List<User> Users;
        List<User> InactiveUsers;
        UserManager.UserManager _userManager;
        private User _currentUser;
        /// <summary>
        /// One flag per required input, each set by its property setter; EnableOkButton enables OK
        /// only when all six are true.
        /// </summary>
        bool _userNameOk = false;
        bool _userFullNameOk = false;
        bool _userInitialsOk = false;
        bool _userPasswordOk = false;
        bool _userConfirmPasswordOk = false;
        bool _SelectedUserLevelOk = false;
        private string _businessSystemUserID;
        private string _businessSystemSigning;
        /// <summary>
        /// Set to true only when the current user is an administrator.
        /// </summary>
        bool _isAllowEditBusinessSystemUserID = false;

        /// <summary>
        /// Resolved once per view model and used as the title of every message box it shows.
        /// </summary>
        string MsgCaption = Text.Get("UserAdministrationRes:tbNoah4");
        #endregion

        #region Constructor

        public AddEditUserWindowViewModel(User CurrentUser, UserManager.UserManager um, User selectedUser, List<User> users, List<User> inactiveUsers, bool hideWSI)
       {
            _userManager = um;
            _currentUser = CurrentUser;

            UserLevels = new List<CommonControlsLibrary.Model.UserLevel>();
            CommonControlsLibrary.Model.UserLevel ul = new CommonControlsLibrary.Model.UserLevel();
            ul.ID = (int)RoleID.Administrator;
            ul.TranslatedName = Text.Get("UserAdministrationRes:tbAdministrator");
            UserLevels.Add(ul);
            ul = new CommonControlsLibrary.Model.UserLevel();
            ul.ID = (int)RoleID.Level1;
            ul.TranslatedName = Text.Get("UserAdministrationRes:tbLevel1");
            UserLevels.Add(ul);
            ul = new CommonControlsLibrary.Model.UserLevel();
            ul.ID = (int)RoleID.Level2;
            ul.TranslatedName = Text.Get("UserAdministrationRes:tbLevel2");
            UserLevels.Add(ul);
            Users = users;
            SelectedUser = selectedUser;
            InactiveUsers = inactiveUsers;
            // Assigning through the property also sets _SelectedUserLevelOk, so the level flag is
            // already true before any further input.
            SelectedUserLevel = UserLevels[0];
            if (selectedUser == null)
            {
                Caption = Text.Get("UserAdministrationRes:tbNewUser");
                SelectedUserLevel = UserLevels[0];
                BusinessSystemSigning = "";
            }
            else
            {
                Caption = Text.Get("UserAdministrationRes:tbEditUser");
                EditUser = true;
                UserFullName = selectedUser.Name;
                UserName = selectedUser.UserName;
                UserInitials = selectedUser.Initials;
                // The stored password also fills the confirmation, so an unchanged edit passes the
                // match check and is later recognised as unchanged.
                UserPassword = selectedUser.Password;
                UserConfirmPassword = selectedUser.Password;
                // Indexes the list by the role's numeric value, so the list order built above must
                // match the RoleID numbering.
                SelectedUserLevel = UserLevels[(int)selectedUser.Role.RoleID];
                BusinessSystemUserID = selectedUser.BusinessSystemUserID;
                BusinessSystemSigning = selectedUser.BusinessSystemSigning;
                // The setters above each ran EnableOkButton and may have enabled OK; this resets
                // it so OK stays off until some input setter runs again.
                IsOkEnabled = false;
                UserID = selectedUser.Id;
            }
            // A non-administrator opening an existing user gets read-only text boxes, and password
            // fields only with the SetUserPassword right; a non-administrator adding a user keeps
            // the defaults.
            if (_currentUser.Role.RoleID != RoleID.Administrator)
            {
                if (selectedUser != null)
                {
                    if (!_currentUser.Role.HasRight(UserRights.SetUserPassword))
                    {
                        IsPasswordsEnabled = false;
                    }
                    else
                    {
                        IsPasswordsEnabled = true;
                    }
                    IsTextBoxesExceptPasswordEnabled = false;
                    IsOkEnabled = false;
                }
            }
            else
            {
                IsAllowEditBusinessSystemUserID = true;
            }
            HideWSI = hideWSI;
        }

        #endregion
        #region Private methods
        /// <summary>
        /// Prefixes the key with the resource set, e.g. "txtUserNameInUse" becomes
        /// "UserAdministrationRes:txtUserNameInUse".
        /// </summary>
        private string LoadText(string TextName)
        {
            return Text.Get("UserAdministrationRes:" + TextName);
        }

        /// <summary>
        /// BusinessSystemUserID and BusinessSystemSigning have no flag of their own and never block
        /// OK; their setters only re-run this check.
        /// </summary>
        private void EnableOkButton()
        {
            IsOkEnabled = (
                _userNameOk &&
                _userFullNameOk &&
                _userInitialsOk &&
                _userPasswordOk &&
                _userConfirmPasswordOk &&
                _SelectedUserLevelOk
                );
        }
        #endregion

        #region Properties

        public string Caption
        { get { return _caption; } set { if (_caption != value) { _caption = value; OnPropertyChanged("Caption"); } } }


        public List<CommonControlsLibrary.Model.UserLevel> UserLevels
        {
            get { return _userLevels; }
            set
            {
                if (_userLevels != value)
                {
                    _userLevels = value;
                    OnPropertyChanged("UserLevels");
                }
            }
        }
        public CommonControlsLibrary.Model.UserLevel SelectedUserLevel
        {
            get { return _selectedUserLevel; }
            set
            {
                if (_selectedUserLevel != value)
                {
                    _selectedUserLevel = value;
                    OnPropertyChanged("SelectedUserLevel");
                }
                // Marked valid on every assignment, including null, since the setter does not test
                // the value.
                _SelectedUserLevelOk = true;
                EnableOkButton();
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;
                    OnPropertyChanged("UserName");
                }
                // Only null and "" count as missing, so a value of " " passes.
                _userNameOk = (_userName != null && _userName != "");
                EnableOkButton();
            }
        }
        public string UserPassword
        {
            get { return _userPassword; }
            set
            {
                if (_userPassword != value)
                {
                    _userPassword = value;
                    OnPropertyChanged("UserPassword");
                }
                _userPasswordOk = (_userPassword != null && _userPassword != "");
                EnableOkButton();
            }
        }

        public string UserFullName
        {
            get { return _userFullName; }
            set
            {
                if (_userFullName != value)
                {
                    _userFullName = value;
                    OnPropertyChanged("UserFullName");
                }
                _userFullNameOk = (_userFullName != null && _userFullName != "");
                EnableOkButton();

            }
        }
        public string UserInitials
        {
            get { return _userInitials; }
            set
            {
                if (_userInitials != value)
                {
                    _userInitials = value;
                    OnPropertyChanged("UserInitials");
                }
                _userInitialsOk = (_userInitials != null && _userInitials != "");
                EnableOkButton();
            }
        }
        public string UserConfirmPassword
        {
            get { return _userConfirmPassword; }
            set
            {
                if (_userConfirmPassword != value)
                {
                    _userConfirmPassword = value;
                    OnPropertyChanged("UserConfirmPassword");
                }
                _userConfirmPasswordOk = (_userConfirmPassword != null && _userConfirmPassword != "");
                EnableOkButton();
            }
        }
        public string BusinessSystemUserID
        {
            get { return _businessSystemUserID; }
            set
            {
                if (_businessSystemUserID != value)
                {
                    _businessSystemUserID = value;
                    OnPropertyChanged("BusinessSystemUserID");
                }
                EnableOkButton();
            }
        }
        public string BusinessSystemSigning
        {
            get { return _businessSystemSigning; }
            set
            {
                if (_businessSystemSigning != value)
                {
                    _businessSystemSigning = value;
                    OnPropertyChanged("BusinessSystemSigning");
                }
                EnableOkButton();
            }
        }
        public bool IsOkEnabled
        {
            get { return _isOkEnabled; }
            set
            {
                if (_isOkEnabled != value)
                {
                    _isOkEnabled = value;
                    OnPropertyChanged("IsOkEnabled");
                }
            }
        }

        public bool IsTextBoxesExceptPasswordEnabled
        {
            get
            {
                return _isTextBoxesExceptPasswordEnabled;
            }
            set
            {
                if (_isTextBoxesExceptPasswordEnabled != value)
                {
                    _isTextBoxesExceptPasswordEnabled = value;
                    OnPropertyChanged("IsTextBoxesExceptPasswordEnabled");
                }
            }
        }
        public bool IsAllowEditBusinessSystemUserID
        {
            get
            {
                return _isAllowEditBusinessSystemUserID;
            }
            set
            {
                if (_isAllowEditBusinessSystemUserID != value)
                {
                    _isAllowEditBusinessSystemUserID = value;
                    OnPropertyChanged("IsAllowEditBusinessSystemUserID");
                }
            }
        }
        public bool IsPasswordsEnabled
        {
            get
            {
                return _isPasswordsEnabled;
            }
            set
            {
                if (_isPasswordsEnabled != value)
                {
                    _isPasswordsEnabled = value;
                    OnPropertyChanged("IsPasswordsEnabled");
                }
            }
        }
        #endregion
        #region Commands


        /// <summary>
        /// Created lazily on first access and then reused for every later binding.
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new DelegateCommand<object>(OnOkCommand, false);

                return _okCommand;
            }
        }
        public ICommand CancelCommand
        {
            get
            {
                if (_cancelButtonCommand == null)
                    _cancelButtonCommand = new DelegateCommand<object>(OnCancelCommand, false);

                return _cancelButtonCommand;
            }
        }
        /// <summary>
        /// The command parameter must be the dialog window; its DialogResult is set only after a
        /// successful save.
        /// </summary>
        private void OnOkCommand(object obj)
        {
            bool reuseInactiveUser = false;
            // Reassigned by every Find below; it is read after the checks only when
            // reuseInactiveUser is true, and then holds the inactive record the user agreed to
            // reuse.
            User matchingUser = null; ;
            try
            {
                Window Win = obj as Window;

                if (_userPassword != _userConfirmPassword)
                {
                    MessageBox.Show(LoadText("txtPasswordNotMatch"), MsgCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The policy flag comes from the user manager's login settings, and the password
                // is judged only when that flag is on.
                if (_userManager.GetLoginSystemInf().ForceStrongPassword && !_userManager.IsPasswordStrong(_userPassword))
                {
                    MessageBox.Show(LoadText("txtForceStrongPasswordMessage"), MsgCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (Users != null)
                {
                    if ((matchingUser = Users.Find(uu => uu.UserName == _userName)) != null)
                    {
                        // An existing name is accepted only when editing and the match is
                        // SelectedUser itself, so a user may keep their own name.
                        if ((!EditUser) || (EditUser && matchingUser != SelectedUser))
                        {
                            MessageBox.Show(LoadText("txtUserNameInUse"), MsgCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    if ((matchingUser = Users.Find(uu => uu.Initials == _userInitials)) != null)
                    {
                        if ((!EditUser) || (EditUser && matchingUser != SelectedUser))
                        {
                            MessageBox.Show(LoadText("txtDuplicatesInitials"), MsgCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                    }
                }
                if (InactiveUsers != null)
                {
                    // The user name is tested first; initials are tested only when no inactive
                    // user has that name, so at most one question is asked.
                    if ((matchingUser = InactiveUsers.Find(uu => uu.UserName == _userName)) != null)
                    {
                        string question = string.Format(LoadText("txtUserNameInactive"), _userName);
                        // Answering Yes reuses the inactive record's Id and creation date instead
                        // of making a new user.
                        if (MessageBox.Show(question, MsgCaption, MessageBoxButton.YesNo, MessageBoxImage.Error)
                            == MessageBoxResult.No)
                        {
                            return;
                        }
                        else
                        {
                            reuseInactiveUser = true;
                        }
                    }
                    else if ((matchingUser = InactiveUsers.Find(uu => uu.Initials == _userInitials)) != null)
                    {
                        string question = string.Format(LoadText("txtUserInitialsInactive"), _userInitials);
                        if (MessageBox.Show(question, MsgCaption, MessageBoxButton.YesNo, MessageBoxImage.Error)
                            == MessageBoxResult.No)
                        {
                            return;
                        }
                        else
                        {
                            reuseInactiveUser = true;
                        }
                    }
                }
                // Shown only when editing, after every other check has passed, so no changes are
                // confirmed that would then be refused.
                if (EditUser)
                    if (MessageBox.Show(LoadText("txtReallyMakeChanges"), MsgCaption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                    {
                        return;
                    }

                User user = new User();
                DateTime currentTime = DateTime.Now;
                // Keeps the creation date of whichever record is reused or edited, and moves the
                // password-change time to now only when the password differs from the stored one.
                if (reuseInactiveUser)
                {
                    user.Id = matchingUser.Id;
                    user.CreateDate = matchingUser.CreateDate;
                    if (matchingUser.Password != _userPassword)
                    {
                        user.LastChangedPswd = currentTime;
                    }
                    else
                    {
                        user.LastChangedPswd = matchingUser.LastChangedPswd;
                    }
                }
                else
                {
                    user.Id = UserID;
                    if (EditUser)
                    {
                        user.CreateDate = SelectedUser.CreateDate;
                        if (SelectedUser.Password != _userPassword)
                        {
                            // A new user gets the same timestamp for creation and password change.
                            user.LastChangedPswd = DateTime.Now;
                        }
                        else
                        {
                            user.LastChangedPswd = SelectedUser.LastChangedPswd;
                        }
                    }
                    else
                    {
                        user.CreateDate = currentTime;
                        user.LastChangedPswd = currentTime;
                    }
                }

                user.Name = _userFullName;
                user.UserName = _userName;
                user.Initials = _userInitials;
                // When an existing user is edited without changing the password this is null; a
                // new user or a changed password passes the entered text.
                user.Password = (SelectedUser == null || (SelectedUser.Password != _userPassword)) ? _userPassword : null;
                // Every saved record is marked active, which also revives a reused inactive user.
                user.UserActive = true;

                user.BusinessSystemSigning = BusinessSystemSigning;
                user.BusinessSystemUserID = BusinessSystemUserID;


                // The level's ID is cast back to RoleID, the reverse of the mapping built in the
                // constructor.
                user.Role = _userManager.GetUserRole((NoahSystemCS_SharedLib.RoleID)SelectedUserLevel.ID);
                _userManager.PutUser(user);
                // Setting DialogResult on a window shown with ShowDialog closes it and returns
                // true to the caller.
                Win.DialogResult = true;

            }
            catch (Exception ex)
            {
                // Any exception from the checks, the role lookup or PutUser lands here; the full
                // exception text is shown and the dialog stays open.
                MessageBox.Show(Text.Get("UserAdministrationRes:naException") + ": " + ex.ToString()); 
            }
        }
        private void OnCancelCommand(object obj)
        {
            Window Win = obj as Window;

            // Closes the dialog with false and saves nothing.
            Win.DialogResult = false;
        }
        #endregion

        /// <summary>
        /// Copied from the constructor's hideWSI argument.
        /// </summary>
        public bool HideWSI { get; set; }
    }
}
