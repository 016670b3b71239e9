using System.Windows;
using UserManager.ViewModel;

namespace UserManager
{
    /// <summary>
    /// Interaction logic for UserLoginWindow.xaml; a PasswordBox can't be bound, so its password
    /// is handed to the view model as it is typed.
    /// </summary>
    public partial class UserLoginWindow : Window
    {
        public UserLoginWindow()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ((UserLoginControlViewModel)DataContext).UserPassword = password.Password;
        }
    }
}
