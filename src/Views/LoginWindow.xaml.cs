/*
 * Login window; its password box cannot be bound, so each change is copied into the LoginViewModel
 * when that is the DataContext.
 */
using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is LoginViewModel vm)
                vm.Password = PasswordBox.Password;
        }
    }
}
