/*
 * Plain result objects for the NFC operations. Each has a flag for success or presence and a
 * Mensaje string that the service fills with text to show the user, including the text of any
 * caught exception.
 */
namespace ClubManager.Services
{
    /// <summary>Results of the INfcService operations: success, what was found, and a message for the user.</summary>
    public class NfcReaderResult
    {
        public bool Disponible { get; set; }
        public string? NombreLector { get; set; }
        public string Mensaje { get; set; } = "";
    }

    public class NfcCardPresenceResult
    {
        public bool TarjetaPresente { get; set; }
        /// <summary>
        /// The ATR is held as an uppercase hex string.
        /// </summary>
        public string? Atr { get; set; }
        public string Mensaje { get; set; } = "";
    }

    public class NfcWriteResult
    {
        public bool Exitoso { get; set; }
        public string Mensaje { get; set; } = "";
    }

    public class NfcReadResult
    {
        public bool Exitoso { get; set; }
        public string? Datos { get; set; }
        public string Mensaje { get; set; } = "";
    }

    public class NfcFormatResult
    {
        public bool Exitoso { get; set; }
        public string Mensaje { get; set; } = "";
    }

    public class NfcCardInfoResult
    {
        public bool Exitoso { get; set; }
        public string? Uid { get; set; }
        public string? Atr { get; set; }
        public string? TipoTarjeta { get; set; }
        /// <summary>
        /// Holds 0 when the ATR does not give a known card size.
        /// </summary>
        public int TamañoBytes { get; set; }
        public string Mensaje { get; set; } = "";
    }
}
