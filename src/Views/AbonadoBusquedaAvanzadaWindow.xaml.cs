using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Picks several members of a season; DialogResult is true when Aceptar closes it with a
    /// selection, and the caller then reads the ViewModel's ObtenerSeleccionados.
    /// </summary>
    public partial class AbonadoBusquedaAvanzadaWindow : Window
    {
        public AbonadoBusquedaAvanzadaWindow(AbonadoBusquedaAvanzadaViewModel vm)
        {
            InitializeComponent();
            vm.CerrarSolicitud += (_, aceptado) => DialogResult = aceptado;
            DataContext = vm;
        }
    }
}
