/*
 * Records one membership application: personal data, chosen campaigns as a JSON string, the
 * requested subscription details and an optional photo, tied to a season and, for renewals, to an
 * earlier subscriber id. A new instance starts as a Nueva request in Pendiente state, stamped with
 * the current UTC time. It also gets a 12-character uppercase token cut from the 32 hex digits of
 * a fresh GUID, generated per object without any lookup. The unmapped properties turn Nombre and
 * Apellidos into one name and turn Tipo and Estado into labels and hex colours for display.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    public class SolicitudAbonado
    {
        public int Id { get; set; }

        // Token único para consultar estado sin login
        [Required, MaxLength(50)]
        public string Token { get; set; } = Guid.NewGuid().ToString("N").Substring(0, 12).ToUpperInvariant();

        // Tipo de solicitud
        public TipoSolicitud Tipo { get; set; } = TipoSolicitud.Nueva;

        // Estado actual
        public EstadoSolicitud Estado { get; set; } = EstadoSolicitud.Pendiente;

        // ── Datos Personales ──────────────────────────
        [Required, MaxLength(100)]
        public string Nombre { get; set; } = "";

        /// <summary>
        /// NombreCompleto joins Nombre and Apellidos with one space, so an empty surname leaves a
        /// trailing space, e.g. "Ana ".
        /// </summary>
        [Required, MaxLength(100)]
        public string Apellidos { get; set; } = "";

        [MaxLength(20)]
        public string? DNI { get; set; }

        [MaxLength(20)]
        public string? Telefono { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        [MaxLength(500)]
        public string? Direccion { get; set; }

        public DateTime? FechaNacimiento { get; set; }

        // ── Campañas ──────────────────────────────────
        // JSON con selecciones escogidas: [{campanId, opcionId}]
        [MaxLength(2000)]
        public string? CampanasSeleccionJson { get; set; }

        // ── Abono ─────────────────────────────────────
        [MaxLength(50)]
        public string? TallaCamiseta { get; set; }

        [MaxLength(100)]
        public string? TipoAbonoSolicitado { get; set; }

        [MaxLength(100)]
        public string? PeñaSolicitada { get; set; }

        // ── Datos del Trámite ─────────────────────────
        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        // Foto del socio (proporcionada por el usuario)
        public byte[]? Foto { get; set; }

        // ── Relaciones ────────────────────────────────
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; }

        // Si es renovación: ID del abonado existente
        public int? AbonadoAnteriorId { get; set; }

        // ── Metadatos ─────────────────────────────────
        [MaxLength(50)]
        public string? IpOrigen { get; set; }

        public DateTime FechaSolicitud { get; set; } = DateTime.UtcNow;
        public DateTime? FechaResolucion { get; set; }

        [MaxLength(500)]
        public string? MotivoRechazo { get; set; }

        // ── Resultado (si fue aprobada) ───────────────
        public int? AbonadoCreadoId { get; set; }  // ID del abonado creado tras aprobar

        // ── Propiedades calculadas ────────────────────
        [NotMapped]
        public string NombreCompleto => $"{Nombre} {Apellidos}";

        /// <summary>
        /// Any Tipo value outside the two named cases, such as an integer cast to the enum, shows
        /// as "Desconocido".
        /// </summary>
        [NotMapped]
        public string TipoTexto => Tipo switch
        {
            TipoSolicitud.Nueva => "Nueva Alta",
            TipoSolicitud.Renovacion => "Renovación",
            _ => "Desconocido"
        };

        [NotMapped]
        public string EstadoTexto => Estado switch
        {
            EstadoSolicitud.Pendiente => "⏳ Pendiente",
            EstadoSolicitud.Aprobada => "✅ Aprobada",
            EstadoSolicitud.Rechazada => "❌ Rechazada",
            _ => "Desconocido"
        };

        /// <summary>
        /// This switch covers the same three states as EstadoTexto, so an unlisted state gets both
        /// the "Desconocido" label and the grey fallback. A new state needs a case in both switches
        /// to show properly.
        /// </summary>
        [NotMapped]
        public string ColorEstado => Estado switch
        {
            EstadoSolicitud.Pendiente => "#FF9800",
            EstadoSolicitud.Aprobada => "#4CAF50",
            EstadoSolicitud.Rechazada => "#F44336",
            _ => "#9E9E9E"
        };
    }
}
