/*
 * Provides a dialog for picking several season members (abonados) from the database through live
 * filters. The constructor loads the season's membership types and then its members, wrapping each
 * member in a selectable item whose selection changes feed a shared count. Every filter setter
 * rebuilds the visible list from the full list, and each rebuild refreshes the summary and command
 * states. The owning window closes on the CerrarSolicitud event (true for accept, false for
 * cancel) and then reads the chosen members with ObtenerSeleccionados.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// ViewModel de Búsqueda Avanzada de Abonados con selección múltiple.
    /// </summary>
    public class AbonadoBusquedaAvanzadaViewModel : BaseViewModel
    {
        /// <summary>
        /// Season id that scopes both database queries: types and members of other seasons are
        /// never loaded.
        /// </summary>
        private readonly int _temporadaId;

        private string? _filtroNumeroSocio;
        private string? _filtroDni;
        private string? _filtroNombre;
        private string? _filtroApellidos;
        private TipoAbono? _filtroTipoAbono;
        private int _selectedCount;

        /// <summary>
        /// Each filter setter rebuilds Filtrados only when the setter reports a changed value, so
        /// assigning the same value again does no work.
        /// </summary>
        public string? FiltroNumeroSocio { get => _filtroNumeroSocio; set { if (SetProperty(ref _filtroNumeroSocio, value)) ApplyFilters(); } }
        public string? FiltroDni { get => _filtroDni; set { if (SetProperty(ref _filtroDni, value)) ApplyFilters(); } }
        public string? FiltroNombre { get => _filtroNombre; set { if (SetProperty(ref _filtroNombre, value)) ApplyFilters(); } }
        public string? FiltroApellidos { get => _filtroApellidos; set { if (SetProperty(ref _filtroApellidos, value)) ApplyFilters(); } }
        public TipoAbono? FiltroTipoAbono { get => _filtroTipoAbono; set { if (SetProperty(ref _filtroTipoAbono, value)) ApplyFilters(); } }
        /// <summary>
        /// Must hold one of the strings in Estados, because CoincideEstado compares against those
        /// exact literals.
        /// </summary>
        private string _filtroEstado = "Todos";
        public string FiltroEstado { get => _filtroEstado; set { if (SetProperty(ref _filtroEstado, value)) ApplyFilters(); } }
        private string _searchText = "";
        public string SearchText { get => _searchText; set { if (SetProperty(ref _searchText, value)) ApplyFilters(); } }
        public int SelectedCount { get => _selectedCount; private set { if (SetProperty(ref _selectedCount, value)) OnPropertyChanged(nameof(ResumenSeleccion)); } }
        /// <summary>
        /// Example: 3 selected, 10 visible and 50 loaded give "3 seleccionados / 10 mostrados / 50
        /// totales".
        /// </summary>
        public string ResumenSeleccion => $"{SelectedCount} seleccionados / {Filtrados.Count} mostrados / {Todos.Count} totales";

        /// <summary>
        /// Lista completa de abonados disponibles.
        /// </summary>
        public ObservableCollection<AbonadoSelectableViewModel> Todos { get; } = new ObservableCollection<AbonadoSelectableViewModel>();

        /// <summary>
        /// Lista de abonados filtrada según los criterios.
        /// </summary>
        public ObservableCollection<AbonadoSelectableViewModel> Filtrados { get; } = new ObservableCollection<AbonadoSelectableViewModel>();

        /// <summary>
        /// Lista de tipos de abono disponibles.
        /// </summary>
        public ObservableCollection<TipoAbono> TiposAbono { get; } = new ObservableCollection<TipoAbono>();

        /// <summary>
        /// Estados disponibles para filtrar.
        /// </summary>
        public ObservableCollection<string> Estados { get; } = new ObservableCollection<string>(new[] { "Todos", "Activo", "Inactivo" });

        /// <summary>
        /// Comando para limpiar los filtros.
        /// </summary>
        public ICommand LimpiarCommand { get; }

        /// <summary>
        /// Comando para refrescar la lista.
        /// </summary>
        public ICommand RefrescarCommand { get; }

        /// <summary>
        /// Comando para aceptar y cerrar el diálogo.
        /// </summary>
        public ICommand AceptarCommand { get; }

        /// <summary>
        /// Comando para cancelar y cerrar el diálogo.
        /// </summary>
        public ICommand CancelarCommand { get; }
        public ICommand InvertirSeleccionCommand { get; }

        /// <summary>
        /// Evento para solicitar cierre de ventana.
        /// </summary>
        public event EventHandler<bool>? CerrarSolicitud;

        /// <summary>
        /// Constructor de AbonadoBusquedaAvanzadaViewModel.
        /// </summary>
        /// <param name="temporadaId">Identificador de la temporada activa.</param>
        public AbonadoBusquedaAvanzadaViewModel(int temporadaId)
        {
            _temporadaId = temporadaId;

            LimpiarCommand = new RelayCommand(Limpiar);
            RefrescarCommand = new RelayCommand(CargarDatos);
            // Accept stays disabled until at least one member is selected; UpdateSelectionSummary
            // re-queries this condition.
            AceptarCommand = new RelayCommand(Aceptar, () => SelectedCount > 0);
            CancelarCommand = new RelayCommand(() => CerrarSolicitud?.Invoke(this, false));
            InvertirSeleccionCommand = new RelayCommand(InvertirSeleccion, () => Filtrados.Any());

            // Types are loaded first, so the default type filter is already set when CargarDatos
            // builds the list.
            CargarTiposAbono();
            CargarDatos();
        }

        /// <summary>
        /// Carga los tipos de abono desde la base de datos.
        /// </summary>
        private void CargarTiposAbono()
        {
            using var db = new ClubDbContext();
            var tipos = db.TiposAbono
                .Where(t => t.TemporadaId == _temporadaId)
                .OrderBy(t => t.Nombre)
                .ToList();

            TiposAbono.Clear();
            // A placeholder entry, not stored in the database; its Id of 0 tells ApplyFilters not
            // to filter by type.
            TiposAbono.Add(new TipoAbono { Id = 0, Nombre = "Todos los tipos" });
            foreach (var tipo in tipos)
            {
                TiposAbono.Add(tipo);
            }

            FiltroTipoAbono = TiposAbono.FirstOrDefault();
        }

        /// <summary>
        /// Carga los datos desde la base de datos.
        /// </summary>
        private void CargarDatos()
        {
            // A refresh discards the previous item wrappers and builds new ones from the database.
            Todos.Clear();
            Filtrados.Clear();

            using var db = new ClubDbContext();
            // The related type and peña are eagerly loaded because the context is disposed when
            // this method returns.
            var abonados = db.Abonados
                .Include(a => a.TipoAbono)
                .Include(a => a.Peña)
                .Where(a => a.TemporadaId == _temporadaId)
                .OrderBy(a => a.NumeroSocio)
                .ToList();

            foreach (var a in abonados)
            {
                var item = new AbonadoSelectableViewModel(a);
                // Subscribing each item lets a checkbox change update the selection count.
                item.PropertyChanged += ItemOnPropertyChanged;
                Todos.Add(item);
            }

            ApplyFilters();
        }

        private void ItemOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AbonadoSelectableViewModel.IsSelected))
            {
                UpdateSelectionSummary();
            }
        }

        private void UpdateSelectionSummary()
        {
            SelectedCount = Todos.Count(i => i.IsSelected);
            (AceptarCommand as RelayCommand)?.RaiseCanExecuteChanged();
            // Raised explicitly because the visible count can change while SelectedCount stays the
            // same, in which case the setter raises nothing.
            OnPropertyChanged(nameof(ResumenSeleccion));
        }

        private bool CoincideEstado(Abonado a)
        {
            if (string.IsNullOrWhiteSpace(FiltroEstado) || FiltroEstado == "Todos")
            {
                return true;
            }
            return (FiltroEstado == "Activo" && a.Estado == EstadoAbonado.Activo) ||
                   (FiltroEstado == "Inactivo" && a.Estado == EstadoAbonado.Inactivo);
        }
        /// <summary>
        /// Aplica los filtros a la lista.
        /// </summary>
        private void ApplyFilters()
        {
            // The query is built lazily and runs once, in the loop that refills Filtrados.
            IEnumerable<AbonadoSelectableViewModel> filtered = Todos;

            // Non-numeric text such as "12a" fails to parse, so the number filter is skipped
            // rather than hiding everything.
            if (!string.IsNullOrWhiteSpace(FiltroNumeroSocio) && int.TryParse(FiltroNumeroSocio, out int num))
                filtered = filtered.Where(i => i.Abonado.NumeroSocio == num);

            if (!string.IsNullOrWhiteSpace(FiltroDni))
            {
                // Both sides are lowercased, making each text filter a case-insensitive substring
                // match; a null field is treated as empty and never matches a non-blank filter.
                var dni = FiltroDni.ToLower();
                filtered = filtered.Where(i => (i.Abonado.DNI ?? "").ToLower().Contains(dni));
            }

            if (!string.IsNullOrWhiteSpace(FiltroNombre))
            {
                var n = FiltroNombre.ToLower();
                filtered = filtered.Where(i => (i.Abonado.Nombre ?? "").ToLower().Contains(n));
            }

            if (!string.IsNullOrWhiteSpace(FiltroApellidos))
            {
                var ap = FiltroApellidos.ToLower();
                filtered = filtered.Where(i => (i.Abonado.Apellidos ?? "").ToLower().Contains(ap));
            }

            // A null type or the Id 0 placeholder leaves the type filter off.
            if (FiltroTipoAbono != null && FiltroTipoAbono.Id != 0)
                filtered = filtered.Where(i => i.Abonado.TipoAbonoId == FiltroTipoAbono.Id);

            filtered = filtered.Where(i => CoincideEstado(i.Abonado));

            // Búsqueda libre (SearchText)
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Example: "lopez 12" splits into two words, so a member with Apellidos "Lopez"
                // and NumeroSocio 123 matches, because each word appears in some field.
                var words = SearchText.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                filtered = filtered.Where(i =>
                {
                    var nombre = (i.Abonado.Nombre ?? "").ToLower();
                    var apellidos = (i.Abonado.Apellidos ?? "").ToLower();
                    var dni = (i.Abonado.DNI ?? "").ToLower();
                    var numSoc = (i.Abonado.NumeroSocio?.ToString() ?? "");

                    // Cada palabra debe aparecer en alguno de los campos (AND)
                    return words.All(w =>
                        nombre.Contains(w) ||
                        apellidos.Contains(w) ||
                        dni.Contains(w) ||
                        numSoc.Contains(w)
                    );
                });
            }

            // Filtrados is emptied and refilled in place rather than replaced, as its property is
            // read-only.
            Filtrados.Clear();
            foreach (var resultado in filtered)
            {
                Filtrados.Add(resultado);
            }

            // The summary must be refreshed after every rebuild, because it shows how many rows
            // are currently shown; the count covers hidden selected rows too.
            UpdateSelectionSummary();
            (InvertirSeleccionCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        private void InvertirSeleccion()
        {
            // Only visible rows are toggled; selected rows hidden by filters keep their state.
            foreach (var item in Filtrados)
            {
                item.IsSelected = !item.IsSelected;
            }
            // Refreshes the summary once after all toggles have been applied.
            UpdateSelectionSummary();
        }

        /// <summary>
        /// Limpia todos los filtros.
        /// </summary>
        private void Limpiar()
        {
            // Each changed setter triggers its own rebuild; the final ApplyFilters ensures one
            // rebuild and summary refresh even when no filter value changed.
            SearchText = "";
            FiltroNumeroSocio = null;
            FiltroDni = null;
            FiltroNombre = null;
            FiltroApellidos = null;
            FiltroEstado = "Todos";
            FiltroTipoAbono = TiposAbono.FirstOrDefault();
            // Clears selection on every loaded member, including those hidden by filters.
            foreach (var item in Todos)
            {
                item.IsSelected = false;
            }
            ApplyFilters();
        }

        /// <summary>
        /// Acepta y cierra el diálogo si hay selección.
        /// </summary>
        private void Aceptar()
        {
            // Repeats the command's CanExecute check so a direct call with nothing selected does
            // not close the dialog.
            if (SelectedCount == 0)
                return;
            CerrarSolicitud?.Invoke(this, true);
        }

        /// <summary>
        /// Obtiene los abonados seleccionados.
        /// </summary>
        /// <returns>Lista de abonados seleccionados.</returns>
        public IEnumerable<Abonado> ObtenerSeleccionados()
        {
            return Todos
                .Where(i => i.IsSelected)
                .Select(i => i.Abonado)
                .ToList();
        }
    }
}
