using System.Collections.Generic;
using System.Windows;
using Privevex.Noah.UserAdministration.ViewModel;
using UserManager;

namespace Privevex.Noah.UserAdministration
{
    /// <summary>
    /// Interaction logic for AddEditUserWindow.xaml: adds a user (selectedUser null) or edits one.
    /// A PasswordBox can't be bound, so its passwords are handed to the view model as they are typed.
    /// </summary>
    public partial class AddEditUserWindow : Window
    {
        private readonly AddEditUserWindowViewModel _viewModel;

        public AddEditUserWindow(User currentUser, UserManager.UserManager userManager, User selectedUser, List<User> users, List<User> inactiveUsers, bool hideWSI)
        {
            InitializeComponent();
            _viewModel = new AddEditUserWindowViewModel(currentUser, userManager, selectedUser, users, inactiveUsers, hideWSI);
            password.Password = _viewModel.UserPassword ?? "";
            confirmPassword.Password = _viewModel.UserConfirmPassword ?? "";
            password.PasswordChanged += OnPasswordChanged;
            confirmPassword.PasswordChanged += OnPasswordChanged;
            businessSystem.Visibility = hideWSI ? Visibility.Collapsed : Visibility.Visible;
            DataContext = _viewModel;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            _viewModel.UserPassword = password.Password;
            _viewModel.UserConfirmPassword = confirmPassword.Password;
        }
    }
}
