/*
 * Talks to MIFARE cards through the Windows PC/SC API. Every public operation runs on a pool
 * thread. Each one finds the first reader, connects to its card and disposes the connection when
 * done. It turns a missing reader or card into a result with a user message, and any exception
 * into a failed result. The PC/SC context is opened on first use, kept in _contexto and shared by
 * all operations until Dispose releases it. Tarjeta wraps one card handle and builds the command
 * APDUs; Enviar checks each response status and throws on failure, and the public methods catch
 * that.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace ClubManager.Services
{
    /// <summary>
    /// MIFARE Classic cards through the first PC/SC reader (winscard.dll, Windows), with the
    /// PC/SC part 3 commands of contactless readers (ACR122U and the like): load key, authenticate,
    /// read and update binary, get UID. The data is one ASCII string in block 4 (sector 1), read and
    /// written with the default key FFFFFFFFFFFF.
    /// </summary>
    public sealed class NfcService : INfcService
    {
        /// <summary>
        /// Block 4 is the first block of sector 1. It holds the one 16-byte value that
        /// WriteDataAsync and ReadDataAsync exchange.
        /// </summary>
        private const int BloqueDatos = 4;
        private static readonly byte[] ClavePorDefecto = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };

        /// <summary>
        /// Zero means no context is open; Contexto opens one lazily and Dispose sets it back to
        /// zero.
        /// </summary>
        private IntPtr _contexto;

        public Task<NfcReaderResult> DetectReaderAsync() => Task.Run(() =>
        {
            try
            {
                var lector = PrimerLector();
                return lector == null
                    ? new NfcReaderResult { Disponible = false, Mensaje = "No se encontró ningún lector NFC." }
                    : new NfcReaderResult { Disponible = true, NombreLector = lector, Mensaje = $"Lector: {lector}" };
            }
            catch (Exception ex)
            {
                return new NfcReaderResult { Disponible = false, Mensaje = "Error con el lector: " + ex.Message };
            }
        });

        public Task<NfcCardPresenceResult> IsCardPresentAsync() => Task.Run(() =>
        {
            try
            {
                using var tarjeta = Conectar();
                if (tarjeta == null) return new NfcCardPresenceResult { TarjetaPresente = false, Mensaje = "Acerca una tarjeta al lector." };
                var atr = tarjeta.Atr();
                return new NfcCardPresenceResult { TarjetaPresente = true, Atr = Convert.ToHexString(atr), Mensaje = "Tarjeta detectada." };
            }
            catch (Exception ex)
            {
                return new NfcCardPresenceResult { TarjetaPresente = false, Mensaje = ex.Message };
            }
        });

        public Task<NfcWriteResult> WriteDataAsync(string data) => Task.Run(() =>
        {
            // Encoding.ASCII gives one byte per character and turns non-ASCII characters into '?',
            // so the byte length equals the string length. A null string is written as an empty
            // block.
            var bytes = Encoding.ASCII.GetBytes(data ?? "");
            if (bytes.Length > 16)
                return new NfcWriteResult { Exitoso = false, Mensaje = $"El dato ocupa {bytes.Length} bytes; el bloque admite 16." };
            try
            {
                using var tarjeta = Conectar();
                if (tarjeta == null) return new NfcWriteResult { Exitoso = false, Mensaje = "No hay tarjeta en el lector." };
                // The block is always written whole: "A123" becomes its 4 bytes followed by 12
                // zero bytes.
                var bloque = new byte[16];
                bytes.CopyTo(bloque, 0);
                tarjeta.Autenticar(BloqueDatos);
                tarjeta.Escribir(BloqueDatos, bloque);
                // Reading the block back and comparing all 16 bytes confirms that the card stored
                // what was sent.
                var leido = tarjeta.Leer(BloqueDatos);
                return leido.AsSpan().SequenceEqual(bloque)
                    ? new NfcWriteResult { Exitoso = true, Mensaje = "Datos escritos y verificados." }
                    : new NfcWriteResult { Exitoso = false, Mensaje = "La verificación de la escritura no coincide." };
            }
            catch (Exception ex)
            {
                return new NfcWriteResult { Exitoso = false, Mensaje = "Error al escribir: " + ex.Message };
            }
        });

        public Task<NfcReadResult> ReadDataAsync() => Task.Run(() =>
        {
            try
            {
                using var tarjeta = Conectar();
                if (tarjeta == null) return new NfcReadResult { Exitoso = false, Mensaje = "No hay tarjeta en el lector." };
                tarjeta.Autenticar(BloqueDatos);
                // The zero padding added on write is trimmed, so the "A123" example reads back as
                // "A123".
                var datos = Encoding.ASCII.GetString(tarjeta.Leer(BloqueDatos)).TrimEnd('\0');
                return new NfcReadResult { Exitoso = true, Datos = datos, Mensaje = "Datos leídos." };
            }
            catch (Exception ex)
            {
                return new NfcReadResult { Exitoso = false, Mensaje = "Error al leer: " + ex.Message };
            }
        });

        public Task<NfcFormatResult> FormatCardAsync() => Task.Run(() =>
        {
            try
            {
                using var tarjeta = Conectar();
                if (tarjeta == null) return new NfcFormatResult { Exitoso = false, Mensaje = "No hay tarjeta en el lector." };
                // A 4096-byte card is treated as 32 sectors and any other size as 16. Every sector
                // in that range has 4 blocks.
                int sectores = tarjeta.TamañoBytes() == 4096 ? 32 : 16;
                var ceros = new byte[16];
                // The trailer is 16 bytes: the default key, four fixed bytes, then the default key
                // again.
                var trailer = ClavePorDefecto.Concat(new byte[] { 0xFF, 0x07, 0x80, 0x69 }).Concat(ClavePorDefecto).ToArray();
                // Sector 0 is not touched. For sector 1, blocks 4, 5 and 6 are zeroed and block 7
                // gets the trailer. For 16 sectors the last block written is 63.
                for (int sector = 1; sector < sectores; sector++)
                {
                    int primero = sector * 4;
                    // One authentication on the sector's first block is used for all four writes
                    // in that sector.
                    tarjeta.Autenticar(primero);
                    for (int b = primero; b < primero + 3; b++) tarjeta.Escribir(b, ceros);
                    tarjeta.Escribir(primero + 3, trailer);
                }
                return new NfcFormatResult { Exitoso = true, Mensaje = "Tarjeta formateada." };
            }
            catch (Exception ex)
            {
                return new NfcFormatResult { Exitoso = false, Mensaje = "Error al formatear: " + ex.Message };
            }
        });

        public Task<NfcCardInfoResult> GetCardInfoAsync() => Task.Run(() =>
        {
            try
            {
                using var tarjeta = Conectar();
                if (tarjeta == null) return new NfcCardInfoResult { Exitoso = false, Mensaje = "No hay tarjeta en el lector." };
                // The GET UID command; the final Le of 00 asks for the whole UID.
                var uid = tarjeta.Enviar(new byte[] { 0xFF, 0xCA, 0x00, 0x00, 0x00 });
                int tamaño = tarjeta.TamañoBytes();
                return new NfcCardInfoResult
                {
                    Exitoso = true,
                    Uid = Convert.ToHexString(uid),
                    Atr = Convert.ToHexString(tarjeta.Atr()),
                    TipoTarjeta = tamaño switch { 1024 => "MIFARE Classic 1K", 4096 => "MIFARE Classic 4K", 64 => "MIFARE Ultralight", _ => "Desconocida" },
                    TamañoBytes = tamaño,
                    Mensaje = "Tarjeta leída."
                };
            }
            catch (Exception ex)
            {
                return new NfcCardInfoResult { Exitoso = false, Mensaje = ex.Message };
            }
        });

        public void Dispose()
        {
            if (_contexto != IntPtr.Zero)
            {
                SCardReleaseContext(_contexto);
                _contexto = IntPtr.Zero;
            }
        }

        // ==================== PC/SC ====================

        private IntPtr Contexto()
        {
            // SCARD_SCOPE_USER context, opened once and then reused by every later call.
            if (_contexto == IntPtr.Zero)
                Comprobar(SCardEstablishContext(SCARD_SCOPE_USER, IntPtr.Zero, IntPtr.Zero, out _contexto), "SCardEstablishContext");
            return _contexto;
        }

        private string? PrimerLector()
        {
            int longitud = 0;
            // The first call passes no buffer and only asks for the length, in characters, of the
            // reader list.
            int rc = SCardListReaders(Contexto(), null, null, ref longitud);
            // No reader is a normal outcome that gives null, not an error.
            if (rc == SCARD_E_NO_READERS_AVAILABLE || longitud == 0) return null;
            Comprobar(rc, "SCardListReaders");
            var buffer = new char[longitud];
            Comprobar(SCardListReaders(Contexto(), null, buffer, ref longitud), "SCardListReaders");
            // The list is a multi-string: names separated by NULs and ended by a double NUL.
            // Splitting drops the empty entries, and the first name is kept.
            return new string(buffer, 0, longitud).Split('\0', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        }

        /// <summary>The card on the first reader, or null when there is no reader or no card.</summary>
        private Tarjeta? Conectar()
        {
            var lector = PrimerLector();
            if (lector == null) return null;
            // Connects in shared mode and accepts either T=0 or T=1. The protocol chosen is kept
            // because Enviar must name it in the request header.
            int rc = SCardConnect(Contexto(), lector, SCARD_SHARE_SHARED, SCARD_PROTOCOL_T0 | SCARD_PROTOCOL_T1, out var hCard, out var protocolo);
            // An absent or removed card gives null, like a missing reader. Any other nonzero code
            // throws through Comprobar.
            if (rc == SCARD_E_NO_SMARTCARD || rc == SCARD_W_REMOVED_CARD) return null;
            Comprobar(rc, "SCardConnect");
            return new Tarjeta(hCard, protocolo);
        }

        private static void Comprobar(int rc, string operacion)
        {
            // The code appears as 8 hex digits, for example 0x8010000C, in the message that the
            // public methods pass on to the user.
            if (rc != 0) throw new InvalidOperationException($"{operacion}: error PC/SC 0x{rc:X8}");
        }

        private sealed class Tarjeta : IDisposable
        {
            private readonly IntPtr _hCard;
            private readonly uint _protocolo;

            public Tarjeta(IntPtr hCard, uint protocolo) { _hCard = hCard; _protocolo = protocolo; }

            public byte[] Atr()
            {
                // The reader name is not requested (length 0). The ATR buffer holds up to 36
                // bytes, and lenAtr comes back as the length actually used.
                int lenLector = 0, lenAtr = 36;
                var atr = new byte[36];
                Comprobar(SCardStatus(_hCard, IntPtr.Zero, ref lenLector, out _, out _, atr, ref lenAtr), "SCardStatus");
                return atr.Take(lenAtr).ToArray();
            }

            /// <summary>Card size from the PC/SC part 3 ATR (card name bytes 13-14).</summary>
            public int TamañoBytes()
            {
                var atr = Atr();
                // An ATR shorter than 15 bytes has no bytes 13 and 14 to look at, so the size is
                // unknown (0).
                if (atr.Length < 15) return 0;
                return (atr[13], atr[14]) switch { (0x00, 0x01) => 1024, (0x00, 0x02) => 4096, (0x00, 0x03) => 64, _ => 0 };
            }

            public void Autenticar(int bloque)
            {
                // Loads the default key into the reader; the last 0x00 in the next command names
                // the key slot used to authenticate the given block.
                Enviar(new byte[] { 0xFF, 0x82, 0x00, 0x00, 0x06 }.Concat(ClavePorDefecto).ToArray());
                Enviar(new byte[] { 0xFF, 0x86, 0x00, 0x00, 0x05, 0x01, 0x00, (byte)bloque, 0x60, 0x00 });
            }

            /// <summary>
            /// Reads 16 bytes (Le 0x10) from the given block. The status bytes are stripped by
            /// Enviar.
            /// </summary>
            public byte[] Leer(int bloque) => Enviar(new byte[] { 0xFF, 0xB0, 0x00, (byte)bloque, 0x10 });

            /// <summary>
            /// The caller must pass exactly 16 bytes, since Lc is fixed at 0x10.
            /// </summary>
            public void Escribir(int bloque, byte[] datos) =>
                Enviar(new byte[] { 0xFF, 0xD6, 0x00, (byte)bloque, 0x10 }.Concat(datos).ToArray());

            /// <summary>Sends an APDU and returns its data; a status other than 90 00 throws.</summary>
            public byte[] Enviar(byte[] apdu)
            {
                var pci = new SCARD_IO_REQUEST { dwProtocol = _protocolo, cbPciLength = (uint)Marshal.SizeOf<SCARD_IO_REQUEST>() };
                // 258 bytes holds the largest short response: 256 data bytes plus the two status
                // bytes.
                var respuesta = new byte[258];
                int longitud = respuesta.Length;
                Comprobar(SCardTransmit(_hCard, ref pci, apdu, apdu.Length, IntPtr.Zero, respuesta, ref longitud), "SCardTransmit");
                // A successful response ends in 90 00. Anything else, or fewer than two bytes,
                // throws with the status shown in hex.
                if (longitud < 2 || respuesta[longitud - 2] != 0x90 || respuesta[longitud - 1] != 0x00)
                    throw new InvalidOperationException(longitud >= 2
                        ? $"La tarjeta respondió {respuesta[longitud - 2]:X2} {respuesta[longitud - 1]:X2}"
                        : "Respuesta vacía de la tarjeta");
                return respuesta.Take(longitud - 2).ToArray();
            }

            /// <summary>
            /// Leaves the card powered and in place when disconnecting.
            /// </summary>
            public void Dispose() => SCardDisconnect(_hCard, SCARD_LEAVE_CARD);
        }

        private const uint SCARD_SCOPE_USER = 0;
        private const uint SCARD_SHARE_SHARED = 2;
        private const uint SCARD_PROTOCOL_T0 = 1;
        private const uint SCARD_PROTOCOL_T1 = 2;
        private const uint SCARD_LEAVE_CARD = 0;
        private const int SCARD_E_NO_SMARTCARD = unchecked((int)0x8010000C);
        private const int SCARD_W_REMOVED_CARD = unchecked((int)0x80100069);
        private const int SCARD_E_NO_READERS_AVAILABLE = unchecked((int)0x8010002E);

        [StructLayout(LayoutKind.Sequential)]
        private struct SCARD_IO_REQUEST
        {
            public uint dwProtocol;
            public uint cbPciLength;
        }

        [DllImport("winscard.dll")]
        private static extern int SCardEstablishContext(uint dwScope, IntPtr pvReserved1, IntPtr pvReserved2, out IntPtr phContext);

        [DllImport("winscard.dll")]
        private static extern int SCardReleaseContext(IntPtr hContext);

        [DllImport("winscard.dll", EntryPoint = "SCardListReadersW", CharSet = CharSet.Unicode)]
        private static extern int SCardListReaders(IntPtr hContext, string? mszGroups, char[]? mszReaders, ref int pcchReaders);

        [DllImport("winscard.dll", EntryPoint = "SCardConnectW", CharSet = CharSet.Unicode)]
        private static extern int SCardConnect(IntPtr hContext, string szReader, uint dwShareMode, uint dwPreferredProtocols, out IntPtr phCard, out uint pdwActiveProtocol);

        [DllImport("winscard.dll")]
        private static extern int SCardDisconnect(IntPtr hCard, uint dwDisposition);

        [DllImport("winscard.dll")]
        private static extern int SCardTransmit(IntPtr hCard, ref SCARD_IO_REQUEST pioSendPci, byte[] pbSendBuffer, int cbSendLength, IntPtr pioRecvPci, byte[] pbRecvBuffer, ref int pcbRecvLength);

        [DllImport("winscard.dll", EntryPoint = "SCardStatusW", CharSet = CharSet.Unicode)]
        private static extern int SCardStatus(IntPtr hCard, IntPtr szReaderName, ref int pcchReaderLen, out uint pdwState, out uint pdwProtocol, byte[] pbAtr, ref int pcbAtrLen);
    }
}
