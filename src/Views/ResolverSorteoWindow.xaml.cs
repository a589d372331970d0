using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Draws the winners of a raffle prize by prize. The view model's RequestClose sets the dialog
    /// result: true when at least one winner was confirmed.
    /// </summary>
    public partial class ResolverSorteoWindow : Window
    {
        public ResolverSorteoWindow(Sorteo sorteo)
        {
            InitializeComponent();
            var vm = new ResolverSorteoViewModel(sorteo);
            vm.RequestClose += ok => DialogResult = ok;
            DataContext = vm;
        }
    }
}
