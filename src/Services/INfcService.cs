using System;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    /// <summary>
    /// Each operation returns its own result type, so callers check that result for reader and card
    /// status. The service is disposable and should be disposed once the reader is no longer
    /// needed.
    /// </summary>
    public interface INfcService : IDisposable
    {
        /// <summary>
        /// Verifica si hay un lector PC/SC disponible
        /// </summary>
        Task<NfcReaderResult> DetectReaderAsync();

        /// <summary>
        /// Intenta leer la ATR de la tarjeta insertada para confirmar presencia
        /// </summary>
        Task<NfcCardPresenceResult> IsCardPresentAsync();

        /// <summary>
        /// Escribe un string ASCII en el bloque de datos del MIFARE Classic (bloque 4)
        /// usando la clave por defecto FFFFFFFFFFFF en el sector 1.
        /// </summary>
        Task<NfcWriteResult> WriteDataAsync(string data);

        /// <summary>
        /// Lee el bloque de datos (bloque 4) y devuelve el contenido como string
        /// </summary>
        Task<NfcReadResult> ReadDataAsync();

        /// <summary>
        /// Formatea la tarjeta: borra todos los bloques de datos y restaura las claves por defecto
        /// </summary>
        Task<NfcFormatResult> FormatCardAsync();

        /// <summary>
        /// Obtiene información de la tarjeta: tipo, UID, tamaño, etc.
        /// </summary>
        Task<NfcCardInfoResult> GetCardInfoAsync();
    }
}
