using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// A prize of a raffle; Cantidad prizes of it are drawn, in Orden.
    /// </summary>
    public class PremioSorteo
    {
        public int Id { get; set; }

        public int SorteoId { get; set; }
        public virtual Sorteo Sorteo { get; set; } = null!;

        [Required, MaxLength(200)]
        public string Nombre { get; set; } = "";

        [Column(TypeName = "decimal(10,2)")]
        public decimal? ValorEstimado { get; set; }

        public int Cantidad { get; set; } = 1;
        public int Orden { get; set; }

        public virtual ICollection<GanadorSorteo> Ganadores { get; set; } = new List<GanadorSorteo>();
    }
}
