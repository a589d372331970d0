/*
 * Entity Framework Core context for the club database on PostgreSQL, with one DbSet per table the
 * app reads and writes. It is built either from injected options or, through the parameterless
 * constructor used by the EF command-line tools, from a connection string that OnConfiguring loads
 * itself. OnModelCreating first applies every IEntityTypeConfiguration class in this assembly,
 * such as the configuration classes that follow. It then seeds a fixed set of starting rows: a
 * super-administrator user, that user's permissions row, and one default row each for access
 * control and club settings.
 */
using Microsoft.EntityFrameworkCore;
using ClubManager.Models;
using ClubManager.Data.Configurations;
using Npgsql.EntityFrameworkCore.PostgreSQL;
using ClubManager.Helpers;

namespace ClubManager.Data
{
    /// <summary>
    /// Table names follow the DbSet property names below unless a configuration class calls
    /// ToTable. AbonadoGeneralConfiguration does this with a table name that differs from
    /// AbonadosGenerales.
    /// </summary>
    public class ClubDbContext : DbContext
    {
        public DbSet<Abonado> Abonados { get; set; }
        public DbSet<Gestor> Gestores { get; set; }
        public DbSet<Peña> Peñas { get; set; }
        public DbSet<TipoAbono> TiposAbono { get; set; }
        public DbSet<Usuario> Usuarios { get; set; }
        public DbSet<UserPermissions> UserPermissions { get; set; }
        public DbSet<HistorialAccion> HistorialAcciones { get; set; }
        /// <summary>
        /// Configuracion and ConfiguracionControlAcceso each get one seeded row with Id 1. A
        /// freshly migrated database therefore already holds a settings row for both.
        /// </summary>
        public DbSet<Configuracion> Configuracion { get; set; }
        public DbSet<RegistroAccesoPartido> RegistrosAccesoPartido { get; set; }
        public DbSet<Partido> Partidos { get; set; }
        public DbSet<Temporada> Temporadas { get; set; }  
        public DbSet<ConfiguracionControlAcceso> ConfiguracionControlAcceso { get; set; }
        public DbSet<Patrocinador> Patrocinadores { get; set; }
        public DbSet<LonaCampo> LonasCampo { get; set; }
        public DbSet<LonaPatrocinador> LonasPatrocinador { get; set; }
        public DbSet<CartelPartido> CartelesPartido { get; set; }
        public DbSet<CartelPatrocinador> CartelesPatrocinador { get; set; }
        public DbSet<AbonadoGeneral> AbonadosGenerales { get; set; }
        public DbSet<CartelPublicitario> CartelesPublicitario { get; set; }
        public DbSet<Entrada> Entradas { get; set; }
        public DbSet<TipoEntrada> TiposEntrada { get; set; }
        public DbSet<UsuarioConexion> UsuariosConectados { get; set; }
        public DbSet<CategoriaPlantilla> CategoriasPlantilla { get; set; }
        public DbSet<PlantillaTarjetaBD> PlantillasTarjeta { get; set; }
        public DbSet<PlantillaEntradaBD> PlantillasEntradaBD { get; set; }
        public DbSet<ImagenPlantilla> ImagenesPlantilla { get; set; }
        public DbSet<Equipo> Equipos { get; set; }
        public DbSet<EquipoImagen> EquiposImagenes { get; set; }
        public DbSet<DashboardLayout> DashboardLayouts { get; set; }
        public DbSet<PartidoAbonadoMultiAcceso> PartidosAbonadosMultiAcceso { get; set; }
        public DbSet<AlumnoEscuela> AlumnosEscuela { get; set; }
        public DbSet<SolicitudAbonado> SolicitudesAbonado { get; set; }
        // Campañas / encuestas online
        public DbSet<Campana> Campanas { get; set; }
        public DbSet<CampanaOpcion> CampanaOpciones { get; set; }
        public DbSet<CampanaSeleccion> CampanaSelecciones { get; set; }
        // Portal web (autenticación por email y refresh tokens)
        public DbSet<UsuarioWeb> UsuariosWeb { get; set; }
        public DbSet<RefreshTokenWeb> RefreshTokensWeb { get; set; }
        // Sorteos
        public DbSet<Sorteo> Sorteos { get; set; }
        public DbSet<PremioSorteo> PremiosSorteo { get; set; }
        public DbSet<ParticipanteSorteo> ParticipantesSorteo { get; set; }
        public DbSet<GanadorSorteo> GanadoresSorteo { get; set; }
        // Encuestas internas
        public DbSet<Encuesta> Encuestas { get; set; }
        public DbSet<EncuestaPregunta> EncuestaPreguntas { get; set; }
        public DbSet<EncuestaOpcion> EncuestaOpciones { get; set; }
        public DbSet<EncuestaRespuesta> EncuestaRespuestas { get; set; }
        public DbSet<EncuestaRespuestaDetalle> EncuestaRespuestaDetalles { get; set; }
        // Sistema de Bonos
        public DbSet<TipoBono> TiposBono { get; set; }
        public DbSet<Bono> Bonos { get; set; }
        public DbSet<CanjeoBono> CanjesBono { get; set; }
        // Presupuestos
        public DbSet<CategoriaPresupuesto> CategoriasPresupuesto { get; set; }
        public DbSet<Presupuesto> Presupuestos { get; set; }
        public DbSet<PresupuestoLinea> PresupuestoLineas { get; set; }
        public DbSet<PresupuestoMensual> PresupuestoMensuales { get; set; }

