/*
 * Models a school student as a persisted entity: data-annotation attributes cap text lengths and
 * mark the required fields, and `TemporadaId` with its `Temporada` navigation ties each student to
 * one season. Properties marked `[NotMapped]` derive display text and hex colours from the stored
 * state, payment flag and birth date. Of all the properties, only `Impreso` raises
 * `PropertyChanged`, and it does so through `OnPropertyChanged`.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models;

public class AlumnoEscuela : System.ComponentModel.INotifyPropertyChanged
{
    public int Id { get; set; }

    [Required][MaxLength(100)]
    public string Nombre { get; set; } = "";

    [Required][MaxLength(100)]
    public string Apellidos { get; set; } = "";

    [Required]
    public int NumeroAlumno { get; set; }

    /// <summary>
    /// The default birth date is ten years before the date on which the instance is constructed.
    /// </summary>
    public DateTime FechaNacimiento { get; set; } = DateTime.Today.AddYears(-10);

    [MaxLength(20)]
    public string? DNI { get; set; }

    [MaxLength(50)]
    public string? Categoria { get; set; } = "Sin especificar";

    [MaxLength(100)]
    public string? NombreTutor { get; set; }

    [MaxLength(20)]
    public string? TelefonoTutor { get; set; }

    [MaxLength(100)]
    public string? EmailTutor { get; set; }

    [MaxLength(500)]
    public string? Direccion { get; set; }

    [MaxLength(150)]
    public string? Profesor { get; set; }

    public byte[]? Foto { get; set; }

    [MaxLength(50)]
    public string? CodigoBarras { get; set; }

    [NotMapped]
    private bool _impreso;
    /// <summary>
    /// The setter raises `PropertyChanged` only when the value actually changes, so assigning the
    /// same value fires no event.
    /// </summary>
    public bool Impreso
    {
        get => _impreso;
        set { if (_impreso != value) { _impreso = value; OnPropertyChanged(nameof(Impreso)); } }
    }

    public bool EstaPagado { get; set; }

    public EstadoAlumnoEscuela Estado { get; set; } = EstadoAlumnoEscuela.Activo;

    [MaxLength(1000)]
    public string? Observaciones { get; set; }

    public int TemporadaId { get; set; }
    /// <summary>
    /// `null!` only silences the nullable warning; the navigation stays null until it is assigned
    /// or loaded.
    /// </summary>
    public virtual Temporada Temporada { get; set; } = null!;

    /// <summary>
    /// Set in UTC at construction; a value loaded from storage replaces it.
    /// </summary>
    public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

    // ── Propiedades calculadas ────────────────────────────────────────────────

    [NotMapped]
    public string NombreCompleto => $"{Nombre} {Apellidos}";

    [NotMapped]
    public string EstadoTexto => Estado.ToString();

    /// <summary>
    /// `Activo` maps to green, `Suspendido` to orange, and any other enum value falls through to
    /// grey.
    /// </summary>
    [NotMapped]
    public string ColorEstado => Estado switch
    {
        EstadoAlumnoEscuela.Activo      => "#4CAF50",
        EstadoAlumnoEscuela.Suspendido  => "#FF9800",
        _                               => "#9E9E9E"
    };

    /// <summary>Color del indicador de pago para la UI.</summary>
    [NotMapped]
    public string ColorEstadoPagado => !EstaPagado ? "#FF0000" : "#4CAF50";

    /// <summary>Texto del estado de pago para la UI.</summary>
    [NotMapped]
    public string PagoTexto => !EstaPagado ? "Pendiente" : "Pagado";

    /// <summary>
    /// Unlike `ColorEstadoPagado`, this uses a different red hex value for an unpaid student.
    /// </summary>
    [NotMapped]
    public string ColorPago => !EstaPagado ? "#F44336" : "#4CAF50";

    public int Edad
    {
        get
        {
            var hoy = DateTime.Today;
            var edad = hoy.Year - FechaNacimiento.Year;
            // Subtracts a year when this year's birthday has not yet arrived, e.g. a year
            // difference of 14 with the birthday still ahead gives 13.
            if (FechaNacimiento.Date > hoy.AddYears(-edad)) edad--;
            // A birth date in the future would give a negative age, so the result is clamped to
            // zero.
            return Math.Max(0, edad);
        }
    }

    // ── INotifyPropertyChanged ────────────────────────────────────────────────
    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// `[CallerMemberName]` fills in the caller's name when no argument is given; `Impreso` passes
    /// `nameof` explicitly.
    /// </summary>
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
}
