using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Edits one season through an EditarTemporadaViewModel; its CloseRequested gives the dialog
/// result (true after a save, false on cancel).
/// </summary>
public partial class EditarTemporadaWindow : Window
{
    public EditarTemporadaWindow(Temporada temporada)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        var viewModel = new EditarTemporadaViewModel(temporada);
        viewModel.CloseRequested += resultado => DialogResult = resultado;
        DataContext = viewModel;
    }
}
