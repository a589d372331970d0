/*
 * Binds the window to a DetallePartidoViewModel for the partidoId it receives.
 */
using ClubManager.ViewModels;

namespace ClubManager.Views;

public partial class DetallePartidoWindow : System.Windows.Window
{
    public DetallePartidoWindow(int partidoId)
    {
        InitializeComponent();
        DataContext = new DetallePartidoViewModel(partidoId);
    }
}
