/*
 * Entity for an advertising banner spot around the pitch in one season. It holds the spot's
 * contact details, placement, size, monthly price and payment state. Sponsors are linked to the
 * spot through LonaPatrocinador rows rather than by a column on this class.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// An advertising banner place around the pitch, rented by the month.
    /// </summary>
    public class LonaCampo
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(1000)]
        public string? Descripcion { get; set; }

        [MaxLength(500)]
        public string? Direccion { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        [MaxLength(20)]
        public string? Telefono { get; set; }

        [MaxLength(100)]
        public string? PersonaContacto { get; set; }

        [MaxLength(500)]
        public string? RutaFoto { get; set; }

        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        /// <summary>
        /// New banners default to the side of the pitch.
        /// </summary>
        public UbicacionLona Ubicacion { get; set; } = UbicacionLona.Lateral;

        public double Ancho { get; set; }
        public double Alto { get; set; }

        /// <summary>
        /// Stored with two decimals and up to eight digits before the point.
        /// </summary>
        [Column(TypeName = "decimal(10,2)")]
        public decimal PrecioPorMes { get; set; }

        /// <summary>
        /// The paid flag and the payment date are separate columns, so one can be set without the
        /// other.
        /// </summary>
        public bool EstaPagado { get; set; }
        public DateTime? FechaPago { get; set; }

        /// <summary>
        /// The availability state and the Activo flag are independent of each other.
        /// </summary>
        public EstadoLona Estado { get; set; } = EstadoLona.Disponible;
        public bool Activo { get; set; } = true;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
        public DateTime? FechaUltimaInspeccion { get; set; }

        /// <summary>
        /// A required season id, while the navigation is nullable and only filled when loaded.
        /// </summary>
        public int TemporadaId { get; set; }
        public virtual Temporada? Temporada { get; set; }

        public virtual ICollection<LonaPatrocinador> LonasPatrocinador { get; set; } = new List<LonaPatrocinador>();
    }
}
