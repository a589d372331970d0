/*
 * Edits the club settings for a season. The constructor loads the settings object from
 * ConfiguracionService and fills it with the printers that CardPrintService finds. The three
 * commands then work on that one object: Guardar writes it, Exportar copies it to a chosen JSON
 * file, and Importar replaces it with a file's contents without saving. Errors are shown in
 * message boxes.
 */
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.Win32;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Edits the club's settings row: its data and print options, with export and import to a
    /// JSON file.
    /// </summary>
    public class ConfiguracionViewModel : BaseViewModel
    {
        /// <summary>
        /// The view model creates and uses its own service instance for loading, saving, export and
        /// import.
        /// </summary>
        private readonly IConfiguracionService _configuracionService = new ConfiguracionService();
        private Configuracion _configuracion;

        public ConfiguracionViewModel(Temporada temporada)
        {
            Temporada = temporada;
            _configuracion = _configuracionService.GetConfiguracion();
            // The printer list is gathered when the view model is built, so the print options can
            // offer the printers present now.
            _configuracion.OpcionesImpresion.ImpresorasDisponibles =
                new CardPrintService(new TemplateService(), _configuracionService).GetImpresorasDisponibles();
            GuardarCommand = new RelayCommand(Guardar);
            ExportarCommand = new RelayCommand(Exportar);
            ImportarCommand = new RelayCommand(Importar);
        }

        public Temporada Temporada { get; }

        public Configuracion Configuracion
        {
            get => _configuracion;
            // Private so that only Importar swaps the whole object; SetProperty then raises the
            // change so the form rebinds to the new values.
            private set => SetProperty(ref _configuracion, value);
        }

        /// <summary>
        /// Both lists come from static members of OpcionesImpresionClub, the same for every
        /// instance.
        /// </summary>
        public List<TamañoPapelItem> TamañosPapel => OpcionesImpresionClub.TamañosPapelDisponibles;
        public List<CalidadImpresionItem> Calidades => OpcionesImpresionClub.CalidadesDisponibles;

        public ICommand GuardarCommand { get; }
        public ICommand ExportarCommand { get; }
        public ICommand ImportarCommand { get; }

        private void Guardar()
        {
            try
            {
                _configuracionService.SaveConfiguracion(Configuracion);
                HistorialService.Log("Configuración guardada", "Editar", "Configuracion", Configuracion.Id);
                MessageBox.Show("Configuración guardada.", "Configuración", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al guardar la configuración: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Exportar()
        {
            var dialogo = new SaveFileDialog { Filter = "Configuración (*.json)|*.json", FileName = "configuracion.json" };
            // A cancelled dialog leaves nothing written.
            if (dialogo.ShowDialog() != true) return;
            try
            {
                _configuracionService.ExportConfiguracion(Configuracion, dialogo.FileName);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al exportar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>The imported values replace the form's; they are written on Guardar.</summary>
        private void Importar()
        {
            var dialogo = new OpenFileDialog { Filter = "Configuración (*.json)|*.json" };
            if (dialogo.ShowDialog() != true) return;
            try
            {
                var importada = _configuracionService.ImportConfiguracion(dialogo.FileName);
                // The imported object takes the current row's Id, creation date and season, so
                // later saves go to the same settings row.
                importada.Id = Configuracion.Id;
                importada.FechaCreacion = Configuracion.FechaCreacion;
                importada.TemporadaId = Configuracion.TemporadaId;
                // The printer list is kept from the current object, because it reflects this
                // machine rather than the imported file.
                importada.OpcionesImpresion.ImpresorasDisponibles = Configuracion.OpcionesImpresion.ImpresorasDisponibles;
                Configuracion = importada;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al importar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
