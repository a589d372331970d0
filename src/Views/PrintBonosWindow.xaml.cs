/*
 * Print window for a list of bonos; the PrintBonosViewModel gets Close as its CloseAction, so it
 * closes the window itself.
 */
using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class PrintBonosWindow : Window
    {
        public PrintBonosWindow(List<Bono> bonos)
        {
            InitializeComponent();
            var vm = new PrintBonosViewModel(bonos);
            vm.CloseAction = Close;
            DataContext = vm;
        }
    }
}
