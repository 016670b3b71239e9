/*
 * Shows a modal dialog whose two buttons store a choice in a static field, which the static
 * ShowBox call returns once the dialog closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace Journal
{
	public partial class EditOtherJournalActions : Window
	{
		private static EditOtherJournalActions win;

		private static string result = "";

		public EditOtherJournalActions()
		{
			InitializeComponent();
		}

		public static string ShowBox()
		{
			// Reset before each showing, so closing the window without either button returns an
			// empty string rather than the previous call's choice.
			result = "";
			win = new EditOtherJournalActions();
			win.ShowDialog();
			return result;
		}

		private void cancelButton_Click(object sender, RoutedEventArgs e)
		{
			result = true.GetIBSConstant();
			Close();
		}

		private void newJournalButton_Click(object sender, RoutedEventArgs e)
		{
			result = false.GetIBSConstant();
			Close();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}
	}
}
