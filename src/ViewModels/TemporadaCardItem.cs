/*
 * Wraps a Temporada together with counts and amounts that are filled in from outside, and derives
 * the display values for a season card. These are pending totals, percentages, a status label with
 * its color, elapsed-time progress, and formatted dates and currency. Every derived value is
 * recomputed on each read, with no caching.
 */
using System;
using System.Globalization;
using ClubManager.Models;
namespace ClubManager.ViewModels
{
    public class TemporadaCardItem
    {
        public Temporada Temporada { get; set; }
        public int TotalAbonados { get; set; }
        public int AbonadosPagados { get; set; }
        /// <summary>
        /// The value can go negative if AbonadosPagados is set higher than TotalAbonados.
        /// </summary>
        public int AbonadosPendientes => TotalAbonados - AbonadosPagados;
        public int TotalPartidos { get; set; }
        public int PartidosJugados { get; set; }
        public int PartidosPendientes => TotalPartidos - PartidosJugados;
        public int TotalCampanas { get; set; }
        public decimal IngresoEstimado { get; set; }
        public decimal IngresoCobrado { get; set; }
        /// <summary>
        /// Returns 0 when the total is 0, which avoids a division by zero. For example, 30 paid out
        /// of 120 gives 25.
        /// </summary>
        public double PorcentajePagados => TotalAbonados > 0
            ? (double)AbonadosPagados / TotalAbonados * 100 : 0;
        public double PorcentajePartidosJugados => TotalPartidos > 0
            ? (double)PartidosJugados / TotalPartidos * 100 : 0;
        /// <summary>
        /// The division is done in decimal before converting to double; it returns 0 when
        /// IngresoEstimado is not positive.
        /// </summary>
        public double PorcentajeCobrado => IngresoEstimado > 0
            ? (double)(IngresoCobrado / IngresoEstimado) * 100 : 0;
        /// <summary>
        /// The conditions are checked in priority order: the EsActiva flag wins even for a season
        /// that has ended. The dates are compared by day against the current UTC date.
        /// </summary>
        public string EstadoTexto
        {
            get
            {
                if (Temporada.EsActiva) return "ACTIVA";
                if (Temporada.FechaFin.Date < DateTime.UtcNow.Date) return "FINALIZADA";
                if (Temporada.FechaInicio.Date > DateTime.UtcNow.Date) return "PLANIFICACIÓN";
                return "INACTIVA";
            }
        }
        public string ColorEstado
        {
            get
            {
                // Any label other than the three listed, which in practice means INACTIVA, falls
                // back to the orange color.
                return EstadoTexto switch
                {
                    "ACTIVA" => "#4CAF50",
                    "FINALIZADA" => "#9E9E9E",
                    "PLANIFICACIÓN" => "#03A9F4",
                    _ => "#FF9800"
                };
            }
        }
        /// <summary>
        /// A season whose end is on or before its start reports 0, which avoids dividing by zero or
        /// a negative length. Otherwise the result is clamped to the 0–100 range. For example, 50
        /// days into a 200-day season gives 25, while dates before the start give 0 and dates after
        /// the end give 100.
        /// </summary>
        public double ProgresoTemporal
        {
            get
            {
                if (Temporada.FechaFin <= Temporada.FechaInicio) return 0;
                var totalDias = (Temporada.FechaFin - Temporada.FechaInicio).TotalDays;
                var diasPasados = (DateTime.UtcNow - Temporada.FechaInicio).TotalDays;
                return Math.Clamp((diasPasados / totalDias) * 100, 0, 100);
            }
        }
        public string ProgresoTexto => $"{ProgresoTemporal:F0}% transcurrido";
        public string FechasTexto => $"{Temporada.FechaInicio:dd/MM/yyyy}  —  {Temporada.FechaFin:dd/MM/yyyy}";
        /// <summary>
        /// Amounts are always formatted with the es-ES culture, whatever the machine's culture is.
        /// </summary>
        public string IngresoTexto => IngresoEstimado.ToString("C", new CultureInfo("es-ES"));
        public string IngresoCobradoTexto => IngresoCobrado.ToString("C", new CultureInfo("es-ES"));
        /// <summary>
        /// The value is negative if more has been collected than was estimated.
        /// </summary>
        public string IngresoPendienteTexto => (IngresoEstimado - IngresoCobrado).ToString("C", new CultureInfo("es-ES"));
    }
}
