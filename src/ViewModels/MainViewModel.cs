/*
 * Builds the navigation list for the active season from the signed-in user's permissions and opens
 * the first entry. Choosing an entry runs its factory and puts the result in CurrentView, and the
 * view it replaces is disposed. The constructor subscribes to a static event of
 * AsistenteTemporadaViewModel, and that event reloads the season and rebuilds the list. Logout
 * unsubscribes from it, clears the view, ends the session and raises SesionCerrada, in that order.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// One entry of the main window's navigation: the section's name and how it is created for the
    /// active season.
    /// </summary>
    public class SeccionMenu
    {
        public string Nombre { get; init; } = "";
        /// <summary>
        /// Runs on every selection of the entry, so each visit gets a new instance. The default
        /// returns a bare object.
        /// </summary>
        public Func<object> Crear { get; init; } = () => new object();
    }

    /// <summary>
    /// The main window: the sections the signed-in user may open for the active season, and the
    /// one shown in CurrentView.
    /// </summary>
    public class MainViewModel : BaseViewModel
    {
        private SeccionMenu? _seccionSeleccionada;
        private object? _currentView;

        /// <summary>
        /// Only the constructor and RecargarTemporada set this. The factories read the Temporada
        /// property when they run, not when the list is built.
        /// </summary>
        private Temporada _temporada;

        public MainViewModel(Temporada temporada)
        {
            _temporada = temporada;
            LogoutCommand = new RelayCommand(CerrarSesion);
            CargarSecciones();
            // The event is static, so it keeps a reference to this instance until CerrarSesion
            // removes the handler.
            AsistenteTemporadaViewModel.TemporadaCreada += RecargarTemporada;
        }

        public Temporada Temporada
        {
            get => _temporada;
            private set => SetProperty(ref _temporada, value);
        }

        /// <summary>The active season, else the latest one by start date.</summary>
        public static Temporada? CargarTemporadaActiva()
        {
            // Runs at most two queries: the second runs only when no season is marked active. With
            // no seasons at all the result is null.
            using var ctx = new ClubDbContext();
            return ctx.Temporadas.FirstOrDefault(t => t.EsActiva)
                   ?? ctx.Temporadas.OrderByDescending(t => t.FechaInicio).FirstOrDefault();
        }

        public string UsuarioNombre => UserSession.Instance.CurrentUser?.NombreCompleto ?? "";

        public ObservableCollection<SeccionMenu> Secciones { get; } = new();

        public SeccionMenu? SeccionSeleccionada
        {
            get => _seccionSeleccionada;
            set
            {
                // SetProperty returns false when the same entry is chosen again, so the open
                // section is not rebuilt. Setting null clears the view.
                if (SetProperty(ref _seccionSeleccionada, value))
                    CurrentView = value?.Crear();
            }
        }

        /// <summary>The section shown: a ViewModel (shown through its DataTemplate) or a view.</summary>
        public object? CurrentView
        {
            get => _currentView;
            private set
            {
                // The previous value is read here because SetProperty overwrites the field.
                var anterior = _currentView;
                // If the old view is a FrameworkElement with a disposable DataContext, that
                // DataContext is disposed. Otherwise the old object itself is disposed if it
                // implements IDisposable.
                if (SetProperty(ref _currentView, value))
                    ((anterior as FrameworkElement)?.DataContext as IDisposable ?? anterior as IDisposable)?.Dispose();
            }
        }

        public ICommand LogoutCommand { get; }

        /// <summary>Raised after logout, so the start shows the login again.</summary>
        public event Action? SesionCerrada;

        /// <summary>
        /// A season was created or made active: the sections are created again for it.
        /// </summary>
        private void RecargarTemporada()
        {
            var activa = CargarTemporadaActiva();
            // With no season in the database, the current season and its sections stay as they
            // were.
            if (activa == null) return;
            Temporada = activa;
            // CargarSecciones ends by selecting the first entry, which replaces CurrentView and
            // disposes the section that was open.
            Secciones.Clear();
            CargarSecciones();
        }

        private void CargarSecciones()
        {
            // When permisos is null, every "== true" test is false, so only Bienvenida is added.
            var permisos = UserSession.Instance.CurrentPermissions;
            void Agregar(string nombre, bool permitido, Func<object> crear)
            {
                if (permitido) Secciones.Add(new SeccionMenu { Nombre = nombre, Crear = crear });
            }

            // The call order sets the menu order. Entradas is gated by the same CanAccessPartidos
            // flag as Partidos.
            Agregar("Bienvenida", true, () => new WelcomeViewModel { TemporadaActual = Temporada.Nombre });
            Agregar("Panel", permisos?.CanAccessDashboard == true, () => new DashboardView(Temporada));
            Agregar("Temporadas", permisos?.CanAccessTemporadas == true, () => new TemporadasViewModel(Temporada));
            Agregar("Abonados generales", permisos?.CanAccessAbonadosGenerales == true, () => new AbonadosGeneralesViewModel(Temporada));
            Agregar("Partidos", permisos?.CanAccessPartidos == true, () => new PartidosViewModel(Temporada));
            Agregar("Registro de partidos", permisos?.CanAccessControlAcceso == true, () => new RegistroPartidosViewModel(Temporada));
            Agregar("Equipos", permisos?.CanAccessEquipos == true, () => new EquiposViewModel(Temporada));
            Agregar("Entradas", permisos?.CanAccessPartidos == true, () => new EntradasViewModel(Temporada));
            Agregar("Diseñador de entradas", permisos?.CanAccessPlantillas == true, () => new EntradaDesignerViewModel(Temporada));
            Agregar("Bonos", permisos?.CanAccessBonos == true, () => new BonosViewModel(Temporada));
            Agregar("Patrocinadores", permisos?.CanAccessPatrocinadores == true, () => new PatrocinadoresViewModel(Temporada));
            Agregar("Lonas de campo", permisos?.CanAccessLonasCampo == true, () => new LonasCampoViewModel(Temporada));
            Agregar("Cartel publicitario", permisos?.CanAccessCartelPublicitario == true, () => new CartelPublicitarioView(Temporada));
            Agregar("Presupuestos", permisos?.CanAccessPresupuestos == true, () => new PresupuestosViewModel(Temporada));
            Agregar("Campañas", permisos?.CanAccessCampanas == true, () => new CampanasViewModel(Temporada));
            Agregar("Encuestas", permisos?.CanAccessEncuestas == true, () => new EncuestasViewModel(Temporada));
            Agregar("Sorteos", permisos?.CanAccessSorteos == true, () => new SorteosViewModel(Temporada));
            Agregar("Peticiones web", permisos?.CanAccessPeticionesWeb == true, () => new PeticionesWebViewModel(Temporada));
            Agregar("Web", permisos?.CanEditWeb == true, () => new WebConfigViewModel());
            Agregar("Usuarios", permisos?.CanAccessUsuarios == true, () => new PermisosViewModel());
            Agregar("Configuración", permisos?.CanAccessConfiguracion == true, () => new ConfiguracionView(Temporada));

            // Bienvenida is always added first, so this always selects it and the list is never
            // empty.
            SeccionSeleccionada = Secciones.FirstOrDefault();
        }

        private void CerrarSesion()
        {
            // Removed first, so a season created after logout no longer rebuilds this window's
            // sections.
            AsistenteTemporadaViewModel.TemporadaCreada -= RecargarTemporada;
            // Goes through the setter, so the open section is disposed before the session ends.
            CurrentView = null;
            UserSession.Instance.Logout();
            SesionCerrada?.Invoke();
        }
    }
}
