using System.Windows;
using ClubManager.Data;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.ViewModels;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager
{
    /// <summary>
    /// Runs the start: startup window (EULA and progress), database connection and schema, club
    /// activation, first-run setup, login and then the main window.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>Live notifications of the club portal, set after login.</summary>
        public static ISignalRService? SignalR { get; set; }

        private StartupWindow? _startupWindow;
        private StartupProgressViewModel? _progreso;
        private bool _iniciando;
        private readonly UpdateService _actualizaciones = new();
        private ToastNotificationService? _toasts;
        private UsuarioConexion? _conexion;

        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            InstallationIdProvider.EnsureInitialized();
            ScreenshotHelper.RegisterGlobalShortcuts();

            _progreso = new StartupProgressViewModel();
            _startupWindow = new StartupWindow(_progreso);
            // Closing the startup window before the login shows (the EULA refused, or the start
            // abandoned) ends the program.
            _startupWindow.Closed += (_, _) => { if (MainWindow == _startupWindow) Shutdown(); };
            MainWindow = _startupWindow;
            _startupWindow.Show();

            if (EulaService.NeedsAcceptance())
            {
                _progreso.EulaText = EulaService.LoadEulaText();
                _progreso.ShowEula = true;
                await _progreso.WaitEulaAcceptanceAsync();
                EulaService.AcceptCurrentEula();
            }

            // RetryCommand clears the error and CanRetry; the start then runs again.
            _progreso.PropertyChanged += async (_, a) =>
            {
                if (a.PropertyName == nameof(StartupProgressViewModel.CanRetry) && !_progreso.CanRetry && !_progreso.HasError)
                    await IniciarAsync();
            };
            await IniciarAsync();
        }

        private async Task IniciarAsync()
        {
            if (_iniciando || _progreso == null || _startupWindow == null) return;
            _iniciando = true;
            _progreso.InitializationRunning = true;
            try
            {
                _progreso.SetStatus("Conexión con la base de datos", 10);
                if (!ConnectionFileHelper.HasConnectionString())
                {
                    var conexion = new ConexionWindow { Owner = _startupWindow };
                    if (conexion.ShowDialog() != true)
                    {
                        Shutdown();
                        return;
                    }
                }

                _progreso.SetStatus("Preparando la base de datos", 30);
                await Task.Run(() =>
                {
                    using var ctx = new ClubDbContext();
                    ctx.Database.Migrate();
                });

                _progreso.SetStatus("Activación del club", 60);
                if (!TenantInfoHelper.HasActivation())
                    new ActivacionWindow { Owner = _startupWindow }.ShowDialog();
                await PlanLimitsService.SyncLimitsFromApiAsync();

                _progreso.SetStatus("Configuración del club", 80);
                bool hayTemporada;
                using (var ctx = new ClubDbContext())
                    hayTemporada = await ctx.Temporadas.AnyAsync();
                if (!hayTemporada)
                {
                    var inicial = new ConfiguracionInicialWindow { Owner = _startupWindow };
                    if (inicial.ShowDialog() != true)
                    {
                        Shutdown();
                        return;
                    }
                    await GuardarConfiguracionInicialAsync((ConfiguracionInicialViewModel)inicial.DataContext);
                }

                _progreso.SetStatus("Inicio de sesión", 100);
                MostrarLogin();
                _startupWindow.Close();
            }
            catch (Exception ex)
            {
                _progreso.SetError($"No se pudo iniciar: {ex.Message}");
            }
            finally
            {
                _iniciando = false;
            }
        }

        /// <summary>
        /// Saves what the first-run window collected: the first season (July to June, active), the
        /// club's name and the administrator's data and password.
        /// </summary>
        private static async Task GuardarConfiguracionInicialAsync(ConfiguracionInicialViewModel datos)
        {
            using var ctx = new ClubDbContext();
            // The season is saved first for its id; the transaction keeps the whole save one step.
            using var transaccion = await ctx.Database.BeginTransactionAsync();
            int anioInicio = int.Parse(datos.TemporadaActual.Split('-')[0]);
            var temporada = new Temporada
            {
                Nombre = datos.TemporadaActual,
                FechaInicio = new DateTime(anioInicio, 7, 1, 0, 0, 0, DateTimeKind.Utc),
                FechaFin = new DateTime(anioInicio + 1, 6, 30, 0, 0, 0, DateTimeKind.Utc),
                EsActiva = true
            };
            ctx.Temporadas.Add(temporada);
            await ctx.SaveChangesAsync();

            var configuracion = await ctx.Configuracion.FirstAsync();
            configuracion.NombreClub = datos.NombreClub.Trim();
            configuracion.TemporadaId = temporada.Id;
            configuracion.FechaModificacion = DateTime.UtcNow;

            // A blank field keeps the seeded value, so the administrator can still sign in.
            var admin = await ctx.Usuarios.OrderBy(u => u.Id).FirstAsync(u => u.Rol == "SuperAdministrador");
            if (!string.IsNullOrWhiteSpace(datos.AdminNombre))
                admin.NombreCompleto = datos.AdminNombre.Trim();
            if (!string.IsNullOrWhiteSpace(datos.AdminEmail))
                admin.Email = datos.AdminEmail.Trim();
            if (!string.IsNullOrWhiteSpace(datos.AdminUsuario))
                admin.NombreUsuario = datos.AdminUsuario.Trim();
            if (!string.IsNullOrWhiteSpace(datos.AdminPassword))
                admin.PasswordHash = PasswordHelper.Hash(datos.AdminPassword);

            await ctx.SaveChangesAsync();
            await transaccion.CommitAsync();
        }

        private void MostrarLogin()
        {
            var login = new LoginWindow();
            bool correcto = false;
            login.DataContext = new LoginViewModel(
                onSuccess: async () =>
                {
                    correcto = true;
                    await AbrirVentanaPrincipalAsync(login);
                },
                onCancel: Shutdown);
            // Closing the login window without signing in ends the program.
            login.Closed += (_, _) => { if (!correcto) Shutdown(); };
            MainWindow = login;
            login.Show();
        }

        /// <summary>Shows the main window and closes the login window at once.</summary>
        private async Task AbrirVentanaPrincipalAsync(Window login)
        {
            var temporada = MainViewModel.CargarTemporadaActiva();
            if (temporada == null)
            {
                MessageBox.Show("No hay ninguna temporada.", "ClubManager", MessageBoxButton.OK, MessageBoxImage.Error);
                Shutdown();
                return;
            }

            // Nothing on the login window answers while the main window is being opened.
            login.IsEnabled = false;
            AbrirConexion();
            // The sections subscribe to App.SignalR when they are created, so it connects first.
            if (SignalR == null)
            {
                SignalR = new SignalRService();
                await SignalR.ConectarAsync();
                _toasts = new ToastNotificationService();
                _toasts.Suscribir(SignalR);
            }

            var viewModel = new MainViewModel(temporada);
            var ventana = new MainWindow(viewModel);
            bool cerrandoSesion = false;
            viewModel.SesionCerrada += () =>
            {
                cerrandoSesion = true;
                CerrarConexion();
                MostrarLogin();
                ventana.Close();
            };
            ventana.Closed += (_, _) => { if (!cerrandoSesion) Shutdown(); };
            MainWindow = ventana;
            ventana.Show();
            login.Close();

            await ComprobarActualizacionAsync();
            await _actualizaciones.ShowWhatsNewIfUpdatedAsync(ventana);
            foreach (var anuncio in await AnuncioService.GetAnunciosActivosAsync())
                MessageBox.Show(ventana, anuncio.Mensaje, anuncio.Titulo, MessageBoxButton.OK,
                    anuncio.Severidad == "info" ? MessageBoxImage.Information : MessageBoxImage.Warning);
        }

        /// <summary>
        /// Offers the update the portal announces; a declined optional version is not offered
        /// again.
        /// </summary>
        private async Task ComprobarActualizacionAsync()
        {
            var resultado = await _actualizaciones.CheckApiForUpdateAsync();
            if (resultado?.HayActualizacion != true || string.IsNullOrWhiteSpace(resultado.UltimaVersion)) return;
            if (!resultado.EsObligatoria && UpdateService.GetDeferredVersion() == resultado.UltimaVersion) return;

            var respuesta = MessageBox.Show(
                $"Hay una nueva versión ({resultado.UltimaVersion}).\n\n{resultado.Changelog}\n\n¿Actualizar ahora?",
                resultado.Titulo ?? "Actualización disponible", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (respuesta != MessageBoxResult.Yes)
            {
                UpdateService.SetDeferredVersion(resultado.UltimaVersion);
                return;
            }
            try
            {
                var info = await _actualizaciones.CheckForUpdateAsync();
                if (info == null) return;
                await _actualizaciones.DownloadUpdateAsync(info);
                _actualizaciones.ApplyUpdateAndRestart(info);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"No se pudo actualizar: {ex.Message}", "Actualización", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>Opens this machine's row of connected machines, closed at logout and exit.</summary>
        private void AbrirConexion()
        {
            try
            {
                using var ctx = new ClubDbContext();
                _conexion = new UsuarioConexion { EquipoId = InstallationIdProvider.InstallationId };
                ctx.UsuariosConectados.Add(_conexion);
                ctx.SaveChanges();
            }
            catch (Exception) { _conexion = null; }
        }

        private void CerrarConexion()
        {
            if (_conexion == null) return;
            try
            {
                using var ctx = new ClubDbContext();
                _conexion.FechaFin = DateTime.UtcNow;
                _conexion.Activa = false;
                ctx.UsuariosConectados.Update(_conexion);
                ctx.SaveChanges();
            }
            catch (Exception) { }
            _conexion = null;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            CerrarConexion();
            UserSession.Instance.Logout();
            _toasts?.Dispose();
            SignalR?.DisposeAsync().AsTask().Wait(TimeSpan.FromSeconds(3));
            base.OnExit(e);
        }
    }
}
