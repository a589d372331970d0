/*
 * Edits the active club's public web configuration and sends it to and from the tenant API.
 * CargarAsync runs from the constructor and from CargarCommand. It GETs the config with the tenant
 * key header, and MapFromJson pushes each JSON value through the bindable setters, using the same
 * defaults the backing fields start with. GuardarAsync PUTs the object from BuildThemeConfigDto to
 * the same endpoint. The hero gradient is held both as one CSS string and as start, end and angle
 * parts; the setters keep the two in step, and _updatingGradient stops a rebuild from being parsed
 * straight back. RestaurarDefaults resets the configuration locally, SeleccionarColor sets a
 * string property by name from a color dialog, and Estado, IsLoading and IsSaving report progress
 * to the view.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using ClubManager.Commands;
using ClubManager.Helpers;
using ClubManager.Services;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Every configurable value is a private backing field plus a public property whose setter goes
    /// through SetProperty, so bindings are notified. Defaults are written in three places that
    /// must agree: the field initializers, the fallbacks in MapFromJson and the literals in
    /// RestaurarDefaults. Change a default in only one of them and a fresh view model, a load with
    /// a missing key and a restore will show different values.
    /// </summary>
    public class WebConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// One client is shared by all instances and all requests, so per-request data such as the
        /// tenant key goes on each HttpRequestMessage and not on DefaultRequestHeaders. After 20
        /// seconds a request is cancelled; CargarAsync reports that as a timeout, while
        /// GuardarAsync shows it through its general error message.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        // Evita bucles al sincronizar bidireccionalmente HeroGradient ↔ GradientStart/End/Angle
        private bool _updatingGradient;

        // ── Backing fields ──

        // Colores
        private string _primaryColor = "#1a73e8";
        /// <summary>
        /// PrimaryDark matters beyond its own binding: HeroGradientBrush paints a solid PrimaryDark
        /// whenever the gradient string does not match the expected pattern.
        /// </summary>
        private string _primaryDark  = "#1557b0";
        private string _primaryLight = "#e8f0fe";
        private string _secondaryColor = "#34a853";
        private string _accentColor    = "#ff6b35";
        private string _dangerColor    = "#d93025";
        private string _navBg           = "#ffffff";
        private string _heroGradient    = "linear-gradient(135deg, #1a237e, #534bae)";
        /// <summary>
        /// These three parts must describe the same gradient as _heroGradient above: 135 degrees
        /// from #1a237e to #534bae. Nothing re-parses the field initializers, so a mismatch here
        /// would show until the next edit or load.
        /// </summary>
        private string _gradientStart   = "#1a237e";
        private string _gradientEnd     = "#534bae";
        /// <summary>
        /// Stored as a double, but it only reaches the CSS string rounded to whole degrees by
        /// ActualizarGradiente, and ParseGradient reads back integers only.
        /// </summary>
        private double _gradientAngle   = 135;
        private string _bgColor          = "#f5f7fa";
        private string _bgCardColor      = "#ffffff";
        private string _textColor        = "#1f2937";
        private string _textSecondaryColor = "#6b7280";

        // Tipografía
        private string _fontFamily   = "Inter";
        /// <summary>
        /// Both fields hold keywords, not CSS lengths. The only values this code uses are "normal"
        /// and "medium"; any other string is sent to the server unchecked.
        /// </summary>
        private string _borderRadius = "normal";
        private string _cardShadow   = "medium";

        // Hero
        private string _heroTitulo              = null;
        /// <summary>
        /// A null text means nothing has been set. GetStrOrNull keeps it null on load, and
        /// BuildThemeConfigDto sends it as null, so what is shown for an empty field is decided
        /// outside this class.
        /// </summary>
        private string _heroSubtitulo           = null;
        private string _heroBotonPrimario       = "🎫 Hazte Socio";
        private string _heroBotonSecundario     = "📅 Ver Partidos";
        private string _footerTexto             = null;
        private string _heroBgImage             = null;
        private bool   _mostrarBadgeTemporada   = true;
        /// <summary>
        /// An integer with no range check here. Whatever the view binds, for example 80, is stored
        /// and sent unchanged.
        /// </summary>
        private int    _heroOverlayOpacity      = 80;

        // Visibilidad
        private bool _mostrarEscuela     = true;
        private bool _mostrarEstadisticas = true;
        private bool _mostrarPrecios     = true;
        private bool _mostrarContacto    = true;
        private bool _mostrarPartidos    = true;
        private bool _mostrarSolicitud   = true;
        private bool _mostrarCarnet      = true;

        // Widgets HOME
        private bool _mostrarCountdownHome           = true;
        private bool _mostrarEstadisticasHome        = true;
        private bool _mostrarProximosPartidosHome    = true;
        private bool _mostrarCardsHome               = true;
        private bool _mostrarUltimoResultadoHome     = true;
        private bool _mostrarCampanasHome            = true;
        private bool _mostrarCTAHome                 = true;
        private bool _mostrarProgresoTemporada       = true;

        // CTA
        private string _ctaTitulo               = null;
        private string _ctaSubtitulo            = null;
        private string _ctaBotonTexto           = null;
        private string _ctaTituloLogueado       = null;
        private string _ctaSubtituloLogueado    = null;

        // Hero socio logueado
        private string _heroBotonPrimarioLogueado   = "👤 Mi Zona";
        private string _heroBotonSecundarioLogueado = "📅 Ver Partidos";
        private string _textoSaludoLogueado         = null;

        // Secciones dashboard socio logueado
        private bool _mostrarAsistenciaPartidos   = true;
        private bool _mostrarMarcadores           = true;
        private bool _mostrarTotalAbonados        = true;
        private bool _mostrarPeñasEstadisticas    = true;
        private bool _mostrarGraficoTipos         = true;
        private bool _mostrarTabSolicitudes       = true;
        private bool _mostrarTabAccesos           = true;
        private bool _mostrarColumnaPagado        = true;
        private bool _mostrarColumnaImporte       = true;
        private bool _mostrarColumnaPeña          = true;

        // Encuestas
        private bool _mostrarEncuestas     = true;
        private bool _mostrarEncuestasHome = true;
        /// <summary>
        /// How many polls the home page may list; 3 by default. It is not clamped, so zero or
        /// negative values would be saved as typed.
        /// </summary>
        private int  _encuestasMaxHome     = 3;

        // Solicitudes
        private bool   _mostrarRenovacion             = true;
        private bool   _mostrarFotoSolicitud          = true;
        private bool   _mostrarDireccionSolicitud     = true;
        private bool   _mostrarFechaNacimientoSolicitud = true;
        private bool   _mostrarTelefonoSolicitud      = true;
        private string _textoInstruccionesSolicitud   = null;
        private bool   _mostrarPeñaSolicitud          = true;
        private bool   _mostrarRegistroWeb            = true;

        // Carnet digital
        private bool   _mostrarBarcodeCarnet  = true;
        private bool   _mostrarFotoCarnet     = true;
        private string _textoCarnetInferior   = null;

        // Footer + contacto
        private string _footerDescripcion  = null;
        private bool   _mostrarEnlacesFooter = true;
        private string _clubDireccion      = null;
        private string _clubTelefono       = null;
        private string _clubEmail          = null;
        private string _clubMapUrl         = null;
        private string _facebook           = null;
        private string _instagram          = null;
        private string _twitter            = null;
        private string _youtube            = null;
        private string _webOficial         = null;
        private string _metaTitleSuffix    = null;
        private string _faviconUrl         = null;
        private string _ogImageUrl         = null;

        // Cookie banner
        private bool   _mostrarCookieBanner = false;
        /// <summary>
        /// The cookie, maintenance, announcement-bar, promo, sponsor, notice-board, video and quote
        /// blocks below all start switched off, unlike the section toggles above, which start on.
        /// </summary>
        private string _textoAvisoCookies   = null;

        // Mensaje bienvenida socio
        private string _mensajeBienvenida = null;

        // Mantenimiento
        private bool   _mantenimientoActivo  = false;
        private string _textoMantenimiento   = null;

        // Barra anuncio
        private bool   _mostrarBarraAnuncio    = false;
        private string _barraAnuncioTexto      = null;
        /// <summary>
        /// Starts equal to the default primary color. It is a separate value, so changing
        /// PrimaryColor does not recolor the bar.
        /// </summary>
        private string _barraAnuncioColor      = "#1a73e8";
        private string _barraAnuncioEnlace     = null;
        private string _barraAnuncioTextoBoton = null;

        // Banner promo
        private bool   _mostrarBannerPromo      = false;
        private string _bannerPromoImagenUrl    = null;
        private string _bannerPromoTitulo       = null;
        private string _bannerPromoTexto        = null;
        private string _bannerPromoBotonTexto   = null;
        private string _bannerPromoBotonUrl     = null;

        // Patrocinadores y tablón
        private bool   _mostrarPatrocinadoresHome = false;
        private string _tituloPatrocinadores      = null;
        private bool   _mostrarTablon             = false;
        private string _tituloTablon              = null;
        /// <summary>
        /// The notice board has exactly three fixed slots, each with an icon, a title and a text.
        /// Each slot is a separate field and JSON key, so adding a fourth means touching the
        /// fields, properties, MapFromJson, RestaurarDefaults and BuildThemeConfigDto.
        /// </summary>
        private string _anuncio1Icono  = null;  private string _anuncio1Titulo = null;  private string _anuncio1Texto = null;
        private string _anuncio2Icono  = null;  private string _anuncio2Titulo = null;  private string _anuncio2Texto = null;
        private string _anuncio3Icono  = null;  private string _anuncio3Titulo = null;  private string _anuncio3Texto = null;

        // Vídeo destacado
        private bool   _mostrarVideoDestacado  = false;
        private string _videoUrl               = null;
        private string _videoTitulo            = null;
        private string _videoDescripcion       = null;

        // Frase del club
        private bool   _mostrarFraseClub  = false;
        private string _fraseTexto        = null;
        private string _fraseAutor        = null;

        // Marquesina sponsors
        private bool _mostrarMarquesinaSponsors = false;

        // Estado
        private bool   _isLoading;
        private bool   _isSaving;
        /// <summary>
        /// Status line shown to the user. Load, save and restore overwrite it with a message that
        /// starts with an emoji for the outcome.
        /// </summary>
        private string _estado = "";
        /// <summary>
        /// Filled only from the "nombreClub" value of the load response; saving never sends it.
        /// </summary>
        private string _clubName = "";

        /// <summary>
        /// The load is started and not awaited, so the constructor returns while the request is
        /// still running and the view fills in through change notifications as MapFromJson assigns
        /// the properties.
        /// </summary>
        public WebConfigViewModel()
        {
            // The commands are created first, so they already exist for binding before the first
            // load starts.
            InicializarComandos();
            _ = CargarAsync();
        }

        // ── Comandos ──

        public ICommand CargarCommand              { get; private set; }
        public ICommand GuardarCommand             { get; private set; }
        public ICommand RestaurarDefaultsCommand   { get; private set; }
        public ICommand SeleccionarColorCommand    { get; private set; }

        private void InicializarComandos()
        {
            // There is no CanExecute condition, so a reload can be requested while an earlier one
            // is still running.
            CargarCommand            = new AsyncRelayCommand(CargarAsync);
            // CanExecute reads IsSaving, which GuardarAsync sets for the duration of the request,
            // so a second save is blocked while one is in progress.
            GuardarCommand           = new AsyncRelayCommand(GuardarAsync, () => !IsSaving);
            RestaurarDefaultsCommand = new RelayCommand(RestaurarDefaults);
            // The command parameter is the name of a public string property on this class, for
            // example "PrimaryColor". SeleccionarColor looks it up by reflection, so a parameter
            // that does not match a property name exactly does nothing.
            SeleccionarColorCommand  = new RelayCommand<string>(SeleccionarColor);
        }

        // ── Properties de colores ──

        public string PrimaryColor {
            // Raises only its own notification; unlike PrimaryDark, this color plays no part in
            // the hero preview brush.
            get => _primaryColor;
            set => SetProperty(ref _primaryColor, value);
        }
        public string PrimaryDark {
            get => _primaryDark;
            // HeroGradientBrush falls back to a solid brush of this color when the gradient string
            // does not parse, so a change here also asks the view to repaint that brush.
            set { if (SetProperty(ref _primaryDark, value)) OnPropertyChanged(nameof(HeroGradientBrush)); }
        }
        public string PrimaryLight {
            get => _primaryLight;
            set => SetProperty(ref _primaryLight, value);
        }
        public string SecondaryColor {
            get => _secondaryColor;
            set => SetProperty(ref _secondaryColor, value);
        }
        public string AccentColor {
            get => _accentColor;
            set => SetProperty(ref _accentColor, value);
        }
        public string DangerColor {
            get => _dangerColor;
            set => SetProperty(ref _dangerColor, value);
        }
        public string NavBg {
            get => _navBg;
            set => SetProperty(ref _navBg, value);
        }
        public string BgColor {
            get => _bgColor;
            set => SetProperty(ref _bgColor, value);
        }
        public string BgCardColor {
            get => _bgCardColor;
            set => SetProperty(ref _bgCardColor, value);
        }
        public string TextColor {
            get => _textColor;
            set => SetProperty(ref _textColor, value);
        }
        public string TextSecondaryColor {
            get => _textSecondaryColor;
            set => SetProperty(ref _textSecondaryColor, value);
        }

        // ── Tipografía ──

        public string FontFamily {
            get => _fontFamily;
            set => SetProperty(ref _fontFamily, value);
        }
        public string BorderRadius {
            get => _borderRadius;
            set => SetProperty(ref _borderRadius, value);
        }
        public string CardShadow {
            get => _cardShadow;
            set => SetProperty(ref _cardShadow, value);
        }

        // ── Gradiente hero ──

        public string HeroGradient {
            // Every real change repaints the preview. A value from outside, whether typed or
            // loaded, is also split into its parts by ParseGradient. For example,
            // "linear-gradient(90deg, #000, #fff)" sets GradientAngle to 90, GradientStart to
            // "#000" and GradientEnd to "#fff". A value built by ActualizarGradiente is not parsed
            // back.
            get => _heroGradient;
            set {
                if (SetProperty(ref _heroGradient, value))
                {
                    OnPropertyChanged(nameof(HeroGradientBrush));
                    // Skipped while ActualizarGradiente is writing this property. Otherwise a
                    // fractional angle such as 45.6, written as "46deg", would be parsed back and
                    // overwrite the angle the user is still editing.
                    if (!_updatingGradient) ParseGradient(value);
                }
            }
        }
        public string GradientStart {
            get => _gradientStart;
            // Changing any part rebuilds the whole CSS string through ActualizarGradiente, which
            // then updates HeroGradient and the preview brush.
            set { if (SetProperty(ref _gradientStart, value)) ActualizarGradiente(); }
        }
        public string GradientEnd {
            get => _gradientEnd;
            set { if (SetProperty(ref _gradientEnd, value)) ActualizarGradiente(); }
        }
        public double GradientAngle {
            get => _gradientAngle;
            // SetProperty compares the doubles exactly, so any new value, fractional or not,
            // rebuilds the string. The string itself only carries the value rounded by F0.
            set { if (SetProperty(ref _gradientAngle, value)) ActualizarGradiente(); }
        }

        /// <summary>
        /// Brush WPF que renderiza el gradiente CSS "linear-gradient(Ndeg, color1, color2)".
        /// En WPF el ángulo 0° de CSS = vertical ascendente; el rotamos 90° para alinear.
        /// </summary>
        public Brush HeroGradientBrush
        {
            // A new brush is built on every read from the current HeroGradient string, so the view
            // must be told to re-read it; the HeroGradient and PrimaryDark setters do that.
            get
            {
                try
                {
                    // Accepts only an integer angle in degrees and exactly two hex stops of 3 to 8
                    // digits, with optional spaces. Anything else, such as rgb() colors, named
                    // colors, a third stop or an angle like "12.5deg", takes the PrimaryDark
                    // fallback below.
                    var m = Regex.Match(HeroGradient ?? "",
                        @"linear-gradient\(\s*(\d+)deg\s*,\s*(#[0-9a-fA-F]{3,8})\s*,\s*(#[0-9a-fA-F]{3,8})\s*\)");
                    if (m.Success)
                    {
                        // The group holds digits only, so the parse does not depend on the
                        // culture.
                        double angle  = double.Parse(m.Groups[1].Value);
                        // The regex allows 3 to 8 hex digits, but ColorConverter only understands
                        // 3, 4, 6 or 8. A 5- or 7-digit color passes the match, throws here, and
                        // ends in the DarkSlateBlue catch.
                        var    c1     = (Color)ColorConverter.ConvertFromString(m.Groups[2].Value);
                        var    c2     = (Color)ColorConverter.ConvertFromString(m.Groups[3].Value);
                        // The CSS angle is turned by minus 90 degrees for the WPF constructor's
                        // angle. For the default 135deg that gives 45, which with WPF's downward y
                        // axis runs from top-left to bottom-right, as in CSS.
                        var    brush  = new LinearGradientBrush(c1, c2, angle - 90.0);
                        // Freezing makes the brush read-only, so it can be handed to the view and
                        // shared without further change tracking.
                        brush.Freeze();
                        return brush;
                    }
                    // Used when the string does not match the pattern; SafeBrush turns an unusable
                    // PrimaryDark into a transparent brush and does not throw.
                    return SafeBrush(_primaryDark);
                }
                catch { return new SolidColorBrush(Colors.DarkSlateBlue); }
            }
        }

        // ── Hero texto ──

        public string HeroTitulo {
            get => _heroTitulo;
            set => SetProperty(ref _heroTitulo, value);
        }
        public string HeroSubtitulo {
            get => _heroSubtitulo;
            set => SetProperty(ref _heroSubtitulo, value);
        }
        public string HeroBotonPrimario {
            get => _heroBotonPrimario;
            set => SetProperty(ref _heroBotonPrimario, value);
        }
        public string HeroBotonSecundario {
            get => _heroBotonSecundario;
            set => SetProperty(ref _heroBotonSecundario, value);
        }
        public string FooterTexto {
            get => _footerTexto;
            set => SetProperty(ref _footerTexto, value);
        }
        public string HeroBgImage {
            get => _heroBgImage;
            set => SetProperty(ref _heroBgImage, value);
        }
        public bool MostrarBadgeTemporada {
            get => _mostrarBadgeTemporada;
            set => SetProperty(ref _mostrarBadgeTemporada, value);
        }
        public int HeroOverlayOpacity {
            get => _heroOverlayOpacity;
            // Stored and sent as an integer with no check, for example the default 80.
            set => SetProperty(ref _heroOverlayOpacity, value);
        }

        // ── Visibilidad ──

        public bool MostrarEscuela {
            get => _mostrarEscuela;
            set => SetProperty(ref _mostrarEscuela, value);
        }
        public bool MostrarEstadisticas {
            get => _mostrarEstadisticas;
            set => SetProperty(ref _mostrarEstadisticas, value);
        }
        public bool MostrarPrecios {
            get => _mostrarPrecios;
            set => SetProperty(ref _mostrarPrecios, value);
        }
        public bool MostrarContacto {
            get => _mostrarContacto;
            set => SetProperty(ref _mostrarContacto, value);
        }
        public bool MostrarPartidos {
            get => _mostrarPartidos;
            set => SetProperty(ref _mostrarPartidos, value);
        }
        public bool MostrarSolicitud {
            get => _mostrarSolicitud;
            set => SetProperty(ref _mostrarSolicitud, value);
        }
        public bool MostrarCarnet {
            get => _mostrarCarnet;
            set => SetProperty(ref _mostrarCarnet, value);
        }

        // ── Widgets HOME ──

        public bool MostrarCountdownHome {
            get => _mostrarCountdownHome;
            set => SetProperty(ref _mostrarCountdownHome, value);
        }
        public bool MostrarEstadisticasHome {
            get => _mostrarEstadisticasHome;
            set => SetProperty(ref _mostrarEstadisticasHome, value);
        }
        public bool MostrarProximosPartidosHome {
            get => _mostrarProximosPartidosHome;
            set => SetProperty(ref _mostrarProximosPartidosHome, value);
        }
        public bool MostrarCardsHome {
            get => _mostrarCardsHome;
            set => SetProperty(ref _mostrarCardsHome, value);
        }
        public bool MostrarUltimoResultadoHome {
            get => _mostrarUltimoResultadoHome;
            set => SetProperty(ref _mostrarUltimoResultadoHome, value);
        }
        public bool MostrarCampanasHome {
            get => _mostrarCampanasHome;
            set => SetProperty(ref _mostrarCampanasHome, value);
        }
        public bool MostrarCTAHome {
            get => _mostrarCTAHome;
            set => SetProperty(ref _mostrarCTAHome, value);
        }
        public bool MostrarProgresoTemporada {
            get => _mostrarProgresoTemporada;
            set => SetProperty(ref _mostrarProgresoTemporada, value);
        }

        // ── CTA ──

        public string CtaTitulo {
            get => _ctaTitulo;
            set => SetProperty(ref _ctaTitulo, value);
        }
        public string CtaSubtitulo {
            get => _ctaSubtitulo;
            set => SetProperty(ref _ctaSubtitulo, value);
        }
        public string CtaBotonTexto {
            get => _ctaBotonTexto;
            set => SetProperty(ref _ctaBotonTexto, value);
        }
        public string CtaTituloLogueado {
            get => _ctaTituloLogueado;
            set => SetProperty(ref _ctaTituloLogueado, value);
        }
        public string CtaSubtituloLogueado {
            get => _ctaSubtituloLogueado;
            set => SetProperty(ref _ctaSubtituloLogueado, value);
        }

        // ── Hero socio logueado ──

        public string HeroBotonPrimarioLogueado {
            get => _heroBotonPrimarioLogueado;
            set => SetProperty(ref _heroBotonPrimarioLogueado, value);
        }
        public string HeroBotonSecundarioLogueado {
            get => _heroBotonSecundarioLogueado;
            set => SetProperty(ref _heroBotonSecundarioLogueado, value);
        }
        public string TextoSaludoLogueado {
            get => _textoSaludoLogueado;
            set => SetProperty(ref _textoSaludoLogueado, value);
        }

        // ── Dashboard socio ──

        public bool MostrarAsistenciaPartidos {
            get => _mostrarAsistenciaPartidos;
            set => SetProperty(ref _mostrarAsistenciaPartidos, value);
        }
        public bool MostrarMarcadores {
            get => _mostrarMarcadores;
            set => SetProperty(ref _mostrarMarcadores, value);
        }
        public bool MostrarTotalAbonados {
            get => _mostrarTotalAbonados;
            set => SetProperty(ref _mostrarTotalAbonados, value);
        }
        public bool MostrarPeñasEstadisticas {
            get => _mostrarPeñasEstadisticas;
            set => SetProperty(ref _mostrarPeñasEstadisticas, value);
        }
        public bool MostrarGraficoTipos {
            get => _mostrarGraficoTipos;
            set => SetProperty(ref _mostrarGraficoTipos, value);
        }
        public bool MostrarTabSolicitudes {
            get => _mostrarTabSolicitudes;
            set => SetProperty(ref _mostrarTabSolicitudes, value);
        }
        public bool MostrarTabAccesos {
            get => _mostrarTabAccesos;
            set => SetProperty(ref _mostrarTabAccesos, value);
        }
        public bool MostrarColumnaPagado {
            get => _mostrarColumnaPagado;
            set => SetProperty(ref _mostrarColumnaPagado, value);
        }
        public bool MostrarColumnaImporte {
            get => _mostrarColumnaImporte;
            set => SetProperty(ref _mostrarColumnaImporte, value);
        }
        public bool MostrarColumnaPeña {
            get => _mostrarColumnaPeña;
            set => SetProperty(ref _mostrarColumnaPeña, value);
        }

        // ── Encuestas ──

        public bool MostrarEncuestas {
            get => _mostrarEncuestas;
            set => SetProperty(ref _mostrarEncuestas, value);
        }
        public bool MostrarEncuestasHome {
            get => _mostrarEncuestasHome;
            set => SetProperty(ref _mostrarEncuestasHome, value);
        }
        public int EncuestasMaxHome {
            get => _encuestasMaxHome;
            // No lower or upper bound is enforced before the value is sent.
            set => SetProperty(ref _encuestasMaxHome, value);
        }

        // ── Solicitudes ──

        public bool MostrarRenovacion {
            get => _mostrarRenovacion;
            set => SetProperty(ref _mostrarRenovacion, value);
        }
        public bool MostrarFotoSolicitud {
            get => _mostrarFotoSolicitud;
            set => SetProperty(ref _mostrarFotoSolicitud, value);
        }
        public bool MostrarDireccionSolicitud {
            get => _mostrarDireccionSolicitud;
            set => SetProperty(ref _mostrarDireccionSolicitud, value);
        }
        public bool MostrarFechaNacimientoSolicitud {
            get => _mostrarFechaNacimientoSolicitud;
            set => SetProperty(ref _mostrarFechaNacimientoSolicitud, value);
        }
        public bool MostrarTelefonoSolicitud {
            get => _mostrarTelefonoSolicitud;
            set => SetProperty(ref _mostrarTelefonoSolicitud, value);
        }
        public string TextoInstruccionesSolicitud {
            get => _textoInstruccionesSolicitud;
            set => SetProperty(ref _textoInstruccionesSolicitud, value);
        }
        public bool MostrarPeñaSolicitud {
            get => _mostrarPeñaSolicitud;
            set => SetProperty(ref _mostrarPeñaSolicitud, value);
        }
        public bool MostrarRegistroWeb {
            get => _mostrarRegistroWeb;
            set => SetProperty(ref _mostrarRegistroWeb, value);
        }

        // ── Carnet digital ──

        public bool MostrarBarcodeCarnet {
            get => _mostrarBarcodeCarnet;
            set => SetProperty(ref _mostrarBarcodeCarnet, value);
        }
        public bool MostrarFotoCarnet {
            get => _mostrarFotoCarnet;
            set => SetProperty(ref _mostrarFotoCarnet, value);
        }
        public string TextoCarnetInferior {
            get => _textoCarnetInferior;
            set => SetProperty(ref _textoCarnetInferior, value);
        }

        // ── Footer y contacto ──

        public string FooterDescripcion {
            get => _footerDescripcion;
            set => SetProperty(ref _footerDescripcion, value);
        }
        public bool MostrarEnlacesFooter {
            get => _mostrarEnlacesFooter;
            set => SetProperty(ref _mostrarEnlacesFooter, value);
        }
        public string ClubDireccion {
            get => _clubDireccion;
            set => SetProperty(ref _clubDireccion, value);
        }
        public string ClubTelefono {
            get => _clubTelefono;
            set => SetProperty(ref _clubTelefono, value);
        }
        public string ClubEmail {
            get => _clubEmail;
            set => SetProperty(ref _clubEmail, value);
        }
        public string ClubMapUrl {
            get => _clubMapUrl;
            set => SetProperty(ref _clubMapUrl, value);
        }
        public string Facebook {
            get => _facebook;
            set => SetProperty(ref _facebook, value);
        }
        public string Instagram {
            get => _instagram;
            set => SetProperty(ref _instagram, value);
        }
        public string Twitter {
            get => _twitter;
            set => SetProperty(ref _twitter, value);
        }
        public string Youtube {
            get => _youtube;
            set => SetProperty(ref _youtube, value);
        }
        public string WebOficial {
            get => _webOficial;
            set => SetProperty(ref _webOficial, value);
        }

        // ── Metadatos ──

        public string MetaTitleSuffix {
            get => _metaTitleSuffix;
            set => SetProperty(ref _metaTitleSuffix, value);
        }
        public string FaviconUrl {
            get => _faviconUrl;
            set => SetProperty(ref _faviconUrl, value);
        }
        public string OgImageUrl {
            get => _ogImageUrl;
            set => SetProperty(ref _ogImageUrl, value);
        }

        // ── Cookies ──

        public bool MostrarCookieBanner {
            get => _mostrarCookieBanner;
            set => SetProperty(ref _mostrarCookieBanner, value);
        }
        public string TextoAvisoCookies {
            get => _textoAvisoCookies;
            set => SetProperty(ref _textoAvisoCookies, value);
        }

        // ── Bienvenida socio ──

        public string MensajeBienvenida {
            get => _mensajeBienvenida;
            set => SetProperty(ref _mensajeBienvenida, value);
        }

        // ── Mantenimiento ──

        public bool MantenimientoActivo {
            get => _mantenimientoActivo;
            set => SetProperty(ref _mantenimientoActivo, value);
        }
        public string TextoMantenimiento {
            get => _textoMantenimiento;
            set => SetProperty(ref _textoMantenimiento, value);
        }

        // ── Barra anuncio ──

        public bool MostrarBarraAnuncio {
            get => _mostrarBarraAnuncio;
            set => SetProperty(ref _mostrarBarraAnuncio, value);
        }
        public string BarraAnuncioTexto {
            get => _barraAnuncioTexto;
            set => SetProperty(ref _barraAnuncioTexto, value);
        }
        public string BarraAnuncioColor {
            get => _barraAnuncioColor;
            // Like the theme colors, this is a public string property, so the color dialog can set
            // it by passing its name to SeleccionarColorCommand.
            set => SetProperty(ref _barraAnuncioColor, value);
        }
        public string BarraAnuncioEnlace {
            get => _barraAnuncioEnlace;
            set => SetProperty(ref _barraAnuncioEnlace, value);
        }
        public string BarraAnuncioTextoBoton {
            get => _barraAnuncioTextoBoton;
            set => SetProperty(ref _barraAnuncioTextoBoton, value);
        }

        // ── Banner promo ──

        public bool MostrarBannerPromo {
            get => _mostrarBannerPromo;
            set => SetProperty(ref _mostrarBannerPromo, value);
        }
        public string BannerPromoImagenUrl {
            get => _bannerPromoImagenUrl;
            set => SetProperty(ref _bannerPromoImagenUrl, value);
        }
        public string BannerPromoTitulo {
            get => _bannerPromoTitulo;
            set => SetProperty(ref _bannerPromoTitulo, value);
        }
        public string BannerPromoTexto {
            get => _bannerPromoTexto;
            set => SetProperty(ref _bannerPromoTexto, value);
        }
        public string BannerPromoBotonTexto {
            get => _bannerPromoBotonTexto;
            set => SetProperty(ref _bannerPromoBotonTexto, value);
        }
        public string BannerPromoBotonUrl {
            get => _bannerPromoBotonUrl;
            set => SetProperty(ref _bannerPromoBotonUrl, value);
        }

        // ── Patrocinadores ──

        public bool MostrarPatrocinadoresHome {
            get => _mostrarPatrocinadoresHome;
            set => SetProperty(ref _mostrarPatrocinadoresHome, value);
        }
        public string TituloPatrocinadores {
            get => _tituloPatrocinadores;
            set => SetProperty(ref _tituloPatrocinadores, value);
        }
        public bool MostrarTablon {
            get => _mostrarTablon;
            set => SetProperty(ref _mostrarTablon, value);
        }
        public string TituloTablon {
            get => _tituloTablon;
            set => SetProperty(ref _tituloTablon, value);
        }
        /// <summary>
        /// The nine notice-board slot properties follow the same SetProperty pattern as the rest,
        /// written one per line; slot n maps to the JSON keys "anuncioNIcono", "anuncioNTitulo" and
        /// "anuncioNTexto".
        /// </summary>
        public string Anuncio1Icono  { get => _anuncio1Icono;  set => SetProperty(ref _anuncio1Icono,  value); }
        public string Anuncio1Titulo { get => _anuncio1Titulo; set => SetProperty(ref _anuncio1Titulo, value); }
        public string Anuncio1Texto  { get => _anuncio1Texto;  set => SetProperty(ref _anuncio1Texto,  value); }
        public string Anuncio2Icono  { get => _anuncio2Icono;  set => SetProperty(ref _anuncio2Icono,  value); }
        public string Anuncio2Titulo { get => _anuncio2Titulo; set => SetProperty(ref _anuncio2Titulo, value); }
        public string Anuncio2Texto  { get => _anuncio2Texto;  set => SetProperty(ref _anuncio2Texto,  value); }
        public string Anuncio3Icono  { get => _anuncio3Icono;  set => SetProperty(ref _anuncio3Icono,  value); }
        public string Anuncio3Titulo { get => _anuncio3Titulo; set => SetProperty(ref _anuncio3Titulo, value); }
        public string Anuncio3Texto  { get => _anuncio3Texto;  set => SetProperty(ref _anuncio3Texto,  value); }

        // ── Vídeo ──

        public bool MostrarVideoDestacado {
            get => _mostrarVideoDestacado;
            set => SetProperty(ref _mostrarVideoDestacado, value);
        }
        public string VideoUrl {
            get => _videoUrl;
            set => SetProperty(ref _videoUrl, value);
        }
        public string VideoTitulo {
            get => _videoTitulo;
            set => SetProperty(ref _videoTitulo, value);
        }
        public string VideoDescripcion {
            get => _videoDescripcion;
            set => SetProperty(ref _videoDescripcion, value);
        }

        // ── Frase ──

        public bool MostrarFraseClub {
            get => _mostrarFraseClub;
            set => SetProperty(ref _mostrarFraseClub, value);
        }
        public string FraseTexto {
            get => _fraseTexto;
            set => SetProperty(ref _fraseTexto, value);
        }
        public string FraseAutor {
            get => _fraseAutor;
            set => SetProperty(ref _fraseAutor, value);
        }

        // ── Sponsors ──

        public bool MostrarMarquesinaSponsors {
            get => _mostrarMarquesinaSponsors;
            set => SetProperty(ref _mostrarMarquesinaSponsors, value);
        }

        // ── Estado UI ──

        public string Estado {
            get => _estado;
            // Only this class writes it, during load, save and restore; it is not cleared between
            // operations, so it shows the last outcome.
            set => SetProperty(ref _estado, value);
        }
        public bool IsLoading {
            get => _isLoading;
            // True only between the checks in CargarAsync and its finally block; an early return
            // for a missing club or URL leaves it unchanged.
            set => SetProperty(ref _isLoading, value);
        }
        public bool IsSaving {
            get => _isSaving;
            // Drives GuardarCommand's CanExecute; reset in the finally block, so a failed save
            // does not leave the command disabled.
            set => SetProperty(ref _isSaving, value);
        }
        public string ClubName {
            get => _clubName;
            // Used in the load success message; it becomes empty when the response has no
            // "nombreClub" value or a JSON null.
            set => SetProperty(ref _clubName, value);
        }

        // ── Carga ──

        private async Task CargarAsync()
        {
            // Returns null when no club has been activated; the method then only sets an error
            // status and never contacts the API.
            var tenant = TenantInfoHelper.Load();
            if (tenant is null)
            {
                Estado = "❌ No hay un club activado. Activa primero el club.";
                return;
            }
            // Both checks run before IsLoading is set, so these early returns do not need the
            // finally block to reset the busy state.
            string url = SolicitudNotificacionService.ObtenerApiUrl();
            if (string.IsNullOrEmpty(url))
            {
                Estado = "❌ No se ha configurado la URL de la API.";
                return;
            }

            IsLoading = true;
            Estado = "⏳ Cargando configuración web...";
            try
            {
                // TrimEnd removes any trailing slashes first, so a base address ending in "/"
                // still yields a single slash before "api".
                string endpoint = url.TrimEnd('/') + "/api/tenant/my-web-config";
                using var req = new HttpRequestMessage(HttpMethod.Get, endpoint);
                // The tenant key goes on this request only, which keeps the shared static client
                // free of per-club headers.
                req.Headers.Add("X-Tenant-Key", tenant.ApiKey);
                var response = await _http.SendAsync(req);
                // Every response goes through the maintenance service before its status code is
                // checked, successful or not.
                await MaintenanceGuardService.CheckResponseAsync(response);
                if (!response.IsSuccessStatusCode)
                {
                    // On a failure status, the raw response body is shown next to the numeric
                    // code, for example "❌ Error 404: " followed by the server text.
                    string err = await response.Content.ReadAsStringAsync();
                    Estado = $"❌ Error {(int)response.StatusCode}: {err}";
                    return;
                }

                string body = await response.Content.ReadAsStringAsync();
                // The document is disposed when the try block ends; MapFromJson runs before that,
                // so the JsonElement it gets is still valid.
                using var doc = JsonDocument.Parse(body);
                var root = doc.RootElement;

                // A missing or null "nombreClub" gives an empty name. A value of another JSON type
                // makes GetString throw, and that ends in the general catch below.
                ClubName = root.TryGetProperty("nombreClub", out var nc) ? nc.GetString() ?? "" : "";

                // Without a "webConfig" object, MapFromJson does not run and every property keeps
                // its current value, yet the status still reports success.
                if (root.TryGetProperty("webConfig", out var cfg))
                    MapFromJson(cfg);
                Estado = $"✅ Configuración de «{ClubName}» cargada.";
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Estado = "❌ Timeout conectando con la API.";
            }
            catch (Exception ex)
            {
                // Also catches errors thrown while mapping, such as a non-integer number in an
                // integer field. Properties assigned before the failure keep their new values.
                Estado = "❌ Error: " + ex.Message;
            }
            finally
            {
                IsLoading = false;
            }
        }

        // ── Guardado ──

        private async Task GuardarAsync()
        {
            // Same checks as CargarAsync, with shorter messages; nothing is sent and IsSaving
            // stays false when either check fails.
            var tenant = TenantInfoHelper.Load();
            if (tenant is null) { Estado = "❌ No hay un club activado."; return; }
            string url = SolicitudNotificacionService.ObtenerApiUrl();
            if (string.IsNullOrEmpty(url)) { Estado = "❌ No hay URL de API configurada."; return; }

            // From here until the finally block, GuardarCommand's CanExecute is false.
            IsSaving = true;
            Estado = "⏳ Guardando configuración web...";
            try
            {
                string endpoint = url.TrimEnd('/') + "/api/tenant/my-web-config";
                // The anonymous object's member names are written as written, already in
                // camelCase, so they are the JSON keys the server receives. WriteIndented false is
                // the serializer's default anyway.
                var dto = BuildThemeConfigDto();
                var json = JsonSerializer.Serialize(dto, new JsonSerializerOptions { WriteIndented = false });
                // Same endpoint as the load, with PUT, so a config saved here is what the next
                // load reads back.
                using var req = new HttpRequestMessage(HttpMethod.Put, endpoint)
                {
                    Content = new StringContent(json, Encoding.UTF8, "application/json")
                };
                req.Headers.Add("X-Tenant-Key", tenant.ApiKey);
                var response = await _http.SendAsync(req);
                await MaintenanceGuardService.CheckResponseAsync(response);

                // Success does not re-read the server's copy; the view keeps showing the local
                // values that were just sent.
                if (response.IsSuccessStatusCode)
                    Estado = "✅ Configuración guardada. Los cambios son visibles inmediatamente en la web.";
                else
                {
                    string err = await response.Content.ReadAsStringAsync();
                    Estado = $"❌ Error {(int)response.StatusCode}: {err}";
                }
            }
            catch (Exception ex)
            {
                Estado = "❌ Error al guardar: " + ex.Message;
            }
            finally
            {
                IsSaving = false;
            }
        }

        // ── Restaurar defaults ──

        private void RestaurarDefaults()
        {
            // Nothing changes unless the user picks Yes; closing the box counts as No.
            var result = MessageBox.Show(
                "¿Restaurar todos los valores a los predeterminados?\nSe perderán los cambios no guardados.",
                "Restaurar", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes) return;

            // The literals here repeat the field initializers and MapFromJson's fallbacks, and
            // must stay equal to them.
            PrimaryColor="#1a73e8"; PrimaryDark="#1557b0"; PrimaryLight="#e8f0fe";
            SecondaryColor="#34a853"; AccentColor="#ff6b35"; DangerColor="#d93025"; NavBg="#ffffff";
            _updatingGradient = true;
            // Each part that really changes makes ActualizarGradiente rebuild HeroGradient. With
            // all three back at their defaults, the rebuilt string is "linear-gradient(135deg,
            // #1a237e, #534bae)".
            GradientStart="#1a237e"; GradientEnd="#534bae"; GradientAngle=135;
            _updatingGradient = false;
            // When the parts above already produced this exact string, SetProperty sees no change
            // and nothing happens. Otherwise, for example after a custom gradient the regex could
            // not split, the setter parses it and sets the same three parts.
            HeroGradient="linear-gradient(135deg, #1a237e, #534bae)";
            BgColor="#f5f7fa"; BgCardColor="#ffffff"; TextColor="#1f2937"; TextSecondaryColor="#6b7280";
            FontFamily="Inter"; BorderRadius="normal"; CardShadow="medium";

            HeroTitulo=null; HeroSubtitulo=null;
            HeroBotonPrimario="🎫 Hazte Socio"; HeroBotonSecundario="📅 Ver Partidos";
            FooterTexto=null; HeroBgImage=null;
            MostrarBadgeTemporada=true; HeroOverlayOpacity=80;
            // A chained assignment gives every property the right-hand value true, each through
            // its own setter and notification.
            MostrarEscuela=MostrarEstadisticas=MostrarPrecios=MostrarContacto=MostrarPartidos=MostrarSolicitud=MostrarCarnet=true;

            MostrarCountdownHome=MostrarEstadisticasHome=MostrarProximosPartidosHome
                =MostrarCardsHome=MostrarUltimoResultadoHome=MostrarCampanasHome=MostrarCTAHome=MostrarProgresoTemporada=true;

            CtaTitulo=null; CtaSubtitulo=null; CtaBotonTexto=null;
            CtaTituloLogueado=null; CtaSubtituloLogueado=null;
            HeroBotonPrimarioLogueado="👤 Mi Zona"; HeroBotonSecundarioLogueado="📅 Ver Partidos";
            TextoSaludoLogueado=null;

            MostrarAsistenciaPartidos=MostrarMarcadores=MostrarTotalAbonados
                =MostrarPeñasEstadisticas=MostrarGraficoTipos=true;
            MostrarTabSolicitudes=MostrarTabAccesos=true;
            MostrarColumnaPagado=MostrarColumnaImporte=MostrarColumnaPeña=true;

            MostrarRenovacion=MostrarFotoSolicitud=MostrarDireccionSolicitud
                =MostrarFechaNacimientoSolicitud=MostrarTelefonoSolicitud=MostrarPeñaSolicitud=MostrarRegistroWeb=true;
            TextoInstruccionesSolicitud=null;

            MostrarBarcodeCarnet=MostrarFotoCarnet=true; TextoCarnetInferior=null;

            FooterDescripcion=null; MostrarEnlacesFooter=true;
            // The contact and social fields all go back to null, meaning not set.
            ClubDireccion=ClubTelefono=ClubEmail=ClubMapUrl=null;
            Facebook=Instagram=Twitter=Youtube=WebOficial=null;

            MetaTitleSuffix=FaviconUrl=OgImageUrl=null;
            // Cookie banner and welcome text have no default content; they are cleared and the
            // banner is turned off.
            MostrarCookieBanner=false; TextoAvisoCookies=null; MensajeBienvenida=null;

            // Maintenance mode is switched off locally; the public site only changes once the
            // result is saved.
            MantenimientoActivo=false; TextoMantenimiento=null;

            MostrarBarraAnuncio=false; BarraAnuncioTexto=null; BarraAnuncioColor="#1a73e8";
            BarraAnuncioEnlace=null; BarraAnuncioTextoBoton=null;

            MostrarBannerPromo=false; BannerPromoImagenUrl=null; BannerPromoTitulo=null;
            BannerPromoTexto=null; BannerPromoBotonTexto=null; BannerPromoBotonUrl=null;

            MostrarPatrocinadoresHome=false; TituloPatrocinadores=null;
            MostrarTablon=false; TituloTablon=null;
            Anuncio1Icono=Anuncio1Titulo=Anuncio1Texto=null;
            Anuncio2Icono=Anuncio2Titulo=Anuncio2Texto=null;
            Anuncio3Icono=Anuncio3Titulo=Anuncio3Texto=null;
            MostrarVideoDestacado=false; VideoUrl=VideoTitulo=VideoDescripcion=null;
            MostrarFraseClub=false; FraseTexto=FraseAutor=null;
            MostrarMarquesinaSponsors=false;

            // Polls return to being shown, with the home limit back at 3.
            MostrarEncuestas=true; MostrarEncuestasHome=true; EncuestasMaxHome=3;

            // Only the view model changed; the server keeps the old configuration until
            // GuardarCommand succeeds.
            Estado = "🔄 Valores restaurados. Pulsa Guardar para aplicarlos.";
        }

        // ── Selector de color ──

        private void SeleccionarColor(string propertyName)
        {
            // Silently does nothing for an empty name or a name with no public instance property
            // on this class.
            if (string.IsNullOrEmpty(propertyName)) return;
            var prop = GetType().GetProperty(propertyName);
            if (prop is null) return;
            // A null or non-string value starts the dialog from black.
            string current = prop.GetValue(this) as string ?? "#000000";
            // A Windows Forms dialog is used from WPF; it is disposed when the method returns.
            using var dlg = new System.Windows.Forms.ColorDialog
            {
                FullOpen = true,
                AnyColor = true,
            };
            try
            {
                // ColorConverter takes hex and named colors. Alpha is dropped because the dialog
                // only handles RGB, so "#801a73e8" opens as #1a73e8.
                var wpfColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(current);
                dlg.Color = System.Drawing.Color.FromArgb(wpfColor.R, wpfColor.G, wpfColor.B);
            }
            catch { /* color desconocido — diálogo sin preselección */ }

            // ShowDialog blocks until the user closes the dialog; Cancel leaves the property
            // untouched.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                var c = dlg.Color;
                // Writes through the property setter, so notifications and the gradient sync run
                // as for a typed value. The result is six uppercase hex digits, for example R 26,
                // G 115, B 232 becomes "#1A73E8", which differs in case from the lowercase
                // defaults.
                prop.SetValue(this, $"#{c.R:X2}{c.G:X2}{c.B:X2}");
            }
        }

        // ── Helpers de gradiente ──

        private void ActualizarGradiente()
        {
            // Raised so the HeroGradient setter does not run ParseGradient on the string built
            // here and overwrite the parts being edited; it is lowered right after the assignment.
            _updatingGradient = true;
            // F0 rounds to whole degrees: angle 135 with #1a237e and #534bae gives the default
            // string exactly, and 45.6 is written as "46deg" while _gradientAngle keeps 45.6.
            HeroGradient = $"linear-gradient({_gradientAngle:F0}deg, {_gradientStart}, {_gradientEnd})";
            _updatingGradient = false;
        }

        /// <summary>
        /// Uses the same regex as HeroGradientBrush, so a string that paints as a gradient also
        /// splits into parts. When the match fails, the three parts keep their previous values.
        /// </summary>
        private void ParseGradient(string gradient)
        {
            var m = Regex.Match(gradient ?? "",
                @"linear-gradient\(\s*(\d+)deg\s*,\s*(#[0-9a-fA-F]{3,8})\s*,\s*(#[0-9a-fA-F]{3,8})\s*\)");
            if (!m.Success) return;
            // The backing fields are written directly, not through the properties, so the setters
            // do not call ActualizarGradiente and rewrite the string the user just entered. The
            // notifications are raised by hand below.
            _gradientAngle = double.Parse(m.Groups[1].Value);
            _gradientStart = m.Groups[2].Value;
            _gradientEnd   = m.Groups[3].Value;
            // The three notifications refresh the part editors; HeroGradient and its brush were
            // already notified by the caller.
            OnPropertyChanged(nameof(GradientAngle));
            OnPropertyChanged(nameof(GradientStart));
            OnPropertyChanged(nameof(GradientEnd));
        }

        /// <summary>
        /// Any failure, including a null or unreadable hex string, ends in the catch and returns a
        /// transparent brush, so the preview getter does not throw from here.
        /// </summary>
        private static SolidColorBrush SafeBrush(string hex)
        {
            try { var b = new SolidColorBrush((Color)ColorConverter.ConvertFromString(hex)); b.Freeze(); return b; }
            catch { return Brushes.Transparent; }
        }

        // ── Serialización ──

        private void MapFromJson(JsonElement cfg)
        {
            // Falls back to def when the key is missing or its value is not a JSON string. For
            // example, "primaryColor": null or "primaryColor": 5 both give "#1a73e8".
            string GetStr(string key, string def) => cfg.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? (v.GetString() ?? def) : def;
            // Any value that is not a JSON string, including numbers, booleans and JSON null,
            // becomes null.
            string GetStrOrNull(string key) => cfg.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
            // Only JSON true and false are used; a string such as "true" or a number 1 gives the
            // default.
            bool GetBool(string key, bool def) => cfg.TryGetProperty(key, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : def;
            // A non-number gives the default. A number that does not fit an Int32, such as 80.5,
            // makes GetInt32 throw, which aborts the mapping part-way and reaches CargarAsync's
            // general catch.
            int GetInt(string key, int def) => cfg.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : def;

            // Colores
            PrimaryColor    = GetStr("primaryColor","#1a73e8");
            PrimaryDark     = GetStr("primaryDark", "#1557b0");
            PrimaryLight    = GetStr("primaryLight","#e8f0fe");
            SecondaryColor  = GetStr("secondaryColor","#34a853");
            AccentColor     = GetStr("accentColor","#ff6b35");
            DangerColor     = GetStr("dangerColor","#d93025");
            NavBg           = GetStr("navBg","#ffffff");
            // Only the CSS string is read from JSON. The setter's ParseGradient fills
            // GradientStart, GradientEnd and GradientAngle from it, which is how those editors get
            // their values after a load.
            HeroGradient    = GetStr("heroGradient","linear-gradient(135deg, #1a237e, #534bae)");
            BgColor         = GetStr("bgColor","#f5f7fa");
            BgCardColor     = GetStr("bgCardColor","#ffffff");
            TextColor       = GetStr("textColor","#1f2937");
            TextSecondaryColor = GetStr("textSecondaryColor","#6b7280");

            // Tipografía
            FontFamily   = GetStr("fontFamily","Inter");
            BorderRadius = GetStr("borderRadius","normal");
            CardShadow   = GetStr("cardShadow","medium");

            // Hero
            HeroTitulo           = GetStrOrNull("heroTitulo");
            HeroSubtitulo        = GetStrOrNull("heroSubtitulo");
            HeroBotonPrimario    = GetStr("heroBotonPrimario","🎫 Hazte Socio");
            HeroBotonSecundario  = GetStr("heroBotonSecundario","📅 Ver Partidos");
            FooterTexto          = GetStrOrNull("footerTexto");
            HeroBgImage          = GetStrOrNull("heroBgImage");
            MostrarBadgeTemporada= GetBool("mostrarBadgeTemporada",true);
            HeroOverlayOpacity   = GetInt("heroOverlayOpacity",80);

            // Visibilidad
            MostrarEscuela      = GetBool("mostrarEscuela",true);
            MostrarEstadisticas = GetBool("mostrarEstadisticas",true);
            MostrarPrecios      = GetBool("mostrarPrecios",true);
            MostrarContacto     = GetBool("mostrarContacto",true);
            MostrarPartidos     = GetBool("mostrarPartidos",true);
            MostrarSolicitud    = GetBool("mostrarSolicitud",true);
            MostrarCarnet       = GetBool("mostrarCarnet",true);

            // Widgets HOME
            MostrarCountdownHome        = GetBool("mostrarCountdownHome",true);
            MostrarEstadisticasHome     = GetBool("mostrarEstadisticasHome",true);
            MostrarProximosPartidosHome = GetBool("mostrarProximosPartidosHome",true);
            MostrarCardsHome            = GetBool("mostrarCardsHome",true);
            MostrarUltimoResultadoHome  = GetBool("mostrarUltimoResultadoHome",true);
            MostrarCampanasHome         = GetBool("mostrarCampanasHome",true);
            MostrarCTAHome              = GetBool("mostrarCTAHome",true);
            MostrarProgresoTemporada    = GetBool("mostrarProgresoTemporada",true);

            // CTA
            CtaTitulo          = GetStrOrNull("ctaTitulo");
            CtaSubtitulo       = GetStrOrNull("ctaSubtitulo");
            CtaBotonTexto      = GetStrOrNull("ctaBotonTexto");
            CtaTituloLogueado  = GetStrOrNull("ctaTituloLogueado");
            CtaSubtituloLogueado = GetStrOrNull("ctaSubtituloLogueado");

            // Hero socio logueado
            HeroBotonPrimarioLogueado   = GetStr("heroBotonPrimarioLogueado","👤 Mi Zona");
            HeroBotonSecundarioLogueado = GetStr("heroBotonSecundarioLogueado","📅 Ver Partidos");
            TextoSaludoLogueado         = GetStrOrNull("textoSaludoLogueado");

            // Dashboard socio
            MostrarAsistenciaPartidos = GetBool("mostrarAsistenciaPartidos",true);
            MostrarMarcadores         = GetBool("mostrarMarcadores",true);
            MostrarTotalAbonados      = GetBool("mostrarTotalAbonados",true);
            MostrarPeñasEstadisticas  = GetBool("mostrarPeñasEstadisticas",true);
            MostrarGraficoTipos       = GetBool("mostrarGraficoTipos",true);
            MostrarTabSolicitudes     = GetBool("mostrarTabSolicitudes",true);
            MostrarTabAccesos         = GetBool("mostrarTabAccesos",true);
            MostrarColumnaPagado      = GetBool("mostrarColumnaPagado",true);
            MostrarColumnaImporte     = GetBool("mostrarColumnaImporte",true);
            MostrarColumnaPeña        = GetBool("mostrarColumnaPeña",true);

            // Solicitudes
            MostrarRenovacion             = GetBool("mostrarRenovacion",true);
            MostrarFotoSolicitud          = GetBool("mostrarFotoSolicitud",true);
            MostrarDireccionSolicitud     = GetBool("mostrarDireccionSolicitud",true);
            MostrarFechaNacimientoSolicitud = GetBool("mostrarFechaNacimientoSolicitud",true);
            MostrarTelefonoSolicitud      = GetBool("mostrarTelefonoSolicitud",true);
            TextoInstruccionesSolicitud   = GetStrOrNull("textoInstruccionesSolicitud");
            MostrarPeñaSolicitud          = GetBool("mostrarPeñaSolicitud",true);
            MostrarRegistroWeb            = GetBool("mostrarRegistroWeb",true);

            // Carnet
            MostrarBarcodeCarnet = GetBool("mostrarBarcodeCarnet",true);
            MostrarFotoCarnet    = GetBool("mostrarFotoCarnet",true);
            TextoCarnetInferior  = GetStrOrNull("textoCarnetInferior");

            // Footer
            FooterDescripcion  = GetStrOrNull("footerDescripcion");
            MostrarEnlacesFooter = GetBool("mostrarEnlacesFooter",true);
            ClubDireccion      = GetStrOrNull("clubDireccion");
            ClubTelefono       = GetStrOrNull("clubTelefono");
            ClubEmail          = GetStrOrNull("clubEmail");
            ClubMapUrl         = GetStrOrNull("clubMapUrl");
            Facebook           = GetStrOrNull("facebook");
            Instagram          = GetStrOrNull("instagram");
            Twitter            = GetStrOrNull("twitter");
            Youtube            = GetStrOrNull("youtube");
            // Takes "webOficial" first and only falls back to a "web" key when that is missing or
            // not a string. Saving writes "webOficial" only.
            WebOficial         = GetStrOrNull("webOficial") ?? GetStrOrNull("web");

            // Metadatos
            MetaTitleSuffix = GetStrOrNull("metaTitleSuffix");
            FaviconUrl      = GetStrOrNull("faviconUrl");
            OgImageUrl      = GetStrOrNull("ogImageUrl");

            // Cookies y bienvenida
            MostrarCookieBanner = GetBool("mostrarCookieBanner",false);
            TextoAvisoCookies   = GetStrOrNull("textoAvisoCookies");
            MensajeBienvenida   = GetStrOrNull("mensajeBienvenida");

            // Mantenimiento
            MantenimientoActivo = GetBool("mantenimientoActivo",false);
            TextoMantenimiento  = GetStrOrNull("textoMantenimiento");

            // Barra anuncio
            MostrarBarraAnuncio    = GetBool("mostrarBarraAnuncio",false);
            BarraAnuncioTexto      = GetStrOrNull("barraAnuncioTexto");
            // A missing bar color gives the same default as the primary color.
            BarraAnuncioColor      = GetStr("barraAnuncioColor","#1a73e8");
            BarraAnuncioEnlace     = GetStrOrNull("barraAnuncioEnlace");
            BarraAnuncioTextoBoton = GetStrOrNull("barraAnuncioTextoBoton");

            // Banner promo
            MostrarBannerPromo    = GetBool("mostrarBannerPromo",false);
            BannerPromoImagenUrl  = GetStrOrNull("bannerPromoImagenUrl");
            BannerPromoTitulo     = GetStrOrNull("bannerPromoTitulo");
            BannerPromoTexto      = GetStrOrNull("bannerPromoTexto");
            BannerPromoBotonTexto = GetStrOrNull("bannerPromoBotonTexto");
            BannerPromoBotonUrl   = GetStrOrNull("bannerPromoBotonUrl");

            // Patrocinadores y tablón
            MostrarPatrocinadoresHome = GetBool("mostrarPatrocinadoresHome",false);
            TituloPatrocinadores      = GetStrOrNull("tituloPatrocinadores");
            MostrarTablon             = GetBool("mostrarTablon",false);
            TituloTablon              = GetStrOrNull("tituloTablon");
            Anuncio1Icono  = GetStrOrNull("anuncio1Icono");  Anuncio1Titulo = GetStrOrNull("anuncio1Titulo");  Anuncio1Texto = GetStrOrNull("anuncio1Texto");
            Anuncio2Icono  = GetStrOrNull("anuncio2Icono");  Anuncio2Titulo = GetStrOrNull("anuncio2Titulo");  Anuncio2Texto = GetStrOrNull("anuncio2Texto");
            Anuncio3Icono  = GetStrOrNull("anuncio3Icono");  Anuncio3Titulo = GetStrOrNull("anuncio3Titulo");  Anuncio3Texto = GetStrOrNull("anuncio3Texto");

            // Vídeo
            MostrarVideoDestacado = GetBool("mostrarVideoDestacado",false);
            VideoUrl              = GetStrOrNull("videoUrl");
            VideoTitulo           = GetStrOrNull("videoTitulo");
            VideoDescripcion      = GetStrOrNull("videoDescripcion");

            // Frase y marquesina
            MostrarFraseClub          = GetBool("mostrarFraseClub",false);
            FraseTexto                = GetStrOrNull("fraseTexto");
            FraseAutor                = GetStrOrNull("fraseAutor");
            MostrarMarquesinaSponsors = GetBool("mostrarMarquesinaSponsors",false);

            // Encuestas
            MostrarEncuestas     = GetBool("mostrarEncuestas",true);
            MostrarEncuestasHome = GetBool("mostrarEncuestasHome",true);
            // Read with GetInt, so a fractional value here aborts the rest of the mapping; it is
            // the last assignment, so everything above has already been applied.
            EncuestasMaxHome     = GetInt("encuestasMaxHome",3);
        }

        // ── BuildThemeConfigDto — conservado para guardar al servidor ──

        public object BuildThemeConfigDto()
        {
            // An anonymous type is serialized from its member names and current values; null
            // strings go out as JSON null, and the integers and booleans go out as JSON numbers
            // and booleans.
            return new
            {
                // Colores
                primaryColor = PrimaryColor, primaryDark = PrimaryDark, primaryLight = PrimaryLight,
                secondaryColor = SecondaryColor, accentColor = AccentColor, dangerColor = DangerColor,
                heroGradient = HeroGradient, navBg = NavBg,
                bgColor = BgColor, bgCardColor = BgCardColor, textColor = TextColor, textSecondaryColor = TextSecondaryColor,
                // Tipografía
                fontFamily = FontFamily, borderRadius = BorderRadius, cardShadow = CardShadow,
                // Hero
                heroTitulo = HeroTitulo, heroSubtitulo = HeroSubtitulo,
                heroBotonPrimario = HeroBotonPrimario, heroBotonSecundario = HeroBotonSecundario,
                footerTexto = FooterTexto, heroBgImage = HeroBgImage,
                mostrarBadgeTemporada = MostrarBadgeTemporada, heroOverlayOpacity = HeroOverlayOpacity,
                // Visibilidad
                mostrarEscuela = MostrarEscuela, mostrarEstadisticas = MostrarEstadisticas,
                mostrarPrecios = MostrarPrecios, mostrarContacto = MostrarContacto,
                mostrarPartidos = MostrarPartidos, mostrarSolicitud = MostrarSolicitud, mostrarCarnet = MostrarCarnet,
                // Widgets HOME
                mostrarCountdownHome = MostrarCountdownHome,
                mostrarEstadisticasHome = MostrarEstadisticasHome,
                mostrarProximosPartidosHome = MostrarProximosPartidosHome,
                mostrarCardsHome = MostrarCardsHome,
                mostrarUltimoResultadoHome = MostrarUltimoResultadoHome,
                mostrarCampanasHome = MostrarCampanasHome,
                mostrarCTAHome = MostrarCTAHome,
                mostrarProgresoTemporada = MostrarProgresoTemporada,
                // CTA
                ctaTitulo = CtaTitulo, ctaSubtitulo = CtaSubtitulo, ctaBotonTexto = CtaBotonTexto,
                ctaTituloLogueado = CtaTituloLogueado, ctaSubtituloLogueado = CtaSubtituloLogueado,
                // Hero socio logueado
                heroBotonPrimarioLogueado = HeroBotonPrimarioLogueado,
                heroBotonSecundarioLogueado = HeroBotonSecundarioLogueado,
                textoSaludoLogueado = TextoSaludoLogueado,
                // Dashboard socio
                mostrarAsistenciaPartidos = MostrarAsistenciaPartidos,
                mostrarMarcadores = MostrarMarcadores,
                mostrarTotalAbonados = MostrarTotalAbonados,
                mostrarPeñasEstadisticas = MostrarPeñasEstadisticas,
                mostrarGraficoTipos = MostrarGraficoTipos,
                mostrarTabSolicitudes = MostrarTabSolicitudes,
                mostrarTabAccesos = MostrarTabAccesos,
                mostrarColumnaPagado = MostrarColumnaPagado,
                mostrarColumnaImporte = MostrarColumnaImporte,
                mostrarColumnaPeña = MostrarColumnaPeña,
                // Solicitudes
                mostrarRenovacion = MostrarRenovacion,
                mostrarFotoSolicitud = MostrarFotoSolicitud,
                mostrarDireccionSolicitud = MostrarDireccionSolicitud,
                mostrarFechaNacimientoSolicitud = MostrarFechaNacimientoSolicitud,
                mostrarTelefonoSolicitud = MostrarTelefonoSolicitud,
                textoInstruccionesSolicitud = TextoInstruccionesSolicitud,
                mostrarPeñaSolicitud = MostrarPeñaSolicitud,
                mostrarRegistroWeb = MostrarRegistroWeb,
                // Carnet
                mostrarBarcodeCarnet = MostrarBarcodeCarnet,
                mostrarFotoCarnet = MostrarFotoCarnet,
                textoCarnetInferior = TextoCarnetInferior,
                // Footer
                footerDescripcion = FooterDescripcion,
                mostrarEnlacesFooter = MostrarEnlacesFooter,
                clubDireccion = ClubDireccion, clubTelefono = ClubTelefono, clubEmail = ClubEmail, clubMapUrl = ClubMapUrl,
                facebook = Facebook, instagram = Instagram, twitter = Twitter, youtube = Youtube, webOficial = WebOficial,
                // Metadatos
                metaTitleSuffix = MetaTitleSuffix, faviconUrl = FaviconUrl, ogImageUrl = OgImageUrl,
                // Cookies y bienvenida
                mostrarCookieBanner = MostrarCookieBanner,
                textoAvisoCookies = TextoAvisoCookies,
                mensajeBienvenida = MensajeBienvenida,
                // Mantenimiento
                mantenimientoActivo = MantenimientoActivo,
                textoMantenimiento = TextoMantenimiento,
                // Barra anuncio
                mostrarBarraAnuncio = MostrarBarraAnuncio,
                barraAnuncioTexto = BarraAnuncioTexto,
                barraAnuncioColor = BarraAnuncioColor,
                barraAnuncioEnlace = BarraAnuncioEnlace,
                barraAnuncioTextoBoton = BarraAnuncioTextoBoton,
                // Banner promo
                mostrarBannerPromo = MostrarBannerPromo,
                bannerPromoImagenUrl = BannerPromoImagenUrl,
                bannerPromoTitulo = BannerPromoTitulo,
                bannerPromoTexto = BannerPromoTexto,
                bannerPromoBotonTexto = BannerPromoBotonTexto,
                bannerPromoBotonUrl = BannerPromoBotonUrl,
                // Patrocinadores y tablón
                mostrarPatrocinadoresHome = MostrarPatrocinadoresHome,
                tituloPatrocinadores = TituloPatrocinadores,
                mostrarTablon = MostrarTablon,
                tituloTablon = TituloTablon,
                anuncio1Icono = Anuncio1Icono, anuncio1Titulo = Anuncio1Titulo, anuncio1Texto = Anuncio1Texto,
                anuncio2Icono = Anuncio2Icono, anuncio2Titulo = Anuncio2Titulo, anuncio2Texto = Anuncio2Texto,
                anuncio3Icono = Anuncio3Icono, anuncio3Titulo = Anuncio3Titulo, anuncio3Texto = Anuncio3Texto,
                // Vídeo
                mostrarVideoDestacado = MostrarVideoDestacado,
                videoUrl = VideoUrl,
                videoTitulo = VideoTitulo,
                videoDescripcion = VideoDescripcion,
                // Frase y marquesina
                mostrarFraseClub = MostrarFraseClub,
                fraseTexto = FraseTexto,
                fraseAutor = FraseAutor,
                mostrarMarquesinaSponsors = MostrarMarquesinaSponsors,
                // Encuestas
                mostrarEncuestas = MostrarEncuestas,
                mostrarEncuestasHome = MostrarEncuestasHome,
                encuestasMaxHome = EncuestasMaxHome
            };
        }
    }
}
