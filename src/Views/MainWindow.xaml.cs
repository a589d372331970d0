/*
 * Main window; its only setup is taking the given MainViewModel as DataContext.
 */
using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow(MainViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }
    }
}
