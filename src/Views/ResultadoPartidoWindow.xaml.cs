using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Final score of a match. The ViewModel keeps this window to close it (Cancelar sets
    /// DialogResult false). Nothing in the program opens it yet.
    /// </summary>
    public partial class ResultadoPartidoWindow : Window
    {
        public ResultadoPartidoWindow(Partido partido)
        {
            InitializeComponent();
            PartidoText.Text = partido.NombrePartido;
            DataContext = new ResultadoPartidoViewModel(partido, this);
        }
    }
}
