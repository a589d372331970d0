/*
 * Runs a six-step WPF wizard that creates a new season from an existing one. The steps are dates
 * and name, what to copy, new abono prices, merchandising campaigns, opening matches, and a
 * summary to confirm. Source-season data is read through short-lived ClubDbContext instances when
 * first needed and kept in observable collections. Confirmation runs an optional CSV-and-zip
 * backup on its own connection. One transaction then creates the season, copies rows in dependency
 * order through old-to-new Id maps, applies the chosen deactivations and makes the new season the
 * active one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using Npgsql;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Holds all wizard state; setters go through SetProperty, whose bool result marks a real
    /// change, and the long creation run reports through ProgressValue, ProgressText,
    /// CurrentOperation and StatusMessage.
    /// </summary>
    public class AsistenteTemporadaViewModel : BaseViewModel
    {
        // ══════════════════════════════════════════
        // CAMPOS PRIVADOS
        // ══════════════════════════════════════════
        private readonly Temporada _temporadaOrigen;
        /// <summary>
        /// One generator per wizard instance; the abonado copy and the school-pupil copy each call
        /// it with their own in-memory set of codes already issued during that copy, plus the new
        /// season's start year.
        /// </summary>
        private readonly IUniqueBarcodeProvider _barcodeProvider;
        private int _pasoActual;
        /// <summary>
        /// Highest step index reached so far; SiguientePasoAsync loads a step's data only when the
        /// step first exceeds this value, so edits made on a step survive going back and forward.
        /// </summary>
        private int _pasoMaximo;
        /// <summary>
        /// True while the season is being created; it disables Next, Back and Cancel through the
        /// guards below.
        /// </summary>
        private bool _isProcessing;
        private int _progressValue;

        /// <summary>
        /// The deactivation options start off, unlike the copy options further down, which start
        /// on; each one that is set runs a post-copy pass over the new season's rows.
        /// </summary>
        private bool _desactivarLonasPatrocinadores;
        private bool _desactivarLonasCampo;
        private bool _desactivarCartelesPartido;
        private bool _desactivarCartelesPublicitarios;
        private bool _desactivarCartelesPatrocinadores;
        private bool _desactivarPatrocinadores;

        /// <summary>
        /// Row counts of the source season, filled once by CargarDatosOrigenAsync for the copy step
        /// and the summary; they stay zero if that load fails or has not finished.
        /// </summary>
        private int _totalGestoresOrigen;
        private int _totalAbonadosOrigen;
        private int _totalTiposAbonoOrigen;
        private int _totalPeñasOrigen;
        private int _totalAlumnosOrigen;
        private int _totalPatrocinadoresOrigen;

        private int _totalCampanasOrigen;
        /// <summary>
        /// Current selection in the campaign and match lists; the add methods set it to the row
        /// they just created.
        /// </summary>
        private CampanaEditable _selectedCampana;
        private PartidoEditable _selectedPartido;


        /// <summary>
        /// Static, so any code can subscribe without a reference to the wizard; a static event
        /// keeps each handler's target alive until it unsubscribes. It is raised after the creation
        /// transaction commits.
        /// </summary>
        public static event System.Action TemporadaCreada;

        /// <summary>
        /// Lets code outside this class raise the same event that CrearTemporadaAsync raises after
        /// a successful commit.
        /// </summary>
        public static void NotificarTemporadaCreada()
        {
            TemporadaCreada?.Invoke();
        }

        // ══════════════════════════════════════════
        // RESETEO DE SECUENCIAS (compartido)
        // ══════════════════════════════════════════
        private static async Task ResetarSecuenciasIdentidad(ClubDbContext context)
        {
            await context.Database.ExecuteSqlRawAsync(@"
                DO $$ 
                DECLARE r RECORD;
                BEGIN
                    FOR r IN 
                        SELECT c.relname AS tbl, a.attname AS col,
                               pg_get_serial_sequence(quote_ident(c.relname), a.attname) AS seq
                        FROM pg_class c
                        JOIN pg_namespace n ON n.oid = c.relnamespace
                        JOIN pg_attribute a ON a.attrelid = c.oid
                        JOIN pg_attrdef d ON d.adrelid = c.oid AND d.adnum = a.attnum
                        WHERE c.relkind = 'r' AND n.nspname = 'public'
                          AND a.attnum > 0 AND NOT a.attisdropped
                          AND pg_get_serial_sequence(quote_ident(c.relname), a.attname) IS NOT NULL
                    LOOP
                        EXECUTE format(
                            'SELECT setval(%L, COALESCE((SELECT MAX(%I) FROM %I), 0) + 1, false)',
                            r.seq, r.col, r.tbl
                        );
                    END LOOP;
                END $$;
            ");
        }



        // ══════════════════════════════════════════
        // CAMPOS EXTRA
        // ══════════════════════════════════════════
        private int _progressMaximum = 100;
        private string _progressText = "";
        private string _currentOperation = "";
        private string _statusMessage = "";
        /// <summary>
        /// Starts empty and is replaced in the constructor by the year pair built from the default
        /// dates.
        /// </summary>
        private string _nombreTemporada = "";
        // DateTimeKind.Utc required so Npgsql can write these values to PostgreSQL 'timestamp with time zone' columns.
        private DateTime _fechaInicio = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc);
        /// <summary>
        /// The default span is one year from today, so the generated name always starts as two
        /// consecutive years.
        /// </summary>
        private DateTime _fechaFin = DateTime.SpecifyKind(DateTime.Today.AddYears(1), DateTimeKind.Utc);
        private string _descripcionTemporada = "";
        /// <summary>
        /// Copy options start on; CrearTemporadaAsync reads each flag once to decide whether its
        /// copy step runs.
        /// </summary>
        private bool _copiarGestores = true;
        private bool _copiarAbonados = true;
        private bool _copiarTiposAbono = true;
        private bool _copiarPeñas = true;
        private bool _copiarPublicidad = true;
        private bool _copiarCarteles = true;
        private bool _copiarLonas = true;
        private bool _copiarEscuelas = true;
        /// <summary>
        /// These three also start on, so a default run makes a backup, clears print marks and turns
        /// every copied active abonado inactive.
        /// </summary>
        private bool _crearBackup = true;
        private bool _resetearImpresiones = true;
        private bool _desactivarAbonados = true;
        /// <summary>
        /// Filled from the source season's own team in CargarEquiposAsync and used as the starting
        /// home team and stadium of each match added afterwards.
        /// </summary>
        private string _equipoLocalDefault = "";
        private string _estadioDefault = "";
        private string _resumenTexto = "";

        // ══════════════════════════════════════════
        // CONSTRUCTOR
        // ══════════════════════════════════════════
        public AsistenteTemporadaViewModel(Temporada temporadaOrigen)
        {
            // The source season is required; its Id scopes every read in this class, and its
            // Nombre appears in step texts, the summary and the log entry.
            _temporadaOrigen = temporadaOrigen ?? throw new ArgumentNullException(nameof(temporadaOrigen));
            _barcodeProvider = new UniqueBarcodeProvider();

            // The collections are created once and later only cleared and refilled, so the
            // instances exposed by these get-only properties never change.
            TiposAbonoEditables = new ObservableCollection<TipoAbonoEditable>();
            CampanasEditables = new ObservableCollection<CampanaEditable>();
            PartidosEditables = new ObservableCollection<PartidoEditable>();
            EquiposDisponibles = new ObservableCollection<Equipo>();

            InitializeCommands();
            // Assigning the name here also starts the asynchronous duplicate-name check through
            // the NombreTemporada setter.
            ActualizarNombreAutomatico();
            // Counts load in the background without being awaited; until they arrive the counters
            // read zero, and a failure leaves them at zero.
            _ = CargarDatosOrigenAsync();
        }

        // ══════════════════════════════════════════
        // PASOS DEL ASISTENTE
        // ══════════════════════════════════════════
        public int PasoActual
        {
            get => _pasoActual;
            set
            {
                // Only a real change notifies the derived navigation properties, all of which are
                // computed from PasoActual.
                if (SetProperty(ref _pasoActual, value))
                {
                    OnPropertyChanged(nameof(PuedeRetroceder));
                    OnPropertyChanged(nameof(PuedeAvanzar));
                    OnPropertyChanged(nameof(EsUltimoPaso));
                    OnPropertyChanged(nameof(TituloPaso));
                    OnPropertyChanged(nameof(DescripcionPaso));
                    OnPropertyChanged(nameof(IconoPaso));
                    OnPropertyChanged(nameof(TextoBotonSiguiente));

                    // Entering the last step rebuilds the summary, so each arrival there reflects
                    // edits made on any earlier step.
                    if (value == TotalPasos - 1)
                        ActualizarResumen();
                }
            }
        }

        /// <summary>
        /// Steps are numbered 0 to 5; the switch properties below map each index to its title,
        /// description, icon and button text, with a fallback for anything outside that range.
        /// </summary>
        public int TotalPasos => 6;

        /// <summary>
        /// Both also depend on _isProcessing, which is why the IsProcessing setter raises them
        /// again.
        /// </summary>
        public bool PuedeRetroceder => PasoActual > 0 && !_isProcessing;
        public bool PuedeAvanzar => PasoActual < TotalPasos - 1 && !_isProcessing;
        public bool EsUltimoPaso => PasoActual == TotalPasos - 1;

        public string TituloPaso => PasoActual switch
        {
            0 => "Datos de la temporada",
            1 => "Copiar estructura anterior",
            2 => "Configurar precios de abonos",
            3 => "Definir campañas",
            4 => "Programar partidos",
            5 => "Resumen y confirmación",
            _ => ""
        };

        public string DescripcionPaso => PasoActual switch
        {
            0 => "Establece el nombre y las fechas de inicio y fin de la nueva temporada.",
            1 => $"Selecciona qué datos copiar desde la temporada «{_temporadaOrigen.Nombre}».",
            2 => "Revisa y ajusta los precios de cada tipo de abono para la nueva temporada.",
            3 => "Define las campañas de merchandising (camisetas, bufandas…) disponibles.",
            4 => "Programa los partidos iniciales para la nueva temporada.",
            5 => "Revisa el resumen antes de crear la temporada. Esta acción no se puede deshacer.",
            _ => ""
        };

        public string IconoPaso => PasoActual switch
        {
            0 => "CalendarRange",
            1 => "ContentCopy",
            2 => "CurrencyEur",
            3 => "TshirtCrew",
            4 => "Soccer",
            5 => "CheckCircle",
            _ => "HelpCircle"
        };

        /// <summary>
        /// Step 4 leads to the summary and step 5 triggers creation, matching the branch taken in
        /// SiguientePasoAsync.
        /// </summary>
        public string TextoBotonSiguiente => PasoActual switch
        {
            4 => "Ir al resumen",
            5 => "Crear temporada",
            _ => "Siguiente"
        };

        // ══════════════════════════════════════════
        // PASO 1: DATOS DE LA TEMPORADA
        // ══════════════════════════════════════════
        public string NombreTemporada
        {
            get => _nombreTemporada;
            set
            {
                // Any real change, whether typed or generated from the dates, starts an unawaited
                // lookup whose result lands in StatusMessage; step-0 validation reads that
                // message.
                if (SetProperty(ref _nombreTemporada, value))
                    _ = ValidarNombreTemporadaAsync();
            }
        }

        public DateTime FechaInicio
        {
            get => _fechaInicio;
            set
            {
                // SpecifyKind relabels the picked value as UTC without shifting its clock time;
                // the name is rebuilt on every assignment, replacing a name typed by hand.
                SetProperty(ref _fechaInicio, DateTime.SpecifyKind(value, DateTimeKind.Utc));
                ActualizarNombreAutomatico();
            }
        }

        public DateTime FechaFin
        {
            get => _fechaFin;
            set
            {
                // Same UTC relabelling and name rebuild as FechaInicio.
                SetProperty(ref _fechaFin, DateTime.SpecifyKind(value, DateTimeKind.Utc));
                ActualizarNombreAutomatico();
            }
        }

        public string DescripcionTemporada
        {
            get => _descripcionTemporada;
            set => SetProperty(ref _descripcionTemporada, value);
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public string NombreTemporadaOrigen => _temporadaOrigen.Nombre;

        // ══════════════════════════════════════════
        // PASO 2: COPIAR ESTRUCTURA
        // ══════════════════════════════════════════
        public bool CopiarGestores
        {
            get => _copiarGestores;
            set => SetProperty(ref _copiarGestores, value);
        }

        public bool CopiarAbonados
        {
            get => _copiarAbonados;
            set => SetProperty(ref _copiarAbonados, value);
        }

        public bool CopiarTiposAbono
        {
            get => _copiarTiposAbono;
            set
            {
                // Toggling reloads the price list: unchecking empties it, and checking fills it
                // again from the source season, discarding any prices edited before.
                if (SetProperty(ref _copiarTiposAbono, value))
                    _ = CargarTiposAbonoAsync();
            }
        }

        public bool CopiarPeñas
        {
            get => _copiarPeñas;
            set => SetProperty(ref _copiarPeñas, value);
        }

        public bool CopiarPublicidad
        {
            get => _copiarPublicidad;
            set => SetProperty(ref _copiarPublicidad, value);
        }

        public bool CopiarCarteles
        {
            get => _copiarCarteles;
            set => SetProperty(ref _copiarCarteles, value);
        }

        public bool CopiarLonas
        {
            get => _copiarLonas;
            set => SetProperty(ref _copiarLonas, value);
        }

        public bool CopiarEscuelas
        {
            get => _copiarEscuelas;
            set => SetProperty(ref _copiarEscuelas, value);
        }

        public bool CrearBackup
        {
            get => _crearBackup;
            set => SetProperty(ref _crearBackup, value);
        }

        public bool ResetearImpresiones
        {
            get => _resetearImpresiones;
            set => SetProperty(ref _resetearImpresiones, value);
        }

        public bool DesactivarAbonados
        {
            get => _desactivarAbonados;
            set => SetProperty(ref _desactivarAbonados, value);
        }

        public bool DesactivarLonasPatrocinadores
        {
            get => _desactivarLonasPatrocinadores;
            set => SetProperty(ref _desactivarLonasPatrocinadores, value);
        }

        public bool DesactivarLonasCampo
        {
            get => _desactivarLonasCampo;
            set => SetProperty(ref _desactivarLonasCampo, value);
        }

        public bool DesactivarCartelesPartido
        {
            get => _desactivarCartelesPartido;
            set => SetProperty(ref _desactivarCartelesPartido, value);
        }

        public bool DesactivarCartelesPublicitarios
        {
            get => _desactivarCartelesPublicitarios;
            set => SetProperty(ref _desactivarCartelesPublicitarios, value);
        }

        public bool DesactivarCartelesPatrocinadores
        {
            get => _desactivarCartelesPatrocinadores;
            set => SetProperty(ref _desactivarCartelesPatrocinadores, value);
        }

        public bool DesactivarPatrocinadores
        {
            get => _desactivarPatrocinadores;
            set => SetProperty(ref _desactivarPatrocinadores, value);
        }


        // Contadores
        public int TotalGestoresOrigen
        {
            get => _totalGestoresOrigen;
            set => SetProperty(ref _totalGestoresOrigen, value);
        }
        public int TotalAbonadosOrigen
        {
            get => _totalAbonadosOrigen;
            set => SetProperty(ref _totalAbonadosOrigen, value);
        }
        public int TotalTiposAbonoOrigen
        {
            get => _totalTiposAbonoOrigen;
            set => SetProperty(ref _totalTiposAbonoOrigen, value);
        }
        public int TotalPeñasOrigen
        {
            get => _totalPeñasOrigen;
            set => SetProperty(ref _totalPeñasOrigen, value);
        }
        public int TotalAlumnosOrigen
        {
            get => _totalAlumnosOrigen;
            set => SetProperty(ref _totalAlumnosOrigen, value);
        }
        public int TotalPatrocinadoresOrigen
        {
            get => _totalPatrocinadoresOrigen;
            set => SetProperty(ref _totalPatrocinadoresOrigen, value);
        }

        public int TotalCampanasOrigen
        {
            get => _totalCampanasOrigen;
            set => SetProperty(ref _totalCampanasOrigen, value);
        }


        // ══════════════════════════════════════════
        // PASO 3: PRECIOS
        // ══════════════════════════════════════════
        public ObservableCollection<TipoAbonoEditable> TiposAbonoEditables { get; }

        // ══════════════════════════════════════════
        // PASO 4: CAMPAÑAS
        // ══════════════════════════════════════════
        public ObservableCollection<CampanaEditable> CampanasEditables { get; }

        public CampanaEditable SelectedCampana
        {
            get => _selectedCampana;
            set => SetProperty(ref _selectedCampana, value);
        }

        // ══════════════════════════════════════════
        // PASO 5: PARTIDOS
        // ══════════════════════════════════════════
        public ObservableCollection<PartidoEditable> PartidosEditables { get; }
        /// <summary>
        /// Filled by CargarEquiposAsync with the source season's teams, ordered by name.
        /// </summary>
        public ObservableCollection<Equipo> EquiposDisponibles { get; }

        public PartidoEditable SelectedPartido
        {
            get => _selectedPartido;
            set => SetProperty(ref _selectedPartido, value);
        }

        public string EquipoLocalDefault
        {
            get => _equipoLocalDefault;
            set => SetProperty(ref _equipoLocalDefault, value);
        }

        public string EstadioDefault
        {
            get => _estadioDefault;
            set => SetProperty(ref _estadioDefault, value);
        }

        // ══════════════════════════════════════════
        // PASO 6 o RESUMEN
        // ══════════════════════════════════════════
        public string ResumenTexto
        {
            get => _resumenTexto;
            set => SetProperty(ref _resumenTexto, value);
        }

        // ══════════════════════════════════════════
        // PROGRESO
        // ══════════════════════════════════════════
        public bool IsProcessing
        {
            get => _isProcessing;
            set
            {
                // The navigation flags are raised on every assignment, even when the value did not
                // change, because they read _isProcessing directly.
                SetProperty(ref _isProcessing, value);
                OnPropertyChanged(nameof(PuedeRetroceder));
                OnPropertyChanged(nameof(PuedeAvanzar));
            }
        }

        /// <summary>
        /// Runs from 0 to ProgressMaximum; creation sets fixed milestones between 2 and 100, and
        /// the backup and abonado copy interpolate inside their own share.
        /// </summary>
        public int ProgressValue
        {
            get => _progressValue;
            set => SetProperty(ref _progressValue, value);
        }

        public int ProgressMaximum
        {
            get => _progressMaximum;
            set => SetProperty(ref _progressMaximum, value);
        }

        public string ProgressText
        {
            get => _progressText;
            set => SetProperty(ref _progressText, value);
        }

        public string CurrentOperation
        {
            get => _currentOperation;
            set => SetProperty(ref _currentOperation, value);
        }

        // ══════════════════════════════════════════
        // COMANDOS
        // ══════════════════════════════════════════
        public ICommand SiguienteCommand { get; private set; }
        public ICommand AnteriorCommand { get; private set; }
        public ICommand CancelarCommand { get; private set; }
        public ICommand AplicarIncrementoCommand { get; private set; }
        public ICommand IgualarPreciosCommand { get; private set; }
        public ICommand AgregarCampanaCommand { get; private set; }
        public ICommand EliminarCampanaCommand { get; private set; }
        public ICommand AgregarPartidoCommand { get; private set; }
        public ICommand EliminarPartidoCommand { get; private set; }

        private void InitializeCommands()
        {
            // Next is blocked only while creating; validation happens inside SiguientePasoAsync,
            // so on invalid input the button stays enabled and the reason appears in
            // StatusMessage.
            SiguienteCommand = new RelayCommand(
                async () => await SiguientePasoAsync(),
                () => !_isProcessing);

            // Back uses the same flag the view can bind to for enabling.
            AnteriorCommand = new RelayCommand(
                AnteriorPaso,
                () => PuedeRetroceder);

            CancelarCommand = new RelayCommand(
                Cancelar,
                () => !_isProcessing);

            // The increment command takes the percentage as a string parameter; this and the
            // following commands pass null as their second argument, so no guard is set here.
            AplicarIncrementoCommand = new RelayCommand<string>(
                AplicarIncremento,
                null);

            IgualarPreciosCommand = new RelayCommand(
                IgualarPrecios,
                null);

            AgregarCampanaCommand = new RelayCommand(
                AgregarCampana,
                null);

            // The remove commands receive the row to delete as their command parameter.
            EliminarCampanaCommand = new RelayCommand<CampanaEditable>(
                EliminarCampana,
                null);

            AgregarPartidoCommand = new RelayCommand(
                AgregarPartido,
                null);

            EliminarPartidoCommand = new RelayCommand<PartidoEditable>(
                EliminarPartido,
                null);
        }

        // ══════════════════════════════════════════
        // NAVEGACIÓN DEL ASISTENTE
        // ══════════════════════════════════════════
        private async Task SiguientePasoAsync()
        {
            // A failed check leaves its reason in StatusMessage and keeps the wizard on the
            // current step.
            if (!ValidarPasoActual()) return;

            // On the summary step Next means create; the window closes itself only when creation
            // succeeds.
            if (EsUltimoPaso)
            {
                await CrearTemporadaAsync();
                return;
            }

            // Incrementing goes through the setter, which also rebuilds the summary when the last
            // step is reached.
            PasoActual++;

            // Cargar datos del siguiente paso si es necesario: only the first time it is reached,
            // so going back and forward keeps what was added or edited on it.
            if (PasoActual <= _pasoMaximo) return;
            _pasoMaximo = PasoActual;
            // Example: the first arrival at step 2 loads the price list; going back to step 1 and
            // forward again finds _pasoMaximo already at 2 and keeps the edited prices. Steps 1
            // and 5 load nothing here.
            switch (PasoActual)
            {
                case 2: await CargarTiposAbonoAsync(); break;
                case 3: await CargarCampanasAsync(); break;
                case 4: await CargarEquiposAsync(); break;
            }
        }

        private void AnteriorPaso()
        {
            // Re-checks the guard, so a call on step 0 or while processing does nothing.
            if (PuedeRetroceder)
                PasoActual--;
        }

        private void Cancelar()
        {
            // Refuses while creating, so the window stays open until the creation path has
            // finished.
            if (_isProcessing)
            {
                MessageBox.Show("Hay una operación en curso. Espere a que finalice.",
                    "Aviso", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var resultado = MessageBox.Show(
                "¿Está seguro de cancelar el asistente?\nSe perderán todos los datos configurados.",
                "Cancelar asistente",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Closing with false reports the wizard to its caller as cancelled.
            if (resultado == MessageBoxResult.Yes)
                CloseWindow(false);
        }

        private bool ValidarPasoActual()
        {
            switch (PasoActual)
            {
                case 0: // Datos
                    if (string.IsNullOrWhiteSpace(NombreTemporada))
                    {
                        StatusMessage = "El nombre de la temporada es obligatorio.";
                        return false;
                    }
                    // Equal start and end dates are rejected as well, because the comparison uses
                    // >=.
                    if (FechaInicio >= FechaFin)
                    {
                        StatusMessage = "La fecha de inicio debe ser anterior a la fecha de fin.";
                        return false;
                    }
                    // The duplicate-name check is asynchronous and only reports through
                    // StatusMessage, so this block depends on the exact prefix set in
                    // ValidarNombreTemporadaAsync; if that text changes, this check no longer
                    // fires. A lookup still running when Next is pressed does not block, and
                    // CrearTemporadaAsync checks again before writing.
                    if (!string.IsNullOrEmpty(StatusMessage) && StatusMessage.Contains("Ya existe"))
                        return false;
                    break;

                // Only rows ticked for copying are checked, and a price of zero is allowed.
                case 2: // Precios
                    foreach (var t in TiposAbonoEditables.Where(t => t.Copiar))
                    {
                        if (t.PrecioNuevo < 0)
                        {
                            StatusMessage = $"El precio de «{t.Nombre}» no puede ser negativo.";
                            return false;
                        }
                    }
                    break;

                // New campaigns start with an empty name, so adding one and leaving it unnamed
                // blocks this step.
                case 3: // Campañas
                    foreach (var c in CampanasEditables)
                    {
                        if (string.IsNullOrWhiteSpace(c.Nombre))
                        {
                            StatusMessage = "Todas las campañas deben tener un nombre.";
                            return false;
                        }
                    }
                    break;

                // Matches added by AgregarPartido start with an empty visitor, so each one needs a
                // visitor before the wizard can leave this step.
                case 4: // Partidos
                    foreach (var p in PartidosEditables)
                    {
                        if (string.IsNullOrWhiteSpace(p.NombreLocal) ||
                            string.IsNullOrWhiteSpace(p.NombreVisitante))
                        {
                            StatusMessage = "Todos los partidos deben tener equipo local y visitante.";
                            return false;
                        }
                    }
                    break;
            }

            // Reaching here clears any earlier message, including one left over from another step.
            StatusMessage = "";
            return true;
        }

        // ══════════════════════════════════════════
        // CARGA DE DATOS DE ORIGEN
        // ══════════════════════════════════════════
        private async Task CargarDatosOrigenAsync()
        {
            try
            {
                // A short-lived context per load; the counts are awaited one after another because
                // a DbContext does not allow overlapping operations.
                using var context = new ClubDbContext();
                var id = _temporadaOrigen.Id;

                TotalGestoresOrigen =
                    await context.Gestores.CountAsync(g => g.TemporadaId == id);
                TotalAbonadosOrigen =
                    await context.Abonados.CountAsync(a => a.TemporadaId == id);
                TotalTiposAbonoOrigen =
                    await context.TiposAbono.CountAsync(t => t.TemporadaId == id);
                TotalPeñasOrigen =
                    await context.Peñas.CountAsync(p => p.TemporadaId == id);
                TotalAlumnosOrigen =
                    await context.AlumnosEscuela.CountAsync(a => a.TemporadaId == id);
                TotalPatrocinadoresOrigen =
                    await context.Patrocinadores.CountAsync(p => p.TemporadaId == id);
                    TotalCampanasOrigen =
                        await context.Campanas.CountAsync(c => c.TemporadaId == id);

            }
            catch (Exception)
            {
            }
        }

        private void ActualizarNombreAutomatico()
        {
            // A start in year N and an end in year N+1 give the name "N-(N+1)"; assigning through
            // the property also triggers the duplicate-name check.
            NombreTemporada = $"{FechaInicio.Year}-{FechaFin.Year}";
        }

        private async Task ValidarNombreTemporadaAsync()
        {
            try
            {
                using var context = new ClubDbContext();
                // Matches the exact name across all seasons; the comparison runs in the database,
                // so its collation decides whether case matters.
                var existe = await context.Temporadas
                    .AnyAsync(t => t.Nombre == NombreTemporada);

                // An empty string clears an earlier warning once the name is free; a failed lookup
                // leaves the message as it was.
                StatusMessage = existe
                    ? $"Ya existe una temporada con el nombre «{NombreTemporada}»."
                    : "";
            }
            catch { }
        }

        // ══════════════════════════════════════════
        // CARGA DE TIPOS DE ABONO
        // ══════════════════════════════════════════
        private async Task CargarTiposAbonoAsync()
        {
            try
            {
                // Cleared first, so the list never mixes old and new entries and stays empty when
                // copying is off.
                TiposAbonoEditables.Clear();

                if (!CopiarTiposAbono) return;

                using var context = new ClubDbContext();
                // Only active types of the source season, ordered by name; each row starts with
                // the new price equal to the old one and marked for copying.
                var tipos = await context.TiposAbono
                    .Where(t => t.TemporadaId == _temporadaOrigen.Id && t.Activo)
                    .OrderBy(t => t.Nombre)
                    .ToListAsync();

                foreach (var tipo in tipos)
                {
                    TiposAbonoEditables.Add(new TipoAbonoEditable
                    {
                        IdOrigen = tipo.Id,
                        Nombre = tipo.Nombre,
                        PrecioAnterior = tipo.Precio,
                        PrecioNuevo = tipo.Precio,
                        Copiar = true
                    });
                }
            }
            catch (Exception ex)
            {
                StatusMessage = "Error cargando tipos de abono: " + ex.Message;
            }
        }

        private void AplicarIncremento(string? porcentajeStr)
        {
            // Commas become dots before invariant parsing, so "2,5" and "2.5" both mean two and a
            // half percent; unparsable or null input changes nothing.
            if (!decimal.TryParse(porcentajeStr?.Replace(',', '.'),
                System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture,
                out var porcentaje))
                return;

            foreach (var tipo in TiposAbonoEditables.Where(t => t.Copiar))
            {
                // Math.Round on a decimal with two places uses banker's rounding: an old price of
                // 45.50 with 3 gives 46.865, which becomes 46.86. The new price is always computed
                // from the old one, so applying 5 twice still means +5%. A negative value lowers
                // prices, and -100 gives zero.
                tipo.PrecioNuevo = Math.Round(
                    tipo.PrecioAnterior * (1 + porcentaje / 100m), 2);
                // The difference text and colour are raised here explicitly so each bound row
                // refreshes after its price changes.
                tipo.OnPropertyChanged(nameof(TipoAbonoEditable.DiferenciaTexto));
                tipo.OnPropertyChanged(nameof(TipoAbonoEditable.ColorDiferencia));
            }
        }

        private void IgualarPrecios()
        {
            foreach (var tipo in TiposAbonoEditables.Where(t => t.Copiar))
            {
                // Restores each ticked row to its previous price, undoing any increment.
                tipo.PrecioNuevo = tipo.PrecioAnterior;
                tipo.OnPropertyChanged(nameof(TipoAbonoEditable.DiferenciaTexto));
                tipo.OnPropertyChanged(nameof(TipoAbonoEditable.ColorDiferencia));
            }
        }

        // ══════════════════════════════════════════
        // CARGA DE CAMPAÑAS
        // ══════════════════════════════════════════
        private async Task CargarCampanasAsync()
        {
            try
            {
                CampanasEditables.Clear();

                using var context = new ClubDbContext();
                // Only active campaigns of the source season, with their options, in display
                // order. Each becomes an editable copy marked not new and active, keeping only its
                // option values, sorted by their own order.
                var campanas = await context.Campanas
                    .Include(c => c.Opciones)
                    .Where(c => c.TemporadaId == _temporadaOrigen.Id && c.Activa)
                    .OrderBy(c => c.Orden)
                    .ToListAsync();

                foreach (var campana in campanas)
                {
                    var editable = new CampanaEditable
                    {
                        IdOrigen = campana.Id,
                        Nombre = campana.Nombre,
                        Descripcion = campana.Descripcion ?? "",
                        Precio = campana.Precio,
                        Activa = true,
                        VisibleEnWeb = campana.VisibleEnWeb,
                        TipoVariante = campana.TipoVariante,
                        Orden = campana.Orden,
                        EsNueva = false
                    };

                    foreach (var opcion in campana.Opciones.OrderBy(o => o.Orden))
                    {
                        editable.Opciones.Add(new OpcionEditable
                        {
                            Valor = opcion.Valor
                        });
                    }

                    CampanasEditables.Add(editable);
                }
            }
            catch (Exception ex)
            {
                StatusMessage = "Error cargando campañas: " + ex.Message;
            }
        }

        private void AgregarCampana()
        {
            // A new campaign takes the next position: with three in the list it gets Orden 4.
            // Positions are not renumbered when campaigns are removed.
            var nueva = new CampanaEditable
            {
                Nombre = "",
                EsNueva = true,
                Orden = CampanasEditables.Count + 1
            };
            CampanasEditables.Add(nueva);
            SelectedCampana = nueva;
        }

        private void EliminarCampana(CampanaEditable? campana)
        {
            // A null parameter is ignored.
            if (campana != null)
                CampanasEditables.Remove(campana);
        }

        // ══════════════════════════════════════════
        // CARGA DE PARTIDOS
        // ══════════════════════════════════════════
        private async Task CargarEquiposAsync()
        {
            try
            {
                // Cleared first, so reaching the step again never duplicates teams; a failed query
                // leaves the list empty and the defaults unchanged.
                EquiposDisponibles.Clear();

                using var context = new ClubDbContext();
                var equipos = await context.Equipos
                    .Where(e => e.TemporadaId == _temporadaOrigen.Id)
                    .OrderBy(e => e.Nombre)
                    .ToListAsync();

                foreach (var equipo in equipos)
                {
                    EquiposDisponibles.Add(equipo);
                }

                // The first team flagged as the club's own, in name order, supplies the home team
                // and stadium defaults; without such a team the defaults stay empty.
                var propio = equipos.FirstOrDefault(e => e.EsEquipoPropio);
                if (propio != null)
                {
                    EquipoLocalDefault = propio.Nombre;
                    EstadioDefault = propio.Estadio ?? "";
                }
            }
            catch (Exception)
            {
            }
        }

        private void AgregarPartido()
        {
            // Each new match takes the next matchday and a date counted from the season start in
            // steps of two weeks, at 18:00. With two matches listed, the third gets J3 on the
            // start date plus 28 days. The value is marked Local here, and CrearPartidosNuevos
            // later relabels it as UTC without shifting the clock time.
            var nuevo = new PartidoEditable
            {
                NombreLocal = EquipoLocalDefault,
                NombreVisitante = "",
                Estadio = EstadioDefault,
                Competicion = "Liga",
                Jornada = $"J{PartidosEditables.Count + 1}",
                FechaHoraInicio = DateTime.SpecifyKind(
                    FechaInicio.AddDays(PartidosEditables.Count * 14).Date.AddHours(18), DateTimeKind.Local)
            };
            PartidosEditables.Add(nuevo);
            SelectedPartido = nuevo;
        }

        private void EliminarPartido(PartidoEditable? partido)
        {
            if (partido != null)
                PartidosEditables.Remove(partido);
        }

        // ══════════════════════════════════════════
        // RESUMEN
        // ══════════════════════════════════════════
        private void ActualizarResumen()
        {
            // Builds the plain-text summary from the current choices. Copy lines show the source
            // counts loaded at start, except tipos de abono, which shows how many rows are ticked
            // in step 3.
            var lineas = new List<string>
            {
                $"📋 TEMPORADA: {NombreTemporada}",
                $"   Fechas: {FechaInicio:dd/MM/yyyy} → {FechaFin:dd/MM/yyyy}",
                $"   Origen: {_temporadaOrigen.Nombre}",
                ""
            };

            // Copiar datos
            lineas.Add("📦 DATOS A COPIAR:");
            if (CopiarGestores) lineas.Add($"   ✔ Gestores ({TotalGestoresOrigen})");
            if (CopiarAbonados) lineas.Add($"   ✔ Abonados ({TotalAbonadosOrigen})");
            if (CopiarTiposAbono) lineas.Add($"   ✔ Tipos de abono ({TiposAbonoEditables.Count(t => t.Copiar)})");
            if (CopiarPeñas) lineas.Add($"   ✔ Peñas ({TotalPeñasOrigen})");
            if (CopiarEscuelas) lineas.Add($"   ✔ Alumnos escuela ({TotalAlumnosOrigen})");
            if (CopiarPublicidad) lineas.Add($"   ✔ Patrocinadores ({TotalPatrocinadoresOrigen})");
            if (CopiarCarteles) lineas.Add("   ✔ Carteles");
            if (CopiarLonas) lineas.Add("   ✔ Lonas");
            lineas.Add("");

            // Tipos de abono y precios
            var tiposActivos = TiposAbonoEditables.Where(t => t.Copiar).ToList();
            if (tiposActivos.Any())
            {
                lineas.Add("💰 PRECIOS DE ABONOS:");
                foreach (var t in tiposActivos)
                    lineas.Add($"   • {t.Nombre}: €{t.PrecioAnterior:N2} → €{t.PrecioNuevo:N2}");
                lineas.Add("");
            }

            // Campañas
            if (CampanasEditables.Any())
            {
                lineas.Add($"🎽 CAMPAÑAS ({CampanasEditables.Count}):");
                foreach (var c in CampanasEditables)
                    lineas.Add($"   • {c.Nombre} — €{c.Precio:N2} ({c.OrigenTexto})");
                lineas.Add("");
            }

            // Partidos
            if (PartidosEditables.Any())
            {
                lineas.Add($"⚽ PARTIDOS ({PartidosEditables.Count}):");
                foreach (var p in PartidosEditables)
                    lineas.Add($"   • {p.Jornada}: {p.NombreLocal} vs {p.NombreVisitante} — {p.FechaTexto}");
                lineas.Add("");
            }

            // Opciones adicionales
            lineas.Add("⚙️ OPCIONES ADICIONALES:");
            if (CrearBackup) lineas.Add("   ✔ Crear copia de seguridad");
            if (ResetearImpresiones) lineas.Add("   ✔ Resetear impresiones");
            if (DesactivarAbonados) lineas.Add("   ✔ Desactivar abonados");
            if (DesactivarPatrocinadores) lineas.Add("   ✔ Desactivar patrocinadores");
            if (DesactivarLonasPatrocinadores) lineas.Add("   ✔ Desactivar lonas patrocinadoras");
            if (DesactivarLonasCampo) lineas.Add("   ✔ Desactivar lonas de campo");
            if (DesactivarCartelesPartido) lineas.Add("   ✔ Desactivar carteles partido");
            if (DesactivarCartelesPublicitarios) lineas.Add("   ✔ Desactivar carteles publicitarios");
            if (DesactivarCartelesPatrocinadores) lineas.Add("   ✔ Desactivar carteles patrocinadores");

            // Joined with a bare newline; the last step displays the result as is.
            ResumenTexto = string.Join("\n", lineas);
        }

        // ══════════════════════════════════════════
        // CREAR TEMPORADA (PROCESO PRINCIPAL)
        // ══════════════════════════════════════════
        private async Task CrearTemporadaAsync()
        {
            // Confirmation comes before any work; answering anything but Yes leaves the wizard on
            // the summary step.
            var resultado = MessageBox.Show(
                $"¿Está seguro de crear la temporada «{NombreTemporada}»?\n\n" +
                "Esta acción no se puede deshacer.",
                "Confirmar creación",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (resultado != MessageBoxResult.Yes) return;

            try
            {
                IsProcessing = true;
                ProgressValue = 0;
                ProgressMaximum = 100;

                // One context, and therefore one connection, serves every copy step, the final
                // switch and the log entry that follows the commit.
                using var context = new ClubDbContext();
                
                // Checked again at the point of writing, because the step-0 lookup runs
                // asynchronously and may not have finished or may be stale.
                if(await context.Temporadas.AnyAsync(t => t.Nombre == NombreTemporada))
                {
                    IsProcessing = false;
                    MessageBox.Show(
                        $"Ya existe una temporada con el nombre «{NombreTemporada}».\n\n" +
                        "Cambia el nombre o elimina la temporada existente antes de continuar.",
                        "Nombre duplicado",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // ── BACKUP (fuera de la transacción) ──
                if (CrearBackup)
                {
                    // The backup opens its own connection and runs before the transaction, so a
                    // later failure does not remove the file; its errors are caught inside it, and
                    // creation continues without it.
                    CurrentOperation = "📦 Creando copia de seguridad...";
                    ProgressText = "Conectando a base de datos...";
                    ProgressValue = 2;
                    await CrearBackupConProgreso();
                }

                // ── BD principal: todo o nada ──
                using var transaction = await context.Database.BeginTransactionAsync();

                // ── Resetear secuencias ──
                await ResetarSecuenciasIdentidad(context);

                // ── Crear la nueva temporada ──
                CurrentOperation = "📝 Creando registro de temporada...";
                // The sequences were realigned just before, so Ids generated from here on start
                // after each table's current maximum.
                ProgressText = "Guardando nueva temporada";
                ProgressValue = 10;

                // The new season is created active at once; other active seasons are switched off
                // only near the end, inside the same transaction.
                var nuevaTemporada = new Temporada
                {
                    Nombre = NombreTemporada,
                    FechaInicio = DateTime.SpecifyKind(FechaInicio, DateTimeKind.Utc),
                    FechaFin = DateTime.SpecifyKind(FechaFin, DateTimeKind.Utc),
                    EsActiva = true,
                    Descripcion = string.IsNullOrWhiteSpace(DescripcionTemporada)
                        ? $"Temporada {NombreTemporada}"
                        : DescripcionTemporada.Trim(),
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                };

                // Saving here gives the new season its generated Id, which every copy step needs.
                // Any exception before the commit leaves the try block, and disposing the
                // uncommitted transaction rolls back every save made through it.
                context.Temporadas.Add(nuevaTemporada);
                await context.SaveChangesAsync();


                // ── Copiar datos ──
                // Mapas ANTES de ejecutar tipos de abono, peñas, etc.
                var gestorMap = new Dictionary<int, int>();
                // Each map takes a source-season Id to the Id of its copy; a map stays empty when
                // its copy step is off, and abonados then get null for that link.
                var peñaMap = new Dictionary<int, int>();
                var tipoAbonoMap = new Dictionary<int, int>();

                // Copiar gestores ANTES de abonados (abonados necesitan el mapa)
                if (CopiarGestores)
                {
                    CurrentOperation = "👤 Copiando gestores...";
                    // Milestones 15, 20, 25 and 30 are fixed; the abonado copy then moves the bar
                    // from 30 to 65 by itself.
                    ProgressValue = 15;
                    await CopiarGestoresTemporada(context, nuevaTemporada.Id, gestorMap);
                }


                // Copiar peñas ANTES de abonados
                if (CopiarPeñas)
                {
                    CurrentOperation = "🎭 Copiando peñas...";
                    ProgressValue = 20;
                    await CopiarPeñasTemporada(context, nuevaTemporada.Id, peñaMap);
                }

                if (CopiarTiposAbono)
                {
                    CurrentOperation = "🎫 Creando tipos de abono con nuevos precios...";
                    ProgressValue = 25;
                    // Only rows ticked in step 3 are created, with their edited prices; unticked
                    // types get no map entry, so abonados holding them are copied without a type.
                    await CrearTiposAbonoConPrecios(context, nuevaTemporada.Id, tipoAbonoMap);

                }


                // Copiar abonados DESPUÉS de los mapas
                if (CopiarAbonados)
                {
                    CurrentOperation = "👥 Copiando abonados...";
                    ProgressValue = 30;
                    await CopiarAbonadosTemporada(context, nuevaTemporada.Id, gestorMap, peñaMap, tipoAbonoMap);
                }

        

                // The copies from here on use no Id maps from earlier steps; each one writes
                // through the same open transaction.
                if (CopiarPublicidad)
                {
                    CurrentOperation = "📢 Copiando patrocinadores...";
                    ProgressValue = 65;
                    await CopiarPublicidadTemporada(context, nuevaTemporada.Id);
                }

                if (CopiarCarteles)
                {
                    CurrentOperation = "🖼️ Copiando carteles...";
                    ProgressValue = 70;
                    await CopiarCartelesTemporada(context, nuevaTemporada.Id);
                }

                if (CopiarEscuelas)
                {
                    CurrentOperation = "🎓 Copiando alumnos de escuela...";
                    ProgressValue = 73;
                    await CopiarAlumnosEscuelaTemporada(context, nuevaTemporada.Id);
                }

                if (CopiarLonas)
                {
                    CurrentOperation = "🏳️ Copiando lonas...";
                    ProgressValue = 76;
                    await CopiarLonasTemporada(context, nuevaTemporada.Id);
                }

                // Campaigns and matches come from the edited lists rather than straight from the
                // source season, so rows added by hand are included.
                if (CampanasEditables.Any())
                {
                    CurrentOperation = "🎽 Creando campañas...";
                    ProgressValue = 80;
                    await CrearCampanasNuevas(context, nuevaTemporada.Id);
                }

                if (PartidosEditables.Any())
                {
                    CurrentOperation = "⚽ Programando partidos...";
                    ProgressValue = 85;
                    await CrearPartidosNuevos(context, nuevaTemporada.Id);
                }


                // ── Opciones adicionales ──
                CurrentOperation = "⚙️ Aplicando opciones adicionales...";
                ProgressValue = 88;

                // These passes run after all copying and act only on the new season's rows; some
                // repeat values the copies already set, such as Impreso false, or Activo false on
                // patrocinadores, carteles and lonas.
                if (ResetearImpresiones)
                    await ResetPrintStatus(context, nuevaTemporada.Id);

                if (DesactivarAbonados)
                    await DeactivateAllAbonados(context, nuevaTemporada.Id);

                if (DesactivarLonasPatrocinadores)
                    await DesactivarAllLonasPatrocinado(context, nuevaTemporada.Id);

                if (DesactivarLonasCampo)
                    await DesactivarAllLonasCampo(context, nuevaTemporada.Id);

                if (DesactivarCartelesPartido)
                    await DesactivarAllCartelesPartido(context, nuevaTemporada.Id);

                if (DesactivarCartelesPublicitarios)
                    await DesactivarAllCartelesPublicitarios(context, nuevaTemporada.Id);

                if (DesactivarCartelesPatrocinadores)
                    await DesactivarAllCartelesPatrocinador(context, nuevaTemporada.Id);

                if (DesactivarPatrocinadores)
                    await DesactivarAllPatrocinadores(context, nuevaTemporada.Id);

                // ── Activar la nueva temporada ──
                CurrentOperation = "🔄 Activando temporada...";
                ProgressValue = 93;

                // Every other active season is switched off, so the new season is the only active
                // one once committed.
                var temporadasActivas = await context.Temporadas
                    .Where(t => t.EsActiva && t.Id != nuevaTemporada.Id)
                    .ToListAsync();

                foreach (var t in temporadasActivas)
                    t.EsActiva = false;

                // Only the first configuration row is updated; with none present, the season is
                // still created.
                var config = await context.Configuracion.FirstOrDefaultAsync();
                if (config != null)
                {
                    config.Version = NombreTemporada;
                    config.TemporadaId = nuevaTemporada.Id;
                }

                // One save writes the season switch and the configuration change, and the commit
                // then makes every copied row visible at once.
                await context.SaveChangesAsync();
                await transaction.CommitAsync();

                // ── Log ──
                CurrentOperation = "📋 Registrando inicio...";
                ProgressValue = 97;
                // Logged after the commit, so a failure here, which LogSeasonStart swallows, never
                // undoes the season.
                await LogSeasonStart(context);

                // ── Notificar ──
                TemporadaCreada?.Invoke();

                // ── Completado ──
                ProgressValue = 100;
                CurrentOperation = "✅ Completado";
                ProgressText = "Temporada creada correctamente";
                // Processing is cleared before the message box so the controls are enabled again;
                // CloseWindow then reports success with DialogResult true.
                IsProcessing = false;

                MessageBox.Show(
                    $"Temporada «{NombreTemporada}» creada correctamente.\n\n" +
                    "Revise las configuraciones y prepare las nuevas tarjetas de abonado.",
                    "Temporada creada",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);

                CloseWindow();
            }
            catch (Exception ex)
            {
                // By the time this runs, the uncommitted transaction has already been rolled back
                // through its disposal; the backup file and any setval changes stay. The inner
                // exception is preferred in the dialog because EF Core wraps database errors.
                IsProcessing = false;
                ProgressValue = 0;
                CurrentOperation = "❌ Error";
                StatusMessage = "Error: " + ex.Message;

                MessageBox.Show(
                    $"Error al crear la temporada:\n{ex.InnerException?.Message ?? ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        // ══════════════════════════════════════════
        // MÉTODOS DE COPIA CON PROGRESO
        // ══════════════════════════════════════════

        private async Task CrearTiposAbonoConPrecios(ClubDbContext context,
            int nuevaTemporadaId, Dictionary<int, int> tipoAbonoMap)
        {
            // Works from the edited list rather than the database. Each type is saved on its own
            // so its generated Id can go into tipoAbonoMap for the abonado copy. Every new type is
            // active and visible on the web, whatever the source type had.
            var tiposACopiar = TiposAbonoEditables.Where(t => t.Copiar).ToList();
            int total = tiposACopiar.Count;
            int procesados = 0;

            foreach (var tipo in tiposACopiar)
            {
                var nuevoTipo = new TipoAbono
                {
                    Nombre = tipo.Nombre,
                    Precio = tipo.PrecioNuevo,
                    Activo = true,
                    VisibleEnWeb = true,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                };

                context.TiposAbono.Add(nuevoTipo);
                await context.SaveChangesAsync();
                tipoAbonoMap[tipo.IdOrigen] = nuevoTipo.Id;

                procesados++;
                ProgressText = $"🎫 {procesados}/{total} — {tipo.Nombre}: €{tipo.PrecioNuevo:N2}";
            }

            StatusMessage = $"✅ {procesados} tipos de abono creados con nuevos precios";
        }

        private async Task CrearCampanasNuevas(ClubDbContext context, int nuevaTemporadaId)
        {
            int total = CampanasEditables.Count;
            int procesadas = 0;

            foreach (var editable in CampanasEditables)
            {
                // Every campaign in the list, copied or new, is added here and written by one save
                // after the loop; names are trimmed, and a blank description is stored as null.
                var nuevaCampana = new Campana
                {
                    Nombre = editable.Nombre.Trim(),
                    Descripcion = string.IsNullOrWhiteSpace(editable.Descripcion)
                        ? null
                        : editable.Descripcion.Trim(),
                    Precio = editable.Precio,
                    Activa = editable.Activa,
                    VisibleEnWeb = editable.VisibleEnWeb,
                    TipoVariante = editable.TipoVariante,
                    Orden = editable.Orden,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                };

                // Options are kept only when a variant type is set; blank values are dropped and
                // the rest renumbered from 0. For example, S, blank and M become S at 0 and M at
                // 1.
                if (!string.IsNullOrWhiteSpace(editable.TipoVariante))
                {
                    int ordenOpcion = 0;
                    foreach (var opcion in editable.Opciones
                        .Where(o => !string.IsNullOrWhiteSpace(o.Valor)))
                    {
                        nuevaCampana.Opciones.Add(new CampanaOpcion
                        {
                            Valor = opcion.Valor.Trim(),
                            Orden = ordenOpcion++
                        });
                    }
                }

                context.Campanas.Add(nuevaCampana);
                procesadas++;
                ProgressText = $"🎽 {procesadas}/{total} — {editable.Nombre}";
            }

            await context.SaveChangesAsync();
            StatusMessage = $"✅ {procesadas} campañas creadas";
        }

        private async Task CrearPartidosNuevos(ClubDbContext context, int nuevaTemporadaId)
        {
            int total = PartidosEditables.Count;
            int procesados = 0;

            foreach (var editable in PartidosEditables)
            {
                // Text fields are trimmed, coaches start empty and every match starts as
                // Programado. SpecifyKind stores whatever clock time was entered as that same time
                // in UTC, without converting it.
                var nuevoPartido = new Partido
                {
                    NombreLocal = editable.NombreLocal.Trim(),
                    NombreVisitante = editable.NombreVisitante.Trim(),
                    FechaHoraInicio = DateTime.SpecifyKind(editable.FechaHoraInicio, DateTimeKind.Utc),
                    Jornada = editable.Jornada.Trim(),
                    Competicion = editable.Competicion.Trim(),
                    Estadio = editable.Estadio.Trim(),
                    EntrenadorLocal = "",
                    EntrenadorVisitante = "",
                    Estado = EstadoPartido.Programado,
                    TemporadaId = nuevaTemporadaId
                };

                // Set<Partido>() reaches the entity type directly; every match is written by the
                // single save after the loop.
                context.Set<Partido>().Add(nuevoPartido);
                procesados++;
                ProgressText = $"⚽ {procesados}/{total} — {editable.PartidoTexto}";
            }

            await context.SaveChangesAsync();
            StatusMessage = $"✅ {procesados} partidos programados";
        }
        private async Task CopiarGestoresTemporada(ClubDbContext context,
            int nuevaTemporadaId,
            Dictionary<int, int> gestorMap)
        {
            // Read untracked, so the source rows are not tracked alongside their copies. Each copy
            // is saved at once to learn its Id for gestorMap. Only name, contact details and notes
            // carry over, with a new creation date.
            var gestores = await context.Gestores
                .AsNoTracking()
                .Where(g => g.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            int total = gestores.Count;
            int procesados = 0;

            foreach (var gestor in gestores)
            {
                var nuevoGestor = new Gestor
                {
                    Nombre = gestor.Nombre,
                    Email = gestor.Email,
                    Telefono = gestor.Telefono,
                    Observaciones = gestor.Observaciones,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                };

                context.Gestores.Add(nuevoGestor);
                await context.SaveChangesAsync();
                gestorMap[gestor.Id] = nuevoGestor.Id;
                procesados++;
                ProgressText = $"👤 {procesados}/{total} — {gestor.Nombre}";
            }

            StatusMessage = $"✅ {procesados} gestores copiados";
        }


        private async Task CopiarPeñasTemporada(ClubDbContext context,
            int nuevaTemporadaId,
            Dictionary<int, int> peñaMap)
        {
            // Same pattern as the gestor copy: only the name and the new season are set, and each
            // save fills peñaMap.
            var peñas = await context.Peñas
                .AsNoTracking()
                .Where(p => p.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            int total = peñas.Count;
            int procesados = 0;

            foreach (var peña in peñas)
            {
                var nuevaPeña = new Peña
                {
                    Nombre = peña.Nombre,
                    TemporadaId = nuevaTemporadaId
                };

                context.Peñas.Add(nuevaPeña);
                await context.SaveChangesAsync();
                peñaMap[peña.Id] = nuevaPeña.Id;
                procesados++;
                ProgressText = $"🎭 {procesados}/{total} — {peña.Nombre}";
            }

            StatusMessage = $"✅ {procesados} peñas copiadas";
        }
        private async Task CopiarAbonadosTemporada(ClubDbContext context,
            int nuevaTemporadaId,
            Dictionary<int, int> gestorMap,
            Dictionary<int, int> peñaMap,
            Dictionary<int, int> tipoAbonoMap)
        {
            // ── Año de la temporada nueva → prefijo del barcode ──
            int yearTemporada = (await context.Temporadas
                .FindAsync(nuevaTemporadaId))?.FechaInicio.Year
                ?? DateTime.UtcNow.Year;

            // The FindAsync call above returns the season already tracked by this context, and its
            // start year goes to the barcode generator; the current UTC year is the fallback.
            // Source rows are read untracked and are never modified.
            var abonados = await context.Abonados
                .AsNoTracking()
                .Where(a => a.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            int total = abonados.Count;
            int procesados = 0;
            // procesados counts every source row, copied or skipped, and duplicados counts the
            // skips, so the final message reports procesados minus duplicados as copied.
            int duplicados = 0;

            // ── HashSet en memoria: acumula barcodes de esta transacción ──
            // Evita que dos abonados del mismo lote generen el mismo barcode
            // ya que EF todavía no los persistió cuando se ejecuta la query.
            var barcodeEnMemoria = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // ── Número de socio más alto ya usado en la temporada nueva ──
            var maxNumero = await context.Abonados
                .Where(a => a.TemporadaId == nuevaTemporadaId)
                .Select(a => a.NumeroSocio)
                .MaxAsync();
            // Called right after the season is created, the new season has no abonados, so
            // MaxAsync over the nullable column returns null and the counter starts at 0.
            int numeroSocioActual = maxNumero ?? 0;
            // Numbers given in this copy, saved or not yet, so that none is given twice.
            var numerosEnMemoria = new HashSet<int>();

            // Example with an empty new season and source numbers 1, 1 and none: the first 1 is
            // kept. The second 1 is in numerosEnMemoria, so it takes ++counter = 1, which the
            // while loop finds taken and moves to 2. The missing number takes 3. A row later
            // skipped for its DNI may already have advanced the counter, leaving a gap.
            foreach (var abonado in abonados)
            {
                // ── Barrera 1: número de socio duplicado o vacío → siguiente libre ──
                bool numeroExiste = (abonado.NumeroSocio is int numero && numerosEnMemoria.Contains(numero)) ||
                    await context.Abonados
                    .AnyAsync(a =>
                        a.NumeroSocio == abonado.NumeroSocio &&
                        a.TemporadaId == nuevaTemporadaId);

                // A source number is kept only when it is present and not yet taken in the new
                // season; otherwise the next free number after the highest one seen is used.
                // Example: the new season already holds up to 40 and two rows collide, so they get
                // 41 and 42.
                int numeroSocioFinal = !numeroExiste && abonado.NumeroSocio.HasValue
                    ? abonado.NumeroSocio.Value
                    : ++numeroSocioActual;
                while (numerosEnMemoria.Contains(numeroSocioFinal)) numeroSocioFinal = ++numeroSocioActual;

                // ── Barrera 2: DNI duplicado → omitir ──
                bool dniNuevoExiste = !string.IsNullOrWhiteSpace(abonado.DNI) &&
                    await context.Abonados
                    .AnyAsync(a =>
                        a.DNI == abonado.DNI &&
                        a.TemporadaId == nuevaTemporadaId);


                // Rows whose DNI already exists in the new season are skipped but still count
                // toward progress; a blank DNI never triggers this check.
                if (dniNuevoExiste)
                {
                    duplicados++;
                    procesados++;
                    ProgressText = $"⏭️ {procesados}/{total} — DNI duplicado: {abonado.Apellidos}";
                    // Maps this copy onto 30–65: with 200 rows, the 100th gives 30 + (int)17.5 =
                    // 47. total is at least 1 whenever the loop body runs.
                    ProgressValue = 30 + (int)((double)procesados / total * 35);
                    continue;
                }

                // ── Pasar barcodeEnMemoria al generador ──
                var codigoBarras = _barcodeProvider
                    .GenerateUniqueInMemoryWithYear(barcodeEnMemoria, yearTemporada);

                // Personal and contact fields are copied as they are, and the original creation
                // date and Estado carry over, so DeactivateAllAbonados can later turn active rows
                // inactive. Print and payment flags reset. Each link is translated through its map
                // and becomes null when the source had none or the map has no entry.
                var nuevoAbonado = new Abonado
                {
                    NumeroSocio = numeroSocioFinal,
                    Nombre = abonado.Nombre,
                    Apellidos = abonado.Apellidos,
                    DNI = abonado.DNI,
                    Email = abonado.Email,
                    Telefono = abonado.Telefono,
                    Direccion = abonado.Direccion,
                    TallaCamiseta = abonado.TallaCamiseta,

                    Observaciones = abonado.Observaciones,
                    FechaNacimiento = DateTime.SpecifyKind(abonado.FechaNacimiento, DateTimeKind.Utc),
                    CodigoBarras = codigoBarras,
                    Estado = abonado.Estado,
                    Impreso = false,
                    EstaPagado = false,
                    GestorId = abonado.GestorId != null && gestorMap.TryGetValue(abonado.GestorId.Value, out var gestorId)
                        ? gestorId
                        : null,
                    PeñaId = abonado.PeñaId != null && peñaMap.TryGetValue(abonado.PeñaId.Value, out var peñaId)
                        ? peñaId
                        : null,
                    TipoAbonoId = abonado.TipoAbonoId != null && tipoAbonoMap.TryGetValue(abonado.TipoAbonoId.Value, out var tipoAbonoId)
                        ? tipoAbonoId
                        : null,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(abonado.FechaCreacion, DateTimeKind.Utc)
                };

                context.Abonados.Add(nuevoAbonado);
                // Recorded only for rows actually added, so skipped rows reserve no number.
                numerosEnMemoria.Add(numeroSocioFinal);
                procesados++;
                ProgressText = $"👥 {procesados}/{total} — #{numeroSocioFinal} {abonado.Nombre} {abonado.Apellidos}";
                ProgressValue = 30 + (int)((double)procesados / total * 35);

                // Every 25th addition triggers a save, after which the database checks in this
                // loop also see those rows; for example, 60 rows are written at 25, at 50 and in
                // the final save.
                if (procesados % 25 == 0)
                {

                    await context.SaveChangesAsync();

                    StatusMessage = $"💾 Guardados {procesados}/{total} abonados...";
                }
                // Set on the tracked entity after Add, and after the batch save when one just ran;
                // the next SaveChangesAsync writes it, at the latest the one after the loop.
                nuevoAbonado.EsRenovacion = true;
            }
            await context.SaveChangesAsync();
            StatusMessage = $"✅ {procesados - duplicados} abonados copiados ({duplicados} duplicados omitidos)";
        }

        private async Task CopiarPublicidadTemporada(ClubDbContext context, int nuevaTemporadaId)
        {
            // All source sponsors are copied with payment and activity cleared and a new creation
            // date; file paths, logo and website values are copied as strings. One save writes
            // them all.
            var patrocinadores = await context.Patrocinadores
                .Where(p => p.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            int total = patrocinadores.Count;
            int procesados = 0;

            foreach (var patrocinador in patrocinadores)
            {
                var nuevoPatrocinador = new Patrocinador
                {
                    Nombre = patrocinador.Nombre,
                    Descripcion = patrocinador.Descripcion,
                    Direccion = patrocinador.Direccion,
                    Email = patrocinador.Email,
                    Telefono = patrocinador.Telefono,
                    PersonaContacto = patrocinador.PersonaContacto,
                    RutaFoto = patrocinador.RutaFoto,
                    RutaLogo = patrocinador.RutaLogo,
                    SitioWeb = patrocinador.SitioWeb,
                    TipoPatrocinador = patrocinador.TipoPatrocinador,
                    MontoPatrocinio = patrocinador.MontoPatrocinio,
                    EstaPagado = false,
                    Activo = false,
                    Observaciones = patrocinador.Observaciones,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                };

                context.Patrocinadores.Add(nuevoPatrocinador);
                procesados++;
                ProgressText = $"📢 {procesados}/{total} — {patrocinador.Nombre}";
            }

            await context.SaveChangesAsync();
            StatusMessage = $"✅ {procesados} patrocinadores copiados";
        }

        private async Task CopiarCartelesTemporada(ClubDbContext context, int nuevaTemporadaId)
        {
            // ── Cartel Publicitario ──
            var cartelesPublicitario = await context.CartelesPublicitario
                .Where(c => c.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            // Advertising posters keep only their name; each copy starts inactive and unpaid.
            foreach (var cartel in cartelesPublicitario)
            {
                context.CartelesPublicitario.Add(new CartelPublicitario
                {
                    Nombre = cartel.Nombre,
                    Activo = false,
                    EstaPagado = false,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                });
            }

            // ── Cartel Patrocinador ──
            var cartelesPatrocinador = await context.CartelesPatrocinador
                .Where(c => c.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            // Sponsor posters keep their CartelPartidoId and PatrocinadorId values exactly as in
            // the source rows; these Ids are not translated to the copies made by other steps.
            foreach (var cartel in cartelesPatrocinador)
            {
                context.CartelesPatrocinador.Add(new CartelPatrocinador
                {
                    CartelPartidoId = cartel.CartelPartidoId,
                    PatrocinadorId = cartel.PatrocinadorId,
                    Activo = false,
                    EstaPagado = false,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                });
            }

            // Both poster kinds are written in one save; the count in the message is the number of
            // source rows read.
            await context.SaveChangesAsync();
            StatusMessage = $"✅ {cartelesPublicitario.Count + cartelesPatrocinador.Count} carteles copiados";
        }

        private async Task CopiarLonasTemporada(ClubDbContext context, int nuevaTemporadaId)
        {
            // Only field banners are copied, keeping size, location and monthly price; each copy
            // starts inactive and unpaid.
            var lonas = await context.LonasCampo
                .Where(l => l.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            int procesados = 0;
            foreach (var lona in lonas)
            {
                context.LonasCampo.Add(new LonaCampo
                {
                    Nombre = lona.Nombre,
                    Descripcion = lona.Descripcion,
                    Ubicacion = lona.Ubicacion,
                    Ancho = lona.Ancho,
                    Alto = lona.Alto,
                    PrecioPorMes = lona.PrecioPorMes,
                    Activo = false,
                    EstaPagado = false,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                });
                procesados++;
                ProgressText = $"🏳️ {procesados}/{lonas.Count} — {lona.Nombre}";
            }

            await context.SaveChangesAsync();
            StatusMessage = $"✅ {procesados} lonas copiadas";
        }
        /// <summary>
        /// Mirrors the abonado copy for school pupils, with two differences: a taken pupil number
        /// is looked up only in the database, not in an in-memory set, and only the progress text
        /// is updated, not the bar.
        /// </summary>
        private async Task CopiarAlumnosEscuelaTemporada(
            ClubDbContext context,
            int nuevaTemporadaId)
        {
            // ── Año nuevo para el barcode ──
            int yearTemporada = (await context.Temporadas
                .FindAsync(nuevaTemporadaId))?.FechaInicio.Year
                ?? DateTime.UtcNow.Year;

            var alumnos = await context.AlumnosEscuela
                .AsNoTracking()
                .Where(a => a.TemporadaId == _temporadaOrigen.Id)
                .ToListAsync();

            int total = alumnos.Count;
            int procesados = 0;
            int duplicados = 0;

            // ── HashSet en memoria: barcodes de esta transacción ──
            var barcodeEnMemoria = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // ── Número de alumno más alto ya usado en la temporada nueva ──
            var maxNumero = await context.AlumnosEscuela
                .Where(a => a.TemporadaId == nuevaTemporadaId)
                .Select(a => (int?)a.NumeroAlumno)
                .MaxAsync();
            // The cast to int? makes MaxAsync return null on an empty set instead of throwing, so
            // numbering then starts from 0.
            int numeroAlumnoActual = maxNumero ?? 0;

            foreach (var alumno in alumnos)
            {
                // ── Barrera 1: número duplicado → avanzar al siguiente libre ──
                bool numeroExiste = await context.AlumnosEscuela
                    .AnyAsync(a =>
                        a.NumeroAlumno == alumno.NumeroAlumno &&
                        a.TemporadaId == nuevaTemporadaId);

                int numeroAlumnoFinal;
                // A number already saved in the new season is replaced by the next counter value;
                // otherwise the source number is kept. With nothing saved yet, source numbers 7
                // and 8 are both kept.
                if (numeroExiste)
                {
                    numeroAlumnoFinal = ++numeroAlumnoActual;
                }
                else
                {
                    numeroAlumnoFinal = alumno.NumeroAlumno;
                }

                // ── Barrera 2: DNI duplicado → omitir ──
                bool dniNuevoExiste = !string.IsNullOrWhiteSpace(alumno.DNI) &&
                    await context.AlumnosEscuela
                        .AnyAsync(a =>
                            a.DNI == alumno.DNI &&
                            a.TemporadaId == nuevaTemporadaId);

                // Pupils whose DNI already exists in the new season are skipped and counted as
                // duplicates; a blank DNI never triggers the check.
                if (dniNuevoExiste)
                {
                    duplicados++;
                    procesados++;
                    ProgressText = $"⏭️ {procesados}/{total} — DNI duplicado: {alumno.Apellidos}";
                    continue;
                }

                // ── Generar barcode con HashSet ──
                var codigoBarras = _barcodeProvider
                    .GenerateUniqueInMemoryWithYear(barcodeEnMemoria, yearTemporada);

                // Unlike abonados, the creation date is now rather than the source's; print and
                // payment flags reset, and the photo value is copied as is.
                var nuevoAlumno = new AlumnoEscuela
                {
                    NumeroAlumno = numeroAlumnoFinal,
                    Nombre = alumno.Nombre,
                    Apellidos = alumno.Apellidos,
                    DNI = alumno.DNI,
                    FechaNacimiento = DateTime.SpecifyKind(alumno.FechaNacimiento, DateTimeKind.Utc),
                    NombreTutor = alumno.NombreTutor,
                    TelefonoTutor = alumno.TelefonoTutor,
                    EmailTutor = alumno.EmailTutor,
                    Direccion = alumno.Direccion,
                    Categoria = alumno.Categoria,
                    Foto = alumno.Foto,
                    CodigoBarras = codigoBarras,
                    Estado = alumno.Estado,
                    Impreso = false,
                    EstaPagado = false,
                    Observaciones = alumno.Observaciones,
                    TemporadaId = nuevaTemporadaId,
                    FechaCreacion = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc)
                };

                context.AlumnosEscuela.Add(nuevoAlumno);
                procesados++;
                ProgressText = $"🎓 {procesados}/{total} — #{numeroAlumnoFinal} {alumno.Nombre} {alumno.Apellidos}";

                // Written in batches of 25, as with abonados, and finished by the save after the
                // loop.
                if (procesados % 25 == 0)
                {
                    await context.SaveChangesAsync();
                    StatusMessage = $"💾 Guardados {procesados}/{total} alumnos...";
                }
            }

            await context.SaveChangesAsync();
            StatusMessage = $"✅ {procesados - duplicados} alumnos copiados ({duplicados} duplicados omitidos)";
        }
        /// <summary>
        /// Touches every abonado of the new season; rows copied above already have Impreso false,
        /// and the save writes only those that differ.
        /// </summary>
        private async Task ResetPrintStatus(ClubDbContext context, int nuevaTemporadaId)
        {
            var abonados = await context.Abonados
                .Where(a => a.TemporadaId == nuevaTemporadaId)
                .ToListAsync();

            foreach (var abonado in abonados)
            {
                abonado.Impreso = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Only abonados of the new season in the Activo state change, to Inactivo; every other
        /// state stays as it was.
        /// </summary>
        private async Task DeactivateAllAbonados(ClubDbContext context, int nuevaTemporadaId)
        {
            var abonados = await context.Abonados
                .Where(a => a.TemporadaId == nuevaTemporadaId
                         && a.Estado == EstadoAbonado.Activo)
                .ToListAsync();

            foreach (var abonado in abonados)
            {
                abonado.Estado = EstadoAbonado.Inactivo;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Sponsor banner links are found through their field banner's season and only lose their
        /// paid flag.
        /// </summary>
        private async Task DesactivarAllLonasPatrocinado(ClubDbContext context, int nuevaTemporadaId)
        {
            var registros = await context.LonasPatrocinador
                .Where(l => l.LonaCampo.TemporadaId == nuevaTemporadaId && l.EstaPagado)
                .ToListAsync();

            foreach (var registro in registros)
            {
                registro.EstaPagado = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Filtering on paid or active loads just the rows that need a change, and both flags are
        /// cleared.
        /// </summary>
        private async Task DesactivarAllLonasCampo(ClubDbContext context, int nuevaTemporadaId)
        {
            var registros = await context.LonasCampo
                .Where(l => l.TemporadaId == nuevaTemporadaId
                         && (l.EstaPagado || l.Activo))
                .ToListAsync();

            foreach (var registro in registros)
            {
                registro.Activo = false;
                registro.EstaPagado = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Same paid-or-active filter and reset for match posters of the new season.
        /// </summary>
        private async Task DesactivarAllCartelesPartido(ClubDbContext context, int nuevaTemporadaId)
        {
            var registros = await context.CartelesPartido
                .Where(c => c.TemporadaId == nuevaTemporadaId
                         && (c.EstaPagado || c.Activo))
                .ToListAsync();

            foreach (var registro in registros)
            {
                registro.Activo = false;
                registro.EstaPagado = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Same paid-or-active filter and reset for advertising posters.
        /// </summary>
        private async Task DesactivarAllCartelesPublicitarios(ClubDbContext context, int nuevaTemporadaId)
        {
            var registros = await context.CartelesPublicitario
                .Where(c => c.TemporadaId == nuevaTemporadaId
                         && (c.EstaPagado || c.Activo))
                .ToListAsync();

            foreach (var registro in registros)
            {
                registro.Activo = false;
                registro.EstaPagado = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Filtered through the linked match poster's season, not the row's own TemporadaId.
        /// </summary>
        private async Task DesactivarAllCartelesPatrocinador(ClubDbContext context, int nuevaTemporadaId)
        {
            var registros = await context.CartelesPatrocinador
                .Where(c => c.CartelPartido.TemporadaId == nuevaTemporadaId
                         && (c.EstaPagado || c.Activo))
                .ToListAsync();

            foreach (var registro in registros)
            {
                registro.Activo = false;
                registro.EstaPagado = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Same paid-or-active filter and reset for sponsors of the new season.
        /// </summary>
        private async Task DesactivarAllPatrocinadores(ClubDbContext context, int nuevaTemporadaId)
        {
            var registros = await context.Patrocinadores
                .Where(p => p.TemporadaId == nuevaTemporadaId
                         && (p.Activo || p.EstaPagado))
                .ToListAsync();

            foreach (var registro in registros)
            {
                registro.Activo = false;
                registro.EstaPagado = false;
            }

            await context.SaveChangesAsync();
        }

        /// <summary>
        /// Writes each public table as a CSV with header into a temporary folder under Documents,
        /// ClubManager, Backups. The folder is then zipped as ClubManager_backup plus a UTC
        /// timestamp and deleted. Errors only set StatusMessage, which later creation steps
        /// overwrite.
        /// </summary>
        private async Task CrearBackupConProgreso()
        {
            try
            {
                ProgressText = "Conectando a base de datos...";

                // Ruta de destino
                string backupsPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "ClubManager", "Backups");

                if (!Directory.Exists(backupsPath))
                    Directory.CreateDirectory(backupsPath);

                string timestamp = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss");
                string backupFileName = $"ClubManager_backup_{timestamp}.zip";
                string backupPath = Path.Combine(backupsPath, backupFileName);

                var connectionString = ConnectionFileHelper.LoadConnectionString();
                // A missing connection string raises an exception that the catch below turns into
                // a status message.
                if (string.IsNullOrWhiteSpace(connectionString))
                    throw new Exception("No se encontró la cadena de conexión en AppData.");

                using (var conn = new NpgsqlConnection(connectionString))
                {
                    await conn.OpenAsync();

                    // Obtener todas las tablas públicas
                    var tables = new List<string>();
                    // pg_tables filtered on the public schema supplies the list of tables to
                    // export.
                    using (var cmd = new NpgsqlCommand(
                        "SELECT tablename FROM pg_tables WHERE schemaname = 'public';", conn))
                    {
                        using var reader = await cmd.ExecuteReaderAsync();
                        while (await reader.ReadAsync())
                            tables.Add(reader.GetString(0));
                    }

                    int total = tables.Count;
                    int procesados = 0;

                    // Carpeta temporal para los CSVs
                    string tempDir = Path.Combine(backupsPath, "temp_" + timestamp);
                    Directory.CreateDirectory(tempDir);

                    foreach (string table in tables)
                    {
                        procesados++;
                        ProgressText = $"📦 {procesados}/{total} — Exportando: {table}";
                        // Progress spans 2–9: with 14 tables, the 7th sets 2 + (int)3.5 = 5.
                        ProgressValue = 2 + (int)((double)procesados / total * 7);

                        // COPY TO STDOUT — más rápido que SELECT * con DataReader
                        using var writer = new StreamWriter(Path.Combine(tempDir, $"{table}.csv"));
                        // Both readers are disposed at the end of each iteration. That ends the
                        // COPY on the shared connection before the next table starts and closes
                        // each CSV before zipping. Double quotes inside a table name are doubled,
                        // so the name stays a single quoted identifier.
                        using var textReader = conn.BeginTextExport(
                            $@"COPY ""{table.Replace("\"", "\"\"")}"" TO STDOUT WITH CSV HEADER");

                        // Copies in 8192-character chunks until Read returns 0 at the end of the
                        // export.
                        char[] buffer = new char[8192];
                        int charsRead;
                        while ((charsRead = textReader.Read(buffer, 0, buffer.Length)) > 0)
                            writer.Write(buffer, 0, charsRead);
                    }

                    // Comprimir en ZIP
                    ProgressText = "📦 Comprimiendo backup...";
                    // CreateFromDirectory throws if the target file already exists; the temporary
                    // folder is deleted only after the zip succeeds.
                    System.IO.Compression.ZipFile.CreateFromDirectory(tempDir, backupPath);
                    Directory.Delete(tempDir, true);

                    StatusMessage = $"✅ Backup creado: {backupFileName}";
                }
            }
            catch (Exception ex)
            {
                StatusMessage = $"⚠️ Error en backup: {ex.Message}";
            }
        }

        private async Task LogSeasonStart(ClubDbContext context)
        {
            try
            {
                // Written after the commit through the same context; with no logged-in user the
                // entry is attributed to user Id 1. Errors are swallowed, so the season stays
                // created.
                context.HistorialAcciones.Add(new HistorialAccion
                {
                    UsuarioId = UserSession.Instance.CurrentUser?.Id ?? 1,
                    Accion = $"Iniciada nueva temporada: {NombreTemporada} " +
                             $"({FechaInicio:dd/MM/yyyy} - {FechaFin:dd/MM/yyyy})",
                    TipoAccion = "Temporada",
                    FechaHora = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc),
                    Detalles = $"Temporada: {NombreTemporada} | Origen: {_temporadaOrigen.Nombre}"
                });

                await context.SaveChangesAsync();
            }
            catch (Exception)
            {
            }
        }

        // ══════════════════════════════════════════
        // CIERRE
        // ══════════════════════════════════════════
        private void CloseWindow(bool resultado = true)
        {
            // Scans the application's open windows for the wizard whose DataContext is this
            // instance.
            foreach (Window window in Application.Current.Windows)
            {
                // Only the wizard window bound to this view model is closed; DialogResult true
                // tells the caller that it finished, false that it was cancelled.
                if (window is AsistenteTemporadaWindow aw && aw.DataContext == this)
                {
                    // DialogResult can only be set on a window shown with ShowDialog; setting it
                    // closes the dialog and hands the value back to the caller.
                    aw.DialogResult = resultado;
                    aw.Close();
                    break;
                }
            }
        }
    }
}
