using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    /// <summary>
    /// A drawn winner of one prize, with the number and the method that chose it.
    /// </summary>
    public class GanadorSorteo
    {
        public int Id { get; set; }

        public int SorteoId { get; set; }

        public int PremioId { get; set; }
        public virtual PremioSorteo Premio { get; set; } = null!;

        public int ParticipanteId { get; set; }
        public virtual ParticipanteSorteo Participante { get; set; } = null!;

        public DateTime FechaResolucion { get; set; } = DateTime.UtcNow;

        public int? NumeroGanador { get; set; }
        public int? RangoDesde { get; set; }
        public int? RangoHasta { get; set; }

        [MaxLength(200)]
        public string MetodoUtilizado { get; set; } = "";

        public bool PremioEntregado { get; set; }
    }
}
