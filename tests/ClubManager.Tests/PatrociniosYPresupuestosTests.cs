using System.ComponentModel;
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
            var escalares = typeof(Patrocinador).GetProperties()
                .Where(p => p.CanWrite && (p.PropertyType.IsValueType || p.PropertyType == typeof(string)));
            Assert.All(escalares, p => Assert.Equal(p.GetValue(original), p.GetValue(copia)));
        }

        [Fact]
        public void Lona_ShowsTheSponsorOfTheCurrentActiveLinkAndAMonthlyPrice()
        {
            var ahora = DateTime.UtcNow;
            var lona = new LonaCampo { Nombre = "Fondo norte", PrecioPorMes = 200m };
            lona.LonasPatrocinador.Add(new LonaPatrocinador { Activa = true, FechaInicio = ahora.AddYears(-2), FechaFin = ahora.AddYears(-1), Patrocinador = new Patrocinador { Nombre = "Antiguo" } });
            lona.LonasPatrocinador.Add(new LonaPatrocinador { Activa = false, FechaInicio = ahora.AddDays(-1), FechaFin = ahora.AddDays(1), Patrocinador = new Patrocinador { Nombre = "Baja" } });
            Assert.Equal("Disponible", new LonaCampoExtendida(lona).PatrocinadorActual);

            lona.LonasPatrocinador.Add(new LonaPatrocinador { Activa = true, FechaInicio = ahora.AddDays(-1), FechaFin = ahora.AddDays(1), Patrocinador = new Patrocinador { Nombre = "Bar Central" } });
            var extendida = new LonaCampoExtendida(lona);
            Assert.Equal("Bar Central", extendida.PatrocinadorActual);
            Assert.EndsWith("/mes", extendida.PrecioFormateado);
        }

        [Fact]
        public void CartelEdit_ABlankRowIsNew_AndAnExistingRowIsEditedOnACopy()
        {
            var temporada = new Temporada { Id = 4, Nombre = "2025-2026" };
            var nuevo = new CartelPublicitarioEditViewModel(temporada, new CartelPublicitario());
            Assert.Equal("Nuevo Colaborador", nuevo.WindowTitle);
            Assert.Equal(4, nuevo.Colaborador.TemporadaId);

            var fila = new CartelPublicitario { Id = 9, Nombre = "Bar Centro", TemporadaId = 4, MontoAnual = 150m, EstaPagado = true };
            var edicion = new CartelPublicitarioEditViewModel(temporada, fila);
            edicion.Colaborador.Nombre = "Otro";
            Assert.Equal("Editar Colaborador - Bar Centro", edicion.WindowTitle);
            Assert.Equal("Bar Centro", fila.Nombre);
            Assert.Equal((9, 150m, true), (edicion.Colaborador.Id, edicion.Colaborador.MontoAnual, edicion.Colaborador.EstaPagado));
        }

    }

    public class PresupuestoReglasTests
    {
        [Fact]
        public void Presupuesto_OnlyADraftCanBeEdited()
        {
            Assert.True(new Presupuesto { Estado = EstadoPresupuesto.Borrador }.EsEditable);
            Assert.False(new Presupuesto { Estado = EstadoPresupuesto.Aprobado }.EsEditable);
            Assert.False(new Presupuesto { Estado = EstadoPresupuesto.Cerrado }.EsEditable);
        }
    }

    [Collection("db")]
    public class PatrociniosYPresupuestosDbTests
    {
        private readonly DatabaseFixture _db;

        public PatrociniosYPresupuestosDbTests(DatabaseFixture db) => _db = db;

        private static Temporada NuevaTemporada(ClubManager.Data.ClubDbContext ctx)
        {
            var temporada = new Temporada { Nombre = "T " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow.AddMonths(-6), FechaFin = DateTime.UtcNow.AddMonths(6) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            return temporada;
        }

        [Fact]
        public void AssignedSponsor_ShowsOnItsBannerAndCountsOnTheSponsor()
        {
            int temporadaId;
            using (var ctx = _db.CreateContext())
            {
                var temporada = NuevaTemporada(ctx);
                temporadaId = temporada.Id;
                var patrocinador = new Patrocinador { Nombre = "Bar Central", TemporadaId = temporadaId, FechaInicio = DateTime.UtcNow };
                var lona = new LonaCampo { Nombre = "Lateral 1", TemporadaId = temporadaId, Ancho = 10, Alto = 3, PrecioPorMes = 200m };
                ctx.AddRange(patrocinador, lona);
                ctx.SaveChanges();
                ctx.LonasPatrocinador.Add(new LonaPatrocinador
                {
                    PatrocinadorId = patrocinador.Id, LonaCampoId = lona.Id, FechaInicio = DateTime.UtcNow.AddDays(-1),
                    FechaFin = DateTime.UtcNow.AddYears(1), MontoMensual = lona.PrecioPorMes, Activa = true
                });
                ctx.SaveChanges();
            }

            using (var ctx = _db.CreateContext())
            {
                var lona = ctx.LonasCampo.Include(l => l.LonasPatrocinador).ThenInclude(lp => lp.Patrocinador)
                    .Single(l => l.TemporadaId == temporadaId);
                Assert.Equal("Bar Central", new LonaCampoExtendida(lona).PatrocinadorActual);

                var patrocinador = ctx.Patrocinadores.Include(p => p.LonasPatrocinador).Include(p => p.CartelPatrocinadores)
                    .Single(p => p.TemporadaId == temporadaId);
                Assert.Equal(1, new PatrocinadorExtendido(patrocinador).TotalLonas);
            }
        }

        [Fact]
        public void Carteles_ManyMayLackATaxId_ButATaxIdIsUnique()
        {
            using var ctx = _db.CreateContext();
            var temporada = NuevaTemporada(ctx);
            var cif = "B" + Guid.NewGuid().ToString("N")[..8];
            ctx.CartelesPublicitario.AddRange(
                new CartelPublicitario { Nombre = "Uno", TemporadaId = temporada.Id },
                new CartelPublicitario { Nombre = "Dos", TemporadaId = temporada.Id },
                new CartelPublicitario { Nombre = "Tres", TemporadaId = temporada.Id, DNI_CIF = cif });
            ctx.SaveChanges();

            using var otro = _db.CreateContext();
            otro.CartelesPublicitario.Add(new CartelPublicitario { Nombre = "Cuatro", TemporadaId = temporada.Id, DNI_CIF = cif });
            Assert.Throws<DbUpdateException>(() => otro.SaveChanges());
        }

        [Fact]
        public void BudgetCategories_ComputeOnlyFromKnownSources()
        {
            // The sources PresupuestosViewModel.ObtenerValoresRealesAsync totals for auto-calculation.
            var fuentes = new[] { "Abonados", "Patrocinadores", "CartelPublicitario", "Lonas", "Entradas", "Sorteos", "Bonos" };
            using var ctx = _db.CreateContext();
            var usadas = ctx.CategoriasPresupuesto.Where(c => c.FuenteCalculo != null).Select(c => c.FuenteCalculo!).ToList();
            Assert.Equal(6, usadas.Count);
            Assert.All(usadas, f => Assert.Contains(f, fuentes));
        }

        [Fact]
        public void BudgetLine_LoadsWithItsCategoryAndMonths_AndTakesThemAlongWhenDeleted()
        {
            int presupuestoId;
            using (var ctx = _db.CreateContext())
            {
                var temporada = NuevaTemporada(ctx);
                var presupuesto = new Presupuesto { Nombre = "P", TemporadaId = temporada.Id, Escenario = EscenarioPresupuesto.Realista };
                var linea = new PresupuestoLinea { Concepto = "Autobús", CategoriaPresupuestoId = 12, ImportePresupuestado = 900m };
                linea.DesgloseMensual.Add(new PresupuestoMensual { Mes = 3, ImportePresupuestado = 300m });
                presupuesto.Lineas.Add(linea);
                ctx.Presupuestos.Add(presupuesto);
                ctx.SaveChanges();
                presupuestoId = presupuesto.Id;
            }

            using (var ctx = _db.CreateContext())
            {
                var presupuesto = ctx.Presupuestos
                    .Include(p => p.Lineas).ThenInclude(l => l.Categoria)
                    .Include(p => p.Lineas).ThenInclude(l => l.DesgloseMensual)
                    .Single(p => p.Id == presupuestoId);
                var linea = Assert.Single(presupuesto.Lineas);
                Assert.Equal("Gasto", linea.TipoTexto);
                Assert.Equal("marzo", Assert.Single(linea.DesgloseMensual).MesTexto);

                ctx.PresupuestoLineas.Remove(linea);
                ctx.SaveChanges();
                Assert.False(ctx.PresupuestoMensuales.Any(m => m.PresupuestoLineaId == linea.Id));
            }
        }
    }
}
