/*
 * Startup window; it only makes the given StartupProgressViewModel its DataContext.
 */
using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class StartupWindow : Window
    {
        public StartupWindow(StartupProgressViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
