/*
 * Loads the access records of one match from the database once and wraps each as a RegistroAcceso.
 * It then shows them with a text search, a "last 100" limit, summary figures, CSV export and
 * printing. The loaded list never changes afterwards. ActualizarRegistros rebuilds the five
 * observable collections from it whenever the search text or the limit changes or the refresh
 * command runs. The totals, first/last access and peak hour are always computed over the full
 * list, whatever the filters. Export and printing use the filtered collections, and failures in
 * these steps end up in StatusMessage instead of propagating.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace ClubManager.ViewModels
{
    public class RegistroAccesoViewModel : BaseViewModel
    {
        /// <summary>
        /// Snapshot taken in the constructor and never reloaded; every total and statistic is
        /// computed from it, not from the filtered collections.
        /// </summary>
        private readonly List<RegistroAcceso> _registrosOriginales;
        private readonly IListPrintServiceV2 _printService;
        private readonly Action _cerrarVentana;
        private string _filtroBusqueda = "";
        private bool _soloUltimos;
        private string _statusMessage = "";
        private DateTime _fechaActualizacion;
        private string _horarioPico = "Sin datos";
        private string _primerAcceso = "Sin datos";
        private string _ultimoAcceso = "Sin datos";
        private int _totalRegistros;

        // Colecciones filtradas por categoría
        public ObservableCollection<RegistroAcceso> RegistrosAbonados { get; } = new();
        /// <summary>
        /// Each filtered record goes into RegistrosTodos plus exactly one of the four category
        /// collections, chosen in ActualizarRegistros.
        /// </summary>
        public ObservableCollection<RegistroAcceso> RegistrosEntradas { get; } = new();
        public ObservableCollection<RegistroAcceso> RegistrosAlumnos { get; } = new();
        public ObservableCollection<RegistroAcceso> RegistrosSalidas { get; } = new();
        public ObservableCollection<RegistroAcceso> RegistrosTodos { get; } = new();

        #region Propiedades públicas

        public string FiltroBusqueda
        {
            get => _filtroBusqueda;
            // Changing the search text immediately re-filters and regroups every collection.
            set { if (SetProperty(ref _filtroBusqueda, value)) ActualizarRegistros(); }
        }

        public bool SoloUltimos
        {
            get => _soloUltimos;
            // When true, only the 100 most recent matching records are kept, after filtering and
            // sorting.
            set { if (SetProperty(ref _soloUltimos, value)) ActualizarRegistros(); }
        }

        public string StatusMessage { get => _statusMessage; set => SetProperty(ref _statusMessage, value); }
        public DateTime FechaActualizacion { get => _fechaActualizacion; set => SetProperty(ref _fechaActualizacion, value); }
        public string HorarioPico { get => _horarioPico; set => SetProperty(ref _horarioPico, value); }
        public string PrimerAcceso { get => _primerAcceso; set => SetProperty(ref _primerAcceso, value); }
        public string UltimoAcceso { get => _ultimoAcceso; set => SetProperty(ref _ultimoAcceso, value); }
        public int TotalRegistros { get => _totalRegistros; set => SetProperty(ref _totalRegistros, value); }

        public int TotalAccesos => _registrosOriginales.Count;

        /// <summary>
        /// Counts distinct people with at least one non-exit record, not entry events: one
        /// season-ticket holder who entered twice counts once.
        /// </summary>
        public int TotalEntradas =>
            _registrosOriginales.Where(r => !r.EsSalida)
                .GroupBy(r => GetPersonKey(r)).Count();

        public int TotalSalidas =>
            _registrosOriginales.Count(r => r.EsSalida);

        /// <summary>
        /// A person counts as inside when their latest record is not an exit. For example, entry
        /// 19:00, exit 20:10, entry 20:30 gives latest = entry, so they are inside.
        /// </summary>
        public int PersonasDentro =>
            _registrosOriginales.GroupBy(r => GetPersonKey(r))
                .Count(g => !g.OrderByDescending(r => r.FechaHora).First().EsSalida);

        public string InfoPartido => string.IsNullOrEmpty(EquipoVisitante)
            ? "Registro de accesos"
            : $"Registro del partido vs. {EquipoVisitante}";

        public string EquipoVisitante { get; }
        public bool PuedeExportar => _registrosOriginales.Any();

        #endregion

        #region Commands

        public ICommand ExportarCommand { get; }
        public ICommand ImprimirCommand { get; }
        public ICommand CerrarCommand { get; }
        public ICommand ActualizarCommand { get; }

        #endregion

        /// <summary>
        /// The constructor needs the match for its id and visitor name; the callback is invoked by
        /// CerrarCommand.
        /// </summary>
        public RegistroAccesoViewModel(Partido partido, Action cerrarVentana)
        {
            _cerrarVentana = cerrarVentana;
            EquipoVisitante = partido.NombreVisitante;

            // The context is disposed when the constructor ends, so every navigation used later is
            // eager-loaded by the Include chains below.
            using var context = new ClubDbContext();

            // Abonado is included twice because each ThenInclude branch loads a different child:
            // TipoAbono in one, Peña in the other.
            var registrosPartido = context.RegistrosAccesoPartido
                .Where(r => r.PartidoId == partido.Id)
                .Include(r => r.Abonado).ThenInclude(a => a.TipoAbono)
                .Include(r => r.Abonado).ThenInclude(a => a.Peña)
                .Include(r => r.AbonadoGeneral).ThenInclude(ag => ag.TipoAbono)
                .Include(r => r.EntradaPartido).ThenInclude(e => e.TipoEntrada)
                .Include(r => r.AlumnoEscuela)
                .ToList();

            _registrosOriginales = registrosPartido
                .Select(r => new RegistroAcceso(r))
                .ToList();

            _printService = CrearPrintService();

            ExportarCommand = new RelayCommand(Exportar);
            ImprimirCommand = new RelayCommand(async () => await ImprimirAsync());
            CerrarCommand = new RelayCommand(_cerrarVentana);
            ActualizarCommand = new RelayCommand(Actualizar);

            // Runs only after _registrosOriginales is assigned, so the first view and the stats
            // are built from the loaded data.
            ActualizarRegistros();
            CalcularEstadisticas();
        }

        /// <summary>
        /// Genera una clave de persona para agrupar entradas/salidas.
        /// </summary>
        private static string GetPersonKey(RegistroAcceso r)
        {
            // The checks run in a fixed order, so a record with both an Abonado and an Entrada is
            // keyed by the Abonado. The prefixes keep ids from different tables apart: Abonado 5
            // gives "A_5", AlumnoEscuela 5 gives "AL_5".
            if (r.Abonado != null) return $"A_{r.Abonado.Id}";
            if (r.AbonadoGeneral != null) return $"AG_{r.AbonadoGeneral.Id}";
            if (r.AlumnoEscuela != null) return $"AL_{r.AlumnoEscuela.Id}";
            if (r.Entrada != null) return $"E_{r.Entrada.Id}";
            // With no linked person the record's own id is used, so each such record counts as a
            // separate person.
            return $"X_{r.Id}";
        }

        #region Métodos privados

        /// <summary>
        /// Actualiza las colecciones, filtrando por búsqueda y categoría (abonados/entradas/todos).
        /// </summary>
        private void ActualizarRegistros()
        {
            try
            {
                // Filtering always starts from the full snapshot, so narrowing or widening the
                // search never depends on the previous result.
                IEnumerable<RegistroAcceso> datosFiltrados = _registrosOriginales;

                // Filtro de texto
                if (!string.IsNullOrWhiteSpace(FiltroBusqueda))
                {
                    var filtro = FiltroBusqueda.ToLowerInvariant();
                    datosFiltrados = datosFiltrados.Where(r =>
                        (r.Abonado?.NombreCompleto?.ToLower().Contains(filtro) ?? false) ||
                        (r.Abonado?.NumeroSocio?.ToString().Contains(filtro) ?? false) ||
                        (r.Abonado?.DNI?.ToLower().Contains(filtro) ?? false) ||
                        (r.TipoAcceso?.ToLower().Contains(filtro) ?? false) ||
                        (r.Entrada?.CodigoBarras?.ToLower().Contains(filtro) ?? false) ||
                        (r.TipoEntrada?.ToLower().Contains(filtro) ?? false) ||
                        (r.AbonadoGeneral?.Nombre?.ToLower().Contains(filtro) ?? false) ||
                        (r.AlumnoEscuela?.Nombre?.ToLower().Contains(filtro) ?? false) ||
                        (r.AlumnoEscuela?.Apellidos?.ToLower().Contains(filtro) ?? false) ||
                        (r.AlumnoEscuela?.NumeroAlumno.ToString().Contains(filtro) ?? false) ||
                        (r.AlumnoEscuela?.Categoria?.ToLower().Contains(filtro) ?? false) ||
                        (r.ModoTexto.ToLower().Contains(filtro)));
                }

                // Ordenar por fecha descendente
                datosFiltrados = datosFiltrados.OrderByDescending(r => r.FechaHora);

                // Limitar si es "solo últimos 100"
                if (SoloUltimos)
                {
                    // Take comes after the descending sort, so it keeps the newest records that
                    // match.
                    datosFiltrados = datosFiltrados.Take(100);
                }

                // Materialised once so the collections and the count below all see the same
                // sequence.
                var listaFiltrada = datosFiltrados.ToList();

                // Agrupar en categorías
                RegistrosAbonados.Clear();
                RegistrosEntradas.Clear();
                RegistrosAlumnos.Clear();
                RegistrosSalidas.Clear();
                RegistrosTodos.Clear();

                foreach (var registro in listaFiltrada)
                {
                    RegistrosTodos.Add(registro);

                    // Exits are grouped only by direction; their base type is not considered.
                    if (registro.EsSalida)
                    {
                        RegistrosSalidas.Add(registro);
                    }
                    else
                    {
                        switch (registro.TipoBase)
                        {
                            case "Abonado":
                            case "AbonadoGeneral":
                                RegistrosAbonados.Add(registro);
                                break;
                            case "Entrada":
                                RegistrosEntradas.Add(registro);
                                break;
                            case "AlumnoEscuela":
                                RegistrosAlumnos.Add(registro);
                                break;
                            // Any TipoBase not listed above ends up with the season-ticket
                            // holders.
                            default:
                                RegistrosAbonados.Add(registro);
                                break;
                        }
                    }
                }

                TotalRegistros = listaFiltrada.Count;
                // Stored in UTC, not local time.
                FechaActualizacion = DateTime.UtcNow;

                // Actualizar stats en tiempo real
                OnPropertyChanged(nameof(TotalAccesos));
                // The totals are computed properties with no setter, so the view is told to
                // re-read them here.
                OnPropertyChanged(nameof(TotalEntradas));
                OnPropertyChanged(nameof(TotalSalidas));
                OnPropertyChanged(nameof(PersonasDentro));

                // The counts in parentheses describe the whole snapshot, not the filtered view;
                // only the first number reflects the filters.
                StatusMessage = $"Mostrando {listaFiltrada.Count} de {_registrosOriginales.Count} eventos " +
                               $"({TotalEntradas} personas, {TotalSalidas} salidas, {PersonasDentro} dentro)";
            }
            catch (Exception ex)
            {
                StatusMessage = "Error actualizando registros: " + ex.Message;
            }
        }

        private void CalcularEstadisticas()
        {
            try
            {
                // With no records the three text statistics keep their "Sin datos" defaults.
                if (!_registrosOriginales.Any()) return;

                var ordenados = _registrosOriginales.OrderBy(r => r.FechaHora).ToList();
                PrimerAcceso = ordenados.First().FechaHora.ToString("HH:mm:ss");
                UltimoAcceso = ordenados.Last().FechaHora.ToString("HH:mm:ss");

                // Exits are excluded, so the peak hour counts arrivals only. With 3 arrivals in
                // hour 19 and 5 in hour 20, the 20 group is first. On a tie the group met first in
                // the snapshot order wins, because the sort is stable.
                var porHora = _registrosOriginales
                    .Where(r => !r.EsSalida)
                    .ToList()
                    .GroupBy(r => r.FechaHora.Hour)
                    .OrderByDescending(g => g.Count())
                    .FirstOrDefault();

                // D2 pads single-digit hours, so hour 9 becomes "09:00 – 09:59 (n accesos)".
                HorarioPico = porHora != null
                    ? $"{porHora.Key:D2}:00 – {porHora.Key:D2}:59 ({porHora.Count()} accesos)"
                    : "Sin datos";
            }
            catch (Exception ex)
            {
                StatusMessage = "Error calculando estadísticas: " + ex.Message;
            }
        }

        /// <summary>
        /// Writes a CSV of the records currently in RegistrosTodos, so the search and the
        /// 100-record limit also apply to the file.
        /// </summary>
        private void Exportar()
        {
            try
            {
                var dialog = new SaveFileDialog
                {
                    Filter = "CSV (*.csv)|*.csv|Todos (*.*)|*.*",
                    DefaultExt = "csv",
                    FileName = $"RegistroAcceso_{DateTime.UtcNow:yyyyMMdd_HHmm}.csv"
                };

                // Cancelling the dialog leaves the status message unchanged.
                if (dialog.ShowDialog() != true) return;

                var sb = new StringBuilder();
                sb.AppendLine("Fecha,Hora,Modo,NumeroSocio,NombreCompleto,DNI,TipoAbono,Peña,Categoria,CodigoEntrada,TipoEntrada,TipoAcceso,EquipoVisitante,Observaciones");

                // The rows are sorted again, newest first; free-text fields and the visitor name
                // are wrapped in double quotes.
                foreach (var r in RegistrosTodos.OrderByDescending(r => r.FechaHora))
                {
                    sb.AppendLine($"{r.FechaHora:dd/MM/yyyy},{r.FechaHora:HH:mm:ss},{r.ModoTexto}," +
                                 $"{r.NumeroSocioTexto},\"{r.NombreAbonado}\",{r.DNITexto},\"{r.TipoAbonoTexto}\",\"{r.PeñaTexto}\"," +
                                 $"\"{r.CategoriaAlumno}\",{r.CodigoEntrada},\"{r.TipoEntrada}\",{r.TipoAcceso},\"{EquipoVisitante}\",\"{r.Observaciones ?? ""}\"");
                }

                File.WriteAllText(dialog.FileName, sb.ToString(), Encoding.UTF8);

                StatusMessage = $"Exportado: {dialog.FileName}";
                MessageBox.Show("Registro exportado correctamente.", "Exportación completa",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error exportando: {ex.Message}";
                MessageBox.Show($"Error al exportar:\n{ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Método async para imprimir
        /// </summary>
        private async Task ImprimirAsync()
        {
            try
            {
                // Verificar que hay registros
                if (!RegistrosTodos.Any())
                {
                    MessageBox.Show("No hay registros para imprimir.",
                        "Sin datos", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Construir descripción de filtros para el encabezado
                var filtros = ConstruirTextoFiltros();

                // Imprimir por tipo (pregunta al usuario qué quiere imprimir)
                if (RegistrosAbonados.Any())
                {
                    if (MessageBox.Show("¿Imprimir accesos de Abonados?", "Imprimir",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        await _printService.ImprimirListadoAccesosAbonadosAsync(
                            RegistrosAbonados, filtros, EquipoVisitante);
                    }
                }

                if (RegistrosEntradas.Any())
                {
                    if (MessageBox.Show("¿Imprimir accesos por Entrada?", "Imprimir",
                        MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        await _printService.ImprimirListadoAccesosEntradasAsync(
                            RegistrosEntradas, filtros, EquipoVisitante);
                    }
                }

                // Set even when the user declined both lists.
                StatusMessage = "Impresión finalizada";
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error imprimiendo: {ex.Message}";
                MessageBox.Show($"Error durante la impresión:\n{ex.Message}",
                    "Error de impresión", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Recomputes from the in-memory snapshot loaded by the constructor; it does not query the
        /// database again. The final status replaces any message the two calls set, including an
        /// error message.
        /// </summary>
        private void Actualizar()
        {
            ActualizarRegistros();
            CalcularEstadisticas();
            StatusMessage = "Registro actualizado";
        }

        /// <summary>
        /// Construye una descripción legible de los filtros activos
        /// para mostrar en el encabezado de la impresión.
        /// </summary>
        private string ConstruirTextoFiltros()
        {
            var filtros = new List<string>();

            if (!string.IsNullOrWhiteSpace(FiltroBusqueda))
                filtros.Add($"Buscar='{FiltroBusqueda}'");

            if (SoloUltimos)
                filtros.Add("Solo últimos 100");

            // For search "garcia" with the limit on, this returns "Buscar='garcia'; Solo últimos
            // 100".
            return filtros.Count > 0 ? string.Join("; ", filtros) : "Sin filtros";
        }

        private static IListPrintServiceV2 CrearPrintService()
        {
            // If building the configuration service throws, printing falls back to the
            // service without one (ListPrintServiceV2 reads it null-safe) instead of failing the
            // constructor.
            try { return new ListPrintServiceV2(new ConfiguracionService(), new ListPrintConfigService()); }
            catch { return new ListPrintServiceV2(null!, new ListPrintConfigService()); }
        }

        #endregion
    }
}
