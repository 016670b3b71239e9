using System.Windows;

namespace CommonControlsLibrary
{
	/// <summary>
	/// The dialog of the patient fields setup; its DataContext is the setup's view model
	/// (PatientFieldsSetupControlViewModel), whose SaveCommand OK runs.
	/// </summary>
	public partial class PatientFieldsSetupWindow : Window
	{
		public PatientFieldsSetupWindow()
		{
			InitializeComponent();
		}

		private void OnOkClick(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
