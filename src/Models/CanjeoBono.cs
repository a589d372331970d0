namespace ClubManager.Models
{
    /// <summary>
    /// One use of a voucher. The table is CanjesBono (CanjeBonoConfiguration).
    /// </summary>
    public class CanjeoBono
    {
        public int Id { get; set; }

        public int BonoId { get; set; }
        public virtual Bono Bono { get; set; } = null!;

        public DateTime FechaCanje { get; set; } = DateTime.UtcNow;
    }
}
