using System.Windows;
using ClubManager.Helpers;
using Npgsql;

namespace ClubManager.Views
{
    /// <summary>
    /// Asks for the PostgreSQL server, tries the connection and saves it with
    /// ConnectionFileHelper. The database itself may not exist yet: the migrations create it.
    /// </summary>
    public partial class ConexionWindow : Window
    {
        public ConexionWindow()
        {
            InitializeComponent();
        }

        private async void Conectar_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = "";
            if (!int.TryParse(PuertoBox.Text, out int puerto))
            {
                ErrorText.Text = "El puerto no es válido.";
                return;
            }
            var cadena = new NpgsqlConnectionStringBuilder
            {
                Host = ServidorBox.Text.Trim(),
                Port = puerto,
                Database = BaseDatosBox.Text.Trim(),
                Username = UsuarioBox.Text.Trim(),
                Password = PasswordBox.Password
            };
            try
            {
                // The server is checked through its maintenance database, so a club database that
                // does not exist yet is no error.
                var prueba = new NpgsqlConnectionStringBuilder(cadena.ConnectionString) { Database = "postgres" };
                await using var conexion = new NpgsqlConnection(prueba.ConnectionString);
                await conexion.OpenAsync();
            }
            catch (Exception ex)
            {
                ErrorText.Text = $"No se pudo conectar: {ex.Message}";
                return;
            }
            ConnectionFileHelper.SaveConnectionString(cadena.ConnectionString);
            DialogResult = true;
        }
    }
}
