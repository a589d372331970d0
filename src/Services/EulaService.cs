/*
 * Tracks whether the user has accepted the current license text. The text comes from an EULA.txt
 * file in a ClubManager folder under the user's Documents if that file exists, otherwise from an
 * embedded resource, otherwise from a built-in fallback message. Acceptance is saved as a JSON
 * record holding the version constant and a SHA-256 hex hash of the text. NeedsAcceptance and
 * GetCurrentEulaInfo reload the text, rehash it and compare both values, so a change to either the
 * version or the text asks for acceptance again. EnsureExternalCopy seeds the external file from
 * the embedded text, and from then on that file takes precedence.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ClubManager.Services
{
    public static class EulaService
    {
        /// <summary>
        /// Stored in each acceptance record, so changing this value alone makes every existing
        /// record stale.
        /// </summary>
        public const string CurrentVersion = "1.0.0";

        // *** CAMBIAR A true PARA VOLCAR DIAGNÓSTICOS ***
        private const bool EnableDiagnostics = false;

        /// <summary>
        /// Recomputed on every access; every file the service reads or writes lives in this folder.
        /// </summary>
        private static string BaseDir =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ClubManager");

        private static string AcceptanceJsonPath => Path.Combine(BaseDir, ".eula.accepted.json");
        private static string ExternalEulaPath   => Path.Combine(BaseDir, "EULA.txt");
        private static string DiagnosticsPath    => Path.Combine(BaseDir, "EULA_diagnostics.txt");
        private const string EmbeddedResourceName = "ClubManager.Legal.EULA.txt";

        /// <summary>
        /// Any exception while loading the text or the record counts as not accepted, so failures
        /// lead to showing the license again. A missing record, a different version or a different
        /// hash each return true.
        /// </summary>
        public static bool NeedsAcceptance()
        {
            try
            {
                var text = LoadEulaText();
                var hash = ComputeSha256(text);
                var info = LoadAcceptanceInfo();
                if (info == null) return true;
                if (info.Version != CurrentVersion) return true;
                if (info.Hash != hash) return true;
                return false;
            }
            catch { return true; }
        }

        /// <summary>
        /// Hashes the text exactly as LoadEulaText returns it now, so the record matches only that
        /// source; if the external file appears or changes later, the hash no longer matches.
        /// Errors while writing reach the caller.
        /// </summary>
        public static void AcceptCurrentEula()
        {
            Directory.CreateDirectory(BaseDir);
            var text = LoadEulaText();
            var hash = ComputeSha256(text);

            var record = new EulaAcceptanceInfo
            {
                Version = CurrentVersion,
                Hash = hash,
                AcceptedUtc = DateTime.UtcNow
            };

            var json = JsonSerializer.Serialize(record, new JsonSerializerOptions { WriteIndented = true });
            // Written as UTF-8 without a BOM, and any earlier record is overwritten.
            File.WriteAllText(AcceptanceJsonPath, json, new UTF8Encoding(false));
        }

        /// <summary>
        /// Unlike NeedsAcceptance this has no catch, so an error reading the external file reaches
        /// the caller. AcceptedUtc comes from whatever record was read, even a stale one, and is
        /// null only when no record could be read.
        /// </summary>
        public static (string Version, bool IsAccepted, DateTime? AcceptedUtc) GetCurrentEulaInfo()
        {
            var info = LoadAcceptanceInfo();
            var text = LoadEulaText();
            var hash = ComputeSha256(text);
            bool accepted = info != null && info.Version == CurrentVersion && info.Hash == hash;

            return (CurrentVersion, accepted, info?.AcceptedUtc);
        }

        public static string LoadEulaText()
        {
            string content;
            // An existing external file always wins, even if it is empty; the fallback only
            // replaces a blank embedded resource.
            if (File.Exists(ExternalEulaPath))
            {
                content = ReadWithEncodingDetection(ExternalEulaPath);
            }
            else
            {
                content = LoadEmbeddedEula();
                if (string.IsNullOrWhiteSpace(content))
                    content = GetFallbackEula();
            }

            return content;
        }

        public static void EnsureExternalCopy()
        {
            try
            {
                // Never overwrites an existing copy, so local edits to it are kept; every error is
                // swallowed.
                if (File.Exists(ExternalEulaPath)) return;
                Directory.CreateDirectory(BaseDir);
                var embedded = LoadEmbeddedEula();
                if (string.IsNullOrWhiteSpace(embedded))
                    embedded = GetFallbackEula();
                File.WriteAllText(ExternalEulaPath, embedded, new UTF8Encoding(false));
            }
            catch { }
        }

        private static string ReadWithEncodingDetection(string path)
        {
            var raw = File.ReadAllBytes(path);
            // Decoding is tried in order: BOM, then a strict UTF-8 check, then code page 1252,
            // then Latin-1 if 1252 cannot be obtained.
            if (HasUtf8Bom(raw))
            {
                // Encoding.UTF8.GetString keeps the BOM as a leading U+FEFF character, which then
                // becomes part of the hashed text.
                return Encoding.UTF8.GetString(raw);
            }
            if (IsValidUtf8(raw))
            {
                return Encoding.UTF8.GetString(raw);
            }
            try
            {
                var win = Encoding.GetEncoding(1252);
                return win.GetString(raw);
            }
            catch
            {
                return Encoding.Latin1.GetString(raw);
            }
        }

        private static bool HasUtf8Bom(byte[] b)
            => b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF;

        /// <summary>
        /// Strict check that rejects stray continuation bytes, lead bytes 0xF8 and above, truncated
        /// sequences, overlong forms and code points above U+10FFFF.
        /// </summary>
        private static bool IsValidUtf8(byte[] bytes)
        {
            int i = 0;
            while (i < bytes.Length)
            {
                byte b = bytes[i];
                if (b <= 0x7F) { i++; continue; }
                // The lead byte's high bits give the length: 110xxxxx means 2, 1110xxxx means 3,
                // 11110xxx means 4, and a continuation byte 10xxxxxx in lead position gives 0.
                int bytesExpected = (b & 0xE0) == 0xC0 ? 2 :
                                    (b & 0xF0) == 0xE0 ? 3 :
                                    (b & 0xF8) == 0xF0 ? 4 : 0;
                if (bytesExpected == 0 || i + bytesExpected > bytes.Length) return false;
                for (int k = 1; k < bytesExpected; k++)
                {
                    if ((bytes[i + k] & 0xC0) != 0x80) return false;
                }
                // Lead bytes 0xC0 and 0xC1 encode values below 0x80 and are overlong; for "é" as
                // C3 A9, 0xC3 & 0x1E is 0x02, so it passes.
                if (bytesExpected == 2 && (b & 0x1E) == 0) return false;
                if (bytesExpected == 3)
                {
                    int cp = ((bytes[i] & 0x0F) << 12) |
                             ((bytes[i + 1] & 0x3F) << 6) |
                             (bytes[i + 2] & 0x3F);
                    // For example, E0 80 80 gives cp 0, an overlong form, so it is rejected.
                    if (cp < 0x800) return false;
                }
                if (bytesExpected == 4)
                {
                    int cp = ((bytes[i] & 0x07) << 18) |
                             ((bytes[i + 1] & 0x3F) << 12) |
                             ((bytes[i + 2] & 0x3F) << 6) |
                             (bytes[i + 3] & 0x3F);
                    // For example, F4 90 80 80 gives cp 0x110000, beyond the Unicode range, so it
                    // fails.
                    if (cp < 0x10000 || cp > 0x10FFFF) return false;
                }
                i += bytesExpected;
            }
            return true;
        }

        private static string LoadEmbeddedEula()
        {
            try
            {
                // A missing resource yields an empty string, which callers replace with the
                // fallback text.
                using var s = typeof(EulaService).Assembly.GetManifestResourceStream(EmbeddedResourceName);
                if (s == null) return string.Empty;
                // BOM detection is on, so a BOM in the resource does not end up in the returned
                // text.
                using var sr = new StreamReader(s, Encoding.UTF8, true);
                return sr.ReadToEnd();
            }
            catch { return string.Empty; }
        }

        private static EulaAcceptanceInfo? LoadAcceptanceInfo()
        {
            try
            {
                if (!File.Exists(AcceptanceJsonPath)) return null;
                var json = File.ReadAllText(AcceptanceJsonPath, Encoding.UTF8);
                // An unreadable or malformed file yields null, which counts as not accepted; a
                // record without Version or Hash deserializes with nulls that never match.
                return JsonSerializer.Deserialize<EulaAcceptanceInfo>(json);
            }
            catch { return null; }
        }

        private static string ComputeSha256(string content)
        {
            using var sha = SHA256.Create();
            var bytes = sha.ComputeHash(Encoding.UTF8.GetBytes(content));
            // Gives 64 uppercase hex characters, compared by exact string equality.
            return Convert.ToHexString(bytes);
        }

        private static string GetFallbackEula() =>
            "CLUBMANAGER – EULA (FALLO DE CARGA)\r\nNo se pudo cargar el archivo de licencia.\r\nContacte con el administrador.";

        /// <summary>
        /// Writes the text length, its hash and a hex dump of up to the first 200 raw bytes of the
        /// external file, 16 bytes per line; with no external file the dump is empty.
        /// </summary>
        private static void DumpDiagnostics(string content)
        {
            try
            {
                Directory.CreateDirectory(BaseDir);
                var raw = File.Exists(ExternalEulaPath) ? File.ReadAllBytes(ExternalEulaPath) : Array.Empty<byte>();
                var sb = new StringBuilder();
                sb.AppendLine("=== EULA DIAGNOSTICS ===");
                sb.AppendLine($"Fecha: {DateTime.UtcNow:O}");
                sb.AppendLine($"Longitud texto: {content.Length}");
                sb.AppendLine($"SHA256 texto: {ComputeSha256(content)}");
                sb.AppendLine("Hex primeros 200 bytes:");
                for (int i = 0; i < Math.Min(raw.Length, 200); i++)
                {
                    sb.Append(raw[i].ToString("X2")).Append(i % 16 == 15 ? Environment.NewLine : " ");
                }
                File.WriteAllText(DiagnosticsPath, sb.ToString(), new UTF8Encoding(false));
            }
            catch { }
        }

        /// <summary>
        /// Shape of the JSON record; property names are serialized exactly as declared.
        /// </summary>
        private class EulaAcceptanceInfo
        {
            public string? Version { get; set; }
            public string? Hash { get; set; }
            public DateTime AcceptedUtc { get; set; }
        }
    }
}
