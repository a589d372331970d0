/*
 * Shows a voucher's history through BonoHistorialViewModel, whose CloseAction closes the window
 * without setting a dialog result.
 */
using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class BonoHistorialWindow : Window
    {
        public BonoHistorialWindow(Bono bono)
        {
            InitializeComponent();
            var vm = new BonoHistorialViewModel(bono);
            vm.CloseAction = Close;
            DataContext = vm;
        }
    }
}
