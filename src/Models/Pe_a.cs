/*
 * Defines a Peña owned by a single Temporada through TemporadaId, with a required Nombre of up to
 * 100 characters and the Abonado rows that reference it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    public class Peña
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        // Temporada a la que pertenece
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;

        // Navegación inversa
        public virtual ICollection<Abonado> Abonados { get; set; } = new List<Abonado>();
    }
}
