/*
 * Holds the club's print settings for three kinds of output: cards, listings and tickets. Each
 * group has its own printer or paper, orientation, colour and preview choices, and the class adds
 * font sizes and listing margins with defaults. The two static properties supply fixed paper-size
 * and quality choices for selection lists, and each item pairs a stored Value with a Display
 * label.
 */
namespace ClubManager.Models
{
    public class OpcionesImpresionClub
    {
        // Impresora predeterminada del sistema
        public string ImpresoraPredeterminada { get; set; }

        // === TARJETAS ===
        public string TamañoPapelTarjetas { get; set; }
        public string OrientacionTarjetas { get; set; }
        /// <summary>
        /// This is an int with no initializer, so it reads 0 until set, while CalidadesDisponibles
        /// only offers values from 96 to 1200.
        /// </summary>
        public int CalidadTarjetas { get; set; }
        public bool ImpresionColorTarjetas { get; set; }
        /// <summary>
        /// It starts at 0 when not set, as do the two spacing values below, which carry no unit in
        /// this class.
        /// </summary>
        public int TarjetasPorPagina { get; set; }
        public double EspaciadoHorizontalTarjetas { get; set; }
        public double EspaciadoVerticalTarjetas { get; set; }
        public bool MarcarComoImpresoAutomaticamente { get; set; }
        public bool MostrarVistaPreviaTarjetas { get; set; }
        public bool GuardarCopiaDigitalTarjetas { get; set; }
        public string RutaCopiasDigitalesTarjetas { get; set; }

        // === LISTADOS ===
        public string ImpresoraListados { get; set; }
        public string TamañoPapelListados { get; set; }
        public string OrientacionListados { get; set; }
        public bool MostrarVistaPreviaListados { get; set; }
        public bool ImpresionColorListados { get; set; }
        public bool IncluirEstadisticasListados { get; set; }

        // === ENTRADAS ===
        public string ImpresoraEntradas { get; set; }
        public string TamañoPapelEntradas { get; set; }
        /// <summary>
        /// Ticket resolution is kept apart from CalidadTarjetas, so changing one does not affect
        /// the other.
        /// </summary>
        public int DpiEntradas { get; set; }
        public string OrientacionEntradas { get; set; }
        public bool ImpresionColorEntradas { get; set; }
        public bool MostrarVistaPreviaEntradas { get; set; }

        // === LISTAS (no se guardan, se cargan) ===
        public List<string> ImpresorasDisponibles { get; set; } = new List<string>();

        // Tamaños de fuente para impresión
        public double TamañoFuenteTexto { get; set; } = 10;
        public double TamañoFuenteTabla { get; set; } = 9;
        public double TamañoFuenteEncabezado { get; set; } = 12;

        // Márgenes de impresión
        public double MargenIzquierdoListados { get; set; } = 40;
        /// <summary>
        /// All four margins default to 40 and are plain doubles whose unit is not fixed here; only
        /// listings have margin settings in this class.
        /// </summary>
        public double MargenSuperiorListados { get; set; } = 40;
        public double MargenDerechoListados { get; set; } = 40;
        public double MargenInferiorListados { get; set; } = 40;

        // Listas para los ComboBox
        public static List<TamañoPapelItem> TamañosPapelDisponibles =>
            new List<TamañoPapelItem>
            {
                new TamañoPapelItem { Value = "A4", Display = "A4 (210 x 297 mm)", Ancho = 210, Alto = 297 },
                new TamañoPapelItem { Value = "A5", Display = "A5 (148 x 210 mm)", Ancho = 148, Alto = 210 },
                new TamañoPapelItem { Value = "A6", Display = "A6 (105 x 148 mm)", Ancho = 105, Alto = 148 },
                new TamañoPapelItem { Value = "Carta", Display = "Carta (216 x 279 mm)", Ancho = 216, Alto = 279 },
                new TamañoPapelItem { Value = "Tarjeta", Display = "Tarjeta (85 x 54 mm)", Ancho = 85, Alto = 54 },
                new TamañoPapelItem { Value = "Oficio", Display = "Oficio (216 x 340 mm)", Ancho = 216, Alto = 340 }
            };

        /// <summary>
        /// Like TamañosPapelDisponibles, where Ancho and Alto repeat the millimetre sizes shown in
        /// Display, this property is expression-bodied, so every read builds a fresh list and
        /// changes made to a returned list are lost on the next read. Value is the DPI number and
        /// Display its label, e.g. 300 shows as "300 DPI (Media)".
        /// </summary>
        public static List<CalidadImpresionItem> CalidadesDisponibles =>
            new List<CalidadImpresionItem>
            {
                new CalidadImpresionItem { Value = 96, Display = "96 DPI (Baja)" },
                new CalidadImpresionItem { Value = 150, Display = "150 DPI (Baja-Media)" },
                new CalidadImpresionItem { Value = 300, Display = "300 DPI (Media)" },
                new CalidadImpresionItem { Value = 600, Display = "600 DPI (Alta)" },
                new CalidadImpresionItem { Value = 1200, Display = "1200 DPI (Muy Alta)" }
            };
    }
}
