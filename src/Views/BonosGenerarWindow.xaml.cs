using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class BonosGenerarWindow : Window
    {
        public BonosGenerarWindow(Temporada temporada)
        {
            InitializeComponent();
            var vm = new BonosGenerarViewModel(temporada);
            // True after the batch is saved, false on cancel: BonosViewModel reloads on true.
            vm.CloseAction = generado => DialogResult = generado;
            DataContext = vm;
        }
    }
}
