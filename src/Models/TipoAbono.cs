/*
 * Describes a subscription type priced per Temporada, and derives the price charged on renovation
 * from its discount settings without storing that price.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    public class TipoAbono
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
        public string? Descripcion { get; set; }

        /// <summary>
        /// decimal(10,2) keeps two decimal places, so prices go up to 99,999,999.99.
        /// </summary>
        [Column(TypeName = "decimal(10,2)")]
        public decimal Precio { get; set; }

        public bool Activo { get; set; } = true;

        public bool VisibleEnWeb { get; set; } = true;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        // Descuento para renovaciones de socios
        public bool TieneDescuentoRenovacion { get; set; } = false;

        [Column(TypeName = "decimal(10,2)")]
        public decimal? PrecioRenovacion { get; set; }

        // Tipo de descuento: "Porcentaje" o "PrecioFijo"
        [MaxLength(20)]
        public string TipoDescuentoRenovacion { get; set; } = "Porcentaje";

        [Column(TypeName = "decimal(5,2)")]
        public decimal? PorcentajeDescuentoRenovacion { get; set; } // 0-100, se mantiene por compatibilidad

        // Propiedad calculada: precio efectivo para renovación
        [NotMapped]
        public decimal PrecioEfectivoRenovacion
        {
            get
            {
                // Without the discount flag, the other discount fields are ignored and the full
                // Precio applies.
                if (!TieneDescuentoRenovacion)
                    return Precio;

                // Matching is exact and case-sensitive, so any other text falls back to Precio,
                // and so does PrecioFijo with no PrecioRenovacion. Example: Precio 33.33 with 15%
                // gives 33.33 × 0.85 = 28.3305, rounded to 28.33, and a null percentage counts as
                // 0. Math.Round on decimal uses banker's rounding by default, so 10.125 becomes
                // 10.12.
                return TipoDescuentoRenovacion switch
                {
                    "PrecioFijo" => PrecioRenovacion ?? Precio,
                    "Porcentaje" => Math.Round(Precio * (1 - (PorcentajeDescuentoRenovacion ?? 0) / 100m), 2),
                    _ => Precio
                };
            }
        }

        // Temporada a la que pertenece
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;

        // Navegación inversa
        public virtual ICollection<AbonadoGeneral> AbonadosGenerales { get; set; } = new List<AbonadoGeneral>();
        public virtual ICollection<Abonado> Abonados { get; set; } = new List<Abonado>();
    }
}
