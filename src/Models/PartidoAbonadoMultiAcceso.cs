namespace ClubManager.Models
{
    /// <summary>
    /// Registra explícitamente qué abonados están autorizados para múltiples accesos.
    /// </summary>
    public class PartidoAbonadoMultiAcceso
    {
        /// <summary>
        /// One row per match and abonado; nothing shown prevents the same pair being added twice.
        /// </summary>
        public int Id { get; set; }

        public int PartidoId { get; set; }
        public virtual Partido Partido { get; set; }

        public int AbonadoId { get; set; }
        public virtual Abonado Abonado { get; set; }

        /// <summary>
        /// Stored in UTC, so it needs converting before it is shown as local time.
        /// </summary>
        public DateTime FechaAsignacion { get; set; } = DateTime.UtcNow;
    }
}
