namespace ClubManager.Models
{
    /// <summary>
    /// A single issued ticket. Usada and Impreso are independent, so a ticket can be used without
    /// ever being printed.
    /// </summary>
    public class Entrada
    {
        public int Id { get; set; }
        public int TipoEntradaId { get; set; }
        public virtual TipoEntrada TipoEntrada { get; set; }
        public string CodigoBarras { get; set; } // Útil si usas QRs o Códigos de Barras reales
        public bool Usada { get; set; }
        public bool Impreso { get; set; }
    }
}
