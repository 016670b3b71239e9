using System.Windows;
using Privevex.Noah.BusinessAPI;

namespace BusinessSystemPrintLibrary
{
    /// <summary>
    /// Edits the custom text that heads every report; OK saves it on the server.
    /// </summary>
    public partial class CustomReportText : Window
    {
        private readonly PrintCfgManager _printCfgManager;

        public CustomReportText(ref BusinessAPI businessServer)
        {
            InitializeComponent();
            _printCfgManager = new PrintCfgManager(businessServer);
            reportTextBox.Text = _printCfgManager.ReportText;
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            _printCfgManager.ReportText = reportTextBox.Text;
            _printCfgManager.Save();
            DialogResult = true;
        }
    }
}
