/*
 * Backs a dialog for viewing and changing the administrator e-mail address kept in configuration
 * storage. On construction it reads the stored address by sending a GetConfigurationDataObjects
 * command through BusinessAPI.HandleNoahDataWrapper. It keeps a copy of that address in
 * _bufferedEmail, and each later edit is compared with the copy to enable or disable the OK
 * button. OK first checks the address format; when the check fails, it shows a localized message
 * and keeps the dialog open. Otherwise it writes the address back with a
 * PutConfigurationDataByPropertyValue command, but only if it differs from the copy, and then
 * closes. Both commands close the window by setting DialogResult to false.
 */
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Implementation;
using CommonControlsLibrary.Implementation;
using Privevex.Noah.BusinessAPI;
using log4net;
using NoahDataInterfaces;
using NoahSystemCS_SharedLib;
using System;
using System.Windows;
using System.Windows.Input;

namespace BusinessSystemControlsLibrary.ViewModel
{
    public class AdminEmailWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// These are the scope and property name under which the address is stored. The property
        /// name is also what the AdminEmail setter passes to OnPropertyChanged, where it matches
        /// that property's name.
        /// </summary>
        private const string ADMIN_EMAIL_SCOPE = "AdminEmailScope";
        private const string ADMIN_EMAIL_SCOPE_PROPERTY = "AdminEmail";

        private BusinessAPI _businessAPI;
        private string _adminEmail;
        private string _message;
        private bool _isOkButtonEnabled;
        /// <summary>
        /// Holds the value read at construction. It is the baseline for deciding whether the
        /// address was edited and needs saving.
        /// </summary>
        private string _bufferedEmail;

        private ICommand _okCommand;
        private ICommand _cancelButtonCommand;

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

        public ICommand CancelCommand
        {
            get
            {
                if (_cancelButtonCommand == null)
                {
                    _cancelButtonCommand = new DelegateCommand<object>(OnCancelCommand, false);
                }
                return _cancelButtonCommand;
            }
        }

        public string AdminEmail
        {
            get { return _adminEmail; }
            set
            {
                if (_adminEmail != value)
                {
                    _adminEmail = value;

                    // OK is enabled only while the text differs from the loaded value, so typing
                    // the original back disables it again.
                    if (!AdminEmail.Equals(_bufferedEmail))
                    {
                        IsOkButtonEnabled = true;
                    }
                    else
                    {
                        IsOkButtonEnabled = false;
                    }

                    OnPropertyChanged(ADMIN_EMAIL_SCOPE_PROPERTY);
                }
            }
        }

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

        public bool IsOkButtonEnabled
        {
            get { return _isOkButtonEnabled; }
            set
            {
                if (_isOkButtonEnabled != value)
                {
                    _isOkButtonEnabled = value;
                    OnPropertyChanged("IsOkButtonEnabled");
                }
            }
        }

        public AdminEmailWindowViewModel(BusinessAPI businessServer)
        {
            try
            {
                _businessAPI = businessServer;
                // This setter call runs before _bufferedEmail is assigned, so it enables OK; the
                // next two lines record the baseline and disable OK again. If no address is
                // stored, GetConfigData returns null, which equals the initial field, so the
                // setter body does not run.
                AdminEmail = GetConfigData(ADMIN_EMAIL_SCOPE, ADMIN_EMAIL_SCOPE_PROPERTY);
                _bufferedEmail = AdminEmail;
                IsOkButtonEnabled = false;
            }
            catch (Exception e)
            {
                l.log.Debug("BusinessSystemControlsLibrary.ViewModel.AdminEmailWindowViewModel.ctor()" + e);
                throw;
            }
        }

        private void OnOkCommand(object obj)
        {
            try
            {
                Window window = obj as Window;

                bool isValidEmail = Helper.IsValidEmail(AdminEmail);
                // An invalid address leaves the dialog open with a message, and nothing is saved.
                if (!isValidEmail)
                {
                    Message = DefaultConfigurationData.GetResourceByName("MiscRes:tbInvalidEmailFormat");
                    return;
                }

                // Saves only when the address changed; an unchanged valid address just closes the
                // dialog.
                if (_bufferedEmail != AdminEmail)
                {
                    PutConfigData(ADMIN_EMAIL_SCOPE, ADMIN_EMAIL_SCOPE_PROPERTY, AdminEmail);
                }

                window.DialogResult = false;
            }
            catch (Exception e)
            {
                l.log.ErrorFormat(
                    ("BusinessSystemControlsLibrary.ViewModel.AdminEmailWindowViewModel.OnOkCommand() " + e));
                throw;
            }
        }

        /// <summary>
        /// Requests every configuration entry in the given scope and returns the Value of the first
        /// entry whose Property equals the requested name. It returns null when the result is null,
        /// when no entry matches, or after logging a NoahDatabaseException. Any other exception is
        /// logged and rethrown.
        /// </summary>
        public string GetConfigData(string scope, string property)
        {
            try
            {
                object obj = new object();
                Noah4SystemCommand cmd = new Noah4SystemCommand();
                cmd.Command = Noah4SystemCommandEnum.GetConfigurationDataObjects;
                Noah4ConfigurationDataByPropertyValue param = new Noah4ConfigurationDataByPropertyValue();
                param.Scope = scope;
                cmd.Data = param;
                obj = cmd;
                // HandleNoahDataWrapper receives the command through obj and replaces it with the
                // result. That result is then cast directly to an array of entries.
                _businessAPI.HandleNoahDataWrapper(ref obj);
                var values = (Noah4ConfigurationDataByPropertyValue[])obj;
                if (values == null)
                    return null;

                foreach (var value in values)
                {
                    if (value.Property == property)
                    {
                        return value.Value;
                    }
                }
            }
            catch (NoahDatabaseException e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.AdminEmailWindowViewModel.GetConfigData() " + e);
            }
            catch (Exception e)
            {
                l.log.Error(("BusinessSystemControlsLibrary.ViewModel.AdminEmailWindowViewModel.GetConfigData() " + e));
                throw;
            }

            return null;
        }

        /// <summary>
        /// Builds a put command that carries the scope, property and value, and returns whatever
        /// HandleNoahDataWrapper leaves in obj. Any exception is logged and rethrown, so a failed
        /// save propagates out of OnOkCommand.
        /// </summary>
        public object PutConfigData(string scope, string property, string value)
        {
            try
            {
                object obj = new object();
                Noah4SystemCommand cmd = new Noah4SystemCommand();
                cmd.Command = Noah4SystemCommandEnum.PutConfigurationDataByPropertyValue;
                Noah4ConfigurationDataByPropertyValue param = new Noah4ConfigurationDataByPropertyValue();
                param.Scope = scope;
                param.Property = property;
                param.Value = value;
                cmd.Data = param;
                obj = cmd;
                _businessAPI.HandleNoahDataWrapper(ref obj);
                return obj;
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.AdminEmailWindowViewModel.PutConfigData() " + e);
                throw;
            }
        }

        /// <summary>
        /// Closes without saving, whatever has been typed.
        /// </summary>
        private void OnCancelCommand(object obj)
        {
            Window window = obj as Window;
            window.DialogResult = false;
        }

    }
}
