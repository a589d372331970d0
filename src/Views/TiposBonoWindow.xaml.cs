using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class TiposBonoWindow : Window
    {
        public TiposBonoWindow(Temporada temporada)
        {
            InitializeComponent();
            var vm = new TiposBonoViewModel(temporada);
            // Cerrar closes the window; BonosViewModel reloads whatever the result.
            vm.CloseAction = Close;
            DataContext = vm;
        }
    }
}
