/*
 * Backs a match-log screen: it loads seasons, competition tabs, a filtered match list and season
 * statistics from ClubDbContext, and opens detail, access-log and gate-settings dialogs. A season
 * change runs the full load on a pool thread: seasons, then tabs, then the filtered list, then
 * statistics. Changing the tab, the team text or the finished-only flag reruns only the filter
 * query. Each pass opens its own context, except RefreshTabsAsync, which can reuse the caller's.
 * Collection changes and change notifications for the statistics go through the WPF dispatcher. A
 * season Id of 0 stands for all seasons in every query.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace ClubManager.ViewModels;

public class RegistroPartidosViewModel : BaseViewModel
{
    private string _filtroEquipo = "";
    /// <summary>
    /// Season given to the constructor; every query falls back to its Id whenever
    /// TemporadaSeleccionada is null.
    /// </summary>
    private ClubManager.Models.Temporada _temporada;
    /// <summary>
    /// Backing field that CargarDatosAsync writes directly, so that matching the selection to the
    /// list's own item does not queue another load through the setter.
    /// </summary>
    private ClubManager.Models.Temporada _temporadaSeleccionada;
    private bool _soloFinalizados;
    private string _statusMessage = "";
    private DateTime _fechaActualizacion;

    public ObservableCollection<CompeticionTab> Tabs { get => _tabs; set => SetProperty(ref _tabs, value); }

    public CompeticionTab SelectedTab
    {
        get => _selectedTab;
        set
        {
            // When the setter stores a new tab, the filter pass is queued on a pool thread; that
            // pass reads _selectedTab to narrow the query by competition.
            if (SetProperty(ref _selectedTab, value))
            {
                // Fire-and-forget: no bloquear UI thread
                Task.Run(ActualizarFiltrosAsync);
            }
        }
    }
    private ObservableCollection<CompeticionTab> _tabs = new();
    private CompeticionTab _selectedTab = null!;

    public ObservableCollection<Models.Temporada> Temporadas { get; } = new();
    public ObservableCollection<PartidoFiltrado> PartidosFiltrados { get; } = new();
    
    /// <summary>
    /// Average attendance rounded to two decimals and turned into text with the current culture, so
    /// 12.35 may show as "12,35"; it is "0" when the season has no matches.
    /// </summary>
    public string PromedioAsistencia { get; private set; } = "0";

    public RegistroPartidosViewModel(Models.Temporada temporada)
    {
        _temporada = temporada;
        TemporadaSeleccionada = temporada;
        
        InitializeCommands();
        Task.Run(CargarDatosAsync);
    }

    public string FiltroEquipo
    {
        get => _filtroEquipo;
        set
        {
            if (SetProperty(ref _filtroEquipo, value))
            {
                // Only the filter pass reruns here; the statistics cover the whole season and do
                // not depend on the team text.
                Task.Run(ActualizarFiltrosAsync);
            }
        }
    }

    public Models.Temporada TemporadaSeleccionada
    {
        get => _temporadaSeleccionada;
        set
        {
            if (SetProperty(ref _temporadaSeleccionada, value))
            {
                // Fire-and-forget: no bloquear UI thread
                Task.Run(CargarDatosAsync);
            }
        }
    }

    public bool SoloFinalizados
    {
        get => _soloFinalizados;
        set
        {
            if (SetProperty(ref _soloFinalizados, value))
            {
                // Reruns only the filter pass; the statistics are computed over every match of the
                // season whatever this flag holds.
                Task.Run(ActualizarFiltrosAsync);
            }
        }
    }

    public string StatusMessage
    {
        get => _statusMessage;
        set => SetProperty(ref _statusMessage, value);
    }

    public DateTime FechaActualizacion
    {
        get => _fechaActualizacion;
        set => SetProperty(ref _fechaActualizacion, value);
    }

    /// <summary>
    /// This and the next two values change only in CalcularEstadisticasAsync, which raises their
    /// change notifications itself because these private setters do not.
    /// </summary>
    public int TotalPartidos { get; private set; }
    public int PartidosGanados { get; private set; }
    public int MayorAsistencia { get; private set; }
    /// <summary>
    /// Computed from the list, so ActualizarFiltrosAsync raises its notification after refilling
    /// PartidosFiltrados.
    /// </summary>
    public int TotalPartidosFiltrados => PartidosFiltrados.Count;

    public ICommand ActualizarCommand { get; private set; } = null!;
    public ICommand ExportarCommand { get; private set; } = null!;
    public ICommand VerDetalleCommand { get; private set; } = null!;
    public ICommand VerRegistroCommand { get; private set; } = null!;
    public ICommand ConfigurarAccesoCommand { get; private set; } = null!;

    /// <summary>
    /// The gate settings show only to users who may configure the access control.
    /// </summary>
    public bool PuedeConfigurarAcceso => UserSession.Instance.CurrentPermissions?.CanConfigureControlAcceso ?? false;

    private void InitializeCommands()
    {
        // Reruns the full load. Because the seasons list is already filled, that load keeps the
        // current selection rather than resetting it.
        ActualizarCommand = new RelayCommand(async () => await CargarDatosAsync());
        ExportarCommand = new RelayCommand(Exportar);
        // Both row commands act only when the parameter is a PartidoFiltrado that has a Partido;
        // any other parameter does nothing.
        VerRegistroCommand = new RelayCommand<object?>(VerRegistro);
        VerDetalleCommand = new RelayCommand<object?>(VerDetalle);
        ConfigurarAccesoCommand = new RelayCommand(ConfigurarAcceso);
    }

    private async Task CargarDatosAsync()
    {
        try
        {
            StatusMessage = "Cargando partidos...";

            // This context is passed to RefreshTabsAsync. The filter and statistics passes open
            // their own contexts.
            using var context = new ClubDbContext();

            // Cargar todas las temporadas para el selector
            var temporadas = await context.Temporadas
                .OrderBy(t => t.FechaInicio)
                .ToListAsync();

            // Actualizar temporadas en el hilo de UI
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Collection changes run on the dispatcher because bound ObservableCollections
                // must be modified on the UI thread. The list is filled once: clearing it would
                // make the combo write null back and queue another load.
                if (Temporadas.Count == 0)
                {
                    // 0 es el valor para "Todas las temporadas"
                    Temporadas.Add(new Models.Temporada { Id = 0, Nombre = "Todas las temporadas" });
                    // Seasons are ordered by start date after the "all seasons" entry.
                    foreach (var temp in temporadas)
                    {
                        Temporadas.Add(temp);
                    }
                }

                // The chosen season is matched by Id to the list's own item, or the first one. The
                // field is set, so no other load is queued.
                var temporadaId = TemporadaSeleccionada?.Id ?? _temporada.Id;
                // Example: if the selection has Id 5 and season 5 was loaded, that list item is
                // chosen; if no item has Id 5, the first item, the Id-0 "all seasons" entry, is
                // chosen.
                _temporadaSeleccionada = Temporadas.FirstOrDefault(t => t.Id == temporadaId)
                                       ?? Temporadas.First();
                OnPropertyChanged(nameof(TemporadaSeleccionada));
            });

            // The tabs are rebuilt first so that _selectedTab already holds the restored tab when
            // the filter pass reads it.
            await RefreshTabsAsync(context);
            await ActualizarFiltrosAsync();
            // Statistics run last and use the whole season, ignoring the tab, team and
            // finished-only filters.
            await CalcularEstadisticasAsync();
            
            // The count shown is TotalPartidos, the season's match count, not the number of rows
            // left after filtering.
            StatusMessage = $"Cargados {TotalPartidos} partidos";
            FechaActualizacion = DateTime.UtcNow;
        }
        catch (Exception ex)
        {
            StatusMessage = $"Error cargando datos: {ex.Message}";
        }
    }

    /// <summary>
    /// Disposes the context in the finally block only when it created that context; a context
    /// passed in by the caller stays open for the caller.
    /// </summary>
    private async Task RefreshTabsAsync(ClubDbContext? sharedContext = null)
    {
        bool ownsContext = sharedContext == null;
        var context = sharedContext ?? new ClubDbContext();
        try
        {
            // The 0 of "Todas las temporadas" takes every season; a null selection falls back to
            // the season passed to the constructor.
            var temporadaId = TemporadaSeleccionada?.Id ?? _temporada.Id;

            var partidos = await context.Partidos
                .Where(p => temporadaId == 0 || p.TemporadaId == temporadaId)
                .ToListAsync();

            // The previous tab's name is captured before the tabs are rebuilt, so the same
            // competition stays selected if it still exists.
            var previousSelection = _selectedTab?.Nombre;

            var competiciones = partidos
                .Where(p => !string.IsNullOrWhiteSpace(p.Competicion))
                .GroupBy(p => p.Competicion.Trim())
                .Select(g => new CompeticionTab
                {
                    Nombre = g.Key,
                    Count = g.Count()
                })
                .OrderBy(t => t.Nombre)
                .ToList();

            var tabs = new List<CompeticionTab>
            {
                new CompeticionTab { Nombre = "Todos", Count = partidos.Count, EsTodos = true }
            };
            tabs.AddRange(competiciones);

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // The whole collection is replaced rather than edited, and the Tabs setter raises
                // the change for the binding.
                Tabs = new ObservableCollection<CompeticionTab>(tabs);
                _selectedTab = Tabs.FirstOrDefault(t => t.Nombre == previousSelection) 
                         ?? Tabs.First();
                OnPropertyChanged(nameof(SelectedTab));
            });
        }
        finally
        {
            if (ownsContext) context.Dispose();
        }
    }

    private async Task ActualizarFiltrosAsync()
    {
        try
        {
            StatusMessage = "Filtrando partidos...";

            using var context = new ClubDbContext();

            var temporadaId = TemporadaSeleccionada?.Id ?? _temporada.Id;

            // Teams are loaded with their images and matched to matches in memory further down.
            var equipos = await context.Equipos
                .Include(e => e.Imagenes)
                .Where(e => temporadaId == 0 || e.TemporadaId == temporadaId)
                .ToListAsync();

            var query = context.Partidos
                .Include(p => p.Temporada)
                .Include(p => p.Accesos)
                .Where(p => temporadaId == 0 || p.TemporadaId == temporadaId);

            // Filtro por pestaña de competición
            if (_selectedTab != null && !_selectedTab.EsTodos)
            {
                var competicionNombre = _selectedTab.Nombre;
                // Trimming here matches the trimmed grouping key used for the tab names, so a tab
                // also finds matches stored with extra spaces.
                query = query.Where(p => p.Competicion.Trim() == competicionNombre);
            }

            // Filtrar por equipo
            if (!string.IsNullOrWhiteSpace(FiltroEquipo))
            {
                // The filter text and both team names are lowered, so "real" matches "Real Club"
                // in either the home or the away team.
                var filtro = FiltroEquipo.ToLower();
                query = query.Where(p => 
                    p.NombreLocal.ToLower().Contains(filtro) || 
                    p.NombreVisitante.ToLower().Contains(filtro));
            }

            // Filtrar solo finalizados
            if (SoloFinalizados)
            {
                query = query.Where(p => p.Estado == EstadoPartido.Finalizado);
            }

            // Newest matches come first, and the CSV export keeps this order.
            var partidos = await query
                .OrderByDescending(p => p.FechaHoraInicio)
                .ToListAsync();

            var partidosFiltrados = partidos.Select(p =>
            {
                // A team that is not among the loaded teams yields null, and that null is passed
                // on to PartidoFiltrado.
                var local = equipos.FirstOrDefault(e => e.Id == p.IdEquipoLocal);
                var visitante = equipos.FirstOrDefault(e => e.Id == p.IdEquipoVisitante);
                // The own team of the match's season; null when that season has none, and
                // PartidoFiltrado then receives null.
                var equipoPropio = equipos.FirstOrDefault(e => e.EsEquipoPropio && e.TemporadaId == p.TemporadaId);
                return new PartidoFiltrado(p, local, visitante, equipoPropio);
            }).ToList();

            // The list is cleared and refilled on the UI thread, so that rows from an earlier
            // filter pass do not remain.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                PartidosFiltrados.Clear();
                foreach (var partido in partidosFiltrados)
                {
                    PartidosFiltrados.Add(partido);
                }
                
                OnPropertyChanged(nameof(TotalPartidosFiltrados));
            });
        }
        catch (Exception ex)
        {
            StatusMessage = $"Error filtrando partidos: {ex.Message}";
        }
    }

    /// <summary>
    /// Loads the season's matches with their access records and its teams, then works out the
    /// totals in memory.
    /// </summary>
    private async Task CalcularEstadisticasAsync()
    {
        try
        {
            using var context = new ClubDbContext();

            var temporadaId = TemporadaSeleccionada?.Id ?? _temporada.Id;
            var partidos = await context.Partidos
                .Include(p => p.Accesos)
                .Where(p => temporadaId == 0 || p.TemporadaId == temporadaId)
                .ToListAsync();

            TotalPartidos = partidos.Count;
            var equipos = await context.Equipos
                .Where(e => temporadaId == 0 || e.TemporadaId == temporadaId)
                .ToListAsync();

            // A match counts as won only if it is finished and its season's own team scored more.
            // Example: own team at home, 3-1 and finished, counts; 2-2 does not, and an unfinished
            // 3-1 does not.
            PartidosGanados = partidos.Count(p =>
            {
                var equipoPropio = equipos.FirstOrDefault(e => e.EsEquipoPropio && e.TemporadaId == p.TemporadaId);
                if (equipoPropio == null) return false;
                if (p.Estado != EstadoPartido.Finalizado) return false;

                if (p.IdEquipoLocal == equipoPropio.Id)
                    return p.MarcadorLocal > p.MarcadorVisitante;
                if (p.IdEquipoVisitante == equipoPropio.Id)
                    return p.MarcadorVisitante > p.MarcadorLocal;

                return false;
            });

            // Attendance is the number of access records for a match, with null read as 0.
            // Example: counts 10, 0 and 5 give a maximum of 10 and an average of 5.
            MayorAsistencia = partidos.Any() 
                ? partidos.Max(p => p.Accesos?.Count ?? 0) 
                : 0;

            PromedioAsistencia = partidos.Any()
                ? Math.Round(partidos.Average(p => p.Accesos?.Count ?? 0), 2).ToString()
                : "0";

            // The values were set on the pool thread; only the change notifications are raised on
            // the dispatcher.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                OnPropertyChanged(nameof(TotalPartidos));
                OnPropertyChanged(nameof(PartidosGanados));
                OnPropertyChanged(nameof(PromedioAsistencia));
                OnPropertyChanged(nameof(MayorAsistencia));
            });
        }
        catch (Exception ex)
        {
            StatusMessage = $"Error calculando estadísticas: {ex.Message}";
        }
    }

    private void Exportar()
    {
        try
        {
            // The suggested file name carries a UTC timestamp to the minute.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Archivo CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*",
                DefaultExt = "csv",
                FileName = $"RegistroPartidos_{DateTime.UtcNow:yyyyMMdd_HHmm}.csv"
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                // A write failure is caught below, where the status message and an error box
                // report it.
                ExportarCsv(saveFileDialog.FileName);
                StatusMessage = $"Registro exportado: {saveFileDialog.FileName}";
                System.Windows.MessageBox.Show("Registro de partidos exportado correctamente.", 
                    "Exportación Completa", System.Windows.MessageBoxButton.OK, 
                    System.Windows.MessageBoxImage.Information);
            }
        }
        catch (Exception ex)
        {
            StatusMessage = $"Error exportando: {ex.Message}";
            System.Windows.MessageBox.Show($"Error al exportar: {ex.Message}", 
                "Error", System.Windows.MessageBoxButton.OK, 
                System.Windows.MessageBoxImage.Error);
        }
    }

    private void ExportarCsv(string filePath)
    {
        var csvContent = new System.Text.StringBuilder();
        // Writes one row per item currently in PartidosFiltrados, so the export follows the active
        // tab, team and finished-only filters.
        csvContent.AppendLine("Fecha,Hora,EquipoLocal,EquipoVisitante,GolesLocal,GolesVisitante,Estado,Asistencia,Temporada,Duracion");

        foreach (var partido in PartidosFiltrados)
        {
            var p = partido.Partido;
            csvContent.AppendLine($"{p.FechaHoraInicio:dd/MM/yyyy}," +
                                 $"{p.FechaHoraInicio:HH:mm}," +
                                 $"{p.NombreLocal}," +
                                 $"{p.NombreVisitante}," +
                                 $"{p.MarcadorLocal}," +
                                 $"{p.MarcadorVisitante}," +
                                 $"{p.Estado}," +
                                 $"{partido.TotalAsistentes}," +
                                 $"{p.Temporada?.Nombre}," +
                                 $"{p.DuracionEstimada}");
        }

        // Replaces any existing file at the path and writes UTF-8 text.
        System.IO.File.WriteAllText(filePath, csvContent.ToString(), System.Text.Encoding.UTF8);
    }

    private void VerRegistro(object? obj)
    {
        if (obj is PartidoFiltrado partidoFiltrado && partidoFiltrado.Partido != null)
        {
            // The access-log window receives the match entity itself, while the detail window
            // below receives only its Id.
            var registroWindow = new RegistroAccesoWindow(partidoFiltrado.Partido)
            {
                Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>()
                    .FirstOrDefault(w => w.IsActive)
            };
            registroWindow.ShowDialog();
        }
    }

    private void VerDetalle(object? obj)
    {
        if (obj is PartidoFiltrado partidoFiltrado && partidoFiltrado.Partido != null)
        {
            var detalleWindow = new DetallePartidoWindow(partidoFiltrado.Partido.Id)
            {
                Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>()
                    .FirstOrDefault(w => w.IsActive)
            };
            detalleWindow.ShowDialog();
        }
    }

    private void ConfigurarAcceso()
    {
        // Unlike the row dialogs, this dialog is always owned by the main window.
        new AccesoConfiguracionWindow { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            using var context = new ClubDbContext();
            context?.Dispose();
        }
        base.Dispose(disposing);
    }
}
