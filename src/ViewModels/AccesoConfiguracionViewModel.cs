/*
 * Edits the single access-control configuration record, read with FirstOrDefault from
 * ClubDbContext. The constructor loads that row into properties whose setters clamp numeric
 * values, and the commands then act on them. Guardar validates a new PIN, copies every setting
 * back to the row (creating the row if it is absent), stores only a hash of the PIN, logs to
 * HistorialService and closes the hosting window. Restablecer changes only the in-memory values.
 * The PIN box never shows the stored PIN, and an empty PinAcceso leaves the current hash
 * untouched. Guardar and Cancelar both find the window as the one whose DataContext is this
 * instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.ViewModels
{
    public class AccesoConfiguracionViewModel : BaseViewModel
    {
        /// <summary>
        /// These initial values are the defaults used when no configuration row exists. Restablecer
        /// assigns the same values by hand, apart from the folder, so both places must change
        /// together.
        /// </summary>
        private int _maxIntentosPorMinuto = 3;
        private int _tiempoEsperaSegundos = 3;
        private bool _reproducirSonidos = true;
        private int _tiempoPantallaResultado = 3;
        private bool _modoPantallaCompleta = true;
        private bool _mostrarEstadisticas = true;
        private bool _guardarRegistroAutomatico = true;
        private bool _exportarRegistroAlFinalizar = false;
        private string _carpetaRegistros = "";
        private bool _monitoreoContinuoNfc = true;
        private int _intervaloLecturaNfc = 1000;
        /// <summary>
        /// The reader status is display-only and never saved, and it starts as not detected each
        /// time the view model is built.
        /// </summary>
        private string _estadoLectorNfc = "⚡ No detectado";
        private System.Windows.Media.Brush _colorEstadoNfc = System.Windows.Media.Brushes.Gray;
        private bool _permitirSoloUnAccesoPorPartido = true;
        private bool _permitirAccesoSinNfc = true;
        private bool _validarFechaAbono = true;
        private bool _registrarSalidas = false;
        /// <summary>
        /// Holds only a newly typed PIN in plain text. Empty or whitespace means the stored hash is
        /// kept.
        /// </summary>
        private string _pinAcceso = "";
        /// <summary>
        /// Reflects whether the stored row has a non-empty PinAccesoHash, not whether PinAcceso has
        /// text.
        /// </summary>
        private bool _tienePinConfigurado = false;

        public AccesoConfiguracionViewModel()
        {
            GuardarCommand = new RelayCommand(Guardar);
            CancelarCommand = new RelayCommand(Cancelar);
            RestablecerCommand = new RelayCommand(Restablecer);
            SeleccionarCarpetaCommand = new RelayCommand(SeleccionarCarpeta);
            // The async lambda lets the test wait on the delay and the reader without blocking the
            // UI thread.
            ProbarLectorNfcCommand = new RelayCommand(async () => await ProbarLectorNfc());
            EliminarPinCommand = new RelayCommand(EliminarPin);

            // Loading in the constructor means each new instance shows the current database row
            // and drops any unsaved edits made in an earlier window.
            CargarConfiguracion();
            InicializarEstadoNfc();
        }

        public int MaxIntentosPorMinuto
        {
            get => _maxIntentosPorMinuto;
            // Clamped to 1..10, so assigning 0 stores 1 and assigning 15 stores 10.
            // CargarConfiguracion goes through this setter, so out-of-range database values are
            // also clamped on load and then saved clamped.
            set => SetProperty(ref _maxIntentosPorMinuto, Math.Max(1, Math.Min(10, value)));
        }

        public int TiempoEsperaSegundos
        {
            get => _tiempoEsperaSegundos;
            // Uses the same 1..10 clamp as MaxIntentosPorMinuto.
            set => SetProperty(ref _tiempoEsperaSegundos, Math.Max(1, Math.Min(10, value)));
        }

        public bool ReproducirSonidos
        {
            get => _reproducirSonidos;
            set => SetProperty(ref _reproducirSonidos, value);
        }

        public int TiempoPantallaResultado
        {
            get => _tiempoPantallaResultado;
            set => SetProperty(ref _tiempoPantallaResultado, Math.Max(1, Math.Min(10, value)));
        }

        public bool ModoPantallaCompleta
        {
            get => _modoPantallaCompleta;
            set => SetProperty(ref _modoPantallaCompleta, value);
        }

        public bool MostrarEstadisticas
        {
            get => _mostrarEstadisticas;
            set => SetProperty(ref _mostrarEstadisticas, value);
        }

        public bool GuardarRegistroAutomatico
        {
            get => _guardarRegistroAutomatico;
            set => SetProperty(ref _guardarRegistroAutomatico, value);
        }

        public bool ExportarRegistroAlFinalizar
        {
            get => _exportarRegistroAlFinalizar;
            set => SetProperty(ref _exportarRegistroAlFinalizar, value);
        }

        public string CarpetaRegistros
        {
            get => _carpetaRegistros;
            set => SetProperty(ref _carpetaRegistros, value);
        }

        public bool MonitoreoContinuoNfc
        {
            get => _monitoreoContinuoNfc;
            set => SetProperty(ref _monitoreoContinuoNfc, value);
        }

        public int IntervaloLecturaNfc
        {
            get => _intervaloLecturaNfc;
            // Clamped to 500..5000, so 200 becomes 500 and the default 1000 passes through
            // unchanged.
            set => SetProperty(ref _intervaloLecturaNfc, Math.Max(500, Math.Min(5000, value)));
        }

        public string EstadoLectorNfc
        {
            get => _estadoLectorNfc;
            set => SetProperty(ref _estadoLectorNfc, value);
        }

        public System.Windows.Media.Brush ColorEstadoNfc
        {
            get => _colorEstadoNfc;
            set => SetProperty(ref _colorEstadoNfc, value);
        }

        public bool PermitirSoloUnAccesoPorPartido
        {
            get => _permitirSoloUnAccesoPorPartido;
            set => SetProperty(ref _permitirSoloUnAccesoPorPartido, value);
        }

        public bool PermitirAccesoSinNfc
        {
            get => _permitirAccesoSinNfc;
            set => SetProperty(ref _permitirAccesoSinNfc, value);
        }

        public bool ValidarFechaAbono
        {
            get => _validarFechaAbono;
            set => SetProperty(ref _validarFechaAbono, value);
        }

        public bool RegistrarSalidas
        {
            get => _registrarSalidas;
            set => SetProperty(ref _registrarSalidas, value);
        }

        public string PinAcceso
        {
            get => _pinAcceso;
            set => SetProperty(ref _pinAcceso, value);
        }

        public bool TienePinConfigurado
        {
            get => _tienePinConfigurado;
            set => SetProperty(ref _tienePinConfigurado, value);
        }

        public ICommand GuardarCommand { get; }
        public ICommand CancelarCommand { get; }
        public ICommand RestablecerCommand { get; }
        public ICommand SeleccionarCarpetaCommand { get; }
        public ICommand ProbarLectorNfcCommand { get; }
        public ICommand EliminarPinCommand { get; }

        private void CargarConfiguracion()
        {
            using var context = new ClubDbContext();
            // Only the first row is read. When the table is empty, the field defaults stay in
            // place.
            var config = context.ConfiguracionControlAcceso.FirstOrDefault();

            if (config != null)
            {
                MaxIntentosPorMinuto = config.MaxIntentosPorMinuto;
                TiempoEsperaSegundos = config.TiempoEsperaSegundos;
                ReproducirSonidos = config.ReproducirSonidos;
                TiempoPantallaResultado = config.TiempoPantallaResultado;
                ModoPantallaCompleta = config.ModoPantallaCompleta;
                MostrarEstadisticas = config.MostrarEstadisticas;
                GuardarRegistroAutomatico = config.GuardarRegistroAutomatico;
                ExportarRegistroAlFinalizar = config.ExportarRegistroAlFinalizar;
                // A null folder from the database becomes empty, so the fallback below applies.
                CarpetaRegistros = config.CarpetaRegistros ?? "";
                MonitoreoContinuoNfc = config.MonitoreoContinuoNfc;
                IntervaloLecturaNfc = config.IntervaloLecturaNfc;
                PermitirSoloUnAccesoPorPartido = config.PermitirSoloUnAccesoPorPartido;
                PermitirAccesoSinNfc = config.PermitirAccesoSinNfc;
                ValidarFechaAbono = config.ValidarFechaAbono;
                RegistrarSalidas = config.RegistrarSalidas;
                // Only the presence of a hash is exposed; the hash itself is never loaded into the
                // view model.
                TienePinConfigurado = !string.IsNullOrEmpty(config.PinAccesoHash);
            }

            // An empty or whitespace folder falls back to a Registros folder under the application
            // base directory. That folder is created right away, so later writes find it.
            if (string.IsNullOrWhiteSpace(CarpetaRegistros))
            {
                CarpetaRegistros = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registros");
                if (!Directory.Exists(CarpetaRegistros))
                {
                    Directory.CreateDirectory(CarpetaRegistros);
                }
            }
            // Cleared so the PIN box starts empty. Leaving it empty on save keeps the existing
            // hash.
            PinAcceso = "";
        }

        private void Guardar()
        {
            // Validar PIN si se ingresó uno nuevo
            if (!string.IsNullOrWhiteSpace(PinAcceso))
            {
                // Rejects anything other than 4 to 8 digits before the database is touched: "123"
                // and "12a45" fail, while "0042" passes. char.IsDigit also accepts non-ASCII
                // decimal digits.
                if (PinAcceso.Length < 4 || PinAcceso.Length > 8 || !PinAcceso.All(char.IsDigit))
                {
                    MessageBox.Show("El PIN debe ser numérico de 4 a 8 dígitos.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }
            }

            using var context = new ClubDbContext();
            var config = context.ConfiguracionControlAcceso.FirstOrDefault();
            
            // With no row yet, a new one is created and stamped with its UTC creation time. The
            // copy below then fills in every setting.
            if (config == null)
            {
                config = new ConfiguracionControlAcceso
                {
                    FechaCreacion = DateTime.UtcNow
                };
                context.ConfiguracionControlAcceso.Add(config);
            }

            config.MaxIntentosPorMinuto = MaxIntentosPorMinuto;
            config.TiempoEsperaSegundos = TiempoEsperaSegundos;
            config.ReproducirSonidos = ReproducirSonidos;
            config.TiempoPantallaResultado = TiempoPantallaResultado;
            config.ModoPantallaCompleta = ModoPantallaCompleta;
            config.MostrarEstadisticas = MostrarEstadisticas;
            config.GuardarRegistroAutomatico = GuardarRegistroAutomatico;
            config.ExportarRegistroAlFinalizar = ExportarRegistroAlFinalizar;
            config.CarpetaRegistros = CarpetaRegistros;
            config.MonitoreoContinuoNfc = MonitoreoContinuoNfc;
            config.IntervaloLecturaNfc = IntervaloLecturaNfc;
            config.PermitirSoloUnAccesoPorPartido = PermitirSoloUnAccesoPorPartido;
            config.PermitirAccesoSinNfc = PermitirAccesoSinNfc;
            config.ValidarFechaAbono = ValidarFechaAbono;
            config.RegistrarSalidas = RegistrarSalidas;

            // Solo actualizar PIN si se ingresó uno nuevo
            if (!string.IsNullOrWhiteSpace(PinAcceso))
            {
                // Only the result of PasswordHelper.Hash is persisted. PinAcceso itself is not
                // cleared here.
                config.PinAccesoHash = PasswordHelper.Hash(PinAcceso);
                TienePinConfigurado = true;
            }

            config.FechaModificacion = DateTime.UtcNow;
            // Saves before logging and confirming, so an exception here skips both the history
            // entry and the success message.
            context.SaveChanges();

            HistorialService.Log("Configuración de control de acceso guardada",
                "Configuracion");

            MessageBox.Show("Configuración guardada correctamente.", "Éxito",
                MessageBoxButton.OK, MessageBoxImage.Information);

            // Cerrar la ventana después de guardar
            var window = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(w => w.DataContext == this);
            
            // Setting DialogResult requires a window opened with ShowDialog, so this view is
            // expected to be shown modally. If no window has this DataContext, the values are
            // saved but nothing closes.
            if (window != null)
            {
                window.DialogResult = true;
                window.Close();
            }
        }

        private void EliminarPin()
        {
            var result = MessageBox.Show("¿Eliminar el PIN de acceso? La web de control quedará sin protección.",
                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            
            // Deleting needs an explicit Yes; any other answer leaves the stored hash untouched.
            if (result != MessageBoxResult.Yes)
                return;

            using var context = new ClubDbContext();
            var config = context.ConfiguracionControlAcceso.FirstOrDefault();
            // If no configuration row exists there is nothing to clear, but the log entry, the UI
            // reset and the message below still run.
            if (config != null)
            {
                config.PinAccesoHash = null;
                config.FechaModificacion = DateTime.UtcNow;
                context.SaveChanges();
            }

            HistorialService.Log("PIN de acceso eliminado",
                "Configuracion");

            TienePinConfigurado = false;
            PinAcceso = "";
            MessageBox.Show("PIN eliminado. La web de acceso es ahora de libre acceso.", "Información",
                MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void Restablecer()
        {
            var result = MessageBox.Show("¿Está seguro de restablecer la configuración a valores predeterminados?",
                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Question);
            
            if (result == MessageBoxResult.Yes)
            {
                // Only the in-memory values change, and nothing reaches the database until Guardar
                // runs. TienePinConfigurado and the stored PIN hash are left as they are.
                MaxIntentosPorMinuto = 3;
                TiempoEsperaSegundos = 3;
                ReproducirSonidos = true;
                TiempoPantallaResultado = 3;
                ModoPantallaCompleta = true;
                MostrarEstadisticas = true;
                GuardarRegistroAutomatico = true;
                ExportarRegistroAlFinalizar = false;
                MonitoreoContinuoNfc = true;
                IntervaloLecturaNfc = 1000;
                PermitirSoloUnAccesoPorPartido = true;
                PermitirAccesoSinNfc = true;
                ValidarFechaAbono = true;
                RegistrarSalidas = false;
                PinAcceso = "";

                // Unlike CargarConfiguracion, this does not create the folder on disk.
                CarpetaRegistros = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Registros");
                MessageBox.Show("Configuración restablecida.", "Información",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private void Cancelar()
        {
            // Closes without saving or setting DialogResult. Unsaved edits stay only in this
            // instance, and the next instance reloads from the database.
            var window = Application.Current.Windows
                .OfType<Window>()
                .FirstOrDefault(w => w.DataContext == this);
            
            window?.Close();
        }

        private void SeleccionarCarpeta()
        {
            try
            {
                using var dialog = new System.Windows.Forms.FolderBrowserDialog();
                dialog.Description = "Seleccionar carpeta para registros";
                // Opens the WinForms folder picker at the current folder. Only an OK result
                // replaces CarpetaRegistros, and any exception is shown as a warning instead of
                // being thrown on.
                dialog.SelectedPath = CarpetaRegistros;
                
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    CarpetaRegistros = dialog.SelectedPath;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error seleccionando carpeta: " + ex.Message, "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void InicializarEstadoNfc()
        {
            // The status stays in the grey not-detected state until ProbarLectorNfc runs.
            EstadoLectorNfc = "⚡ No detectado";
            ColorEstadoNfc = System.Windows.Media.Brushes.Gray;
        }

        private async Task ProbarLectorNfc()
        {
            EstadoLectorNfc = "🔄 Probando...";
            ColorEstadoNfc = System.Windows.Media.Brushes.Orange;
            
            // The orange testing state is set first and stays visible for two seconds before the
            // real detection starts.
            await Task.Delay(2000);
            
            var nfcAvailable = await VerificarDisponibilidadNfc();
            
            // A reader that answers gives green with an information box; otherwise the status
            // turns red with a warning.
            if (nfcAvailable)
            {
                EstadoLectorNfc = "✅ Conectado";
                ColorEstadoNfc = System.Windows.Media.Brushes.Green;
                MessageBox.Show("Lector NFC detectado y funcionando correctamente.", "Prueba NFC",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                EstadoLectorNfc = "❌ No disponible";
                ColorEstadoNfc = System.Windows.Media.Brushes.Red;
                MessageBox.Show("No se detectó ningún lector NFC compatible.", "Prueba NFC",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private async Task<bool> VerificarDisponibilidadNfc()
        {
            // Asks the PC/SC reader through its detection, as the NFC writer window does.
            using var nfc = new NfcService();
            // The NfcService is disposed once the detection result is read, and only its
            // Disponible flag is used.
            return (await nfc.DetectReaderAsync()).Disponible;
        }
    }
}
