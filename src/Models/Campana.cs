using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    // ============================================================
    // CAMPAÑA: Producto/servicio ofrecido por el club
    //          Ej: "Abono Oro", "Pack Verano", "Membresía Plus"
    // ============================================================
    public class Campana
    {
        /// <summary>
        /// A campaign belongs to one season and lists its variants as CampanaOpcion rows; members'
        /// choices are kept as CampanaSeleccion rows.
        /// </summary>
        public int Id { get; set; }

        [Required, MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
        public string? Descripcion { get; set; }

        // Variantes posibles (lo que el cliente puede elegir)
        // Se guarda como CampanaOpcion (tabla auxiliar)
        // Ej: "Oro", "Plata", "Bronce", "Individual", "Familiar"

        // TipoVariante indica QUÉ tipo de opción es este campo, como texto:
        // "Talla", "Color", "Número" o "Personalizado"; null = sin variante
        [MaxLength(50)]
        public string? TipoVariante { get; set; }

        // Precio base de esta campaña
        public decimal Precio { get; set; }

        // Activa = aparece en el formulario de solicitud
        public bool Activa { get; set; } = true;

        // Visible en web pública
        public bool VisibleEnWeb { get; set; } = true;

        // Orden de aparición en el formulario
        public int Orden { get; set; }

        // Relaciones
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; }

        /// <summary>
        /// UTC, like the other creation timestamps in this model.
        /// </summary>
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        // Navegación
        public virtual ICollection<CampanaOpcion> Opciones { get; set; } = new List<CampanaOpcion>();
        public virtual ICollection<CampanaSeleccion> Selecciones { get; set; } = new List<CampanaSeleccion>();
    }

    // ============================================================
    // OPCIÓN DE CAMPAÑA: Variante específica de una campaña
    //                    Ej: "Abono Oro" tiene opciones: Individual, Familiar
    // ============================================================
    public class CampanaOpcion
    {
        public int Id { get; set; }

        public int CampanaId { get; set; }
        public virtual Campana Campana { get; set; }

        /// <summary>
        /// Limited to 50 characters; this is display text, and a price written here does not change
        /// Precio.
        /// </summary>
        [Required, MaxLength(50)]
        public string Valor { get; set; } = "";  // Texto de la opción: "Individual", "8€", "Único"

        public int Orden { get; set; }  // Orden de aparición
    }

    // ============================================================
    // SELECCIÓN DE CAMPAÑA: Qué eligió un abonado/socio
    //                       Ej: un abonado eligió "Oro"
    // ============================================================
    public class CampanaSeleccion
    {
        /// <summary>
        /// One row per choice; nothing shown stops an abonado choosing the same campaign twice.
        /// </summary>
        public int Id { get; set; }

        public int CampanaId { get; set; }
        public virtual Campana Campana { get; set; }

        public int AbonadoId { get; set; }
        public virtual Abonado Abonado { get; set; }

        // Opción elegida (puede ser null si la campaña NO tiene subopciones)
        public int? OpcionId { get; set; }
        public virtual CampanaOpcion Opcion { get; set; }

        public DateTime FechaSeleccion { get; set; } = DateTime.UtcNow;
    }
}
