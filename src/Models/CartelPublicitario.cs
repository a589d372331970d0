/*
 * Describes an advertising collaborator for a season: identity and contact details, photo and logo
 * paths, yearly amount and payment state, with length and column-type annotations for storage. The
 * NotMapped members are computed on each read for the UI and are not stored. NombreCompleto uses
 * RazonSocial when it is non-empty and falls back to Nombre otherwise.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    public class CartelPublicitario
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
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

        /// <summary>
        /// decimal(10,2) caps the stored amount at 99999999.99.
        /// </summary>
        [Column(TypeName = "decimal(10,2)")]
        public decimal MontoAnual { get; set; }

        public bool EstaPagado { get; set; } = false;

        public DateTime? FechaPago { get; set; }

        public TipoColaborador TipoColaborador { get; set; } = TipoColaborador.PersonaFisica;

        [MaxLength(100)]
        public string? DNI_CIF { get; set; }

        [MaxLength(100)]
        public string? RazonSocial { get; set; }

        public bool Activo { get; set; } = true;

        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
        public DateTime? FechaUltimaModificacion { get; set; }

        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        // Propiedades calculadas para la UI
        [NotMapped]
        public string NombreCompleto => string.IsNullOrEmpty(RazonSocial) ? Nombre : RazonSocial;

        /// <summary>
        /// Gives the enum member name; a numeric value outside the defined members prints as the
        /// number.
        /// </summary>
        [NotMapped]
        public string TipoTexto => TipoColaborador.ToString();

        [NotMapped]
        public string EstadoTexto => Activo ? "Activo" : "Inactivo";

        [NotMapped]
        public string ColorEstado => Activo ? "#4CAF50" : "#F44336";

        [NotMapped]
        public string PagoTexto => EstaPagado ? "Pagado" : "Pendiente";

        [NotMapped]
        public string ColorPago => EstaPagado ? "#4CAF50" : "#F44336";

        /// <summary>
        /// The euro sign is fixed but N2 follows the current culture, so 1234.5 shows as €1,234.50
        /// under en-US and €1.234,50 under es-ES.
        /// </summary>
        [NotMapped]
        public string MontoFormateado => $"€{MontoAnual:N2}";

        [NotMapped]
        public bool TieneFoto => !string.IsNullOrEmpty(RutaFoto);

        [NotMapped]
        public bool TieneLogo => !string.IsNullOrEmpty(RutaLogo);

        /// <summary>
        /// Null parts become empty text and the separators stay, so a record with only a contact
        /// name ends in " -  - ".
        /// </summary>
        [NotMapped]
        public string ContactoCompleto => $"{PersonaContacto} - {Email} - {Telefono}";
    }
}
