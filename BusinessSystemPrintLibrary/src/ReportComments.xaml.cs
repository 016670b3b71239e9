using System.Windows;
using Privevex.Noah.BusinessAPI;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Asks for the comment printed on a report; Cancel stops the print.
    /// </summary>
    public partial class ReportComments : Window
    {
        public ReportComments(ref BusinessAPI businessServer)
        {
            InitializeComponent();
        }

        public string _Comment
        {
            get { return commentTextBox.Text; }
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
