/*
 * Loads or creates two identifiers stored in %AppData%\ClubManager\install.json: a random
 * InstallationId per installation and a DeviceId derived from the Windows machine GUID.
 * EnsureInitialized must run before the static properties are read; until then both are empty
 * strings. An existing file keeps its stored values, and only missing ones are generated and
 * written back.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.Win32;

namespace ClubManager.Helpers
{
    public static class InstallationIdProvider
    {
        public static string InstallationId { get; private set; } = "";
        public static string DeviceId { get; private set; } = "";

        private const string FolderName = "ClubManager";
        private const string FileName = "install.json";

        /// <summary>
        /// JSON shape of install.json. CreatedUtc is set only when the file is first created.
        /// </summary>
        private class InstallData
        {
            public string InstallationId { get; set; } = "";
            public string DeviceId { get; set; } = "";
            public DateTime CreatedUtc { get; set; }
        }

        public static void EnsureInitialized()
        {
            string folder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), FolderName);
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, FileName);

            if (File.Exists(path))
            {
                // A file containing JSON null becomes an empty InstallData, so both ids are
                // regenerated. Malformed JSON throws from Deserialize, and the exception is not
                // caught.
                var data = JsonSerializer.Deserialize<InstallData>(File.ReadAllText(path))
                           ?? new InstallData();
                // Si faltan campos nuevos (upgrade), regenerar y guardar
                InstallationId = string.IsNullOrWhiteSpace(data.InstallationId)
                    ? Guid.NewGuid().ToString() : data.InstallationId;
                DeviceId = string.IsNullOrWhiteSpace(data.DeviceId)
                    ? ComputeDeviceId() : data.DeviceId;
                // The same data object is written back, so the original CreatedUtc survives the
                // rewrite.
                if (string.IsNullOrWhiteSpace(data.InstallationId) ||
                    string.IsNullOrWhiteSpace(data.DeviceId))
                {
                    data.InstallationId = InstallationId;
                    data.DeviceId = DeviceId;
                    File.WriteAllText(path, JsonSerializer.Serialize(data));
                }
            }
            else
            {
                InstallationId = Guid.NewGuid().ToString();
                DeviceId = ComputeDeviceId();
                var data = new InstallData
                {
                    InstallationId = InstallationId,
                    DeviceId       = DeviceId,
                    CreatedUtc     = DateTime.UtcNow
                };
                File.WriteAllText(path, JsonSerializer.Serialize(data));
            }
        }

        /// <summary>
        /// Returns the SHA-256 of the MachineGuid registry value as 64 uppercase hex characters, so
        /// the raw machine GUID is not what gets stored. If the value is absent, a random GUID is
        /// hashed instead. If reading the registry throws, an unhashed random GUID in its
        /// 32-character "N" form is returned. In both fallbacks the value differs on each
        /// computation and stays stable only because EnsureInitialized persists it.
        /// </summary>
        private static string ComputeDeviceId()
        {
            try
            {
                using var key = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Cryptography");
                string? machineGuid = key?.GetValue("MachineGuid")?.ToString();
                if (machineGuid == null) machineGuid = Guid.NewGuid().ToString();
                using var sha = SHA256.Create();
                return Convert.ToHexString(sha.ComputeHash(
                           Encoding.UTF8.GetBytes(machineGuid)));
            }
            catch
            {
                return Guid.NewGuid().ToString("N");
            }
        }
    }
}
