using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Edits one ticket; Guardar and Cancelar close the window through the view model's CloseAction.
    /// </summary>
    public partial class EntradaEditWindow : Window
    {
        public EntradaEditWindow(TipoEntrada tipoEntrada, Entrada entrada, EntradasTipoViewModel parentVm)
        {
            InitializeComponent();
            var vm = new EntradaEditViewModel(tipoEntrada, entrada, parentVm);
            vm.CloseAction = Close;
            DataContext = vm;
        }
    }
}
