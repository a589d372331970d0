using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Final score of a match, opened from the Partidos section. The ViewModel keeps this window
    /// to close it (Finalizar sets DialogResult true, Cancelar false).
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
