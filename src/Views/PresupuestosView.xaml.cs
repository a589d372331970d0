using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Threading;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

/// <summary>
/// Presupuestos section. Its DataContext is a PresupuestosViewModel, given by the main window's
/// DataTemplate. A committed row edit is saved through GuardarLineaAsync, and the lines grid is
/// read-only while the budget cannot be edited (PuedeEditar).
/// </summary>
public partial class PresupuestosView : UserControl
{
    private PresupuestosViewModel? _viewModel;

    public PresupuestosView()
    {
        InitializeComponent();
        DataContextChanged += (_, _) =>
        {
            if (_viewModel != null) _viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            _viewModel = DataContext as PresupuestosViewModel;
            if (_viewModel != null) _viewModel.PropertyChanged += ViewModel_PropertyChanged;
            LineasGrid.IsReadOnly = !(_viewModel?.PuedeEditar ?? false);
        };
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PresupuestosViewModel.PuedeEditar))
            LineasGrid.IsReadOnly = !(_viewModel?.PuedeEditar ?? false);
    }

    /// <summary>
    /// Runs after the row's values have reached the line, so the save sees them; the grid is then
    /// refreshed, because the line's computed cells do not notify.
    /// </summary>
    private void LineasGrid_RowEditEnding(object? sender, DataGridRowEditEndingEventArgs e)
    {
        if (e.EditAction != DataGridEditAction.Commit || e.Row.Item is not PresupuestoLinea linea || _viewModel == null)
            return;
        var viewModel = _viewModel;
        Dispatcher.BeginInvoke(async () =>
        {
            await viewModel.GuardarLineaAsync(linea);
            IEditableCollectionView vista = LineasGrid.Items;
            if (!vista.IsEditingItem && !vista.IsAddingNew) LineasGrid.Items.Refresh();
        }, DispatcherPriority.Background);
    }
}
