/*
 * Stores one connection string per Windows user in %AppData%\ClubManager\conn.bin, encrypted with
 * DPAPI under the CurrentUser scope so that only the same Windows account can decrypt it. Each
 * call resolves the path again and creates the folder if it is missing. Saving overwrites any
 * earlier file.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ClubManager.Helpers
{
    public static class ConnectionFileHelper
    {
        private const string FolderName = "ClubManager";
        private const string FileName = "conn.bin";

        private static string GetFilePath()
        {
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                FolderName);
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, FileName);
        }

        public static void SaveConnectionString(string connectionString)
        {
            string path = GetFilePath();
            // No optional entropy is passed, so the user's DPAPI key alone protects the bytes.
            byte[] encrypted = ProtectedData.Protect(
                Encoding.UTF8.GetBytes(connectionString), null, DataProtectionScope.CurrentUser);
            File.WriteAllBytes(path, encrypted);
        }

        /// <summary>
        /// Checks only that the file exists, not that it can still be decrypted.
        /// </summary>
        public static bool HasConnectionString()
        {
            return File.Exists(GetFilePath());
        }

        public static string? LoadConnectionString()
        {
            string path = GetFilePath();
            if (!File.Exists(path)) return null;
            byte[] encrypted = File.ReadAllBytes(path);
            // Unprotect throws CryptographicException when the file was written by another Windows
            // user or is damaged; nothing here catches it, so callers see the exception.
            byte[] decrypted = ProtectedData.Unprotect(encrypted, null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(decrypted);
        }

        public static void Clear()
        {
            string path = GetFilePath();
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
