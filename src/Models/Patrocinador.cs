/*
 * Entity for a sponsor in one season. It holds the sponsor's contact and branding data, its tier,
 * the contract amount and the payment state. Its banner placements come through LonaPatrocinador
 * and its poster placements through CartelPatrocinador.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// A sponsor of one season, with its contract amount and payment state.
    /// </summary>
    public class Patrocinador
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

        [MaxLength(500)]
        public string? RutaLogo { get; set; }

        [MaxLength(200)]
        public string? SitioWeb { get; set; }

        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        /// <summary>
        /// New sponsors default to the Colaborador tier.
        /// </summary>
        public TipoPatrocinador TipoPatrocinador { get; set; } = TipoPatrocinador.Colaborador;

        /// <summary>
        /// Two decimals and up to eight digits before the point.
        /// </summary>
        [Column(TypeName = "decimal(10,2)")]
        public decimal MontoPatrocinio { get; set; }

        public bool EstaPagado { get; set; }
        /// <summary>
        /// The start defaults to the moment of construction, while a null FechaFin leaves the
        /// sponsorship open-ended.
        /// </summary>
        public DateTime FechaInicio { get; set; } = DateTime.UtcNow;
        public DateTime? FechaFin { get; set; }
        public DateTime? FechaPago { get; set; }
        public bool Activo { get; set; } = true;

        /// <summary>
        /// Plain season id with no navigation property.
        /// </summary>
        public int TemporadaId { get; set; }

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Two join collections: banner placements and poster placements.
        /// </summary>
        public virtual ICollection<LonaPatrocinador> LonasPatrocinador { get; set; } = new List<LonaPatrocinador>();
        public virtual ICollection<CartelPatrocinador> CartelPatrocinadores { get; set; } = new List<CartelPatrocinador>();
    }
}
