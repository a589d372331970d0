using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    /// <summary>
    /// A participant of a raffle, holding the numbers NumeroDesde to NumeroHasta.
    /// </summary>
    public class ParticipanteSorteo
    {
        public int Id { get; set; }

        public int SorteoId { get; set; }
        public virtual Sorteo Sorteo { get; set; } = null!;

        [Required, MaxLength(200)]
        public string NombreCompleto { get; set; } = "";

        [MaxLength(20)]
        public string? Telefono { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        public int? NumeroDesde { get; set; }
        public int? NumeroHasta { get; set; }

        [MaxLength(50)]
        public string NumeroTicket { get; set; } = "";

        public bool Pagado { get; set; }

        public DateTime FechaInscripcion { get; set; } = DateTime.UtcNow;

        /// <summary>True when numero lies in the participant's range, both ends included.</summary>
        public bool TieneNumero(int numero) =>
            NumeroDesde.HasValue && NumeroHasta.HasValue && numero >= NumeroDesde.Value && numero <= NumeroHasta.Value;
    }
}