        /// <summary>
        /// Used when options come from outside. Those options are already configured, so
        /// OnConfiguring returns without changing them.
        /// </summary>
        public ClubDbContext(DbContextOptions<ClubDbContext> options) : base(options) { }

        // Constructor sin parámetros para EF Tools (dotnet ef migrations add / database update)
        public ClubDbContext() { }

        /// <summary>
        /// Runs whenever a context is created, but only supplies a connection when none was given,
        /// which is the case for the parameterless constructor.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            if (optionsBuilder.IsConfigured)
                return;

            // La cadena de conexión se resuelve con ConnectionFileHelper, igual que en el resto de la app.
            var cs = ClubManager.Helpers.ConnectionFileHelper.LoadConnectionString();
            // A missing or blank connection string stops here with an explicit error before any
            // provider is configured.
            if (string.IsNullOrWhiteSpace(cs))
                throw new InvalidOperationException("No se encontró la cadena de conexión de PostgreSQL.");
            optionsBuilder.UseNpgsql(cs);
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Aplicar todas las configuraciones del ensamblado automáticamente
            modelBuilder.ApplyConfigurationsFromAssembly(typeof(ClubDbContext).Assembly);

            // Seeding runs after the assembly configurations, so the seeded rows are added to a
            // model that already carries the keys and relationships those classes define.
            SeedData(modelBuilder);
        }

        /// <summary>
        /// HasData rows need explicit primary keys and are recorded in migrations, so every value
        /// here is constant, including the fixed UTC timestamps. Changing any of them makes the
        /// next migration emit an update for that row.
        /// </summary>
        private void SeedData(ModelBuilder modelBuilder)
        {
            // Usuario administrador por defecto "admin"
            // Hash PBKDF2 formato: pbkdf2$iter$saltB64$hashB64
            modelBuilder.Entity<Usuario>().HasData(
                new Usuario
                {
                    Id = 1,
                    NombreUsuario = "admin",
                    PasswordHash = "pbkdf2$350000$fhoRRfcbeAaKcDQ/T+ta/g==$lYUSv4QqV1J3LVoTpVc9Q4v+0cAR9fEG0yXJee2wWB0=",
                    NombreCompleto = "SuperAdministrador",
                    Email = "admin@sportsdesk.example",
                    Rol = "SuperAdministrador",
                    Activo = true,
                    FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc)
                }
            );

            // Configuración de control de acceso por defecto
            modelBuilder.Entity<ConfiguracionControlAcceso>().HasData(
                new ConfiguracionControlAcceso
                {
                    Id = 1,
                    MaxIntentosPorMinuto = 3,
                    TiempoEsperaSegundos = 3,
                    ReproducirSonidos = true,
                    TiempoPantallaResultado = 3,
                    ModoPantallaCompleta = true,
                    MostrarEstadisticas = true,
                    GuardarRegistroAutomatico = true,
                    ExportarRegistroAlFinalizar = false,
                    CarpetaRegistros = "",
                    MonitoreoContinuoNfc = true,
                    IntervaloLecturaNfc = 500,
                    PermitirAccesoSinNfc = true,
                    ValidarFechaAbono = true,
                    RegistrarSalidas = false,
                    PermitirSoloUnAccesoPorPartido = true,
                    FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc),
                    FechaModificacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc)
                }
            );

            // Permisos del administrador por defecto: todos los permisos activados
            var permisosAdmin = new UserPermissions
            {
                Id = 1,
                UsuarioId = 1
            };
            // Reflection grants every permission: each public property whose type is exactly bool
            // and that has a setter is set to true. A boolean flag later added to UserPermissions
            // is therefore also granted here without editing this method. Properties typed bool?
            // fail the exact type check and stay unset. Id and UsuarioId are untouched because
            // they are not bool.
            foreach (var propiedad in typeof(UserPermissions).GetProperties())
            {
                if (propiedad.PropertyType == typeof(bool) && propiedad.CanWrite)
                    propiedad.SetValue(permisosAdmin, true);
            }
            // UsuarioId 1 matches the Id of the user seeded above.
            modelBuilder.Entity<UserPermissions>().HasData(permisosAdmin);

            // Configuración del club por defecto
            modelBuilder.Entity<Configuracion>().HasData(
                new Configuracion
                {
                    Id = 1,
                    NombreClub = "Mi Club Deportivo",
                    DireccionClub = "",
                    TelefonoClub = "",
                    EmailClub = "",
                    WebClub = "",
                    LogoClub = "",
                    RutaEscudo = "",
                    AutoBackup = true,
                    ConfirmarEliminaciones = true,
                    MostrarAyudas = true,
                    NumeracionAutomatica = true,
                    FormatoNumeroSocio = "###000",
                    Version = "1.0",
                    FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc),
                    FechaModificacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc)
                }
            );
        }
    }
}
