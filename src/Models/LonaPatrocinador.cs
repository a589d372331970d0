/*
 * Join entity placing one sponsor on one pitch banner between two dates at a monthly amount. It
 * has its own contact details and paid flag, apart from those of the banner and the sponsor.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// Assigns a sponsor to a field banner for a period, at a monthly amount.
    /// </summary>
    public class LonaPatrocinador
    {
        public int Id { get; set; }

        public int LonaCampoId { get; set; }
        public virtual LonaCampo? LonaCampo { get; set; }

        public int PatrocinadorId { get; set; }
        public virtual Patrocinador? Patrocinador { get; set; }

        /// <summary>
        /// Both dates are required, so every assignment has a closed period.
        /// </summary>
        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }

        /// <summary>
        /// Two decimals and up to eight digits before the point.
        /// </summary>
        [Column(TypeName = "decimal(10,2)")]
        public decimal MontoMensual { get; set; }

        /// <summary>
        /// New assignments start as active.
        /// </summary>
        public bool Activa { get; set; } = true;
        public bool EstaPagado { get; set; }

        [MaxLength(100)]
        public string? PersonaContacto { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        [MaxLength(20)]
        public string? Telefono { get; set; }

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
    }
}
