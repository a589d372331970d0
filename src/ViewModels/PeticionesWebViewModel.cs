/*
 * Lists the web subscription requests of one season on a WPF screen, filters them in memory and
 * lets the operator approve, reject, edit or delete each one. LoadDataAsync reads every request of
 * the season into _solicitudes. ApplyFilters then builds SolicitudesFiltered from that list and
 * UpdateCounters recounts the states; every action ends by calling LoadDataAsync so the screen
 * shows the database again. Approving either updates a member already found by DNI, for a renewal,
 * or creates a new Abonado with the next member number and a generated barcode; then it copies the
 * campaign choices, marks the request approved, logs the action and notifies the web side without
 * waiting. Reloads come from the constructor, the Refresh command, a 30-second timer while
 * AutoRefresh is on and SignalR notifications, and each database action opens its own
 * ClubDbContext.
 */
using System.Collections.ObjectModel;
using System.IO;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;


namespace ClubManager.ViewModels
{
    public class PeticionesWebViewModel : BaseViewModel
    {
        /// <summary>
        /// Season whose Id scopes every query in this class; the constructor rejects null.
        /// </summary>
        private readonly Temporada _temporada;
        /// <summary>
        /// Created in the constructor and used only when approving a new alta, to make a barcode
        /// tied to the season's start year.
        /// </summary>
        private readonly IUniqueBarcodeProvider _barcodeProvider;
        /// <summary>
        /// A DispatcherTimer raises Tick on the UI thread, so the reload it starts begins there; it
        /// runs only while AutoRefresh is true.
        /// </summary>
        private readonly System.Windows.Threading.DispatcherTimer _autoRefreshTimer;
        /// <summary>
        /// Kept in a field so Dispose can detach the very same delegate instance; it stays null
        /// when App.SignalR was null at construction.
        /// </summary>
        private EventHandler<NotificacionEventArgs>? _alNotificar;

        // ── State ─────────────────────────────────────────────────────────────
        private ObservableCollection<SolicitudSelectableViewModel> _solicitudes = new();
        /// <summary>
        /// _solicitudes holds the whole season list, and this collection is rebuilt from it by
        /// ApplyFilters as a new instance each time rather than edited in place, so bindings see a
        /// property change.
        /// </summary>
        private ObservableCollection<SolicitudSelectableViewModel> _solicitudesFiltered = new();
        private SolicitudSelectableViewModel? _selectedSolicitud;
        private string _subTitle = "";
        private string _searchText = "";
        private string _selectedEstadoFilter = "Todos";
        private string _selectedTipoFilter = "Todos";
        private bool _autoRefresh;
        private int _totalPendientes;
        private int _totalAprobadas;
        private int _totalRechazadas;
        private bool _tieneDatosAnteriores;
        private string _datosAnteriorTexto = "";
        /// <summary>
        /// True only when the photo bytes were decoded, not merely when the request has a photo.
        /// </summary>
        private bool _tieneFotoSeleccionada;
        private System.Windows.Media.Imaging.BitmapImage? _fotoSeleccionada;

        /// <summary>
        /// EliminarTodasCommand reads this collection in its CanExecute, so mass deletion is
        /// disabled while nothing is shown.
        /// </summary>
        public ObservableCollection<SolicitudSelectableViewModel> SolicitudesFiltered
        {
            get => _solicitudesFiltered;
            set => SetProperty(ref _solicitudesFiltered, value);
        }

        /// <summary>
        /// Only when SetProperty reports a change does the setter raise HasSelection and start
        /// LoadDetalleAsync without awaiting it, so the detail properties are filled in a moment
        /// later.
        /// </summary>
        public SolicitudSelectableViewModel? SelectedSolicitud
        {
            get => _selectedSolicitud;
            set { if (SetProperty(ref _selectedSolicitud, value)) { OnPropertyChanged(nameof(HasSelection)); LoadDetalleAsync(); } }
        }

        public bool HasSelection => SelectedSolicitud != null;

        public string SubTitle { get => _subTitle; set => SetProperty(ref _subTitle, value); }
        /// <summary>
        /// Every change re-filters the in-memory list; typing causes no database query.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set { if (SetProperty(ref _searchText, value)) ApplyFilters(); }
        }

        /// <summary>
        /// Changing the state filter re-runs ApplyFilters at once; the counters are not touched,
        /// because they always count the full list.
        /// </summary>
        public string SelectedEstadoFilter
        {
            get => _selectedEstadoFilter;
            set { if (SetProperty(ref _selectedEstadoFilter, value)) ApplyFilters(); }
        }

        public string SelectedTipoFilter
        {
            get => _selectedTipoFilter;
            set { if (SetProperty(ref _selectedTipoFilter, value)) ApplyFilters(); }
        }

        /// <summary>
        /// Starts false, so the 30-second timer does not run until the operator turns it on.
        /// </summary>
        public bool AutoRefresh
        {
            get => _autoRefresh;
            set { if (SetProperty(ref _autoRefresh, value)) { if (value) _autoRefreshTimer.Start(); else _autoRefreshTimer.Stop(); } }
        }

