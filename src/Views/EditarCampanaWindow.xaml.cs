using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Creates (campana null) or edits a campaign of the season. The view model saves and raises
    /// SaveCompleted, which closes the window with true; Cancelar (IsCancel) closes it with false.
    /// </summary>
    public partial class EditarCampanaWindow : Window
    {
        public EditarCampanaWindow(Campana? campana, Temporada temporada)
        {
            InitializeComponent();
            var vm = new EditarCampanaViewModel(campana, temporada);
            vm.SaveCompleted += (_, ok) => DialogResult = ok;
            DataContext = vm;
        }
    }
}
