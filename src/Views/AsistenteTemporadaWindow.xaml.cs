using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// The six-step wizard that creates a season from the given one (its source). The
/// AsistenteTemporadaViewModel closes it and sets DialogResult: true once the season is created.
/// </summary>
public partial class AsistenteTemporadaWindow : Window
{
    public AsistenteTemporadaWindow(Temporada temporadaOrigen)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        DataContext = new AsistenteTemporadaViewModel(temporadaOrigen);
    }
}
