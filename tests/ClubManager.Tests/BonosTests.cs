/*
 * Tests the voucher print selection in memory. Against the shared test database, it also tests
 * that deleting a voucher type deletes its vouchers and their redemptions. The print test follows
 * the selected count and the PropertyChanged events it raises. The database test writes, deletes
 * and reads in three separate contexts, so each step goes through the database rather than one
 * context's tracked entities.
 */
using System.ComponentModel;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The voucher print selection. The screens and their database
    /// work use WPF and DPAPI and are not run here.
    /// </summary>
    public class BonoViewModelTests
    {
        [Fact]
        public void Print_SelectedCountFollowsEachRow()
        {
            var vm = new PrintBonosViewModel(new List<Bono> { new() { CodigoBarras = "A" }, new() { CodigoBarras = "B" } });
            // Every row starts selected, so two vouchers give a count of two.
            Assert.Equal(2, vm.Seleccionados);

            var avisos = new List<string?>();
            vm.PropertyChanged += (_, e) => avisos.Add(e.PropertyName);
            // Clearing one row must lower the count and raise PropertyChanged for Seleccionados,
            // or bindings on the count would not refresh.
            vm.BonosSeleccionables[0].IsSelected = false;
            Assert.Equal(1, vm.Seleccionados);
            Assert.Contains(nameof(PrintBonosViewModel.Seleccionados), avisos);

            // After deselect-all no row is selected and the count is zero.
            vm.DeseleccionarTodosCommand.Execute(null);
            Assert.Equal(0, vm.Seleccionados);
        }
    }

    /// <summary>
    /// What the voucher screens rest on in the database: the type delete's cascade.
    /// </summary>
    [Collection("db")]
    public class BonoDatabaseTests
    {
        private readonly DatabaseFixture _db;

        public BonoDatabaseTests(DatabaseFixture db) => _db = db;

        /// <summary>
        /// Eight hex characters of a new GUID, uppercased, keep names and barcodes from colliding
        /// in the shared database.
        /// </summary>
        private static string Unico() => Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();

        /// <summary>
        /// Creates a season, a ten-use type and one voucher of that type, with the given number of
        /// redemptions dated today and on each day before; the type is saved through the voucher's
        /// navigation rather than added on its own.
        /// </summary>
        private (Temporada temporada, TipoBono tipo, Bono bono) Crear(ClubDbContext ctx, int canjes)
        {
            var temporada = new Temporada { Nombre = "Bonos " + Unico(), FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            var tipo = new TipoBono { TemporadaId = temporada.Id, Nombre = "Diez usos", MaxUsos = 10, Precio = 25.5m, Color = "#22c55e", Icono = "🎫" };
            var bono = new Bono { TipoBono = tipo, TemporadaId = temporada.Id, CodigoBarras = "BONO-" + Unico(), UsosTotales = 10 };
            for (int i = 0; i < canjes; i++)
                bono.Canjes.Add(new CanjeoBono { FechaCanje = DateTime.UtcNow.AddDays(-i) });
            ctx.Bonos.Add(bono);
            ctx.SaveChanges();
            return (temporada, tipo, bono);
        }

        [Fact]
        public void DeleteType_TakesItsVouchersAndRedemptionsWithIt()
        {
            int tipoId, bonoId;
            using (var ctx = _db.CreateContext())
            {
                var (_, tipo, bono) = Crear(ctx, 1);
                (tipoId, bonoId) = (tipo.Id, bono.Id);
            }

            using (var ctx = _db.CreateContext())
            {
                // Loading the vouchers and their redemptions with the type means the context
                // tracks the whole graph when the type is removed.
                var tipo = ctx.TiposBono.Include(t => t.Bonos).ThenInclude(b => b.Canjes).First(t => t.Id == tipoId);
                ctx.TiposBono.Remove(tipo);
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            // A fresh context reads what reached the database, not entities left in memory.
            Assert.False(leer.Bonos.Any(b => b.Id == bonoId));
            Assert.False(leer.CanjesBono.Any(c => c.BonoId == bonoId));
        }
    }
}
