using System.Windows;

namespace CommonControlsLibrary
{
	/// <summary>
	/// The dialog of the patient fields setup; its DataContext is the setup's view model, shown
	/// through that view model's template.
	/// </summary>
	public partial class PatientFieldsSetupWindow : Window
	{
		public PatientFieldsSetupWindow()
		{
			InitializeComponent();
		}
	}
}
