/*
 * Lists the ticket-pack types (bonos) of one season and lets the user create, edit or delete them.
 * The list is loaded asynchronously with each type's bonos. It is reloaded after an edit dialog
 * closes with a true result and after a confirmed deletion. Deletion removes the type along with
 * its loaded bonos and their canjes, then records an entry in the history log. Database access
 * uses a short-lived ClubDbContext per operation, and the UI-bound list is always swapped on the
 * dispatcher.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.EntityFrameworkCore;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    public class TiposBonoViewModel : BaseViewModel
    {
        /// <summary>
        /// Season whose types are shown; every query filters by its Id, and each edit dialog
        /// receives it.
        /// </summary>
        private readonly Temporada _temporada;
        private ObservableCollection<TipoBono> _tiposBono = new();
        private TipoBono? _tipoSeleccionado;
        private string _statusMessage = "";

        public TiposBonoViewModel(Temporada temporada)
        {
            _temporada = temporada;
            NuevoTipoCommand = new RelayCommand(NuevoTipo);
            EditarTipoCommand = new RelayCommand<TipoBono>(EditarTipo);
            EliminarTipoCommand = new RelayCommand<TipoBono>(EliminarTipo);
            CerrarCommand = new RelayCommand(Cerrar);
            // Loading starts without being awaited, so the constructor returns with an empty list
            // and TiposBono is replaced once the query finishes; load errors are reported by a
            // message box inside CargarTiposAsync.
            _ = CargarTiposAsync();
        }

        public ObservableCollection<TipoBono> TiposBono
        {
            get => _tiposBono;
            set => SetProperty(ref _tiposBono, value);
        }

        public TipoBono? TipoSeleccionado
        {
            get => _tipoSeleccionado;
            set => SetProperty(ref _tipoSeleccionado, value);
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public string Subtitulo => $"Temporada {_temporada.Nombre}";

        public System.Windows.Input.ICommand NuevoTipoCommand { get; }
        public System.Windows.Input.ICommand EditarTipoCommand { get; }
        public System.Windows.Input.ICommand EliminarTipoCommand { get; }
        public System.Windows.Input.ICommand CerrarCommand { get; }
        /// <summary>
        /// Set by the hosting window; Cerrar does nothing while it is null.
        /// </summary>
        public Action? CloseAction { get; set; }

        private async Task CargarTiposAsync()
        {
            try
            {
                StatusMessage = "Cargando tipos…";
                using var db = new ClubDbContext();
                // Bonos are included so EliminarTipo can count a type's bonos from the loaded list
                // without another query.
                var tipos = await db.TiposBono
                    .Include(t => t.Bonos)
                    .Where(t => t.TemporadaId == _temporada.Id)
                    .OrderBy(t => t.Nombre)
                    .ToListAsync();

                // The list and status are set through the dispatcher so the bound collection is
                // replaced on the UI thread, whichever thread resumes after the await; swapping
                // the whole collection raises a single property change.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    TiposBono = new ObservableCollection<TipoBono>(tipos);
                    StatusMessage = $"{tipos.Count} tipo(s) de bono";
                });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                    MessageBox.Show($"Error al cargar tipos: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error));
            }
        }

        private void NuevoTipo()
        {
            var win = new TipoBonoEditWindow(_temporada)
            {
                Owner = Application.Current.MainWindow
            };
            // Only a true dialog result triggers a reload; cancelling leaves the list untouched.
            if (win.ShowDialog() == true)
            {
                _ = CargarTiposAsync();
            }
        }

        private void EditarTipo(TipoBono tipo)
        {
            if (tipo == null) return;
            var win = new TipoBonoEditWindow(_temporada, tipo)
            {
                Owner = Application.Current.MainWindow
            };
            if (win.ShowDialog() == true)
            {
                _ = CargarTiposAsync();
            }
        }

        private async void EliminarTipo(TipoBono tipo)
        {
            if (tipo == null) return;

            // The count comes from the bonos loaded with the list, so it reflects the last load,
            // not the database now; a null collection counts as zero.
            int bonosAsociados = tipo.Bonos?.Count ?? 0;
            var confirmacion = MessageBox.Show(
                (bonosAsociados > 0
                    ? $"El tipo '{tipo.Nombre}' tiene {bonosAsociados} bono(s) asociado(s).\n¿Eliminar el tipo y todos sus bonos?"
                    : $"¿Eliminar el tipo de bono '{tipo.Nombre}'?") + "\n\nEsta acción no se puede deshacer.",
                "Confirmar eliminación",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirmacion != MessageBoxResult.Yes) return;

            try
            {
                using var db = new ClubDbContext();
                // The type is fetched again in a fresh context together with its bonos and their
                // canjes, so all of them are tracked when the type is removed.
                var tipoEnDb = await db.TiposBono
                    .Include(t => t.Bonos)
                        .ThenInclude(b => b.Canjes)
                    .FirstOrDefaultAsync(t => t.Id == tipo.Id);

                // If the type no longer exists, nothing is removed or logged, but the list is
                // still reloaded and the deletion message shown.
                if (tipoEnDb != null)
                {
                    db.TiposBono.Remove(tipoEnDb);
                    await db.SaveChangesAsync();
                    await Services.HistorialService.LogAsync(
                        $"Tipo de bono eliminado: {tipo.Nombre} ({bonosAsociados} bonos asociados)",
                        "Bonos", "TipoBono", tipo.Id);
                }

                // The reload is awaited so the message on the next line replaces the count written
                // by CargarTiposAsync.
                await CargarTiposAsync();
                StatusMessage = $"Tipo '{tipo.Nombre}' eliminado";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al eliminar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Cerrar()
        {
            CloseAction?.Invoke();
        }
    }
}
