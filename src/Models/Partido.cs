using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// One match in a season; gate behaviour is driven by the three access flags, and only
    /// capacity, sale window and door times frame a matchday.
    /// </summary>
    public class Partido
    {
        [Key]
        public int Id { get; set; }

        // RELACIÓN DIRECTA (Padre -> Hijo)
        [Required]
        public int TemporadaId { get; set; }

        public virtual Temporada Temporada { get; set; }

        [Required, MaxLength(50)]
        public string Jornada { get; set; } = ""; // Ej: "Jornada 5"

        [Required, MaxLength(100)]
        public string Competicion { get; set; } = ""; // Ej: "LaLiga"

        [Required]
        public DateTime FechaHoraInicio { get; set; }

        // NUEVOS CAMPOS: Duración y Estado
        public int DuracionEstimada { get; set; } = 90; // En minutos

        public EstadoPartido Estado { get; set; } = EstadoPartido.Programado;

        [MaxLength(100)]
        public string Estadio { get; set; } = "";

        [MaxLength(100)]
        public string Ciudad { get; set; } = "";

        // EQUIPOS (Texto + Opcional)

        [MaxLength(100)]
        public string NombreLocal { get; set; } = "";
        /// <summary>
        /// Plain int rather than a navigation, so a team that is not in the database can still be
        /// named through NombreLocal alone.
        /// </summary>
        public int IdEquipoLocal { get; set; }

        [MaxLength(100)]
        public string NombreVisitante { get; set; } = "";
        public int IdEquipoVisitante { get; set; }


        // RESULTADOS (Nullable, solo se rellenan si el partido ha terminado)
        public int? MarcadorLocal { get; set; }
        /// <summary>
        /// Null means no score yet; only a value here counts as a played result.
        /// </summary>
        public int? MarcadorVisitante { get; set; }

        // META: Flags de configuración (Checkboxes de la Ficha)
        public bool RegistroSocios { get; set; } = true;       // Activar control de socios

        // false = los abonados entran sin restricciones (todos pueden acceder aunque ya hayan accedido)
        // Solo aplica cuando RegistroSocios = true
        public bool ControlDobleEntrada { get; set; } = true;  // Bloquear doble entrada
        /// <summary>
        /// When false, gate scans are meant to be simulated rather than stored as
        /// RegistroAccesoPartido rows.
        /// </summary>
        public bool RegistroAccesosEnBD { get; set; } = true;  // Registrar en BD o solo simular
        [MaxLength(100)]
        public string EntrenadorLocal { get; set; }

        [MaxLength(100)]
        public string EntrenadorVisitante { get; set; }

        [NotMapped]
        public string NombrePartido => $"{NombreLocal} - {NombreVisitante}";

        /// <summary>
        /// A missing score renders as 0, so an unplayed match shows "0 - 0", the same as a goalless
        /// draw.
        /// </summary>
        [NotMapped]
        public string ResultadoFinal => $"{(MarcadorLocal.HasValue ? MarcadorLocal.Value.ToString() : "0")} - {(MarcadorVisitante.HasValue ? MarcadorVisitante.Value.ToString() : "0")}";

        /// <summary>
        /// Not stored; it must be filled from the access records before display, otherwise it reads
        /// 0.
        /// </summary>
        [NotMapped]
        public int Asistentes { get; set; }

        // ──────────────────────────────────────────────
        // AFORO
        // ──────────────────────────────────────────────
        public int AforoTotal { get; set; }

        /// <summary>
        /// MaxLength has no effect on a DateTime column, so it sets no limit here.
        /// </summary>
        [MaxLength(100)]
        public DateTime? FechaInicioVenta { get; set; }
        public DateTime? FechaFinVenta { get; set; }

        public DateTime? HoraAperturaPuertas { get; set; }
        public List<TipoEntrada> TiposEntrada { get; set; } = new List<TipoEntrada>();

        public DateTime? HoraCierrePuertas { get; set; }

        // ──────────────────────────────────────────────
        // ACCESOS ASOCIADOS AL PARTIDO
        // ──────────────────────────────────────────────
        public virtual ICollection<RegistroAccesoPartido> Accesos { get; set; } = new List<RegistroAccesoPartido>();


        /// <summary>
        /// Abonados listed here may enter repeatedly even while ControlDobleEntrada blocks others.
        /// </summary>
        public virtual ICollection<PartidoAbonadoMultiAcceso> AbonadosMultiAcceso { get; set; } = new List<PartidoAbonadoMultiAcceso>();
    }
}
