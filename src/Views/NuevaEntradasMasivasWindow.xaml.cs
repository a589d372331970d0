using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Bulk creation of tickets for one type; DialogResult is true once tickets were created.
    /// </summary>
    public partial class NuevaEntradasMasivasWindow : Window
    {
        public NuevaEntradasMasivasWindow(TipoEntrada tipoEntrada)
        {
            InitializeComponent();
            var vm = new NuevaEntradasMasivasViewModel(tipoEntrada);
            vm.CloseAction = resultado => DialogResult = resultado;
            DataContext = vm;
        }
    }
}
