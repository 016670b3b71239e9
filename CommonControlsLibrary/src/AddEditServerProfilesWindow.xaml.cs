using System.Windows;


using System.Windows.Controls;




namespace CommonControlsLibrary
{
	/// <summary>
	/// Interaction logic for AddEditServerProfilesWindow.xaml
	/// </summary>
	public partial class AddEditServerProfilesWindow : Window
	{
		public AddEditServerProfilesWindow()
		{
			InitializeComponent();
		}
	}
}
