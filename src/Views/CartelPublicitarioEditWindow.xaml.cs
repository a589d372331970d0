using ClubManager.ViewModels;
using System.Windows;
using ClubManager.Models;

namespace ClubManager.Views;

public partial class CartelPublicitarioEditWindow : Window
{
    /// <summary>
    /// Builds the edit view model for the given season; the optional colaborador is passed to it as
    /// is. A save closes the window with DialogResult true.
    /// </summary>
    public CartelPublicitarioEditWindow(Temporada temporada, CartelPublicitario? colaborador = null)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        var viewModel = new CartelPublicitarioEditViewModel(temporada, colaborador);
        viewModel.RequestClose += resultado => { DialogResult = resultado; Close(); };
        DataContext = viewModel;
    }

    /// <summary>
    /// This constructor sets no DataContext, so bindings have nothing to resolve against until one
    /// is assigned.
    /// </summary>
    public CartelPublicitarioEditWindow()
    {
        InitializeComponent();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
