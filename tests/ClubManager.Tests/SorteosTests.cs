using System.Reflection;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The raffle editor on a new raffle, the list row and the draw's rules. Loading, saving and
    /// resolving use `new ClubDbContext()` (DPAPI); the winners' rows are checked on the database.
    /// </summary>
    public class SorteoEditorTests
    {
        private static SorteoEditViewModel Nuevo() => new(null, new Temporada { Id = 1, Nombre = "T" });

        [Fact]
        public void Prizes_ValueTakesCommaOrDot_ZeroValueIsNone_QuantityBelowOneIsOne()
        {
            var vm = Nuevo();
            vm.NuevoPremioNombre = " Jamón ";
            vm.NuevoPremioValor = "12,50";
            vm.NuevoPremioCantidad = "0";
            vm.AñadirPremioCommand.Execute(null);
            vm.NuevoPremioNombre = "Cesta";
            vm.NuevoPremioValor = "0";
            vm.AñadirPremioCommand.Execute(null);

            Assert.Equal(("Jamón", (decimal?)12.50m, 1, 1), (vm.Premios[0].Nombre, vm.Premios[0].ValorEstimado, vm.Premios[0].Cantidad, vm.Premios[0].Orden));
            Assert.Null(vm.Premios[1].ValorEstimado);
            Assert.Equal("", vm.NuevoPremioNombre);
        }

        [Fact]
        public void Participants_GetConsecutiveStrips_AFreedStripIsNotHandedOutAgain()
        {
            var vm = Nuevo();
            foreach (var nombre in new[] { "Ana", "Luis" })
            {
                vm.NuevoParticipanteNombre = nombre;
                vm.AñadirParticipanteCommand.Execute(null);
            }
            Assert.Equal(new[] { "1–10", "11–20" }, vm.Participantes.Select(p => p.NumeroTicket));

            vm.EliminarParticipanteCommand.Execute(vm.Participantes[0]);
            vm.NuevoParticipanteNombre = "Eva";
            vm.AñadirParticipanteCommand.Execute(null);
            Assert.Equal((21, 30), (vm.Participantes[1].NumeroDesde, vm.Participantes[1].NumeroHasta));
            Assert.Equal("📊 2 tiras · Números 11 – 30 · 20 números en total", vm.ResumenTiras);
        }

        [Fact]
        public void List_ShowsCountOverLimit_AndTheNumberRangeOnlyForStripRaffles()
        {
            var sorteo = new Sorteo { Tipo = TipoSorteo.Papeletas, MaxParticipantes = 50 };
            sorteo.Participantes.Add(new ParticipanteSorteo { NumeroDesde = 1, NumeroHasta = 10 });
            sorteo.Participantes.Add(new ParticipanteSorteo { NumeroDesde = 11, NumeroHasta = 20 });
            var ext = new SorteoExtendido(sorteo, 1, 12);
            Assert.Equal("12/50", ext.ParticipantesTexto);
            Assert.Equal("1 – 20", ext.RangoNumerosTexto);

            sorteo.Tipo = TipoSorteo.AleatorioSimple;
            Assert.Equal("—", new SorteoExtendido(sorteo).RangoNumerosTexto);
        }

        [Fact]
        public void Draw_TheNumberIsInTheHalfOpenRange_AndTheWinnerHoldsItInclusively()
        {
            var random = typeof(ResolverSorteoViewModel).GetMethod("CryptoRandom", BindingFlags.NonPublic | BindingFlags.Static)!;
            for (int i = 0; i < 50; i++)
                Assert.InRange((int)random.Invoke(null, new object[] { 10, 15 })!, 10, 14);
            Assert.Equal(7, (int)random.Invoke(null, new object[] { 7, 7 })!);

            var p = new ParticipanteSorteo { NumeroDesde = 11, NumeroHasta = 20 };
            Assert.True(p.TieneNumero(11) && p.TieneNumero(20));
            Assert.False(p.TieneNumero(21) || new ParticipanteSorteo().TieneNumero(0));
        }
    }

    [Collection("db")]
    public class SorteoDatabaseTests
    {
        private readonly DatabaseFixture _db;

        public SorteoDatabaseTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void Winners_AreCountedPerPrize_ReadInPrizeOrder_AndGoWithTheRaffle()
        {
            using var ctx = _db.CreateContext();
            var temporada = new Temporada { Nombre = "Sort " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            var sorteo = new Sorteo { TemporadaId = temporada.Id, Nombre = "Navidad" };
            var jamon = new PremioSorteo { Nombre = "Jamón", Cantidad = 2, Orden = 2 };
            var cesta = new PremioSorteo { Nombre = "Cesta", Cantidad = 1, Orden = 1 };
            var ana = new ParticipanteSorteo { NombreCompleto = "Ana", NumeroDesde = 1, NumeroHasta = 10, NumeroTicket = "1–10" };
            sorteo.Premios.Add(jamon); sorteo.Premios.Add(cesta); sorteo.Participantes.Add(ana);
            ctx.Sorteos.Add(sorteo);
            ctx.SaveChanges();
            // As ConfirmarGanador writes them: by ids.
            foreach (var premio in new[] { jamon, cesta })
                ctx.GanadoresSorteo.Add(new GanadorSorteo { PremioId = premio.Id, ParticipanteId = ana.Id, SorteoId = sorteo.Id, NumeroGanador = 4, MetodoUtilizado = "Número exacto → Nº 4" });
            ctx.SaveChanges();

            using (var lectura = _db.CreateContext())
            {
                var premios = lectura.Sorteos.Include(s => s.Premios.OrderBy(p => p.Orden)).ThenInclude(p => p.Ganadores)
                    .Single(s => s.Id == sorteo.Id).Premios;
                Assert.Equal(new[] { ("Cesta", 1, 1), ("Jamón", 1, 2) }, premios.Select(p => (p.Nombre, p.Ganadores.Count, p.Cantidad)));
                var ganadores = lectura.GanadoresSorteo.Include(g => g.Premio).Include(g => g.Participante)
                    .Where(g => g.SorteoId == sorteo.Id).OrderBy(g => g.Premio.Orden).ToList();
                Assert.Equal(new[] { "Cesta", "Jamón" }, ganadores.Select(g => g.Premio.Nombre));
                Assert.All(ganadores, g => Assert.Equal("Ana", g.Participante.NombreCompleto));
            }

            ctx.Sorteos.Remove(sorteo);
            ctx.SaveChanges();
            using var despues = _db.CreateContext();
            Assert.False(despues.GanadoresSorteo.Any(g => g.SorteoId == sorteo.Id) || despues.PremiosSorteo.Any(p => p.SorteoId == sorteo.Id)
                || despues.ParticipantesSorteo.Any(p => p.SorteoId == sorteo.Id));
        }
    }
}
