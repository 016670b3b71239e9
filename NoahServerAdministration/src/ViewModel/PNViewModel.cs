/*
 * Exposes the stored patient-numbering mode as two mutually exclusive booleans bound to the radio
 * buttons, and reads or writes it through the business API passed in. The stored value is a bool
 * where true means automatic numbering. updateRadioButton copies it into the two properties,
 * getDBValue reads it afresh on each call, and changepatientNumbering writes a new one.
 */
using System;
using System.Windows.Controls;
using BusinessSystemExternalControlsLibrary;
using Privevex.Noah.BusinessAPI;
using log4net;
using NoahSystemCS_SharedLib;
using System.Windows.Forms;
using RadioButton = System.Windows.Controls.RadioButton;

namespace NoahServerAdministration.ViewModel
{
    class PNViewModel:ViewModelBase
    {
        private BusinessAPI _businessAPI;
        private Boolean _patientNumberingAutoSelected;
        private Boolean _patientNumberingManuallySelected;


        #region DatabaseCommandHandler
        /// <summary>
        /// The API replaces the command with its result through the ref argument. Unlike the
        /// control's handler, this one throws when no API is set. Callers unbox the answer to bool,
        /// so a non-bool answer throws InvalidCastException.
        /// </summary>
        private object DatabaseCommandHandler(Object cmd)
        {
            if (_businessAPI != null)
            {
                Object result = cmd;
                _businessAPI.HandleNoahDataWrapper(ref result);
                return result;
            }
            throw new ApplicationException("BusinessAPI object not set in PatientManager");
        }
        #endregion

        public PNViewModel(BusinessAPI ba)
        {
            _businessAPI = ba;
        }

        public Boolean PatientNumberingAutoSelected
        {
            get
            {
                return _patientNumberingAutoSelected;
            }
            // Raises a notification only on a real change, so setting the same value again does
            // not disturb the bindings.
            set
            {

                if (_patientNumberingAutoSelected != value)
                {

                    _patientNumberingAutoSelected = value;
                    OnPropertyChanged("PatientNumberingAutoSelected");
                }

            }
        }
        public Boolean PatientNumberingManuallySelected
        {
            get
            {
                return _patientNumberingManuallySelected;
            }
            set
            {
                if (_patientNumberingManuallySelected != value)
                {

                    _patientNumberingManuallySelected = value;
                    OnPropertyChanged("PatientNumberingManuallySelected");
                }
            }
        }

        /// <summary>
        /// Each branch sets the property for the stored mode to true before clearing the other one,
        /// so after the call exactly one of the two is true.
        /// </summary>
        public void updateRadioButton()
        {

                    if ((bool)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientNumbering }))
                    {
                        PatientNumberingAutoSelected = true;
                        PatientNumberingManuallySelected = false;

                    }
                    else if (!(bool)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientNumbering }))
                    {
                        PatientNumberingManuallySelected = true;
                        PatientNumberingAutoSelected = false;
                    }
                    else
                    {
                        System.Windows.Forms.MessageBox.Show("Error");
                    }
                }

        public Boolean getDBValue()
        {
            bool getBoolDB = (bool)DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.GetPatientNumbering });
            return getBoolDB;
        }

        /// <summary>
        /// true stores automatic numbering and false stores manual; the answer from the write is
        /// discarded.
        /// </summary>
        public void changepatientNumbering(Boolean value)
        {
            if (value == true)
            {
                DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutPatientNumbering, Data = true });
            }
            else
            {
                DatabaseCommandHandler(new Noah4SystemCommand { Command = Noah4SystemCommandEnum.PutPatientNumbering, Data = false });
            }
        }

    }
}
