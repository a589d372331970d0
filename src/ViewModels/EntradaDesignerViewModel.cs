/*
 * Backs a WPF designer for fixed-size ticket layouts: design elements live in ElementosActuales,
 * and the view model keeps one WPF visual per element on a Canvas supplied through SetCanvas,
 * indexed by element Id. Collection adds and removes, and PropertyChanged events from each
 * element, update single visuals, while structural changes go through FullRedraw, which is held
 * back inside BeginBatchUpdate/EndBatchUpdate pairs and replayed once at the end. Visual changes
 * request a sync that a 16 ms DispatcherTimer coalesces into one serialization of the design into
 * PlantillaActual.JsonDiseno. Most editing commands push cloned snapshots onto bounded undo/redo
 * stacks before they mutate. Sample ticket data loaded from the database cascades from match to
 * ticket type to ticket and fills dynamic fields and barcodes.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ClubManager.ViewModels
{
    public class EntradaDesignerViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads and saves PlantillaEntrada records; the constructor creates a TemplateService when
        /// the caller passes none.
        /// </summary>
        private readonly ITemplateService _templateService;
        /// <summary>
        /// Only its Id is read, to limit the matches loaded in CargarPartidosAsync to this season.
        /// </summary>
        private readonly Temporada _temporada;

        // =====================================================
        //  CONSTANTES
        // =====================================================
        private const double DPI_BASE       = 96.0;
        /// <summary>
        /// Converts centimetres to WPF device-independent pixels at 96 per inch, so the default 14
        /// cm width becomes about 529.1 px and the 7 cm height about 264.6 px.
        /// </summary>
        private const double CM_TO_PX       = 96.0 / 2.54;   // ≈ 37.795
        /// <summary>
        /// Default ticket size, used by CrearPlantillaPorDefecto and by RestablecerTamañoEntrada.
        /// </summary>
        private const double ENTRADA_ANCHO_CM = 14.0;
        private const double ENTRADA_ALTO_CM  = 7.0;

        // =====================================================
        //  CANVAS Y BATCH
        // =====================================================
        private Canvas? _canvasEntrada;
        /// <summary>
        /// Nesting depth of BeginBatchUpdate calls; while it is above zero, SincronizarElementos
        /// does nothing and SincronizarElementosDeferred only sets _pendingSync instead of starting
        /// the timer.
        /// </summary>
        private int _batchCounter;
        /// <summary>
        /// Set when a JSON sync has been requested but not yet run; cleared by the timer tick or by
        /// EndBatchUpdate after it runs SincronizarElementos.
        /// </summary>
        private bool _pendingSync;
        /// <summary>
        /// True while at least one batch is open; FullRedraw checks it and defers instead of
        /// rebuilding the canvas.
        /// </summary>
        private bool _suspendFullRedraw;
        /// <summary>
        /// Records that a FullRedraw was requested during a batch, so EndBatchUpdate performs one
        /// rebuild instead of only a JSON sync.
        /// </summary>
        private bool _estructuraInvalida;

        // DispatcherTimer que COALESCE las actualizaciones de elementos durante el drag.
        // En lugar de serializar el diseño en cada frame, marcamos _pendingSync y
        // reiniciamos el timer; cuando expira (16 ms, ~60 FPS) ejecutamos una única
        // SincronizarElementos.
        private readonly System.Windows.Threading.DispatcherTimer _movementFlushTimer;

        // =====================================================
        //  UNDO / REDO  (usa IEntradaMemento, no el IMemento de cartelería)
        // =====================================================
        private readonly Stack<IEntradaMemento> _undoStack = new();
        /// <summary>
        /// Filled by Deshacer with a snapshot of the state being left, and cleared whenever
        /// GuardarEstado records a new action.
        /// </summary>
        private readonly Stack<IEntradaMemento> _redoStack = new();
        /// <summary>
        /// Maximum undo depth; once a push exceeds it, GuardarEstado trims the stack to the newest
        /// MaxUndoSteps - 1 entries.
        /// </summary>
        private const int MaxUndoSteps = 50;
        /// <summary>
        /// Running number shown in HistorialAcciones; it only increases and is not reset by
        /// NuevaPlantilla.
        /// </summary>
        private int _contadorAcciones;

        // =====================================================
        //  CLIPBOARD INTERNO
        // =====================================================
        private ElementoTarjeta? _clipboard;

        // =====================================================
        //  CUADRÍCULA Y AJUSTE
        // =====================================================
        private bool _snapToGrid;
        /// <summary>
        /// Only stored and exposed for binding; no method in this class reads it to draw grid
        /// lines.
        /// </summary>
        private bool _showGrid;
        /// <summary>
        /// Grid step in canvas pixels, used by SnapX and SnapY.
        /// </summary>
        private double _gridSize = 5.0; // 5 px

        /// <summary>
        /// When true, SnapX and SnapY round positions to multiples of GridSize; when false they
        /// return the value unchanged.
        /// </summary>
        public bool SnapToGrid
        {
            get => _snapToGrid;
            set => SetProperty(ref _snapToGrid, value);
        }

        /// <summary>
        /// Values below 1 are raised to 1, and a real change triggers FullRedraw.
        /// </summary>
        public double GridSize
        {
            get => _gridSize;
            // Math.Max is applied before SetProperty, so setting 0.5 stores 1 and a later set of 1
            // reports no change and does not redraw.
            set { if (SetProperty(ref _gridSize, Math.Max(1, value))) FullRedraw("Grid"); }
        }

        public bool ShowGrid
        {
            get => _showGrid;
            set => SetProperty(ref _showGrid, value);
        }

        /// <summary>
        /// Rounds to the nearest multiple of the grid: with a grid of 5, x = 23 gives Round(4.6) =
        /// 5, so 25. Math.Round rounds halves to even by default, so x = 12.5 gives Round(2.5) = 2,
        /// so 10.
        /// </summary>
        public double SnapX(double x) => SnapToGrid ? Math.Round(x / _gridSize) * _gridSize : x;
        public double SnapY(double y) => SnapToGrid ? Math.Round(y / _gridSize) * _gridSize : y;

        // =====================================================
        //  COLECCIONES
        // =====================================================

        /// <summary>Partidos disponibles para seleccionar.</summary>
        public ObservableCollection<Partido> PartidosDisponibles { get; } = new();

        /// <summary>Tipos de entrada del partido seleccionado.</summary>
        public ObservableCollection<TipoEntrada> TiposEntradaDisponibles { get; } = new();

        /// <summary>Entradas del tipo seleccionado.</summary>
        public ObservableCollection<Entrada> EntradasDisponibles { get; } = new();

        /// <summary>Elementos de diseño actuales en el canvas.</summary>
        public ObservableCollection<ElementoTarjeta> ElementosActuales { get; }

        /// <summary>Historial visible de cambios aplicados.</summary>
        public ObservableCollection<EntradaHistorialItem> HistorialAcciones { get; } = new();

        // =====================================================
        //  PROPIEDADES OBSERVABLES
        // =====================================================

        private PlantillaEntrada _plantillaActual;
        /// <summary>
        /// Replacing the template changes every size-derived property, so all five are raised
        /// together; the canvas itself is only resized by a later FullRedraw.
        /// </summary>
        public PlantillaEntrada PlantillaActual
        {
            get => _plantillaActual;
            set
            {
                if (SetProperty(ref _plantillaActual, value))
                {
                    OnPropertyChanged(nameof(AnchoCm));
                    OnPropertyChanged(nameof(AltoCm));
                    OnPropertyChanged(nameof(AnchoPx));
                    OnPropertyChanged(nameof(AltoPx));
                    OnPropertyChanged(nameof(DimensionesEntrada));
                }
            }
        }

        private ElementoTarjeta? _elementoSeleccionado;
        /// <summary>
        /// Each change re-evaluates CanExecute on every command that depends on having a selection.
        /// </summary>
        public ElementoTarjeta? ElementoSeleccionado
        {
            get => _elementoSeleccionado;
            set
            {
                if (SetProperty(ref _elementoSeleccionado, value))
                {
                    OnPropertyChanged(nameof(HaySeleccion));
                    RaiseElementoCommands();
                }
            }
        }

        private string _estadoActual = "Listo";
        public string EstadoActual
        {
            get => _estadoActual;
            set => SetProperty(ref _estadoActual, value);
        }

        public bool HaySeleccion => ElementoSeleccionado != null;

        /// <summary>
        /// Writes go straight into the template, and changes of 0.001 cm or less are ignored so
        /// that binding round-trips of the same value do not cause a redraw.
        /// </summary>
        public double AnchoCm
        {
            get => PlantillaActual.AnchoCm;
            set
            {
                if (Math.Abs(PlantillaActual.AnchoCm - value) > 0.001)
                {
                    PlantillaActual.AnchoCm = value;
                    OnPropertyChanged(nameof(AnchoCm));
                    OnPropertyChanged(nameof(AnchoPx));
                    OnPropertyChanged(nameof(DimensionesEntrada));
                    // The canvas size comes from AnchoPx inside FullRedraw, so resizing requires
                    // the full rebuild rather than an incremental update.
                    FullRedraw("AnchoCm");
                }
            }
        }

        public double AltoCm
        {
            get => PlantillaActual.AltoCm;
            set
            {
                if (Math.Abs(PlantillaActual.AltoCm - value) > 0.001)
                {
                    PlantillaActual.AltoCm = value;
                    OnPropertyChanged(nameof(AltoCm));
                    OnPropertyChanged(nameof(AltoPx));
                    OnPropertyChanged(nameof(DimensionesEntrada));
                    FullRedraw("AltoCm");
                }
            }
        }

        /// <summary>Ancho en píxeles para el canvas a 96 DPI (escala de pantalla).</summary>
        public double AnchoPx => PlantillaActual.AnchoCm * CM_TO_PX;
        /// <summary>Alto en píxeles para el canvas a 96 DPI (escala de pantalla).</summary>
        public double AltoPx => PlantillaActual.AltoCm * CM_TO_PX;

        /// <summary>
        /// Formats with one decimal, so 14 × 7 shows as "14.0 × 7.0 cm", using the current
        /// culture's decimal separator.
        /// </summary>
        public string DimensionesEntrada =>
            $"{PlantillaActual.AnchoCm:F1} × {PlantillaActual.AltoCm:F1} cm";

        // =====================================================
        //  DATOS DE EJEMPLO REALES
        // =====================================================
        private Partido? _partidoSeleccionado;
        /// <summary>
        /// Selecting a match reloads its ticket types; that in turn selects the first type, which
        /// loads its tickets and selects the first one, so one assignment cascades through all
        /// three lists.
        /// </summary>
        public Partido? PartidoSeleccionado
        {
            get => _partidoSeleccionado;
            set
            {
                // Fire-and-forget: the returned task is discarded, and errors are reported through
                // EstadoActual inside the method.
                if (SetProperty(ref _partidoSeleccionado, value))
                    _ = CargarTiposEntradaAsync();
            }
        }

        private TipoEntrada? _tipoEntradaSeleccionado;
        public TipoEntrada? TipoEntradaSeleccionado
        {
            get => _tipoEntradaSeleccionado;
            set
            {
                // Fire-and-forget reload of the tickets for the new type; SetProperty returning
                // false, for example when null is set again, stops the cascade.
                if (SetProperty(ref _tipoEntradaSeleccionado, value))
                    _ = CargarEntradasAsync();
            }
        }

        private Entrada? _entradaSeleccionada;
        public Entrada? EntradaSeleccionada
        {
            get => _entradaSeleccionada;
            set
            {
                // Clearing the selection falls back to an empty Entrada for EntradaEjemplo, and
                // the dynamic fields and barcodes are redrawn either way so they show the new
                // values or their empty-value text.
                if (SetProperty(ref _entradaSeleccionada, value))
                {
                    EntradaEjemplo = value ?? new Entrada();
                    RedibujarDinamicos();
                }
            }
        }

        private Entrada _entradaEjemplo = new();
        public Entrada EntradaEjemplo
        {
            get => _entradaEjemplo;
            set => SetProperty(ref _entradaEjemplo, value);
        }

        // =====================================================
        //  UNDO / REDO STATE
        // =====================================================

        public bool PuedeDeshacer => _undoStack.Count > 0;
        public bool PuedeRehacer  => _redoStack.Count > 0;

        // =====================================================
        //  COMANDOS
        // =====================================================
        public ICommand AgregarTextoCommand          { get; private set; } = null!;
        public ICommand AgregarImagenCommand         { get; private set; } = null!;
        public ICommand AgregarCodigoBarrasCommand   { get; private set; } = null!;
        public ICommand AgregarCampoCommand          { get; private set; } = null!;

        public ICommand EliminarElementoCommand      { get; private set; } = null!;
        public ICommand DuplicarElementoCommand      { get; private set; } = null!;

        public ICommand NuevaPlantillaCommand        { get; private set; } = null!;
        public ICommand GuardarPlantillaCommand      { get; private set; } = null!;
        public ICommand CargarPlantillaCommand       { get; private set; } = null!;

        public ICommand VistaPreviaCommand           { get; private set; } = null!;
        public ICommand ImprimirPruebaCommand        { get; private set; } = null!;
        public ICommand AplicarPlantillaCommand      { get; private set; } = null!;
        public ICommand CargarDatosRealesCommand     { get; private set; } = null!;

        public ICommand IntercambiarDimensionesCommand  { get; private set; } = null!;
        public ICommand RestablecerTamañoEntradaCommand { get; private set; } = null!;

        public ICommand LlevarAlFrenteCommand  { get; private set; } = null!;
        public ICommand LlevarDetrasCommand    { get; private set; } = null!;
        public ICommand SubirUnNivelCommand    { get; private set; } = null!;
        public ICommand BajarUnNivelCommand    { get; private set; } = null!;

        // Undo/Rehacer
        public ICommand DeshacerCommand        { get; private set; } = null!;
        public ICommand RehacerCommand         { get; private set; } = null!;

        // Clipboard
        public ICommand CopiarCommand          { get; private set; } = null!;
        public ICommand PegarCommand           { get; private set; } = null!;
        public ICommand CortarCommand          { get; private set; } = null!;
        public ICommand SeleccionarTodoCommand { get; private set; } = null!;

        public ICommand BloquearElementoCommand   { get; private set; } = null!;
        public ICommand OcultarElementoCommand    { get; private set; } = null!;
        public ICommand ToggleVisibilidadCommand  { get; private set; } = null!;
        public ICommand ToggleBloqueadoCommand    { get; private set; } = null!;

        public ICommand AlinearIzquierdaCommand        { get; private set; } = null!;
        public ICommand AlinearCentroHCommand          { get; private set; } = null!;
        public ICommand AlinearDerechaCommand          { get; private set; } = null!;
        public ICommand AlinearArribaCommand           { get; private set; } = null!;
        public ICommand AlinearCentroVCommand          { get; private set; } = null!;
        public ICommand AlinearAbajoCommand            { get; private set; } = null!;
        public ICommand CentrarEntradaHCommand        { get; private set; } = null!;
        public ICommand CentrarEntradaVCommand        { get; private set; } = null!;
        public ICommand CentrarEntradaCommand         { get; private set; } = null!;
        public ICommand RotarIzquierdaCommand          { get; private set; } = null!;
        public ICommand RotarDerechaCommand            { get; private set; } = null!;
        public ICommand ExportarImagenCommand          { get; private set; } = null!;
        public ICommand ToggleGridCommand              { get; private set; } = null!;
        public ICommand ToggleSnapCommand              { get; private set; } = null!;

        // =====================================================
        //  VISUAL INDEX
        // =====================================================

        /// <summary>Índice Id → FrameworkElement para acceso O(1).</summary>
        private readonly Dictionary<string, FrameworkElement> _visualIndex = new();

        /// <summary>Handlers de PropertyChanged por elemento, para desuscribir correctamente.</summary>
        private readonly Dictionary<string, Action> _propertySubscriptions = new();

        /// <summary>Caché de códigos de barras renderizados.</summary>
        private readonly Dictionary<string, (string valor, double ancho, double alto, BitmapSource bmp)> _barcodeCache = new();

        // =====================================================
        //  CONSTRUCTOR
        // =====================================================
        public EntradaDesignerViewModel(Temporada temporada, ITemplateService? templateService = null)
        {
            // The season is required; the template service is optional and defaults to a new
            // TemplateService.
            _temporada       = temporada;
            _templateService = templateService ?? new TemplateService();

            ElementosActuales = new ObservableCollection<ElementoTarjeta>();
            // The handler is attached before any element exists, but it returns early until
            // SetCanvas supplies a canvas, so elements added before that only become visible
            // through SetCanvas's FullRedraw.
            ElementosActuales.CollectionChanged += ElementosActuales_CollectionChanged;

            _plantillaActual = CrearPlantillaPorDefecto();

            // DispatcherTimer para coalescer múltiples re-renders durante el drag del
            // ratón en una única sincronización del diseño.
            _movementFlushTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(16)
            };
            // Fires 16 ms after the last restart; stopping first makes each tick one-shot, and the
            // sync runs only if a request is still pending.
            _movementFlushTimer.Tick += (_, _) =>
            {
                _movementFlushTimer.Stop();
                if (_pendingSync)
                {
                    SincronizarElementos();
                    _pendingSync = false;
                }
            };

            // Commands must exist before anything raises CanExecuteChanged on them, which happens
            // as soon as the selection changes.
            InicializarComandos();

            // Starts the match → type → ticket cascade without awaiting; the constructor returns
            // before any data arrives.
            _ = CargarPartidosAsync();
        }

        /// <summary>
        /// Builds a fresh 14 × 7 cm template with an empty design and both timestamps set to the
        /// current UTC time; it is used at construction and by NuevaPlantilla.
        /// </summary>
        private PlantillaEntrada CrearPlantillaPorDefecto() =>
            new()
            {
                Nombre              = "Entrada Estándar",
                Descripcion         = "Plantilla para entrada de 14×7 cm",
                AnchoCm             = ENTRADA_ANCHO_CM,
                AltoCm              = ENTRADA_ALTO_CM,
                FechaCreacion       = DateTime.UtcNow,
                FechaModificacion   = DateTime.UtcNow,
                JsonDiseno          = "",
                EsPredeterminada    = false,
                // Seeded category 2, "Entradas de Partido" (CategoriaPlantillaConfiguration).
                CategoriaPlantillaId = 2
            };

        // =====================================================
        //  COMANDOS
        // =====================================================
        private void InicializarComandos()
        {
            // Wires every command to its handler; commands given a CanExecute predicate are
            // refreshed through RaiseElementoCommands, RaiseUndoRedoCommands or Copiar.
            AgregarTextoCommand        = new RelayCommand(AgregarTexto);
            AgregarImagenCommand       = new RelayCommand(AgregarImagen);
            AgregarCodigoBarrasCommand = new RelayCommand(AgregarCodigoBarras);
            // Receives the field key as the command parameter, for example "TipoEntrada.Nombre",
            // which becomes the new field's CampoOrigen.
            AgregarCampoCommand        = new RelayCommand<string>(AgregarCampo);

            // The HaySeleccion predicate disables these commands when nothing is selected; the
            // handlers check for null again.
            EliminarElementoCommand  = new RelayCommand(EliminarElemento,  () => HaySeleccion);
            DuplicarElementoCommand  = new RelayCommand(DuplicarElemento,  () => HaySeleccion);

            NuevaPlantillaCommand   = new RelayCommand(NuevaPlantilla);
            GuardarPlantillaCommand = new RelayCommand(async () => await GuardarPlantillaAsync());
            CargarPlantillaCommand  = new RelayCommand(AbrirSeleccionarPlantillaEntradaWindow);

            VistaPreviaCommand      = new RelayCommand(VistaPrevia);
            ImprimirPruebaCommand   = new RelayCommand(async () => await ImprimirPruebaAsync());
            AplicarPlantillaCommand = new RelayCommand(async () => await AplicarPlantillaAsync());
            CargarDatosRealesCommand = new RelayCommand(CargarDatosReales);

            IntercambiarDimensionesCommand  = new RelayCommand(IntercambiarDimensiones);
            RestablecerTamañoEntradaCommand = new RelayCommand(RestablecerTamañoEntrada);

            // The null-forgiving operator relies on the HaySeleccion predicate; each target method
            // still returns early on null.
            LlevarAlFrenteCommand = new RelayCommand(() => LlevarAlFrente(ElementoSeleccionado!), () => HaySeleccion);
            LlevarDetrasCommand   = new RelayCommand(() => LlevarDetras(ElementoSeleccionado!),   () => HaySeleccion);
            SubirUnNivelCommand   = new RelayCommand(() => SubirUnNivel(ElementoSeleccionado!),   () => HaySeleccion);
            BajarUnNivelCommand   = new RelayCommand(() => BajarUnNivel(ElementoSeleccionado!),   () => HaySeleccion);

            // Undo / Rehacer
            DeshacerCommand = new RelayCommand(Deshacer, () => PuedeDeshacer);
            RehacerCommand  = new RelayCommand(Rehacer,  () => PuedeRehacer);

            // Clipboard
            CopiarCommand          = new RelayCommand(Copiar,           () => HaySeleccion);
            // Paste is enabled only after something has been copied; Copiar raises its
            // CanExecuteChanged.
            PegarCommand           = new RelayCommand(Pegar,            () => _clipboard != null);
            CortarCommand          = new RelayCommand(Cortar,           () => HaySeleccion);
            SeleccionarTodoCommand = new RelayCommand(SeleccionarTodo);

            BloquearElementoCommand   = new RelayCommand(BloquearElemento,   () => HaySeleccion);
            OcultarElementoCommand    = new RelayCommand(OcultarElemento,    () => HaySeleccion);
            // These take the element from the command parameter, so they can act on elements that
            // are not selected, for example from a layer list.
            ToggleVisibilidadCommand  = new RelayCommand<ElementoTarjeta>(ToggleVisibilidad);
            ToggleBloqueadoCommand    = new RelayCommand<ElementoTarjeta>(ToggleBloqueado);

            AlinearIzquierdaCommand       = new RelayCommand(() => AlinearElementos("Izquierda"), () => HaySeleccion);
            AlinearCentroHCommand         = new RelayCommand(() => AlinearElementos("CentroH"),   () => HaySeleccion);
            AlinearDerechaCommand         = new RelayCommand(() => AlinearElementos("Derecha"),   () => HaySeleccion);
            AlinearArribaCommand          = new RelayCommand(() => AlinearElementos("Arriba"),    () => HaySeleccion);
            AlinearCentroVCommand         = new RelayCommand(() => AlinearElementos("CentroV"),   () => HaySeleccion);
            AlinearAbajoCommand           = new RelayCommand(() => AlinearElementos("Abajo"),     () => HaySeleccion);
            CentrarEntradaHCommand       = new RelayCommand(() => CentrarEnEntrada(true, false),  () => HaySeleccion);
            CentrarEntradaVCommand       = new RelayCommand(() => CentrarEnEntrada(false, true),  () => HaySeleccion);
            CentrarEntradaCommand        = new RelayCommand(() => CentrarEnEntrada(true,  true),  () => HaySeleccion);
            // Rotates in 90° steps; RotarElemento keeps the angle within (-360, 360).
            RotarIzquierdaCommand         = new RelayCommand(() => RotarElemento(-90),            () => HaySeleccion);
            RotarDerechaCommand           = new RelayCommand(() => RotarElemento(90),             () => HaySeleccion);
            ExportarImagenCommand         = new RelayCommand(async () => await ExportarImagenAsync());
            ToggleGridCommand             = new RelayCommand(() => ShowGrid = !ShowGrid);
            ToggleSnapCommand             = new RelayCommand(() => SnapToGrid = !SnapToGrid);
        }

        /// <summary>
        /// Re-evaluates CanExecute for every command whose predicate depends on the selection;
        /// commands that are not RelayCommand are skipped by the 'as' cast.
        /// </summary>
        private void RaiseElementoCommands()
        {
            foreach (var cmd in new ICommand[]
            {
                EliminarElementoCommand, DuplicarElementoCommand,
                LlevarAlFrenteCommand, LlevarDetrasCommand,
                SubirUnNivelCommand, BajarUnNivelCommand,
                BloquearElementoCommand, OcultarElementoCommand,
                AlinearIzquierdaCommand, AlinearCentroHCommand, AlinearDerechaCommand,
                AlinearArribaCommand,    AlinearCentroVCommand,  AlinearAbajoCommand,
                CentrarEntradaHCommand,  CentrarEntradaVCommand, CentrarEntradaCommand,
                RotarIzquierdaCommand,   RotarDerechaCommand,
                CopiarCommand, CortarCommand
            })
                (cmd as RelayCommand)?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Refreshes the bound flags and the two command states after any push to or pop from the
        /// undo or redo stacks.
        /// </summary>
        private void RaiseUndoRedoCommands()
        {
            OnPropertyChanged(nameof(PuedeDeshacer));
            OnPropertyChanged(nameof(PuedeRehacer));
            (DeshacerCommand as RelayCommand)?.RaiseCanExecuteChanged();
            (RehacerCommand  as RelayCommand)?.RaiseCanExecuteChanged();
        }

        // =====================================================
        //  CANVAS DEPENDENCY API
        // =====================================================
        /// <summary>
        /// Asigna el canvas WPF de la ventana y refresca todo el editor.
        /// Debe llamarse tras InitializeComponent() en el code-behind.
        /// </summary>
        public void SetCanvas(Canvas? canvas)
        {
            // Any later call replaces the canvas reference and rebuilds from ElementosActuales;
            // passing null makes FullRedraw and the collection handler return early.
            _canvasEntrada = canvas;
            FullRedraw("Inicial");
        }

        // =====================================================
        //  SINCRONIZACIÓN CANVAS ↔ ViewModel
        // =====================================================

        /// <summary>
        /// Maneja cambios en la colección ElementosActuales.
        /// En Add/Remove: actualiza el canvas de forma incremental.
        /// En el resto: redibuja completo.
        /// </summary>
        private void ElementosActuales_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Without a canvas there is nothing to update; the first SetCanvas rebuilds from the
            // collection.
            if (_canvasEntrada == null) return;

            // Add and Remove are handled per item. Reset (raised by Clear), Replace, Move, and an
            // Add or Remove without item lists fall through to FullRedraw.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (ElementoTarjeta nuevoElem in e.NewItems)
                            RegistrarElementoVisual(nuevoElem);
                        SincronizarElementosDeferred();
                        return;
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (ElementoTarjeta elemEliminado in e.OldItems)
                            EliminarVisual(elemEliminado);
                        SincronizarElementosDeferred();
                        return;
                    }
                    break;
            }

            // Inside a batch this only sets _estructuraInvalida, so a Clear during NuevaPlantilla
            // leads to one rebuild at EndBatchUpdate.
            FullRedraw("Cambio estructural");
        }

        /// <summary>
        /// Añade un elemento al índice visual y lo renderiza en el canvas.
        /// </summary>
        private void RegistrarElementoVisual(ElementoTarjeta elemento)
        {
            // Suscribirse a cambios de propiedad
            if (elemento is INotifyPropertyChanged npc)
            {
                // A local function, so the same delegate instance can later be detached through
                // the stored lambda.
                void pcHandler(object? s, PropertyChangedEventArgs args)
                {
                    switch (args.PropertyName)
                    {
                        // Position changes only move the visual and request a deferred sync,
                        // keeping drags cheap.
                        case nameof(ElementoTarjeta.X):
                        case nameof(ElementoTarjeta.Y):
                            NotificarMovimientoElemento(elemento);
                            break;
                        case nameof(ElementoTarjeta.Visible):
                            AplicarVisibilidad(elemento);
                            break;
                        case nameof(ElementoTarjeta.Bloqueado):
                            ActualizarOpacidadBloqueado(elemento);
                            break;
                        // Size, rotation, opacity and layer changes need the geometry path; any
                        // other property, such as text or colour, refreshes content only.
                        case nameof(ElementoTarjeta.Ancho):
                        case nameof(ElementoTarjeta.Alto):
                        case nameof(ElementoTarjeta.Rotacion):
                        case nameof(ElementoTarjeta.Opacidad):
                        case nameof(ElementoTarjeta.ZIndex):
                            NotificarCambioElemento(elemento, geometryChanged: true);
                            break;
                        default:
                            NotificarCambioElemento(elemento, geometryChanged: false);
                            break;
                    }
                }

                npc.PropertyChanged += pcHandler;
                // Stored by Id, so EliminarVisual and FullRedraw can detach the handler; Ids must
                // be distinct, which the creation, paste and duplicate paths provide with new
                // GUIDs.
                _propertySubscriptions[elemento.Id] = () => npc.PropertyChanged -= pcHandler;
            }

            // Crear visual y añadir al canvas
            var visual = CrearVisual(elemento);
            // Only visuals that were built are indexed and placed on the canvas.
            if (visual != null)
            {
                _visualIndex[elemento.Id] = visual;
                AñadirAlCanvas(visual, elemento);
            }
        }

        /// <summary>
        /// Undoes what RegistrarElementoVisual did: detaches the property handler, removes the
        /// visual, and drops any cached barcode bitmap for the Id.
        /// </summary>
        private void EliminarVisual(ElementoTarjeta elem)
        {
            // Desuscribir PropertyChanged
            if (_propertySubscriptions.TryGetValue(elem.Id, out var unsubscribe))
            {
                unsubscribe();
                _propertySubscriptions.Remove(elem.Id);
            }

            // Eliminar del canvas y del índice
            if (_visualIndex.TryGetValue(elem.Id, out var fe))
            {
                _canvasEntrada?.Children.Remove(fe);
                _visualIndex.Remove(elem.Id);
            }

            // The cached bitmap is keyed by Id, so keeping it after removal would let a later
            // element with the same Id reuse a stale image.
            _barcodeCache.Remove(elem.Id);
        }

        /// <summary>
        /// Copies position, layer, opacity, visibility and rotation from the element onto the
        /// visual, then adds the visual to the canvas.
        /// </summary>
        private void AñadirAlCanvas(FrameworkElement visual, ElementoTarjeta e)
        {
            if (_canvasEntrada == null) return;

            Canvas.SetLeft(visual, e.X);
            Canvas.SetTop(visual, e.Y);
            Panel.SetZIndex(visual, e.ZIndex);
            // Locked elements are drawn at 70 % of their opacity, so an element at 1.0 shows at
            // 0.7 while locked; the stored Opacidad is not changed.
            visual.Opacity = e.Bloqueado ? e.Opacidad * 0.7 : e.Opacidad;
            visual.Visibility = e.Visible ? Visibility.Visible : Visibility.Collapsed;

            // A new visual has no transform, so only a non-zero angle needs setting; rotation is
            // about the centre (0.5, 0.5).
            if (e.Rotacion != 0)
            {
                visual.RenderTransformOrigin = new Point(0.5, 0.5);
                visual.RenderTransform = new RotateTransform(e.Rotacion);
            }

            // Tag points back to the model element, so code that only has the visual can find its
            // element.
            visual.Tag = e;
            _canvasEntrada.Children.Add(visual);
        }

        /// <summary>
        /// Redibuja el canvas completo desde ElementosActuales.
        /// Se usa en: nueva plantilla, cargar plantilla, restaurar, resize, grid.
        /// </summary>
        private void FullRedraw(string motivo)
        {
            // Called before SetCanvas, for example by the GridSize or AnchoCm setters, this does
            // nothing.
            if (_canvasEntrada == null) return;

            // Inside a batch the rebuild is deferred; EndBatchUpdate checks _estructuraInvalida
            // and runs it once.
            if (_suspendFullRedraw)
            {
                // Marcar que la estructura ha cambiado; se refrescará al salir del batch
                _estructuraInvalida = true;
                return;
            }

            // Ajustar dimensiones del canvas
            _canvasEntrada.Width  = AnchoPx;
            // The canvas takes its size from the template in centimetres converted at 96 DPI.
            _canvasEntrada.Height = AltoPx;

            // Limpiar canvas y índice
            _canvasEntrada.Children.Clear();
            // The barcode cache is emptied too, so every barcode is regenerated with the current
            // sample data.
            _visualIndex.Clear();
            _barcodeCache.Clear();

            // Desuscribir todos los handlers
            foreach (var unsub in _propertySubscriptions.Values)
                unsub();
            // Every element is then re-registered in ascending ZIndex, which both re-attaches its
            // handler and adds its visual in layer order.
            _propertySubscriptions.Clear();

            // Re-registrar todos los elementos actuales (en orden de ZIndex)
            foreach (var e in ElementosActuales.OrderBy(x => x.ZIndex))
                RegistrarElementoVisual(e);
        }

        // =====================================================
        //  BATCH UPDATE
        // =====================================================
        /// <summary>
        /// Suspende FullRedraw y sincronización durante operaciones de
        /// restauración bulk (undo/redo/cargar plantilla).
        /// </summary>
        public void BeginBatchUpdate()
        {
            // Counter and flag together allow nested batches; only the outermost EndBatchUpdate
            // lifts suspension.
            _batchCounter++;
            _suspendFullRedraw = true;
        }

        public void EndBatchUpdate()
        {
            // Extra EndBatchUpdate calls without a matching Begin leave the counter at zero
            // instead of going negative.
            if (_batchCounter > 0) _batchCounter--;

            if (_batchCounter == 0)
            {
                _suspendFullRedraw = false;
                // A pending structural rebuild takes priority; FullRedraw does not touch JSON, so
                // the sync flag stays set for the next timer tick.
                if (_estructuraInvalida)
                {
                    _estructuraInvalida = false;
                    FullRedraw("Batch");
                }
                else if (_pendingSync)
                {
                    SincronizarElementos();
                    _pendingSync = false;
                }
            }
        }

        // =====================================================
        //  HANDLERS DE ESTADO DE ELEMENTOS
        // =====================================================

        /// <summary>
        /// Lo llama el Behavior durante el drag de un elemento.
        /// Actualiza posición en el visual y marca para sincronizar.
        /// </summary>
        public void NotificarMovimientoElemento(ElementoTarjeta elemento)
        {
            // Elements without a visual are ignored, for example during a restore that bypasses
            // registration.
            if (!_visualIndex.TryGetValue(elemento.Id, out var fe)) return;

            Canvas.SetLeft(fe, elemento.X);
            Canvas.SetTop(fe, elemento.Y);

            // Soportar sincronización incremental diferida (16 ms timer debounce)
            SincronizarElementosDeferred();
        }

        /// <summary>
        /// Lo llaman los Behaviors tras un resize o tras click-and-place.
        /// Actualiza solo el visual del elemento concreto.
        /// </summary>
        public void NotificarCambioElemento(ElementoTarjeta elemento, bool geometryChanged)
        {
            // Without a canvas no visual work is possible.
            if (_canvasEntrada == null) return;

            // An element that changed before it was indexed gets its handler and visual created
            // here.
            if (!_visualIndex.TryGetValue(elemento.Id, out var fe))
            {
                // Elemento nuevo que no estaba en el índice — registrar normalmente
                RegistrarElementoVisual(elemento);
                SincronizarElementosDeferred();
                return;
            }

            // Para códigos de barras e imágenes, el visual se regenera con el tamaño nuevo
            bool negotiatedRedraw = geometryChanged && elemento is ElementoCodigoBarras or ElementoImagen;

            // Image and barcode visuals are sized when they are built, so any geometry change
            // rebuilds them rather than resizing the old visual.
            if (negotiatedRedraw)
            {
                ReemplazarVisual(elemento);
                SincronizarElementosDeferred();
                return;
            }

            // For the rest, geometry is updated in place; a zero angle removes the transform so a
            // rotation set earlier does not linger.
            if (geometryChanged)
            {
                Canvas.SetLeft(fe, elemento.X);
                Canvas.SetTop(fe, elemento.Y);
                fe.Width  = elemento.Ancho;
                fe.Height = elemento.Alto;

                if (elemento.Rotacion == 0)
                    fe.RenderTransform = null;
                else
                {
                    fe.RenderTransformOrigin = new Point(0.5, 0.5);
                    fe.RenderTransform = new RotateTransform(elemento.Rotacion);
                }
            }

            // Opacity, visibility and layer are reapplied on every call, whether or not geometry
            // changed.
            fe.Opacity    = elemento.Bloqueado ? elemento.Opacidad * 0.7 : elemento.Opacidad;
            fe.Visibility = elemento.Visible   ? Visibility.Visible : Visibility.Collapsed;
            Panel.SetZIndex(fe, elemento.ZIndex);

            // Redibujar contenido sin afectar posición
            switch (elemento)
            {
                // Text and dynamic fields update the existing TextBlock's content; dynamic fields
                // re-read their value from the current sample ticket.
                case ElementoTexto t when fe is TextBlock tb:
                    ActualizarTextoVisual(tb, t);
                    break;
                case ElementoCampoDinamico c when fe is TextBlock tc:
                    ActualizarCampoVisual(tc, c);
                    break;
                // Content changes also rebuild barcodes and images; an unchanged barcode value and
                // size hits the bitmap cache, so only the visual is recreated.
                case ElementoCodigoBarras cb:
                    // Reemplazar el visual completo para regenerar el barcode
                    ReemplazarVisual(cb);
                    break;
                case ElementoImagen im:
                    ReemplazarVisual(im);
                    break;
            }

            SincronizarElementosDeferred();
        }

        /// <summary>
        /// Returns the visual registered for the element's Id, or null when none is registered.
        /// </summary>
        public FrameworkElement? GetVisual(ElementoTarjeta elemento)
        {
            _visualIndex.TryGetValue(elemento.Id, out var fe);
            return fe;
        }

        // =====================================================
        //  CREAR Y ACTUALIZAR VISUALES
        // =====================================================

        private void ReemplazarVisual(ElementoTarjeta elemento)
        {
            // The old visual is removed before the new one is built; if building yields nothing,
            // the index still points at the removed visual.
            if (_visualIndex.TryGetValue(elemento.Id, out var viejo))
                _canvasEntrada?.Children.Remove(viejo);

            var nuevo = CrearVisual(elemento);
            if (nuevo == null) return;

            _visualIndex[elemento.Id] = nuevo;
            AñadirAlCanvas(nuevo, elemento);
        }

        private void AplicarVisibilidad(ElementoTarjeta e)
        {
            if (_visualIndex.TryGetValue(e.Id, out var fe))
                fe.Visibility = e.Visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ActualizarOpacidadBloqueado(ElementoTarjeta e)
        {
            if (_visualIndex.TryGetValue(e.Id, out var fe))
                fe.Opacity = e.Bloqueado ? e.Opacidad * 0.7 : e.Opacidad;
        }

        /// <summary>
        /// Each call restarts the 16 ms timer, so a burst of calls, such as one per mouse move,
        /// produces a single SincronizarElementos 16 ms after the last call. Inside a batch it only
        /// records the request.
        /// </summary>
        private void SincronizarElementosDeferred()
        {
            if (_batchCounter > 0)
            {
                _pendingSync = true;
                return;
            }

            _pendingSync = true;
            _movementFlushTimer.Stop();
            _movementFlushTimer.Start();
        }

        // =====================================================
        //  CREAR VISUALES (motor inline — sin adorners ni UserControls)
        // =====================================================

        /// <summary>Redibuja todos los campos dinámicos con los datos del ejemplo actual.</summary>
        private void RedibujarDinamicos()
        {
            // Only dynamic fields and barcodes depend on the sample ticket; each is refreshed
            // through the content path with geometry unchanged.
            foreach (var e in ElementosActuales.Where(x => x is ElementoCampoDinamico or ElementoCodigoBarras))
                NotificarCambioElemento(e, geometryChanged: false);
        }

        /// <summary>Punto de entrada: crea el FrameworkElement apropiado según el tipo.</summary>
        private FrameworkElement CrearVisual(ElementoTarjeta e) => e switch
        {
            ElementoTexto t           => CrearTextoUI(t),
            ElementoImagen im         => CrearImagenUI(im),
            ElementoCodigoBarras cb   => CrearCodigoBarrasUI(cb),
            ElementoCampoDinamico c   => CrearCampoDinamicoUI(c),
            _                         => CrearElementoError(e, "No soportado")
        };

        // =====================================================
        //  MÉTODOS INLINE DE RENDERIZADO
        // =====================================================

        private TextBlock CrearTextoUI(ElementoTexto e)
        {
            // Builds a TextBlock at the element's fixed size with its font, colour, style,
            // alignment and wrapping; position and layer are set later by AñadirAlCanvas.
            var tb = new TextBlock
            {
                Text           = e.Texto,
                FontFamily     = new FontFamily(e.FontFamily),
                FontSize       = e.FontSize,
                Foreground     = new SolidColorBrush(e.Color),
                FontWeight     = e.IsBold       ? FontWeights.Bold   : FontWeights.Normal,
                FontStyle      = e.IsItalic     ? FontStyles.Italic  : FontStyles.Normal,
                TextAlignment  = e.TextAlignment,
                Width          = e.Ancho,
                Height         = e.Alto,
                TextWrapping   = e.WordWrap ? TextWrapping.Wrap : TextWrapping.NoWrap
            };
            if (e.IsUnderline) tb.TextDecorations = TextDecorations.Underline;
            return tb;
        }

        private void ActualizarTextoVisual(TextBlock tb, ElementoTexto e)
        {
            tb.Text       = e.Texto;
            tb.FontFamily = new FontFamily(e.FontFamily);
            tb.FontSize   = e.FontSize;
            tb.Foreground = new SolidColorBrush(e.Color);
            tb.FontWeight = e.IsBold   ? FontWeights.Bold   : FontWeights.Normal;
            tb.FontStyle  = e.IsItalic ? FontStyles.Italic  : FontStyles.Normal;
            // Underline is set or cleared explicitly here, unlike at creation, because the
            // existing TextBlock may already carry a decoration.
            tb.TextDecorations = e.IsUnderline ? TextDecorations.Underline : null;
            tb.TextAlignment = e.TextAlignment;
            tb.TextWrapping  = e.WordWrap ? TextWrapping.Wrap : TextWrapping.NoWrap;
        }

        private FrameworkElement CrearImagenUI(ElementoImagen e)
        {
            // A null or empty source shows a grey placeholder box of the element's size instead of
            // an image.
            if (string.IsNullOrEmpty(e.DataUri))
                return CrearPlaceholderImagen(e, "Sin imagen");

            try
            {
                var bmp = new BitmapImage();
                // Data URIs are decoded from the text after the first comma; any other value is
                // treated as a file path.
                if (e.DataUri.StartsWith("data:image", StringComparison.OrdinalIgnoreCase))
                {
                    var base64 = e.DataUri[(e.DataUri.IndexOf(',') + 1)..];
                    using var ms = new MemoryStream(Convert.FromBase64String(base64));
                    bmp.BeginInit();
                    bmp.StreamSource = ms;
                    // OnLoad reads the whole stream during EndInit, so the MemoryStream can be
                    // disposed when the using scope ends.
                    bmp.CacheOption  = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }
                else if (File.Exists(e.DataUri))
                {
                    bmp.BeginInit();
                    bmp.UriSource   = new Uri(e.DataUri, UriKind.Absolute);
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }
                else
                    return CrearPlaceholderImagen(e, "No encontrada");

                // Freezing makes the bitmap read-only, so WPF can share it without change
                // tracking.
                bmp.Freeze();

                var img = new Image
                {
                    Source             = bmp,
                    Width              = e.Ancho,
                    Height             = e.Alto,
                    Stretch            = e.MantenerAspecto ? Stretch.Uniform : Stretch.Fill
                };

                // Mejorar calidad de escalado a imagen grande
                RenderOptions.SetBitmapScalingMode(img,
                    BitmapScalingMode.HighQuality);

                // A Border is added only when rounding or an outline is requested; otherwise the
                // Image is returned directly.
                if (e.Redondez > 0 || e.GrosorBorde > 0)
                {
                    var border = new Border
                    {
                        Width        = e.Ancho,
                        Height       = e.Alto,
                        CornerRadius = new CornerRadius(e.Redondez),
                        BorderThickness = new Thickness(e.GrosorBorde),
                        BorderBrush  = e.GrosorBorde > 0
                            ? new SolidColorBrush(e.ColorBorde)
                            : Brushes.Transparent,
                        ClipToBounds = true,
                        Child        = img
                    };
                    return border;
                }
                return img;
            }
            catch { return CrearPlaceholderImagen(e, "Error al cargar"); }
        }

        /// <summary>
        /// Shows a message in a light grey box of the element's size, so missing or unreadable
        /// images keep their position and footprint on the canvas.
        /// </summary>
        private FrameworkElement CrearPlaceholderImagen(ElementoImagen e, string msg)
        {
            var border = new Border
            {
                Width  = e.Ancho, Height = e.Alto,
                Background = new SolidColorBrush(Color.FromRgb(230, 230, 240)),
                BorderBrush = Brushes.LightGray, BorderThickness = new Thickness(1),
                Child = new TextBlock
                {
                    Text = "🖼 " + msg, FontSize = 10, Foreground = Brushes.Gray,
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };
            return border;
        }

        private FrameworkElement CrearCodigoBarrasUI(ElementoCodigoBarras e)
        {
            // The barcode value comes from the selected ticket, not from the element, so changing
            // the sample ticket changes every barcode.
            var valor = ObtenerValorCodigoBarras(e.CampoOrigen);
            BitmapSource? bmp = null;

            // Usar caché si los datos no han cambiado
            if (_barcodeCache.TryGetValue(e.Id, out var cached)
                && cached.valor == valor
                && Math.Abs(cached.ancho - e.Ancho) < 0.5
                && Math.Abs(cached.alto - e.Alto) < 0.5)
            {
                bmp = cached.bmp;
            }
            else
            {
                // When text is shown, 20 px of height is reserved for it: Alto 70 leaves 50 px of
                // bars. Minimums of 50 px wide and 20 px high apply, so Alto 30 with text still
                // gives 20 px of bars.
                var altoBarras = e.MostrarTexto ? e.Alto - 20 : e.Alto;
                bmp = BarcodeGenerator.GenerateBarcode(
                    valor,
                    Math.Max(50, e.Ancho),
                    Math.Max(20, altoBarras),
                    e.TipoCodigo, false);
                // Only successful renders are cached; the cache key checks the value and both
                // sizes within half a pixel.
                if (bmp != null)
                    _barcodeCache[e.Id] = (valor, e.Ancho, e.Alto, bmp);
            }

            // The panel is clipped to the element's size, so bars and text that do not fit are cut
            // off rather than overflowing.
            var panel = new StackPanel
            {
                Width = e.Ancho, Height = e.Alto,
                Background = new SolidColorBrush(e.ColorFondo),
                Orientation = Orientation.Vertical,
                ClipToBounds = true
            };

            // A failed render shows red "ERR" text in place of the bars.
            if (bmp == null)
            {
                panel.Children.Add(new TextBlock
                {
                    Text = "ERR",
                    Foreground = Brushes.Red, FontSize = 10,
                    HorizontalAlignment = HorizontalAlignment.Center
                });
            }
            else
            {
                panel.Children.Add(new Image
                {
                    Source = bmp, Stretch = Stretch.Uniform,
                    HorizontalAlignment = HorizontalAlignment.Center
                });
            }

            // The caption repeats the encoded value, with a minimum font size of 8.
            if (e.MostrarTexto)
            {
                panel.Children.Add(new TextBlock
                {
                    Text       = valor,
                    FontSize   = Math.Max(8, e.FontSize),
                    Foreground = new SolidColorBrush(e.ColorTexto),
                    HorizontalAlignment = HorizontalAlignment.Center
                });
            }

            return panel;
        }

        /// <summary>
        /// Same construction as CrearTextoUI, but the text is resolved from the sample ticket and
        /// no wrapping is set.
        /// </summary>
        private FrameworkElement CrearCampoDinamicoUI(ElementoCampoDinamico e)
        {
            var tb = new TextBlock
            {
                Text           = ObtenerTextoCampo(e),
                FontFamily     = new FontFamily(e.FontFamily),
                FontSize       = e.FontSize,
                Foreground     = new SolidColorBrush(e.Color),
                FontWeight     = e.IsBold       ? FontWeights.Bold   : FontWeights.Normal,
                FontStyle      = e.IsItalic     ? FontStyles.Italic  : FontStyles.Normal,
                TextAlignment  = e.TextAlignment,
                Width          = e.Ancho,
                Height         = e.Alto
            };
            if (e.IsUnderline) tb.TextDecorations = TextDecorations.Underline;
            return tb;
        }

        /// <summary>
        /// Refreshes content and style of an existing dynamic-field TextBlock, re-reading the value
        /// from the sample ticket.
        /// </summary>
        private void ActualizarCampoVisual(TextBlock tb, ElementoCampoDinamico e)
        {
            tb.Text       = ObtenerTextoCampo(e);
            tb.FontFamily = new FontFamily(e.FontFamily);
            tb.FontSize   = e.FontSize;
            tb.Foreground = new SolidColorBrush(e.Color);
            tb.FontWeight = e.IsBold   ? FontWeights.Bold   : FontWeights.Normal;
            tb.FontStyle  = e.IsItalic ? FontStyles.Italic  : FontStyles.Normal;
            tb.TextDecorations = e.IsUnderline ? TextDecorations.Underline : null;
            tb.TextAlignment = e.TextAlignment;
        }

        /// <summary>
        /// Pink box with red outline at the element's size, used for element types the renderer
        /// does not handle.
        /// </summary>
        private FrameworkElement CrearElementoError(ElementoTarjeta e, string msg)
        {
            var border = new Border
            {
                Width  = e.Ancho, Height = e.Alto,
                Background = Brushes.LightPink,
                BorderBrush = Brushes.Red, BorderThickness = new Thickness(1),
                Child = new TextBlock
                {
                    Text = msg, FontSize = 9, Foreground = Brushes.DarkRed,
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };
            return border;
        }

        // =====================================================
        //  SINCRONIZACIÓN CANVAS → ViewModel
        // =====================================================

        /// <summary>Sincroniza el JSON de diseño (ya actualizado in-place por los Behaviors).</summary>
        private void SincronizarElementos()
        {
            // Inside a batch nothing is written; the request stays in _pendingSync for
            // EndBatchUpdate.
            if (_batchCounter > 0) return;

            // Serializes the current element list into the template and stamps the UTC
            // modification time; behaviors update elements in place, so this reads their current
            // values.
            PlantillaActual.JsonDiseno    = JsonSerializer.Serialize(ElementosActuales.ToList());
            PlantillaActual.FechaModificacion = DateTime.UtcNow;
        }

        // =====================================================
        //  UNDO / REDO
        // =====================================================

        private void GuardarEstado(string descripcion)
        {
            // Snapshots clones of the state before the coming change; callers invoke this before
            // they mutate.
            var elementosClonados = ElementosActuales.Select(e => e.Clone()).ToList();
            var memento = new EntradaElementosMemento(elementosClonados, descripcion);

            _undoStack.Push(memento);
            // A new action invalidates every redo entry.
            _redoStack.Clear();

            // Stack.ToArray lists the newest entry first, so Take keeps the newest MaxUndoSteps -
            // 1 entries and Reverse pushes them back oldest first. A push that makes 51 entries
            // leaves 49, with the newest on top.
            if (_undoStack.Count > MaxUndoSteps)
            {
                var lista = _undoStack.ToArray();
                _undoStack.Clear();
                foreach (var m in lista.Take(MaxUndoSteps - 1).Reverse())
                    _undoStack.Push(m);
            }

            // The visible history is newest-first and separate from the undo stacks; undo and redo
            // do not add entries to it.
            HistorialAcciones.Insert(0, new EntradaHistorialItem
            {
                Numero      = ++_contadorAcciones,
                Descripcion = descripcion,
                Hora        = DateTime.Now
            });

            // Caps the visible history at 30 by dropping the oldest entry at the end.
            if (HistorialAcciones.Count > 30)
                HistorialAcciones.RemoveAt(HistorialAcciones.Count - 1);

            RaiseUndoRedoCommands();
        }

        /// <summary>
        /// Before restoring, a clone of the current state is pushed onto the redo stack so Rehacer
        /// can return to it.
        /// </summary>
        private void Deshacer()
        {
            if (_undoStack.Count == 0) return;

            var actual = new EntradaElementosMemento(
                ElementosActuales.Select(e => e.Clone()).ToList(), "estado actual");
            _redoStack.Push(actual);

            // Pops the most recent snapshot and makes its elements the live elements.
            RestaurarEstado(_undoStack.Pop());
            RaiseUndoRedoCommands();
        }

        /// <summary>
        /// Mirror of Deshacer: the current state goes onto the undo stack before the redo snapshot
        /// is restored.
        /// </summary>
        private void Rehacer()
        {
            if (_redoStack.Count == 0) return;

            var actual = new EntradaElementosMemento(
                ElementosActuales.Select(e => e.Clone()).ToList(), "estado actual");
            _undoStack.Push(actual);

            RestaurarEstado(_redoStack.Pop());
            RaiseUndoRedoCommands();
        }

        /// <summary>
        /// Other IEntradaMemento kinds are ignored.
        /// </summary>
        private void RestaurarEstado(IEntradaMemento memento)
        {
            if (memento is not EntradaElementosMemento em) return;

            BeginBatchUpdate();
            // The handler is detached so Clear and each Add do not register visuals one by one;
            // the batch also defers any redraw requested meanwhile.
            ElementosActuales.CollectionChanged -= ElementosActuales_CollectionChanged;
            ElementosActuales.Clear();
            foreach (var e in em.Elementos) ElementosActuales.Add(e);
            ElementosActuales.CollectionChanged += ElementosActuales_CollectionChanged;
            EndBatchUpdate();

            // Runs after the batch has ended so suspension is lifted, and rebuilds every visual
            // and handler for the restored elements. The selection is then cleared because the old
            // selected object is no longer in the collection.
            FullRedraw("Restaurar");
            ElementoSeleccionado = null;
            EstadoActual = $"Restaurado: {memento.Descripcion}";
        }

        // =====================================================
        //  CLIPBOARD
        // =====================================================

        private void Copiar()
        {
            if (ElementoSeleccionado == null) return;
            // Stores a clone, not the live element; Pegar clones it again on each paste.
            _clipboard = ElementoSeleccionado.Clone();
            (PegarCommand as RelayCommand)?.RaiseCanExecuteChanged();
        }

        private void Cortar()
        {
            if (ElementoSeleccionado == null) return;
            // Cut is Copy followed by a recorded removal; Remove triggers the incremental visual
            // removal.
            Copiar();
            GuardarEstado("Cortar");
            ElementosActuales.Remove(ElementoSeleccionado);
            ElementoSeleccionado = null;
        }

        private void Pegar()
        {
            if (_clipboard == null) return;
            GuardarEstado("Pegar");
            // Each paste clones the clipboard again, gives it a new GUID so its Id is unique,
            // offsets it by 15 px (snapped) and puts it on the top layer.
            var copia       = _clipboard.Clone();
            copia.Id        = Guid.NewGuid().ToString();
            copia.X         = SnapX(copia.X + 15);
            copia.Y         = SnapY(copia.Y + 15);
            // One above the current highest ZIndex, or 1 when the canvas is empty.
            copia.ZIndex    = NuevoZIndex();
            ElementosActuales.Add(copia);
            ElementoSeleccionado = copia;
        }

        /// <summary>
        /// Selects the last element in collection order, or clears the selection when there are
        /// none.
        /// </summary>
        private void SeleccionarTodo()
        {
            ElementoSeleccionado = ElementosActuales.LastOrDefault();
        }

        // =====================================================
        //  UTILIDADES DE ELEMENTOS
        // =====================================================

        private int NuevoZIndex() =>
            ElementosActuales.Count > 0
                ? ElementosActuales.Max(e => e.ZIndex) + 1
                : 1;

        // =====================================================
        //  OPERACIONES SOBRE ELEMENTOS
        // =====================================================

        private void AgregarTexto()
        {
            GuardarEstado("Agregar texto");
            // New elements get a GUID Id, a snapped default position, and the next free ZIndex so
            // they appear above existing ones.
            var texto = new ElementoTexto
            {
                Id             = Guid.NewGuid().ToString(),
                Tipo           = "Texto",
                X              = SnapX(20),
                Y              = SnapY(20),
                Ancho          = 140,
                Alto           = 28,
                ZIndex         = NuevoZIndex(),
                Texto          = "Nuevo texto",
                FontFamily     = "Arial",
                FontSize       = 14,
                Color          = System.Windows.Media.Colors.Black,
                TextAlignment  = System.Windows.TextAlignment.Left
            };
            // Adding raises CollectionChanged, which builds the visual; selecting it afterwards
            // enables the selection commands.
            ElementosActuales.Add(texto);
            ElementoSeleccionado = texto;
            EstadoActual = "Texto agregado";
        }

        private void AgregarImagen()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Filter = "Imágenes|*.png;*.jpg;*.jpeg;*.bmp;*.gif",
                Title  = "Seleccionar imagen"
            };
            // Cancelling the dialog returns before GuardarEstado, so no undo entry is recorded.
            if (dlg.ShowDialog() != true) return;

            GuardarEstado("Agregar imagen");
            var bytes = File.ReadAllBytes(dlg.FileName);
            // The extension picks the MIME type of the data URI; an unlisted extension gives
            // application/octet-stream, which CrearImagenUI does not treat as image data and so
            // shows its "No encontrada" placeholder.
            var mime  = Path.GetExtension(dlg.FileName).ToLowerInvariant() switch
            {
                ".png"          => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".bmp"          => "image/bmp",
                ".gif"          => "image/gif",
                _               => "application/octet-stream"
            };
            // The whole file is embedded as base64, so the design JSON no longer depends on the
            // original file's location.
            var dataUri = $"data:{mime};base64,{Convert.ToBase64String(bytes)}";

            var img = new ElementoImagen
            {
                Id         = Guid.NewGuid().ToString(),
                Tipo       = "Imagen",
                Nombre     = Path.GetFileName(dlg.FileName),
                DataUri    = dataUri,
                RutaImagen = dataUri,
                X          = SnapX(40),
                Y          = SnapY(40),
                Ancho      = 100,
                Alto       = 70,
                ZIndex     = NuevoZIndex(),
                MantenerAspecto = true,
                ColorBorde = System.Windows.Media.Colors.Transparent
            };
            ElementosActuales.Add(img);
            ElementoSeleccionado = img;
            EstadoActual = "Imagen agregada";
        }

        private void AgregarCodigoBarras()
        {
            GuardarEstado("Agregar código de barras");
            // Barcodes default to Code128, read the ticket's barcode field, and show the value as
            // text below the bars.
            var cb = new ElementoCodigoBarras
            {
                Id         = Guid.NewGuid().ToString(),
                Tipo       = "Código de Barras",
                X          = SnapX(30), Y = SnapY(100),
                Ancho      = 220, Alto = 70,
                ZIndex     = NuevoZIndex(),
                TipoCodigo = "Code128",
                CampoOrigen = "Entrada.CodigoBarras",
                MostrarTexto = true,
                FontFamily = "Consolas",
                FontSize   = 10,
                ColorTexto = System.Windows.Media.Colors.Black,
                ColorFondo = System.Windows.Media.Colors.White
            };
            ElementosActuales.Add(cb);
            ElementoSeleccionado = cb;
            EstadoActual = "Código de barras agregado";
        }

        private void AgregarCampo(string? tipoCampo)
        {
            // A blank field key adds nothing and records no undo entry.
            if (string.IsNullOrWhiteSpace(tipoCampo)) return;
            GuardarEstado($"Agregar campo {tipoCampo}");

            // Empty prefix and suffix mean a missing value falls back to the "N/D" text.
            var campo = new ElementoCampoDinamico
            {
                Id          = Guid.NewGuid().ToString(),
                Tipo        = "Campo Dinámico",
                X = SnapX(30), Y = SnapY(60),
                Ancho       = 180, Alto = 25,
                ZIndex      = NuevoZIndex(),
                CampoOrigen = tipoCampo,
                FontFamily  = "Arial",
                FontSize    = 13,
                Color       = System.Windows.Media.Colors.Black,
                Prefijo     = "", Sufijo = "",
                TextoSiVacio = "N/D",
                TextAlignment = System.Windows.TextAlignment.Left
            };
            ElementosActuales.Add(campo);
            ElementoSeleccionado = campo;
            EstadoActual = $"Campo '{tipoCampo}' agregado";
        }

        private void EliminarElemento()
        {
            if (ElementoSeleccionado == null) return;
            // Removal needs confirmation; answering No leaves the design and undo stack untouched.
            if (MessageBox.Show($"¿Eliminar '{ElementoSeleccionado.Tipo}'?",
                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Question)
                != MessageBoxResult.Yes) return;

            GuardarEstado($"Eliminar {ElementoSeleccionado.Tipo}");
            ElementosActuales.Remove(ElementoSeleccionado);
            ElementoSeleccionado = null;
        }

        private void DuplicarElemento()
        {
            if (ElementoSeleccionado == null) return;
            // Same steps as Pegar but from the current selection; the copy is offset by 15 px and
            // becomes the selection.
            GuardarEstado("Duplicar elemento");
            var copia      = ElementoSeleccionado.Clone();
            copia.Id       = Guid.NewGuid().ToString();
            copia.X        = SnapX(copia.X + 15);
            copia.Y        = SnapY(copia.Y + 15);
            copia.ZIndex   = NuevoZIndex();
            ElementosActuales.Add(copia);
            ElementoSeleccionado = copia;
        }

        // =====================================================
        //  BLOQUEAR / OCULTAR
        // =====================================================

        private void BloquearElemento()
        {
            if (ElementoSeleccionado == null) return;
            // Lock and hide toggles are not passed through GuardarEstado, so they do not create
            // undo entries.
            ElementoSeleccionado.Bloqueado = !ElementoSeleccionado.Bloqueado;
            NotificarCambioElemento(ElementoSeleccionado, false);
            EstadoActual = ElementoSeleccionado.Bloqueado ? "Elemento bloqueado" : "Elemento desbloqueado";
        }

        private void OcultarElemento()
        {
            if (ElementoSeleccionado == null) return;
            // Visibility is reapplied directly here; if the element raises PropertyChanged, the
            // handler applies it as well.
            ElementoSeleccionado.Visible = !ElementoSeleccionado.Visible;
            AplicarVisibilidad(ElementoSeleccionado);
            EstadoActual = ElementoSeleccionado.Visible ? "Visible" : "Oculto";
        }

        private void ToggleVisibilidad(ElementoTarjeta? e)
        {
            if (e == null) return;
            e.Visible = !e.Visible;
            AplicarVisibilidad(e);
            // Toggles for an arbitrary element also request a JSON sync so the saved design
            // reflects the flag.
            SincronizarElementosDeferred();
        }

        private void ToggleBloqueado(ElementoTarjeta? e)
        {
            if (e == null) return;
            e.Bloqueado = !e.Bloqueado;
            ActualizarOpacidadBloqueado(e);
            SincronizarElementosDeferred();
        }

        // =====================================================
        //  CAPAS
        // =====================================================

        public void LlevarAlFrente(ElementoTarjeta e)
        {
            if (e == null) return;
            GuardarEstado("Al frente");
            // Max + 1 puts the element on top; ReordenarSecuencial then renumbers. With layers {1,
            // 2, 3}, bringing the first to the front gives {4, 2, 3} and then 3, 1, 2.
            e.ZIndex = ElementosActuales.Max(x => x.ZIndex) + 1;
            ReordenarSecuencial();
            NotificarCambioElemento(e, geometryChanged: true);
        }

        public void LlevarDetras(ElementoTarjeta e)
        {
            if (e == null) return;
            GuardarEstado("Detrás");
            // Min - 1 puts it below all others, possibly 0 or negative, before renumbering back to
            // 1.
            e.ZIndex = ElementosActuales.Min(x => x.ZIndex) - 1;
            ReordenarSecuencial();
            NotificarCambioElemento(e, geometryChanged: true);
        }

        private void SubirUnNivel(ElementoTarjeta e)
        {
            if (e == null) return;
            GuardarEstado("Subir nivel");
            // Finds the nearest layer above; if the element is already on top nothing is swapped,
            // but the undo entry and renumbering still happen.
            var superior = ElementosActuales.Where(x => x.ZIndex > e.ZIndex)
                                            .OrderBy(x => x.ZIndex).FirstOrDefault();
            // Tuple swap exchanges the two ZIndex values in one step.
            if (superior != null) { (e.ZIndex, superior.ZIndex) = (superior.ZIndex, e.ZIndex); }
            ReordenarSecuencial();
            NotificarCambioElemento(e, geometryChanged: true);
        }

        private void BajarUnNivel(ElementoTarjeta e)
        {
            if (e == null) return;
            GuardarEstado("Bajar nivel");
            // Finds the nearest layer below and swaps with it; on the bottom layer nothing is
            // swapped.
            var inferior = ElementosActuales.Where(x => x.ZIndex < e.ZIndex)
                                            .OrderByDescending(x => x.ZIndex).FirstOrDefault();
            if (inferior != null) { (e.ZIndex, inferior.ZIndex) = (inferior.ZIndex, e.ZIndex); }
            ReordenarSecuencial();
            NotificarCambioElemento(e, geometryChanged: true);
        }

        /// <summary>Normaliza los ZIndex a enteros consecutivos y actualiza todos los visuales.</summary>
        private void ReordenarSecuencial()
        {
            // Rewrites ZIndex to 1..n in current order; OrderBy is stable, so elements with equal
            // values keep their collection order.
            int idx = 1;
            foreach (var e in ElementosActuales.OrderBy(x => x.ZIndex))
            {
                e.ZIndex = idx++;
                // Actualizar ZIndex directamente en el visual sin redibujar
                if (_visualIndex.TryGetValue(e.Id, out var fe))
                    Panel.SetZIndex(fe, e.ZIndex);
            }
            SincronizarElementosDeferred();
        }

        // =====================================================
        //  ALINEAR Y DISTRIBUIR
        // =====================================================

        private void AlinearElementos(string modo)
        {
            if (ElementoSeleccionado == null) return;
            GuardarEstado($"Alinear {modo}");

            // Every element in the design is aligned, not only the selection; the selection only
            // enables the command.
            var todos = ElementosActuales.ToList();
            switch (modo)
            {
                case "Izquierda":
                    // All left edges move to the smallest X: X values 10, 40 and 25 all become 10.
                    double izq = todos.Min(e => e.X);
                    foreach (var e in todos) { e.X = SnapX(izq);          NotificarMovimientoElemento(e); }
                    break;
                case "CentroH":
                    // Centres are averaged: X 10 / width 100 (centre 60) and X 100 / width 40
                    // (centre 120) give 90, so the first moves to X 40 and the second to X 70.
                    double cH = todos.Average(e => e.X + e.Ancho / 2);
                    foreach (var e in todos) { e.X = SnapX(cH - e.Ancho/2); NotificarMovimientoElemento(e); }
                    break;
                case "Derecha":
                    // All right edges move to the rightmost one, so each X becomes that edge minus
                    // the element's own width.
                    double dch = todos.Max(e => e.X + e.Ancho);
                    foreach (var e in todos) { e.X = SnapX(dch - e.Ancho);  NotificarMovimientoElemento(e); }
                    break;
                case "Arriba":
                    double arr = todos.Min(e => e.Y);
                    foreach (var e in todos) { e.Y = SnapY(arr);           NotificarMovimientoElemento(e); }
                    break;
                case "CentroV":
                    double cV = todos.Average(e => e.Y + e.Alto / 2);
                    foreach (var e in todos) { e.Y = SnapY(cV - e.Alto/2);  NotificarMovimientoElemento(e); }
                    break;
                case "Abajo":
                    double abj = todos.Max(e => e.Y + e.Alto);
                    foreach (var e in todos) { e.Y = SnapY(abj - e.Alto);   NotificarMovimientoElemento(e); }
                    break;
            }
        }

        private void CentrarEnEntrada(bool h, bool v)
        {
            if (ElementoSeleccionado == null) return;
            GuardarEstado("Centrar en entrada");
            var e = ElementoSeleccionado;
            // Centres against the canvas size: a 140 px element on a 529.1 px ticket gets X =
            // 194.6, snapped to 195 with a grid of 5.
            if (h) e.X = SnapX((AnchoPx - e.Ancho) / 2);
            if (v) e.Y = SnapY((AltoPx  - e.Alto)  / 2);
            NotificarMovimientoElemento(e);
        }

        private void RotarElemento(double grados)
        {
            if (ElementoSeleccionado == null) return;
            GuardarEstado($"Rotar {grados}°");
            // C# % keeps the dividend's sign, so right turns wrap 270 + 90 to 0 while left turns
            // go 0, -90, -180, -270, then back to 0.
            ElementoSeleccionado.Rotacion = (ElementoSeleccionado.Rotacion + grados) % 360;
            NotificarCambioElemento(ElementoSeleccionado, geometryChanged: true);
        }

        // =====================================================
        //  PLANTILLAS
        // =====================================================

        private async void AbrirSeleccionarPlantillaEntradaWindow()
        {
            // Async void command handler: the dialog opens only after the templates have loaded.
            var plantillas = await _templateService.GetPlantillasEntradaAsync();
            if (plantillas == null || !plantillas.Any())
            {
                MessageBox.Show("No hay plantillas disponibles.", "Sin plantillas",
                    MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // The selection window takes plain objects, so the result is pattern-matched back to
            // PlantillaEntrada; anything else is ignored.
            var win = new SeleccionarPlantillaWindow(plantillas.Cast<object>().ToList())
            {
                Owner = Application.Current.MainWindow
            };
            if (win.ShowDialog() == true && win.PlantillaSeleccionada is PlantillaEntrada p)
                CargarPlantilla(p);
        }

        /// <summary>
        /// Same pattern as RestaurarEstado. The deserialized elements enter the collection while it
        /// is unobserved, and the explicit FullRedraw after the batch creates their visuals.
        /// Empty JSON leaves an empty design. JSON that cannot be read leaves the current design
        /// and template in place and reports the error.
        /// </summary>
        public void CargarPlantilla(PlantillaEntrada plantilla)
        {
            BeginBatchUpdate();
            // Detached for the same reason as in RestaurarEstado; every exit path must re-attach
            // it and close the batch.
            ElementosActuales.CollectionChanged -= ElementosActuales_CollectionChanged;

            List<ElementoTarjeta>? lista = null;
            if (!string.IsNullOrEmpty(plantilla.JsonDiseno))
            {
                try
                {
                    // Deserializes as a list of the base type; which concrete element types come
                    // back depends on how ElementoTarjeta is configured for JSON.
                    lista = JsonSerializer.Deserialize<List<ElementoTarjeta>>(plantilla.JsonDiseno);
                }
                catch (Exception ex)
                {
                    // Re-attaches the handler and closes the batch before showing the error, so
                    // the designer stays usable with its previous content.
                    ElementosActuales.CollectionChanged += ElementosActuales_CollectionChanged;
                    EndBatchUpdate();
                    EstadoActual = $"Error cargando: {plantilla.Nombre}";
                    MessageBox.Show($"No se pudo leer el diseño de la plantilla: {ex.Message}",
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }

            ElementosActuales.Clear();
            if (lista != null)
                foreach (var e in lista) ElementosActuales.Add(e);

            ElementosActuales.CollectionChanged += ElementosActuales_CollectionChanged;
            // The template is switched inside the batch so the following FullRedraw sizes the
            // canvas from its dimensions.
            PlantillaActual = plantilla;
            EndBatchUpdate();

            // With suspension lifted, this builds every visual and handler for the loaded
            // elements. The undo and redo stacks are left as they are.
            FullRedraw("Cargar plantilla");
            EstadoActual = $"Cargada: {plantilla.Nombre}";
        }

        private async Task GuardarPlantillaAsync()
        {
            // Serializes first so the saved JsonDiseno matches the canvas even if a deferred sync
            // is still pending.
            SincronizarElementos();
            var ok = await _templateService.GuardarPlantillaEntradaAsync(PlantillaActual);
            EstadoActual = ok ? $"Guardada: {PlantillaActual.Nombre}" : "Error guardando";
            MessageBox.Show(ok ? "Plantilla guardada correctamente." : "Error al guardar.",
                ok ? "Éxito" : "Error", MessageBoxButton.OK,
                ok ? MessageBoxImage.Information : MessageBoxImage.Error);
        }

        private async Task AplicarPlantillaAsync()
        {
            if (MessageBox.Show(
                $"¿Aplicar '{PlantillaActual.Nombre}' como predeterminada?",
                "Aplicar", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;

            SincronizarElementos();
            // The flag is set on the in-memory template before saving and stays set even if the
            // save fails.
            PlantillaActual.EsPredeterminada = true;
            var ok = await _templateService.GuardarPlantillaEntradaAsync(PlantillaActual);
            EstadoActual = ok ? "Plantilla aplicada" : "Error al aplicar";
            MessageBox.Show(ok ? "Plantilla aplicada como predeterminada." : "Error al aplicar.",
                ok ? "OK" : "Error", MessageBoxButton.OK,
                ok ? MessageBoxImage.Information : MessageBoxImage.Error);
        }

        public async Task GuardarYAplicarPlantillaAsync()
        {
            // Unlike AplicarPlantillaAsync, this asks for no confirmation and reports through the
            // save method's dialogs.
            PlantillaActual.EsPredeterminada = true;
            await GuardarPlantillaAsync();
        }

        private void NuevaPlantilla()
        {
            // Confirmation is only asked when the current design has elements.
            if (ElementosActuales.Any() &&
                MessageBox.Show("¿Crear nueva plantilla? Se perderán cambios no guardados.",
                    "Nueva", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;

            BeginBatchUpdate();
            // Inside the batch, Clear's Reset only marks the structure invalid; EndBatchUpdate
            // then rebuilds once, and the explicit FullRedraw below runs again with the new
            // template size.
            ElementosActuales.Clear();
            PlantillaActual = CrearPlantillaPorDefecto();
            _undoStack.Clear();
            _redoStack.Clear();
            HistorialAcciones.Clear();
            EndBatchUpdate();

            FullRedraw("Nueva plantilla");
            EstadoActual = "Nueva plantilla";
        }

        private void VistaPrevia()
        {
            EstadoActual = "Vista previa — selecciona una entrada para ver datos reales";
        }

        // =====================================================
        //  IMPRIMIR Y EXPORTAR
        // =====================================================

        private async Task ImprimirPruebaAsync()
        {
            if (_canvasEntrada == null)
            {
                MessageBox.Show("Canvas no inicializado.", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            if (EntradaSeleccionada == null)
            {
                MessageBox.Show("No hay entrada seleccionada.", "Aviso",
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // Printing needs a canvas and a selected ticket, since dynamic fields and barcodes
            // show that ticket's data.
            if (MessageBox.Show($"¿Imprimir prueba Nº {EntradaSeleccionada.Id}?",
                "Imprimir", MessageBoxButton.YesNo, MessageBoxImage.Question)
                != MessageBoxResult.Yes) return;

            // Sincronizar cambios pendientes
            SincronizarElementos();

            // Esperar a que el canvas se renderice completo
            await Task.Delay(150);

            // Renderizar a 96 DPI (escala de pantalla) para coincidir exactamente
            // con el canvas de diseño y obtener una impresión del tamaño correcto.
            var renderTarget = new System.Windows.Media.Imaging.RenderTargetBitmap(
                (int)Math.Round(AnchoPx),
                (int)Math.Round(AltoPx),
                DPI_BASE, DPI_BASE,
                System.Windows.Media.PixelFormats.Pbgra32);

            // Forzar layout del canvas antes de renderizar
            _canvasEntrada.Measure(new Size(AnchoPx, AltoPx));
            // Lays the canvas out at the template's pixel size before rendering; at the default
            // size the bitmap is 529 × 265 pixels after rounding.
            _canvasEntrada.Arrange(new Rect(0, 0, AnchoPx, AltoPx));
            // Captures the canvas as drawn, at 96 DPI, so one bitmap pixel maps to one
            // device-independent unit.
            renderTarget.Render(_canvasEntrada);

            // Dibujar la imagen en un visual imprimible
            var drawingVisual = new System.Windows.Media.DrawingVisual();
            // The bitmap is drawn into a DrawingVisual at the canvas size, so printing sends the
            // captured image rather than the live canvas.
            using (var dc = drawingVisual.RenderOpen())
            {
                dc.DrawImage(renderTarget,
                    new System.Windows.Rect(0, 0, AnchoPx, AltoPx));
            }

            var printDialog = new System.Windows.Controls.PrintDialog();
            // The job is named after the ticket Id; cancelling the dialog only updates the status
            // text.
            if (printDialog.ShowDialog() == true)
            {
                printDialog.PrintVisual(drawingVisual, $"Entrada {EntradaSeleccionada.Id}");
                EstadoActual = "Impresión enviada";
            }
            else
            {
                EstadoActual = "Impresión cancelada";
            }
        }

        private async Task ExportarImagenAsync()
        {
            // Export works without a selected ticket; dynamic fields then show their empty-value
            // text.
            if (_canvasEntrada == null) return;

            var dlg = new Microsoft.Win32.SaveFileDialog
            {
                Filter    = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg",
                FileName  = PlantillaActual.Nombre
            };
            // Cancelling the save dialog exports nothing.
            if (dlg.ShowDialog() != true) return;

            try
            {
                // Renderizar a 96 DPI (escala de pantalla) para conservar el tamaño real al exportar.
                _canvasEntrada.Measure(new Size(AnchoPx, AltoPx));
                _canvasEntrada.Arrange(new Rect(0, 0, AnchoPx, AltoPx));
                // Forces layout to finish so the render reflects the latest sizes and positions.
                _canvasEntrada.UpdateLayout();

                // Sizes are truncated here rather than rounded, so a 264.6 px height gives 264
                // rows.
                var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(
                    (int)AnchoPx, (int)AltoPx,
                    DPI_BASE, DPI_BASE,
                    System.Windows.Media.PixelFormats.Pbgra32);
                rtb.Render(_canvasEntrada);

                // Only names ending in ".jpg" get JPEG at quality 95; any other name, including
                // ".jpeg", is written as PNG.
                System.Windows.Media.Imaging.BitmapEncoder encoder = dlg.FileName.EndsWith(".jpg",
                    StringComparison.OrdinalIgnoreCase)
                    ? new System.Windows.Media.Imaging.JpegBitmapEncoder { QualityLevel = 95 }
                    : new System.Windows.Media.Imaging.PngBitmapEncoder();

                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));

                // FileMode.Create overwrites an existing file; any failure in layout, encoding or
                // writing is reported in a message box.
                await using var fs = new FileStream(dlg.FileName, FileMode.Create);
                encoder.Save(fs);
                EstadoActual = $"Exportada: {Path.GetFileName(dlg.FileName)}";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error exportando: {ex.Message}", "Error",
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // =====================================================
        //  DIMENSIONES
        // =====================================================

        private void IntercambiarDimensiones()
        {
            // The snapshot holds elements only; the swap writes the template directly, bypassing
            // the AnchoCm/AltoCm setters, so their notifications and the redraw are raised by
            // hand.
            GuardarEstado("Intercambiar dimensiones");
            (PlantillaActual.AnchoCm, PlantillaActual.AltoCm) =
                (PlantillaActual.AltoCm, PlantillaActual.AnchoCm);
            OnPropertyChanged(nameof(AnchoCm));
            OnPropertyChanged(nameof(AltoCm));
            OnPropertyChanged(nameof(AnchoPx));
            OnPropertyChanged(nameof(AltoPx));
            OnPropertyChanged(nameof(DimensionesEntrada));
            FullRedraw("Intercambio");
            EstadoActual = $"Dimensiones: {DimensionesEntrada}";
        }

        private void RestablecerTamañoEntrada()
        {
            if (MessageBox.Show("¿Restablecer a 14×7 cm?", "Restablecer",
                MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            GuardarEstado("Restablecer tamaño");
            // Written straight to the template, so the property notifications and FullRedraw below
            // are needed to resize the canvas.
            PlantillaActual.AnchoCm = ENTRADA_ANCHO_CM;
            PlantillaActual.AltoCm  = ENTRADA_ALTO_CM;
            OnPropertyChanged(nameof(AnchoCm));
            OnPropertyChanged(nameof(AltoCm));
            OnPropertyChanged(nameof(AnchoPx));
            OnPropertyChanged(nameof(AltoPx));
            OnPropertyChanged(nameof(DimensionesEntrada));
            FullRedraw("Restablecer");
            EstadoActual = "Tamaño estándar 14×7 cm";
        }

        // =====================================================
        //  DATOS DE EJEMPLO DE LA BD
        // =====================================================

        private void CargarDatosReales() => _ = CargarPartidosAsync();

        private async Task CargarPartidosAsync()
        {
            try
            {
                // Each load opens its own short-lived DbContext that is disposed at the end of the
                // method.
                using var ctx = new ClubDbContext();
                var partidos = await ctx.Partidos
                    .Where(p => p.TemporadaId == _temporada.Id)
                    .OrderBy(p => p.FechaHoraInicio)
                    .ToListAsync();

                PartidosDisponibles.Clear();
                foreach (var p in partidos) PartidosDisponibles.Add(p);
                // Choosing the first match starts the type and ticket loads; with no matches the
                // selection stays null and nothing further loads.
                PartidoSeleccionado = PartidosDisponibles.FirstOrDefault();
            }
            catch (Exception ex)
            {
                EstadoActual = $"Error partidos: {ex.Message}";
            }
        }

        private async Task CargarTiposEntradaAsync()
        {
            // Both dependent lists are emptied first, so a null match leaves no stale types or
            // tickets.
            TiposEntradaDisponibles.Clear();
            EntradasDisponibles.Clear();
            if (PartidoSeleccionado == null) return;

            try
            {
                using var ctx = new ClubDbContext();
                var tipos = await ctx.TiposEntrada
                    .Where(t => t.PartidoId == PartidoSeleccionado.Id)
                    .ToListAsync();
                foreach (var t in tipos) TiposEntradaDisponibles.Add(t);
                // Selecting the first type triggers CargarEntradasAsync.
                TipoEntradaSeleccionado = TiposEntradaDisponibles.FirstOrDefault();
            }
            catch (Exception ex)
            {
                EstadoActual = $"Error tipos: {ex.Message}";
            }
        }

        private async Task CargarEntradasAsync()
        {
            EntradasDisponibles.Clear();
            // Needs both a match and a type; otherwise the ticket list stays empty.
            if (PartidoSeleccionado == null || TipoEntradaSeleccionado == null) return;

            try
            {
                using var ctx = new ClubDbContext();
                // TipoEntrada is included because ObtenerDatosEntrada reads its name, price and
                // match Id.
                var entradas = await ctx.Entradas
                    .Include(e => e.TipoEntrada)
                    .Where(e => e.TipoEntradaId == TipoEntradaSeleccionado.Id
                             && e.TipoEntrada.PartidoId == PartidoSeleccionado.Id)
                    .ToListAsync();
                foreach (var e in entradas) EntradasDisponibles.Add(e);
                // Selecting the first ticket makes it the sample and redraws dynamic fields and
                // barcodes.
                EntradaSeleccionada = EntradasDisponibles.FirstOrDefault();
            }
            catch (Exception ex)
            {
                EstadoActual = $"Error entradas: {ex.Message}";
            }
        }

        // =====================================================
        //  UTILIDADES
        // =====================================================

        private string ObtenerValorCodigoBarras(string campo)
        {
            // Without a selected ticket a fixed placeholder value is encoded, so the designer
            // still shows bars.
            if (EntradaSeleccionada == null) return "0000000000";

            // Both the qualified and short keys are accepted; any other key falls back to the
            // ticket's barcode, and a null barcode becomes an empty string.
            return campo switch
            {
                "Entrada.CodigoBarras" or "CodigoBarras" => EntradaSeleccionada.CodigoBarras ?? "",
                "Entrada.Id"           or "Id"           => EntradaSeleccionada.Id.ToString(),
                _                                        => EntradaSeleccionada.CodigoBarras ?? ""
            };
        }

        private string ObtenerTextoCampo(ElementoCampoDinamico c)
        {
            // Rebuilds the whole data dictionary for each field, including a database lookup for
            // the match.
            var datos = ObtenerDatosEntrada();
            datos.TryGetValue(c.CampoOrigen, out var valor);
            var texto = c.Prefijo + valor + c.Sufijo;
            // A missing key yields null, which concatenates as empty; if prefix, value and suffix
            // together are blank, TextoSiVacio is shown instead.
            return string.IsNullOrWhiteSpace(texto) ? c.TextoSiVacio : texto;
        }

        private Dictionary<string, string> ObtenerDatosEntrada()
        {
            var datos = new Dictionary<string, string>();
            // No selected ticket gives an empty dictionary, so every dynamic field shows its
            // empty-value text.
            if (EntradaSeleccionada == null) return datos;

            datos["Entrada.Id"]            = EntradaSeleccionada.Id.ToString();
            datos["Entrada.CodigoBarras"]  = EntradaSeleccionada.CodigoBarras ?? "";

            if (EntradaSeleccionada.TipoEntrada != null)
            {
                datos["TipoEntrada.Nombre"] = EntradaSeleccionada.TipoEntrada.Nombre ?? "";
                // F2 gives two decimals in the current culture, so 12.5 may show as "12.50" or
                // "12,50".
                datos["TipoEntrada.Precio"] = EntradaSeleccionada.TipoEntrada.Precio.ToString("F2");

                // A PartidoId of 0 skips the match lookup, leaving the Partido keys absent.
                if (EntradaSeleccionada.TipoEntrada.PartidoId != 0)
                {
                    try
                    {
                        // Synchronous query with its own context; any exception is swallowed, and
                        // the Partido keys then fall back to each field's empty-value text.
                        using var ctx = new ClubDbContext();
                        var p = ctx.Partidos
                            .FirstOrDefault(p => p.Id == EntradaSeleccionada.TipoEntrada.PartidoId);
                        if (p != null)
                        {
                            datos["Partido.NombreLocal"]    = p.NombreLocal     ?? "";
                            datos["Partido.NombreVisitante"]= p.NombreVisitante ?? "";
                            datos["Partido.NombrePartido"]  = p.NombreLocal + " - " + p.NombreVisitante;
                            // In a custom .NET format the "/" is replaced by the current culture's
                            // date separator.
                            datos["Partido.FechaHoraInicio"]= p.FechaHoraInicio.ToString("dd/MM/yyyy HH:mm");
                            datos["Partido.Jornada"]        = p.Jornada          ?? "";
                            datos["Partido.Competicion"]    = p.Competicion      ?? "";
                            datos["Partido.Estadio"]        = p.Estadio           ?? "";
                            datos["Partido.Ciudad"]         = p.Ciudad            ?? "";
                        }
                    }
                    catch { /* sin conexión a BD */ }
                }
            }
            return datos;
        }

        // =====================================================
        //  DISPOSE
        // =====================================================

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stopping the timer prevents a pending tick from serializing after disposal.
                _movementFlushTimer.Stop();

                // Desuscribir todos los handlers de PropertyChanged
                foreach (var unsub in _propertySubscriptions.Values)
                    unsub();
                _propertySubscriptions.Clear();
                _visualIndex.Clear();
                _barcodeCache.Clear();
                // Dropping the canvas makes later FullRedraw and collection-change calls return
                // early.
                _canvasEntrada = null;
            }
            // Base cleanup runs for both disposing and finalizer paths.
            base.Dispose(disposing);
        }
    }
}
