/*
 * Backs a WPF user-administration dialog with three areas: Level1 and Level2 rights checkboxes,
 * logon-policy settings, and a list of active users with new, edit and delete commands. The
 * constructor loads roles, logon settings and users through a UserManager built on the
 * BusinessAPI. It then enables or disables every control based on the current user's role and on
 * whether that role holds the SetUserCnfOptions right. Each edit goes through a change-guarded
 * setter that sets one of two dirty flags and enables OK and Apply. SaveData later writes back
 * only the dirty parts and refreshes the logon tab from the stored object. User add and edit
 * happen in a modal AddEditUserWindow, and delete only marks the user inactive, so every change to
 * the list is followed by a fresh GetUsers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Privevex.Noah.BusinessAPI;
using UserManager;
using PRIVEVEX.Noah.CommonUtil;
using CoreUtil;
using BusinessSystemExternalControlsLibrary;
using NoahSystemCS_SharedLib;
using log4net;

namespace Privevex.Noah.UserAdministration.ViewModel
{
    /// <summary>
    /// Derives from ViewModelBase, whose OnPropertyChanged every setter here calls only after a
    /// real value change; that equality guard is what keeps the setters that call each other from
    /// looping.
    /// </summary>
    public class AdminCtrlViewModel : ViewModelBase
    {
        /// <summary>
        /// Created in the constructor from the BusinessAPI and used for every read and write of
        /// users, roles and logon settings; it stays null when the constructor receives a null
        /// BusinessAPI.
        /// </summary>
        private UserManager.UserManager _userManager;
        /// <summary>
        /// Kept so DatabaseCommandHandler can forward system commands; when null, that handler
        /// returns null instead of calling through.
        /// </summary>
        private Privevex.Noah.BusinessAPI.BusinessAPI _businessAPI;
        /// <summary>
        /// Role array whose elements 1 and 2 hold the Level1 and Level2 rights masks; GetUserRoles
        /// overwrites those two in place before saving, and SetUserRoles replaces the whole array
        /// reference.
        /// </summary>
        private UserRole[] _userRoles;
        /// <summary>
        /// Single logon-settings object shared by the DisableLoginSystem setter, UpdateLogonAdmTab
        /// and SaveData; the edits are written into it and the same instance is sent back to the
        /// UserManager.
        /// </summary>
        private LoginSystemInf _loginSystemInf;

        /// <summary>
        /// Holds three localized role captions filled by GetUserRoleNames; GetUsers indexes it with
        /// the integer value of a user's RoleID, so that value must lie between 0 and 2 or the
        /// lookup throws.
        /// </summary>
        private string[] UserRoleNames = new string[3];
        /// <summary>
        /// The logged-on user, fetched by id in the constructor; the SelectedUser setter compares
        /// roles and ids against it, so a selection must not be made before the constructor has set
        /// it.
        /// </summary>
        private UserManager.User _CurrentUser;

        /// <summary>
        /// Set by UserRightsChanged whenever a rights checkbox changes, and cleared once SaveData
        /// has stored the roles.
        /// </summary>
        private bool UserRightsDirty;
        /// <summary>
        /// Set by LoginSystemInfChanged whenever a logon field changes; the constructor clears it
        /// directly after its initial refresh.
        /// </summary>
        private bool LoginSystemInfDirty;

        /// <summary>
        /// Lets the hosting window ask whether closing would drop edits: true while either the
        /// rights or the logon settings are dirty.
        /// </summary>
        public bool UnsavedData()
        {
            return (LoginSystemInfDirty || UserRightsDirty);
        }

        #region OK, apply, default
        /// <summary>
        /// OK and Apply start disabled and are switched by the same two helpers that manage the
        /// dirty flags.
        /// </summary>
        private bool _isOkEnabled = false;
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

        private bool _isApplyEnabled = false;
        public bool IsApplyEnabled
        {
            get { return _isApplyEnabled; }
            set
            {
                if (_isApplyEnabled != value)
                {
                    _isApplyEnabled = value;
                    OnPropertyChanged("IsApplyEnabled");
                }
            }
        }
        #endregion

        #region USER TAB
        /// <summary>
        /// Selecting a row decides which of the Edit and Delete buttons are usable for it.
        /// </summary>
        private User _selectedUser;
        public User SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                // Reference comparison, so reselecting the same User object does nothing, while an
                // equal user from a reloaded list counts as a change.
                if (_selectedUser != value)
                {
                    _selectedUser = value;
                    if (_selectedUser != null)
                    {
                        // An administrator may edit anyone but may not delete their own account;
                        // for example, with current id 5 selecting id 5 gives edit on and delete
                        // off, and selecting id 7 turns both on.
                        if ((_CurrentUser.Role.RoleID == RoleID.Administrator))
                        {
                            IsEditEnabled = true;
                            if (_selectedUser.Id == _CurrentUser.Id)
                            {
                                IsDeleteEnabled = false;
                            }
                            else
                            {
                                IsDeleteEnabled = true;
                            }
                        }
                        else
                        {
                            // Non-administrators may edit only their own entry and never delete
                            // it.
                            IsEditEnabled = true;
                            if (_selectedUser.Id == _CurrentUser.Id)
                            {
                                IsEditEnabled = true;
                                IsDeleteEnabled = false;
                            }
                            else
                                IsEditEnabled = false;
                        }
                    }
                    else
                    {
                        // Clearing the selection turns off both buttons.
                        IsEditEnabled = false;
                        IsDeleteEnabled = false;
                    }
                    OnPropertyChanged("SelectedUser");
                }
            }
        }
        #endregion

        #region Properties This data is sent to UserApplicationSettings
        //User level1
        private bool _setUserPassword1 = false;
        /// <summary>
        /// Maps to the SetUserPassword bit of the Level1 mask in GetUserRoles and SetUserRoles, and
        /// its twin ending in 2 maps the same bit for Level2; like every rights setter here it
        /// marks the rights dirty only on a real change.
        /// </summary>
        public bool SetUserPassword1
        {
            get { return _setUserPassword1; }
            set
            {
                if (_setUserPassword1 != value)
                {
                    _setUserPassword1 = value;
                    // Because SetUserRoles assigns through these setters, loading roles or
                    // defaults also marks the rights dirty whenever any value differs; the
                    // constructor clears that afterwards.
                    UserRightsChanged(true);
                    OnPropertyChanged("SetUserPassword1");
                }
            }
        }

        private bool _setUserPassword2 = false;
        public bool SetUserPassword2
        {
            get { return _setUserPassword2; }
            set
            {
                if (_setUserPassword2 != value)
                {
                    _setUserPassword2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("SetUserPassword2");
                }
            }
        }


        /// <summary>
        /// Pair for the ImpExpNativeNoahFormat bit, first for Level1 and then for Level2.
        /// </summary>
        private bool _importExportNative1 = false;
        public bool ImportExportNative1
        {
            get { return _importExportNative1; }
            set
            {
                if (_importExportNative1 != value)
                {
                    _importExportNative1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ImportExportNative1");
                }
            }
        }
        private bool _importExportNative2 = false;
        public bool ImportExportNative2
        {
            get { return _importExportNative2; }
            set
            {
                if (_importExportNative2 != value)
                {
                    _importExportNative2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ImportExportNative2");
                }
            }
        }


        /// <summary>
        /// Pair for the ImpExpOtherFormat bit in each level's mask.
        /// </summary>
        private bool _importExportOther1 = false;
        public bool ImportExportOther1
        {
            get { return _importExportOther1; }
            set
            {
                if (_importExportOther1 != value)
                {
                    _importExportOther1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ImportExportOther1");
                }
            }
        }
        private bool _importExportOther2 = false;
        public bool ImportExportOther2
        {
            get { return _importExportOther2; }
            set
            {
                if (_importExportOther2 != value)
                {
                    _importExportOther2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ImportExportOther2");
                }
            }
        }


        /// <summary>
        /// Pair for the DeleteData bit in each level's mask.
        /// </summary>
        private bool _deleteData1 = false;
        public bool DeleteData1
        {
            get { return _deleteData1; }
            set
            {
                if (_deleteData1 != value)
                {
                    _deleteData1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("DeleteData1");
                }
            }
        }
        private bool _deleteData2 = false;
        public bool DeleteData2
        {
            get { return _deleteData2; }
            set
            {
                if (_deleteData2 != value)
                {
                    _deleteData2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("DeleteData2");
                }
            }
        }


        /// <summary>
        /// Pair for the PrintClientDemographicData bit in each level's mask.
        /// </summary>
        private bool _printPatientDemoData1 = false;
        public bool PrintPatientDemoData1
        {
            get { return _printPatientDemoData1; }
            set
            {
                if (_printPatientDemoData1 != value)
                {
                    _printPatientDemoData1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("PrintPatientDemoData1");
                }
            }
        }
        private bool _printPatientDemoData2 = false;
        public bool PrintPatientDemoData2
        {
            get { return _printPatientDemoData2; }
            set
            {
                if (_printPatientDemoData2 != value)
                {
                    _printPatientDemoData2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("PrintPatientDemoData2");
                }
            }
        }


        /// <summary>
        /// Pair for the ViewNoahRelatedActions bit in each level's mask.
        /// </summary>
        private bool _viewNoahRelatedActions1 = false;
        public bool ViewNoahRelatedActions1
        {
            get { return _viewNoahRelatedActions1; }
            set
            {
                if (_viewNoahRelatedActions1 != value)
                {
                    _viewNoahRelatedActions1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ViewNoahRelatedActions1");
                }
            }
        }
        private bool _viewNoahRelatedActions2 = false;
        public bool ViewNoahRelatedActions2
        {
            get { return _viewNoahRelatedActions2; }
            set
            {
                if (_viewNoahRelatedActions2 != value)
                {
                    _viewNoahRelatedActions2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ViewNoahRelatedActions2");
                }
            }
        }


        /// <summary>
        /// Pair for the PrintNoahRelatedActions bit in each level's mask.
        /// </summary>
        private bool _printNoahRelatedActions1 = false;
        public bool PrintNoahRelatedActions1
        {
            get { return _printNoahRelatedActions1; }
            set
            {
                if (_printNoahRelatedActions1 != value)
                {
                    _printNoahRelatedActions1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("PrintNoahRelatedActions1");
                }
            }
        }
        private bool _printNoahRelatedActions2 = false;
        public bool PrintNoahRelatedActions2
        {
            get { return _printNoahRelatedActions2; }
            set
            {
                if (_printNoahRelatedActions2 != value)
                {
                    _printNoahRelatedActions2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("PrintNoahRelatedActions2");
                }
            }
        }


        /// <summary>
        /// Pair for the InstUInstModules bit in each level's mask.
        /// </summary>
        private bool _instUinstModules1 = false;
        public bool InstUinstModules1
        {
            get { return _instUinstModules1; }
            set
            {
                if (_instUinstModules1 != value)
                {
                    _instUinstModules1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("InstUinstModules1");
                }
            }
        }
        private bool _instUinstModules2 = false;
        public bool InstUinstModules2
        {
            get { return _instUinstModules2; }
            set
            {
                if (_instUinstModules2 != value)
                {
                    _instUinstModules2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("InstUinstModules2");
                }
            }
        }


        /// <summary>
        /// Pair for the DBAdm bit in each level's mask.
        /// </summary>
        private bool _dbAdm1 = false;
        public bool DbAdm1
        {
            get { return _dbAdm1; }
            set
            {
                if (_dbAdm1 != value)
                {
                    _dbAdm1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("DbAdm1");
                }
            }
        }
        private bool _dbAdm2 = false;
        public bool DbAdm2
        {
            get { return _dbAdm2; }
            set
            {
                if (_dbAdm2 != value)
                {
                    _dbAdm2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("DbAdm2");
                }
            }
        }



        /// <summary>
        /// Pair for the SetupClientDemographicData bit in each level's mask.
        /// </summary>
        private bool _setupPatientDemoData1 = false;
        public bool SetupPatientDemoData1
        {
            get { return _setupPatientDemoData1; }
            set
            {
                if (_setupPatientDemoData1 != value)
                {
                    _setupPatientDemoData1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("SetupPatientDemoData1");
                }
            }
        }
        private bool _setupPatientDemoData2 = false;
        public bool SetupPatientDemoData2
        {
            get { return _setupPatientDemoData2; }
            set
            {
                if (_setupPatientDemoData2 != value)
                {
                    _setupPatientDemoData2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("SetupPatientDemoData2");
                }
            }
        }



        /// <summary>
        /// Pair for the ViewActivityLogFile bit in each level's mask.
        /// </summary>
        private bool _viewActivityFile1 = false;
        public bool ViewActivityFile1
        {
            get { return _viewActivityFile1; }
            set
            {
                if (_viewActivityFile1 != value)
                {
                    _viewActivityFile1 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ViewActivityFile1");
                }
            }
        }
        private bool _viewActivityFile2 = false;
        public bool ViewActivityFile2
        {
            get { return _viewActivityFile2; }
            set
            {
                if (_viewActivityFile2 != value)
                {
                    _viewActivityFile2 = value;
                    UserRightsChanged(true);
                    OnPropertyChanged("ViewActivityFile2");
                }
            }
        }
        #endregion

        #region IsEnabled
        /// <summary>
        /// Enable flags from here on only control whether a control can be used; unlike the rights
        /// values above, changing them never touches the dirty flags or OK and Apply.
        /// </summary>
        private bool _isDefaultCommandEnabled = true;
        public bool IsDefaultCommandEnabled
        {
            get { return _isDefaultCommandEnabled; }
            set
            {
                if (_isDefaultCommandEnabled != value)
                {
                    _isDefaultCommandEnabled = value;
                    OnPropertyChanged("IsDefaultCommandEnabled");
                }
            }
        }


        /// <summary>
        /// Suffix 1 flags are switched together by UserLevel1EnableAll and suffix 2 flags by
        /// UserLevel2EnableAll, so the constructor can lock one level's column while leaving the
        /// other open.
        /// </summary>
        private bool _isSetUserPasswordEnabled1 = true;
        public bool IsSetUserPasswordEnabled1
        {
            get { return _isSetUserPasswordEnabled1; }
            set
            {
                if (_isSetUserPasswordEnabled1 != value)
                {
                    _isSetUserPasswordEnabled1 = value;
                    OnPropertyChanged("IsSetUserPasswordEnabled1");
                }
            }
        }
        private bool _isSetUserPasswordEnabled2 = true;
        public bool IsSetUserPasswordEnabled2
        {
            get { return _isSetUserPasswordEnabled2; }
            set
            {
                if (_isSetUserPasswordEnabled2 != value)
                {
                    _isSetUserPasswordEnabled2 = value;
                    OnPropertyChanged("IsSetUserPasswordEnabled2");
                }
            }
        }


        private bool _isImportExportNativeEnabled1 = true;
        public bool IsImportExportNativeEnabled1
        {
            get { return _isImportExportNativeEnabled1; }
            set
            {
                if (_isImportExportNativeEnabled1 != value)
                {
                    _isImportExportNativeEnabled1 = value;
                    OnPropertyChanged("IsImportExportNativeEnabled1");
                }
            }
        }
        private bool _isImportExportNativeEnabled2 = true;
        public bool IsImportExportNativeEnabled2
        {
            get { return _isImportExportNativeEnabled2; }
            set
            {
                if (_isImportExportNativeEnabled2 != value)
                {
                    _isImportExportNativeEnabled2 = value;
                    OnPropertyChanged("IsImportExportNativeEnabled2");
                }
            }
        }


        private bool _isImportExportOtherEnabled1 = true;
        public bool IsImportExportOtherEnabled1
        {
            get { return _isImportExportOtherEnabled1; }
            set
            {
                if (_isImportExportOtherEnabled1 != value)
                {
                    _isImportExportOtherEnabled1 = value;
                    OnPropertyChanged("IsImportExportOtherEnabled1");
                }
            }
        }
        private bool _isImportExportOtherEnabled2 = true;
        public bool IsImportExportOtherEnabled2
        {
            get { return _isImportExportOtherEnabled2; }
            set
            {
                if (_isImportExportOtherEnabled2 != value)
                {
                    _isImportExportOtherEnabled2 = value;
                    OnPropertyChanged("IsImportExportOtherEnabled2");
                }
            }
        }


        private bool _isDeleteDataEnabled1 = true;
        public bool IsDeleteDataEnabled1
        {
            get { return _isDeleteDataEnabled1; }
            set
            {
                if (_isDeleteDataEnabled1 != value)
                {
                    _isDeleteDataEnabled1 = value;
                    OnPropertyChanged("IsDeleteDataEnabled1");
                }
            }
        }
        private bool _isDeleteDataEnabled2 = true;
        public bool IsDeleteDataEnabled2
        {
            get { return _isDeleteDataEnabled2; }
            set
            {
                if (_isDeleteDataEnabled2 != value)
                {
                    _isDeleteDataEnabled2 = value;
                    OnPropertyChanged("IsDeleteDataEnabled2");
                }
            }
        }


        private bool _isPrintPatientDemoDataEnabled1 = true;
        public bool IsPrintPatientDemoDataEnabled1
        {
            get { return _isPrintPatientDemoDataEnabled1; }
            set
            {
                if (_isPrintPatientDemoDataEnabled1 != value)
                {
                    _isPrintPatientDemoDataEnabled1 = value;
                    OnPropertyChanged("IsPrintPatientDemoDataEnabled1");
                }
            }
        }
        private bool _isPrintPatientDemoDataEnabled2 = true;
        public bool IsPrintPatientDemoDataEnabled2
        {
            get { return _isPrintPatientDemoDataEnabled2; }
            set
            {
                if (_isPrintPatientDemoDataEnabled2 != value)
                {
                    _isPrintPatientDemoDataEnabled2 = value;
                    OnPropertyChanged("IsPrintPatientDemoDataEnabled2");
                }
            }
        }


        private bool _isViewNoahRelatedActionsEnabled1 = true;
        public bool IsViewNoahRelatedActionsEnabled1
        {
            get { return _isViewNoahRelatedActionsEnabled1; }
            set
            {
                if (_isViewNoahRelatedActionsEnabled1 != value)
                {
                    _isViewNoahRelatedActionsEnabled1 = value;
                    OnPropertyChanged("IsViewNoahRelatedActionsEnabled1");
                }
            }
        }
        private bool _isViewNoahRelatedActionsEnabled2 = true;
        public bool IsViewNoahRelatedActionsEnabled2
        {
            get { return _isViewNoahRelatedActionsEnabled2; }
            set
            {
                if (_isViewNoahRelatedActionsEnabled2 != value)
                {
                    _isViewNoahRelatedActionsEnabled2 = value;
                    OnPropertyChanged("IsViewNoahRelatedActionsEnabled2");
                }
            }
        }


        private bool _isPrintNoahRelatedActionsEnabled1 = true;
        public bool IsPrintNoahRelatedActionsEnabled1
        {
            get { return _isPrintNoahRelatedActionsEnabled1; }
            set
            {
                if (_isPrintNoahRelatedActionsEnabled1 != value)
                {
                    _isPrintNoahRelatedActionsEnabled1 = value;
                    OnPropertyChanged("IsPrintNoahRelatedActionsEnabled1");
                }
            }
        }
        private bool _isPrintNoahRelatedActionsEnabled2 = true;
        public bool IsPrintNoahRelatedActionsEnabled2
        {
            get { return _isPrintNoahRelatedActionsEnabled2; }
            set
            {
                if (_isPrintNoahRelatedActionsEnabled2 != value)
                {
                    _isPrintNoahRelatedActionsEnabled2 = value;
                    OnPropertyChanged("IsPrintNoahRelatedActionsEnabled2");
                }
            }
        }


        private bool _isInstUinstModulesEnabled1 = true;
        public bool IsInstUinstModulesEnabled1
        {
            get { return _isInstUinstModulesEnabled1; }
            set
            {
                if (_isInstUinstModulesEnabled1 != value)
                {
                    _isInstUinstModulesEnabled1 = value;
                    OnPropertyChanged("IsInstUinstModulesEnabled1");
                }
            }
        }
        private bool _isInstUinstModulesEnabled2 = true;
        public bool IsInstUinstModulesEnabled2
        {
            get { return _isInstUinstModulesEnabled2; }
            set
            {
                if (_isInstUinstModulesEnabled2 != value)
                {
                    _isInstUinstModulesEnabled2 = value;
                    OnPropertyChanged("IsInstUinstModulesEnabled2");
                }
            }
        }


        private bool _isDbAdmEnabled1 = true;
        public bool IsDbAdmEnabled1
        {
            get { return _isDbAdmEnabled1; }
            set
            {
                if (_isDbAdmEnabled1 != value)
                {
                    _isDbAdmEnabled1 = value;
                    OnPropertyChanged("IsDbAdmEnabled1");
                }
            }
        }
        private bool _isDbAdmEnabled2 = true;
        public bool IsDbAdmEnabled2
        {
            get { return _isDbAdmEnabled2; }
            set
            {
                if (_isDbAdmEnabled2 != value)
                {
                    _isDbAdmEnabled2 = value;
                    OnPropertyChanged("IsDbAdmEnabled2");
                }
            }
        }


        private bool _isSetupPatientDemoDataEnabled1 = true;
        public bool IsSetupPatientDemoDataEnabled1
        {
            get { return _isSetupPatientDemoDataEnabled1; }
            set
            {
                if (_isSetupPatientDemoDataEnabled1 != value)
                {
                    _isSetupPatientDemoDataEnabled1 = value;
                    OnPropertyChanged("IsSetupPatientDemoDataEnabled1");
                }
            }
        }
        private bool _isSetupPatientDemoDataEnabled2 = true;
        public bool IsSetupPatientDemoDataEnabled2
        {
            get { return _isSetupPatientDemoDataEnabled2; }
            set
            {
                if (_isSetupPatientDemoDataEnabled2 != value)
                {
                    _isSetupPatientDemoDataEnabled2 = value;
                    OnPropertyChanged("IsSetupPatientDemoDataEnabled2");
                }
            }
        }


        private bool _isViewActivityFileEnabled1 = true;
        public bool IsViewActivityFileEnabled1
        {
            get { return _isViewActivityFileEnabled1; }
            set
            {
                if (_isViewActivityFileEnabled1 != value)
                {
                    _isViewActivityFileEnabled1 = value;
                    OnPropertyChanged("IsViewActivityFileEnabled1");
                }
            }
        }
        private bool _isViewActivityFileEnabled2 = true;
        public bool IsViewActivityFileEnabled2
        {
            get { return _isViewActivityFileEnabled2; }
            set
            {
                if (_isViewActivityFileEnabled2 != value)
                {
                    _isViewActivityFileEnabled2 = value;
                    OnPropertyChanged("IsViewActivityFileEnabled2");
                }
            }
        }
        #endregion

        #region LOGON ADMINISTRATION

        /// <summary>
        /// Inverse of the stored LoginSystemEnabled flag.
        /// </summary>
        private bool _disableLoginSystem;

        public bool DisableLoginSystem
        {
            get { return _disableLoginSystem; }
            set
            {
                if (_disableLoginSystem != value)
                {
                    _disableLoginSystem = value;
                    OnPropertyChanged("DisableLoginSystem");
                    // The dirty mark comes before the write into _loginSystemInf, so the toggle is
                    // saved even though the shared object already carries the new state.
                    LoginSystemInfChanged(true);

                    // Writes straight into the shared object, not only on save, so the
                    // UpdateLogonAdmTab call that follows reads the new enabled state back.
                    _loginSystemInf.LoginSystemEnabled = !value;
                    // Refreshes every logon field from _loginSystemInf and enables or disables
                    // them by the new state; when UpdateLogonAdmTab assigns DisableLoginSystem
                    // again the value already matches, so the setter does not recurse.
                    UpdateLogonAdmTab();
                }
            }
        }

        private bool _isDisableLoginSystemEnabled = true;
        public bool IsDisableLoginSystemEnabled
        {
            get { return _isDisableLoginSystemEnabled; }
            set
            {
                if (_isDisableLoginSystemEnabled != value)
                {
                    _isDisableLoginSystemEnabled = value;
                    OnPropertyChanged("IsDisableLoginSystemEnabled");
                }
            }
        }




        /// <summary>
        /// Kept as text because it is bound to an input box; SaveData parses it and keeps the
        /// stored count when parsing fails.
        /// </summary>
        private string _badLogonAttempts;
        public string BadLogonAttempts
        {
            get { return _badLogonAttempts; }
            set
            {
                if (_badLogonAttempts != value)
                {
                    _badLogonAttempts = value;
                    OnPropertyChanged("BadLogonAttempts");
                    LoginSystemInfChanged(true);
                }
            }
        }
        private bool _isBadLogonAttemptsEnabled = true;
        public bool IsBadLogonAttemptsEnabled
        {
            get { return _isBadLogonAttemptsEnabled; }
            set
            {
                if (_isBadLogonAttemptsEnabled != value)
                {
                    _isBadLogonAttemptsEnabled = value;
                    OnPropertyChanged("IsBadLogonAttemptsEnabled");
                }
            }
        }

        /// <summary>
        /// Also text for an input box; SaveData stores it only when it parses as an integer.
        /// </summary>
        private string _passwordExpiresAfter;
        public string PasswordExpiresAfter
        {
            get { return _passwordExpiresAfter; }
            set
            {
                if (_passwordExpiresAfter != value)
                {
                    _passwordExpiresAfter = value;
                    OnPropertyChanged("PasswordExpiresAfter");
                    LoginSystemInfChanged(true);
                }
            }
        }
        /// <summary>
        /// Cleared whenever the never-expires option is chosen or the logon tab is disabled,
        /// because the number applies only to expiring passwords.
        /// </summary>
        private bool _isPPasswordExpiresAfterEnabled = true;
        public bool IsPPasswordExpiresAfterEnabled
        {
            get { return _isPPasswordExpiresAfterEnabled; }
            set
            {
                if (_isPPasswordExpiresAfterEnabled != value)
                {
                    _isPPasswordExpiresAfterEnabled = value;
                    OnPropertyChanged("IsPPasswordExpiresAfterEnabled");
                }
            }
        }

        private bool _forcePasswordChange;
        public bool ForcePasswordChange
        {
            get { return _forcePasswordChange; }
            set
            {
                if (_forcePasswordChange != value)
                {
                    _forcePasswordChange = value;
                    OnPropertyChanged("ForcePasswordChange");
                    LoginSystemInfChanged(true);
                }
            }
        }
        private bool _isForcePasswordChangeEnabled = true;
        public bool IsForcePasswordChangeEnabled
        {
            get { return _isForcePasswordChangeEnabled; }
            set
            {
                if (_isForcePasswordChangeEnabled != value)
                {
                    _isForcePasswordChangeEnabled = value;
                    OnPropertyChanged("IsForcePasswordChangeEnabled");
                }
            }
        }

        /// <summary>
        /// Never-expires radio option; the expires-after option is the inverse and
        /// UpdateLogonAdmTab sets the two as complements.
        /// </summary>
        private bool _rButNeverExpires;
        public bool RButNeverExpires
        {
            get { return _rButNeverExpires; }
            set
            {
                if (_rButNeverExpires != value)
                {
                    _rButNeverExpires = value;
                    // Selecting never-expires turns off the day-count input, and deselecting it
                    // turns the input back on.
                    IsPPasswordExpiresAfterEnabled = !value;
                    OnPropertyChanged("RButNeverExpires");
                    LoginSystemInfChanged(true);
                }
            }
        }
        private bool _isRButNeverExpiresEnabled = true;
        public bool IsRButNeverExpiresEnabled
        {
            get { return _isRButNeverExpiresEnabled; }
            set
            {
                if (_isRButNeverExpiresEnabled != value)
                {
                    _isRButNeverExpiresEnabled = value;
                    OnPropertyChanged("IsRButNeverExpiresEnabled");
                }
            }
        }

        /// <summary>
        /// Its value is not read back on save; SaveData stores only RButNeverExpires as
        /// PasswordNeverExpires.
        /// </summary>
        private bool _rButExpiresAfter;
        public bool RButExpiresAfter
        {
            get { return _rButExpiresAfter; }
            set
            {
                if (_rButExpiresAfter != value)
                {
                    _rButExpiresAfter = value;
                    OnPropertyChanged("RButExpiresAfter");
                    LoginSystemInfChanged(true);
                }
            }
        }
        private bool _isRButExpiresAfterEnabled = true;
        public bool IsRButExpiresAfterEnabled
        {
            get { return _isRButExpiresAfterEnabled; }
            set
            {
                if (_isRButExpiresAfterEnabled != value)
                {
                    _isRButExpiresAfterEnabled = value;
                    OnPropertyChanged("IsRButExpiresAfterEnabled");
                }
            }
        }



        private bool _passwordReminder;
        public bool PasswordReminder
        {
            get { return _passwordReminder; }
            set
            {
                if (_passwordReminder != value)
                {
                    _passwordReminder = value;
                    OnPropertyChanged("PasswordReminder");
                    LoginSystemInfChanged(true);
                }
            }
        }
        /// <summary>
        /// Backing field spelled as it stands; it belongs to IsPasswordReminderEnabled.
        /// </summary>
        private bool _isPasswordRemindernabled = true;
        public bool IsPasswordReminderEnabled
        {
            get { return _isPasswordRemindernabled; }
            set
            {
                if (_isPasswordRemindernabled != value)
                {
                    _isPasswordRemindernabled = value;
                    OnPropertyChanged("IsPasswordReminderEnabled");
                }
            }
        }

        private bool _forceStrongPassword;
        public bool ForceStrongPassword
        {
            get { return _forceStrongPassword; }
            set
            {
                if (_forceStrongPassword != value)
                {
                    _forceStrongPassword = value;
                    OnPropertyChanged("ForceStrongPassword");
                    LoginSystemInfChanged(true);
                }
            }
        }
        private bool _isForceStrongPasswordEnabled = true;
        public bool IsForceStrongPasswordEnabled
        {
            get { return _isForceStrongPasswordEnabled; }
            set
            {
                if (_isForceStrongPasswordEnabled != value)
                {
                    _isForceStrongPasswordEnabled = value;
                    OnPropertyChanged("IsForceStrongPasswordEnabled");
                }
            }
        }
        #endregion

        #region Button commands
        /// <summary>
        /// Holds only active users after GetUsers has moved the inactive ones out into
        /// InactiveUsers.
        /// </summary>
        private List<User> _users;
        public List<User> Users
        {
            get { return _users; }
            set
            {
                // Reference check, so GetUsers, which assigns a new list each time, always raises
                // the change notification.
                if (_users != value)
                {
                    _users = value;
                    OnPropertyChanged("Users");
                }
            }
        }

        /// <summary>
        /// Public field, rebuilt by every GetUsers call and passed to the add and edit dialogs
        /// together with the active list.
        /// </summary>
        public List<User> InactiveUsers;

        /// <summary>
        /// Set only by the SelectedUser setter and DisableButtos.
        /// </summary>
        private bool _isEditEnabled;
        public bool IsEditEnabled
        {
            get { return _isEditEnabled; }
            set
            {
                if (_isEditEnabled != value)
                {
                    _isEditEnabled = value;
                    OnPropertyChanged("IsEditEnabled");
                }
            }
        }

        private bool _isDeleteEnabled;
        public bool IsDeleteEnabled
        {
            get { return _isDeleteEnabled; }
            set
            {
                if (_isDeleteEnabled != value)
                {
                    _isDeleteEnabled = value;
                    OnPropertyChanged("IsDeleteEnabled");
                }
            }
        }

        /// <summary>
        /// Turned off for every non-administrator role, and for administrators whose role lacks
        /// SetUserCnfOptions.
        /// </summary>
        private bool _isNewEnabled = true;
        public bool IsNewEnabled
        {
            get { return _isNewEnabled; }
            set
            {
                if (_isNewEnabled != value)
                {
                    _isNewEnabled = value;
                    OnPropertyChanged("IsNewEnabled");
                }
            }
        }

        private bool _isPasswordEnabled = true;
        public bool IsPasswordEnabled
        {
            get { return _isPasswordEnabled; }
            set
            {
                if (_isPasswordEnabled != value)
                {
                    _isPasswordEnabled = value;
                    OnPropertyChanged("IsPasswordEnabled");
                }
            }
        }

        /// <summary>
        /// Each command below is created on first read and cached, so bindings that read the
        /// property again receive the same instance.
        /// </summary>
        private ICommand _newUserCommand;
        public ICommand NewUserCommand
        {
            get
            {
                if (_newUserCommand == null)
                {
                    _newUserCommand = new DelegateCommand<object>(OnNewUserCommand, false);
                }
                return _newUserCommand;
            }
        }

        private ICommand _editUserCommand;
        public ICommand EditUserCommand
        {
            get
            {
                if (_editUserCommand == null)
                {
                    _editUserCommand = new DelegateCommand<object>(OnEditUserCommand, false);
                }
                return _editUserCommand;
            }
        }

        private ICommand _deleteUserCommand;
        public ICommand DeleteUserCommand
        {
            get
            {
                if (_deleteUserCommand == null)
                {
                    _deleteUserCommand = new DelegateCommand<object>(OnDeleteUserCommand, false);
                }
                return _deleteUserCommand;
            }
        }

        #endregion

        #region OK apply and default commands
        /// <summary>
        /// OK and Apply run the same SaveData; this view model does not close anything on OK.
        /// </summary>
        private ICommand _okCommand;
        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new DelegateCommand<object>(OnOkCommand, false);
                }
                return _okCommand;
            }
        }

        private ICommand _applyCommand;
        public ICommand ApplyCommand
        {
            get
            {
                if (_applyCommand == null)
                {
                    _applyCommand = new DelegateCommand<object>(OnApplyCommand, false);
                }
                return _applyCommand;
            }
        }

        /// <summary>
        /// Runs OnDefaultCommand, which reloads the default role rights into the checkboxes without
        /// saving them.
        /// </summary>
        private ICommand _defaultCommand;
        public ICommand DefaultCommand
        {
            get
            {
                if (_defaultCommand == null)
                {
                    _defaultCommand = new DelegateCommand<object>(OnDefaultCommand, false);
                }
                return _defaultCommand;
            }
        }
        #endregion

        #region Enable all methods
        /// <summary>
        /// Called with true by every rights setter and with false after a save or the initial load;
        /// it sets OK, Apply and the rights dirty flag together.
        /// </summary>
        private void UserRightsChanged(Boolean Enable)
        {
            IsOkEnabled = Enable;
            IsApplyEnabled = Enable;
            // Clearing also turns OK and Apply off even when logon edits are still pending, so
            // SaveData handles the logon part after this reset.
            UserRightsDirty = Enable;
        }

        /// <summary>
        /// Enables/Disables usr rights for Level1
        /// </summary>
        /// <param name="Enable"></param>
        private void UserLevel1EnableAll(bool Enable)
        {
            // Eleven flags, one for each checkbox in the Level1 column.
            IsSetUserPasswordEnabled1 = Enable;
            IsImportExportNativeEnabled1 = Enable;
            IsImportExportOtherEnabled1 = Enable;
            IsDeleteDataEnabled1 = Enable;
            IsPrintPatientDemoDataEnabled1 = Enable;
            IsViewNoahRelatedActionsEnabled1 = Enable;
            IsPrintNoahRelatedActionsEnabled1 = Enable;
            IsInstUinstModulesEnabled1 = Enable;
            IsDbAdmEnabled1 = Enable;
            IsSetupPatientDemoDataEnabled1 = Enable;
            IsViewActivityFileEnabled1 = Enable;
        }

        /// <summary>
        /// Enables/Disables usr rights for Level2
        /// </summary>
        /// <param name="Enable"></param>
        private void UserLevel2EnableAll(bool Enable)
        {
            // Same eleven flags for the Level2 column.
            IsSetUserPasswordEnabled2 = Enable;
            IsImportExportNativeEnabled2 = Enable;
            IsImportExportOtherEnabled2 = Enable;
            IsDeleteDataEnabled2 = Enable;
            IsPrintPatientDemoDataEnabled2 = Enable;
            IsViewNoahRelatedActionsEnabled2 = Enable;
            IsPrintNoahRelatedActionsEnabled2 = Enable;
            IsInstUinstModulesEnabled2 = Enable;
            IsDbAdmEnabled2 = Enable;
            IsSetupPatientDemoDataEnabled2 = Enable;
            IsViewActivityFileEnabled2 = Enable;
        }

        /// <summary>
        /// Enbales/Disables Logon Administration tab
        /// </summary>
        /// <param name="Enable"></param>
        private void LogonAdmEnableAll(bool Enable)
        {
            // Covers the logon tab's controls.
            IsDisableLoginSystemEnabled = Enable;
            IsBadLogonAttemptsEnabled = Enable;
            IsForcePasswordChangeEnabled = Enable;
            IsPasswordReminderEnabled = Enable;
            // The day-count input stays off when never-expires is selected, even when the tab is
            // enabled.
            IsPPasswordExpiresAfterEnabled = Enable && !RButNeverExpires;
            IsForceStrongPasswordEnabled = Enable;
            IsRButNeverExpiresEnabled = Enable;
            IsRButExpiresAfterEnabled = Enable;
        }

        /// <summary>
        /// Logon Administration tab changed
        /// </summary>
        /// <param name="Enable"></param>
        private void LoginSystemInfChanged(bool Enable)
        {
            // Logon counterpart of UserRightsChanged; it shares OK and Apply with it, so whichever
            // runs last decides their state.
            IsOkEnabled = Enable;
            IsApplyEnabled = Enable;
            LoginSystemInfDirty = Enable;
        }

        /// <summary>
        /// Fills the three slots used by GetUsers; it must run before GetUsers or RoleName would be
        /// taken from unset entries.
        /// </summary>
        private void GetUserRoleNames()
        {      
            UserRoleNames[0] = Text.Get("UserAdministrationRes:tbAdministrator");//"Administrator";
            UserRoleNames[1] = Text.Get("UserAdministrationRes:tbLevel1");//"Level 1";
            UserRoleNames[2] = Text.Get("UserAdministrationRes:tbLevel2");//"Level 2";
        }

        /// <summary>
        /// Used after a delete, when the old selection no longer refers to an active user in the
        /// list.
        /// </summary>
        private void DisableButtos()
        {
            IsEditEnabled = IsDeleteEnabled = false;
        }

        /// <summary>
        /// Gets users from UserManeger
        /// </summary>
        private void GetUsers()
        {
            // Replaces the whole list from the UserManager, which also drops any SelectedUser
            // references into the previous list.
            Users = _userManager.GetUserList();
            InactiveUsers = new List<User>();
            if (Users != null)
            {               
                // Walks backwards so RemoveAt does not shift items not yet visited; for example,
                // [A active, B inactive, C inactive] gives Users [A] and InactiveUsers [C, B], in
                // reverse order.
                for (int i = Users.Count - 1; i > -1; i--)
                {
                    if (Users[i].UserActive)
                    {
                        // Only active users get a display role name.
                        Users[i].RoleName = UserRoleNames[(int)Users[i].Role.RoleID];
                    }
                    else
                    {
                        InactiveUsers.Add(Users[i]);
                        Users.RemoveAt(i);
                    }                   
                }                
            }
        }

        /// <summary>
        /// True when any bit of Selected is set in the mask; for example, a mask holding DeleteData
        /// and DBAdm gives true for DeleteData and false for SetUserPassword.
        /// </summary>
        private bool ToBool(NoahSystemCS_SharedLib.UserRights ur, NoahSystemCS_SharedLib.UserRights Selected)
        {
            if ((ur & Selected) != 0)
                return true;
            return false;
        }
        /// <summary>
        /// Returns the bit when the checkbox is set and 0 otherwise, so OR-ing the results builds
        /// the mask.
        /// </summary>
        private NoahSystemCS_SharedLib.UserRights ToBit(bool ItemSet, NoahSystemCS_SharedLib.UserRights Bit)
        {
            if (!ItemSet)
                return 0;
            return Bit;
        }

        /// <summary>
        /// Sets selected user rights into object to send it to UserApplicationSettings
        /// </summary>
        /// <returns></returns>
        private UserRole[] GetUserRoles()
        {
            // Builds each level's mask from scratch, so a bit not covered by a checkbox is cleared
            // when the roles are saved.
            NoahSystemCS_SharedLib.UserRights level1Rights = 0;
            // ToBit is given a constant false here, so SetUserCnfOptions is never set for Level1
            // or Level2 and those levels can never hold that right.
            level1Rights = level1Rights | ToBit(false, NoahSystemCS_SharedLib.UserRights.SetUserCnfOptions);
            level1Rights = level1Rights | ToBit(SetUserPassword1, NoahSystemCS_SharedLib.UserRights.SetUserPassword);
            level1Rights = level1Rights | ToBit(ImportExportNative1, NoahSystemCS_SharedLib.UserRights.ImpExpNativeNoahFormat);
            level1Rights = level1Rights | ToBit(ImportExportOther1, NoahSystemCS_SharedLib.UserRights.ImpExpOtherFormat);
            level1Rights = level1Rights | ToBit(DeleteData1, NoahSystemCS_SharedLib.UserRights.DeleteData);
            level1Rights = level1Rights | ToBit(PrintPatientDemoData1, NoahSystemCS_SharedLib.UserRights.PrintClientDemographicData);
            level1Rights = level1Rights | ToBit(ViewNoahRelatedActions1, NoahSystemCS_SharedLib.UserRights.ViewNoahRelatedActions);
            level1Rights = level1Rights | ToBit(PrintNoahRelatedActions1, NoahSystemCS_SharedLib.UserRights.PrintNoahRelatedActions);
            level1Rights = level1Rights | ToBit(InstUinstModules1, NoahSystemCS_SharedLib.UserRights.InstUInstModules);
            level1Rights = level1Rights | ToBit(DbAdm1, NoahSystemCS_SharedLib.UserRights.DBAdm);
            level1Rights = level1Rights | ToBit(SetupPatientDemoData1, NoahSystemCS_SharedLib.UserRights.SetupClientDemographicData);
            level1Rights = level1Rights | ToBit(ViewActivityFile1, NoahSystemCS_SharedLib.UserRights.ViewActivityLogFile);
            // Writes into the element held by _userRoles; element 0 is left exactly as it was
            // loaded.
            _userRoles[1].Rights = level1Rights;

            NoahSystemCS_SharedLib.UserRights level2Rights = 0;
            level2Rights = level2Rights | ToBit(false, NoahSystemCS_SharedLib.UserRights.SetUserCnfOptions);
            level2Rights = level2Rights | ToBit(SetUserPassword2, NoahSystemCS_SharedLib.UserRights.SetUserPassword);
            level2Rights = level2Rights | ToBit(ImportExportNative2, NoahSystemCS_SharedLib.UserRights.ImpExpNativeNoahFormat);
            level2Rights = level2Rights | ToBit(ImportExportOther2, NoahSystemCS_SharedLib.UserRights.ImpExpOtherFormat);
            level2Rights = level2Rights | ToBit(DeleteData2, NoahSystemCS_SharedLib.UserRights.DeleteData);
            level2Rights = level2Rights | ToBit(PrintPatientDemoData2, NoahSystemCS_SharedLib.UserRights.PrintClientDemographicData);
            level2Rights = level2Rights | ToBit(ViewNoahRelatedActions2, NoahSystemCS_SharedLib.UserRights.ViewNoahRelatedActions);
            level2Rights = level2Rights | ToBit(PrintNoahRelatedActions2, NoahSystemCS_SharedLib.UserRights.PrintNoahRelatedActions);
            level2Rights = level2Rights | ToBit(InstUinstModules2, NoahSystemCS_SharedLib.UserRights.InstUInstModules);
            level2Rights = level2Rights | ToBit(DbAdm2, NoahSystemCS_SharedLib.UserRights.DBAdm);
            level2Rights = level2Rights | ToBit(SetupPatientDemoData2, NoahSystemCS_SharedLib.UserRights.SetupClientDemographicData);
            level2Rights = level2Rights | ToBit(ViewActivityFile2, NoahSystemCS_SharedLib.UserRights.ViewActivityLogFile);
            // Level2 goes into element 2 in the same way, so the array needs at least three
            // entries.
            _userRoles[2].Rights = level2Rights;

            // Returns the same array it modified in place; SaveData ignores the return value and
            // saves the field.
            return _userRoles;
        }

        /// <summary>
        /// Sets user rights in UserAdministration "User" tab
        /// </summary>
        /// <param name="ur"></param>
        private void SetUserRoles(UserRole[] ur)
        {
            // A null array is ignored and the current checkboxes stay as they are.
            if (ur != null)
            {
                // Only elements 1 and 2 are read; element 0's rights are never shown.
                NoahSystemCS_SharedLib.UserRights level1Rights = ur[1].Rights;
                SetUserPassword1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.SetUserPassword);
                ImportExportNative1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.ImpExpNativeNoahFormat);
                ImportExportOther1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.ImpExpOtherFormat);
                DeleteData1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.DeleteData);
                PrintPatientDemoData1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.PrintClientDemographicData);
                ViewNoahRelatedActions1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.ViewNoahRelatedActions);
                PrintNoahRelatedActions1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.PrintNoahRelatedActions);
                InstUinstModules1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.InstUInstModules);
                DbAdm1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.DBAdm);
                SetupPatientDemoData1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.SetupClientDemographicData);
                ViewActivityFile1 = ToBool(level1Rights, NoahSystemCS_SharedLib.UserRights.ViewActivityLogFile);

                NoahSystemCS_SharedLib.UserRights level2Rights = ur[2].Rights;
                SetUserPassword2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.SetUserPassword);
                ImportExportNative2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.ImpExpNativeNoahFormat);
                ImportExportOther2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.ImpExpOtherFormat);
                DeleteData2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.DeleteData);
                PrintPatientDemoData2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.PrintClientDemographicData);
                ViewNoahRelatedActions2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.ViewNoahRelatedActions);
                PrintNoahRelatedActions2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.PrintNoahRelatedActions);
                InstUinstModules2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.InstUInstModules);
                DbAdm2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.DBAdm);
                SetupPatientDemoData2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.SetupClientDemographicData);
                ViewActivityFile2 = ToBool(level2Rights, NoahSystemCS_SharedLib.UserRights.ViewActivityLogFile);

                // Takes the passed array as the working roles, so after Default a later save
                // modifies and stores that defaults array.
                _userRoles = ur;
            }
        }

        /// <summary>
        /// Sets data from object recived from UserApplicationSettings in "Logon Administation" tab
        /// </summary>
        private void UpdateLogonAdmTab()
        {
            // Numbers are turned into text for the input boxes; when these differ from the current
            // text they raise the logon dirty flag, which callers clear afterwards.
            BadLogonAttempts = _loginSystemInf.LockAccountAfterBadAtempts.ToString();
            PasswordExpiresAfter = _loginSystemInf.PasswordExpiresAfter.ToString();
            ForcePasswordChange = _loginSystemInf.ForcePasswordChange;
            PasswordReminder = _loginSystemInf.PasswordReminder;
            ForceStrongPassword = _loginSystemInf.ForceStrongPassword;
            // The two radio options are set as complements of the stored flag, and the
            // never-expires setter also switches the day-count input.
            RButNeverExpires = _loginSystemInf.PasswordNeverExpires;
            RButExpiresAfter = !_loginSystemInf.PasswordNeverExpires;
            // Runs after the values above; if it changes the value, the DisableLoginSystem setter
            // calls this method once more, and that second pass finds no change and stops.
            DisableLoginSystem = !(_loginSystemInf.LoginSystemEnabled);

            // Enabled state follows whether the login system is enabled; the DisableLoginSystem
            // checkbox itself is left as it was.
            IsBadLogonAttemptsEnabled = !DisableLoginSystem;
            IsForcePasswordChangeEnabled = !DisableLoginSystem;
            IsForceStrongPasswordEnabled = !DisableLoginSystem;
            IsPasswordReminderEnabled = !DisableLoginSystem;
            // For example, login enabled and never-expires true gives false, so the day-count
            // input stays locked.
            IsPPasswordExpiresAfterEnabled = !DisableLoginSystem && !_loginSystemInf.PasswordNeverExpires;
            IsRButNeverExpiresEnabled = !DisableLoginSystem;
            IsRButExpiresAfterEnabled = !DisableLoginSystem;            
        }

        /// <summary>
        /// Enables/Disables all items in UserAdministration
        /// </summary>
        /// <param name="isEnabled"></param>
        private void EnableAll(bool isEnabled)
        {
            // Enables or disables both rights columns, the logon tab, New and Default as one unit.
            UserLevel1EnableAll(isEnabled);
            UserLevel2EnableAll(isEnabled);
            LogonAdmEnableAll(isEnabled);
            IsNewEnabled = isEnabled;
            IsDefaultCommandEnabled = isEnabled;
        }
        #endregion 

        #region Administrator COMMANDS
        /// <summary>
        /// Passes null as the user to edit, which the dialog receives as a new-user request, plus
        /// both lists and the WSI visibility.
        /// </summary>
        private void OnNewUserCommand(object sender)
        {
            AddEditUserWindow userWin = new AddEditUserWindow(_CurrentUser, _userManager, null,_users,InactiveUsers, hideWSI);
            bool? res = userWin.ShowDialog();//true: OK -> get users later
            // A canceled dialog leaves the list as it is.
            if (res == true)
            {
                GetUsers();
            }
        }

        /// <summary>
        /// Reads SelectedUser.Id directly, so it expects a selection to exist.
        /// </summary>
        private void OnEditUserCommand(object sender)
        {
            // The id is captured first because GetUsers replaces every User object and the old
            // selection reference would no longer be in the list.
            int SelectedID = SelectedUser.Id;
            // Passes the selected user so the dialog edits that record.
            AddEditUserWindow userWin = new AddEditUserWindow(_CurrentUser, _userManager, _selectedUser,_users,InactiveUsers, hideWSI);
            bool? res = userWin.ShowDialog();//true: OK -> get users later
            if (res == true)
            {
                GetUsers();
            }
            //Get user with same ID from the new list
            for (int i = 0; i < Users.Count; i++)
            {
                // Reselects by id after the dialog; for example, if user 7 was edited and
                // reloaded, the new object with Id 7 becomes SelectedUser, which also reruns the
                // Edit and Delete rules.
                if (SelectedID == Users[i].Id)
                {
                    SelectedUser = Users[i];
                    break;
                }
            }
        }

        /// <summary>
        /// Deletion is soft: the user is marked inactive and stored back, not removed.
        /// </summary>
        private void OnDeleteUserCommand(object sender)
        {
            // An account whose Name equals this fixed literal is refused with a message and cannot
            // be deleted.
            if (_selectedUser.Name == "ABC")
            {
                MessageBox.Show(Text.Get("ErrorMessagesRes:tbDeleteDefaultUser"), Text.Get("UserAdministrationRes:tbNoah4"),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);                
                return;
            }
            // Asks for confirmation with the user's UserName; any answer other than Yes leaves the
            // user as it is.
            if (MessageBox.Show(Text.Get("UserAdministrationRes:txtDeleteUser") + " " + _selectedUser.UserName, 
                Text.Get("UserAdministrationRes:tbNoah4"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _selectedUser.UserActive = false; //MarkAsDelete
                // Stores the inactive state through the UserManager.
                _userManager.PutUser(_selectedUser);
                // Reloading moves the deleted user from Users into InactiveUsers.
                GetUsers();
                // The selection still points at the deleted object, so both buttons are switched
                // off.
                DisableButtos();
            }
        }        

        void OnOkCommand(object sender)
        {
            SaveData();
        }

        void OnApplyCommand(object sender)
        {
            SaveData();
        }
        #endregion

        /// <summary>
        /// Loads the defaults from the UserManager; only the checkboxes change, and they are stored
        /// only after OK or Apply.
        /// </summary>
        private void OnDefaultCommand(object sender)
        {
            UserRole[] def = _userManager.GetDefaultUserRoles();
            // A null result keeps the current checkboxes.
            if(def !=null)
                SetUserRoles(def);
        }

        /// <summary>
        /// Everything depends on the BusinessAPI; with null, no manager is created and every
        /// control is disabled.
        /// </summary>
        public AdminCtrlViewModel(Privevex.Noah.BusinessAPI.BusinessAPI ba)
        {
            if (ba != null)
            {
                _businessAPI = ba;
                _userManager = new UserManager.UserManager(ba);
                // Roles and logon settings are read before any display work, since SetUserRoles
                // and UpdateLogonAdmTab read these fields.
                _userRoles = _userManager.GetUserRoles();
                _loginSystemInf = _userManager.GetLoginSystemInf();

                // Role names must exist before GetUsers assigns RoleName values.
                GetUserRoleNames();
                GetUsers();
                // This pass raises the rights dirty flag through the setters whenever a value
                // changes from its false default.
                SetUserRoles(_userRoles);
                // This pass can raise the logon dirty flag and enable OK and Apply.
                UpdateLogonAdmTab();
                // Runs after both loads, so OK and Apply end up disabled and the rights are clean;
                // the logon flag is cleared separately further down.
                UserRightsChanged(false);

                // Fetches the full user record for the logged-on id so that its Role and rights
                // can be inspected.
                _CurrentUser = _userManager.GetUser(ba.CurrentUser.UserID);
                if(_CurrentUser.Role != null)
                { 
                    NoahSystemCS_SharedLib.UserRights CurrentUserRights = _CurrentUser.Role.Rights;
                    // This single right decides whether the user may change any option at all; for
                    // example, an administrator role without it gets every control disabled.
                    bool canSetUserOptions = ToBool(CurrentUserRights, NoahSystemCS_SharedLib.UserRights.SetUserCnfOptions);
                    // The role picks which parts the SetUserCnfOptions right unlocks.
                    switch (_CurrentUser.Role.RoleID)
                    {
                        // Administrators get both rights columns, the logon tab, New and Default.
                        case RoleID.Administrator:
                            EnableAll(canSetUserOptions);
                            break;
                        // Level1 users may edit only the Level1 column and the logon tab, and
                        // never create users or load defaults.
                        case RoleID.Level1:
                            UserLevel1EnableAll(canSetUserOptions);
                            UserLevel2EnableAll(false);
                            LogonAdmEnableAll(canSetUserOptions);
                            IsDefaultCommandEnabled = false;
                            IsNewEnabled = false;
                            break;
                        // Level2 mirrors Level1 with the columns swapped.
                        case RoleID.Level2:
                            UserLevel2EnableAll(canSetUserOptions);
                            UserLevel1EnableAll(false);
                            LogonAdmEnableAll(canSetUserOptions);
                            IsDefaultCommandEnabled = false;
                            IsNewEnabled = false;
                            break;
                        // Any other role is fully locked.
                        default:
                            EnableAll(false);
                            break;
                    }
                }
                // Clears the logon dirty flag left over from the initial UpdateLogonAdmTab; OK and
                // Apply were already turned off above.
                LoginSystemInfDirty = false;
                // Runs last so hideWSI has its value before the add or edit dialog can be opened.
                GetWSIConfiguration();
            }
            else
                EnableAll(false);
                        
        }

        #region Data handling
        /// <summary>
        /// Shared by OK and Apply; each part is written only if it is dirty, so a click with no
        /// changes sends nothing.
        /// </summary>
        public void SaveData()
        {
            if (UserRightsDirty)
            {
                //Save user rights
                GetUserRoles();
                // The masks are rebuilt from the checkboxes first, then the whole role array is
                // sent in one call.
                _userManager.PutUserRoles(_userRoles);
                // Clearing also switches off OK and Apply.
                UserRightsChanged(false);
            }
            // Logon settings are handled after the rights, so this reset runs last and leaves OK
            // and Apply off when both parts were saved.
            if (LoginSystemInfDirty)
            {
                //Save LoginSystemInf     
                if (this.DisableLoginSystem)
                {
                    // While the login system is disabled only that flag is updated; the other
                    // logon values in the object stay as they were.
                    _loginSystemInf.LoginSystemEnabled = false;
                }
                else
                {
                    _loginSystemInf.LoginSystemEnabled = true;                  
                    int badAttempts;
                    // Non-numeric input keeps the stored value; for example, typing "abc" leaves
                    // LockAccountAfterBadAtempts unchanged, and the refresh below puts the stored
                    // number back into the box.
                    if (int.TryParse(this.BadLogonAttempts, out badAttempts))
                        _loginSystemInf.LockAccountAfterBadAtempts = badAttempts;
                    // Only the never-expires option is stored, and the expires-after option is
                    // taken as its inverse.
                    _loginSystemInf.PasswordNeverExpires = this.RButNeverExpires;
                    int expiresAfter;
                    // Parsed the same way as the attempt count, with the stored value kept on
                    // failure.
                    if (int.TryParse(this.PasswordExpiresAfter, out expiresAfter))
                        _loginSystemInf.PasswordExpiresAfter = expiresAfter;
                    _loginSystemInf.ForcePasswordChange = this.ForcePasswordChange;
                    _loginSystemInf.PasswordReminder = this.PasswordReminder;
                    _loginSystemInf.ForceStrongPassword = this.ForceStrongPassword;                    
                }
                //Send to UserManagerApplicationSettings
                _userManager.SetLoginSystemInf(_loginSystemInf);   
                // Reloads the boxes from the saved object, which turns unparseable text back into
                // the stored numbers and resets the enabled states.
                UpdateLogonAdmTab();
                // Must follow the refresh, which may have raised the dirty flag again through the
                // text setters.
                LoginSystemInfChanged(false);
            }            
        }
        #endregion

        #region WSI Patient Data Upload
        /// <summary>
        /// Stays null when the query fails or returns another type, which hideWSI treats as WSI
        /// being off.
        /// </summary>
        private NoahSystemCS_SharedLib.Noah4WSIConfiguration wsiconfig;

        /// <summary>
        /// Fetches the WSI settings once, from the constructor.
        /// </summary>
        private void GetWSIConfiguration()
        {
            try
            {
                // Sends a GetWSIConfiguration system command through the BusinessAPI; the 'as'
                // cast turns a reply of any other type into null.
                wsiconfig = DatabaseCommandHandler(new NoahSystemCS_SharedLib.Noah4SystemCommand()
                { Command = NoahSystemCS_SharedLib.Noah4SystemCommandEnum.GetWSIConfiguration, Data = null }) as NoahSystemCS_SharedLib.Noah4WSIConfiguration;
            }
            catch (Exception ex)
            {
                // Failures are logged to the "System" logger and do not stop construction.
                ILog _log = LogManager.GetLogger("System");
                _log.Error("AdminCtrl.GetWSIConfiguration: ", ex);
            }
        }

        /// <summary>
        /// Passed to the add and edit dialogs; it is true unless a configuration was loaded and its
        /// IsManuelTransmissionEnabled is true.
        /// </summary>
        private bool hideWSI
        {
            get
            {
                if (wsiconfig == null || wsiconfig.IsManuelTransmissionEnabled == false)
                    return true;
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Passes a command to Noah's databaseserver
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        private object DatabaseCommandHandler(object cmd)
        {
            // Without a BusinessAPI no command is sent.
            if (_businessAPI != null)
            {
                object cmdt = cmd;
                // The command is passed by ref, so the handler can replace it with its reply;
                // whatever the variable holds afterwards is returned.
                _businessAPI.HandleNoahDataWrapper(ref cmdt);
                return cmdt;
            }

            // Callers receive null here, which GetWSIConfiguration treats like a missing
            // configuration.
            return null;
        }
    }
}
