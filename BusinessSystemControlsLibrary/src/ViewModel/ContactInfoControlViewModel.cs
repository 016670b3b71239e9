/*
 * Backs a collapsible contact-information panel for one patient. GetFieldsValues uses reflection
 * to read the patient property named by each field's ID, formats the value, and joins the
 * non-empty results into ContactInfo, one per line; the clipboard command copies that text.
 * Setting CategoriesSelected splits UserControlSize, minus margins, among the selected categories
 * to compute RectSize. It also moves the contact details to row 1 when any category is selected,
 * and to row 0 otherwise. ActivePatient must be set before GetFieldsValues, and UserControlSize
 * before CategoriesSelected, because those calls read them. The collapse and expand actions resize
 * the panel through the shared ViewProperties.
 */
using BusinessSystemExternalControlsLibrary;
using BusinessSystemExternalControlsLibrary.Converters;
using BusinessSystemExternalControlsLibrary.Implementation;
using BusinessSystemExternalControlsLibrary.Model;
using CommonControlsLibrary.Implementation;
using CommonControlsLibrary.Model;
using log4net;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace BusinessSystemControlsLibrary.ViewModel
{
    public class ContactInfoControlViewModel : ViewModelBase
    {
        private ViewProperties _viewProperties;
        private Patient _activePatient;
        private ObservableCollection<PatientField> _normalViewFields;
        private string _contactInfo;
        private int _RowToShowContactDetails;
        private List<PatientCategory> _categoriesSelected;
        private double _rectSize;
        private double _userControlSize;
        private ICommand _toClipboardlButtonCommand;
        /// <summary>
        /// This class neither creates nor calls this command; whoever builds the view model assigns
        /// it.
        /// </summary>
        public ICommand EditPatientCommand { get; set; }
        public ICommand ToClipboardCommand
        {
            get
            {
                if (_toClipboardlButtonCommand == null)
                {
                    _toClipboardlButtonCommand = new DelegateCommand<object>(OnToClipboardCommand, false);
                }
                return _toClipboardlButtonCommand;
            }
        }

        public string ContactInfo
        {
            get { return _contactInfo; }
            set
            {
                if (_contactInfo != value)
                {
                    _contactInfo = value;
                    OnPropertyChanged("ContactInfo");
                }
            }
        }

        public ViewProperties ViewProperties
        {
            get { return _viewProperties; }
            set
            {
                if (_viewProperties != value)
                {
                    _viewProperties = value;
                    OnPropertyChanged("ViewProperties");
                }
            }
        }

        public Patient ActivePatient
        {
            get { return _activePatient; }
            set
            {
                if (_activePatient != value)
                {
                    _activePatient = value;
                    OnPropertyChanged("ActivePatient");
                }
            }
        }

        public List<PatientCategory> CategoriesSelected
        {
            get { return _categoriesSelected; }
            set
            {
                // Unlike the other setters, this one always recalculates and notifies, even when
                // it is given the same list.
                _categoriesSelected = value;
                CalculateRectSize(_categoriesSelected.Count);
                if (_categoriesSelected.Count > 0)
                {
                    RowToShowContactDetails = 1;
                }
                else
                {
                    RowToShowContactDetails = 0;
                }
                OnPropertyChanged("CategoriesSelected");
            }
        }

        public int RowToShowContactDetails
        {
            get { return _RowToShowContactDetails; }
            set
            {
                _RowToShowContactDetails = value;
                OnPropertyChanged("RowToShowContactDetails");
            }
        }

        public double RectSize
        {
            get { return _rectSize; }
            set
            {
                _rectSize = value;
                OnPropertyChanged("RectSize");
            }
        }

        /// <summary>
        /// Raises no change notification. It is only an input to CalculateRectSize, so it takes
        /// effect at the next CategoriesSelected assignment.
        /// </summary>
        public double UserControlSize
        {
            get { return _userControlSize; }
            set { _userControlSize = value; }
        }

        public ObservableCollection<PatientField> NormalViewFields
        {
            get { return _normalViewFields; }
            set
            {
                if (_normalViewFields != value)
                {
                    _normalViewFields = value;
                    OnPropertyChanged("NormalViewFields");
                }
            }
        }

        public ContactInfoControlViewModel(ViewProperties viewProperties)
        {
            ViewProperties = viewProperties;
        }

        private void CalculateRectSize(int count)
        {
            // 30 is subtracted for margins before dividing. For example, UserControlSize 330 with
            // 4 categories gives round(300 / 4) = 75. With a count of 0 the double division yields
            // infinity instead of throwing.
            double userControlSizeMinusMargins = UserControlSize - 30;
            RectSize = Math.Round(userControlSizeMinusMargins / (double)count);
        }

        /// <summary>
        /// Names of patient properties that never appear in the contact text, even when a field
        /// asks for them.
        /// </summary>
        private bool IgnoreProperty(string propName)
        {
            switch (propName)
            {
                case "ActivePatient":
                case "PatientNo":
                case "CreateDate":
                case "UserID":
                case "CreatedBy":
                case "Comments":
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null for anything that must be left out: ignored names, names with no public
        /// property on the runtime type, null values, DateTime.MinValue, gender codes other than 1
        /// and 2, and blank text. Dates go through BirthDateConverter, gender codes 1 and 2 become
        /// localized words, and every other value is returned unchanged.
        /// </summary>
        private object GetPropValue(Patient src, string propName)
        {
            if (IgnoreProperty(propName))
                return null;

            // When no patient is set, this call throws; GetFieldsValues then logs the error and
            // leaves ContactInfo unchanged.
            var type = (src).GetType();
            if (type == null)
                return null;

            var propertyInfo = type.GetProperty(propName);
            if (propertyInfo == null)
                return null;

            var obj = propertyInfo.GetValue(src, null);
            if (obj == null)
                return null;

            // Every DateTime property, not just the birth date, is formatted with
            // BirthDateConverter. The default value counts as not set.
            if (obj.GetType().FullName == "System.DateTime")
            {
                if (obj.Equals(DateTime.MinValue))
                    return null;

                var converter = new BirthDateConverter();
                return converter.Convert(obj, null, null, null);
            }

            if (propName == "Gender")
            {
                // The gender value is parsed from its text form. A value whose text is not an
                // integer throws, and GetFieldsValues catches that.
                int gender = Int32.Parse(obj.ToString());
                if (gender == 1)
                    return DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldMale");
                if (gender == 2)
                    return DefaultConfigurationData.GetResourceByName("PatientDataRes:fieldFemale");
                return null;
            }

            if (string.IsNullOrWhiteSpace(obj.ToString()))
                return null;

            return obj;
        }

        private void OnToClipboardCommand(object obj)
        {
            // Copies only when a patient is set. The copied text is whatever the last
            // GetFieldsValues call produced.
            if (null != _activePatient)
            {
                Clipboard.SetText(ContactInfo);
            }
        }

        public void GetFieldsValues(ObservableCollection<PatientField> fields)
        {
            try
            {
                string allInfo = "";

                // Fields are taken in collection order. A field whose value resolves to null adds
                // no line at all.
                foreach (var field in fields)
                {
                    var property = GetPropValue(_activePatient, field.ID);
                    if (property != null)
                    {
                        allInfo = allInfo + property + "\n";    // String concatenation with "\n" at the end instead of string.Format()
                    }
                }

                ContactInfo = allInfo;
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.ContactInfoControlViewModel.GetFieldsValues(): " + e);
            }
        }

        public void OnCollapsedAction(object obj)
        {
            try
            {
                // A collapsed panel is a fixed 35 pixels high; expanding restores one star share
                // of the grid.
                ViewProperties.ContactInfoControlHeight = new GridLength(35, GridUnitType.Pixel);
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.ContactInfoControlViewModel.OnCollapsedAction(): " + e);
            }
        }

        public void OnExpandedAction(object obj)
        {
            try
            {
                ViewProperties.ContactInfoControlHeight = new GridLength(1, GridUnitType.Star);
            }
            catch (Exception e)
            {
                l.log.Error("BusinessSystemControlsLibrary.ViewModel.ContactInfoControlViewModel.OnExpandedAction(): " + e);
            }
        }
    }
}
