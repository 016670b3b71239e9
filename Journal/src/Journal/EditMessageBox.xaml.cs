/*
 * Asks the user how to proceed and reports the choice as a tag string. ShowBox resets the shared
 * result, shows a new window modally, and returns the tag the clicked button stored before
 * closing, or "{res:Cancel}" if the window is closed any other way.
 */
using System.Windows;
using System.Windows.Controls;

namespace Journal {
    /// <summary>
    /// EditMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class EditMessageBox : Window {
        private static EditMessageBox editMessageBox;

        public EditMessageBox() {
            InitializeComponent();
        }

        /// <summary>
        /// Static and shared across dialogs, so ShowBox must reset it; otherwise an earlier choice
        /// would leak into a later call.
        /// </summary>
        private static string result = "{res:Cancel}";

        public static string ShowBox() {
            result = "{res:Cancel}";
            editMessageBox = new EditMessageBox();
            // ShowDialog blocks until the window closes, so result is read only after a button
            // handler has set it.
            editMessageBox.ShowDialog();
            return result;
        }

        private void  EditButton_Click(object sender, RoutedEventArgs e) {
            result = "{res:ChangeData}";
            this.Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) {
            result = "{res:Cancel}";
            this.Close();
        }

        private void NewJournalButton_Click(object sender, RoutedEventArgs e) {
            result = "{res:CreateNewJournal}";
            this.Close();
        }
    }
}
