/*
 * Tests of sponsors, banners, posters and budgets, in three classes. The first two work in memory:
 * they build view models with GetUninitializedObject, which skips the constructor, then set
 * private fields and call private methods by reflection. The third class joins the "db"
 * collection, so all its tests share one PostgreSQL database from DatabaseFixture. Each of those
 * tests first makes its own season with a random name, so rows left by other tests do not change
 * its counts or clash with its unique values.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// Sponsors, field banners, advertising posters and budgets: the wrappers their lists show,
    /// the copy their edit dialogs work on, and the rules of the model they save to. The screens
    /// themselves use WPF and are not run here.
    /// </summary>
    public class PatrociniosTests
    {
        /// <summary>
        /// One active and one inactive banner link are added, so a total of 1 shows that inactive
        /// links are left out.
        /// </summary>
        [Fact]
        public void Patrocinador_CountsOnlyActiveBannerAndPosterLinks()
        {
            var patrocinador = new Patrocinador { Nombre = "Bar Central" };
            patrocinador.LonasPatrocinador.Add(new LonaPatrocinador { Activa = true });
            patrocinador.LonasPatrocinador.Add(new LonaPatrocinador { Activa = false });
            patrocinador.CartelPatrocinadores.Add(new CartelPatrocinador { Activo = true });

            var extendido = new PatrocinadorExtendido(patrocinador);
            Assert.Equal(1, extendido.TotalLonas);
            Assert.Equal(1, extendido.TotalCarteles);

            // Both link lists are null here; the wrapper is still expected to build and to report
            // 0 for both totals rather than fail.
            var sinEnlaces = new PatrocinadorExtendido(new Patrocinador { LonasPatrocinador = null!, CartelPatrocinadores = null! });
            Assert.Equal(0, sinEnlaces.TotalLonas + sinEnlaces.TotalCarteles);
        }

        [Fact]
        public void Patrocinador_CloneCopiesEveryStoredField()
        {
            var original = new Patrocinador
            {
                Id = 7, Nombre = "Banco", Descripcion = "d", Direccion = "c/ Mayor", Email = "b@x.es", Telefono = "600",
                PersonaContacto = "Rosa", RutaFoto = "f.png", RutaLogo = "l.png", SitioWeb = "banco.es", Observaciones = "o",
                TipoPatrocinador = TipoPatrocinador.Principal, MontoPatrocinio = 1500m, EstaPagado = true, Activo = false,
                FechaInicio = new DateTime(2025, 7, 1), FechaFin = new DateTime(2026, 6, 30), FechaPago = new DateTime(2025, 8, 1),
                TemporadaId = 3, FechaCreacion = new DateTime(2025, 6, 1)
            };
            var copia = original.Clone();

            Assert.NotSame(original, copia);
            // Only writable value-type and string properties are compared. Navigation lists and
            // references are left out, so every field set above must come back equal in the copy.
            var escalares = typeof(Patrocinador).GetProperties()
                .Where(p => p.CanWrite && (p.PropertyType.IsValueType || p.PropertyType == typeof(string)));
            Assert.All(escalares, p => Assert.Equal(p.GetValue(original), p.GetValue(copia)));
        }

        [Fact]
        public void Lona_ShowsTheSponsorOfTheCurrentActiveLinkAndAMonthlyPrice()
        {
            var ahora = DateTime.UtcNow;
            var lona = new LonaCampo { Nombre = "Fondo norte", PrecioPorMes = 200m };
            // This link is active but ended a year ago. The next one covers today but is inactive.
            // Neither counts, so the wrapper shows "Disponible".
            lona.LonasPatrocinador.Add(new LonaPatrocinador { Activa = true, FechaInicio = ahora.AddYears(-2), FechaFin = ahora.AddYears(-1), Patrocinador = new Patrocinador { Nombre = "Antiguo" } });
            lona.LonasPatrocinador.Add(new LonaPatrocinador { Activa = false, FechaInicio = ahora.AddDays(-1), FechaFin = ahora.AddDays(1), Patrocinador = new Patrocinador { Nombre = "Baja" } });
            Assert.Equal("Disponible", new LonaCampoExtendida(lona).PatrocinadorActual);

            // An active link whose dates span now is added; a new wrapper over the same banner
            // must now name its sponsor.
            lona.LonasPatrocinador.Add(new LonaPatrocinador { Activa = true, FechaInicio = ahora.AddDays(-1), FechaFin = ahora.AddDays(1), Patrocinador = new Patrocinador { Nombre = "Bar Central" } });
            var extendida = new LonaCampoExtendida(lona);
            Assert.Equal("Bar Central", extendida.PatrocinadorActual);
            Assert.EndsWith("/mes", extendida.PrecioFormateado);
        }

        [Fact]
        public void Export_WritesTheFilteredSponsors()
        {
            // The constructor is skipped, so both lists are set by hand. Each field gets its own
            // collection holding the same two sponsors.
            var vm = (PatrocinadoresViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PatrocinadoresViewModel));
            foreach (var campo in new[] { "_patrocinadores", "_patrocinadoresFiltered" })
                typeof(PatrocinadoresViewModel).GetField(campo, BindingFlags.Instance | BindingFlags.NonPublic)!
                    .SetValue(vm, new ObservableCollection<PatrocinadorExtendido>
                    {
                        new(new Patrocinador { Nombre = "Bar Central", MontoPatrocinio = 1500m, EstaPagado = true, FechaInicio = new DateTime(2025, 7, 1) }),
                        new(new Patrocinador { Nombre = "Banco", MontoPatrocinio = 900m })
                    });
            // The lower-case "bar" must still match "Bar Central", and "Banco" must be filtered
            // out.
            vm.SearchText = "bar";

            var archivo = Path.GetTempFileName();
            // ExportarCsv is private and writes to the path given; the temporary file is deleted
            // once its lines are read.
            typeof(PatrocinadoresViewModel).GetMethod("ExportarCsv", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, new object[] { archivo });
            var lineas = File.ReadAllLines(archivo);
            File.Delete(archivo);

            // The header plus one row: only the filtered sponsor is written, not the whole list.
            Assert.Equal(2, lineas.Length);
            Assert.StartsWith("Nombre;", lineas[0]);
            Assert.StartsWith("Bar Central;", lineas[1]);
            // Fields are separated by semicolons. 1500m is written as "1500.00" and 1 July 2025 as
            // "01/07/2025".
            Assert.Contains(";1500.00;01/07/2025;", lineas[1]);
        }
    }

    public class PresupuestoProyeccionTests
    {
        [Fact]
        public void Projection_ScalesTheRealBalanceToTheWholeSeason()
        {
            // The season began 100 days ago and ends in 200, so it lasts 300 days and a third has
            // passed.
            var vm = (PresupuestosViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PresupuestosViewModel));
            typeof(PresupuestosViewModel).GetField("_temporada", BindingFlags.Instance | BindingFlags.NonPublic)!
                .SetValue(vm, new Temporada { FechaInicio = DateTime.UtcNow.AddDays(-100), FechaFin = DateTime.UtcNow.AddDays(200) });
            vm.TotalIngresosReal = 1000m;
            vm.TotalGastosReal = 400m;
            var calcular = typeof(PresupuestosViewModel).GetMethod("CalcularProyeccion", BindingFlags.Instance | BindingFlags.NonPublic)!;

            // A few ticks pass between setting the dates and this call. The elapsed share is then
            // just over a third, so the result can fall a little under 1800; that is why the
            // assertion takes a range.
            calcular.Invoke(vm, null);

            // A third of the season has gone: the real balance of 600 projects to 1800.
            Assert.InRange(vm.ProyeccionBalanceFin, 1799.99m, 1800m);

            // Once the season is over, the projection is the real balance.
            typeof(PresupuestosViewModel).GetField("_temporada", BindingFlags.Instance | BindingFlags.NonPublic)!
                .SetValue(vm, new Temporada { FechaInicio = DateTime.UtcNow.AddDays(-400), FechaFin = DateTime.UtcNow.AddDays(-100) });
            // This season ended 100 days ago, so the whole season has passed.
            calcular.Invoke(vm, null);
            Assert.Equal(600m, vm.ProyeccionBalanceFin);
        }
    }

    [Collection("db")]
    public class PatrociniosYPresupuestosDbTests
    {
        /// <summary>
        /// xUnit passes in the shared fixture of the "db" collection; every test class in that
        /// collection uses the same database.
        /// </summary>
        private readonly DatabaseFixture _db;

        public PatrociniosYPresupuestosDbTests(DatabaseFixture db) => _db = db;

        private static Temporada NuevaTemporada(ClubManager.Data.ClubDbContext ctx)
        {
            // A random suffix keeps each season's name distinct. The dates place now in the middle
            // of a one-year season.
            var temporada = new Temporada { Nombre = "T " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow.AddMonths(-6), FechaFin = DateTime.UtcNow.AddMonths(6) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            return temporada;
        }

        [Fact]
        public void Carteles_ManyMayLackATaxId_ButATaxIdIsUnique()
        {
            // The first save must succeed: two posters without a tax id do not clash with each
            // other.
            using var ctx = _db.CreateContext();
            var temporada = NuevaTemporada(ctx);
            // The tax id is random so that no other row in the shared database already has it.
            var cif = "B" + Guid.NewGuid().ToString("N")[..8];
            ctx.CartelesPublicitario.AddRange(
                new CartelPublicitario { Nombre = "Uno", TemporadaId = temporada.Id },
                new CartelPublicitario { Nombre = "Dos", TemporadaId = temporada.Id },
                new CartelPublicitario { Nombre = "Tres", TemporadaId = temporada.Id, DNI_CIF = cif });
            ctx.SaveChanges();

            // A second context starts with nothing tracked, so the duplicate is caught by the
            // database on save and surfaces as DbUpdateException.
            using var otro = _db.CreateContext();
            otro.CartelesPublicitario.Add(new CartelPublicitario { Nombre = "Cuatro", TemporadaId = temporada.Id, DNI_CIF = cif });
            Assert.Throws<DbUpdateException>(() => otro.SaveChanges());
        }

        [Fact]
        public async Task BudgetRealValues_CountThePaidBannerAssignmentsOfTheSeasonOnly()
        {
            using var ctx = _db.CreateContext();
            var temporada = NuevaTemporada(ctx);
            // The same banner assignment is made in this season and in a second one; only the
            // first must be counted.
            foreach (var t in new[] { temporada, NuevaTemporada(ctx) })
            {
                var patrocinador = new Patrocinador { Nombre = "Bar Central", TemporadaId = t.Id, FechaInicio = DateTime.UtcNow };
                var lona = new LonaCampo { Nombre = "Lateral 1", TemporadaId = t.Id, Ancho = 10, Alto = 3, PrecioPorMes = 200m };
                // The sponsor and the banner are new objects reached through the link, so this one
                // Add inserts all three.
                ctx.LonasPatrocinador.Add(new LonaPatrocinador
                {
                    Patrocinador = patrocinador, LonaCampo = lona, FechaInicio = DateTime.UtcNow,
                    FechaFin = DateTime.UtcNow.AddYears(1), MontoMensual = 100m, Activa = true, EstaPagado = true
                });
            }
            ctx.SaveChanges();

            // Only _temporada is set; the method under test is given the context directly.
            var vm = (PresupuestosViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PresupuestosViewModel));
            typeof(PresupuestosViewModel).GetField("_temporada", BindingFlags.Instance | BindingFlags.NonPublic)!.SetValue(vm, temporada);
            // The private async method is invoked by reflection, and its result is cast to its
            // Task type so it can be awaited.
            var valores = await (Task<Dictionary<string, decimal>>)typeof(PresupuestosViewModel)
                .GetMethod("ObtenerValoresRealesAsync", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(vm, new object[] { ctx })!;

            // The equal assignment in the second season adds nothing to this total.
            Assert.Equal(1200m, valores["Lonas"]);
            // Auto-calculation looks each category's source up among these values.
            Assert.All(ctx.CategoriasPresupuesto.Where(c => c.FuenteCalculo != null).ToList(), c => Assert.Contains(c.FuenteCalculo!, valores.Keys));
        }

        [Fact]
        public void BudgetLine_LoadsWithItsCategoryAndMonths_AndTakesThemAlongWhenDeleted()
        {
            int presupuestoId;
            using (var ctx = _db.CreateContext())
            {
                var temporada = NuevaTemporada(ctx);
                var presupuesto = new Presupuesto { Nombre = "P", TemporadaId = temporada.Id, Escenario = EscenarioPresupuesto.Realista };
                // The test expects category 12 to load as an expense ("Gasto"); the line and its
                // one monthly row are saved together with the budget.
                var linea = new PresupuestoLinea { Concepto = "Autobús", CategoriaPresupuestoId = 12, ImportePresupuestado = 900m };
                linea.DesgloseMensual.Add(new PresupuestoMensual { Mes = 3, ImportePresupuestado = 300m });
                presupuesto.Lineas.Add(linea);
                ctx.Presupuestos.Add(presupuesto);
                ctx.SaveChanges();
                presupuestoId = presupuesto.Id;
            }

            // A fresh context makes the Includes read from the database, not reuse objects tracked
            // by the first context.
            using (var ctx = _db.CreateContext())
            {
                var presupuesto = ctx.Presupuestos
                    .Include(p => p.Lineas).ThenInclude(l => l.Categoria)
                    .Include(p => p.Lineas).ThenInclude(l => l.DesgloseMensual)
                    .Single(p => p.Id == presupuestoId);
                var linea = Assert.Single(presupuesto.Lineas);
                Assert.Equal("Gasto", linea.TipoTexto);
                // Month 3 is shown as "marzo".
                Assert.Equal("marzo", Assert.Single(linea.DesgloseMensual).MesTexto);

                // Only the line is removed. Its monthly rows must go with it, so the check below
                // finds none for its id.
                ctx.PresupuestoLineas.Remove(linea);
                ctx.SaveChanges();
                Assert.False(ctx.PresupuestoMensuales.Any(m => m.PresupuestoLineaId == linea.Id));
            }
        }
    }
}
