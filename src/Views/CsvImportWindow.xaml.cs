/*
 * Gives the import window a CsvImportViewModel, built from a season or supplied by the caller, and
 * disposes that view model once the window closes.
 */
using System.Windows;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

public partial class CsvImportWindow : Window
{
    private readonly Temporada _temporada;

    public CsvImportWindow(Temporada temporada)
    {
        InitializeComponent();
        _temporada = temporada;

        var viewModel = new CsvImportViewModel(_temporada);
        DataContext = viewModel;

        // Dispose the view model when this window closes.
        Closed += (s, e) => viewModel?.Dispose();
    }

    /// <summary>
    /// The window takes over the passed view model and disposes it on close.
    /// </summary>
    public CsvImportWindow(CsvImportViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        Closed += (s, e) => viewModel?.Dispose();
    }
}
