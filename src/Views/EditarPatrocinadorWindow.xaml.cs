using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Creates a sponsor for the season, or edits the one given. The ViewModel sets DialogResult and
/// closes the window.
/// </summary>
public partial class EditarPatrocinadorWindow : Window
{
    public EditarPatrocinadorWindow(Temporada temporada, Patrocinador? patrocinador = null)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = new EditarPatrocinadorViewModel(this, temporada, patrocinador);
    }
}
