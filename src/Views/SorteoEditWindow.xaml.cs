using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Creates (sorteo null) or edits a raffle of the season with its prizes and participants. Its
    /// view model, SorteoEditViewModel, lives in ViewModels/SorteoEditWindow.xaml.cs; its
    /// RequestClose sets the dialog result: true after a save, false on Cancelar.
    /// </summary>
    public partial class SorteoEditWindow : Window
    {
        public SorteoEditWindow(Sorteo? sorteo, Temporada temporada)
        {
            InitializeComponent();
            var vm = new SorteoEditViewModel(sorteo, temporada);
            vm.RequestClose += ok => DialogResult = ok;
            DataContext = vm;
        }
    }
}
