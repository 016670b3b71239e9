using System.Windows;

namespace PatientManagerControlsLibrary
{
    /// <summary>
    /// Shows the progress of a long job (AnimatedProgressBarControlViewModel); OK closes it when the job is done.
    /// </summary>
    public partial class AnimatedProgressBarWindow : Window
    {
        public AnimatedProgressBarWindow()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
