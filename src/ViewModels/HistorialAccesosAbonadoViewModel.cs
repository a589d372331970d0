/*
 * Loads and shows one season's match-access history for a single abonado, either a regular or a
 * general one depending on which constructor ran. Each constructor fills the header fields and
 * then calls CargarDatos. CargarDatos reads the access records, collapses them into one row per
 * match, computes attendance statistics and ends by calling AplicarFiltros, which derives the
 * visible list from Accesos. Changing FiltroEquipo or SoloFinalizados reruns only the filtering,
 * while ActualizarCommand repeats the whole load. Exportar writes whatever the filtered list
 * currently holds to a CSV file the user chooses.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.ViewModels;

/// <summary>
/// ViewModel para mostrar el historial de accesos a partidos de un abonado.
/// </summary>
public class HistorialAccesosAbonadoViewModel : BaseViewModel
{
     /// <summary>
     /// Only one of these two ids is set, by whichever constructor is used. CargarDatos branches on
     /// _abonadoId.HasValue, so the general-record query runs whenever the regular id is absent.
     /// </summary>
     private readonly int? _abonadoId;
     private readonly int? _abonadoGeneralId;
    private readonly int _temporadaId;

    private string _nombreAbonado = "";
    private string _numeroSocio = "";
    private string _tipoAbono = "";
    private int _totalPartidosAsistidos;
    private int _totalPartidosTemporada;
    private double _porcentajeAsistencia;
    private int _partidosLocales;
    private int _partidosVisitantes;
    
    /// <summary>
    /// Accesos holds the full grouped result of the last load. _accesosFiltrados is rebuilt from it
    /// by AplicarFiltros, and it is the list the export reads.
    /// </summary>
    private ObservableCollection<AccesoPartidoItem> _accesos = new();
    private ObservableCollection<AccesoPartidoItem> _accesosFiltrados = new();
    private string _filtroEquipo = "";
    private bool _soloFinalizados;
    private string _statusMessage = "Cargando...";
    private DateTime _fechaActualizacion;

    public string NombreAbonado { get => _nombreAbonado; set => SetProperty(ref _nombreAbonado, value); }
    public string NumeroSocio { get => _numeroSocio; set => SetProperty(ref _numeroSocio, value); }
    public string TipoAbono { get => _tipoAbono; set => SetProperty(ref _tipoAbono, value); }
    public int TotalPartidosAsistidos { get => _totalPartidosAsistidos; set => SetProperty(ref _totalPartidosAsistidos, value); }
    public int TotalPartidosTemporada { get => _totalPartidosTemporada; set => SetProperty(ref _totalPartidosTemporada, value); }
    public double PorcentajeAsistencia { get => _porcentajeAsistencia; set { if (SetProperty(ref _porcentajeAsistencia, value)) OnPropertyChanged(nameof(PorcentajeTexto)); } }
    public int PartidosLocales { get => _partidosLocales; set => SetProperty(ref _partidosLocales, value); }
    public int PartidosVisitantes { get => _partidosVisitantes; set => SetProperty(ref _partidosVisitantes, value); }
    
    public ObservableCollection<AccesoPartidoItem> Accesos 
    { 
        get => _accesos; 
        set => SetProperty(ref _accesos, value); 
    }
    
    public ObservableCollection<AccesoPartidoItem> AccesosFiltrados 
    { 
        get => _accesosFiltrados; 
        set => SetProperty(ref _accesosFiltrados, value); 
    }
    
    /// <summary>
    /// Only a real change re-filters; assigning the same text again leaves AccesosFiltrados as it
    /// is.
    /// </summary>
    public string FiltroEquipo 
    { 
        get => _filtroEquipo; 
        set 
        { 
            if (SetProperty(ref _filtroEquipo, value)) 
                AplicarFiltros(); 
        } 
    }
    
    public bool SoloFinalizados 
    { 
        get => _soloFinalizados; 
        set 
        { 
            if (SetProperty(ref _soloFinalizados, value)) 
                AplicarFiltros(); 
        } 
    }
    
    public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }
    public DateTime FechaActualizacion { get => _fechaActualizacion; set => SetProperty(ref _fechaActualizacion, value); }

    /// <summary>
    /// Notified by the PorcentajeAsistencia setter.
    /// </summary>
    public string PorcentajeTexto => $"{PorcentajeAsistencia:F1}%";

    public ICommand ActualizarCommand { get; }
    public ICommand ExportarCommand { get; }
    public ICommand CerrarCommand { get; }

    // Constructor para abonado normal (Abonado)
    public HistorialAccesosAbonadoViewModel(int abonadoId, int temporadaId)
    {
        _abonadoId = abonadoId;
        _temporadaId = temporadaId;
        ActualizarCommand = new RelayCommand(CargarDatos);
        ExportarCommand = new RelayCommand(Exportar);
        CerrarCommand = new RelayCommand(Cerrar);
        // Both loads run synchronously inside the constructor, and each one opens and disposes its
        // own ClubDbContext.
        CargarDatosAbonado();
        CargarDatos();
    }

    // Constructor para abonado general (Socio)
    public HistorialAccesosAbonadoViewModel(int abonadoGeneralId, int temporadaId, bool esGeneral)
    {
        _abonadoGeneralId = abonadoGeneralId;
        _temporadaId = temporadaId;
        ActualizarCommand = new RelayCommand(CargarDatos);
        ExportarCommand = new RelayCommand(Exportar);
        CerrarCommand = new RelayCommand(Cerrar);
        CargarDatosAbonadoGeneral();
        CargarDatos();
    }

    private void CargarDatosAbonado()
    {
        // This returns early on a general-record instance, where _abonadoId stays null.
        if (!_abonadoId.HasValue) return;
        using var ctx = new ClubDbContext();
        var abonado = ctx.Abonados
            .Include(a => a.TipoAbono)
            .FirstOrDefault(a => a.Id == _abonadoId.Value);
        
        // If no row matches the id, the header keeps its empty-string defaults.
        if (abonado != null)
        {
            NombreAbonado = $"{abonado.Nombre} {abonado.Apellidos}";
            // The regular record's number may be missing and falls back to "N/A"; the general
            // record's number is copied as it is.
            NumeroSocio = abonado.NumeroSocio?.ToString() ?? "N/A";
            TipoAbono = abonado.TipoAbono?.Nombre ?? "Sin tipo";
        }
    }

    private void CargarDatosAbonadoGeneral()
    {
        if (!_abonadoGeneralId.HasValue) return;
        using var ctx = new ClubDbContext();
        var abonado = ctx.AbonadosGenerales
            .Include(a => a.TipoAbono)
            .FirstOrDefault(a => a.Id == _abonadoGeneralId.Value);
        
        if (abonado != null)
        {
            NombreAbonado = abonado.Nombre;
            NumeroSocio = abonado.NumeroSocio;
            TipoAbono = abonado.TipoAbono?.Nombre ?? "General";
        }
    }

    private void CargarDatos()
    {
        StatusMessage = "Cargando historial...";
        // Records are filtered to matches of _temporadaId, and Partido is included because the
        // grouping below reads its fields.
        using var ctx = new ClubDbContext();

        // Cargar TODOS los registros de acceso del abonado/general
        var rawAccesos = _abonadoId.HasValue
            ? ctx.RegistrosAccesoPartido
                .Include(r => r.Partido)
                .Where(r => r.AbonadoId == _abonadoId.Value && r.Partido.TemporadaId == _temporadaId)
                .OrderByDescending(r => r.FechaAcceso)
                .ToList()
            : ctx.RegistrosAccesoPartido
                .Include(r => r.Partido)
                .Where(r => r.AbonadoGeneralId == _abonadoGeneralId && r.Partido.TemporadaId == _temporadaId)
                .OrderByDescending(r => r.FechaAcceso)
                .ToList();

        // Agrupar por PartidoId
        var accesosAgrupados = rawAccesos
            .GroupBy(r => r.PartidoId)
            .Select(g => new AccesoPartidoItem
            {
                // Datos del partido (del primer registro)
                PartidoId = g.Key,
                FechaPartido = g.First().Partido.FechaHoraInicio,
                NombreLocal = g.First().Partido.NombreLocal,
                NombreVisitante = g.First().Partido.NombreVisitante,
                Competicion = g.First().Partido.Competicion,
                Jornada = g.First().Partido.Jornada,
                MarcadorLocal = g.First().Partido.MarcadorLocal,
                MarcadorVisitante = g.First().Partido.MarcadorVisitante,
                // Datos del acceso
                FechaPrimerAcceso = g.Min(r => r.FechaAcceso),
                FechaUltimoAcceso = g.Max(r => r.FechaAcceso),
                TotalAccesos = g.Count(),
                TipoAcceso = g.First().TipoAcceso,
                Estado = g.First().Partido.Estado
            })
            .OrderByDescending(i => i.FechaPartido)
            .ToList();

        // Because rawAccesos is sorted newest access first, g.First() is each match's latest
        // access, so TipoAcceso comes from that entry. The match fields are the same in every
        // record of a group. For example, three entries for one match yield one item with
        // TotalAccesos 3, with its first and last times taken from Min and Max.
        Accesos = new ObservableCollection<AccesoPartidoItem>(accesosAgrupados);

        // Calcular estadísticas
        TotalPartidosTemporada = ctx.Partidos
            .Count(p => p.TemporadaId == _temporadaId && p.Estado == EstadoPartido.Finalizado);
        
        // This counts every distinct match with an entry, finished or not. The rate below counts
        // only finished attended matches, like the denominator. Example: 9 attended matches
        // against 10 finished gives 90.0%.
        TotalPartidosAsistidos = accesosAgrupados.Count;

        // The cast makes the division floating point, and with no finished matches the rate is 0
        // instead of a division by zero. Example: 3 attended finished matches out of 4 gives 75,
        // which PorcentajeTexto shows as 75.0%.
        PorcentajeAsistencia = TotalPartidosTemporada > 0 
            ? (double)accesosAgrupados.Count(i => i.Estado == EstadoPartido.Finalizado) / TotalPartidosTemporada * 100 
            : 0;

        // Estadísticas locales/visitantes
        var equipoPropio = ctx.Equipos
            .FirstOrDefault(e => e.EsEquipoPropio && e.TemporadaId == _temporadaId)?.Nombre ?? "";

        // The own team is the first team flagged as such for the season; if there is none, both
        // counts stay 0. Names are compared ignoring case, and a match where neither name equals
        // the own team counts in neither total.
        PartidosLocales = string.IsNullOrEmpty(equipoPropio) 
            ? 0 
            : accesosAgrupados.Count(i => i.NombreLocal.Equals(equipoPropio, StringComparison.OrdinalIgnoreCase));
        
        PartidosVisitantes = string.IsNullOrEmpty(equipoPropio) 
            ? 0 
            : accesosAgrupados.Count(i => i.NombreVisitante.Equals(equipoPropio, StringComparison.OrdinalIgnoreCase));

        // Filters are reapplied so that a refresh keeps the user's current filter text and flag.
        // The status text set there is then replaced by the load summary.
        AplicarFiltros();
        FechaActualizacion = DateTime.Now;
        StatusMessage = $"Historial cargado: {TotalPartidosAsistidos} partidos únicos";
    }

    private void AplicarFiltros()
    {
        // This builds a lazy query over Accesos and materialises it once into a new collection, so
        // the view receives a fresh reference instead of in-place edits.
        var filtrados = Accesos.AsEnumerable();

        if (!string.IsNullOrWhiteSpace(FiltroEquipo))
        {
            // This is a case-insensitive substring match on the home team, the away team or the
            // competition; for example "mad" keeps a row whose visitor is "Real Madrid". Empty or
            // whitespace-only text applies no text filter.
            var filtro = FiltroEquipo.ToLowerInvariant();
            filtrados = filtrados.Where(a =>
                a.NombreLocal.ToLowerInvariant().Contains(filtro) ||
                a.NombreVisitante.ToLowerInvariant().Contains(filtro) ||
                a.Competicion.ToLowerInvariant().Contains(filtro));
        }

        // This applies together with the text filter, so a row must pass both.
        if (SoloFinalizados)
        {
            filtrados = filtrados.Where(a => a.Estado == EstadoPartido.Finalizado);
        }

        AccesosFiltrados = new ObservableCollection<AccesoPartidoItem>(filtrados);
        // The total shown is TotalPartidosAsistidos, which counts every grouped match whether or
        // not filters hide it.
        StatusMessage = $"Mostrando {AccesosFiltrados.Count} de {TotalPartidosAsistidos} partidos";
    }

    /// <summary>
    /// This closes the first open window whose DataContext is this instance; if no window is bound
    /// to it, nothing happens.
    /// </summary>
    private void Cerrar() =>
        System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().FirstOrDefault(w => w.DataContext == this)?.Close();

    private void Exportar()
    {
        try
        {
            // The default file name combines the member number with the current UTC time to the
            // minute.
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                Filter = "Archivo CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*",
                DefaultExt = "csv",
                FileName = $"HistorialAccesos_{NumeroSocio}_{DateTime.UtcNow:yyyyMMdd_HHmm}.csv"
            };
            // ShowDialog returns a nullable bool, and anything other than true is treated as a
            // cancel that writes nothing.
            if (saveFileDialog.ShowDialog() != true) return;

            // Writes the filtered list, as shown.
            var csv = new System.Text.StringBuilder();
            csv.AppendLine("Fecha,EquipoLocal,EquipoVisitante,Competicion,Jornada,Resultado,PrimerAcceso,UltimoAcceso,Accesos,TipoAcceso,Estado");
            // One line is written per filtered row, with the column order matching the header line
            // above.
            foreach (var a in AccesosFiltrados)
                csv.AppendLine($"{a.FechaTexto},{a.NombreLocal},{a.NombreVisitante},{a.Competicion},{a.Jornada},{a.Resultado}," +
                               $"{a.PrimerAccesoTexto},{a.UltimoAccesoTexto},{a.TotalAccesos},{a.TipoAcceso},{a.Estado}");
            System.IO.File.WriteAllText(saveFileDialog.FileName, csv.ToString(), System.Text.Encoding.UTF8);
            StatusMessage = $"Historial exportado: {saveFileDialog.FileName}";
        }
        catch (Exception ex)
        {
            // Any exception from the dialog, the formatting or the file write is reported through
            // StatusMessage instead of propagating to the caller.
            StatusMessage = $"Error exportando: {ex.Message}";
        }
    }
}
