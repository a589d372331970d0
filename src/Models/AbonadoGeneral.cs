using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace ClubManager.Models;

/// <summary>
/// Abonado genérico para el sistema integrado con acceso.
/// Representa un socio sin tipo de abono específico.
/// </summary>
public class AbonadoGeneral : INotifyPropertyChanged
{
    // --- INotifyPropertyChanged para binding ---
    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public int Id { get; set; }

    /// <summary>
    /// Número de socio (ej: 26070032) - equivalente al código UID del carnet.
    /// </summary>
    [Required]
    [MaxLength(20)]
    public string NumeroSocio { get; set; } = "";

    /// <summary>
    /// Nombre del socio asociado a este abono.
    /// </summary>
    [MaxLength(100)]
    public string Nombre { get; set; } = "General";

    public EstadoAbonadoGeneral Estado { get; set; } = EstadoAbonadoGeneral.Activo;

    /// <summary>
    /// ¿Está pagado? (Marca si el socio ha realizado el pago)
    /// </summary>
    public bool EstaPagado { get; set; } = false;

    /// <summary>
    /// Código de barras o identificador único para escaneo.
    /// </summary>
    [MaxLength(50)]
    public string CodigoBarras { get; set; } = "";

    [MaxLength(1000)]
    public string Observaciones { get; set; } = "";

    /// <summary>
    /// Stamped in UTC when the object is constructed; rows loaded from the database take the stored
    /// value instead.
    /// </summary>
    public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

    // --- Gestor de huella (opcional) ---
    public int? GestorId { get; set; }
    public virtual Gestor? Gestor { get; set; }

    // --- Estado de impresión ---
    [NotMapped]
    private bool _impreso;
    public bool Impreso
    {
        get => _impreso;
        set
        {
            // Listeners are notified only on a real change, so assigning the same value again
            // triggers nothing.
            if (_impreso != value)
            {
                _impreso = value;
                OnPropertyChanged();
            }
        }
    }

    // --- Tipo de abono (opcional) ---
    public int? TipoAbonoId { get; set; }
    public virtual TipoAbono? TipoAbono { get; set; }

    // --- Temporada asociada (requerido) ---
    public int TemporadaId { get; set; }
    /// <summary>
    /// Entity Framework assigns this on load. TemporadaId is non-nullable, so every record needs a
    /// season.
    /// </summary>
    public virtual Temporada Temporada { get; set; } = null!;

    // --- Propiedades calculadas para UI ---

    [NotMapped]
    public string EstadoTexto => Estado.ToString();

    /// <summary>
    /// Green only for Activo; every other state shows orange.
    /// </summary>
    [NotMapped]
    public string ColorEstado => Estado == EstadoAbonadoGeneral.Activo ? "#4CAF50" : "#FF9800";

    // --- Propiedad de utilidad para binding en DataGrid ---
    [NotMapped]
    public bool Activo
    {
        get => Estado == EstadoAbonadoGeneral.Activo;
        // Any state other than Activo reads as inactive. Writing false always stores Suspendido,
        // so any other state is replaced when false is written.
        set
        {
            var nuevoEstado = value ? EstadoAbonadoGeneral.Activo : EstadoAbonadoGeneral.Suspendido;
            // Estado raises no notification of its own, so this setter announces every property
            // derived from it. Writing the current state raises nothing.
            if (Estado != nuevoEstado)
            {
                Estado = nuevoEstado;
                OnPropertyChanged(nameof(Activo));
                OnPropertyChanged(nameof(Estado));
                OnPropertyChanged(nameof(EstadoTexto));
                OnPropertyChanged(nameof(ColorEstado));
            }
        }
    }

    // --- Propiedades de pago para binding ---
    [NotMapped]
    public string ColorEstadoPagado => EstaPagado ? "#4CAF50" : "#FF0000"; // Verde si pagado, Rojo si no

    [NotMapped]
    public string PagoTexto => EstaPagado ? "Pagado" : "Pendiente";

    [NotMapped]
    public string ColorPago => EstaPagado ? "#4CAF50" : "#F44336"; // Verde si pagado, Rojo si no
}
