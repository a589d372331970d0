namespace ClubManager.Models
{
    /// <summary>
    /// Tamaño de papel para los ComboBox de OpcionesImpresionClub. Ancho y Alto en milímetros.
    /// </summary>
    public class TamañoPapelItem
    {
        public string Value { get; set; } = "";
        public string Display { get; set; } = "";
        public double Ancho { get; set; }
        public double Alto { get; set; }
    }

    /// <summary>
    /// Calidad de impresión para los ComboBox de OpcionesImpresionClub; Value son los DPI.
    /// </summary>
    public class CalidadImpresionItem
    {
        public int Value { get; set; }
        public string Display { get; set; } = "";
    }
}
