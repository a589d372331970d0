/*
 * Tests password hashing, barcode generation and computed model rules. The password tests cover
 * the current PBKDF2 format and the older SHA-256 format. The barcode tests cover in-memory codes
 * and database-checked codes. The model tests trace renewal prices, voucher use counts, the budget
 * execution colour and licence validity windows with fixed numbers.
 */
using System.Security.Cryptography;
using System.Text;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.Tests
{
    public class PasswordHelperTests
    {
        [Fact]
        public void CurrentHash_VerifiesOnlyItsPassword()
        {
            var hash = PasswordHelper.Hash("Clave-2026");
            Assert.StartsWith("pbkdf2$350000$", hash);
            Assert.True(PasswordHelper.Verify("Clave-2026", hash));
            Assert.False(PasswordHelper.Verify("clave-2026", hash));
            Assert.False(PasswordHelper.IsLegacyHash(hash));
            // A malformed hash and an empty hash return false rather than throwing.
            Assert.False(PasswordHelper.Verify("Clave-2026", "pbkdf2$roto"));
            Assert.False(PasswordHelper.Verify("Clave-2026", ""));
        }

        [Fact]
        public void LegacyHash_VerifiesAndIsReportedForRehash()
        {
            // This builds an older-style hash: Base64 of SHA-256 over the password followed by the
            // literal "salt".
            var legacy = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes("antigua" + "salt")));
            Assert.True(PasswordHelper.Verify("antigua", legacy));
            Assert.False(PasswordHelper.Verify("otra", legacy));
            Assert.True(PasswordHelper.IsLegacyHash(legacy));
        }
    }

    [Collection("db")]
    public class UniqueBarcodeProviderTests
    {
        private readonly DatabaseFixture _db;
        private readonly UniqueBarcodeProvider _provider = new();

        public UniqueBarcodeProviderTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void InMemoryCodes_HaveTheirFormatAndJoinTheSet()
        {
            var existentes = new HashSet<string>();
            var codigo = _provider.GenerateUniqueInMemory(existentes);
            Assert.Equal(12, codigo.Length);
            // Generated codes contain none of the letters I, L or O.
            Assert.DoesNotContain(codigo, c => "ILO".Contains(c));
            Assert.Contains(codigo, existentes);

            var conAño = _provider.GenerateUniqueInMemoryWithYear(existentes, 2025);
            // CM plus the four-digit year plus eight characters gives 14, which must equal the
            // provider's Length.
            Assert.Matches("^CM2025[A-Z0-9]{8}$", conAño);
            Assert.Equal(_provider.Length, conAño.Length);
        }

        [Fact]
        public async Task DatabaseCode_AvoidsTheCodesOfMembers()
        {
            using var ctx = _db.CreateContext();
            var codigo = await _provider.GenerateUniqueWithYearAsync(ctx, 2026);
            Assert.StartsWith("CM2026", codigo);
            Assert.False(ctx.Abonados.Any(a => a.CodigoBarras == codigo));
        }
    }

    public class ModelRulesTests
    {
        [Fact]
        public void TipoAbono_RenewalPrice_FollowsItsDiscountKind()
        {
            var tipo = new TipoAbono { Precio = 120m, TieneDescuentoRenovacion = true, TipoDescuentoRenovacion = "Porcentaje", PorcentajeDescuentoRenovacion = 25m };
            // With a 25% discount, 120 × 0.75 = 90.
            Assert.Equal(90.00m, tipo.PrecioEfectivoRenovacion);
            tipo.TipoDescuentoRenovacion = "PrecioFijo";
            // A fixed-price kind with no PrecioRenovacion set falls back to the full 120.
            Assert.Equal(120m, tipo.PrecioEfectivoRenovacion);
            tipo.PrecioRenovacion = 80m;
            Assert.Equal(80m, tipo.PrecioEfectivoRenovacion);
            tipo.TieneDescuentoRenovacion = false;
            // When the renewal discount is switched off, the base price applies whatever discount
            // settings remain.
            Assert.Equal(120m, tipo.PrecioEfectivoRenovacion);
        }

        [Fact]
        public void Bono_UseCounts()
        {
            var bono = new Bono { UsosTotales = 4, UsosConsumidos = 1 };
            Assert.Equal(3, bono.UsosRestantes);
            // Consumption is 1 of 4 uses, which is 25%. The next line shows that zero total uses
            // gives 0 rather than a division by zero.
            Assert.Equal(25, bono.PorcentajeUso);
            Assert.Equal(0, new Bono { UsosTotales = 0 }.PorcentajeUso);
        }

        [Fact]
        public void PresupuestoLinea_ExecutionAndTrafficLight()
        {
            var gasto = new CategoriaPresupuesto { Tipo = TipoPartidaPresupuesto.Gasto };
            var ingreso = new CategoriaPresupuesto { Tipo = TipoPartidaPresupuesto.Ingreso };
            var linea = new PresupuestoLinea { ImportePresupuestado = 1000m, ImporteReal = 850m, Categoria = gasto };
            // Execution is 850 / 1000 = 85%.
            Assert.Equal(85.0, linea.PorcentajeEjecucion);
            Assert.Equal("#FF9800", linea.ColorSemaforo);
            linea.ImporteReal = 1001m;
            // For an expense line, spending 1001 out of 1000 changes the colour code.
            Assert.Equal("#F44336", linea.ColorSemaforo);
            linea.Categoria = ingreso;
            Assert.Equal("#4CAF50", linea.ColorSemaforo);
            linea.ImporteReal = 500m;
            // For an income line the colour rules are reversed: exceeding the budget gives one
            // code and reaching only 50% gives the code that exceeded spending gave.
            Assert.Equal("#F44336", linea.ColorSemaforo);
            // With a zero budget and any real amount, execution reports 100 instead of dividing by
            // zero.
            Assert.Equal(100, new PresupuestoLinea { ImportePresupuestado = 0, ImporteReal = 5 }.PorcentajeEjecucion);
        }

        [Fact]
        public void LicenseInfo_ValidityWindows()
        {
            var ahora = DateTime.UtcNow;
            Assert.False(new LicenseInfo { ExpiresAtUtc = ahora.AddDays(-1) }.IsCurrentlyValid());
            var online = new LicenseInfo { RequireOnlineCheck = true, NextCheckUtc = ahora.AddDays(-1), LastValidatedUtc = ahora.AddDays(-8), OfflineAllowed = true, OfflineGraceDays = 7 };
            // The check is overdue and the last validation was 8 days ago, which exceeds a 7-day
            // offline grace, so the licence is invalid.
            Assert.False(online.IsCurrentlyValid());
            online.OfflineGraceDays = 10;
            // A 10-day grace covers the 8 days, so the licence is valid again.
            Assert.True(online.IsCurrentlyValid());
            online.NextCheckUtc = ahora.AddDays(1);
            online.OfflineAllowed = false;
            // Once the next check is in the future, the licence is valid even with offline use
            // disallowed.
            Assert.True(online.IsCurrentlyValid());
        }
    }
}
