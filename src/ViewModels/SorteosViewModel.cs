/*
 * Lists the raffles (sorteos) of one season (Temporada) and drives create, edit, delete, resolve
 * and view-results actions on them. CargarDatos reads the season's raffles from a fresh
 * ClubDbContext into _sorteos, and AplicarFiltros copies the entries that pass the text and status
 * filters into SorteosFiltrados. Changing SearchText or FiltroEstadoSeleccionado reruns that
 * filter at once. Each dialog that returns true, and each deletion, triggers a full reload from
 * the database.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using MessageBox = System.Windows.MessageBox;
namespace ClubManager.ViewModels
{
    public class SorteosViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        /// <summary>
        /// Holds every raffle loaded for the season; only AplicarFiltros reads it to rebuild the
        /// visible list.
        /// </summary>
        private ObservableCollection<SorteoExtendido> _sorteos = new();
        private ObservableCollection<SorteoExtendido> _sorteosFiltrados = new();
        private SorteoExtendido _selectedSorteo;
        private string _searchText = "";
        private string _subTitle = "";
        private EstadoSorteoFilterItem _filtroEstadoSeleccionado;
        public ObservableCollection<SorteoExtendido> SorteosFiltrados
        {
            get => _sorteosFiltrados;
            set => SetProperty(ref _sorteosFiltrados, value);
        }

        /// <summary>
        /// The first entry has a null Value, so selecting it disables the status filter;
        /// LimpiarFiltros and the constructor select it by index 0.
        /// </summary>
        public ObservableCollection<EstadoSorteoFilterItem> FiltrosEstado { get; } = new()
{
    new EstadoSorteoFilterItem { Value = null, Texto = "Todos" },

    new EstadoSorteoFilterItem
    {
        Value = EstadoSorteo.Borrador,
        Texto = "Borrador"
    },

    new EstadoSorteoFilterItem
    {
        Value = EstadoSorteo.Abierto,
        Texto = "Abierto"
    },

    new EstadoSorteoFilterItem
    {
        Value = EstadoSorteo.Cerrado,
        Texto = "Cerrado"
    },

    new EstadoSorteoFilterItem
    {
        Value = EstadoSorteo.Resuelto,
        Texto = "Resuelto"
    },

    new EstadoSorteoFilterItem
    {
        Value = EstadoSorteo.Cancelado,
        Texto = "Cancelado"
    }
};

        public SorteoExtendido SelectedSorteo
        {
            get => _selectedSorteo;
            set => SetProperty(ref _selectedSorteo, value);
        }
        public string SearchText
        {
            get => _searchText;
            // The filter runs after the value is stored, because AplicarFiltros reads SearchText
            // through the property.
            set { SetProperty(ref _searchText, value); AplicarFiltros(); }
        }
        public string SubTitle
        {
            get => _subTitle;
            set => SetProperty(ref _subTitle, value);
        }
        public EstadoSorteoFilterItem FiltroEstadoSeleccionado
        {
            get => _filtroEstadoSeleccionado;
            set
            {
                SetProperty(ref _filtroEstadoSeleccionado, value);
                AplicarFiltros();
            }
        }
        public ICommand NuevoSorteoCommand { get; private set; }
        public ICommand EditarSorteoCommand { get; private set; }
        public ICommand EliminarSorteoCommand { get; private set; }
        public ICommand ResolverSorteoCommand { get; private set; }
        public ICommand VerResultadosCommand { get; private set; }
        public ICommand LimpiarFiltrosCommand { get; private set; }
        /// <summary>
        /// _temporada must be assigned before FiltroEstadoSeleccionado is set, because that setter
        /// runs AplicarFiltros, which builds SubTitle from _temporada.Nombre. The first run happens
        /// on an empty list, so SubTitle starts as "0 sorteos" until CargarDatos finishes.
        /// </summary>
        public SorteosViewModel(Temporada temporada)
        {
            _temporada = temporada;
            NuevoSorteoCommand = new RelayCommand(NuevoSorteo, null);
            EditarSorteoCommand = new RelayCommand<SorteoExtendido>(EditarSorteo, null);
            EliminarSorteoCommand = new RelayCommand<SorteoExtendido>(EliminarSorteo, null);
            ResolverSorteoCommand = new RelayCommand<SorteoExtendido>(ResolverSorteo, null);
            VerResultadosCommand = new RelayCommand<SorteoExtendido>(VerResultados, null);
            LimpiarFiltrosCommand = new RelayCommand(() =>
            {
                SearchText = "";
                FiltroEstadoSeleccionado = FiltrosEstado[0];
            }, null);
            FiltroEstadoSeleccionado = FiltrosEstado[0];
            CargarDatos();
        }
        /// <summary>
        /// An async void method, so callers cannot await it and it returns at the first await.
        /// Errors therefore have to be caught here and shown in a message box. Raffles are sorted
        /// by Orden and then by Nombre, and the prizes and participants are loaded only so their
        /// counts can be passed into each SorteoExtendido.
        /// </summary>
        private async void CargarDatos()
        {
            try
            {
                using var ctx = new ClubDbContext();
                var sorteos = await ctx.Sorteos
                    .Include(s => s.Premios)
                    .Include(s => s.Participantes)
                    .Where(s => s.TemporadaId == _temporada.Id)
                    .OrderBy(s => s.Orden)
                    .ThenBy(s => s.Nombre)
                    .ToListAsync();
                // Clearing and refilling the existing collection means a reload replaces the
                // previous contents rather than adding to them.
                _sorteos.Clear();
                foreach (var s in sorteos)
                    _sorteos.Add(new SorteoExtendido(s, s.Premios.Count, s.Participantes.Count));
                AplicarFiltros();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al cargar sorteos: " + ex.Message, "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// Filters are applied in sequence, and an item must pass both. The result is copied into
        /// the same SorteosFiltrados instance, so anything bound to it sees the change without the
        /// property being reassigned.
        /// </summary>
        private void AplicarFiltros()
        {
            var f = _sorteos.AsEnumerable();
            // The match is case-insensitive through ToLower. For example, the text "nav" matches a
            // Nombre of "Sorteo de Navidad". A null Descripcion counts as no match instead of
            // throwing.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var s = SearchText.ToLower();
                f = f.Where(x =>
                    x.Nombre.ToLower().Contains(s) ||
                    (x.Descripcion?.ToLower().Contains(s) ?? false)
                );
            }
            // Value is a nullable EstadoSorteo, so the second .Value unwraps it after the null
            // check.
            if (FiltroEstadoSeleccionado?.Value != null)
            {
                f = f.Where(x =>
    x.Sorteo.Estado ==
    FiltroEstadoSeleccionado.Value.Value
);
            }
            SorteosFiltrados.Clear();
            foreach (var s in f) SorteosFiltrados.Add(s);
            SubTitle = $"{SorteosFiltrados.Count} sorteos — Temporada: {_temporada.Nombre}";
        }
        /// <summary>
        /// Passing null instead of a raffle opens the edit window for a new raffle in this season.
        /// </summary>
        private void NuevoSorteo()
        {
            var win = new SorteoEditWindow(null, _temporada)
            { Owner = System.Windows.Application.Current.MainWindow };
            if (win.ShowDialog() == true) CargarDatos();
        }
        /// <summary>
        /// A null argument, such as a command invoked with no row selected, does nothing.
        /// </summary>
        private void EditarSorteo(SorteoExtendido ext)
        {
            if (ext == null) return;
            var win = new SorteoEditWindow(ext.Sorteo, _temporada)
            { Owner = System.Windows.Application.Current.MainWindow };
            if (win.ShowDialog() == true) CargarDatos();
        }
        /// <summary>
        /// The user is asked to confirm before anything is deleted. After a No, no database work
        /// happens.
        /// </summary>
        private async void EliminarSorteo(SorteoExtendido ext)
        {
            if (ext == null) return;
            // The warning mentions the participant count only when there are participants, so an
            // empty raffle gets the shorter question.
            var msg = ext.TotalParticipantes > 0
                ? $"El sorteo '{ext.Nombre}' tiene {ext.TotalParticipantes} participantes.\n¿Eliminar de todos modos?"
                : $"¿Eliminar el sorteo '{ext.Nombre}'?";
            if (MessageBox.Show(msg, "Confirmar eliminación",
                MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes) return;
            try
            {
                using var ctx = new ClubDbContext();
                // The raffle is fetched again by Id with its prizes, their winners and its
                // participants, so that all dependent rows are tracked by this context.
                var s = await ctx.Sorteos
                    .Include(x => x.Premios).ThenInclude(p => p.Ganadores)
                    .Include(x => x.Participantes)
                    .FirstOrDefaultAsync(x => x.Id == ext.Id);
                if (s != null)
                {
                    // Dependent rows are removed from the innermost level outward (winners, then
                    // prizes, then participants, then the raffle) and saved in a single
                    // SaveChangesAsync call. If the raffle no longer exists, nothing is removed.
                    ctx.GanadoresSorteo.RemoveRange(s.Premios.SelectMany(p => p.Ganadores));
                    ctx.PremiosSorteo.RemoveRange(s.Premios);
                    ctx.ParticipantesSorteo.RemoveRange(s.Participantes);
                    ctx.Sorteos.Remove(s);
                    await ctx.SaveChangesAsync();
                }
                // The list reloads even when the raffle was not found, which drops an entry that
                // was already deleted elsewhere.
                CargarDatos();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al eliminar: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        /// <summary>
        /// The checks run in a fixed order, and each shows its own message and stops: already
        /// resolved, then no participants, then no prizes. They use the totals held by the wrapper
        /// from the last load. The resolve window opens only when all three checks pass.
        /// </summary>
        private void ResolverSorteo(SorteoExtendido ext)
        {
            if (ext == null) return;
            if (ext.Sorteo.Estado == EstadoSorteo.Resuelto)
            { MessageBox.Show("Este sorteo ya ha sido resuelto.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Information); return; }
            if (ext.TotalParticipantes == 0)
            { MessageBox.Show("No hay participantes inscritos.", "Sin participantes", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            if (ext.TotalPremios == 0)
            { MessageBox.Show("No hay premios configurados.", "Sin premios", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
            var win = new ResolverSorteoWindow(ext.Sorteo)
            { Owner = System.Windows.Application.Current.MainWindow };
            if (win.ShowDialog() == true) CargarDatos();
        }
        /// <summary>
        /// Winners are read directly by SorteoId and sorted by the Orden of their prize, so the
        /// message lists prizes in the same order as the raffle.
        /// </summary>
        private async void VerResultados(SorteoExtendido ext)
        {
            if (ext == null) return;
            try
            {
                using var ctx = new ClubDbContext();
                var g = await ctx.GanadoresSorteo
                    .Include(x => x.Premio)
                    .Include(x => x.Participante)
                    .Where(x => x.SorteoId == ext.Id)
                    .OrderBy(x => x.Premio.Orden)
                    .ToListAsync();
                if (g.Count == 0)
                { MessageBox.Show("Este sorteo aún no tiene resultados.", "Sin resultados", MessageBoxButton.OK, MessageBoxImage.Information); return; }
                // Builds one line per winner. The number and the range are added only when
                // NumeroGanador and RangoDesde have values, and the last symbol shows whether the
                // prize was delivered. For example, a winner with number 42 and range 1 to 100
                // gives "Nº 42 (Rango 1–100)" followed by the status symbol.
                var lines = string.Join("\n", g.Select(x =>
                {
                    var num = x.NumeroGanador.HasValue ? $"Nº {x.NumeroGanador}" : "";
                    var rango = x.RangoDesde.HasValue ? $" (Rango {x.RangoDesde}–{x.RangoHasta})" : "";
                    var estado = x.PremioEntregado ? "✅" : "⏳";
                    return $"🏆 {x.Premio.Nombre} → {x.Participante.NombreCompleto} {num}{rango} {estado}";
                }));
                // The date shown comes from the first winner in prize order, not from a field on
                // the raffle itself.
                var fecha = g.FirstOrDefault()?.FechaResolucion.ToString("dd/MM/yyyy HH:mm") ?? "—";
                MessageBox.Show($"Sorteo: {ext.Nombre}\nFecha: {fecha}\n\n{lines}",
                    "Resultados del Sorteo", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
