/*
 * Checks the two new passwords against each other first, then reloads the user from the database
 * and verifies the current password before saving the hash of the new one.
 */
using System.Windows;
using ClubManager.Data;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.Views
{
    /// <summary>
    /// Changes the signed-in user's password: the current one must verify and the two new ones
    /// match.
    /// </summary>
    public partial class CambiarPasswordWindow : Window
    {
        public CambiarPasswordWindow()
        {
            InitializeComponent();
        }

        private async void Guardar_Click(object sender, RoutedEventArgs e)
        {
            var usuarioSesion = UserSession.Instance.CurrentUser;
            // With no signed-in user it returns without a message.
            if (usuarioSesion == null) return;
            if (string.IsNullOrWhiteSpace(NuevaBox.Password) || NuevaBox.Password != RepetirBox.Password)
            {
                ErrorText.Text = "Las contraseñas nuevas no coinciden.";
                return;
            }

            using var ctx = new ClubDbContext();
            var usuario = await ctx.Usuarios.FindAsync(usuarioSesion.Id);
            // Verifies against the stored hash, not the session copy. A user that no longer exists
            // gets the same message.
            if (usuario == null || !PasswordHelper.Verify(ActualBox.Password, usuario.PasswordHash))
            {
                ErrorText.Text = "La contraseña actual no es correcta.";
                return;
            }
            usuario.PasswordHash = PasswordHelper.Hash(NuevaBox.Password);
            await ctx.SaveChangesAsync();
            // Keeps the session copy in step with the saved hash.
            usuarioSesion.PasswordHash = usuario.PasswordHash;
            await HistorialService.LogAsync("Contraseña cambiada", "Editar", "Usuario", usuario.Id);
            DialogResult = true;
        }
    }
}
