using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Designs a survey of the season (a new one has Id 0). The view model's RequestClose sets the
    /// dialog result: true after a save, false on Cancelar.
    /// </summary>
    public partial class EncuestaEditWindow : Window
    {
        public EncuestaEditWindow(Temporada temporada, Encuesta encuesta)
        {
            InitializeComponent();
            var vm = new EncuestaEditViewModel(temporada, encuesta);
            vm.RequestClose += ok => DialogResult = ok;
            DataContext = vm;
        }
    }
}
