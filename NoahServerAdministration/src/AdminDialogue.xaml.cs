/*
 * Collects an administrator name and password in a modal window. OK copies both into globalClass
 * and closes with DialogResult true. Cancel closes without setting the result. The caller of
 * ShowDialog should therefore read the stored values only after a true result.
 */
using System.Windows;
using System.Windows.Controls;

using UserManager;

namespace NoahServerAdministration
{
    /// <summary>
    /// Interaction logic for AdminDialogue.xaml
    /// </summary>
    public partial class AdminDialogue : Window
    {
        public AdminDialogue()
        {
            InitializeComponent();
        }
        private void Cancelbutton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OKbutton_Click(object sender, RoutedEventArgs e)
        {
            globalClass.UserInput = adminUserBox.Text;
            globalClass.PasswordInput = adminPasswordBox.Password.ToString();
            DialogResult = true;
            this.Close();
        }
    }

    /// <summary>
    /// Holds the last values typed into AdminDialogue for its caller; they stay set until the next
    /// OK overwrites them.
    /// </summary>
    internal static class globalClass
    {
        private static string t_userInput;
        private static string t_passwordInput;

        public static string UserInput
        {
            get { return t_userInput; }
            set { t_userInput = value; }
        }
        public static string PasswordInput
        {
            get { return t_passwordInput; }
            set { t_passwordInput = value; }
        }
    }
}
