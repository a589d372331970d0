/*
 * Tests two private view-model routines through reflection, plus the web configuration mapping.
 * PeticionesWebTests seeds a season, a campaign with one option and a member in the shared "db"
 * fixture. It then passes campaign JSON to TransferirCampanas, checking which selections are added
 * and that bad input adds none. WebConfigTests serializes a config DTO, maps it back through
 * MapFromJson, and checks defaults, the older "web" key and that the hero gradient string stays in
 * step with its parts.
 */
using System.Reflection;
using System.Text.Json;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    [Collection("db")]
    public class PeticionesWebTests
    {
        private readonly DatabaseFixture _db;

        public PeticionesWebTests(DatabaseFixture db) => _db = db;

        /// <summary>
        /// TransferirCampanas is private and static, so the target is null and the arguments are
        /// passed in the order context, JSON, member id.
        /// </summary>
        private static void Transferir(ClubDbContext ctx, string? json, int abonadoId) =>
            typeof(PeticionesWebViewModel).GetMethod("TransferirCampanas", BindingFlags.Static | BindingFlags.NonPublic)!
                .Invoke(null, new object?[] { ctx, json, abonadoId });

        private static (Abonado abonado, Campana campana, CampanaOpcion opcion) Sembrar(ClubDbContext ctx)
        {
            // A Guid fragment keeps the season name unique across runs that share one database.
            var temporada = new Temporada { Nombre = "Web " + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            // The season is saved first so its generated Id exists before the campaign and member
            // reference it.
            ctx.SaveChanges();
            var campana = new Campana { Nombre = "Camiseta", TemporadaId = temporada.Id, Opciones = { new CampanaOpcion { Valor = "M" } } };
            var abonado = new Abonado { Nombre = "Ana", Apellidos = "Web", CodigoBarras = Guid.NewGuid().ToString("N")[..12], TemporadaId = temporada.Id, FechaNacimiento = DateTime.UtcNow.AddYears(-30) };
            ctx.AddRange(campana, abonado);
            ctx.SaveChanges();
            // The option's Id is set by the second SaveChanges, so callers can put it into the
            // JSON.
            return (abonado, campana, campana.Opciones.Single());
        }

        [Fact]
        public void Approval_TransfersTheWebCampaignChoices()
        {
            using var ctx = _db.CreateContext();
            var (abonado, campana, opcion) = Sembrar(ctx);

            // There are three entries: one with an option, one with no option and one with
            // campanId 0. Only the first two should become selections.
            Transferir(ctx, $"[{{\"campanId\":{campana.Id},\"opcionId\":{opcion.Id}}},{{\"campanId\":{campana.Id}}},{{\"campanId\":0}}]", abonado.Id);
            // TransferirCampanas only adds to the context; this SaveChanges writes the selections
            // so the query below can find them.
            ctx.SaveChanges();

            var selecciones = ctx.CampanaSelecciones.Where(s => s.AbonadoId == abonado.Id).OrderBy(s => s.Id).ToList();
            // Sorted by Id, the selections follow the JSON order, so the first has the option and
            // the second has a null OpcionId.
            Assert.Equal(2, selecciones.Count);
            Assert.All(selecciones, s => Assert.Equal(campana.Id, s.CampanaId));
            Assert.Equal(opcion.Id, selecciones[0].OpcionId);
            Assert.Null(selecciones[1].OpcionId);
        }

        [Fact]
        public void Approval_IgnoresMissingOrBrokenCampaignJson()
        {
            using var ctx = _db.CreateContext();
            var (abonado, _, _) = Sembrar(ctx);

            Transferir(ctx, "no es json", abonado.Id);
            Transferir(ctx, "  ", abonado.Id);

            // The check is on the change tracker, because nothing is saved here; unparseable text
            // and blank text must add no selection.
            Assert.Empty(ctx.ChangeTracker.Entries<CampanaSeleccion>());
        }
    }

    public class WebConfigTests
    {
        private static void Cargar(WebConfigViewModel vm, string json)
        {
            using var doc = JsonDocument.Parse(json);
            typeof(WebConfigViewModel).GetMethod("MapFromJson", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(vm, new object[] { doc.RootElement });
        }

        [Fact]
        public void SavedConfig_LoadsBackUnchanged()
        {
            var vm = new WebConfigViewModel { PrimaryColor = "#112233", HeroTitulo = "Hola", MostrarEscuela = false, HeroOverlayOpacity = 55, MostrarPeñaSolicitud = false };
            var json = JsonSerializer.Serialize(vm.BuildThemeConfigDto());
            using (var doc = JsonDocument.Parse(json))
            {
                // The DTO is expected to serialize to exactly 121 top-level properties; adding or
                // removing a setting changes this count.
                Assert.Equal(121, doc.RootElement.EnumerateObject().Count());
                Assert.Equal(JsonValueKind.Number, doc.RootElement.GetProperty("encuestasMaxHome").ValueKind);
            }

            var otra = new WebConfigViewModel();
            Cargar(otra, json);
            // The JSON from a second, default view model after loading must match the original
            // exactly, so every field survives the round trip.
            Assert.Equal(json, JsonSerializer.Serialize(otra.BuildThemeConfigDto()));
        }

        [Fact]
        public void Load_FallsBackToDefaults_AndReadsTheOldWebKey()
        {
            var vm = new WebConfigViewModel { PrimaryColor = "#000000", WebOficial = "x", MantenimientoActivo = true };
            Cargar(vm, "{\"primaryColor\":null,\"web\":\"https://club.example\"}");
            // A null primaryColor falls back to the default colour and does not keep the earlier
            // value.
            Assert.Equal("#1a73e8", vm.PrimaryColor);
            // The legacy "web" key fills WebOficial.
            Assert.Equal("https://club.example", vm.WebOficial);
            // MantenimientoActivo was true before loading and is absent from the JSON, so loading
            // resets it to false.
            Assert.False(vm.MantenimientoActivo);
        }

        [Fact]
        public void Gradient_StringAndParts_StayInStep()
        {
            var vm = new WebConfigViewModel();
            vm.HeroGradient = "linear-gradient(90deg, #ff0000, #00ff00)";
            // Setting the full gradient string parses out the start colour, end colour and angle.
            Assert.Equal(("#ff0000", "#00ff00", 90d), (vm.GradientStart, vm.GradientEnd, vm.GradientAngle));

            vm.GradientEnd = "#0000ff";
            // Changing one part rebuilds the string from the stored parts.
            Assert.Equal("linear-gradient(90deg, #ff0000, #0000ff)", vm.HeroGradient);

            vm.HeroGradient = "red";
            // A string that does not parse as a gradient leaves the stored parts as they were.
            Assert.Equal("#0000ff", vm.GradientEnd);
        }
    }
}
