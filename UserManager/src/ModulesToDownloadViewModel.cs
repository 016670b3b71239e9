using System.Windows;
using System.Windows.Input;
using BusinessSystemExternalControlsLibrary;
using CommonControlsLibrary;
using NoahDataInterfaces;

namespace UserManager
{
    /// <summary>
    /// The modules that the business server offers for download, each with the action the user
    /// chooses for it from the choices in its UpdateAction.
    /// </summary>
    public class ModulesToDownloadViewModel : ViewModelBase
    {
        private ThreadSafeObservableCollection<InstallModule> _moduleCollection;
        private ICommand _okCommand;

        public ThreadSafeObservableCollection<InstallModule> ModuleCollection
        {
            get { return _moduleCollection; }
            set
            {
                _moduleCollection = value;
                OnPropertyChanged("ModuleCollection");
                OnPropertyChanged("UpdateActions");
            }
        }

        /// <summary>The actions to choose from.</summary>
        public string[] UpdateActions
        {
            get { return _moduleCollection == null || _moduleCollection.Count == 0 ? new string[0] : _moduleCollection[0].UpdateAction.Split(':'); }
        }

        public ICommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                    _okCommand = new DelegateCommand<object>(OnOkCommand);
                return _okCommand;
            }
        }

        /// <summary>Each module's UpdateAction becomes the chosen action.</summary>
        private void OnOkCommand(object obj)
        {
            foreach (InstallModule module in ModuleCollection)
            {
                module.UpdateAction = module.UpdateAction.Split(':')[module.actionSelectedIndex];
            }
            ((Window)obj).DialogResult = true;
        }
    }
}
