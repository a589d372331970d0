namespace ClubManager.Models
{
    /// <summary>
    /// Settings of one card print job, filled from the club's OpcionesImpresion (the card printer,
    /// paper, colour, DPI, copies, dialog, digital copy and card orientation).
    /// </summary>
    public class ConfiguracionImpresionEspecifica
    {
        public string? NombreImpresora { get; set; }
        public string? TamañoPapel { get; set; }
        public bool ImpresionColor { get; set; } = true;
        /// <summary>DPI (OpcionesImpresionClub.CalidadesDisponibles).</summary>
        public int Calidad { get; set; } = 300;
        public int Copias { get; set; } = 1;
        public bool MostrarDialogoImpresion { get; set; }
        public bool GuardarCopia { get; set; }
        public string? RutaCopia { get; set; }
        /// <summary>"Vertical" or "Horizontal".</summary>
        public string OrientacionTarjetas { get; set; } = "Vertical";
    }
}
