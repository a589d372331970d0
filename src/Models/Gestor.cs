/*
 * Describes a Gestor that belongs to one Temporada through TemporadaId. It has contact fields
 * capped by MaxLength, plus inverse collections of the Abonado and AbonadoGeneral rows that point
 * back to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    public class Gestor
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(20)]
        public string? Telefono { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        [MaxLength(500)]
        public string? Observaciones { get; set; }

        /// <summary>
        /// Set to the UTC time when the object is constructed; a value assigned after construction,
        /// as when loading from storage, replaces it.
        /// </summary>
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        // Temporada a la que pertenece
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;

        // Navegación inversa
        public virtual ICollection<Abonado> Abonados { get; set; } = new List<Abonado>();
        public virtual ICollection<AbonadoGeneral> AbonadosGenerales { get; set; } = new List<AbonadoGeneral>();
    }
}
