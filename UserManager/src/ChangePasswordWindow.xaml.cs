using System.Windows;

namespace UserManager
{
    /// <summary>
    /// Interaction logic for ChangePasswordWindow.xaml; a PasswordBox can't be bound, so its
    /// passwords are handed to the view model as they are typed.
    /// </summary>
    public partial class ChangePasswordWindow : Window
    {
        public ChangePasswordWindow()
        {
            InitializeComponent();
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            ChangePasswordWindowViewModel viewModel = (ChangePasswordWindowViewModel)DataContext;
            viewModel.OldPassword = oldPassword.Password;
            viewModel.NewPassword = newPassword.Password;
            viewModel.ConfirmPassword = confirmPassword.Password;
        }
    }
}
