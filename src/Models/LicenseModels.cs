/*
 * Holds a locally stored licence's terms and local check state, and decides validity from the
 * clock alone. LicensePayload is a separate plain shape for server-issued licence data.
 */
using System;
using System.Security.Cryptography;
using System.Text.Json;

namespace ClubManager.Models
{
    // Modelo de licencia para instalaciones locales
    public class LicenseInfo
    {
        public string LicenseKey { get; set; } = "";
        public string Email { get; set; } = "";

        // Validación/periodo
        public DateTime? ExpiresAtUtc { get; set; }
        public bool RequireOnlineCheck { get; set; }
        public int CheckPeriodDays { get; set; }
        public bool OfflineAllowed { get; set; }
        public int OfflineGraceDays { get; set; }

        // Vinculación/segmentación
        public bool BindToDevice { get; set; }
        public string InstallationId { get; set; } = "";
        public string DeviceId { get; set; } = "";
        public int? AllowedInstallations { get; set; }
        public int? MaxUsers { get; set; }

        // Control de estado local
        public DateTime LastValidatedUtc { get; set; }
        public DateTime NextCheckUtc { get; set; }
        
        // Token de servidor (para server-fingerprint con licencia en servidor)
        public string ServerJwt { get; set; } = "";

        /// <summary>
        /// The rules run in order. A time past ExpiresAtUtc is invalid. Without RequireOnlineCheck
        /// the licence is valid. Otherwise it is valid up to NextCheckUtc, then only within
        /// OfflineGraceDays of LastValidatedUtc, and only if offline use is allowed. For example,
        /// with validation on day 0, the next check on day 3 and 7 grace days, day 5 is valid and
        /// day 8 is not.
        /// </summary>
        public bool IsCurrentlyValid()
        {
            var now = DateTime.UtcNow;
            if (ExpiresAtUtc != null && now > ExpiresAtUtc) return false;

            if (RequireOnlineCheck)
            {
                // The bound is inclusive, so the exact NextCheckUtc instant still counts as valid.
                if (now <= NextCheckUtc) return true;  // dentro de ventana online
                if (OfflineAllowed)
                {
                    var graceEnds = LastValidatedUtc.AddDays(OfflineGraceDays);
                    return now <= graceEnds;
                }
                return false; // online requerido y sin gracia
            }
            return true;
        }
    }

    public class LicensePayload
    {
        public string ServidorFingerprint { get; set; }
        public DateTime FechaEmision { get; set; }
        public DateTime FechaCaducidad { get; set; }
        public int MaxUsuarios { get; set; }
        public string Producto { get; set; }
    }
}
