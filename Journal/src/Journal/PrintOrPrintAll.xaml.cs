using System.Windows;
using System.Windows.Controls;

namespace Journal
{
    /// <summary>
    /// Interaction logic for PrintOrPrintAll.xaml
    /// </summary>
    public partial class PrintOrPrintAll : Window
    {
        private static PrintOrPrintAll box;
        private static string option = LocalizableStrings.GetString(46); // Print all journal entries

        public PrintOrPrintAll()
        {
            InitializeComponent();
        }

        public static string ShowBox()
        {
            option = LocalizableStrings.GetString(46); // Print all journal entries
            box = new PrintOrPrintAll();
            box.ShowDialog();

            return option;
        }

        #region EventHandlers

        void newJournalButton_Click(object sender, RoutedEventArgs e)
        {
            option = LocalizableStrings.GetString(45); // Print current journal entry
            this.Close();
        }

        void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            option = LocalizableStrings.GetString(46); // Print all journal entries
            this.Close();
        }

        #endregion EventHandlers
    }
}
