using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// A kind of voucher of one season: its price, how many uses each voucher has and when it is
    /// valid.
    /// </summary>
    public class TipoBono
    {
        public int Id { get; set; }

        public int TemporadaId { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
        public string? Descripcion { get; set; }

        [Column(TypeName = "decimal(10,2)")]
        public decimal Precio { get; set; }

        public int MaxUsos { get; set; } = 1;

        public DateTime? FechaValidezDesde { get; set; }
        public DateTime? FechaValidezHasta { get; set; }

        public bool Activo { get; set; } = true;

        [MaxLength(20)]
        public string Color { get; set; } = "";

        [MaxLength(10)]
        public string Icono { get; set; } = "";

        public virtual ICollection<Bono> Bonos { get; set; } = new List<Bono>();
    }
}
