using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// New or edited ticket type of a match. The ViewModel's CloseAction closes the window after
    /// Save or Cancel, and refreshes the parent list itself.
    /// </summary>
    public partial class TipoEntradaEditWindow : Window
    {
        public TipoEntradaEditWindow(Partido partido, TipoEntrada? tipoEntrada = null, TiposEntradaViewModel? parentVm = null)
        {
            InitializeComponent();
            var vm = new TipoEntradaEditViewModel(partido, tipoEntrada, parentVm);
            vm.CloseAction = Close;
            DataContext = vm;
        }
    }
}
