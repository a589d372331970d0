namespace ClubManager.Models
{
    /// <summary>
    /// Result of a card print job: Exitoso when every card was sent to the printer, with the
    /// counts of cards sent and failed and the error, if any.
    /// </summary>
    public class ResultadoImpresion
    {
        public bool Exitoso { get; set; }
        public int TarjetasExitosas { get; set; }
        public int TarjetasFallidas { get; set; }
        public string Mensaje { get; set; } = "";
    }
}
