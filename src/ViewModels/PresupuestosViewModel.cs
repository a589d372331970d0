/*
 * Backs a budget screen for one season (Temporada) and the selected scenario.
 * CargarPresupuestoAsync reads the categories and the matching budget with its lines. It creates
 * an empty draft budget when none exists. It keeps the unfiltered lines in _todasLasLineas, and
 * from them builds LineasFiltradas through AplicarFiltros and the summary figures through
 * RecalcularResumen. Each command opens its own short-lived ClubDbContext, writes its change and,
 * in most cases, calls CargarPresupuestoAsync again so the lists and totals are rebuilt from the
 * database. The two save methods only recompute totals. Errors are caught per operation and shown
 * in a message box rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.EntityFrameworkCore;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.Win32;

namespace ClubManager.ViewModels;

/// <summary>
/// ViewModel for the Presupuestos (Budget) module.
/// Manages budget lines, scenarios, summary calculations, and filtering.
/// </summary>
public class PresupuestosViewModel : BaseViewModel
{
    /// <summary>
    /// Season fixed for the life of the view model: every query filters by its Id, and its name
    /// feeds the default budget name and the export file name.
    /// </summary>
    private readonly Temporada _temporada;
    /// <summary>
    /// Replaced by a new object on each reload; stays null until the first load finishes, which is
    /// why most commands return early when it is null.
    /// </summary>
    private Presupuesto? _presupuestoActual;
    private PresupuestoLinea? _lineaSeleccionada;
    private CategoriaPresupuesto? _categoriaSeleccionada;
    private bool _isLoading;
    private string _textoFiltro = "";
    private TipoPartidaPresupuesto? _filtroTipo;
    private CategoriaPresupuesto? _filtroCategoria;
    private PrioridadLinea? _filtroPrioridad;
    /// <summary>
    /// Flipped by ToggleCategoriasCommand; nothing else in this class reads it.
    /// </summary>
    private bool _mostrarCategorias;
    private bool _puedeEditar;
    /// <summary>
    /// Fields backing the inline new-line form; AgregarLineaAsync resets concept, amount and
    /// priority after a successful insert but keeps the chosen category.
    /// </summary>
    private string _nuevoConcepto = "";
    private CategoriaPresupuesto? _nuevaCategoria;
    private decimal _nuevoImportePresupuestado;
    private PrioridadLinea _nuevaPrioridad = PrioridadLinea.Media;
    private string _nuevaCatNombre = "";
    private TipoPartidaPresupuesto _nuevaCatTipo = TipoPartidaPresupuesto.Gasto;

    // ===== Summary Properties =====
    private decimal _totalIngresosPresupuestado;
    private decimal _totalIngresosReal;
    private decimal _totalGastosPresupuestado;
    private decimal _totalGastosReal;
    private decimal _balancePresupuestado;
    private decimal _balanceReal;
    private double _pctEjecucionIngresos;
    private double _pctEjecucionGastos;
    private decimal _proyeccionBalanceFin;
    private int _totalLineas;
    private int _lineasAlerta;
    /// <summary>
    /// Together with the season Id, this picks which budget row is loaded, copied from and
    /// exported.
    /// </summary>
    private EscenarioPresupuesto _escenarioSeleccionado = EscenarioPresupuesto.Realista;

    // All lines loaded from DB for the active presupuesto
    private List<PresupuestoLinea> _todasLasLineas = new();

    /// <summary>Active budget for the current temporada + scenario.</summary>
    public Presupuesto? PresupuestoActual
    {
        get => _presupuestoActual;
        // PuedeEditar is derived from the budget, so a change of budget must also notify it.
        set { if (SetProperty(ref _presupuestoActual, value)) OnPropertyChanged(nameof(PuedeEditar)); }
    }

    public bool IsLoading { get => _isLoading; set => SetProperty(ref _isLoading, value); }

    /// <summary>
    /// False while no budget is loaded; otherwise it follows the model's EsEditable flag, which
    /// gates adding, deleting, duplicating, copying and auto-calculating.
    /// </summary>
    public bool PuedeEditar => _presupuestoActual?.EsEditable ?? false;

    public bool MostrarCategorias
    {
        get => _mostrarCategorias;
        set => SetProperty(ref _mostrarCategorias, value);
    }

    public PresupuestoLinea? LineaSeleccionada
    {
        get => _lineaSeleccionada;
        set => SetProperty(ref _lineaSeleccionada, value);
    }

    public CategoriaPresupuesto? CategoriaSeleccionada
    {
        get => _categoriaSeleccionada;
        set => SetProperty(ref _categoriaSeleccionada, value);
    }

    // ===== Filter Properties =====

    public string TextoFiltro
    {
        get => _textoFiltro;
        // The filter setters re-run the filter only when the value actually changes, so rebinding
        // the same value costs nothing.
        set { if (SetProperty(ref _textoFiltro, value)) AplicarFiltros(); }
    }

    public TipoPartidaPresupuesto? FiltroTipo
    {
        get => _filtroTipo;
        set { if (SetProperty(ref _filtroTipo, value)) AplicarFiltros(); }
    }

    public CategoriaPresupuesto? FiltroCategoria
    {
        get => _filtroCategoria;
        set { if (SetProperty(ref _filtroCategoria, value)) AplicarFiltros(); }
    }

    public PrioridadLinea? FiltroPrioridad
    {
        get => _filtroPrioridad;
        set { if (SetProperty(ref _filtroPrioridad, value)) AplicarFiltros(); }
    }

    // ===== New line entry (inline form) =====

    public string NuevoConcepto
    {
        get => _nuevoConcepto;
        set => SetProperty(ref _nuevoConcepto, value);
    }

    public CategoriaPresupuesto? NuevaCategoria
    {
        get => _nuevaCategoria;
        set => SetProperty(ref _nuevaCategoria, value);
    }

    public decimal NuevoImportePresupuestado
    {
        get => _nuevoImportePresupuestado;
        set => SetProperty(ref _nuevoImportePresupuestado, value);
    }

    public PrioridadLinea NuevaPrioridad
    {
        get => _nuevaPrioridad;
        set => SetProperty(ref _nuevaPrioridad, value);
    }

    // ===== New category entry =====

    public string NuevaCatNombre
    {
        get => _nuevaCatNombre;
        set => SetProperty(ref _nuevaCatNombre, value);
    }

    public TipoPartidaPresupuesto NuevaCatTipo
    {
        get => _nuevaCatTipo;
        set => SetProperty(ref _nuevaCatTipo, value);
    }

    // ===== Summary Properties (bindable) =====

    public decimal TotalIngresosPresupuestado { get => _totalIngresosPresupuestado; set => SetProperty(ref _totalIngresosPresupuestado, value); }
    public decimal TotalIngresosReal { get => _totalIngresosReal; set => SetProperty(ref _totalIngresosReal, value); }
    public decimal TotalGastosPresupuestado { get => _totalGastosPresupuestado; set => SetProperty(ref _totalGastosPresupuestado, value); }
    public decimal TotalGastosReal { get => _totalGastosReal; set => SetProperty(ref _totalGastosReal, value); }
    public decimal BalancePresupuestado { get => _balancePresupuestado; set => SetProperty(ref _balancePresupuestado, value); }
    public decimal BalanceReal { get => _balanceReal; set => SetProperty(ref _balanceReal, value); }
    public double PctEjecucionIngresos { get => _pctEjecucionIngresos; set => SetProperty(ref _pctEjecucionIngresos, value); }
    public double PctEjecucionGastos { get => _pctEjecucionGastos; set => SetProperty(ref _pctEjecucionGastos, value); }
    public decimal ProyeccionBalanceFin { get => _proyeccionBalanceFin; set => SetProperty(ref _proyeccionBalanceFin, value); }
    public int TotalLineas { get => _totalLineas; set => SetProperty(ref _totalLineas, value); }
    public int LineasAlerta { get => _lineasAlerta; set => SetProperty(ref _lineasAlerta, value); }

    /// <summary>Collection of filtered budget lines for display.</summary>
    public ObservableCollection<PresupuestoLinea> LineasFiltradas { get; }

    /// <summary>All available categories.</summary>
    public ObservableCollection<CategoriaPresupuesto> Categorias { get; }

    /// <summary>Active categories only (for the new-line combobox).</summary>
    public ObservableCollection<CategoriaPresupuesto> CategoriasActivas { get; }

    /// <summary>Available type filter options for the filter bar.</summary>
    public List<TipoPartidaPresupuesto?> FiltrosTipoDisponibles { get; } =
        new() { null, TipoPartidaPresupuesto.Ingreso, TipoPartidaPresupuesto.Gasto };

    /// <summary>Available priority filter options for the filter bar.</summary>
    public List<PrioridadLinea?> FiltrosPrioridadDisponibles { get; } =
        new() { null, PrioridadLinea.Baja, PrioridadLinea.Media, PrioridadLinea.Alta, PrioridadLinea.Critica };

    /// <summary>Available scenarios for the scenario selector.</summary>
    public List<EscenarioPresupuesto> EscenariosDisponibles { get; } =
        new() { EscenarioPresupuesto.Pesimista, EscenarioPresupuesto.Realista, EscenarioPresupuesto.Optimista };

    /// <summary>Priorities available for the new-line form.</summary>
    public List<PrioridadLinea> PrioridadesDisponibles { get; } = new()
    {
        PrioridadLinea.Baja, PrioridadLinea.Media, PrioridadLinea.Alta, PrioridadLinea.Critica
    };

    /// <summary>Item types for the new-category form.</summary>
    public List<TipoPartidaPresupuesto> TiposDisponibles { get; } = new()
    {
        TipoPartidaPresupuesto.Ingreso, TipoPartidaPresupuesto.Gasto
    };

    /// <summary>Active scenario selection.</summary>
    public EscenarioPresupuesto EscenarioSeleccionado
    {
        get => _escenarioSeleccionado;
        // Starts a reload without awaiting it; the discard is used because CargarPresupuestoAsync
        // catches its own errors and reports them itself.
        set { if (SetProperty(ref _escenarioSeleccionado, value)) _ = CargarPresupuestoAsync(); }
    }

    // ===== Commands =====

    public ICommand RefreshCommand { get; }
    public ICommand AgregarLineaCommand { get; }
    public ICommand EliminarLineaCommand { get; }
    public ICommand DuplicarLineaCommand { get; }
    public ICommand GuardarCommand { get; }
    public ICommand ExportarCsvCommand { get; }
    public ICommand CopiarDesdeAnteriorCommand { get; }
    public ICommand AutoCalcularCommand { get; }
    public ICommand CambiarEstadoCommand { get; }
    public ICommand CrearCategoriaCommand { get; }
    public ICommand EliminarCategoriaCommand { get; }
    public ICommand ToggleCategoriaActivaCommand { get; }
    public ICommand ToggleCategoriasCommand { get; }
    public ICommand LimpiarFiltrosCommand { get; }

    // ===== Constructor =====

    public PresupuestosViewModel(Temporada temporada)
    {
        _temporada = temporada;
        LineasFiltradas = new ObservableCollection<PresupuestoLinea>();
        Categorias = new ObservableCollection<CategoriaPresupuesto>();
        CategoriasActivas = new ObservableCollection<CategoriaPresupuesto>();

        // The same load method serves both the refresh button and the reloads after every change.
        RefreshCommand = new AsyncRelayCommand(CargarPresupuestoAsync);
        AgregarLineaCommand = new AsyncRelayCommand(AgregarLineaAsync);
        EliminarLineaCommand = new AsyncRelayCommand(EliminarLineaAsync);
        DuplicarLineaCommand = new AsyncRelayCommand(DuplicarLineaAsync);
        GuardarCommand = new AsyncRelayCommand(GuardarAsync);
        ExportarCsvCommand = new AsyncRelayCommand(ExportarCsvAsync);
        CopiarDesdeAnteriorCommand = new AsyncRelayCommand(CopiarDesdeAnteriorAsync);
        AutoCalcularCommand = new AsyncRelayCommand(AutoCalcularAsync);
        // Takes the target state as a nullable command parameter; a null parameter is ignored
        // inside CambiarEstado.
        CambiarEstadoCommand = new RelayCommand<EstadoPresupuesto?>(CambiarEstado);
        CrearCategoriaCommand = new AsyncRelayCommand(CrearCategoriaAsync);
        EliminarCategoriaCommand = new AsyncRelayCommand(EliminarCategoriaAsync);
        ToggleCategoriaActivaCommand = new AsyncRelayCommand(ToggleCategoriaActivaAsync);
        // Only toggles the panel flag; no data is loaded for it.
        ToggleCategoriasCommand = new RelayCommand(() => MostrarCategorias = !MostrarCategorias);
        LimpiarFiltrosCommand = new RelayCommand(LimpiarFiltros);

        // Initial load is fire-and-forget, so all collections stay empty and PresupuestoActual
        // stays null until it completes.
        _ = CargarPresupuestoAsync();
    }

    // ===== Data Loading =====

    private async Task CargarPresupuestoAsync()
    {
        IsLoading = true;
        try
        {
            await using var ctx = new ClubDbContext();

            // Categories are read untracked and sorted by type, then by Orden, which is the order
            // the category lists show.
            var cats = await ctx.CategoriasPresupuesto.AsNoTracking()
                .OrderBy(c => c.Tipo).ThenBy(c => c.Orden).ToListAsync();

            // The bound collections are changed through the dispatcher so the changes happen on
            // the UI thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                Categorias.Clear();
                CategoriasActivas.Clear();
                foreach (var cat in cats)
                {
                    Categorias.Add(cat);
                    // Inactive categories still appear in Categorias (for management) but are left
                    // out of the combobox list used for new lines.
                    if (cat.Activa) CategoriasActivas.Add(cat);
                }
            });

            // Tracked query that pulls each line's category and monthly breakdown, both needed by
            // filtering, totals and export.
            var presupuesto = await ctx.Presupuestos
                .Include(p => p.Lineas).ThenInclude(l => l.Categoria)
                .Include(p => p.Lineas).ThenInclude(l => l.DesgloseMensual)
                .FirstOrDefaultAsync(p => p.TemporadaId == _temporada.Id && p.Escenario == _escenarioSeleccionado);

            // With no budget for this season and scenario, a draft is created and saved so it gets
            // an Id. It is then read back with the same includes, so later code sees the same
            // shape as in the normal path, with an empty line list.
            if (presupuesto == null)
            {
                // Create a default presupuesto for this temporada+scenario
                presupuesto = new Presupuesto
                {
                    Nombre = $"Presupuesto {_temporada.Nombre} ({_escenarioSeleccionado})",
                    TemporadaId = _temporada.Id,
                    Escenario = _escenarioSeleccionado,
                    Estado = EstadoPresupuesto.Borrador
                };
                ctx.Presupuestos.Add(presupuesto);
                await ctx.SaveChangesAsync();
                presupuesto = await ctx.Presupuestos
                    .Include(p => p.Lineas).ThenInclude(l => l.Categoria)
                    .Include(p => p.Lineas).ThenInclude(l => l.DesgloseMensual)
                    .FirstAsync(p => p.Id == presupuesto.Id);
            }

            // Materialize sorted lines from DB into a list
            _todasLasLineas = presupuesto.Lineas
                .OrderBy(l => l.Categoria?.Tipo)
                .ThenBy(l => l.Categoria?.Orden)
                .ThenBy(l => l.Orden)
                .ToList();

            // Setting the new budget raises PuedeEditar through the setter; the explicit
            // notification raises it again. Filters run before the summary, but both read only
            // _todasLasLineas, so neither depends on the other.
            Application.Current.Dispatcher.Invoke(() =>
            {
                PresupuestoActual = presupuesto;
                OnPropertyChanged(nameof(PuedeEditar));
                AplicarFiltros();
                RecalcularResumen();
            });
        }
        catch (Exception ex)
        {
            // On failure the previous lines, totals and budget stay on screen unchanged.
            MessageBox.Show($"Error al cargar presupuesto: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally
        {
            // Runs on success and failure, so the loading indicator never stays on after an error.
            IsLoading = false;
        }
    }

    // ===== Filtering =====

    private void AplicarFiltros()
    {
        // Filters combine with AND and are composed lazily; nothing is evaluated until the result
        // is copied into LineasFiltradas below.
        IEnumerable<PresupuestoLinea> filtradas = _todasLasLineas;

        // A line without a category never matches a type filter, because its null type compares
        // unequal to any value.
        if (_filtroTipo != null)
            filtradas = filtradas.Where(l => l.Categoria?.Tipo == _filtroTipo.Value);

        // Matched by category Id, not by object, so a filter category picked from an earlier load
        // still matches lines from a later one.
        if (_filtroCategoria != null)
            filtradas = filtradas.Where(l => l.CategoriaPresupuestoId == _filtroCategoria.Id);

        if (_filtroPrioridad != null)
            filtradas = filtradas.Where(l => l.Prioridad == _filtroPrioridad.Value);

        // The text matches if it appears anywhere in the concept, the category name or the
        // observations, ignoring case under the current culture; for example "cuota" matches
        // "Cuotas socios". Missing names or observations count as no match.
        if (!string.IsNullOrWhiteSpace(_textoFiltro))
        {
            var filtro = _textoFiltro.ToLowerInvariant();
            filtradas = filtradas.Where(l =>
                l.Concepto.Contains(filtro, StringComparison.CurrentCultureIgnoreCase) ||
                (l.Categoria?.Nombre ?? "").Contains(filtro, StringComparison.CurrentCultureIgnoreCase) ||
                (l.Observaciones ?? "").Contains(filtro, StringComparison.CurrentCultureIgnoreCase));
        }

        // The same collection instance is cleared and refilled so the view's binding keeps
        // working; TotalLineas therefore counts the visible lines, not all lines.
        LineasFiltradas.Clear();
        foreach (var l in filtradas) LineasFiltradas.Add(l);
        TotalLineas = LineasFiltradas.Count;
    }

    private void LimpiarFiltros()
    {
        // Backing fields are written directly so the four setters don't each run the filter; the
        // notifications are raised by hand and the filter then runs once.
        _textoFiltro = "";
        _filtroTipo = null;
        _filtroCategoria = null;
        _filtroPrioridad = null;
        OnPropertyChanged(nameof(TextoFiltro));
        OnPropertyChanged(nameof(FiltroTipo));
        OnPropertyChanged(nameof(FiltroCategoria));
        OnPropertyChanged(nameof(FiltroPrioridad));
        AplicarFiltros();
    }

    // ===== Summary =====

    private void RecalcularResumen()
    {
        // Totals always use every loaded line, whatever the filters show; a line without a
        // category counts as neither income nor expense.
        var ingresos = _todasLasLineas.Where(l => l.Categoria?.Tipo == TipoPartidaPresupuesto.Ingreso).ToList();
        var gastos = _todasLasLineas.Where(l => l.Categoria?.Tipo == TipoPartidaPresupuesto.Gasto).ToList();

        TotalIngresosPresupuestado = ingresos.Sum(l => l.ImportePresupuestado);
        TotalIngresosReal = ingresos.Sum(l => l.ImporteReal);
        TotalGastosPresupuestado = gastos.Sum(l => l.ImportePresupuestado);
        TotalGastosReal = gastos.Sum(l => l.ImporteReal);
        // Example: 50,000 budgeted income and 42,000 budgeted expenses give a budgeted balance of
        // 8,000.
        BalancePresupuestado = TotalIngresosPresupuestado - TotalGastosPresupuestado;
        BalanceReal = TotalIngresosReal - TotalGastosReal;

        // Share of the budget actually reached, rounded to one decimal: 7,500 real against 10,000
        // budgeted gives 75.0. A zero budget gives 0, avoiding a decimal division by zero, which
        // would throw.
        PctEjecucionIngresos = TotalIngresosPresupuestado != 0
            ? Math.Round((double)(TotalIngresosReal / TotalIngresosPresupuestado * 100), 1)
            : 0;
        PctEjecucionGastos = TotalGastosPresupuestado != 0
            ? Math.Round((double)(TotalGastosReal / TotalGastosPresupuestado * 100), 1)
            : 0;

        // Projection based on elapsed time in season
        CalcularProyeccion();

        // Only expense lines whose execution percentage (a model property) is above 90 count as
        // alerts; income lines never do.
        LineasAlerta = gastos.Count(l => l.PorcentajeEjecucion > 90);
    }

    private void CalcularProyeccion()
    {
        // The season's dates come from _temporada; with no season the projection falls back to the
        // real balance with no extrapolation.
        if (_temporada is not { } temporada)
        {
            ProyeccionBalanceFin = BalanceReal;
            return;
        }
        var inicio = temporada.FechaInicio;
        var fin = temporada.FechaFin;
        // Current UTC time is compared with the season's stored dates.
        var hoy = DateTime.UtcNow;
        var totalDias = (fin - inicio).TotalDays;
        // Days gone stop at the season's length, so after its end the real balance is shown.
        var diasTranscurridos = Math.Min((hoy - inicio).TotalDays, totalDias);

        // Before the season starts, or for a season whose end is not after its start, nothing is
        // extrapolated and the budgeted balance is shown instead.
        if (diasTranscurridos <= 0 || totalDias <= 0)
        {
            ProyeccionBalanceFin = BalancePresupuestado;
            return;
        }

        // Real figures are scaled linearly to the full season. For a 300-day season with 100 days
        // gone, the factor is 3. Then 10,000 income and 8,000 expenses project to 30,000 − 24,000
        // = 6,000. After the season ends the factor is 1.
        var factorExtrapolacion = totalDias / diasTranscurridos;
        // The factor is a double and is converted to decimal before multiplying the money totals.
        var ingresoProyectado = TotalIngresosReal * (decimal)factorExtrapolacion;
        var gastoProyectado = TotalGastosReal * (decimal)factorExtrapolacion;
        // Rounded to cents for display.
        ProyeccionBalanceFin = Math.Round(ingresoProyectado - gastoProyectado, 2);
    }

    // ===== Line CRUD =====

    private async Task AgregarLineaAsync()
    {
        // Adding needs a loaded, editable budget; the checks below show a warning instead of
        // failing silently on missing input.
        if (_presupuestoActual == null || !PuedeEditar) return;
        if (string.IsNullOrWhiteSpace(NuevoConcepto)) { MessageBox.Show("Introduce un concepto para la línea.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning); return; }
        if (NuevaCategoria == null) { MessageBox.Show("Selecciona una categoría.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning); return; }

        try
        {
            await using var ctx = new ClubDbContext();
            // Orden is one past the count of loaded lines; because display sorts by category
            // first, this only orders the line within its category.
            var linea = new PresupuestoLinea
            {
                PresupuestoId = _presupuestoActual.Id,
                CategoriaPresupuestoId = NuevaCategoria.Id,
                Concepto = NuevoConcepto.Trim(),
                ImportePresupuestado = NuevoImportePresupuestado,
                Prioridad = NuevaPrioridad,
                Orden = _todasLasLineas.Count + 1
            };
            ctx.PresupuestoLineas.Add(linea);
            await ctx.SaveChangesAsync();
            // History is written only after the save succeeds; the entry uses the category name
            // and the amount with two decimals.
            await HistorialService.LogAsync("Presupuesto: línea añadida", "Crear", detalles: $"'{linea.Concepto}' ({NuevaCategoria.Nombre}) — {linea.ImportePresupuestado:N2} €");
            NuevoConcepto = "";
            NuevoImportePresupuestado = 0;
            NuevaPrioridad = PrioridadLinea.Media;
            // Reloading brings in the saved line with its Id and Categoria and updates the
            // filtered list and totals.
            await CargarPresupuestoAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al agregar línea: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task EliminarLineaAsync()
    {
        // Deleting needs a selected line and an editable budget, and asks for confirmation first.
        if (LineaSeleccionada == null || !PuedeEditar) return;
        var result = MessageBox.Show(
            $"¿Eliminar la línea «{LineaSeleccionada.Concepto}»?",
            "Confirmar eliminación",
            MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (result != MessageBoxResult.Yes) return;

        try
        {
            await using var ctx = new ClubDbContext();
            // The line is read again in this context with its monthly rows, so both the rows and
            // the line are removed in the same save.
            var linea = await ctx.PresupuestoLineas
                .Include(l => l.DesgloseMensual)
                .FirstOrDefaultAsync(l => l.Id == LineaSeleccionada.Id);
            // If the line no longer exists, nothing is deleted or logged, but the screen is still
            // reloaded.
            if (linea != null)
            {
                ctx.PresupuestoMensuales.RemoveRange(linea.DesgloseMensual);
                ctx.PresupuestoLineas.Remove(linea);
                await ctx.SaveChangesAsync();
                await HistorialService.LogAsync("Presupuesto: línea eliminada", "Eliminar", detalles: $"'{linea.Concepto}'");
            }
            await CargarPresupuestoAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al eliminar: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task DuplicarLineaAsync()
    {
        if (LineaSeleccionada == null || _presupuestoActual == null || !PuedeEditar) return;
        try
        {
            await using var ctx = new ClubDbContext();
            // Copies category, concept (with " (copia)" appended), budgeted amount and priority;
            // the real amount, observations and monthly breakdown are not carried over. No history
            // entry is written for a duplicate.
            var nuevaLinea = new PresupuestoLinea
            {
                PresupuestoId = _presupuestoActual.Id,
                CategoriaPresupuestoId = LineaSeleccionada.CategoriaPresupuestoId,
                Concepto = LineaSeleccionada.Concepto + " (copia)",
                ImportePresupuestado = LineaSeleccionada.ImportePresupuestado,
                Prioridad = LineaSeleccionada.Prioridad,
                Orden = _todasLasLineas.Count + 1
            };
            ctx.PresupuestoLineas.Add(nuevaLinea);
            await ctx.SaveChangesAsync();
            await CargarPresupuestoAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al duplicar: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Public entry point for saving a single edited line: the six editable fields are copied onto
    /// the stored row found by Id. This path checks only that a budget is loaded, not PuedeEditar.
    /// </summary>
    public async Task GuardarLineaAsync(PresupuestoLinea linea)
    {
        if (_presupuestoActual == null) return;
        try
        {
            await using var ctx = new ClubDbContext();
            var existing = await ctx.PresupuestoLineas.FindAsync(linea.Id);
            if (existing != null)
            {
                existing.Concepto = linea.Concepto;
                existing.ImportePresupuestado = linea.ImportePresupuestado;
                existing.ImporteReal = linea.ImporteReal;
                existing.Prioridad = linea.Prioridad;
                existing.CategoriaPresupuestoId = linea.CategoriaPresupuestoId;
                existing.Observaciones = linea.Observaciones;
                await ctx.SaveChangesAsync();
                // Totals are recomputed from the in-memory lines, which already hold the edits; no
                // reload happens, so the caller's line objects stay current.
                RecalcularResumen();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al guardar línea: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Writes back every loaded line, not just the visible ones. Grid edits land on these objects
    /// because LineasFiltradas holds the same instances as _todasLasLineas.
    /// </summary>
    private async Task GuardarAsync()
    {
        if (_presupuestoActual == null) return;
        try
        {
            await using var ctx = new ClubDbContext();
            // Bulk-save all inline-edited lines
            foreach (var linea in _todasLasLineas)
            {
                // One lookup per line in a single context; all changes are committed together by
                // the one SaveChangesAsync below.
                var existing = await ctx.PresupuestoLineas.FindAsync(linea.Id);
                if (existing != null)
                {
                    existing.Concepto = linea.Concepto;
                    existing.ImportePresupuestado = linea.ImportePresupuestado;
                    existing.ImporteReal = linea.ImporteReal;
                    existing.Prioridad = linea.Prioridad;
                    existing.CategoriaPresupuestoId = linea.CategoriaPresupuestoId;
                    existing.Observaciones = linea.Observaciones;
                }
            }
            await ctx.SaveChangesAsync();
            await HistorialService.LogAsync("Presupuesto guardado", "Editar",
                detalles: $"Presupuesto '{_presupuestoActual.Nombre}'");
            // Totals are refreshed from memory instead of reloading, so the current selection and
            // filters are kept.
            RecalcularResumen();
            MessageBox.Show("Presupuesto guardado correctamente.", "Guardado",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al guardar: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ===== Export =====

    private async Task ExportarCsvAsync()
    {
        // Nothing happens without a loaded budget and at least one line; the export always covers
        // all lines, ignoring filters.
        if (_presupuestoActual == null || !_todasLasLineas.Any()) return;

        var dialog = new SaveFileDialog
        {
            Filter = "CSV (*.csv)|*.csv",
            FileName = $"Presupuesto_{_temporada.Nombre}_{_escenarioSeleccionado}.csv"
        };
        if (dialog.ShowDialog() != true) return;

        try
        {
            // Invariant culture keeps '.' as the decimal separator, so amounts never contain a
            // character that could be confused with the ';' delimiter.
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var sb = new StringBuilder();
            // Typed texts are quoted, so a ';', a quote or a line break stays inside its field.
            static string Campo(string? texto) => $"\"{texto?.Replace("\"", "\"\"")}\"";
            // Nine columns; Tipo and Prioridad come from fixed model texts and are written
            // unquoted.
            sb.AppendLine("Tipo;Categoría;Concepto;Presupuestado;Real;Desviación;%Ejecución;Prioridad;Observaciones");
            foreach (var l in _todasLasLineas)
                sb.AppendLine(string.Format(culture, "{0};{1};{2};{3:F2};{4:F2};{5:F2};{6:F1};{7};{8}",
                    l.Categoria?.TipoTexto, Campo(l.Categoria?.Nombre), Campo(l.Concepto), l.ImportePresupuestado, l.ImporteReal,
                    l.Desviacion, l.PorcentajeEjecucion, l.PrioridadTexto, Campo(l.Observaciones)));
            // A blank line separates the detail rows from the three total rows, which reuse the
            // summary properties computed by RecalcularResumen.
            sb.AppendLine();
            sb.AppendLine(string.Format(culture, ";;TOTAL INGRESOS;{0:F2};{1:F2};;;", TotalIngresosPresupuestado, TotalIngresosReal));
            sb.AppendLine(string.Format(culture, ";;TOTAL GASTOS;{0:F2};{1:F2};;;", TotalGastosPresupuestado, TotalGastosReal));
            sb.AppendLine(string.Format(culture, ";;BALANCE;{0:F2};{1:F2};;;", BalancePresupuestado, BalanceReal));

            // Written as UTF-8 so accented headers such as "Categoría" keep their characters.
            await File.WriteAllTextAsync(dialog.FileName, sb.ToString(), Encoding.UTF8);
            await HistorialService.LogAsync("Presupuesto exportado", "Exportar", detalles: dialog.FileName);
            MessageBox.Show("Exportación completada.", "Exportar",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al exportar: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ===== Copy from previous season =====

    private async Task CopiarDesdeAnteriorAsync()
    {
        // Copying appends lines, so confirmation is asked only when the budget already has some.
        if (_presupuestoActual == null || !PuedeEditar) return;

        if (_todasLasLineas.Count > 0)
        {
            var r = MessageBox.Show(
                "Ya existen líneas en este presupuesto. ¿Quieres AÑADIR las de la temporada anterior (no se eliminan las actuales)?",
                "Copiar desde anterior",
                MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (r != MessageBoxResult.Yes) return;
        }

        try
        {
            await using var ctx = new ClubDbContext();
            // Find previous temporada
            var anterior = await ctx.Temporadas
                .Where(t => t.FechaInicio < _temporada.FechaInicio)
                .OrderByDescending(t => t.FechaInicio)
                .FirstOrDefaultAsync();

            if (anterior == null)
            {
                MessageBox.Show("No se encontró una temporada anterior.", "Información",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Only the budget of the same scenario in that season is used; a missing budget or one
            // with no lines ends with an information message.
            var presupuestoAnterior = await ctx.Presupuestos
                .Include(p => p.Lineas).ThenInclude(l => l.Categoria)
                .AsNoTracking()
                .FirstOrDefaultAsync(p => p.TemporadaId == anterior.Id && p.Escenario == _escenarioSeleccionado);

            if (presupuestoAnterior == null || !presupuestoAnterior.Lineas.Any())
            {
                MessageBox.Show($"No hay presupuesto ({_escenarioSeleccionado}) en la temporada {anterior.Nombre}.",
                    "Información", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            int copiadas = 0;
            foreach (var l in presupuestoAnterior.Lineas)
            {
                // The earlier real amount goes into ImporteRealAnterior, while ImporteReal stays
                // at its default. Categories and Orden are reused as they are. Observaciones and
                // monthly breakdowns are not copied.
                var nueva = new PresupuestoLinea
                {
                    PresupuestoId = _presupuestoActual.Id,
                    CategoriaPresupuestoId = l.CategoriaPresupuestoId,
                    Concepto = l.Concepto,
                    Descripcion = l.Descripcion,
                    ImportePresupuestado = l.ImportePresupuestado,
                    ImporteRealAnterior = l.ImporteReal,
                    Prioridad = l.Prioridad,
                    Orden = l.Orden
                };
                ctx.PresupuestoLineas.Add(nueva);
                copiadas++;
            }
            // All copied lines are inserted in one save, and the count shown and logged equals the
            // number of source lines.
            await ctx.SaveChangesAsync();
            await HistorialService.LogAsync("Presupuesto: copiado desde anterior", "Crear",
                detalles: $"{copiadas} líneas copiadas de {anterior.Nombre}");
            await CargarPresupuestoAsync();
            MessageBox.Show($"Se copiaron {copiadas} líneas desde {anterior.Nombre}.", "Copiado",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al copiar: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ===== Auto-calculate from activity data =====

    private async Task AutoCalcularAsync()
    {
        // Needs an editable budget and an explicit confirmation before any real amount is
        // overwritten.
        if (_presupuestoActual == null || !PuedeEditar) return;

        var confirm = MessageBox.Show(
            "Se actualizarán los importes reales de las líneas marcadas como auto-calculadas, usando los datos reales de abonados, patrocinadores, entradas, etc.\n\n¿Continuar?",
            "Auto-calcular desde actividad",
            MessageBoxButton.YesNo, MessageBoxImage.Question);
        if (confirm != MessageBoxResult.Yes) return;

        try
        {
            // The reload near the end resets IsLoading in its own finally block; this method's
            // finally then resets it again.
            IsLoading = true;
            await using var ctx = new ClubDbContext();
            int actualizadas = 0;

            // Fetch real data from each source
            var valoresReales = await ObtenerValoresRealesAsync(ctx);

            // Update auto-calculating lines
            foreach (var linea in _todasLasLineas)
            {
                // A line is updated only when its category names a source that is a key in the
                // dictionary; lines with no source or an unknown one keep their real amount. Two
                // lines with the same source each get the full total.
                var fuente = linea.Categoria?.FuenteCalculo;
                if (string.IsNullOrEmpty(fuente) || !valoresReales.TryGetValue(fuente, out decimal valor))
                    continue;

                var existing = await ctx.PresupuestoLineas.FindAsync(linea.Id);
                if (existing != null)
                {
                    // Each matched line is overwritten with its source's total and flagged as
                    // auto-calculated; the count covers only lines still found in the database.
                    existing.ImporteReal = valor;
                    existing.AutoCalculado = true;
                    actualizadas++;
                }
            }

            await ctx.SaveChangesAsync();
            await HistorialService.LogAsync("Presupuesto: auto-cálculo", "Editar",
                detalles: $"{actualizadas} líneas actualizadas");
            await CargarPresupuestoAsync();
            MessageBox.Show($"Se actualizaron {actualizadas} líneas con datos reales.", "Auto-cálculo",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error en auto-cálculo: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
        finally { IsLoading = false; }
    }

    /// <summary>
    /// Returns one season total per source key. The keys must equal the categories' FuenteCalculo
    /// values, and all seven are always present, possibly as zero.
    /// </summary>
    private async Task<Dictionary<string, decimal>> ObtenerValoresRealesAsync(ClubDbContext ctx)
    {
        int tid = _temporada.Id;
        var result = new Dictionary<string, decimal>();

        // Abonados
        result["Abonados"] = await ctx.Abonados
            .Where(a => a.TemporadaId == tid && a.EstaPagado)
            .SumAsync(a => a.ImportePagado ?? (a.TipoAbono != null ? (a.EsRenovacion && a.TipoAbono.TieneDescuentoRenovacion ? (a.TipoAbono.TipoDescuentoRenovacion == "PrecioFijo" ? (a.TipoAbono.PrecioRenovacion ?? a.TipoAbono.Precio) : a.TipoAbono.Precio * (1 - (a.TipoAbono.PorcentajeDescuentoRenovacion ?? 0) / 100m)) : a.TipoAbono.Precio) : 0));
        // Rounded to cents, since the percentage discount can produce more decimals.
        result["Abonados"] = Math.Round(result["Abonados"], 2);

        // Patrocinadores
        result["Patrocinadores"] = await ctx.Patrocinadores
            .Where(p => p.TemporadaId == tid && p.EstaPagado)
            .SumAsync(p => p.MontoPatrocinio);

        // Carteles publicitarios
        result["CartelPublicitario"] = await ctx.CartelesPublicitario
            .Where(c => c.TemporadaId == tid && c.EstaPagado)
            .SumAsync(c => c.MontoAnual);

        // Lonas publicitarias (importe mensual x 12)
        result["Lonas"] = await ctx.LonasPatrocinador
            .Where(lp => lp.LonaCampo!.TemporadaId == tid && lp.Activa && lp.EstaPagado)
            .SumAsync(lp => lp.MontoMensual * 12);

        // Entradas usadas
        var tiposEntrada = await ctx.TiposEntrada
            .Include(te => te.Entradas)
            .Include(te => te.Partido)
            .Where(te => te.Partido != null && te.Partido.TemporadaId == tid)
            .AsNoTracking()
            .ToListAsync();
        // Computed in memory per ticket type: used tickets times the type's price, so 40 used
        // tickets at 10 add 400; unused tickets add nothing.
        result["Entradas"] = tiposEntrada.Sum(te => te.Entradas.Count(e => e.Usada) * te.Precio);

        // Sorteos
        result["Sorteos"] = await ctx.ParticipantesSorteo
            .Include(p => p.Sorteo)
            .Where(p => p.Sorteo.TemporadaId == tid && p.Pagado)
            .SumAsync(p => p.Sorteo.PrecioParticipacion);

        // Bonos
        var bonos = await ctx.Bonos
            .Include(b => b.TipoBono)
            .Where(b => b.TemporadaId == tid)
            .AsNoTracking()
            .ToListAsync();
        // Every bono of the season adds its type's price; there is no paid filter here, and a bono
        // with no type adds 0.
        result["Bonos"] = bonos.Sum(b => b.TipoBono?.Precio ?? 0m);

        return result;
    }

    // ===== Estado del presupuesto =====

    private async void CambiarEstado(EstadoPresupuesto? nuevoEstado)
    {
        if (_presupuestoActual == null || nuevoEstado == null) return;
        try
        {
            await using var ctx = new ClubDbContext();
            var p = await ctx.Presupuestos.FindAsync(_presupuestoActual.Id);
            if (p != null)
            {
                // Approving stamps FechaAprobacion and closing stamps FechaCierre, both in UTC;
                // other states change only Estado.
                p.Estado = nuevoEstado.Value;
                if (nuevoEstado == EstadoPresupuesto.Aprobado)
                    p.FechaAprobacion = DateTime.UtcNow;
                if (nuevoEstado == EstadoPresupuesto.Cerrado)
                    p.FechaCierre = DateTime.UtcNow;
                await ctx.SaveChangesAsync();
                await HistorialService.LogAsync("Presupuesto: estado cambiado", "Editar",
                    detalles: $"→ {nuevoEstado}");
                // The reload refreshes PresupuestoActual and, with it, PuedeEditar for the new
                // state.
                await CargarPresupuestoAsync();
            }
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al cambiar estado: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ===== Category management =====

    private async Task CrearCategoriaAsync()
    {
        // Only the name is checked; type comes from the form and defaults to expense.
        if (string.IsNullOrWhiteSpace(NuevaCatNombre))
        {
            MessageBox.Show("Introduce un nombre para la categoría.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        try
        {
            await using var ctx = new ClubDbContext();
            // Next position within the same type: the nullable cast makes an empty type yield
            // null, so the first category of a type gets Orden 1, and after orders 1–4 the next
            // gets 5.
            var maxOrden = await ctx.CategoriasPresupuesto
                .Where(c => c.Tipo == NuevaCatTipo)
                .MaxAsync(c => (int?)c.Orden) ?? 0;
            // User-created categories start active and non-default, which is what lets them be
            // deleted later.
            var nueva = new CategoriaPresupuesto
            {
                Nombre = NuevaCatNombre.Trim(),
                Tipo = NuevaCatTipo,
                Orden = maxOrden + 1,
                Activa = true,
                EsPredeterminada = false
            };
            ctx.CategoriasPresupuesto.Add(nueva);
            await ctx.SaveChangesAsync();
            // The name is cleared only after a successful save, so a failed attempt keeps the
            // typed text.
            NuevaCatNombre = "";
            await CargarPresupuestoAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al crear categoría: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async Task EliminarCategoriaAsync()
    {
        // Default categories can never be deleted through this command.
        if (CategoriaSeleccionada == null) return;
        if (CategoriaSeleccionada.EsPredeterminada)
        {
            MessageBox.Show("Las categorías predeterminadas no se pueden eliminar.",
                "Información", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        try
        {
            await using var ctx = new ClubDbContext();
            // Check if it has lines
            var tieneLineas = await ctx.PresupuestoLineas
                .AnyAsync(l => l.CategoriaPresupuestoId == CategoriaSeleccionada.Id);
            if (tieneLineas)
            {
                MessageBox.Show(
                    "No se puede eliminar una categoría que tiene líneas asociadas. Elimina o reasigna las líneas primero.",
                    "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // Looked up again by Id in this context; if it is already gone, the screen is simply
            // reloaded.
            var cat = await ctx.CategoriasPresupuesto.FindAsync(CategoriaSeleccionada.Id);
            if (cat != null)
            {
                ctx.CategoriasPresupuesto.Remove(cat);
                await ctx.SaveChangesAsync();
            }
            await CargarPresupuestoAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error al eliminar categoría: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Flips Activa in the database; the reload rebuilds CategoriasActivas, adding or removing the
    /// category from the new-line combobox while existing lines keep it.
    /// </summary>
    private async Task ToggleCategoriaActivaAsync()
    {
        if (CategoriaSeleccionada == null) return;
        try
        {
            await using var ctx = new ClubDbContext();
            var cat = await ctx.CategoriasPresupuesto.FindAsync(CategoriaSeleccionada.Id);
            if (cat != null)
            {
                cat.Activa = !cat.Activa;
                await ctx.SaveChangesAsync();
            }
            await CargarPresupuestoAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error: {ex.Message}", "Error",
                MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
