/*
 * Tests the general-member editor's member number and barcode generators against the shared test
 * database. The editor is built without running its constructor, and reflection sets its season
 * and context factory. The private generators are then called through reflection. Members of a
 * second season check that numbering is kept per season.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Tests
{
    [Collection("db")]
    public class AbonadosGeneralesTests
    {
        private readonly DatabaseFixture _db;

        public AbonadosGeneralesTests(DatabaseFixture db) => _db = db;

        /// <summary>The edit ViewModel without its constructor, which needs WPF: only the season and the context factory.</summary>
        private AbonadoGeneralEditViewModel EditorSinVentana(Temporada temporada)
        {
            // GetUninitializedObject runs no constructor, so every field holds its default except
            // the two set below; a generator that read any other field would see that default.
            var vm = (AbonadoGeneralEditViewModel)RuntimeHelpers.GetUninitializedObject(typeof(AbonadoGeneralEditViewModel));
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(AbonadoGeneralEditViewModel).GetField("_temporada", flags)!.SetValue(vm, temporada);
            // The factory is the fixture's CreateContext, so any context the editor opens points
            // at the test database.
            typeof(AbonadoGeneralEditViewModel).GetField("_contextFactory", flags)!.SetValue(vm, (Func<ClubDbContext>)_db.CreateContext);
            return vm;
        }

        private Temporada NuevaTemporada(ClubDbContext ctx)
        {
            // A random eight-character suffix keeps season names apart between tests that share
            // one database.
            var temporada = new Temporada { Nombre = "AG " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            return temporada;
        }

        [Fact]
        public void NewMember_GetsTheNextABNumberOfItsSeason()
        {
            using var ctx = _db.CreateContext();
            var temporada = NuevaTemporada(ctx);
            var otra = NuevaTemporada(ctx);
            // Worked case: AB00007 and AB00012 belong to the season, ABX0 is not AB plus digits,
            // and AB00090 belongs to the other season; the expected next number is AB00013, the
            // highest well-formed number of the same season plus one, padded to five digits.
            foreach (var (numero, t) in new[] { ("AB00007", temporada), ("AB00012", temporada), ("ABX0", temporada), ("AB00090", otra) })
                ctx.AbonadosGenerales.Add(new AbonadoGeneral { NumeroSocio = numero, CodigoBarras = Guid.NewGuid().ToString("N")[..12], TemporadaId = t.Id });
            ctx.SaveChanges();

            var siguiente = typeof(AbonadoGeneralEditViewModel).GetMethod("GenerateNextNumeroSocio", BindingFlags.Instance | BindingFlags.NonPublic)!;
            Assert.Equal("AB00013", siguiente.Invoke(EditorSinVentana(temporada), null));
            // A season with no members starts at AB00001.
            Assert.Equal("AB00001", siguiente.Invoke(EditorSinVentana(NuevaTemporada(ctx)), null));
        }

        [Fact]
        public void NewMember_BarcodeIsTwelveUpperAlphanumerics()
        {
            // The generator is static and private, so it is invoked on null with no arguments.
            var codigo = (string)typeof(AbonadoGeneralEditViewModel).GetMethod("GenerateCodigoBarras", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, null)!;
            Assert.Matches("^[0-9A-Z]{12}$", codigo);
        }
    }
}
