/*
 * Holds one patient-numbering flag and raises a change notification for it only when a set
 * actually changes the value.
 */
using BusinessSystemExternalControlsLibrary;

namespace NoahServerAdministration
{
    class PNModel:ViewModelBase
    {
        private bool _patientNumberingSelection;

        public bool PatientNumberingSelection
        {
            get
            {
                return _patientNumberingSelection;
            }
            set
            {
                if (_patientNumberingSelection != value)
                {
                    _patientNumberingSelection = value;
                    OnPropertyChanged("PatientNumberingSelection");
                }
            }

        }
    }
}
