/*
 * Lists users, creates one, switches a user active or inactive, and edits the selected user's
 * permission flags. Selecting a user runs CargarPermisos, which reads that user's UserPermissions
 * row without tracking. It turns the row's visible bool properties into PermisoItem objects by
 * reflection, snapshots their values and groups them into Columnas for the view. The items read
 * and write _permisos directly, so GuardarPermisos saves that object as it stands and compares the
 * items with the snapshot only to describe the change in the history log.
 */
using System.Collections.ObjectModel;
using MaterialDesignThemes.Wpf;
using System.Windows.Media;
using System.Windows;
using System.Text.Json;
using ClubManager.Models;
using ClubManager.Data;
using ClubManager.Services;
using ClubManager.Commands;
using ClubManager.Helpers;
using System.Reflection;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// CargarPermisos sets only Nombre and Permisos, so Icono and Visible keep these defaults.
    /// </summary>
    public sealed class PermisoSeccion
    {
        public string Nombre { get; init; } = string.Empty;
        public PackIconKind Icono { get; init; } = PackIconKind.Group;
        public ObservableCollection<PermisoItem> Permisos { get; init; } = new();
        public bool Visible { get; init; } = true;
    }

    /// <summary>
    /// CargarPermisos sets only Nombre and Secciones, so Icono and HeaderBrush keep these defaults.
    /// </summary>
    public sealed class PermisoColumna
    {
        public string Nombre { get; init; } = string.Empty;
        public PackIconKind Icono { get; init; } = PackIconKind.AccountGroup;
        public Brush HeaderBrush { get; init; } = Brushes.Gray;
        public ObservableCollection<PermisoSeccion> Secciones { get; init; } = new();
    }
    /// <summary>
    /// Usuarios section: the list of users, a new user (within the plan's user limit), activation
    /// and deactivation, and the selected user's permissions as check boxes grouped by their
    /// PermisoInfo column and section. Every change is logged with HistorialService.
    /// </summary>
    public class PermisosViewModel : BaseViewModel
    {
        private ObservableCollection<Usuario> _usuarios = new();
        private Usuario? _usuarioSeleccionado;
        /// <summary>
        /// The row being edited; it is null while no user is selected, which disables
        /// GuardarPermisosCommand.
        /// </summary>
        private UserPermissions? _permisos;
        /// <summary>
        /// The item values as last loaded or saved, keyed by property name; GuardarPermisos
        /// compares against these.
        /// </summary>
        private Dictionary<string, bool> _valoresOriginales = new();
        /// <summary>
        /// A flat list of the same PermisoItem objects that Columnas shows.
        /// </summary>
        private List<PermisoItem> _items = new();
        private string _nuevoNombreUsuario = "";
        private string _nuevoNombreCompleto = "";
        private string _nuevoEmail = "";
        private string _nuevaPassword = "";

        public PermisosViewModel()
        {
            CrearUsuarioCommand = new RelayCommand(CrearUsuario);
            // Each of these commands is enabled only for a user whose Activo differs from the
            // target state.
            ActivarUsuarioCommand = new RelayCommand<Usuario>(u => CambiarActivo(u, true), u => u != null && !u.Activo);
            DesactivarUsuarioCommand = new RelayCommand<Usuario>(u => CambiarActivo(u, false), u => u != null && u.Activo);
            GuardarPermisosCommand = new RelayCommand(GuardarPermisos, () => _permisos != null);
            RecargarCommand = new RelayCommand(CargarUsuarios);

            CargarUsuarios();
        }

        public ObservableCollection<Usuario> Usuarios
        {
            get => _usuarios;
            set => SetProperty(ref _usuarios, value);
        }

        public Usuario? UsuarioSeleccionado
        {
            get => _usuarioSeleccionado;
            set
            {
                // Permissions reload only when SetProperty reports a new value, so CargarUsuarios
                // sets the field directly and reloads by itself.
                if (SetProperty(ref _usuarioSeleccionado, value))
                    CargarPermisos();
            }
        }

        /// <summary>The selected user's permissions, one column per PermisoInfo column.</summary>
        public ObservableCollection<PermisoColumna> Columnas { get; } = new();

        public string NuevoNombreUsuario { get => _nuevoNombreUsuario; set => SetProperty(ref _nuevoNombreUsuario, value); }
        public string NuevoNombreCompleto { get => _nuevoNombreCompleto; set => SetProperty(ref _nuevoNombreCompleto, value); }
        public string NuevoEmail { get => _nuevoEmail; set => SetProperty(ref _nuevoEmail, value); }
        /// <summary>Set from the view's PasswordBox; cleared after a user is created.</summary>
        public string NuevaPassword { get => _nuevaPassword; set => SetProperty(ref _nuevaPassword, value); }

        public string DescripcionPlan => PlanLimitsService.DescripcionPlan();

        public ICommand CrearUsuarioCommand { get; }
        public ICommand ActivarUsuarioCommand { get; }
        public ICommand DesactivarUsuarioCommand { get; }
        public ICommand GuardarPermisosCommand { get; }
        public ICommand RecargarCommand { get; }

        // ── Grouping (no WPF types, so it runs anywhere) ──────────────────────

        /// <summary>
        /// One PermisoItem per bool property of UserPermissions that carries a visible PermisoInfo,
        /// in declaration order, all reading and writing the given object.
        /// </summary>
        public static List<PermisoItem> CrearPermisoItems(UserPermissions permisos)
        {
            // Every item shares the one permisos instance, so ticking a box changes that object at
            // once. A property that is not a read-write bool, or that lacks a visible attribute,
            // gets no check box.
            return typeof(UserPermissions).GetProperties()
                .Where(p => p.PropertyType == typeof(bool) && p.CanRead && p.CanWrite)
                .Select(p => (Prop: p, Info: p.GetCustomAttribute<PermisoInfoAttribute>()))
                .Where(x => x.Info != null && x.Info.Visible)
                .Select(x => new PermisoItem(x.Prop, permisos, x.Info!))
                .ToList();
        }

        /// <summary>
        /// Groups items by column, then by section, both in order of first appearance; within a
        /// section items follow Orden (ties keep declaration order).
        /// </summary>
        public static List<(string Columna, List<(string Seccion, List<PermisoItem> Permisos)> Secciones)> AgruparPermisos(IEnumerable<PermisoItem> items)
        {
            // For example, items A (column X, section S, Orden 2), B (X, S, 1) and C (Y, T, 1)
            // give [(X, [(S, [B, A])]), (Y, [(T, [C])])]. B comes first by Orden, and OrderBy
            // keeps input order on ties.
            return items
                .GroupBy(i => i.Columna)
                .Select(c => (c.Key, c.GroupBy(i => i.Seccion)
                                      .Select(s => (s.Key, s.OrderBy(i => i.Orden).ToList()))
                                      .ToList()))
                .ToList();
        }

        // ── Users ─────────────────────────────────────────────────────────────

        private void CargarUsuarios()
        {
            var seleccionadoId = UsuarioSeleccionado?.Id;
            using var db = new ClubDbContext();
            // Users are read without tracking, so list entries are detached copies, and later
            // changes go through a fresh context by id.
            var lista = db.Usuarios.AsNoTracking().OrderBy(u => u.NombreUsuario).ToList();
            Usuarios = new ObservableCollection<Usuario>(lista);
            // The selection is kept by id, and its permissions are reloaded from the new row.
            _usuarioSeleccionado = seleccionadoId.HasValue ? Usuarios.FirstOrDefault(u => u.Id == seleccionadoId) : null;
            // Writing the field and raising the change by hand skips the setter, so CargarPermisos
            // runs exactly once below in every case, including when the selection stays null.
            OnPropertyChanged(nameof(UsuarioSeleccionado));
            CargarPermisos();
            OnPropertyChanged(nameof(DescripcionPlan));
        }

        /// <summary>
        /// Checks, in order: name and password present, the 50-character name limit, the plan's
        /// user limit, and a case-insensitive name clash, stopping at the first failure with a
        /// warning. The name is trimmed but the password is hashed as typed. A blank full name or
        /// email is stored as null.
        /// </summary>
        private void CrearUsuario()
        {
            var nombre = NuevoNombreUsuario.Trim();
            if (string.IsNullOrWhiteSpace(nombre) || string.IsNullOrEmpty(NuevaPassword))
            {
                MessageBox.Show("Indica el nombre de usuario y la contraseña.", "Nuevo usuario",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            if (nombre.Length > 50)
            {
                MessageBox.Show("El nombre de usuario admite como máximo 50 caracteres.", "Nuevo usuario",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var (ok, mensaje) = PlanLimitsService.PuedeCrearUsuario();
            if (!ok)
            {
                MessageBox.Show(mensaje, "Límite del plan", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                using var db = new ClubDbContext();
                // Both sides are lowercased, so "Ana" is refused when "ana" exists.
                var nombreLower = nombre.ToLower();
                if (db.Usuarios.Any(u => u.NombreUsuario.ToLower() == nombreLower))
                {
                    MessageBox.Show($"Ya existe un usuario «{nombre}».", "Nuevo usuario",
                        MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // A new user gets an empty permissions row: every flag false until granted here.
                var usuario = new Usuario
                {
                    NombreUsuario = nombre,
                    PasswordHash = PasswordHelper.Hash(NuevaPassword),
                    NombreCompleto = string.IsNullOrWhiteSpace(NuevoNombreCompleto) ? null : NuevoNombreCompleto.Trim(),
                    Email = string.IsNullOrWhiteSpace(NuevoEmail) ? null : NuevoEmail.Trim(),
                    Activo = true,
                    FechaCreacion = DateTime.UtcNow,
                    Permissions = new UserPermissions()
                };
                db.Usuarios.Add(usuario);
                db.SaveChanges();

                HistorialService.Log($"Usuario creado: {nombre}", HistorialService.Tipos.Usuarios, "Usuario", usuario.Id);

                // The form is cleared only after a successful save, so a failed attempt keeps what
                // was typed.
                NuevoNombreUsuario = "";
                NuevoNombreCompleto = "";
                NuevoEmail = "";
                NuevaPassword = "";

                // CargarUsuarios restores the previous selection; the next line then moves it to
                // the new user, which runs CargarPermisos for that user.
                CargarUsuarios();
                UsuarioSeleccionado = Usuarios.FirstOrDefault(u => u.Id == usuario.Id);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"No se pudo crear el usuario: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The list entity is untracked, so the row is looked up again by id in a new context, and
        /// nothing happens if it is gone. The signed-in user can be activated here but not
        /// deactivated.
        /// </summary>
        private void CambiarActivo(Usuario? usuario, bool activo)
        {
            if (usuario == null || usuario.Activo == activo) return;
            if (!activo && usuario.Id == UserSession.Instance.CurrentUser?.Id)
            {
                MessageBox.Show("No puedes desactivar el usuario con el que has iniciado sesión.", "Usuarios",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                using var db = new ClubDbContext();
                var entidad = db.Usuarios.Find(usuario.Id);
                if (entidad == null) return;
                entidad.Activo = activo;
                db.SaveChanges();

                HistorialService.Log(
                    activo ? $"Usuario activado: {entidad.NombreUsuario}" : $"Usuario desactivado: {entidad.NombreUsuario}",
                    HistorialService.Tipos.Usuarios, "Usuario", entidad.Id);

                CargarUsuarios();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"No se pudo cambiar el estado del usuario: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // ── Permissions ───────────────────────────────────────────────────────

        private void CargarPermisos()
        {
            // State is reset before the null check, so with no user selected the grid is empty and
            // saving is disabled.
            Columnas.Clear();
            _permisos = null;
            _items = new List<PermisoItem>();
            _valoresOriginales = new Dictionary<string, bool>();
            if (UsuarioSeleccionado == null) return;

            using var db = new ClubDbContext();
            // A user without a row gets one on save.
            _permisos = db.UserPermissions.AsNoTracking().FirstOrDefault(p => p.UsuarioId == UsuarioSeleccionado.Id)
                        ?? new UserPermissions { UsuarioId = UsuarioSeleccionado.Id };

            _items = CrearPermisoItems(_permisos);
            // The signed-in user cannot take away their own access to this section.
            if (UsuarioSeleccionado.Id == UserSession.Instance.CurrentUser?.Id)
            {
                foreach (var item in _items.Where(i => i.NombrePropiedad == nameof(UserPermissions.CanAccessUsuarios)))
                    item.Bloqueado = true;
            }
            // The snapshot is taken after locking and before any edit, so it holds the values read
            // from the database.
            _valoresOriginales = _items.ToDictionary(i => i.NombrePropiedad, i => i.IsChecked);

            foreach (var (columna, secciones) in AgruparPermisos(_items))
            {
                Columnas.Add(new PermisoColumna
                {
                    Nombre = columna,
                    Secciones = new ObservableCollection<PermisoSeccion>(secciones.Select(s => new PermisoSeccion
                    {
                        Nombre = s.Seccion,
                        Permisos = new ObservableCollection<PermisoItem>(s.Permisos)
                    }))
                });
            }
        }

        /// <summary>
        /// Lists each item whose value differs from the snapshot as "name: sí" or "name: no". For
        /// example, two changed flags give "A: sí; B: no" in the log details.
        /// </summary>
        private void GuardarPermisos()
        {
            if (UsuarioSeleccionado == null || _permisos == null) return;

            var cambios = _items
                .Where(i => _valoresOriginales.TryGetValue(i.NombrePropiedad, out var antes) && antes != i.IsChecked)
                .Select(i => $"{i.Nombre}: {(i.IsChecked ? "sí" : "no")}")
                .ToList();
            // A row with Id 0 has never been stored, so it is saved even without changes, which
            // creates it.
            if (cambios.Count == 0 && _permisos.Id != 0)
            {
                MessageBox.Show("No hay cambios que guardar.", "Permisos", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            try
            {
                using var db = new ClubDbContext();
                // _permisos was read without tracking. Update attaches it and marks every column
                // modified, so the whole row is written.
                if (_permisos.Id == 0)
                    db.UserPermissions.Add(_permisos);
                else
                    db.UserPermissions.Update(_permisos);
                db.SaveChanges();

                HistorialService.Log($"Permisos actualizados: {UsuarioSeleccionado.NombreUsuario}",
                    HistorialService.Tipos.Permisos, "Usuario", UsuarioSeleccionado.Id,
                    string.Join("; ", cambios));

                // The snapshot moves to the saved values, so a second save without edits reports
                // that there are no changes.
                _valoresOriginales = _items.ToDictionary(i => i.NombrePropiedad, i => i.IsChecked);
                MessageBox.Show("Permisos guardados. Se aplican en el próximo inicio de sesión del usuario.", "Permisos",
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"No se pudieron guardar los permisos: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
