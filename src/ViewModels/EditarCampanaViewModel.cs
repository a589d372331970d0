/*
 * Backs a WPF form that creates or edits a Campana within a Temporada, holding each field as
 * bindable text or flags plus a list of editable variant options. The constructor picks the mode
 * from whether a campaign is passed in, copies that campaign's values into the form when editing,
 * and wires commands that add, remove or replace options. Saving validates the text fields and
 * opens a fresh ClubDbContext. It then loads or creates the row, overwrites its fields and
 * rebuilds its options, and raises SaveCompleted only after the database write succeeds.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    public class EditarCampanaViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Only its Id is used when saving; the row is reloaded from a new context rather than
        /// reusing this instance.
        /// </summary>
        private readonly Campana? _original;
        /// <summary>
        /// Supplies TemporadaId for new campaigns only; edits keep the season already stored.
        /// </summary>
        private readonly Models.Temporada _temporada;
        private readonly bool _isEditing;

        // ── Propiedades del formulario ─────────────────────────────────────
        private string _nombre = "";
        private string _descripcion = "";
        /// <summary>
        /// Price and order are kept as text so the user can type freely; they are parsed only in
        /// GuardarAsync.
        /// </summary>
        private string _precioTexto = "0";
        private string _ordenTexto = "0";
        private bool _activa = true;
        private bool _visibleEnWeb = true;
        /// <summary>
        /// The literal "Sin variante" means no variant and is compared by value in TieneVariante
        /// and GuardarAsync, so it must match the first entry of TiposVarianteDisponibles exactly.
        /// </summary>
        private string _tipoVarianteSeleccionado = "Sin variante";

        public string WindowTitle { get; }

        public string Nombre
        {
            get => _nombre;
            set { _nombre = value; OnPropertyChanged(); }
        }

        public string Descripcion
        {
            get => _descripcion;
            set { _descripcion = value; OnPropertyChanged(); }
        }

        public string PrecioTexto
        {
            get => _precioTexto;
            set { _precioTexto = value; OnPropertyChanged(); }
        }

        public string OrdenTexto
        {
            get => _ordenTexto;
            set { _ordenTexto = value; OnPropertyChanged(); }
        }

        public bool Activa
        {
            get => _activa;
            set { _activa = value; OnPropertyChanged(); }
        }

        public bool VisibleEnWeb
        {
            get => _visibleEnWeb;
            set { _visibleEnWeb = value; OnPropertyChanged(); }
        }

        public string TipoVarianteSeleccionado
        {
            get => _tipoVarianteSeleccionado;
            // TieneVariante is computed from this value, so its change is announced here too, or
            // bindings to it would not refresh.
            set { _tipoVarianteSeleccionado = value; OnPropertyChanged(); OnPropertyChanged(nameof(TieneVariante)); }
        }

        public bool TieneVariante => TipoVarianteSeleccionado != "Sin variante";

        public ObservableCollection<string> TiposVarianteDisponibles { get; } =
            new ObservableCollection<string> { "Sin variante", "Talla", "Color", "Número", "Personalizado" };

        public ObservableCollection<OpcionEditable> Opciones { get; } =
            new ObservableCollection<OpcionEditable>();

        // ── Commands ──────────────────────────────────────────────────────
        public ICommand GuardarCommand { get; }
        public ICommand AgregarOpcionCommand { get; }
        public ICommand QuitarOpcionCommand { get; }
        public ICommand PlantillaTallasCommand { get; }
        public ICommand PlantillaNumericasCommand { get; }
        public ICommand PlantillaColoresCommand { get; }

        public event EventHandler<bool>? SaveCompleted;

        public EditarCampanaViewModel(Campana? campana, Models.Temporada temporada)
        {
            _original = campana;
            _temporada = temporada;
            _isEditing = campana != null;

            WindowTitle = _isEditing ? "✏\uFE0F Editar Campaña" : "➕ Nueva Campaña";

            // GuardarAsync catches its own exceptions, so failures reach the user only as message
            // boxes.
            GuardarCommand = new RelayCommand(async () => await GuardarAsync());
            AgregarOpcionCommand = new RelayCommand(() => Opciones.Add(new OpcionEditable ()));
            // A null parameter is ignored, and removing an item that is not in the list does
            // nothing.
            QuitarOpcionCommand = new RelayCommand<OpcionEditable>(o => { if (o != null) Opciones.Remove(o); });

            // Each template replaces the whole list through SetOpciones, discarding any options
            // typed before.
            PlantillaTallasCommand = new RelayCommand(() =>
                SetOpciones("XS", "S", "M", "L", "XL", "XXL", "3XL"));
            PlantillaNumericasCommand = new RelayCommand(() =>
                SetOpciones("2", "4", "6", "8", "10", "12", "14", "16"));
            PlantillaColoresCommand = new RelayCommand(() =>
                SetOpciones("Blanco", "Negro", "Rojo", "Azul", "Verde", "Amarillo"));

            // Precargar datos si estamos editando
            if (_isEditing && campana != null)
            {
                Nombre = campana.Nombre;
                Descripcion = campana.Descripcion ?? "";
                // F2 uses the current culture, so 12.5 shows as "12.50" or "12,50"; both parse
                // back to 12.50 on save.
                PrecioTexto = campana.Precio.ToString("F2");
                OrdenTexto = campana.Orden.ToString();
                Activa = campana.Activa;
                VisibleEnWeb = campana.VisibleEnWeb;

                if (!string.IsNullOrWhiteSpace(campana.TipoVariante))
                {
                    // A stored type outside the list shows as Personalizado, and saving then
                    // writes "Personalizado" in place of the old text.
                    TipoVarianteSeleccionado = TiposVarianteDisponibles.Contains(campana.TipoVariante)
                        ? campana.TipoVariante
                        : "Personalizado";
                }

                // Sorted so the form shows options in their stored order; only Valor is copied
                // because the order is renumbered on save.
                foreach (var o in campana.Opciones.OrderBy(o => o.Orden))
                    Opciones.Add(new OpcionEditable { Valor = o.Valor });
            }
        }

        private void SetOpciones(params string[] valores)
        {
            Opciones.Clear();
            foreach (var v in valores) Opciones.Add(new OpcionEditable { Valor = v });
        }

        private async System.Threading.Tasks.Task GuardarAsync()
        {
            // Validation runs before any context is opened, so a rejected form never touches the
            // database.
            if (string.IsNullOrWhiteSpace(Nombre))
            {
                System.Windows.MessageBox.Show("El nombre es obligatorio.", "Validación",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Comma becomes dot and parsing uses the invariant culture, so "12,50" and "12.50"
            // both give 12.50. Blank text is saved as 0; other text that fails to parse is rejected.
            decimal precio = 0;
            if (!string.IsNullOrWhiteSpace(PrecioTexto) && !decimal.TryParse(PrecioTexto.Replace(',', '.'),
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture, out precio))
            {
                System.Windows.MessageBox.Show("El precio no es válido.", "Validación",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Parsed with the current culture; blank or non-numeric text such as "abc" becomes 0
            // instead of blocking the save.
            if (!int.TryParse(OrdenTexto, out int orden)) orden = 0;

            string? tipoVariante = TipoVarianteSeleccionado == "Sin variante" ? null : TipoVarianteSeleccionado;

            try
            {
                using var ctx = new ClubDbContext();

                Campana campana;
                if (_isEditing && _original != null)
                {
                    // FirstAsync throws if the row no longer exists, and the catch below reports
                    // it. Otherwise every stored option is deleted and then recreated from the
                    // form within the same SaveChangesAsync.
                    campana = await ctx.Campanas
                        .Include(c => c.Opciones)
                        .FirstAsync(c => c.Id == _original.Id);
                    // Limpiar opciones antiguas
                    ctx.Set<CampanaOpcion>().RemoveRange(campana.Opciones);
                }
                else
                {
                    // Creation date and season are set only here; editing leaves them untouched.
                    campana = new Campana
                    {
                        TemporadaId = _temporada.Id,
                        FechaCreacion = DateTime.UtcNow
                    };
                    ctx.Campanas.Add(campana);
                }

                campana.Nombre = Nombre.Trim();
                // A blank description is stored as null rather than an empty string.
                campana.Descripcion = string.IsNullOrWhiteSpace(Descripcion) ? null : Descripcion.Trim();
                campana.TipoVariante = tipoVariante;
                campana.Precio = precio;
                campana.Activa = Activa;
                campana.VisibleEnWeb = VisibleEnWeb;
                campana.Orden = orden;

                // With no variant, nothing is added after the old options were removed, so
                // switching a campaign to Sin variante leaves it with no options.
                if (tipoVariante != null)
                {
                    int ordenOpcion = 0;
                    // Blank values are skipped and numbering has no gaps: the list S, blank, M is
                    // saved as S with Orden 0 and M with Orden 1.
                    foreach (var op in Opciones.Where(x => !string.IsNullOrWhiteSpace(x.Valor)))
                    {
                        campana.Opciones.Add(new CampanaOpcion
                        {
                            Valor = op.Valor.Trim(),
                            Orden = ordenOpcion++
                        });
                    }
                }

                // This single write commits the deletions, the field changes and the new options
                // together.
                await ctx.SaveChangesAsync();
                System.Windows.MessageBox.Show(
                    _isEditing ? "Campaña actualizada." : "Campaña creada.",
                    "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);

                // Raised only after a successful write, always with true; when an exception is
                // caught, the event is not raised.
                SaveCompleted?.Invoke(this, true);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al guardar: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters call this without
        /// arguments.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? n = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(n));
    }
}