        /// <summary>
        /// These three counters are computed over the full season list, so filters and search never
        /// change them.
        /// </summary>
        public int TotalPendientes { get => _totalPendientes; set => SetProperty(ref _totalPendientes, value); }
        public int TotalAprobadas { get => _totalAprobadas; set => SetProperty(ref _totalAprobadas, value); }
        public int TotalRechazadas { get => _totalRechazadas; set => SetProperty(ref _totalRechazadas, value); }
        public string DatosAnteriorTexto { get => _datosAnteriorTexto; set => SetProperty(ref _datosAnteriorTexto, value); }
        public bool TieneDatosAnteriores { get => _tieneDatosAnteriores; set => SetProperty(ref _tieneDatosAnteriores, value); }
        public bool TieneFotoSeleccionada { get => _tieneFotoSeleccionada; set => SetProperty(ref _tieneFotoSeleccionada, value); }
        public System.Windows.Media.Imaging.BitmapImage? FotoSeleccionada { get => _fotoSeleccionada; set => SetProperty(ref _fotoSeleccionada, value); }

        // Filtros disponibles
        public ObservableCollection<string> EstadosFilter { get; } = new() { "Todos", "Pendiente", "Aprobada", "Rechazada" };
        /// <summary>
        /// The strings in both lists are matched literally in the switch expressions of
        /// ApplyFilters; renaming one here without there makes that choice show every request.
        /// </summary>
        public ObservableCollection<string> TiposFilter { get; } = new() { "Todos", "Nueva Alta", "Renovación" };

        // ── Commands ──────────────────────────────────────────────────────────
        public System.Windows.Input.ICommand RefreshCommand { get; private set; } = null!;
        /// <summary>
        /// Approve, reject and modify are enabled only for a Pending request; with a null
        /// parameter, s?. yields null, which is not Pendiente, so the command is disabled.
        /// </summary>
        public System.Windows.Input.ICommand AprobarCommand { get; private set; } = null!;
        public System.Windows.Input.ICommand RechazarCommand { get; private set; } = null!;
        public System.Windows.Input.ICommand ModificarCommand { get; private set; } = null!;
        /// <summary>
        /// Deleting is allowed for a request in any state, so approved or rejected ones can also be
        /// removed.
        /// </summary>
        public System.Windows.Input.ICommand EliminarCommand { get; private set; } = null!;
        public System.Windows.Input.ICommand EliminarTodasCommand { get; private set; } = null!;

        // ── Constructor ───────────────────────────────────────────────────────
        public PeticionesWebViewModel(Temporada temporada)
        {
            // A null season throws at once, since every query below filters on its Id.
            _temporada = temporada ?? throw new ArgumentNullException(nameof(temporada));
            _barcodeProvider = new UniqueBarcodeProvider();
            _autoRefreshTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(30)
            };
            // The task is discarded; LoadDataAsync catches its own exceptions, so a failed timed
            // reload leaves the list as it was.
            _autoRefreshTimer.Tick += (_, _) => _ = LoadDataAsync();

            // Suscribirse a notificaciones SignalR
            if (App.SignalR != null)
            {
                // Only NuevaSolicitud notifications trigger a reload. It is marshalled to the
                // UI dispatcher because SignalR raises the event on another thread. The handler is
                // detached on Dispose, when the section closes.
                _alNotificar = (_, args) =>
                {
                    if (args.Tipo == NotificacionTipo.NuevaSolicitud)
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(() => _ = LoadDataAsync());
                };
                App.SignalR.NotificacionRecibida += _alNotificar;
            }

