using System.ComponentModel;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The voucher editor's state list and the print selection. The screens and their database
    /// work use WPF and DPAPI and are not run here.
    /// </summary>
    public class BonoViewModelTests
    {
        [Fact]
        public void Edit_EveryStateIsOfferedSoTheComboShowsIt_CancelClosesWithFalse()
        {
            foreach (var estado in Enum.GetValues<EstadoBono>())
            {
                var vm = new BonoEditViewModel(new Bono { CodigoBarras = "B-1", Estado = estado });
                Assert.Contains(vm.EstadoSeleccionado, vm.Estados);
            }

            bool? cerrado = null;
            var edit = new BonoEditViewModel(new Bono()) { CloseAction = r => cerrado = r };
            edit.CancelarCommand.Execute(null);
            Assert.False(cerrado);
        }

        [Fact]
        public void Print_SelectedCountFollowsEachRow()
        {
            var vm = new PrintBonosViewModel(new List<Bono> { new() { CodigoBarras = "A" }, new() { CodigoBarras = "B" } });
            Assert.Equal(2, vm.Seleccionados);

            var avisos = new List<string?>();
            vm.PropertyChanged += (_, e) => avisos.Add(e.PropertyName);
            vm.BonosSeleccionables[0].IsSelected = false;
            Assert.Equal(1, vm.Seleccionados);
            Assert.Contains(nameof(PrintBonosViewModel.Seleccionados), avisos);

            vm.DeseleccionarTodosCommand.Execute(null);
            Assert.Equal(0, vm.Seleccionados);
        }
    }

    /// <summary>
    /// What the voucher screens rest on in the database: the season's list with types and
    /// redemptions, type and voucher edits, the global code index and the delete cascades.
    /// </summary>
    [Collection("db")]
    public class BonoDatabaseTests
    {
        private readonly DatabaseFixture _db;

        public BonoDatabaseTests(DatabaseFixture db) => _db = db;

        private static string Unico() => Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();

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
        public void List_LoadsTheSeasonVouchersWithTypeAndRedemptions_HistoryNewestFirst()
        {
            using var ctx = _db.CreateContext();
            var (temporada, _, bono) = Crear(ctx, 2);
            Crear(ctx, 1);

            using var leer = _db.CreateContext();
            var bonos = leer.Bonos.Include(b => b.TipoBono).Include(b => b.Canjes)
                .Where(b => b.TemporadaId == temporada.Id).ToList();
            var unico = Assert.Single(bonos);
            Assert.Equal("Diez usos", unico.TipoBono.Nombre);
            Assert.Equal(2, bonos.Sum(b => b.Canjes.Count));

            var historial = leer.CanjesBono.Where(c => c.BonoId == bono.Id).OrderByDescending(c => c.FechaCanje).ToList();
            Assert.True(historial[0].FechaCanje > historial[1].FechaCanje);
        }

        [Fact]
        public void TypeAndVoucherEdits_AreStoredOnTheRowFoundById()
        {
            int tipoId, bonoId;
            using (var ctx = _db.CreateContext())
            {
                var (_, tipo, bono) = Crear(ctx, 0);
                (tipoId, bonoId) = (tipo.Id, bono.Id);
            }
            using (var ctx = _db.CreateContext())
            {
                var tipo = ctx.TiposBono.Find(tipoId)!;
                tipo.Activo = false;
                tipo.FechaValidezHasta = new DateTime(2026, 6, 30, 0, 0, 0, DateTimeKind.Utc);
                var bono = ctx.Bonos.Find(bonoId)!;
                bono.BeneficiarioNombre = "Ana";
                bono.Estado = EstadoBono.Cancelado;
                ctx.SaveChanges();
            }
            using (var ctx = _db.CreateContext())
            {
                var tipo = ctx.TiposBono.AsNoTracking().Single(t => t.Id == tipoId);
                Assert.Equal((false, 25.5m, "🎫"), (tipo.Activo, tipo.Precio, tipo.Icono));
                var bono = ctx.Bonos.AsNoTracking().Single(b => b.Id == bonoId);
                Assert.Equal(("Ana", EstadoBono.Cancelado), (bono.BeneficiarioNombre, bono.Estado));
            }
        }

        [Fact]
        public void Generate_CodeIsUniqueAcrossSeasons()
        {
            using var ctx = _db.CreateContext();
            var (_, _, bono) = Crear(ctx, 0);
            var (otra, tipoOtra, _) = Crear(ctx, 0);

            ctx.Bonos.Add(new Bono { TipoBonoId = tipoOtra.Id, TemporadaId = otra.Id, CodigoBarras = bono.CodigoBarras });
            Assert.Throws<DbUpdateException>(() => ctx.SaveChanges());
        }

        [Fact]
        public void DeleteVoucher_TakesItsRedemptionsWithIt()
        {
            int bonoId;
            using (var ctx = _db.CreateContext())
                bonoId = Crear(ctx, 2).bono.Id;

            using (var ctx = _db.CreateContext())
            {
                ctx.Bonos.Remove(ctx.Bonos.Find(bonoId)!);
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            Assert.False(leer.CanjesBono.Any(c => c.BonoId == bonoId));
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
                var tipo = ctx.TiposBono.Include(t => t.Bonos).ThenInclude(b => b.Canjes).First(t => t.Id == tipoId);
                ctx.TiposBono.Remove(tipo);
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            Assert.False(leer.Bonos.Any(b => b.Id == bonoId));
            Assert.False(leer.CanjesBono.Any(c => c.BonoId == bonoId));
        }
    }
}
