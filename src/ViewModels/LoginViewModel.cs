/*
 * Drives the sign-in form. Username and Password feed CanLogin, and LoginCommand runs LoginAsync.
 * LoginAsync looks up an active user and its permissions in a fresh ClubDbContext, then checks the
 * password with PasswordHelper. On success it fills UserSession.Instance and calls the onSuccess
 * callback; on a wrong match or any exception it only sets ErrorMessage, which HasError mirrors.
 * IsLoggingIn stays true for the whole attempt so the command stays disabled until the finally
 * block clears it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Callbacks supplied by the owner: _onSuccess runs only after UserSession has been filled,
        /// and _onCancel is bound directly to CancelCommand.
        /// </summary>
        private readonly Action _onSuccess;
        private readonly Action _onCancel;

        private string _username = "";
        private string _password = "";
        private string _errorMessage = "";
        private bool _isLoggingIn;

        public string Username
        {
            get => _username;
            // Each edit re-queries CanLogin, so the login command becomes enabled as soon as both
            // fields hold non-blank text.
            set { SetProperty(ref _username, value); RefreshLoginCanExecute(); }
        }

        public string Password
        {
            get => _password;
            set { SetProperty(ref _password, value); RefreshLoginCanExecute(); }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                SetProperty(ref _errorMessage, value);
                // HasError is computed from the backing field, so its change notice has to be
                // raised by hand after the field is set.
                OnPropertyChanged(nameof(HasError));
            }
        }

        public bool IsLoggingIn
        {
            get => _isLoggingIn;
            set
            {
                SetProperty(ref _isLoggingIn, value);
                // IsNotLoggingIn and the command's enabled state both depend on this flag, so both
                // are refreshed whenever it changes.
                OnPropertyChanged(nameof(IsNotLoggingIn));
                RefreshLoginCanExecute();
            }
        }

        public bool IsNotLoggingIn => !_isLoggingIn;
        public bool HasError => !string.IsNullOrEmpty(_errorMessage);

        public ICommand LoginCommand { get; }
        public ICommand CancelCommand { get; }

        public LoginViewModel(Action onSuccess, Action onCancel)
        {
            _onSuccess = onSuccess;
            _onCancel = onCancel;

            // LoginAsync catches its own exceptions, so the command does not see a failure; the
            // command is enabled only while CanLogin returns true.
            LoginCommand = new RelayCommand(async () => await LoginAsync(), CanLogin);
            CancelCommand = new RelayCommand(_onCancel);
        }

        /// <summary>
        /// Whitespace-only input counts as empty; for example, a Username of two spaces keeps the
        /// command disabled.
        /// </summary>
        private bool CanLogin() => !string.IsNullOrWhiteSpace(Username)
                                && !string.IsNullOrWhiteSpace(Password)
                                && !IsLoggingIn;

        private async Task LoginAsync()
        {
            // Set before the first await, so the command is disabled at once and any earlier error
            // text is cleared before the lookup starts.
            IsLoggingIn = true;
            ErrorMessage = "";

            try
            {
                await using var ctx = new ClubDbContext();
                // Only active accounts can match, and Permissions is loaded eagerly because the
                // session is filled with it below.
                var user = await ctx.Usuarios
                    .Include(u => u.Permissions)
                    .FirstOrDefaultAsync(u => u.NombreUsuario == Username && u.Activo);

                // An unknown user, a user without permissions and a wrong password all produce the
                // same message, and the method returns without setting a session.
                if (user?.Permissions == null || !PasswordHelper.Verify(Password, user.PasswordHash))
                {
                    ErrorMessage = "Usuario o contraseña incorrectos";
                    return;
                }

                // Migración transparente: si el hash existente está en el formato
                // legacy, lo reescribimos al formato actual y mostramos aviso
                // de seguridad al usuario.
                if (PasswordHelper.IsLegacyHash(user.PasswordHash))
                {
                    // Rehashes the plain password that was just verified, and saves before the
                    // session starts so that later logins take the normal path.
                    user.PasswordHash = PasswordHelper.Hash(Password);
                    await ctx.SaveChangesAsync();

                    // This branch logs in and calls _onSuccess without updating UltimoAcceso or
                    // writing the login history entry.
                    UserSession.Instance.Login(user, user.Permissions);

                    // El mensaje y la ventana de cambio de contraseña deben mostrarse
                    // en el hilo de UI: estamos en un continuation tras un await.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        System.Windows.MessageBox.Show(
                            "Tu contraseña usaba un formato de seguridad antiguo y ha sido migrada automáticamente.\n\n" +
                            "Por seguridad, te recomendamos cambiarla ahora.",
                            "Seguridad — Actualización de contraseña",
                            System.Windows.MessageBoxButton.OK,
                            System.Windows.MessageBoxImage.Information);

                        var window = new CambiarPasswordWindow
                        {
                            Owner = System.Windows.Application.Current.MainWindow
                        };
                        window.ShowDialog();
                    });

                    // Runs only after the message box and the modal change-password dialog have
                    // both closed.
                    _onSuccess();
                    return;
                }

                // Last access is stored in UTC and saved before the history entry, which
                // RegistrarLoginAsync writes through its own context.
                user.UltimoAcceso = DateTime.UtcNow;
                await ctx.SaveChangesAsync();
                await RegistrarLoginAsync(user.Id);

                // The session is set before the default-password check below, which verifies the
                // stored hash against a fixed value and, on a match, blocks in a modal dialog
                // before _onSuccess runs.
                UserSession.Instance.Login(user, user.Permissions);

                // Aviso de contraseña por defecto.
                if (PasswordHelper.Verify("Admin123!", user.PasswordHash))
                {
                    // El aviso y la ventana de cambio de contraseña deben mostrarse
                    // en el hilo de UI: estamos en un continuation tras un await.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        var window = new CambiarPasswordWindow
                        {
                            Owner = System.Windows.Application.Current.MainWindow
                        };
                        window.ShowDialog();
                    });
                }

                _onSuccess();
            }
            catch (Exception)
            {
                // Any exception from the lookup, the saves or the dialogs ends up here with one
                // generic message; the exception object is discarded.
                ErrorMessage = "Error al iniciar sesión";
            }
            finally
            {
                // Runs on every exit path, including the early returns inside try, so IsLoggingIn
                // is always reset and the command can be re-enabled.
                IsLoggingIn = false;
            }
        }

        /// <summary>
        /// Adds one HistorialAccion row in a separate context; every exception is swallowed, so a
        /// failure here never stops the login.
        /// </summary>
        private static async Task RegistrarLoginAsync(int userId)
        {
            try
            {
                await using var ctx = new ClubDbContext();
                ctx.HistorialAcciones.Add(new HistorialAccion
                {
                    UsuarioId = userId,
                    Accion = "Inicio de sesión",
                    TipoAccion = "Login",
                    FechaHora = DateTime.UtcNow
                });
                await ctx.SaveChangesAsync();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The cast is needed because the property is typed as ICommand; for any other
        /// implementation the null-conditional call does nothing.
        /// </summary>
        private void RefreshLoginCanExecute()
        {
            (LoginCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
    }
}
