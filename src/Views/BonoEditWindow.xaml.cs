using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class BonoEditWindow : Window
    {
        public BonoEditWindow(Bono bono)
        {
            InitializeComponent();
            var vm = new BonoEditViewModel(bono);
            // True after a save, false on cancel: BonosViewModel reloads on true.
            vm.CloseAction = guardado => DialogResult = guardado;
            DataContext = vm;
        }
    }
}
