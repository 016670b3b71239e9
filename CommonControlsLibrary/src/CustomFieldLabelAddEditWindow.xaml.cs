/*
 * Code-behind for a window whose constructor only loads its XAML layout; no other behaviour is
 * defined.
 */
using System.Windows;
using CommonControlsLibrary.Implementation;




namespace CommonControlsLibrary
{
	/// <summary>
	/// Interaction logic for CustomFieldLabelAddEditWindow.xaml
	/// </summary>
	public partial class CustomFieldLabelAddEditWindow : Window
	{
		public CustomFieldLabelAddEditWindow()
		{
			InitializeComponent();
		}
	}
}
