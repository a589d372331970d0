/*
 * Tests start-up services that touch the environment, the clock or the database. The EULA test
 * redirects HOME to a temporary folder and runs in a non-parallel collection. It checks that
 * accepting the text clears the prompt and that replacing the text brings the prompt back. The
 * season test computes the expected July-to-June name, and the configuration test saves, reloads,
 * exports and imports the settings.
 */
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.ViewModels;

namespace ClubManager.Tests
{
    /// <summary>HOME is changed for the whole process, so no other test runs meanwhile.</summary>
    [CollectionDefinition("entorno", DisableParallelization = true)]
    public class EntornoCollection { }

    [Collection("entorno")]
    public class EulaServiceTests
    {
        [Fact]
        public void Acceptance_HoldsUntilTheTextChanges()
        {
            var home = Directory.CreateTempSubdirectory("clubmanager-eula").FullName;
            var anterior = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", home);
            // The program's folder lives in Documents, which must exist to be found.
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            try
            {
                // Without an EULA file in the folder, the text loaded contains CLUBMANAGER.
                Assert.Contains("CLUBMANAGER", EulaService.LoadEulaText());
                Assert.True(EulaService.NeedsAcceptance());
                EulaService.AcceptCurrentEula();
                Assert.False(EulaService.NeedsAcceptance());

                var carpeta = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ClubManager");
                // Overwriting the program folder's EULA.txt with different text requires
                // acceptance again.
                File.WriteAllText(Path.Combine(carpeta, "EULA.txt"), "Nuevas condiciones");
                Assert.True(EulaService.NeedsAcceptance());
            }
            finally
            {
                // HOME is restored and the temporary folder is deleted even if an assertion fails.
                Environment.SetEnvironmentVariable("HOME", anterior);
                Directory.Delete(home, true);
            }
        }
    }

    public class PrimerArranqueTests
    {
        [Fact]
        public void SeasonName_RunsFromJuly()
        {
            var hoy = DateTime.Today;
            // In March 2025 the month is before July, so the season starts in 2024 and is named
            // "2024-2025".
            int inicio = hoy.Month >= 7 ? hoy.Year : hoy.Year - 1;
            Assert.Equal($"{inicio}-{inicio + 1}", ConfiguracionInicialViewModel.CalcularTemporadaActual());
        }
    }

    [Collection("db")]
    public class ConfiguracionServiceTests
    {
        private readonly DatabaseFixture _db;

        public ConfiguracionServiceTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void Settings_SaveExportAndImport()
        {
            var servicio = new ConfiguracionService(_db.Options);
            var configuracion = servicio.GetConfiguracion();
            // The settings form a single row with Id 1, and print options are never null.
            Assert.Equal(1, configuracion.Id);
            Assert.NotNull(configuracion.OpcionesImpresion);

            configuracion.TelefonoClub = "600000000";
            configuracion.OpcionesImpresion.TarjetasPorPagina = 8;
            servicio.SaveConfiguracion(configuracion);
            var guardada = servicio.GetConfiguracion();
            Assert.Equal("600000000", guardada.TelefonoClub);
            Assert.Equal(8, guardada.OpcionesImpresion.TarjetasPorPagina);

            var archivo = Path.GetTempFileName();
            servicio.ExportConfiguracion(guardada, archivo);
            // The file is imported from the exported temp file before deleting it, so the import
            // reads the values just saved.
            var importada = servicio.ImportConfiguracion(archivo);
            File.Delete(archivo);
            Assert.Equal(guardada.NombreClub, importada.NombreClub);
            Assert.Equal(8, importada.OpcionesImpresion.TarjetasPorPagina);
        }
    }
}
