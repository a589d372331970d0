using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    /// <summary>
    /// A sports season (July to June). Almost every other row belongs to one season.
    /// </summary>
    public class Temporada
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(50)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
        public string? Descripcion { get; set; }

        public DateTime FechaInicio { get; set; }
        public DateTime FechaFin { get; set; }

        public bool EsActiva { get; set; }

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        public virtual ICollection<Partido> Partidos { get; set; } = new List<Partido>();
    }
}
