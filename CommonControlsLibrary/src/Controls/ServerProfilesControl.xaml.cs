using System.Windows;
using System.Windows.Controls;

namespace CommonControlsLibrary.Controls
{
	/// <summary>
	/// Interaction logic for ServerProfilesControl.xaml
	/// </summary>
	public partial class ServerProfilesControl : UserControl
	{
		public ServerProfilesControl()
		{
			InitializeComponent();
		}
	}
}
