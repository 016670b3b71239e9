/*
 * Modal wizard bound to the given view model; finishing closes it with a true result.
 */
namespace BusinessSystemControlsLibrary.Controls.Wizard
{
    using System.Windows;
    using BusinessSystemControlsLibrary.ViewModel;

    /// <summary>The configuration wizard; ShowDialog is true when the choices are to be applied.</summary>
    public partial class NoahWizardDialogBox : Window
    {
        public NoahWizardDialogBox(NoahConfigurationWizardViewModel wizardData)
        {
            InitializeComponent();
            WizardData = wizardData;
            DataContext = wizardData;
        }

        public NoahConfigurationWizardViewModel WizardData { get; private set; }

        private void OnFinishClick(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, this closes it and makes ShowDialog return
            // true.
            DialogResult = true;
        }
    }
}
