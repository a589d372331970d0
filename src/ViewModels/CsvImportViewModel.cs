/*
 * Imports members into a season from a CSV file. Choosing a file asks the service for a preview.
 * The preview's headers become a CsvImportMapping whose columns the user then assigns to fields.
 * The previewed rows and the total count feed the view. Import hands that mapping and the season
 * to the service and shows the imported and rejected counts and the error list. The service, with
 * its own database context, lives as long as the view model and is disposed with it.
 */
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.Win32;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Imports members into a season from a CSV file: pick the file, see its first rows, map each
    /// column to a member field (a header that names a field is mapped to it), import, and read
    /// the counts of imported and refused rows with the reasons. Owns its CsvImportService.
    /// </summary>
    public class CsvImportViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        /// <summary>
        /// Created with a new ClubDbContext that only this service uses; Dispose(bool) releases it.
        /// </summary>
        private readonly ICsvImportService _importService = new CsvImportService(new ClubDbContext());
        private CsvImportMapping? _mapping;
        private List<string> _filasVistaPrevia = new();
        private string _resumen = "";
        private List<string> _errores = new();

        public CsvImportViewModel(Temporada temporada)
        {
            _temporada = temporada;
            // The empty entry comes first, so every column can be set to no field, which is also
            // the default for headers that match nothing.
            CamposDisponibles = new List<string> { "" }.Concat(_importService.GetAvailableFields()).ToList();
            SeleccionarArchivoCommand = new AsyncRelayCommand(SeleccionarArchivoAsync);
            // Import stays disabled until a file has been previewed and a mapping exists.
            ImportarCommand = new AsyncRelayCommand(ImportarAsync, () => Mapping != null);
        }

        public string Titulo => $"Importar abonados desde CSV - {_temporada.Nombre}";

        /// <summary>The member fields a column can fill; the empty one leaves the column out.</summary>
        public List<string> CamposDisponibles { get; }

        public CsvImportMapping? Mapping
        {
            get => _mapping;
            private set => SetProperty(ref _mapping, value);
        }

        public List<string> FilasVistaPrevia
        {
            get => _filasVistaPrevia;
            private set => SetProperty(ref _filasVistaPrevia, value);
        }

        public string Resumen
        {
            get => _resumen;
            private set => SetProperty(ref _resumen, value);
        }

        public List<string> Errores
        {
            get => _errores;
            private set => SetProperty(ref _errores, value);
        }

        public ICommand SeleccionarArchivoCommand { get; }
        public ICommand ImportarCommand { get; }

        private async Task SeleccionarArchivoAsync()
        {
            var dialogo = new OpenFileDialog { Filter = "Archivo CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*" };
            if (dialogo.ShowDialog() != true) return;
            try
            {
                var preview = await _importService.PreviewCsvFileAsync(dialogo.FileName);
                // Each new file replaces the previous mapping completely, along with any field
                // choices made for the old file.
                Mapping = new CsvImportMapping
                {
                    FilePath = dialogo.FileName,
                    Columns = preview.Headers.Select((cabecera, i) => new CsvColumnMapping
                    {
                        Index = i,
                        Header = cabecera,
                        Field = CamposDisponibles.FirstOrDefault(c => c != "" && c.Equals(cabecera, StringComparison.OrdinalIgnoreCase)) ?? ""
                    }).ToList()
                };
                // Each preview row becomes one line, with its values separated by " | ".
                FilasVistaPrevia = preview.Rows.Select(fila => string.Join(" | ", fila)).ToList();
                Resumen = $"{preview.TotalRows} filas en el archivo.";
                // Errors from an earlier import are cleared once a new file is loaded.
                Errores = new List<string>();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al leer el archivo: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async Task ImportarAsync()
        {
            // Only a direct call can reach this with no mapping, since the command's CanExecute
            // already requires one.
            if (Mapping == null) return;
            try
            {
                var resultado = await _importService.ImportDataAsync(Mapping, _temporada);
                Resumen = $"Importados: {resultado.ImportedRows}. Rechazados: {resultado.RejectedRows}.";
                // Errors is replaced with the service's list, so the view shows only this run's
                // reasons.
                Errores = resultado.Errors;
                // The history entry records the imported count only, and it is written after the
                // summary is shown.
                await HistorialService.LogAsync($"Importación CSV: {resultado.ImportedRows} abonados en {_temporada.Nombre}",
                    HistorialService.Tipos.Abonados, "Abonado");
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al importar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The service is disposed only on an explicit Dispose, not from a finalizer.
            if (disposing) _importService.Dispose();
        }
    }
}
