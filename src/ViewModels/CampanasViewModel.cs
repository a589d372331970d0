/*
 * Loads the Campanas rows of one Temporada from ClubDbContext and wraps each one in a
 * CampanaExtendida together with its selection count. The view sees a text-filtered copy of that
 * list. _campanas holds everything that was loaded, and AplicarFiltros rebuilds CampanasFiltradas
 * from it after every reload and every SearchText change. The commands open EditarCampanaWindow
 * modally or delete a row after a confirmation. After a dialog returns true, or after a delete
 * attempt, CargarDatos queries the database again. Load and delete errors are shown in a message
 * box instead of being thrown.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    // =========================================================
    //  CAMPANAS VIEW MODEL
    // =========================================================
    public class CampanasViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        /// <summary>
        /// Full loaded list for the temporada, used only as the source that AplicarFiltros reads.
        /// </summary>
        private ObservableCollection<CampanaExtendida> _campanas = new();
        private ObservableCollection<CampanaExtendida> _campanasFiltradas = new();
        private CampanaExtendida? _selectedCampana;
        private string _searchText = "";
        private string _subTitle = "";

        public ObservableCollection<CampanaExtendida> CampanasFiltradas
        {
            get => _campanasFiltradas;
            set => SetProperty(ref _campanasFiltradas, value);
        }
        public CampanaExtendida? SelectedCampana
        {
            get => _selectedCampana;
            set => SetProperty(ref _selectedCampana, value);
        }
        public string SearchText
        {
            get => _searchText;
            // Every assignment re-runs AplicarFiltros, including the reset to empty done by
            // LimpiarFiltrosCommand.
            set { SetProperty(ref _searchText, value); AplicarFiltros(); }
        }
        public string SubTitle
        {
            get => _subTitle;
            set => SetProperty(ref _subTitle, value);
        }

        public ICommand NuevaCampanaCommand { get; private set; }
        public ICommand EditarCampanaCommand { get; private set; }
        public ICommand EliminarCampanaCommand { get; private set; }
        public ICommand LimpiarFiltrosCommand { get; private set; }

        public CampanasViewModel(Temporada temporada)
        {
            _temporada = temporada;

            NuevaCampanaCommand = new RelayCommand(NuevaCampana);
            EditarCampanaCommand = new RelayCommand<CampanaExtendida>(EditarCampana);
            EliminarCampanaCommand = new RelayCommand<CampanaExtendida>(EliminarCampana);
            LimpiarFiltrosCommand = new RelayCommand(() =>
            {
                SearchText = "";
            });

            // CargarDatos is async void and is not awaited, so the lists start empty and fill in
            // once the query completes.
            CargarDatos();
        }

        private async void CargarDatos()
        {
            try
            {
                using var ctx = new ClubDbContext();
                // Selecciones is included so its Count can be taken in memory below. Opciones are
                // loaded with each Campana. Rows are ordered by Orden, then by Nombre.
                var campanas = await ctx.Campanas
                    .Include(c => c.Opciones)
                    .Include(c => c.Selecciones)
                    .Where(c => c.TemporadaId == _temporada.Id)
                    .OrderBy(c => c.Orden)
                    .ThenBy(c => c.Nombre)
                    .ToListAsync();

                // The collection is cleared and refilled in place, so the same instance is kept.
                _campanas.Clear();
                foreach (var c in campanas)
                {
                    _campanas.Add(new CampanaExtendida(c, c.Selecciones.Count));
                }

                AplicarFiltros();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar campañas: {ex.Message}",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AplicarFiltros()
        {
            var filtradas = _campanas.AsEnumerable();

            // Empty or whitespace-only text skips filtering, so every loaded campaign is shown.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Both sides are lowercased, so matching is a case-insensitive substring test; for
                // example, "ab" matches Nombre "XAbY". A null Descripcion counts as no match.
                var search = SearchText.ToLower();
                filtradas = filtradas.Where(c =>
                    c.Nombre.ToLower().Contains(search) ||
                    (c.Descripcion?.ToLower().Contains(search) ?? false));
            }

            // The bound collection is rebuilt in place, so the view sees one Clear followed by one
            // Add per match.
            CampanasFiltradas.Clear();
            foreach (var c in filtradas)
                CampanasFiltradas.Add(c);

            // The count shown is the filtered count, not the total loaded.
            SubTitle = $"{CampanasFiltradas.Count} campañas — Temporada: {_temporada.Nombre}";
        }

        private void NuevaCampana()
        {
            var win = new EditarCampanaWindow(null, _temporada)
            {
                Owner = Application.Current.MainWindow
            };
            // Cancelling the dialog leaves both lists untouched; only a true result triggers a
            // reload.
            if (win.ShowDialog() == true)
            {
                CargarDatos();
            }
        }

        private void EditarCampana(CampanaExtendida? ext)
        {
            // A command parameter of null does nothing.
            if (ext == null) return;
            var win = new EditarCampanaWindow(ext.Campana, _temporada)
            {
                Owner = Application.Current.MainWindow
            };
            if (win.ShowDialog() == true)
            {
                CargarDatos();
            }
        }

        private async void EliminarCampana(CampanaExtendida? ext)
        {
            if (ext == null) return;

            // TotalSelecciones comes from the last load, so the warning reflects data as of that
            // query.
            var msg = ext.TotalSelecciones > 0
                ? $"La campaña '{ext.Nombre}' tiene {ext.TotalSelecciones} selecciones.\n¿Eliminar de todos modos?"
                : $"¿Eliminar la campaña '{ext.Nombre}'?";

            if (MessageBox.Show(msg, "Confirmar",
                MessageBoxButton.YesNo, MessageBoxImage.Warning)
                != MessageBoxResult.Yes) return;

            try
            {
                using var ctx = new ClubDbContext();
                // The row is fetched again by Id in a fresh context. If it no longer exists,
                // nothing is removed, but the list is still reloaded.
                var c = await ctx.Campanas.FindAsync(ext.Id);
                if (c != null)
                {
                    ctx.Campanas.Remove(c);
                    await ctx.SaveChangesAsync();
                }
                // The reload is not awaited, so this method finishes before the lists are
                // refreshed.
                CargarDatos();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al eliminar: {ex.Message}",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
