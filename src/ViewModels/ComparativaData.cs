/*
 * Holds member and income figures for a current and a previous season, plus renewal counts, and
 * derives read-only deltas, percentages, sign-prefixed texts, hex colours and trend icon names
 * from them. Derived values are recomputed from the settable inputs on every read, so the inputs
 * can be set in any order.
 */
using System;
using System.Globalization;

namespace ClubManager.ViewModels;

/// <summary>
/// Datos de comparativa entre dos años/temporadas para la vista ejecutiva (Dashboard)
/// </summary>
public class ComparativaData
{
    // KPIs de Socios
    public int SociosActual { get; set; }
    public int SociosAnterior { get; set; }
    public int DeltaSocios => SociosActual - SociosAnterior;
    /// <summary>
    /// A negative int already prints its minus sign, so only non-negative deltas get "+", and zero
    /// shows as "+0".
    /// </summary>
    public string DeltaSociosTexto => DeltaSocios >= 0 ? $"+{DeltaSocios}" : $"{DeltaSocios}";
    public string ColorDeltaSocios => DeltaSocios >= 0 ? "#4CAF50" : "#F44336";
    public string IconoDeltaSocios => DeltaSocios >= 0 ? "TrendingUp" : "TrendingDown";
    /// <summary>
    /// The sign is dropped here because the text adds it. For example, 120 against 100 gives 20.0.
    /// A previous count of 0 gives 0, which avoids dividing by zero, and the text then shows "N/A".
    /// </summary>
    public double PorcentajeDeltaSocios => SociosAnterior > 0 ? Math.Abs((double)DeltaSocios / SociosAnterior * 100) : 0;
    public string PorcentajeDeltaSociosTexto =>
        SociosAnterior > 0
            ? $"{(DeltaSocios >= 0 ? "+" : "-")}{PorcentajeDeltaSocios:F1}%"
            : "N/A";

    // KPIs de Ingresos
    public decimal IngresosActual { get; set; }
    public decimal IngresosAnterior { get; set; }
    public decimal DeltaIngresos => IngresosActual - IngresosAnterior;
    /// <summary>
    /// The fixed es-ES culture keeps currency texts in euro format whatever the machine culture is.
    /// </summary>
    private static readonly CultureInfo _es = new CultureInfo("es-ES");
    public string DeltaIngresosTexto => (DeltaIngresos >= 0 ? "+" : "") + DeltaIngresos.ToString("C", _es);
    public string ColorDeltaIngresos => DeltaIngresos >= 0 ? "#4CAF50" : "#F44336";
    public string IconoDeltaIngresos => DeltaIngresos >= 0 ? "TrendingUp" : "TrendingDown";
    public string IngresosActualTexto => IngresosActual.ToString("C", _es);
    public string IngresosAnteriorTexto => IngresosAnterior.ToString("C", _es);
    /// <summary>
    /// The decimal division happens before the cast to double.
    /// </summary>
    public double PorcentajeDeltaIngresos => IngresosAnterior > 0
        ? Math.Abs((double)(DeltaIngresos / IngresosAnterior) * 100)
        : 0;
    public string PorcentajeDeltaIngresosTexto =>
        IngresosAnterior > 0
            ? $"{(DeltaIngresos >= 0 ? "+" : "-")}{PorcentajeDeltaIngresos:F1}%"
            : "N/A";

    // KPIs de Renovación
    public int SociosRenovados { get; set; }
    public int SociosNuevos { get; set; }
    public int SociosBaja { get; set; }
    public double PorcentajeRenovacion => SociosAnterior > 0 ? (double)SociosRenovados / SociosAnterior * 100 : 0;
    public string PorcentajeRenovacionTexto => $"{PorcentajeRenovacion:F1}%";
    public string ColorRenovacion => PorcentajeRenovacion >= 80 ? "#4CAF50" : PorcentajeRenovacion >= 50 ? "#FF9800" : "#F44336";

    // Nombres de temporadas
    public string NombreAnterior { get; set; } = "";
    public string NombreActual { get; set; } = "";
}
