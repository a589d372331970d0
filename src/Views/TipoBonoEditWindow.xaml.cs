using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    public partial class TipoBonoEditWindow : Window
    {
        public TipoBonoEditWindow(Temporada temporada, TipoBono? tipoBono = null)
        {
            InitializeComponent();
            var vm = new TipoBonoEditViewModel(temporada, tipoBono);
            // True after a save, false on cancel: the callers reload on true.
            vm.CloseAction = guardado => DialogResult = guardado;
            DataContext = vm;
        }
    }
}