            // Commands are created before the first load so that bindings find them; the load
            // below is not awaited, so the constructor returns before any data arrives.
            InitializeCommands();
            LoadDataAsync();
        }

        // ── Commands ──────────────────────────────────────────────────────────
        private void InitializeCommands()
        {
            // Reload on demand, running the same path as the timer and the notifications.
            RefreshCommand = new RelayCommand(async () => await LoadDataAsync());

            // The parameter is the row wrapper the view passes; the predicate is re-evaluated
            // against that wrapper's current Estado.
            AprobarCommand = new RelayCommand<SolicitudSelectableViewModel>(
                async s => await AprobarSolicitudAsync(s),
                s => s?.Solicitud.Estado == EstadoSolicitud.Pendiente);

            RechazarCommand = new RelayCommand<SolicitudSelectableViewModel>(
                async s => await RechazarSolicitudAsync(s),
                s => s?.Solicitud.Estado == EstadoSolicitud.Pendiente);

            ModificarCommand = new RelayCommand<SolicitudSelectableViewModel>(
                async s => await ModificarSolicitudAsync(s),
                s => s?.Solicitud.Estado == EstadoSolicitud.Pendiente);

            // Unlike the other row commands, this one accepts any non-null row.
            EliminarCommand = new RelayCommand<SolicitudSelectableViewModel>(
                async s => await EliminarSolicitudAsync(s),
                s => s != null);

            // Enabled whenever the current filtered collection has at least one element.
            EliminarTodasCommand = new RelayCommand(
                async () => await EliminarTodasFiltradosAsync(),
                () => SolicitudesFiltered.Any());
        }

        // ── Load Data ─────────────────────────────────────────────────────────
        private async Task LoadDataAsync()
        {
            // Any exception, for example an unreachable database, is swallowed, leaving the
            // previous list, counters and subtitle unchanged.
            try
            {
                // A fresh context per load keeps no tracked entities between reloads.
                using var ctx = new ClubDbContext();
                // Newest requests first; the Where calls in ApplyFilters keep this order.
                var solicitudes = await ctx.SolicitudesAbonado
                    .Where(s => s.TemporadaId == _temporada.Id)
                    .OrderByDescending(s => s.FechaSolicitud)
                    .ToListAsync();

                // Bound collections and properties are changed through the UI dispatcher; when
                // this already runs on the UI thread, Invoke runs the delegate directly.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Each load creates new wrapper objects, so wrappers from an earlier load no
                    // longer belong to the list.
                    _solicitudes = new ObservableCollection<SolicitudSelectableViewModel>(
                        solicitudes.Select(s => new SolicitudSelectableViewModel(s)));

                    // ApplyFilters reads _solicitudes, so it must run after the field is replaced,
                    // and the counters likewise.
                    ApplyFilters();
                    UpdateCounters();
                    // The count is of all season requests, not of the filtered ones: with 12
                    // loaded and 3 shown, it reads 12 solicitud(es).
                    SubTitle = $"Temporada {_temporada.Nombre} — {solicitudes.Count} solicitud(es)";
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// State, type and search filters combine with AND: Pendiente plus Renovación plus "gar"
        /// keeps pending renewals whose name or DNI contains "gar" in any letter case.
        /// </summary>
        private void ApplyFilters()
        {
            var filtered = _solicitudes.AsEnumerable();

            if (SelectedEstadoFilter != "Todos")
            {
                // Maps the display text to the enum; an unknown text gives null and the state
                // filter is then skipped.
                var estado = SelectedEstadoFilter switch
                {
                    "Pendiente" => EstadoSolicitud.Pendiente,
                    "Aprobada" => EstadoSolicitud.Aprobada,
                    "Rechazada" => EstadoSolicitud.Rechazada,
                    _ => (EstadoSolicitud?)null
                };
                if (estado.HasValue)
                    filtered = filtered.Where(s => s.Solicitud.Estado == estado.Value);
            }

            if (SelectedTipoFilter != "Todos")
            {
                // Same mapping for the request type; "Nueva Alta" stands for TipoSolicitud.Nueva.
                var tipo = SelectedTipoFilter switch
                {
                    "Nueva Alta" => TipoSolicitud.Nueva,
                    "Renovación" => TipoSolicitud.Renovacion,
                    _ => (TipoSolicitud?)null
                };
                if (tipo.HasValue)
                    filtered = filtered.Where(s => s.Solicitud.Tipo == tipo.Value);
            }

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // The term is trimmed and lowered, and the comparison below ignores case anyway; a
                // request with a null DNI matches only through its name.
                var term = SearchText.Trim().ToLowerInvariant();
                filtered = filtered.Where(s =>
                    s.Solicitud.NombreCompleto.Contains(term, StringComparison.OrdinalIgnoreCase)
                    || (s.Solicitud.DNI?.Contains(term, StringComparison.OrdinalIgnoreCase) ?? false));
            }

            // Assigning a new collection goes through the property setter, so views are told to
            // rebind.
            SolicitudesFiltered = new ObservableCollection<SolicitudSelectableViewModel>(filtered);
        }

        private void UpdateCounters()
        {
            // Counts run over the full list; each call enumerates it once per state.
            TotalPendientes = _solicitudes.Count(s => s.Solicitud.Estado == EstadoSolicitud.Pendiente);
            TotalAprobadas = _solicitudes.Count(s => s.Solicitud.Estado == EstadoSolicitud.Aprobada);
            TotalRechazadas = _solicitudes.Count(s => s.Solicitud.Estado == EstadoSolicitud.Rechazada);
        }

        // ── Detalle ───────────────────────────────────────────────────────────
        private async Task LoadDetalleAsync()
        {
            // Clears the detail panel first, so a previous selection's photo and data never linger
            // and a null selection leaves it empty.
            TieneDatosAnteriores = false;
            DatosAnteriorTexto = "";
            TieneFotoSeleccionada = false;
            FotoSeleccionada = null;

            if (SelectedSolicitud == null) return;

            var sol = SelectedSolicitud.Solicitud;

            // Cargar foto
            if (sol.Foto is { Length: > 0 })
            {
                // BytesToBitmap returns null for undecodable bytes, in which case the photo flag
                // stays false.
                FotoSeleccionada = BytesToBitmap(sol.Foto);
                TieneFotoSeleccionada = FotoSeleccionada != null;
            }

            // Cargar datos del abonado anterior si aplica
            if (sol.AbonadoAnteriorId.HasValue)
            {
                // The previous member is loaded with its type, peña, gestor and season, so their
                // names can be shown; when no record has that Id, TieneDatosAnteriores stays
                // false.
                try
                {
                    using var ctx = new ClubDbContext();
                    var anterior = await ctx.Abonados
                        .Include(a => a.TipoAbono)
                        .Include(a => a.Peña)
                        .Include(a => a.Gestor)
                        .Include(a => a.Temporada)
                        .FirstOrDefaultAsync(a => a.Id == sol.AbonadoAnteriorId.Value);

                    if (anterior != null)
                    {
                        // One line per field; missing optional values show as "—", and a missing
                        // season shows an empty name.
                        DatosAnteriorTexto =
                            $"Temporada: {anterior.Temporada?.Nombre}\n" +
                            $"Nº Socio: {anterior.NumeroSocio}\n" +
                            $"Nombre: {anterior.NombreCompleto}\n" +
                            $"DNI: {anterior.DNI}\n" +
                            $"Teléfono: {anterior.Telefono ?? "—"}\n" +
                            $"Tipo Abono: {anterior.TipoAbono?.Nombre ?? "—"}\n" +
                            $"Peña: {anterior.Peña?.Nombre ?? "—"}\n" +
                            $"Gestor: {anterior.Gestor?.Nombre ?? "—"}\n" +
                            $"Talla: {anterior.TallaCamiseta ?? "—"}\n" +
                            $"Estado: {anterior.EstadoTexto}\n" +
                            $"Pagado: {(anterior.EstaPagado ? "Sí" : "No")}";
                        // Set only after the text is built, so the panel appears with its content;
                        // any database error leaves it hidden.
                        TieneDatosAnteriores = true;
                    }
                }
                catch (Exception)
                {
                    // Silencioso
                }
            }
        }

        // ── Eliminar ──────────────────────────────────────────────────────────
        private async Task EliminarSolicitudAsync(SolicitudSelectableViewModel? vm)
        {
            // A null row does nothing; the delete happens only after an explicit Yes.
            if (vm == null) return;
            var sol = vm.Solicitud;

            if (System.Windows.MessageBox.Show(
                $"¿Eliminar la solicitud de {sol.NombreCompleto}?\n\n" +
                $"Tipo: {sol.TipoTexto}\n" +
                $"Estado: {sol.EstadoTexto}\n\n" +
                $"Esta acción no se puede deshacer.",
                "Confirmar eliminación",
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                return;

            try
            {
                using var ctx = new ClubDbContext();
                // FindAsync by key; if the request is already gone, nothing is removed and no log
                // entry is written, but the list is still reloaded.
                var entidad = await ctx.SolicitudesAbonado.FindAsync(sol.Id);
                if (entidad != null)
                {
                    ctx.SolicitudesAbonado.Remove(entidad);
                    await ctx.SaveChangesAsync();
                    // Logging saves again on the same context after the removal was committed, and
                    // a logging failure is swallowed, so the deletion stands.
                    await LogAction(ctx, $"Solicitud eliminada: {sol.NombreCompleto} (ID {sol.Id})");
                }
                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al eliminar: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        // ── Eliminar todas filtradas ──────────────────────────────────────────
        private async Task EliminarTodasFiltradosAsync()
        {
            // The count shown in the prompt is taken from the visible list before the operator
            // answers.
            var count = SolicitudesFiltered.Count;

            if (System.Windows.MessageBox.Show(
                    $"¿Eliminar las {count} solicitudes mostradas actualmente?\n\n" +
                    $"Se eliminarán SOLO las que coinciden con los filtros aplicados.\n" +
                    $"Esta acción no se puede deshacer.",
                    "Eliminar solicitudes filtradas",
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning) != System.Windows.MessageBoxResult.Yes)
                return;

            try
            {
                // Ids come from the visible rows at confirmation time; rows already removed
                // elsewhere are simply absent from the query, so with 5 shown and 1 already gone,
                // 4 are deleted and the message says 4.
                var ids = SolicitudesFiltered.Select(s => s.Solicitud.Id).ToList();
                using var ctx = new ClubDbContext();
                var solicitudes = await ctx.SolicitudesAbonado
                    .Where(s => ids.Contains(s.Id))
                    .ToListAsync();

                // All matched rows are removed in one SaveChanges call.
                ctx.SolicitudesAbonado.RemoveRange(solicitudes);
                await ctx.SaveChangesAsync();
                await LogAction(ctx, $"Eliminadas {solicitudes.Count} solicitudes (filtro masivo)");

                System.Windows.MessageBox.Show(
                    $"✅ {solicitudes.Count} solicitudes eliminadas correctamente.",
                    "Eliminación completada",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al eliminar: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Resolves the requested type, peña and previous member, then takes one of two paths:
        /// updating an existing member of this season for a renewal, or creating a new member after
        /// confirmation.
        /// </summary>
        private async Task AprobarSolicitudAsync(SolicitudSelectableViewModel? vm)
        {
            if (vm == null) return;
            var sol = vm.Solicitud;

            try
            {
                using var ctx = new ClubDbContext();

                // Obtener IDs de referencias de la temporada
                int? tipoAbonoId = null;
                // Matches the requested type name to one of this season's types ignoring case;
                // when none matches, the member gets no type and no price.
                if (!string.IsNullOrWhiteSpace(sol.TipoAbonoSolicitado))
                {
                    var ta = await ctx.TiposAbono
                        .FirstOrDefaultAsync(t => t.TemporadaId == _temporada.Id
                            && t.Nombre.ToLower() == sol.TipoAbonoSolicitado.ToLower());
                    tipoAbonoId = ta?.Id;
                }

                int? peñaId = null;
                if (!string.IsNullOrWhiteSpace(sol.PeñaSolicitada))
                {
                    // The peña is looked up the same way, by name within this season and ignoring
                    // case.
                    var peña = await ctx.Peñas
                        .FirstOrDefaultAsync(p => p.TemporadaId == _temporada.Id
                            && p.Nombre.ToLower() == sol.PeñaSolicitada.ToLower());
                    peñaId = peña?.Id;
                }

                // Si es renovación, obtener gestor del abonado anterior
                int? gestorId = null;
                int? numSocioHistorico = null;
                // For any request with a previous member, gestor and historic number are taken
                // from it, the historic number preferring its own NumeroSocioHistorico over its
                // NumeroSocio; its peña is used only when the request named none that matched.
                if (sol.AbonadoAnteriorId.HasValue)
                {
                    var anterior = await ctx.Abonados.FirstOrDefaultAsync(a => a.Id == sol.AbonadoAnteriorId.Value);
                    if (anterior != null)
                    {
                        gestorId = anterior.GestorId;
                        numSocioHistorico = anterior.NumeroSocioHistorico ?? anterior.NumeroSocio;
                        if (peñaId == null) peñaId = anterior.PeñaId;
                    }
                }

                // Verificar si ya existe abonado con este DNI en la temporada
                Abonado? existente = null;
                // Looks for a member of this season with the same DNI; a blank DNI skips the
                // lookup, which leads to the creation path.
                if (!string.IsNullOrWhiteSpace(sol.DNI))
                {
                    existente = await ctx.Abonados
                        .FirstOrDefaultAsync(a => a.DNI == sol.DNI && a.TemporadaId == _temporada.Id);
                }

                // The update path is taken only when both a member exists and the request is a
                // renewal; a new alta with a known DNI goes on to the prompt further below.
                if (existente != null && sol.Tipo == TipoSolicitud.Renovacion)
                {
                    // Es una renovación → ACTUALIZAR abonado existente en lugar de crear nuevo
                    var acepta = System.Windows.MessageBox.Show(
                        $"El abonado {existente.NombreCompleto} (Nº {existente.NumeroSocio}) " +
                        $"ya existe en esta temporada.\n\n" +
                        $"¿Actualizar sus datos con los de la solicitud de renovación?\n" +
                        $"(Solo se modificarán los campos que hayan cambiado)",
                        "Renovación — Actualizar datos",
                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                    // Declining returns before any save, and the context with its changes is
                    // discarded.
                    if (acepta != System.Windows.MessageBoxResult.Yes) return;

                    // Actualizar datos del abonado existente (solo campos no vacíos de la solicitud)
                    if (!string.IsNullOrWhiteSpace(sol.Nombre)) existente.Nombre = sol.Nombre;
                    // Blank request fields keep the member's values: a renewal with no phone
                    // leaves the old phone in place.
                    if (!string.IsNullOrWhiteSpace(sol.Apellidos)) existente.Apellidos = sol.Apellidos;
                    if (!string.IsNullOrWhiteSpace(sol.Telefono)) existente.Telefono = sol.Telefono;
                    if (!string.IsNullOrWhiteSpace(sol.Email)) existente.Email = sol.Email;
                    if (!string.IsNullOrWhiteSpace(sol.Direccion)) existente.Direccion = sol.Direccion;
                    // Marks the date's Kind as UTC without shifting its clock value.
                    if (sol.FechaNacimiento.HasValue) existente.FechaNacimiento = DateTime.SpecifyKind(sol.FechaNacimiento.Value, DateTimeKind.Utc);
                    if (!string.IsNullOrWhiteSpace(sol.Observaciones)) existente.Observaciones = sol.Observaciones;
                    if (!string.IsNullOrWhiteSpace(sol.TallaCamiseta)) existente.TallaCamiseta = sol.TallaCamiseta;
                    if (tipoAbonoId.HasValue) existente.TipoAbonoId = tipoAbonoId;
                    if (peñaId.HasValue) existente.PeñaId = peñaId;
                    if (gestorId.HasValue) existente.GestorId = gestorId;
                    if (sol.Foto != null && sol.Foto.Length > 0) existente.Foto = sol.Foto;
                    // The member becomes active whatever state it had before.
                    existente.Estado = EstadoAbonado.Activo;

                    // Transferir campañas seleccionadas al abonado existente
                    TransferirCampanas(ctx, sol.CampanasSeleccionJson, existente.Id);

                    // Marcar solicitud como aprobada
                    var solicitudDb = await ctx.SolicitudesAbonado.FindAsync(sol.Id);
                    // The request row is marked approved and linked to the updated member, in the
                    // same context as the member's changes.
                    if (solicitudDb != null)
                    {
                        solicitudDb.Estado = EstadoSolicitud.Aprobada;
                        solicitudDb.FechaResolucion = DateTime.UtcNow;
                        solicitudDb.AbonadoCreadoId = existente.Id;
                    }

                    // One save commits the member changes, the campaign rows and the request's
                    // state together.
                    await ctx.SaveChangesAsync();
                    await LogAction(ctx, $"Solicitud renovación aprobada (actualización): {sol.NombreCompleto} → Abonado #{existente.NumeroSocio}");

                    // Notificar al solicitante
                    _ = NotificarSolicitudAsync(sol.Token);

                    // Shown after the save, so the number and barcode are the stored ones of the
                    // existing member.
                    System.Windows.MessageBox.Show(
                        $"✅ Abonado actualizado correctamente.\n\n" +
                        $"Nº Socio: {existente.NumeroSocio}\n" +
                        $"Código: {existente.CodigoBarras}\n" +
                        $"Nombre: {existente.NombreCompleto}",
                        "Renovación aprobada",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

                    // Reload, then return, so the creation path below does not run for this
                    // request.
                    await LoadDataAsync();
                    return;
                }

                // Para nueva alta: si el DNI ya existe, preguntar (caso raro)
                if (existente != null)
                {
                    // For a new alta whose DNI already exists in the season, the operator may
                    // allow a second member row for the same DNI.
                    var continuar = System.Windows.MessageBox.Show(
                        $"Ya existe un abonado con DNI {sol.DNI} en esta temporada:\n" +
                        $"({existente.NombreCompleto} — Nº {existente.NumeroSocio})\n\n" +
                        $"¿Deseas crear un abono adicional para este DNI?",
                        "DNI existente",
                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                    if (continuar != System.Windows.MessageBoxResult.Yes) return;
                }

                // Final confirmation before anything is written on the creation path.
                var confirmación = System.Windows.MessageBox.Show(
                    $"¿Aprobar la solicitud de {sol.NombreCompleto}?\n\n" +
                    $"Tipo: {sol.TipoTexto}\n" +
                    $"DNI: {sol.DNI ?? "—"}\n" +
                    $"Tipo Abono: {sol.TipoAbonoSolicitado ?? "—"}\n\n" +
                    $"Se creará el abonado con número de socio y código de barras automáticos.",
                    "Confirmar aprobación",
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);

                if (confirmación != System.Windows.MessageBoxResult.Yes) return;

                // Generar número de socio
                var ultimoNumero = await ctx.Abonados
                    .Where(a => a.TemporadaId == _temporada.Id)
                    .MaxAsync(a => a.NumeroSocio) ?? 0;
                // Next number is the season's highest plus one: an empty season gives 0 + 1 = 1,
                // and a highest of 250 gives 251.
                var nuevoNumero = ultimoNumero + 1;

                // Generar código de barras
                var yearInt = _temporada.FechaInicio.Year;
                // The barcode provider receives the same context and the season's start year.
                var codigoBarras = await _barcodeProvider.GenerateUniqueWithYearAsync(ctx, yearInt);

                // Crear abonado
                var abonado = new Abonado
                {
                    NumeroSocio = nuevoNumero,
                    NumeroSocioHistorico = numSocioHistorico,
                    Nombre = sol.Nombre,
                    Apellidos = sol.Apellidos,
                    DNI = sol.DNI,
                    Telefono = sol.Telefono,
                    Email = sol.Email,
                    Direccion = sol.Direccion,
                    FechaNacimiento = sol.FechaNacimiento.HasValue ? DateTime.SpecifyKind(sol.FechaNacimiento.Value, DateTimeKind.Utc) : DateTime.SpecifyKind(DateTime.Today.AddYears(-30), DateTimeKind.Utc),
                    CodigoBarras = codigoBarras,
                    TallaCamiseta = sol.TallaCamiseta,
                    Observaciones = sol.Observaciones,
                    Estado = EstadoAbonado.Activo,
                    EstaPagado = false,
                    Impreso = false,
                    Foto = sol.Foto,
                    TipoAbonoId = tipoAbonoId,
                    PeñaId = peñaId,
                    GestorId = gestorId,
                    TemporadaId = _temporada.Id,
                    FechaCreacion = DateTime.UtcNow,
                    EsRenovacion = sol.Tipo == TipoSolicitud.Renovacion
                };

                // Calcular precio según tipo de abono (precio efectivo con descuento de renovación).
                if (tipoAbonoId.HasValue)
                {
                    // Renewals whose type has a renewal discount pay PrecioEfectivoRenovacion and
                    // all others pay Precio; with no type, ImportePagado keeps its default.
                    var ta = await ctx.TiposAbono.FindAsync(tipoAbonoId.Value);
                    if (ta != null)
                    {
                        abonado.ImportePagado = abonado.EsRenovacion && ta.TieneDescuentoRenovacion
                            ? ta.PrecioEfectivoRenovacion
                            : ta.Precio;
                    }
                }

                // The new member starts active, unpaid and unprinted, and gets a birth date of 30
                // years before today when the request had none.
                ctx.Abonados.Add(abonado);
                // This first save makes the database assign abonado.Id, which the campaign rows
                // and AbonadoCreadoId below need.
                await ctx.SaveChangesAsync();

                // Transferir campañas seleccionadas
                TransferirCampanas(ctx, sol.CampanasSeleccionJson, abonado.Id);

                // Marcar solicitud como aprobada
                var solicitudDb2 = await ctx.SolicitudesAbonado.FindAsync(sol.Id);
                // The request row is loaded through the same context so its approval is committed
                // by the next save.
                if (solicitudDb2 != null)
                {
                    solicitudDb2.Estado = EstadoSolicitud.Aprobada;
                    solicitudDb2.FechaResolucion = DateTime.UtcNow;
                    solicitudDb2.AbonadoCreadoId = abonado.Id;
                }

                // The second save commits the campaign rows and the request's state; if it fails,
                // the member from the first save remains while the request stays pending.
                await ctx.SaveChangesAsync();
                await LogAction(ctx, $"Solicitud web aprobada: {sol.NombreCompleto} → Abonado #{nuevoNumero}");

                // Notificar al solicitante que su solicitud fue aprobada
                _ = NotificarSolicitudAsync(sol.Token);

                // The number and barcode shown are the values computed above.
                System.Windows.MessageBox.Show(
                    $"✅ Abonado creado correctamente.\n\n" +
                    $"Nº Socio: {nuevoNumero}\n" +
                    $"Código: {codigoBarras}\n" +
                    $"Nombre: {abonado.NombreCompleto}",
                    "Solicitud aprobada",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                // Any failure on either path ends here; changes not yet saved are discarded with
                // the context.
                System.Windows.MessageBox.Show($"Error al aprobar: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        // ── Transferir campañas seleccionadas al abonado ──────────────────

        internal static void TransferirCampanas(ClubDbContext ctx, string? campanasJson, int abonadoId)
        {
            // A null or blank JSON adds nothing.
            if (string.IsNullOrWhiteSpace(campanasJson)) return;

            try
            {
                // Case-insensitive matching lets lower-case JSON property names bind to
                // CampanaSeleccionJsonItem's properties.
                var opciones = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var detalles = JsonSerializer.Deserialize<List<CampanaSeleccionJsonItem>>(campanasJson, opciones);
                // The JSON literal null deserializes to a null list, which adds nothing.
                if (detalles == null) return;

                foreach (var seleccion in detalles)
                {
                    // Entries with a CampanaId of zero or less are skipped.
                    if (seleccion.CampanaId <= 0) continue;
                    // Rows are only added to the context; they are written by the caller's next
                    // SaveChanges, so callers invoke this before saving.
                    ctx.CampanaSelecciones.Add(new CampanaSeleccion
                    {
                        CampanaId = seleccion.CampanaId,
                        AbonadoId = abonadoId,
                        OpcionId = seleccion.OpcionId,
                        FechaSeleccion = DateTime.UtcNow
                    });
                }
            }
            catch
            {
                // Silencioso: no bloquear la aprobación si falla la transferencia de campañas
            }
        }

        /// <summary>
        /// Asks for a reason, confirms when none is given, then marks the request rejected and
        /// notifies the web side.
        /// </summary>
        private async Task RechazarSolicitudAsync(SolicitudSelectableViewModel? vm)
        {
            if (vm == null) return;
            var sol = vm.Solicitud;

            // The InputBox returns an empty string on Cancel, so cancelling and leaving it blank
            // both lead to the no-reason prompt.
            var motivo = Microsoft.VisualBasic.Interaction.InputBox(
                $"Motivo del rechazo para {sol.NombreCompleto}:", "Rechazar solicitud", "");

            if (string.IsNullOrWhiteSpace(motivo))
            {
                if (System.Windows.MessageBox.Show("¿Rechazar sin indicar motivo?", "Confirmar",
                    System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) != System.Windows.MessageBoxResult.Yes)
                    return;
            }

            try
            {
                using var ctx = new ClubDbContext();
                var solicitud = await ctx.SolicitudesAbonado.FindAsync(sol.Id);
                // A request that no longer exists returns quietly, without a message or a reload.
                if (solicitud == null) return;

                solicitud.Estado = EstadoSolicitud.Rechazada;
                solicitud.FechaResolucion = DateTime.UtcNow;
                // The reason is stored trimmed, or null when blank.
                solicitud.MotivoRechazo = string.IsNullOrWhiteSpace(motivo) ? null : motivo.Trim();

                await ctx.SaveChangesAsync();
                await LogAction(ctx, $"Solicitud web rechazada: {sol.NombreCompleto}");

                // Notificar al solicitante que su solicitud fue rechazada
                _ = NotificarSolicitudAsync(sol.Token);

                System.Windows.MessageBox.Show("Solicitud rechazada.", "Rechazada",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

                await LoadDataAsync();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al rechazar: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        // ── Modificar solicitud (abre AbonadoEditWindow) ──────────────────

        private async Task ModificarSolicitudAsync(SolicitudSelectableViewModel? vm)
        {
            // Prefills an unsaved Abonado from the request and opens AbonadoEditWindow; only when
            // the dialog returns true is the request marked approved.
            if (vm == null) return;
            var sol = vm.Solicitud;

            try
            {
                using var ctx = new ClubDbContext();

                // Obtener IDs de referencias de la temporada
                int? tipoAbonoId = null;
                // Same case-insensitive name lookups as in approval, so the editor opens with the
                // type and peña already chosen.
                if (!string.IsNullOrWhiteSpace(sol.TipoAbonoSolicitado))
                {
                    var ta = await ctx.TiposAbono
                        .FirstOrDefaultAsync(t => t.TemporadaId == _temporada.Id
                            && t.Nombre.ToLower() == sol.TipoAbonoSolicitado.ToLower());
                    tipoAbonoId = ta?.Id;
                }

                int? peñaId = null;
                if (!string.IsNullOrWhiteSpace(sol.PeñaSolicitada))
                {
                    var peña = await ctx.Peñas
                        .FirstOrDefaultAsync(p => p.TemporadaId == _temporada.Id
                            && p.Nombre.ToLower() == sol.PeñaSolicitada.ToLower());
                    peñaId = peña?.Id;
                }

                // Crear abonado temporal con lo que viene de la solicitud
                var nuevoAbonado = new Abonado
                {
                    Nombre = sol.Nombre,
                    Apellidos = sol.Apellidos,
                    DNI = sol.DNI,
                    Telefono = sol.Telefono,
                    Email = sol.Email,
                    Direccion = sol.Direccion,
                    FechaNacimiento = sol.FechaNacimiento ?? DateTime.Today.AddYears(-30),
                    Observaciones = sol.Observaciones,
                    Foto = sol.Foto,
                    TemporadaId = _temporada.Id,
                    TipoAbonoId = tipoAbonoId,
                    PeñaId = peñaId
                };

                // Nothing here adds nuevoAbonado to ctx; the window gets the member, the season
                // and the campaign JSON.
                var editWindow = new AbonadoEditWindow(nuevoAbonado, _temporada, sol.CampanasSeleccionJson)
                {
                    Owner = System.Windows.Application.Current.MainWindow,
                    Title = $"✏️ Modificar solicitud de {sol.NombreCompleto}"
                };

                // ShowDialog blocks until the window closes.
                editWindow.ShowDialog();

                // A false or null result, such as closing the window, leaves the request pending.
                if (editWindow.DialogResult == true)
                {
                    var solicitudDb = await ctx.SolicitudesAbonado.FindAsync(sol.Id);
                    if (solicitudDb != null)
                    {
                        solicitudDb.Estado = EstadoSolicitud.Aprobada;
                        solicitudDb.FechaResolucion = DateTime.UtcNow;
                        // The member linked to the request is the one with that DNI in this season
                        // that has the highest Id; if none is found, AbonadoCreadoId stays null.
                        var abonadoCreado = await ctx.Abonados
                            .Where(a => a.TemporadaId == _temporada.Id && a.DNI == sol.DNI)
                            .OrderByDescending(a => a.Id)
                            .FirstOrDefaultAsync();
                        solicitudDb.AbonadoCreadoId = abonadoCreado?.Id;
                        await ctx.SaveChangesAsync();
                    }
                    // Notificar al solicitante
                    _ = NotificarSolicitudAsync(sol.Token);
                    // Reload after approval; no entry is written to the action history on this
                    // path.
                    await LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al abrir editor: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        // ── Helpers ───────────────────────────────────────────────────────────
        /// <summary>
        /// Notifica a la web pública sobre el cambio de estado de la solicitud.
        /// </summary>
        private static async Task NotificarSolicitudAsync(string? token)
        {
            // Exceptions are swallowed; callers also discard the task, so approval and rejection
            // never wait for the web side.
            try
            {
                await Services.SolicitudNotificacionService.NotificarCambioEstadoAsync(token);
            }
            catch (Exception)
            {
                // Silencioso: no bloquear la aprobación/rechazo si falla la notificación
            }
        }

        /// <summary>
        /// Writes nothing when no user is logged in. SaveChanges here also commits any other
        /// pending changes on the caller's context, and any error is swallowed.
        /// </summary>
        private static async Task LogAction(ClubDbContext ctx, string accion)
        {
            try
            {
                if (UserSession.Instance.CurrentUser == null) return;
                ctx.HistorialAcciones.Add(new HistorialAccion
                {
                    UsuarioId = UserSession.Instance.CurrentUser.Id,
                    Accion = accion,
                    TipoAccion = "Peticiones Web",
                    FechaHora = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc),
                    Detalles = accion
                });
                await ctx.SaveChangesAsync();
            }
            catch { }
        }

        /// <summary>
        /// Returns null for null, empty or undecodable bytes.
        /// </summary>
        private static System.Windows.Media.Imaging.BitmapImage? BytesToBitmap(byte[]? bytes)
        {
            if (bytes == null || bytes.Length == 0) return null;
            try
            {
                // OnLoad reads the whole stream during EndInit, which is why the MemoryStream can
                // be disposed when the method returns.
                using var ms = new MemoryStream(bytes);
                var img = new System.Windows.Media.Imaging.BitmapImage();
                img.BeginInit();
                img.StreamSource = ms;
                img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                // Decodes to 200 pixels wide; with only the width set, the height keeps the
                // image's aspect ratio.
                img.DecodePixelWidth = 200;
                img.EndInit();
                // Freezing makes the image immutable and usable from any thread.
                img.Freeze();
                return img;
            }
            catch { return null; }
        }

        /// <summary>
        /// Stops the timer and detaches the notification handler only when disposing is true, then
        /// lets the base class finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing) _autoRefreshTimer.Stop();
            if (disposing && App.SignalR != null) App.SignalR.NotificacionRecibida -= _alNotificar;
            base.Dispose(disposing);
        }
    }
}
