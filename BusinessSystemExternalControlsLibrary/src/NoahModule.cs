using System;
using System.Windows.Input;
using Module = Privevex.Noah.BusinessAPI.Module;

namespace BusinessSystemExternalControlsLibrary
{
    /// <summary>
    /// A module as the module bar shows it: its place on the bar and whether it is running.
    /// </summary>
    public class NoahModule : ViewModelBase
    {
        private bool _isActive;

        public Module Module { get; set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                if (_isActive != value)
                {
                    _isActive = value;
                    OnPropertyChanged("IsActive");
                }
            }
        }

        public bool IsDisplayable { get; set; }

        public int Position { get; set; }

        public ICommand MenuConfigModuleBarCommand { get; set; }

        public Action<object> ModuleBarButtonClickAction { get; set; }
    }
}
