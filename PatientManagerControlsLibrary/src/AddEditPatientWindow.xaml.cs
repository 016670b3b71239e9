using System;
using System.Windows;

namespace PatientManagerControlsLibrary
{
    /// <summary>
    /// Adds or edits a patient: the fields of the normal and the advanced view, as the patient field
    /// setup builds them; OK closes the window only when the required fields are filled.
    /// </summary>
    public partial class AddEditPatientWindow : Window
    {
        private readonly Func<bool> _areRequiredFieldsFilled;

        public AddEditPatientWindow(UIElement normalViewFields, UIElement advancedViewFields, Func<bool> areRequiredFieldsFilled)
        {
            InitializeComponent();
            normalView.Content = normalViewFields;
            advancedView.Content = advancedViewFields;
            _areRequiredFieldsFilled = areRequiredFieldsFilled;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            if (_areRequiredFieldsFilled())
            {
                DialogResult = true;
            }
        }
    }
}
