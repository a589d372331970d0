/*
 * Tests the raffle editor's prize and participant lists on a new raffle, and the draw's random
 * number and reset rules. The draw view model is created without running its constructor, and its
 * private random helper and winner field are reached by reflection.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The raffle editor on a new raffle and the draw's rules. Loading, saving and resolving use
    /// `new ClubDbContext()` (DPAPI).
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

            // "12,50" parses as 12.50, the name is trimmed, quantity "0" becomes 1 and the first
            // prize gets Orden 1.
            Assert.Equal(("Jamón", (decimal?)12.50m, 1, 1), (vm.Premios[0].Nombre, vm.Premios[0].ValorEstimado, vm.Premios[0].Cantidad, vm.Premios[0].Orden));
            // An estimated value of zero is stored as no value.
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
            // Each participant gets a strip of ten consecutive numbers.
            Assert.Equal(new[] { "1–10", "11–20" }, vm.Participantes.Select(p => p.NumeroTicket));

            vm.EliminarParticipanteCommand.Execute(vm.Participantes[0]);
            vm.NuevoParticipanteNombre = "Eva";
            vm.AñadirParticipanteCommand.Execute(null);
            // After the first strip is removed, the next participant gets 21–30 rather than
            // reusing 1–10.
            Assert.Equal((21, 30), (vm.Participantes[1].NumeroDesde, vm.Participantes[1].NumeroHasta));
            // The summary spans the two remaining strips: 11 to 30, which is 20 numbers.
            Assert.Equal("📊 2 tiras · Números 11 – 30 · 20 números en total", vm.ResumenTiras);
        }

        [Fact]
        public void Draw_TheNumberIsInTheHalfOpenRange_AndANewNumberOrRangeClearsTheWinnerFound()
        {
            var random = typeof(ResolverSorteoViewModel).GetMethod("CryptoRandom", BindingFlags.NonPublic | BindingFlags.Static)!;
            for (int i = 0; i < 50; i++)
                Assert.InRange((int)random.Invoke(null, new object[] { 10, 15 })!, 10, 14);
            // When both bounds are equal, that value is returned.
            Assert.Equal(7, (int)random.Invoke(null, new object[] { 7, 7 })!);

            // The constructor loads through `new ClubDbContext()` (DPAPI); the setters run without it.
            var vm = (ResolverSorteoViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ResolverSorteoViewModel));
            var ganador = typeof(ResolverSorteoViewModel).GetField("_ganadorEncontrado", BindingFlags.NonPublic | BindingFlags.Instance)!;
            // Each of the three setters must clear a previously found winner and leave the draw
            // able to run.
            foreach (var cambiar in new Action[] { () => vm.NumeroSeleccionado = "5", () => vm.RangoDesde = "1", () => vm.RangoHasta = "9" })
            {
                ganador.SetValue(vm, new ParticipanteSorteo());
                vm.MostrarResultado = true;
                cambiar();
                Assert.Null(ganador.GetValue(vm));
                Assert.True(vm.PuedeResolver);
            }
        }
    }
}
