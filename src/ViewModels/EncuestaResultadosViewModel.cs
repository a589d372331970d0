/*
 * Builds per-question survey results for display, and wraps a survey entity with display-ready
 * properties. The results view model starts loading from its constructor. It reads the survey with
 * its questions and options, counts completed responses, and fetches every answer detail of those
 * responses in one query. It then groups the details by question in memory into option vote counts
 * with percentages, numeric statistics and up to 50 text answers. Each finished ResultadoPregunta
 * is appended to Resultados.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// One question's aggregated results; the loader fills Opciones, Textos and the numeric fields,
    /// and the Tiene flags follow from them.
    /// </summary>
    public class ResultadoPregunta : BaseViewModel
    {
        public int Orden { get; set; }
        public string Texto { get; set; } = "";
        public string TipoTexto { get; set; } = "";
        public int TotalRespuestas { get; set; }
        public string ResumenTexto => $"{TotalRespuestas} respuesta(s)";
        public ObservableCollection<ResultadoOpcion> Opciones { get; set; } = new();
        public ObservableCollection<string> Textos { get; set; } = new();
        public bool TieneOpciones => Opciones.Count > 0;
        public double Promedio { get; set; }
        public double Minimo { get; set; }
        public double Maximo { get; set; }
        public bool TienePromedio { get; set; }
        /// <summary>
        /// Uses one decimal under the current culture, e.g. Minimo 1 and Maximo 5 give "(mín: 1.0,
        /// máx: 5.0)".
        /// </summary>
        public string RangoTexto => $"(mín: {Minimo:F1}, máx: {Maximo:F1})";
        public bool TieneTextos => Textos.Count > 0;
    }

    public class EncuestaResultadosViewModel : BaseViewModel
    {
        private readonly Encuesta _encuesta;
        private int _totalRespuestas;

        public string Titulo => "📊 " + _encuesta.Nombre;
        public string TotalRespuestasTexto => _totalRespuestas.ToString();
        public ObservableCollection<ResultadoPregunta> Resultados { get; } = new ObservableCollection<ResultadoPregunta>();

        public EncuestaResultadosViewModel(Encuesta encuesta)
        {
            _encuesta = encuesta;
            // The task is not awaited, so the constructor returns before loading ends and
            // Resultados fills in afterwards; failures are handled inside the method.
            CargarResultadosAsync();
        }

        private async Task CargarResultadosAsync()
        {
            try
            {
                using var ctx = new ClubDbContext();
                // Read-only query; the filtered includes order questions and options by Orden,
                // which sets the order of the rows built below.
                var enc = await ctx.Encuestas
                    .AsNoTracking()
                    .Include(e => e.Preguntas.OrderBy(p => p.Orden))
                        .ThenInclude(p => p.Opciones.OrderBy(o => o.Orden))
                    .FirstOrDefaultAsync(e => e.Id == _encuesta.Id);
                // If the survey is not found, nothing is loaded and the total stays 0.
                if (enc == null) return;

                _totalRespuestas = await ctx.EncuestaRespuestas
                    .CountAsync(r => r.EncuestaId == enc.Id && r.Completada);
                // _totalRespuestas is a plain field, so the change must be announced by hand for
                // the bound text to refresh.
                OnPropertyChanged(nameof(TotalRespuestasTexto));

                // Loads the details once instead of once per question; only completed responses
                // count, matching the total above.
                var todosDetalles = await ctx.EncuestaRespuestaDetalles
                    .Where(d => d.Respuesta.EncuestaId == enc.Id && d.Respuesta.Completada)
                    .ToListAsync();

                foreach (var pregunta in enc.Preguntas)
                {
                    var detalles = todosDetalles
                        .Where(d => d.PreguntaId == pregunta.Id)
                        .ToList();

                    var resultado = new ResultadoPregunta
                    {
                        Orden = pregunta.Orden,
                        Texto = pregunta.Texto,
                        TipoTexto = pregunta.TipoTexto,
                        TotalRespuestas = detalles.Count
                    };

                    if (pregunta.Opciones.Count > 0)
                    {
                        foreach (var opcion in pregunta.Opciones)
                        {
                            var votos = detalles.Count(d => d.OpcionId == opcion.Id);
                            resultado.Opciones.Add(new ResultadoOpcion
                            {
                                Texto = opcion.Texto,
                                Votos = votos,
                                Porcentaje = detalles.Count > 0 ? Math.Round(votos * 100.0 / detalles.Count, 1) : 0
                            });
                        }
                    }

                    var valoresNumericos = detalles.Where(d => d.ValorNumerico.HasValue).Select(d => (double)d.ValorNumerico!.Value).ToList();
                    // Average, Min and Max throw on an empty sequence, so they run only when
                    // numeric values exist, e.g. 4, 5, 3 give 4, 3 and 5.
                    if (valoresNumericos.Count > 0)
                    {
                        resultado.TienePromedio = true;
                        resultado.Promedio = valoresNumericos.Average();
                        resultado.Minimo = valoresNumericos.Min();
                        resultado.Maximo = valoresNumericos.Max();
                    }

                    // Keeps at most the first 50 non-blank texts, in loaded order.
                    foreach (var t in detalles.Where(d => !string.IsNullOrWhiteSpace(d.TextoRespuesta)).Select(d => d.TextoRespuesta!).Take(50))
                        resultado.Textos.Add(t);

                    Resultados.Add(resultado);
                }
            }
            catch (Exception ex)
            {
                // Any failure is shown to the user; results added before it stay listed.
                MessageBox.Show($"Error cargando resultados: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Wraps an Encuesta for list display; every property reads the entity on each access.
    /// </summary>
    public class EncuestaExtendida : BaseViewModel
    {
        public Encuesta Encuesta { get; }
        public EncuestaExtendida(Encuesta encuesta) => Encuesta = encuesta;

        public int Id => Encuesta.Id;
        public string Nombre => Encuesta.Nombre;
        public string? Descripcion => Encuesta.Descripcion;
        public string EstadoTexto => Encuesta.EstadoTexto;
        public string ColorEstado => Encuesta.ColorEstado;
        public string ColorTema => Encuesta.ColorTema;
        /// <summary>
        /// Yields 0 when the questions collection is null.
        /// </summary>
        public int TotalPreguntas => Encuesta.Preguntas?.Count ?? 0;
        /// <summary>
        /// Only completed responses count, and 0 when the collection is null.
        /// </summary>
        public int TotalRespuestas => Encuesta.Respuestas?.Count(r => r.Completada) ?? 0;
        public DateTime FechaCreacion => Encuesta.FechaCreacion;
        public DateTime? FechaInicio => Encuesta.FechaInicio;
        public DateTime? FechaFin => Encuesta.FechaFin;
        public bool VisibleEnWeb => Encuesta.VisibleEnWeb;
        public bool Activo => Encuesta.Activo;
        /// <summary>
        /// Joins the web, members-only and anonymity settings into one line separated by "·".
        /// </summary>
        public string ResumenConfig => $"{(Encuesta.VisibleEnWeb ? "🌐 Web" : "🔒 Solo WPF")} · {(Encuesta.SoloAbonados ? "👤 Abonados" : "👥 Todos")} · {(Encuesta.PermiteRespuestaAnonima ? "🕵\uFE0F Anónima" : "📋 Identificada")}";
    }
}
