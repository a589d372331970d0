/*
 * Tests the CSV member import end to end on the shared test database. A temporary
 * semicolon-separated file is previewed, mapped column by column and imported into a new season.
 * The stored members are then read back to check the counts, member numbers, quoted fields, birth
 * date and barcodes.
 */
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    [Collection("db")]
    public class CsvImportTests
    {
        private readonly DatabaseFixture _db;

        public CsvImportTests(DatabaseFixture db) => _db = db;

        [Fact]
        public async Task Import_AddsTheGoodRowsWithNumbersAndBarcodes_AndCountsTheRefusedOne()
        {
            // The season starts in 2026, and the barcodes are expected to start with CM2026.
            var temporada = new Temporada { Nombre = "CSV " + Guid.NewGuid().ToString("N")[..8], FechaInicio = new DateTime(2026, 8, 1, 0, 0, 0, DateTimeKind.Utc), FechaFin = new DateTime(2027, 6, 30, 0, 0, 0, DateTimeKind.Utc) };
            using (var ctx = _db.CreateContext())
            {
                ctx.Temporadas.Add(temporada);
                ctx.SaveChanges();
            }
            var archivo = Path.GetTempFileName();
            // Three data rows: Ana's surname is quoted because it holds the separator, Luis has no
            // birth date, and the third row has no name and is the one expected to be refused.
            File.WriteAllLines(archivo, new[] { "Nombre;Apellidos;DNI;Nacimiento", "Ana;\"Pérez; López\";111A;03/05/1990", "Luis;Gómez;222B;", ";Sin nombre;333C;" });

            using var servicio = new CsvImportService(_db.CreateContext());
            var preview = await servicio.PreviewCsvFileAsync(archivo);
            Assert.Equal(3, preview.TotalRows);
            var mapping = new CsvImportMapping
            {
                FilePath = archivo,
                Columns = preview.Headers.Select((h, i) => new CsvColumnMapping { Index = i, Header = h, Field = h == "Nacimiento" ? "FechaNacimiento" : h }).ToList()
            };
            var resultado = await servicio.ImportDataAsync(mapping, temporada);
            File.Delete(archivo);

            Assert.Equal(2, resultado.ImportedRows);
            Assert.Equal(1, resultado.RejectedRows);
            Assert.Single(resultado.Errors);
            using var lectura = _db.CreateContext();
            var abonados = await lectura.Abonados.Where(a => a.TemporadaId == temporada.Id).OrderBy(a => a.NumeroSocio).ToListAsync();
            // The two accepted rows get member numbers 1 and 2 in the new season.
            Assert.Equal(new int?[] { 1, 2 }, abonados.Select(a => a.NumeroSocio));
            Assert.Equal("Pérez; López", abonados[0].Apellidos);
            // 03/05/1990 is read day first, as 3 May 1990.
            Assert.Equal(new DateTime(1990, 5, 3), abonados[0].FechaNacimiento.Date);
            Assert.All(abonados, a => Assert.StartsWith("CM2026", a.CodigoBarras));
            Assert.NotEqual(abonados[0].CodigoBarras, abonados[1].CodigoBarras);
        }
    }
}
