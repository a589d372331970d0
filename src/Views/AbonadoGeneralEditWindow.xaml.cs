using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// Creates or edits a general member, or creates a batch of them. The ViewModel closes the
    /// window itself after a save, setting DialogResult to true.
    /// </summary>
    public partial class AbonadoGeneralEditWindow : Window
    {
        public AbonadoGeneralEditWindow(Temporada temporada, AbonadoGeneral? abonadoGeneral)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = new AbonadoGeneralEditViewModel(temporada, abonadoGeneral);
        }
    }
}
