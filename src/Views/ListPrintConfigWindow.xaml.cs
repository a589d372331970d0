using ClubManager.ViewModels;

namespace ClubManager.Views;

public partial class ListPrintConfigWindow : System.Windows.Window
{
    public ListPrintConfigWindow(ListPrintConfigViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
        // Imprimir and Cancelar close the dialog through the view model; the dialog result is the
        // view model's choice, which ListPrintServiceV2 checks together with ShowDialog.
        viewModel.CloseAction = () => DialogResult = viewModel.ResultadoImprimir;
    }
}
