/*
 * Hosts the first-run setup. The view model gets the window itself, and the password text is
 * copied into AdminPassword on each change because a PasswordBox's Password cannot be bound.
 */
using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class ConfiguracionInicialWindow : Window
    {
        public ConfiguracionInicialWindow()
        {
            InitializeComponent();
            DataContext = new ConfiguracionInicialViewModel(this);
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            ((ConfiguracionInicialViewModel)DataContext).AdminPassword = PasswordBox.Password;
        }
    }
}
