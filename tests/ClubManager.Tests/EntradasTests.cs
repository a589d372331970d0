/*
 * Checks that bulk ticket creation stores new tickets for a ticket type and keeps nothing when it
 * fails. NuevoTipo saves a season, match and ticket type through a fixture context, and
 * CrearEntradas runs on that same context. Results are re-read with AsNoTracking, and after the
 * failure case they are counted from a second context.
 */
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    [Collection("db")]
    public class EntradasBaseDatosTests
    {
        private readonly DatabaseFixture _db;

        public EntradasBaseDatosTests(DatabaseFixture db) => _db = db;

        private TipoEntrada NuevoTipo(Data.ClubDbContext ctx, int? plantillaId = null)
        {
            // The random eight-character suffix keeps each season name distinct on the shared
            // database.
            var temporada = new Temporada { Nombre = "Entradas " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddMonths(10) };
            var partido = new Partido { Temporada = temporada, Jornada = "J1", Competicion = "Liga", FechaHoraInicio = DateTime.UtcNow, NombreLocal = "Local", NombreVisitante = "Visitante", EntrenadorLocal = "", EntrenadorVisitante = "" };
            var tipo = new TipoEntrada { Partido = partido, Nombre = "Tribuna", Precio = 12m, PlantillaEntradaId = plantillaId };
            ctx.TiposEntrada.Add(tipo);
            ctx.SaveChanges();
            return tipo;
        }

        [Fact]
        public void BulkCreate_AddsUnusedUnprintedTicketsWithUniqueCodes()
        {
            using var ctx = _db.CreateContext();
            var tipo = NuevoTipo(ctx);
            // A used ticket with a fixed code is stored first, so 25 new tickets give 26 rows with
            // 26 distinct codes, and its Usada flag must survive.
            ctx.Entradas.Add(new Entrada { TipoEntradaId = tipo.Id, CodigoBarras = "EXISTENTE01", Usada = true });
            ctx.SaveChanges();

            var nuevas = NuevaEntradasMasivasViewModel.CrearEntradas(ctx, tipo.Id, 25);

            var guardadas = ctx.Entradas.AsNoTracking().Where(e => e.TipoEntradaId == tipo.Id).ToList();
            Assert.Equal(26, guardadas.Count);
            Assert.Equal(26, guardadas.Select(e => e.CodigoBarras).Distinct().Count());
            Assert.All(nuevas, e => Assert.True(e.Id > 0 && !e.Usada && !e.Impreso && e.CodigoBarras.Length == 12));
            Assert.True(guardadas.Single(e => e.CodigoBarras == "EXISTENTE01").Usada);
        }

        [Fact]
        public void BulkCreate_ForAMissingTypeStoresNothing()
        {
            using var ctx = _db.CreateContext();
            var antes = ctx.Entradas.Count();

            // int.MaxValue matches no ticket type, so the save throws DbUpdateException, and a
            // fresh context must count the same rows as before.
            Assert.Throws<DbUpdateException>(() => NuevaEntradasMasivasViewModel.CrearEntradas(ctx, int.MaxValue, 5));

            using var otro = _db.CreateContext();
            Assert.Equal(antes, otro.Entradas.Count());
        }
    }
}
