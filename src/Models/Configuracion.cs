/*
 * Holds the club's settings row: contact and branding texts, behaviour switches, the member number
 * format, an optional season id and the print options.
 */
namespace ClubManager.Models
{
    /// <summary>
    /// The club's settings: one row, seeded with Id 1. The print options are stored with the row
    /// as JSON.
    /// </summary>
    public class Configuracion
    {
        public int Id { get; set; }

        public string NombreClub { get; set; } = "";
        public string DireccionClub { get; set; } = "";
        public string TelefonoClub { get; set; } = "";
        public string EmailClub { get; set; } = "";
        public string WebClub { get; set; } = "";
        public string LogoClub { get; set; } = "";
        public string RutaEscudo { get; set; } = "";

        public bool AutoBackup { get; set; }
        public bool ConfirmarEliminaciones { get; set; }
        public bool MostrarAyudas { get; set; }
        public bool NumeracionAutomatica { get; set; }

        public string FormatoNumeroSocio { get; set; } = "";
        public string Version { get; set; } = "";

        public int? TemporadaId { get; set; }

        /// <summary>
        /// A new instance gets its own empty print options, so a fresh settings object does not
        /// start with null options.
        /// </summary>
        public OpcionesImpresionClub OpcionesImpresion { get; set; } = new();

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
        /// <summary>
        /// Both dates start at the moment of construction, in UTC.
        /// </summary>
        public DateTime FechaModificacion { get; set; } = DateTime.UtcNow;
    }
}
