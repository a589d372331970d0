/*
 * Generates random barcode strings and retries until one is not already taken, either in the
 * database or in a caller-supplied set. Each code comes from a cryptographic random source mapped
 * onto a fixed alphabet, either as 12 free characters or as "CM", the year and 8 characters. The
 * database methods check both the AbonadoGeneral and Abonado sets on every attempt. When their
 * attempts run out, the year variants fall back to a GUID-based code, while the others throw.
 */
using ClubManager.Data;
using Microsoft.EntityFrameworkCore;
using System.Security.Cryptography;

namespace ClubManager.Services
{
    public sealed class UniqueBarcodeProvider : IUniqueBarcodeProvider
    {
        private static readonly char[] Alphabet = "0123456789ABCDEFGHJKMNPQRSTUVWXYZ".ToCharArray();
        private const int CODE_LENGTH = 12;
        private const int YEAR_PREFIX_LENGTH = 4;
        private const int RANDOM_PART_LENGTH = 8;

        public int Length => 14;

        public async Task<string> GenerateUniqueAsync(ClubDbContext ctx, CancellationToken ct = default)
        {
            int attempts = 0;
            // The post-increment allows exactly 50 attempts (attempts 0 through 49) before the
            // loop exits and the exception is thrown.
            while (attempts++ < 50)
            {
                var code = GenerateCore();
                var existsGeneral = await ctx.Set<Models.AbonadoGeneral>()
                                             .AnyAsync(a => a.CodigoBarras == code, ct);
                var existsSocio = await ctx.Set<Models.Abonado>().AnyAsync(a => a.CodigoBarras == code, ct);

                if (!existsGeneral && !existsSocio)
                    return code;
            }
            throw new InvalidOperationException("No se pudo generar un código único tras múltiples intentos.");
        }

        public async Task<string> GenerateUniqueWithYearAsync(ClubDbContext ctx, int year, CancellationToken ct = default)
        {
            int attempts = 0;
            while (attempts++ < 100)
            {
                var code = GenerateCoreWithYear(year);
                var existsGeneral = await ctx.Set<Models.AbonadoGeneral>()
                                             .AnyAsync(a => a.CodigoBarras == code, ct);
                var existsSocio = await ctx.Set<Models.Abonado>().AnyAsync(a => a.CodigoBarras == code, ct);

                if (!existsGeneral && !existsSocio)
                    return code;
            }
            // Fallback improbable
            return $"CM{year}{Guid.NewGuid():N}".Substring(0, 14);
        }

        public string GenerateUniqueInMemory(HashSet<string> existing)
        {
            for (int i = 0; i < 100; i++)
            {
                var code = GenerateCore();
                if (!existing.Contains(code))
                {
                    // The new code is added to the caller's set, so successive calls with the same
                    // set never return the same code twice.
                    existing.Add(code);
                    return code;
                }
            }
            throw new InvalidOperationException("No se pudo generar un código único en memoria.");
        }

        public string GenerateUniqueInMemoryWithYear(HashSet<string> existing, int year)
        {
            for (int i = 0; i < 100; i++)
            {
                var code = GenerateCoreWithYear(year);
                if (!existing.Contains(code))
                {
                    existing.Add(code);
                    return code;
                }
            }
            // After 100 misses the result is "CM", the year and the first hex digits of a new
            // GUID, cut to 14 characters. For a four-digit year that leaves 8 hex digits, and this
            // code is neither checked against nor added to existing.
            return $"CM{year}{Guid.NewGuid():N}".Substring(0, 14);
        }

        private static string GenerateCore()
        {
            Span<byte> bytes = stackalloc byte[CODE_LENGTH];
            RandomNumberGenerator.Fill(bytes);
            Span<char> chars = stackalloc char[CODE_LENGTH];
            for (int i = 0; i < CODE_LENGTH; i++)
                chars[i] = Alphabet[bytes[i] % Alphabet.Length];
            return new string(chars);
        }

        private static string GenerateCoreWithYear(int year)
        {
            // Formato: CM + yyyy (6 chars) + aleatorio (8 chars) = 14 caracteres
            Span<byte> bytes = stackalloc byte[RANDOM_PART_LENGTH];
            RandomNumberGenerator.Fill(bytes);
            Span<char> rnd = stackalloc char[RANDOM_PART_LENGTH];
            for (int i = 0; i < RANDOM_PART_LENGTH; i++)
                rnd[i] = Alphabet[bytes[i] % Alphabet.Length];
            var random = new string(rnd);
            return $"CM{year}{random}";
        }
    }
}
