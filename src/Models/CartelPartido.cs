/*
 * Holds one match poster: the two teams and the date, optional venue, contact, image-path and note
 * texts, prices, status flags and the links to its sponsors through CartelPatrocinadores. Only the
 * season id is kept, with no navigation property to the season.
 */
namespace ClubManager.Models
{
    /// <summary>
    /// A match poster, with its sponsors and the file generated from it. Lengths and decimals are
    /// set in CartelPartidoConfiguration.
    /// </summary>
    public class CartelPartido
    {
        public int Id { get; set; }

        public string EquipoLocal { get; set; } = "";
        public string EquipoVisitante { get; set; } = "";
        public DateTime FechaPartido { get; set; }

        public string? Competicion { get; set; }
        public string? Jornada { get; set; }
        public string? Estadio { get; set; }
        public string? Direccion { get; set; }
        public string? Email { get; set; }
        public string? Telefono { get; set; }
        public string? PersonaContacto { get; set; }
        public string? RutaFoto { get; set; }
        public string? RutaImagenLocal { get; set; }
        public string? RutaImagenVisitante { get; set; }
        public string? RutaCartelGenerado { get; set; }
        public string? InformacionAdicional { get; set; }
        public string? Observaciones { get; set; }

        public decimal? PrecioEntrada { get; set; }
        public decimal? CostoProduccion { get; set; }

        public bool CartelGenerado { get; set; }
        public bool Publicado { get; set; }
        /// <summary>
        /// Activo is the only flag that starts true, so a new poster is active but not generated,
        /// published or paid.
        /// </summary>
        public bool Activo { get; set; } = true;
        public bool EstaPagado { get; set; }

        public int TemporadaId { get; set; }

        /// <summary>
        /// Starts as an empty list, so sponsors can be added to a new poster without a null check.
        /// </summary>
        public virtual ICollection<CartelPatrocinador> CartelPatrocinadores { get; set; } = new List<CartelPatrocinador>();
    }
}
