/*
 * Hashes passwords with PBKDF2-SHA256 into a self-describing string, and verifies both that format
 * and an older SHA-256 format. Verify picks the scheme from the "pbkdf2$" prefix, and IsLegacyHash
 * reports which stored values lack that prefix.
 */
using System.Security.Cryptography;
using System.Text;

namespace ClubManager.Helpers
{
    public static class PasswordHelper
    {
        private const int Iterations = 350_000;
        private const int SaltSize   = 16;
        private const int HashSize   = 32;
        private const string Prefix  = "pbkdf2$";

        /// <summary>
        /// Output has the form "pbkdf2$350000$&lt;salt&gt;$&lt;hash&gt;". The 16-byte salt encodes
        /// to 24 Base64 characters and the 32-byte hash to 44. Base64 never contains '$', so the
        /// string splits back into exactly four parts.
        /// </summary>
        public static string Hash(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(
                password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
            return $"{Prefix}{Iterations}${Convert.ToBase64String(salt)}${Convert.ToBase64String(hash)}";
        }

        public static bool Verify(string password, string storedHash)
        {
            if (string.IsNullOrEmpty(storedHash)) return false;

            if (storedHash.StartsWith(Prefix, StringComparison.Ordinal))
                return VerifyPbkdf2(password, storedHash);

            return VerifyLegacySha256(password, storedHash);
        }

        /// <summary>
        /// Null or empty strings count as neither legacy nor PBKDF2.
        /// </summary>
        public static bool IsLegacyHash(string storedHash) =>
            !string.IsNullOrEmpty(storedHash) &&
            !storedHash.StartsWith(Prefix, StringComparison.Ordinal);

        /// <summary>
        /// Takes the iteration count and the hash length from the stored string rather than from
        /// the constants, so hashes made with other counts or sizes still verify. Any parse or
        /// Base64 failure returns false instead of throwing. FixedTimeEquals compares every byte
        /// instead of stopping at the first difference.
        /// </summary>
        private static bool VerifyPbkdf2(string password, string storedHash)
        {
            try
            {
                var parts = storedHash.Split('$');
                if (parts.Length != 4) return false;
                int iter        = int.Parse(parts[1]);
                byte[] salt     = Convert.FromBase64String(parts[2]);
                byte[] expected = Convert.FromBase64String(parts[3]);
                byte[] actual   = Rfc2898DeriveBytes.Pbkdf2(
                    password, salt, iter, HashAlgorithmName.SHA256, expected.Length);
                return CryptographicOperations.FixedTimeEquals(actual, expected);
            }
            catch { return false; }
        }

        /// <summary>
        /// Legacy check: the SHA-256 of the password with a fixed suffix appended, Base64-encoded
        /// and compared ordinally with the stored text.
        /// </summary>
        private static bool VerifyLegacySha256(string password, string storedHash)
        {
            try
            {
                using var sha = SHA256.Create();
                string h = Convert.ToBase64String(
                    sha.ComputeHash(Encoding.UTF8.GetBytes(password + "salt")));
                return string.Equals(h, storedHash, StringComparison.Ordinal);
            }
            catch { return false; }
        }
    }
}
