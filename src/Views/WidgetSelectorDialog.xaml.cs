using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Lists the dashboard's catalogue (TodosLosWidgets) with add and remove buttons bound to the
/// dashboard's own commands, so changes show on the panel at once. Cerrar is the cancel
/// button (IsCancel), which closes the dialog.
/// </summary>
public partial class WidgetSelectorDialog : Window
{
    public WidgetSelectorDialog(DashboardViewModel viewModel)
    {
        InitializeComponent();
        DataContext = viewModel;
    }
}
