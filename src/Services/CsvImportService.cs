/*
 * Splits a CSV file into rows of values with a quote-aware reader, previews the headers and first
 * data rows, and imports by mapping column indexes to field names. Each data row is checked,
 * turned into an Abonado and saved on its own. A row that fails is removed from the context and
 * counted as rejected, while rows saved before it stay saved. Membership numbers continue from the
 * season's current maximum and advance only on a successful save.
 */
using System.Globalization;
using System.IO;
using System.Text;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Services
{
    /// <summary>
    /// Imports people from a CSV file (first line: the headers; ';' or ',' between values) into a
    /// season's Abonados. Each member gets the next free NumeroSocio of the season and a unique
    /// CodigoBarras for the season's year, as AbonadoEditWindow does. A row without name or
    /// surname, with a birth date that does not read, or whose DNI the season already holds (as
    /// the season wizard skips it) is refused with its reason. Owns the context it is given.
    /// </summary>
    public sealed class CsvImportService : ICsvImportService
    {
        private const int FilasVistaPrevia = 10;
        /// <summary>
        /// A Spanish culture reads dates day first, so 03/04/1990 is 3 April.
        /// </summary>
        private static readonly CultureInfo Cultura = CultureInfo.GetCultureInfo("es-ES");
        private readonly ClubDbContext _context;

        public CsvImportService(ClubDbContext context) => _context = context;

        /// <summary>
        /// These are the Field names a mapping column must carry for Valor to find its value.
        /// </summary>
        public List<string> GetAvailableFields() => new()
        {
            "Nombre", "Apellidos", "DNI", "Email", "Telefono", "Direccion", "FechaNacimiento", "TallaCamiseta", "Observaciones"
        };

        public async Task<CsvImportPreview> PreviewCsvFileAsync(string filePath)
        {
            var filas = await LeerFilasAsync(filePath);
            return new CsvImportPreview
            {
                Headers = filas.FirstOrDefault() ?? new List<string>(),
                Rows = filas.Skip(1).Take(FilasVistaPrevia).ToList(),
                TotalRows = Math.Max(filas.Count - 1, 0)
            };
        }

        public async Task<CsvImportResult> ImportDataAsync(CsvImportMapping mapping, Temporada temporada)
        {
            var resultado = new CsvImportResult();
            var filas = await LeerFilasAsync(mapping.FilePath);
            var proveedor = new UniqueBarcodeProvider();
            // The nullable maximum is null for a season with no members, so numbering then starts
            // at 1.
            int numeroSocio = await _context.Abonados.Where(a => a.TemporadaId == temporada.Id)
                .MaxAsync(a => a.NumeroSocio) ?? 0;

            // Index 0 is the header row.
            for (int i = 1; i < filas.Count; i++)
            {
                var valores = new Dictionary<string, string>();
                // Columns with an empty Field are ignored, and a row shorter than a column's index
                // leaves that field unset; two columns mapped to one field keep the later value.
                foreach (var columna in mapping.Columns.Where(c => c.Field != "" && c.Index < filas[i].Count))
                    valores[columna.Field] = filas[i][columna.Index];
                // An empty cell counts as missing.
                string? Valor(string campo) => valores.TryGetValue(campo, out var v) && v != "" ? v : null;

                string? motivo = null;
                // Stays MinValue when no birth date is given, and such a row is stored with that
                // date.
                var fecha = DateTime.MinValue;
                // Only the first failing check is reported. Because accepted rows are saved before
                // the next row is read, a DNI repeated within the same file is refused on its
                // second occurrence.
                if (Valor("Nombre") == null || Valor("Apellidos") == null)
                    motivo = "faltan el nombre o los apellidos";
                else if (Valor("FechaNacimiento") is string texto && !DateTime.TryParse(texto, Cultura, DateTimeStyles.None, out fecha))
                    motivo = $"fecha de nacimiento no válida ({texto})";
                else if (Valor("DNI") is string dni && await _context.Abonados.AnyAsync(a => a.TemporadaId == temporada.Id && a.DNI == dni))
                    motivo = $"el DNI {dni} ya está en la temporada";

                if (motivo == null)
                {
                    // The parsed birth date is relabelled as UTC without conversion.
                    var abonado = new Abonado
                    {
                        NumeroSocio = numeroSocio + 1,
                        Nombre = Valor("Nombre")!,
                        Apellidos = Valor("Apellidos")!,
                        DNI = Valor("DNI"),
                        Email = Valor("Email"),
                        Telefono = Valor("Telefono"),
                        Direccion = Valor("Direccion"),
                        FechaNacimiento = DateTime.SpecifyKind(fecha, DateTimeKind.Utc),
                        TallaCamiseta = Valor("TallaCamiseta"),
                        Observaciones = Valor("Observaciones"),
                        CodigoBarras = await proveedor.GenerateUniqueWithYearAsync(_context, temporada.FechaInicio.Year),
                        TemporadaId = temporada.Id,
                        Estado = EstadoAbonado.Activo,
                        FechaCreacion = DateTime.UtcNow
                    };
                    _context.Abonados.Add(abonado);
                    try
                    {
                        await _context.SaveChangesAsync();
                        // The counter moves only after the save succeeds, so a failed row leaves
                        // no gap in NumeroSocio.
                        numeroSocio++;
                        resultado.ImportedRows++;
                        continue;
                    }
                    catch (DbUpdateException ex)
                    {
                        // Detaching stops the next SaveChangesAsync from retrying the failed
                        // entity.
                        _context.Entry(abonado).State = EntityState.Detached;
                        motivo = ex.InnerException?.Message ?? ex.Message;
                    }
                }
                resultado.RejectedRows++;
                // i + 1 counts non-empty lines with the header as 1, so blank lines in the file
                // shift the numbers.
                resultado.Errors.Add($"Fila {i + 1}: {motivo}");
            }
            return resultado;
        }

        /// <summary>
        /// Disposes the context handed to the constructor.
        /// </summary>
        public void Dispose() => _context.Dispose();

        /// <summary>
        /// The file's non-empty lines split into trimmed values. The separator is ';' when the
        /// header holds more of them than commas; a value in double quotes may hold it.
        /// </summary>
        private static async Task<List<List<string>>> LeerFilasAsync(string filePath)
        {
            // Lines holding only whitespace are dropped before the separator is chosen.
            var lineas = (await File.ReadAllLinesAsync(filePath)).Where(l => l.Trim() != "").ToList();
            // Decided from the header alone: "a;b,c;d" has 2 semicolons to 1 comma, giving ';'; a
            // tie gives ','.
            char separador = lineas.Count > 0 && lineas[0].Count(c => c == ';') > lineas[0].Count(c => c == ',') ? ';' : ',';
            var filas = new List<List<string>>();
            foreach (var linea in lineas)
            {
                var valores = new List<string>();
                var valor = new StringBuilder();
                bool entreComillas = false;
                for (int i = 0; i < linea.Length; i++)
                {
                    // Inside quotes a doubled quote adds one literal quote and skips the second,
                    // so "a""b" reads as a"b.
                    if (linea[i] == '"' && entreComillas && i + 1 < linea.Length && linea[i + 1] == '"')
                        valor.Append(linea[++i]);
                    else if (linea[i] == '"')
                        entreComillas = !entreComillas;
                    else if (linea[i] == separador && !entreComillas)
                    {
                        // Trimming happens after the quotes are removed, so spaces inside quotes
                        // are trimmed too.
                        valores.Add(valor.ToString().Trim());
                        valor.Clear();
                    }
                    else
                        valor.Append(linea[i]);
                }
                // The last value is added after the loop, so n separators always give n + 1
                // values, and a trailing separator adds an empty one.
                valores.Add(valor.ToString().Trim());
                filas.Add(valores);
            }
            return filas;
        }
    }
}
