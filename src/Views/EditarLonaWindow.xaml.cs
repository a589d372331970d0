using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Creates a field banner for the season, or edits the one given (null for a new one). The
/// ViewModel sets DialogResult and closes the window.
/// </summary>
public partial class EditarLonaWindow : Window
{
    public EditarLonaWindow(Temporada temporada, LonaCampo? lonaCampo)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = new EditarLonaViewModel(this, temporada, lonaCampo);
    }
}
