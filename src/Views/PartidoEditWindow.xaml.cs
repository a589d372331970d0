using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// New or edited match. The ViewModel closes this window itself, setting DialogResult (true
    /// after a save).
    /// </summary>
    public partial class PartidoEditWindow : Window
    {
        public PartidoEditWindow(Temporada temporada, Partido? partido)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = new PartidoEditViewModel(temporada, partido);
        }
    }
}
