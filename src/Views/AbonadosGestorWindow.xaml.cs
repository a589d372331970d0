/*
 * Shows one gestor's members through the given view model and opens the selected member's
 * attendance history as a modal child of this window.
 */
using System.Windows;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// The members of one gestor; the selected member's attendance history opens from here.
    /// </summary>
    public partial class AbonadosGestorWindow : Window
    {
        private readonly AbonadosGestorViewModel _vm;

        public AbonadosGestorWindow(AbonadosGestorViewModel vm)
        {
            InitializeComponent();
            _vm = vm;
            DataContext = vm;
            // The view model is disposed on close, so it must not be handed to another window
            // afterwards.
            Closed += (_, _) => vm.Dispose();
        }

        private void Historial_Click(object sender, RoutedEventArgs e)
        {
            // Without a selection nothing opens; the history is keyed by the member's Id and its
            // own season Id.
            if (_vm.SelectedAbonado is { } abonado)
                new HistorialAccesosAbonadoWindow(new HistorialAccesosAbonadoViewModel(abonado.Id, abonado.TemporadaId)) { Owner = this }.ShowDialog();
        }
    }
}
