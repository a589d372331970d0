/*
 * Entity Framework models for a season budget: a Presupuesto owns PresupuestoLinea rows, and each
 * line can own PresupuestoMensual rows split by month. Budgeted and actual amounts are stored as
 * decimal(12,2) columns. NotMapped properties work out deviations, execution percentages, colours
 * and Spanish text for display without being stored. The traffic-light colour and TipoTexto read
 * the Categoria navigation, so they only give category-aware results when that navigation is
 * loaded.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models;

[Table("PresupuestosLinea")]
public class PresupuestoLinea
{
    public int Id { get; set; }
    public int PresupuestoId { get; set; }
    public virtual Presupuesto? Presupuesto { get; set; }

    // ── Clasificación ──
    public int CategoriaPresupuestoId { get; set; }
    public virtual CategoriaPresupuesto? Categoria { get; set; }

    [Required]
    [MaxLength(200)]
    public string Concepto { get; set; } = "";

    [MaxLength(1000)]
    public string? Descripcion { get; set; }

    // ── Importes ──
    [Column(TypeName = "decimal(12,2)")]
    public decimal ImportePresupuestado { get; set; } = 0;

    [Column(TypeName = "decimal(12,2)")]
    public decimal ImporteReal { get; set; } = 0;

    /// <summary>
    /// Nullable, unlike the other amounts; null or zero makes VariacionAnteriorTexto show a dash.
    /// </summary>
    [Column(TypeName = "decimal(12,2)")]
    public decimal? ImporteRealAnterior { get; set; }

    // ── Organización ──
    public int Orden { get; set; } = 0;
    public PrioridadLinea Prioridad { get; set; } = PrioridadLinea.Media;

    [MaxLength(500)]
    public string? Observaciones { get; set; }

    /// <summary>Si true, ImporteReal se calculó automáticamente desde registros financieros</summary>
    public bool AutoCalculado { get; set; } = false;

    public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

    // ── Desglose mensual ──
    public virtual ICollection<PresupuestoMensual> DesgloseMensual { get; set; } = new List<PresupuestoMensual>();

    // ── Computed ──
    [NotMapped]
    public decimal Desviacion => ImporteReal - ImportePresupuestado;

    /// <summary>
    /// Drops the sign of Desviacion, so a budget of 100 with 70 spent gives -30 there and 30 here.
    /// </summary>
    [NotMapped]
    public decimal DesviacionAbsoluta => Math.Abs(Desviacion);

    /// <summary>
    /// With budget 200 and actual 150 this gives 75.0. A zero budget avoids division and reports
    /// 100 if anything was recorded, otherwise 0.
    /// </summary>
    [NotMapped]
    public double PorcentajeEjecucion => ImportePresupuestado != 0
        ? Math.Round((double)(ImporteReal / ImportePresupuestado * 100), 1)
        : (ImporteReal != 0 ? 100 : 0);

    [NotMapped]
    public string PrioridadTexto => Prioridad switch
    {
        PrioridadLinea.Baja => "Baja",
        PrioridadLinea.Media => "Media",
        PrioridadLinea.Alta => "Alta",
        PrioridadLinea.Critica => "Crítica",
        _ => "Media"
    };

    [NotMapped]
    public string ColorPrioridad => Prioridad switch
    {
        PrioridadLinea.Baja => "#4CAF50",
        PrioridadLinea.Media => "#2196F3",
        PrioridadLinea.Alta => "#FF9800",
        PrioridadLinea.Critica => "#F44336",
        _ => "#2196F3"
    };

    [NotMapped]
    public string ColorSemaforo
    {
        get
        {
            // If Categoria is not loaded, this is false and the line is graded with the income
            // thresholds below.
            bool esGasto = Categoria?.Tipo == TipoPartidaPresupuesto.Gasto;
            double ratio = PorcentajeEjecucion;

            if (esGasto)
            {
                // For expenses, staying under budget is good: below 80 is green, 80 to 100 orange,
                // above 100 red, so 85 gives orange.
                if (ratio < 80) return "#4CAF50";
                if (ratio <= 100) return "#FF9800";
                return "#F44336";
            }
            else
            {
                // For income, reaching the target is good: 100 or more is green, 60 up to 100
                // orange, below 60 red.
                if (ratio >= 100) return "#4CAF50";
                if (ratio >= 60) return "#FF9800";
                return "#F44336";
            }
        }
    }

    [NotMapped]
    public string VariacionAnteriorTexto
    {
        get
        {
            // Returning early here avoids dividing by a zero or missing previous amount.
            if (ImporteRealAnterior == null || ImporteRealAnterior == 0) return "—";
            // Actual 110 against a previous 100 gives 10.0 and the text "+10.0%". Negative values
            // already carry a minus sign, so only the plus is added.
            double var = (double)((ImporteReal - ImporteRealAnterior.Value) / ImporteRealAnterior.Value * 100);
            string sign = var >= 0 ? "+" : "";
            return $"{sign}{var:F1}%";
        }
    }

    /// <summary>
    /// Empty when Categoria is not loaded.
    /// </summary>
    [NotMapped]
    public string TipoTexto => Categoria?.TipoTexto ?? "";
}

public class PresupuestoMensual
{
    public int Id { get; set; }
    public int PresupuestoLineaId { get; set; }
    public virtual PresupuestoLinea? Linea { get; set; }

    /// <summary>Mes 1-12</summary>
    public int Mes { get; set; }

    [Column(TypeName = "decimal(12,2)")]
    public decimal ImportePresupuestado { get; set; } = 0;

    [Column(TypeName = "decimal(12,2)")]
    public decimal ImporteReal { get; set; } = 0;

    /// <summary>
    /// The year 2000 only serves to build a date, so the month can be named in Spanish. For
    /// example, 3 gives "marzo". Values outside 1 to 12 give a dash.
    /// </summary>
    [NotMapped]
    public string MesTexto => Mes >= 1 && Mes <= 12
        ? new DateTime(2000, Mes, 1).ToString("MMMM", System.Globalization.CultureInfo.GetCultureInfo("es-ES"))
        : "—";

    [NotMapped]
    public string MesCorto => Mes >= 1 && Mes <= 12
        ? new DateTime(2000, Mes, 1).ToString("MMM", System.Globalization.CultureInfo.GetCultureInfo("es-ES")).ToUpperInvariant()
        : "—";

    /// <summary>
    /// Positive when the month's actual amount exceeds its budget.
    /// </summary>
    [NotMapped]
    public decimal Desviacion => ImporteReal - ImportePresupuestado;
}

/// <summary>
/// The budget of one season for one scenario, made of PresupuestoLinea rows. Only a draft can
/// be edited.
/// </summary>
public class Presupuesto
{
    public int Id { get; set; }

    public int TemporadaId { get; set; }
    public virtual Temporada? Temporada { get; set; }

    [Required]
    [MaxLength(200)]
    public string Nombre { get; set; } = "";

    public EscenarioPresupuesto Escenario { get; set; } = EscenarioPresupuesto.Realista;
    public EstadoPresupuesto Estado { get; set; } = EstadoPresupuesto.Borrador;

    public DateTime? FechaAprobacion { get; set; }
    public DateTime? FechaCierre { get; set; }

    public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

    public virtual ICollection<PresupuestoLinea> Lineas { get; set; } = new List<PresupuestoLinea>();

    /// <summary>
    /// Only the Borrador state allows edits.
    /// </summary>
    [NotMapped]
    public bool EsEditable => Estado == EstadoPresupuesto.Borrador;
}
