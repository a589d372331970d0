/*
 * Keeps the club's activation data (TenantLocalInfo) in %AppData%\ClubManager\tenant.bin as
 * DPAPI-encrypted JSON for the current Windows user. Save serialises and encrypts, and Load
 * decrypts and deserialises. When only an older plain tenant.json exists, Load reads it, rewrites
 * it through Save and deletes it. HasActivation and Clear look only at the encrypted file.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace ClubManager.Helpers
{
    public static class TenantInfoHelper
    {
        private const string FolderName = "ClubManager";
        private const string FileName   = "tenant.bin";

        private static string GetFilePath()
        {
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                FolderName);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, FileName);
        }

        public static void Save(TenantLocalInfo info)
        {
            string json      = JsonSerializer.Serialize(info);
            byte[] encrypted = ProtectedData.Protect(
                Encoding.UTF8.GetBytes(json), null,
                DataProtectionScope.CurrentUser);
            // The encrypted file is written before the legacy file is removed, so if writing
            // fails, any tenant.json is left in place.
            File.WriteAllBytes(GetFilePath(), encrypted);

            // Migración: borrar tenant.json si existe
            string oldPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                FolderName, "tenant.json");
            if (File.Exists(oldPath)) File.Delete(oldPath);
        }

        public static TenantLocalInfo? Load()
        {
            string path = GetFilePath();
            // The migration branch runs only when tenant.bin is absent, so an existing tenant.bin
            // always takes precedence over a leftover tenant.json.
            if (!File.Exists(path))
            {
                // Migración desde tenant.json
                string oldPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    FolderName, "tenant.json");
                if (File.Exists(oldPath))
                {
                    var legacy = JsonSerializer.Deserialize<TenantLocalInfo>(File.ReadAllText(oldPath));
                    // Save has already removed tenant.json, so the Delete that follows usually
                    // finds nothing, and File.Delete does not throw for a missing path. A file
                    // holding JSON null is deleted without being saved, and null is returned.
                    if (legacy != null) Save(legacy);
                    File.Delete(oldPath);
                    return legacy;
                }
                return null;
            }

            byte[] encrypted = File.ReadAllBytes(path);
            // Throws CryptographicException when the file belongs to another Windows user or is
            // damaged; the exception reaches the caller.
            byte[] decrypted = ProtectedData.Unprotect(encrypted, null,
                DataProtectionScope.CurrentUser);
            return JsonSerializer.Deserialize<TenantLocalInfo>(Encoding.UTF8.GetString(decrypted));
        }

        /// <summary>
        /// A legacy tenant.json alone does not count until Load has migrated it.
        /// </summary>
        public static bool HasActivation() => File.Exists(GetFilePath());

        public static void Clear()
        {
            string path = GetFilePath();
            if (File.Exists(path)) File.Delete(path);
        }
    }

    /// <summary>
    /// Settings persisted by TenantInfoHelper. Properties missing from the stored JSON keep these
    /// initializer defaults, because System.Text.Json assigns only the properties present in the
    /// input.
    /// </summary>
    public class TenantLocalInfo
    {
        public string   Slug         { get; set; } = "";
        public string   ClubName     { get; set; } = "";
        public string   ApiKey       { get; set; } = "";
        public string   ApiUrl       { get; set; } = "";
        public string   Dominio      { get; set; } = "";
        /// <summary>
        /// Defaults to the moment of construction, so a stored file without this field reports the
        /// time it was loaded.
        /// </summary>
        public DateTime ActivatedAt  { get; set; } = DateTime.UtcNow;

        // Límites del plan
        public string   Plan           { get; set; } = "starter";
        /// <summary>
        /// With no stored values, the plan limits come out as 300 and 2, alongside the "starter"
        /// plan name.
        /// </summary>
        public int      MaxAbonados    { get; set; } = 300;
        public int      MaxUsuariosWpf { get; set; } = 2;
        public string   EmailContacto  { get; set; } = "";
    }
}
