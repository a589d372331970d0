/*
 * Team dialog: the form binds to a detached Equipo, and a save copies it into a new entity or the
 * tracked one of a fresh ClubDbContext before SaveChanges.
 */
using System.Windows;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.Views
{
    /// <summary>
    /// New or edited team of a season. The form edits a copy, so Cancel leaves the listed team as
    /// it was; DialogResult is true after a save, which makes the list reload.
    /// </summary>
    public partial class EquipoEditWindow : Window
    {
        private readonly Equipo? _original;
        private readonly Temporada _temporada;
        private readonly Equipo _edicion;

        public EquipoEditWindow(Equipo? equipo, Temporada temporada)
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            _original = equipo;
            _temporada = temporada;
            // TemporadaId is set up front so the edit copy belongs to the season even when the
            // team is new.
            _edicion = new Equipo { TemporadaId = temporada.Id };
            if (equipo != null) CopiarDatos(equipo, _edicion);
            Title = TituloText.Text = equipo == null ? "Nuevo equipo" : "Editar equipo";
            DataContext = _edicion;
        }

        /// <summary>
        /// Copies only the fourteen editable fields; Id, TemporadaId and FechaCreacion are never
        /// touched, so the same method serves both filling the form and saving it.
        /// </summary>
        private static void CopiarDatos(Equipo origen, Equipo destino)
        {
            destino.Nombre = origen.Nombre;
            destino.Ciudad = origen.Ciudad;
            destino.Estadio = origen.Estadio;
            destino.Presidente = origen.Presidente;
            destino.Entrenador = origen.Entrenador;
            destino.Fundacion = origen.Fundacion;
            destino.Web = origen.Web;
            destino.Email = origen.Email;
            destino.Telefono = origen.Telefono;
            destino.Direccion = origen.Direccion;
            destino.RutaEscudo = origen.RutaEscudo;
            destino.RutaFoto = origen.RutaFoto;
            destino.Observaciones = origen.Observaciones;
            destino.EsEquipoPropio = origen.EsEquipoPropio;
        }

        private void Guardar_Click(object sender, RoutedEventArgs e)
        {
            // Only the name is checked; an empty or whitespace name stops the save and leaves the
            // window open.
            if (string.IsNullOrWhiteSpace(_edicion.Nombre))
            {
                MessageBox.Show("El nombre del equipo es obligatorio.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                using var ctx = new ClubDbContext();
                Equipo equipo;
                if (_original == null)
                {
                    // A new team takes its TemporadaId from the season and its creation time in
                    // UTC here, not from the form copy.
                    equipo = new Equipo { TemporadaId = _temporada.Id, FechaCreacion = DateTime.UtcNow };
                    ctx.Equipos.Add(equipo);
                }
                else
                {
                    // An edit reloads the row by Id in this context so the tracked entity is
                    // changed; a row deleted meanwhile throws into the catch below and the window
                    // stays open.
                    equipo = ctx.Equipos.FirstOrDefault(x => x.Id == _original.Id)
                        ?? throw new InvalidOperationException("El equipo ya no existe.");
                }
                CopiarDatos(_edicion, equipo);
                ctx.SaveChanges();
                // Reached only after SaveChanges succeeds; setting DialogResult also closes the
                // window.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al guardar el equipo: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
