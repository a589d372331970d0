/*
 * Holds plain data for export and import screens: a format option pairing a value and label with a
 * file extension, a filter option with a nullable number and label, and a per-match access record.
 * The access record keeps raw match and access fields and derives its display text and state
 * colour from them each time they are read, so nothing is cached between reads.
 */
using System;
using System.Windows.Media;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    // Clases auxiliares para formatos y filtros
    public class FormatoExportacion
    {
        public string Value { get; set; } = "";
        public string Display { get; set; } = "";
        public string Extension { get; set; } = "";
    }

    public class ExportFiltroItem
    {
        /// <summary>
        /// Nullable, so an option can pair a label with no number.
        /// </summary>
        public int? Value { get; set; }
        public string Display { get; set; } = "";
    }

    public class AccesoPartidoItem : BaseViewModel
    {
        public int PartidoId { get; set; }
        public string NombreLocal { get; set; } = "";
        public string NombreVisitante { get; set; } = "";
        public DateTime FechaPartido { get; set; }
        public string Competicion { get; set; } = "";
        public string Jornada { get; set; } = "";
        public int? MarcadorLocal { get; set; }
        public int? MarcadorVisitante { get; set; }
        public DateTime FechaPrimerAcceso { get; set; }
        public DateTime FechaUltimoAcceso { get; set; }
        public int TotalAccesos { get; set; }
        public string TipoAcceso { get; set; } = "";
        public EstadoPartido Estado { get; set; }

        // Propiedades calculadas para UI
        public string PartidoCompleto => $"{NombreLocal} vs {NombreVisitante}";
        /// <summary>
        /// In .NET format strings the '/' is replaced by the current culture's date separator, so
        /// the output can differ between machines.
        /// </summary>
        public string FechaTexto => FechaPartido.ToString("dd/MM/yyyy HH:mm");
        public string PrimerAccesoTexto => FechaPrimerAcceso.ToString("dd/MM/yyyy HH:mm:ss");
        public string UltimoAccesoTexto => FechaUltimoAcceso.ToString("dd/MM/yyyy HH:mm:ss");
        
        public string Resultado 
        { 
            get 
            {
                // Both scores must be present: 2 and null gives "Sin resultado", while 2 and 1
                // gives "2 - 1".
                if (!MarcadorLocal.HasValue || !MarcadorVisitante.HasValue)
                    return "Sin resultado";
                return $"{MarcadorLocal} - {MarcadorVisitante}";
            }
        }

        /// <summary>
        /// An empty or whitespace Jornada shows only the competition, so "Liga" with "5" gives
        /// "Liga - 5" and "Liga" with "" gives "Liga".
        /// </summary>
        public string JornadaCompeticion => string.IsNullOrWhiteSpace(Jornada) 
            ? Competicion 
            : $"{Competicion} - {Jornada}";

        public Brush EstadoColor
        {
            get
            {
                // Any state not listed here, including an undefined enum value, falls back to
                // gray.
                return Estado switch
                {
                    EstadoPartido.Programado => Brushes.Orange,
                    EstadoPartido.EnJuego => Brushes.Blue,
                    EstadoPartido.Finalizado => Brushes.Green,
                    EstadoPartido.Suspendido => Brushes.Red,
                    _ => Brushes.Gray
                };
            }
        }

        public string EstadoTexto => Estado.ToString();
        /// <summary>
        /// Zero or negative counts also read "1 acceso", and 3 gives "3 accesos".
        /// </summary>
        public string AccesosTexto => TotalAccesos <= 1 ? "1 acceso" : $"{TotalAccesos} accesos";
    }
}
