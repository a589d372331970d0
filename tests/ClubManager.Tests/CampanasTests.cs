/*
 * Tests the campaign editor's form state in memory and, on the shared test database, the list
 * figures and the delete cascade. The editor tests build EditarCampanaViewModel directly on a
 * fixed season and drive its commands. The database tests create a season with one campaign of two
 * options, a member and one selection, then read or delete it through contexts.
 */
using System.Text.Json;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The campaign editor's form state. Its save and the list use `new ClubDbContext()` (DPAPI)
    /// and are reached below through the database they rest on.
    /// </summary>
    public class CampanaEditorTests
    {
        /// <summary>
        /// This season is never saved in these tests; it is only handed to the ViewModel.
        /// </summary>
        private static readonly Temporada Temporada = new() { Id = 1, Nombre = "2025/26" };

        [Fact]
        public void Edit_LoadsTheCampaignWithItsOptionsInOrder_AnUnknownTypeShowsAsPersonalizado()
        {
            // A variant type outside the known names shows as Personalizado, and options added out
            // of order come back sorted by Orden: S (0), M (1), L (2).
            var campana = new Campana { Id = 7, Nombre = "Camiseta", Precio = 12.5m, Orden = 3, TipoVariante = "Corte" };
            campana.Opciones.Add(new CampanaOpcion { Valor = "L", Orden = 2 });
            campana.Opciones.Add(new CampanaOpcion { Valor = "S", Orden = 0 });
            campana.Opciones.Add(new CampanaOpcion { Valor = "M", Orden = 1 });

            var vm = new EditarCampanaViewModel(campana, Temporada);

            Assert.Equal("Camiseta", vm.Nombre);
            // Orden is edited as text, so 3 shows as "3".
            Assert.Equal("3", vm.OrdenTexto);
            Assert.Equal("Personalizado", vm.TipoVarianteSeleccionado);
            Assert.True(vm.TieneVariante);
            Assert.Equal(new[] { "S", "M", "L" }, vm.Opciones.Select(o => o.Valor));
        }

        [Fact]
        public void New_TemplatesReplaceTheOptions_RowsAreAddedAndRemoved_NoVariantHidesThem()
        {
            // A null campaign means a new one, which starts with no variant.
            var vm = new EditarCampanaViewModel(null, Temporada);
            Assert.False(vm.TieneVariante);

            vm.TipoVarianteSeleccionado = "Talla";
            // The row added before the template does not survive: the size template replaces every
            // option with its seven sizes.
            vm.AgregarOpcionCommand.Execute(null);
            vm.PlantillaTallasCommand.Execute(null);
            Assert.Equal(new[] { "XS", "S", "M", "L", "XL", "XXL", "3XL" }, vm.Opciones.Select(o => o.Valor));

            // Removing the first row leaves six of the seven sizes.
            vm.QuitarOpcionCommand.Execute(vm.Opciones[0]);
            Assert.Equal(6, vm.Opciones.Count);

            // Choosing "Sin variante" hides the options.
            vm.TipoVarianteSeleccionado = "Sin variante";
            Assert.False(vm.TieneVariante);
        }
    }

    /// <summary>
    /// What the campaign list and its delete rest on: the season's campaigns with options and
    /// selections, and the cascade that removes both with the campaign.
    /// </summary>
    [Collection("db")]
    public class CampanaDatabaseTests
    {
        private readonly DatabaseFixture _db;

        public CampanaDatabaseTests(DatabaseFixture db) => _db = db;

        /// <summary>
        /// Options are added with M before S, so any order the list shows must come from Orden and
        /// not from insertion.
        /// </summary>
        private static Campana Crear(ClubManager.Data.ClubDbContext ctx)
        {
            var unico = Guid.NewGuid().ToString("N")[..8];
            var temporada = new Temporada { Nombre = "Camp " + unico, FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            var campana = new Campana { TemporadaId = temporada.Id, Nombre = "Pack", Precio = 0, TipoVariante = "Talla" };
            campana.Opciones.Add(new CampanaOpcion { Valor = "M", Orden = 1 });
            campana.Opciones.Add(new CampanaOpcion { Valor = "S", Orden = 0 });
            var abonado = new Abonado { Nombre = "Ana", Apellidos = "Ruiz", CodigoBarras = "C-" + unico, TemporadaId = temporada.Id, FechaNacimiento = DateTime.UtcNow.AddYears(-30) };
            ctx.Campanas.Add(campana);
            ctx.Abonados.Add(abonado);
            ctx.SaveChanges();
            // Option ids exist only after the first SaveChanges, so the selection pointing at an
            // option is saved in a second step.
            ctx.CampanaSelecciones.Add(new CampanaSeleccion { CampanaId = campana.Id, AbonadoId = abonado.Id, OpcionId = campana.Opciones.First().Id });
            ctx.SaveChanges();
            return campana;
        }

        [Fact]
        public void List_ShowsOptionsInOrderAndTheSelectionCount()
        {
            int id;
            using (var ctx = _db.CreateContext()) id = Crear(ctx).Id;

            using var lectura = _db.CreateContext();
            var c = lectura.Campanas.Include(x => x.Opciones).Include(x => x.Selecciones).Single(x => x.Id == id);
            // CampanaExtendida takes the selection count from the caller, here the count of the
            // loaded selections.
            var ext = new CampanaExtendida(c, c.Selecciones.Count);

            // Options are joined in Orden order with a comma and a space, and a price of 0 shows
            // as Gratis.
            Assert.Equal("S, M", ext.OpcionesTexto);
            Assert.Equal(1, ext.TotalSelecciones);
            Assert.Equal("Gratis", ext.PrecioFormateado);
        }

        [Fact]
        public void Delete_RemovesTheCampaignsOptionsAndSelections()
        {
            using var ctx = _db.CreateContext();
            var campana = Crear(ctx);

            // Only the campaign is removed; the checks run in a separate context, so they see what
            // the delete left in the database.
            ctx.Campanas.Remove(ctx.Campanas.Find(campana.Id)!);
            ctx.SaveChanges();

            using var lectura = _db.CreateContext();
            Assert.False(lectura.CampanaOpciones.Any(o => o.CampanaId == campana.Id));
            Assert.False(lectura.CampanaSelecciones.Any(s => s.CampanaId == campana.Id));
        }
    }
}
