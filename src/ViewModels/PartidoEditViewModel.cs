/*
 * Drives the form that creates or edits a match in one season. The constructor loads the season's
 * teams and copies the match's stored values into bindable properties, converting stored UTC times
 * to local time. Picking a team copies that team's data into the editable fields.
 * AbonadosMultiAcceso holds a whitelist of season-pass holders. For an existing match, each add,
 * remove or clear is written to the database at once; for a new match, the list is written only
 * when SavePartido synchronises it. SavePartido converts times back to UTC, saves the match and
 * the whitelist, and closes the owning window with a dialog result. Each database step opens its
 * own short-lived ClubDbContext.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// CerrarVentanaDialogResult looks for the open PartidoEditWindow whose DataContext is this
    /// instance, so the view model must be set as that window's DataContext for save and cancel to
    /// close it.
    /// </summary>
    public class PartidoEditViewModel : BaseViewModel
    {
        // ==================== TIPOS Y CONSTANTES ====================
        private readonly Temporada _temporada;
        /// <summary>
        /// Null for a new match. When set, its Id is the key for every immediate whitelist write
        /// and for the row SavePartido reloads and updates.
        /// </summary>
        private readonly Partido? _originalPartido;
        private readonly bool _isEditing;

        /// <summary>
        /// Both collections are built from the same list of the season's teams, sorted by name, so
        /// they hold the same Equipo objects. They are loaded once in the constructor.
        /// </summary>
        public ObservableCollection<Equipo> EquiposLocal { get; }
        public ObservableCollection<Equipo> EquiposVisitante { get; }

        // ─── Multi Acceso ───
        public ObservableCollection<Abonado> AbonadosMultiAcceso { get; } = new();

        private Abonado? _abonadoMultiSeleccionado;
        public Abonado? AbonadoMultiSeleccionado
        {
            get => _abonadoMultiSeleccionado;
            set
            {
                // The remove command is re-queried only on a real change, so the remove button
                // follows the selection.
                if (SetProperty(ref _abonadoMultiSeleccionado, value))
                    (QuitarAbonadoMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
            }
        }

        private string _buscarAbonadoMultiTexto = "";
        public string BuscarAbonadoMultiTexto
        {
            get => _buscarAbonadoMultiTexto;
            set => SetProperty(ref _buscarAbonadoMultiTexto, value);
        }
    
        private Equipo? _equipoLocal;
        public Equipo? EquipoLocal
        {
            get => _equipoLocal;
            set
            {
                // On a real change, the team's data overwrite whatever was typed in the id, name,
                // city, stadium and coach fields. Clearing the team (null) blanks the text fields,
                // sets the id to 0 and the own-team flag to false.
                if (SetProperty(ref _equipoLocal, value))
                {
                    IdEquipoLocal = value?.Id ?? 0;
                    NombreLocal = value?.Nombre ?? "";
                    Ciudad = value?.Ciudad ?? "";
                    Estadio = value?.Estadio ?? "";
                    EntrenadorLocal = value?.Entrenador ?? "";
                    EsEquipoPrincipalLocal = value?.EsEquipoPropio ?? false;
                    OnPropertyChanged(string.Empty); // the copied fields are plain properties
                }
            }
        }

        private Equipo? _equipoVisitante;
        public Equipo? EquipoVisitante
        {
            get => _equipoVisitante;
            set
            {
                // The visiting side copies only id, name, coach and own-team flag; city and
                // stadium are taken from the home team alone.
                if (SetProperty(ref _equipoVisitante, value))
                {
                    IdEquipoVisitante = value?.Id ?? 0;
                    NombreVisitante = value?.Nombre ?? "";
                    EntrenadorVisitante = value?.Entrenador ?? "";
                    EsEquipoPrincipalVisitante = value?.EsEquipoPropio ?? false;
                    OnPropertyChanged(string.Empty); // the copied fields are plain properties
                }
            }
        }

        private bool _esEquipoPrincipalLocal;
        public bool EsEquipoPrincipalLocal
        {
            get => _esEquipoPrincipalLocal;
            set => SetProperty(ref _esEquipoPrincipalLocal, value);
        }

        private bool _esEquipoPrincipalVisitante;
        public bool EsEquipoPrincipalVisitante
        {
            get => _esEquipoPrincipalVisitante;
            set => SetProperty(ref _esEquipoPrincipalVisitante, value);
        }

        /// <summary>
        /// Plain auto-properties like this one raise no change notification of their own. The view
        /// sees new values only through a broad refresh, such as the empty-name notification raised
        /// by the team setters.
        /// </summary>
        public string Jornada { get; set; } = "";
        public string Competicion { get; set; } = "";
        private DateTime? _fechaHoraInicioDate;
        public DateTime? FechaHoraInicioDate
        {
            get => _fechaHoraInicioDate;
            set
            {
                // Changing either the date or the time rebuilds FechaHoraInicio through
                // RecalcularFechaHoraInicio.
                if (SetProperty(ref _fechaHoraInicioDate, value))
                    RecalcularFechaHoraInicio();
            }
        }
        private DateTime? _horaInicio;
        public DateTime? HoraInicio
        {
            get => _horaInicio;
            set
            {
                if (SetProperty(ref _horaInicio, value))
                    RecalcularFechaHoraInicio();
            }
        }
        /// <summary>
        /// The combined local start time. SavePartido stores this value, while the gate times are
        /// placed on FechaHoraInicioDate instead.
        /// </summary>
        private DateTime _fechaHoraInicio;
        public DateTime FechaHoraInicio
        {
            get => _fechaHoraInicio;
            set => SetProperty(ref _fechaHoraInicio, value);
        }
        public int DuracionEstimada { get; set; }
        public string Ciudad { get; set; } = "";
        public string Estadio { get; set; } = "";
        public string NombreLocal { get; set; } = "";
        public string EntrenadorLocal { get; set; } = "";
        public string NombreVisitante { get; set; } = "";
        public string EntrenadorVisitante { get; set; } = "";
        private EstadoPartido _estado;
        public EstadoPartido Estado { get => _estado; set => SetProperty(ref _estado, value); }
        public ObservableCollection<EstadoPartido> EstadosDisponibles { get; }

        public int IdEquipoLocal { get; set; }
        public int IdEquipoVisitante { get; set; }
        public int? MarcadorLocal { get; set; }
        public int? MarcadorVisitante { get; set; }

        // ACCESOS
        public int AforoTotal { get; set; }
        public DateTime? FechaInicioVenta { get; set; }
        public DateTime? FechaFinVenta { get; set; }

        public ObservableCollection<string> PuertasAcceso { get; set; }
        /// <summary>
        /// Shows the gates as one comma-separated text. Setting it splits on commas, trims each
        /// part and drops empty ones, so " Norte, ,Sur " becomes the gates "Norte" and "Sur" and
        /// reads back as "Norte, Sur". The collection object is replaced rather than refilled.
        /// </summary>
        public string PuertasAccesoString
        {
            get => string.Join(", ", PuertasAcceso);
            set
            {
                PuertasAcceso = new ObservableCollection<string>(
                    value.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries));
                OnPropertyChanged(nameof(PuertasAccesoString));
            }
        }

        public ObservableCollection<string> MétodosValidación { get; set; }
        /// <summary>
        /// Same split, trim and empty-drop rules as PuertasAccesoString; the collection is replaced
        /// on each set.
        /// </summary>
        public string MétodosValidaciónString
        {
            get => string.Join(", ", MétodosValidación);
            set
            {
                MétodosValidación = new ObservableCollection<string>(
                    value.Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries));
                OnPropertyChanged(nameof(MétodosValidaciónString));
            }
        }

        public bool RegistroSocios { get; set; }

        /// <summary>
        /// Only the time of day of this value is used on save, where it is combined with the match
        /// date.
        /// </summary>
        private DateTime? _horaAperturaPuertasTime;
        public DateTime? HoraAperturaPuertasTime
        {
            get => _horaAperturaPuertasTime;
            set => SetProperty(ref _horaAperturaPuertasTime, value);
        }

        private DateTime? _horaCierrePuertasTime;
        public DateTime? HoraCierrePuertasTime
        {
            get => _horaCierrePuertasTime;
            set => SetProperty(ref _horaCierrePuertasTime, value);
        }

        public bool ControlDobleEntrada { get; set; }
        public bool RegistroAccesosEnBD { get; set; }

        // UI
        public string WindowTitle => _isEditing ? "Editar Partido" : "Nuevo Partido";
        public string SubTitle => "Define todos los datos del partido, equipos y control de acceso.";

        public ICommand SaveCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand AgregarAbonadoMultiCommand { get; }
        public ICommand QuitarAbonadoMultiCommand { get; }
        public ICommand QuitarAbonadoMultiItemCommand { get; }
        public ICommand AbrirBusquedaAbonadosCommand { get; }
        public ICommand VaciarAbonadosMultiCommand { get; }

        /// <summary>
        /// A null match opens the form for a new one in this season; otherwise its stored values are
        /// copied in, the start and gate times converted from UTC to local time.
        /// </summary>
        public PartidoEditViewModel(Temporada temporada, Partido? partido)
        {
            _temporada = temporada;
            _originalPartido = partido;
            _isEditing = partido != null;

            using (var ctx = new ClubDbContext())
            {
                var equipos = ctx.Equipos
                    .Where(e => e.TemporadaId == temporada.Id)
                    .OrderBy(e => e.Nombre)
                    .ToList();
                EquiposLocal = new ObservableCollection<Equipo>(equipos);
                EquiposVisitante = new ObservableCollection<Equipo>(equipos);
            }
            EstadosDisponibles = new ObservableCollection<EstadoPartido>(Enum.GetValues<EstadoPartido>());
            PuertasAcceso = new ObservableCollection<string>();
            MétodosValidación = new ObservableCollection<string>();

            SaveCommand = new RelayCommand(SavePartido);
            CancelCommand = new RelayCommand(Cancel);
            AgregarAbonadoMultiCommand = new RelayCommand(AgregarAbonadoMulti);
            // Removing needs a selection and clearing needs a non-empty list. The code calls
            // RaiseCanExecuteChanged after each change to the list or selection so the buttons
            // follow them.
            QuitarAbonadoMultiCommand = new RelayCommand(QuitarAbonadoMulti, () => AbonadoMultiSeleccionado != null);
            // Takes the Abonado to remove from the command parameter; a null parameter disables
            // the command and does nothing.
            QuitarAbonadoMultiItemCommand = new RelayCommand<Abonado>(a => { if (a != null) QuitarAbonadoIndividual(a); }, a => a != null);
            AbrirBusquedaAbonadosCommand = new RelayCommand(AbrirBusquedaAbonados);
            VaciarAbonadosMultiCommand = new RelayCommand(VaciarListaMulti, () => AbonadosMultiAcceso.Any());

            // A new match takes the entity's defaults (state, duration, access flags) and today
            // at 18:00.
            var p = partido ?? new Partido { FechaHoraInicio = DateTime.Today.AddHours(18).ToUniversalTime() };

            // The teams go to their fields directly, so their setters do not overwrite the names,
            // city, stadium and coaches stored with the match.
            _equipoLocal = EquiposLocal.FirstOrDefault(e => e.Id == p.IdEquipoLocal);
            _equipoVisitante = EquiposVisitante.FirstOrDefault(e => e.Id == p.IdEquipoVisitante);
            // The ids are copied from the match itself. The own-team flags come from the matched
            // team and are false when no team in the season's list has that id.
            IdEquipoLocal = p.IdEquipoLocal;
            IdEquipoVisitante = p.IdEquipoVisitante;
            EsEquipoPrincipalLocal = _equipoLocal?.EsEquipoPropio ?? false;
            EsEquipoPrincipalVisitante = _equipoVisitante?.EsEquipoPropio ?? false;

            Jornada = p.Jornada;
            Competicion = p.Competicion;
            // The stored start is treated as UTC whatever its Kind and shown in local time. For
            // example, 17:00 UTC shows as 18:00 on a UTC+1 machine. A new match's default, today's
            // 18:00 local turned to UTC, comes back as 18:00.
            var inicioLocal = ForceUtc(p.FechaHoraInicio).ToLocalTime();
            FechaHoraInicio = inicioLocal;
            // Order matters. Setting the date first starts a recalculation that stops while
            // HoraInicio is still null; setting HoraInicio next rebuilds FechaHoraInicio from both
            // parts with Kind Local.
            FechaHoraInicioDate = inicioLocal.Date;
            HoraInicio = inicioLocal;
            DuracionEstimada = p.DuracionEstimada;
            Estado = p.Estado;
            Ciudad = p.Ciudad ?? "";
            Estadio = p.Estadio ?? "";
            NombreLocal = p.NombreLocal ?? "";
            EntrenadorLocal = p.EntrenadorLocal ?? "";
            NombreVisitante = p.NombreVisitante ?? "";
            EntrenadorVisitante = p.EntrenadorVisitante ?? "";
            MarcadorLocal = p.MarcadorLocal;
            MarcadorVisitante = p.MarcadorVisitante;

            AforoTotal = p.AforoTotal;
            // Only the day of each sale date is kept. SavePartido stores it as noon UTC of that
            // day, and .Date here gives that same day back.
            FechaInicioVenta = p.FechaInicioVenta?.Date;
            FechaFinVenta = p.FechaFinVenta?.Date;
            RegistroSocios = p.RegistroSocios;
            // Gate times get the same UTC-to-local conversion as the start; a missing value stays
            // null.
            HoraAperturaPuertasTime = p.HoraAperturaPuertas.HasValue ? ForceUtc(p.HoraAperturaPuertas.Value).ToLocalTime() : null;
            HoraCierrePuertasTime = p.HoraCierrePuertas.HasValue ? ForceUtc(p.HoraCierrePuertas.Value).ToLocalTime() : null;
            ControlDobleEntrada = p.ControlDobleEntrada;
            RegistroAccesosEnBD = p.RegistroAccesosEnBD;

            // Only a saved match can have whitelist rows, so a new match starts with an empty
            // list.
            if (_isEditing) CargarAbonadosMultiAcceso(p.Id);
        }

        // ==================== MÉTODOS SENCILLOS PRIMERO ====================
        private static DateTime ForceUtc(DateTime dt) => DateTime.SpecifyKind(dt, DateTimeKind.Utc);
        private static DateTime ForceLocal(DateTime dt) => DateTime.SpecifyKind(dt, DateTimeKind.Local);
        private void RecalcularFechaHoraInicio()
        {
            // Both parts are needed. If either one is cleared, FechaHoraInicio keeps its last
            // value.
            if (FechaHoraInicioDate is null || HoraInicio is null) return;

            // Keeps the day from the date and the time of day from the time. A day at 00:00 plus a
            // time of 18:30 gives 18:30 on that day, labelled Local.
            FechaHoraInicio = ForceLocal(FechaHoraInicioDate.Value.Date + HoraInicio.Value.TimeOfDay);
        }


        /// <summary>
        /// Called from the constructor only when editing. It reads the whitelist through the
        /// Abonado navigation of the match's join rows. The list is cleared first so a reload
        /// cannot duplicate entries.
        /// </summary>
        private void CargarAbonadosMultiAcceso(int partidoId)
        {
            AbonadosMultiAcceso.Clear();
            using var ctx = new ClubDbContext();
            var lista = ctx.PartidosAbonadosMultiAcceso
                .Where(x => x.PartidoId == partidoId)
                .Select(x => x.Abonado)
                .ToList();
            foreach (var a in lista) AbonadosMultiAcceso.Add(a);
            (VaciarAbonadosMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        private void AgregarAbonadoMulti()
        {
            if (string.IsNullOrWhiteSpace(BuscarAbonadoMultiTexto))
            {
                System.Windows.MessageBox.Show("Introduzca Nº socio, DNI, código o parte del nombre.",
                    "Búsqueda", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            string texto = BuscarAbonadoMultiTexto.Trim();

            using var ctx = new ClubDbContext();

            Abonado? encontrado = null;
            // The lookups run in order, each limited to the season, and stop at the first hit:
            // member number if the text is an integer, then exact DNI, then exact barcode, then
            // part of the first name or surname. For example, "1234" tries member number 1234
            // before a DNI or barcode of "1234", and "Gar" reaches the name search and takes the
            // first row the query returns.
            if (int.TryParse(texto, out int numSocio))
                encontrado = ctx.Abonados.FirstOrDefault(a => a.NumeroSocio == numSocio && a.TemporadaId == _temporada.Id);
            if (encontrado == null)
                encontrado = ctx.Abonados.FirstOrDefault(a => a.DNI == texto && a.TemporadaId == _temporada.Id);
            if (encontrado == null)
                encontrado = ctx.Abonados.FirstOrDefault(a => a.CodigoBarras == texto && a.TemporadaId == _temporada.Id);
            if (encontrado == null)
                encontrado = ctx.Abonados.FirstOrDefault(a =>
                    (a.Nombre.Contains(texto) || a.Apellidos.Contains(texto)) && a.TemporadaId == _temporada.Id);

            if (encontrado == null)
            {
                System.Windows.MessageBox.Show("Abonado no encontrado en la temporada.", "Búsqueda",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // Duplicates are found by Id, since the object found comes from a fresh context and is
            // not the same instance as any already in the list.
            if (AbonadosMultiAcceso.Any(a => a.Id == encontrado.Id))
            {
                System.Windows.MessageBox.Show("El abonado ya está en la lista.", "Duplicado",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            AbonadosMultiAcceso.Add(encontrado);
            // For an existing match, the join row is written right away. The search text is
            // cleared only after a successful add, so a failed search keeps the text for
            // correction.
            PersistirNuevoSiEditando(encontrado);
            BuscarAbonadoMultiTexto = "";
            (VaciarAbonadosMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// Does nothing for a new match, whose list is written later by SincronizarWhitelist. It
        /// checks the table first so an existing pair is not inserted twice.
        /// </summary>
        private void PersistirNuevoSiEditando(Abonado abonado)
        {
            if (!_isEditing || _originalPartido == null) return;
            using var ctx = new ClubDbContext();
            if (!ctx.PartidosAbonadosMultiAcceso.Any(x => x.PartidoId == _originalPartido.Id && x.AbonadoId == abonado.Id))
            {
                ctx.PartidosAbonadosMultiAcceso.Add(new PartidoAbonadoMultiAcceso
                {
                    PartidoId = _originalPartido.Id,
                    AbonadoId = abonado.Id
                });
                ctx.SaveChanges();
            }
        }

        private void QuitarAbonadoMulti()
        {
            if (AbonadoMultiSeleccionado == null) return;
            QuitarAbonadoIndividual(AbonadoMultiSeleccionado);
        }

        /// <summary>
        /// Matches by Id, not by reference. For an existing match, the join row is deleted at once,
        /// and that deletion stays even if the dialog is later cancelled.
        /// </summary>
        private void QuitarAbonadoIndividual(Abonado a)
        {
            var existente = AbonadosMultiAcceso.FirstOrDefault(x => x.Id == a.Id);
            if (existente == null) return;

            AbonadosMultiAcceso.Remove(existente);
            if (_isEditing && _originalPartido != null)
            {
                using var ctx = new ClubDbContext();
                var rel = ctx.PartidosAbonadosMultiAcceso
                    .FirstOrDefault(x => x.PartidoId == _originalPartido.Id && x.AbonadoId == a.Id);
                if (rel != null)
                {
                    ctx.PartidosAbonadosMultiAcceso.Remove(rel);
                    ctx.SaveChanges();
                }
            }

            (QuitarAbonadoMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (VaciarAbonadosMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Asks for confirmation first. For an existing match, every whitelist row of that match is
        /// deleted in the database before the in-memory list is cleared.
        /// </summary>
        private void VaciarListaMulti()
        {
            if (!AbonadosMultiAcceso.Any()) return;
            var r = System.Windows.MessageBox.Show("¿Vaciar la lista de multi acceso?", "Confirmar",
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question);
            if (r != System.Windows.MessageBoxResult.Yes) return;

            if (_isEditing && _originalPartido != null)
            {
                using var ctx = new ClubDbContext();
                var eliminar = ctx.PartidosAbonadosMultiAcceso.Where(x => x.PartidoId == _originalPartido.Id).ToList();
                ctx.PartidosAbonadosMultiAcceso.RemoveRange(eliminar);
                ctx.SaveChanges();
            }

            AbonadosMultiAcceso.Clear();
            (QuitarAbonadoMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (VaciarAbonadosMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Opens the advanced search as a modal dialog owned by the main window. Members are added
        /// only when the dialog returns true, and only those not already listed; when editing, each
        /// one is persisted as it is added.
        /// </summary>
        private void AbrirBusquedaAbonados()
        {
            var vm = new AbonadoBusquedaAvanzadaViewModel(_temporada.Id);
            var win = new AbonadoBusquedaAvanzadaWindow(vm) { Owner = System.Windows.Application.Current.MainWindow };
            if (win.ShowDialog() == true)
            {
                var seleccionados = vm.ObtenerSeleccionados().ToList();
                if (seleccionados.Any())
                {
                    foreach (var a in seleccionados)
                    {
                        if (!AbonadosMultiAcceso.Any(x => x.Id == a.Id))
                        {
                            AbonadosMultiAcceso.Add(a);
                            PersistirNuevoSiEditando(a);
                        }
                    }
                    (VaciarAbonadosMultiCommand as RelayCommand)?.RaiseCanExecuteChanged();
                    System.Windows.MessageBox.Show($"Se agregaron {seleccionados.Count} abonados.", "Multi Acceso",
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Makes the stored rows match the in-memory list, leaving rows that stay untouched. With
        /// list {1,2} and stored {2,3}, the row for 3 is removed and a row for 1 is added. The
        /// changes are only tracked here, and the caller saves them.
        /// </summary>
        private void SincronizarWhitelist(Partido partido, ClubDbContext ctx)
        {
            var ids = AbonadosMultiAcceso.Select(a => a.Id).ToHashSet();
            var actuales = ctx.PartidosAbonadosMultiAcceso.Where(x => x.PartidoId == partido.Id).ToList();

            foreach (var a in actuales.Where(e => !ids.Contains(e.AbonadoId)))
                ctx.PartidosAbonadosMultiAcceso.Remove(a);

            var actualesIds = actuales.Select(e => e.AbonadoId).ToHashSet();
            foreach (var id in ids.Where(id => !actualesIds.Contains(id)))
                ctx.PartidosAbonadosMultiAcceso.Add(new PartidoAbonadoMultiAcceso
                {
                    PartidoId = partido.Id,
                    AbonadoId = id
                });
        }

        private void SavePartido()
        {
            using var ctx = new ClubDbContext();
            // When editing, the match is reloaded in this context so that assigning its properties
            // updates the stored row. A new Partido is added to the context instead.
            var partido = _isEditing && _originalPartido != null
                ? ctx.Partidos.FirstOrDefault(p => p.Id == _originalPartido.Id) ?? new Partido()
                : new Partido();

            if (!(_isEditing && _originalPartido != null)) ctx.Partidos.Add(partido);

            // FIJAR la conversión explícita antes de asignar:
            partido.FechaHoraInicio = ForceLocal(FechaHoraInicio).ToUniversalTime();

            // The start was stored just above as local time turned into UTC: 18:30 on a UTC+2
            // machine becomes 16:30 UTC.
            partido.TemporadaId = _temporada.Id;
            partido.Jornada = Jornada;
            partido.Competicion = Competicion;
            partido.DuracionEstimada = DuracionEstimada;
            partido.Estado = Estado;

            // The team ids come from the selected teams, and are 0 when none is selected. Names,
            // city, stadium and coaches are saved as typed.
            partido.IdEquipoLocal = EquipoLocal?.Id ?? 0;
            partido.NombreLocal = NombreLocal;
            partido.Ciudad = Ciudad;
            partido.Estadio = Estadio;
            partido.EntrenadorLocal = EntrenadorLocal;

            partido.IdEquipoVisitante = EquipoVisitante?.Id ?? 0;
            partido.NombreVisitante = NombreVisitante;
            partido.EntrenadorVisitante = EntrenadorVisitante;

            partido.MarcadorLocal = MarcadorLocal;
            partido.MarcadorVisitante = MarcadorVisitante;

            partido.AforoTotal = AforoTotal;
            // Each sale date is stored as noon on the picked day, labelled UTC without any
            // conversion; an empty date is stored as null.
            partido.FechaInicioVenta = FechaInicioVenta.HasValue
                ? DateTime.SpecifyKind(FechaInicioVenta.Value.Date.AddHours(12), DateTimeKind.Utc)
                : null;

            partido.FechaFinVenta = FechaFinVenta.HasValue
                ? DateTime.SpecifyKind(FechaFinVenta.Value.Date.AddHours(12), DateTimeKind.Utc)
                : null;

            partido.RegistroSocios = RegistroSocios;

            // Each gate time is placed on the match date and converted like the start. If either
            // the gate time or the match date is missing, null is stored.
            partido.HoraAperturaPuertas = HoraAperturaPuertasTime.HasValue && FechaHoraInicioDate.HasValue
                ? ForceLocal(FechaHoraInicioDate.Value.Date.Add(HoraAperturaPuertasTime.Value.TimeOfDay)).ToUniversalTime()
                : null;

            partido.HoraCierrePuertas = HoraCierrePuertasTime.HasValue && FechaHoraInicioDate.HasValue
                ? ForceLocal(FechaHoraInicioDate.Value.Date.Add(HoraCierrePuertasTime.Value.TimeOfDay)).ToUniversalTime()
                : null;

            partido.ControlDobleEntrada = ControlDobleEntrada;
            partido.RegistroAccesosEnBD = RegistroAccesosEnBD;

            // This first save inserts or updates the match, so a new match has its Id before the
            // whitelist rows that point to partido.Id are added. The second save writes those
            // rows.
            ctx.SaveChanges();
            SincronizarWhitelist(partido, ctx);
            ctx.SaveChanges();

            System.Windows.MessageBox.Show(
                _isEditing ? "Partido actualizado correctamente." : "Partido creado correctamente.",
                "Éxito", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);

            // The window closes only after every save above has finished and the success message
            // has been shown.
            CerrarVentanaDialogResult(true);
        }
        private void Cancel() => CerrarVentanaDialogResult(false);

        /// <summary>
        /// Scans all open windows for the one bound to this instance and closes the first it finds
        /// with the given result. If none matches, nothing closes.
        /// </summary>
        private void CerrarVentanaDialogResult(bool? result)
        {
            foreach (Window w in System.Windows.Application.Current.Windows)
                if (w is PartidoEditWindow win && ReferenceEquals(win.DataContext, this))
                {
                    win.DialogResult = result;
                    win.Close();
                    return;
                }
        }
    }

    /// <summary>
    /// A plain holder of a competition name, a count and a flag, with no behaviour of its own.
    /// </summary>
    public class CompeticionTab
    {
        public string Nombre { get; set; } = "";
        public int Count { get; set; }
        public bool EsTodos { get; set; }
    }
}
