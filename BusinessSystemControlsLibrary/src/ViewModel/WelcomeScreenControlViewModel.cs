/*
 * Holds the three commands that the welcome screen's buttons bind to. The owner assigns them, and
 * none is created here. Each setter notifies only when a different instance is assigned, so
 * commands can be set after the view has bound. Until a command is assigned it is null.
 */
using BusinessSystemExternalControlsLibrary;
using System.Windows.Input;

namespace BusinessSystemControlsLibrary.ViewModel
{
    /// <summary>The welcome screen shown while no patient is selected: add, import or select a patient.</summary>
    public class WelcomeScreenControlViewModel : ViewModelBase
    {
        private ICommand _addPatientCommand;
        private ICommand _importPatientsCommand;
        private ICommand _selectPatientCommand;

        /// <summary>
        /// Compared by reference; assigning the same instance again raises nothing.
        /// </summary>
        public ICommand AddPatientCommand
        {
            get { return _addPatientCommand; }
            set
            {
                if (_addPatientCommand != value)
                {
                    _addPatientCommand = value;
                    OnPropertyChanged("AddPatientCommand");
                }
            }
        }

        public ICommand ImportPatientsCommand
        {
            get { return _importPatientsCommand; }
            set
            {
                if (_importPatientsCommand != value)
                {
                    _importPatientsCommand = value;
                    OnPropertyChanged("ImportPatientsCommand");
                }
            }
        }

        public ICommand SelectPatientCommand
        {
            get { return _selectPatientCommand; }
            set
            {
                if (_selectPatientCommand != value)
                {
                    _selectPatientCommand = value;
                    OnPropertyChanged("SelectPatientCommand");
                }
            }
        }
    }
}
