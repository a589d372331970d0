using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// The tickets of one ticket type, with multi-selection and bulk actions.
    /// </summary>
    public partial class EntradasTipoView : Window
    {
        public EntradasTipoView(TipoEntrada tipoEntrada)
        {
            InitializeComponent();
            Titulo.Text = $"Entradas de {tipoEntrada.Nombre} ({tipoEntrada.Precio:C})";
            DataContext = new EntradasTipoViewModel(tipoEntrada);
        }

        private void Cerrar_Click(object sender, RoutedEventArgs e) => Close();
    }
}
