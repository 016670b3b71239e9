using System.Windows;

namespace PatientManagerControlsLibrary
{
    /// <summary>
    /// Adds or edits a patient: its fields bind to the patient that is the window's DataContext.
    /// </summary>
    public partial class AddEditPatientWindow : Window
    {
        public AddEditPatientWindow()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
