/*
 * Links one sponsor to one match cartel for a season. It adds where and how large the sponsor
 * appears (position, order, relative scale) and its own contact, photo, cost and payment tracking.
 * Position defaults to Inferior and order to 1.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    public class CartelPatrocinador
    {
        public int Id { get; set; }
        
        public int CartelPartidoId { get; set; }
        /// <summary>
        /// Starts as null with the nullable warning suppressed, and holds a value only once
        /// assigned or loaded.
        /// </summary>
        public virtual CartelPartido CartelPartido { get; set; } = null!;
        
        public int PatrocinadorId { get; set; }
        public virtual Patrocinador Patrocinador { get; set; } = null!;
        
        public PosicionEnCartel Posicion { get; set; } = PosicionEnCartel.Inferior;
        public int Orden { get; set; } = 1;
        public double Tamaño { get; set; } = 1.0; // Escala relativa (1.0 = tamaño normal)
        
        [MaxLength(100)]
        public string? Email { get; set; }

        [MaxLength(20)]
        public string? Telefono { get; set; }

        [MaxLength(100)]
        public string? PersonaContacto { get; set; }

        [MaxLength(500)]
        public string? RutaFoto { get; set; }

        /// <summary>
        /// decimal(8,2) allows at most six integer digits, so the largest storable cost is
        /// 999999.99.
        /// </summary>
        [Column(TypeName = "decimal(8,2)")]
        public decimal? CostoAparicion { get; set; }

        public bool EstaPagado { get; set; } = false;

        public DateTime? FechaPago { get; set; }

        public bool Activo { get; set; } = true;

        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;
        
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        [MaxLength(1000)]
        public string? Observaciones { get; set; }
    }
}
