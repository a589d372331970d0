/*
 * Tests the dashboard's widget catalogue: which tiles a set of permissions yields, and the income
 * tile's value computed against the shared test database.
 */
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Tests
{
    public class WidgetCatalogTests
    {
        [Fact]
        public void Catalog_ShowsOnlyTheTilesOfTheGrantedPermissions()
        {
            var temporada = new Temporada { Id = 1, Nombre = "2025-2026" };
            // Null permissions are expected to give an empty catalogue.
            Assert.Empty(WidgetCatalog.GetAllWidgets(temporada, null!));

            // With only CanAccessLonasCampo granted, every tile returned must name that
            // permission.
            var widgets = WidgetCatalog.GetAllWidgets(temporada, new UserPermissions { CanAccessLonasCampo = true });
            Assert.Contains(widgets, w => w.Id == "lonas_disponibles");
            Assert.All(widgets, w => Assert.Equal(nameof(UserPermissions.CanAccessLonasCampo), w.Permiso));
        }
    }

    [Collection("db")]
    public class WidgetValueTests
    {
        private readonly DatabaseFixture _db;

        public WidgetValueTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void IncomeTile_SumsPaymentsOfThisMonthOfThisYearOnly()
        {
            using var ctx = _db.CreateContext();
            var temporada = new Temporada { Nombre = "Panel " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow.AddMonths(-6), FechaFin = DateTime.UtcNow.AddMonths(6) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            var ahora = DateTime.UtcNow;
            // Three sponsors: 100 paid now, 40 paid in the same month a year ago, and 7 unpaid;
            // only the first counts, so the expected value is 100.
            ctx.Patrocinadores.AddRange(
                new Patrocinador { Nombre = "Este mes", TemporadaId = temporada.Id, MontoPatrocinio = 100m, EstaPagado = true, FechaPago = ahora },
                new Patrocinador { Nombre = "Hace un año", TemporadaId = temporada.Id, MontoPatrocinio = 40m, EstaPagado = true, FechaPago = ahora.AddYears(-1) },
                new Patrocinador { Nombre = "Sin pagar", TemporadaId = temporada.Id, MontoPatrocinio = 7m });
            ctx.SaveChanges();

            // The ingresos tile is found under CanAccessDashboard, and GetValor reads through the
            // test's own context.
            var ingresos = WidgetCatalog.GetAllWidgets(temporada, new UserPermissions { CanAccessDashboard = true })
                .Single(w => w.Id == "ingresos");
            Assert.Equal(100m, ingresos.GetValor(ctx, temporada));
        }
    }
}
