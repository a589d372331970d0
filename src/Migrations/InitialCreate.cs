/*
 * Builds the whole club database schema in PostgreSQL from nothing, and can remove it again. Up
 * creates 37 tables, each keyed by an identity Id, and creates every table before any table whose
 * foreign keys point at it. It then seeds four single rows: club settings, access-control
 * settings, an administrator user and that user's permission flags. Last, it creates the indexes.
 * Down drops the same 37 tables in reverse dependency order. Deletes are governed by the rule
 * chosen per key here (Cascade, SetNull, Restrict or the default NoAction), and many tables hang
 * off Temporadas through TemporadaId.
 */
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260315001154_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // CartelesPartido has no foreign keys of its own, and CartelesPatrocinador later
            // points at it. Its required TemporadaId is a plain integer with no foreign key, so
            // the database doesn't check it against Temporadas and doesn't remove these rows when
            // a season is deleted. Table and column names keep their mixed case, so raw SQL must
            // double-quote them, as "CartelesPartido", because PostgreSQL folds unquoted names to
            // lowercase. PrecioEntrada is numeric(6,2) and holds at most 9999.99. CostoProduccion
            // is numeric(10,2) and holds up to 99999999.99.
            migrationBuilder.CreateTable(
                name: "CartelesPartido",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EquipoLocal = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    EquipoVisitante = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    FechaPartido = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Competicion = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Jornada = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Estadio = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    PersonaContacto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RutaFoto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaImagenLocal = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaImagenVisitante = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaCartelGenerado = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    InformacionAdicional = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    PrecioEntrada = table.Column<decimal>(type: "numeric(6,2)", nullable: true),
                    CostoProduccion = table.Column<decimal>(type: "numeric(10,2)", nullable: true),
                    CartelGenerado = table.Column<bool>(type: "boolean", nullable: false),
                    Publicado = table.Column<bool>(type: "boolean", nullable: false),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    // Id was declared with IdentityByDefaultColumn, which Npgsql emits as
                    // GENERATED BY DEFAULT AS IDENTITY. PostgreSQL fills Id when an insert leaves
                    // it out, but still accepts an explicit value, which is what lets the
                    // InsertData calls further down write Id 1. Every table in this migration uses
                    // this same key shape. For the fixed-point money columns, PostgreSQL rounds
                    // extra decimals to the declared scale, so 12.345 in a numeric(6,2) column is
                    // stored as 12.35. A value with more integer digits than allowed fails with an
                    // overflow error.
                    table.PrimaryKey("PK_CartelesPartido", x => x.Id);
                });

            // CategoriasPlantilla is the principal for both template tables, and both reference it
            // with Restrict. Activa is the only column in this migration with a database default
            // (true). A raw SQL insert that leaves out Activa gets true. Leaving out any other NOT
            // NULL boolean in these tables makes the insert fail, because none of them has a
            // default.
            migrationBuilder.CreateTable(
                name: "CategoriasPlantilla",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Activa = table.Column<bool>(type: "boolean", nullable: false, defaultValue: true),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Nombre is character varying(100), and PostgreSQL counts that limit in
                    // characters, not bytes. A 101-character name makes the insert or update fail
                    // with an error, unless the extra characters are all spaces, which are
                    // trimmed. Columns typed text elsewhere in this migration have no length
                    // limit.
                    table.PrimaryKey("PK_CategoriasPlantilla", x => x.Id);
                });

            // The seed below starts this settings table with one row, Id 1. Every string column is
            // unbounded text and NOT NULL, so the seed fills unused settings with empty strings
            // instead of null. OpcionesImpresion is jsonb: PostgreSQL parses the value on write,
            // rejects malformed JSON, and doesn't keep the original key order or whitespace.
            // TemporadaId is nullable and has no foreign key, so it may be null or hold an id that
            // matches no season.
            migrationBuilder.CreateTable(
                name: "Configuracion",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    NombreClub = table.Column<string>(type: "text", nullable: false),
                    DireccionClub = table.Column<string>(type: "text", nullable: false),
                    TelefonoClub = table.Column<string>(type: "text", nullable: false),
                    EmailClub = table.Column<string>(type: "text", nullable: false),
                    WebClub = table.Column<string>(type: "text", nullable: false),
                    LogoClub = table.Column<string>(type: "text", nullable: false),
                    RutaEscudo = table.Column<string>(type: "text", nullable: false),
                    AutoBackup = table.Column<bool>(type: "boolean", nullable: false),
                    ConfirmarEliminaciones = table.Column<bool>(type: "boolean", nullable: false),
                    MostrarAyudas = table.Column<bool>(type: "boolean", nullable: false),
                    NumeracionAutomatica = table.Column<bool>(type: "boolean", nullable: false),
                    FormatoNumeroSocio = table.Column<string>(type: "text", nullable: false),
                    Version = table.Column<string>(type: "text", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: true),
                    OpcionesImpresion = table.Column<string>(type: "jsonb", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaModificacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The timestamp with time zone columns store an absolute instant and convert
                    // it to the session time zone on output. The seed rows further down write
                    // DateTime values of DateTimeKind.Utc into them.
                    table.PrimaryKey("PK_Configuracion", x => x.Id);
                });

            // Holds the access-control settings as a row that the seed below creates with Id 1.
            // PinAccesoHash is the only nullable column and starts null. Every integer and boolean
            // setting is NOT NULL with no database default, so any insert has to supply each one.
            migrationBuilder.CreateTable(
                name: "ConfiguracionControlAcceso",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    MaxIntentosPorMinuto = table.Column<int>(type: "integer", nullable: false),
                    TiempoEsperaSegundos = table.Column<int>(type: "integer", nullable: false),
                    ReproducirSonidos = table.Column<bool>(type: "boolean", nullable: false),
                    TiempoPantallaResultado = table.Column<int>(type: "integer", nullable: false),
                    ModoPantallaCompleta = table.Column<bool>(type: "boolean", nullable: false),
                    MostrarEstadisticas = table.Column<bool>(type: "boolean", nullable: false),
                    GuardarRegistroAutomatico = table.Column<bool>(type: "boolean", nullable: false),
                    ExportarRegistroAlFinalizar = table.Column<bool>(type: "boolean", nullable: false),
                    CarpetaRegistros = table.Column<string>(type: "text", nullable: false),
                    MonitoreoContinuoNfc = table.Column<bool>(type: "boolean", nullable: false),
                    IntervaloLecturaNfc = table.Column<int>(type: "integer", nullable: false),
                    PermitirAccesoSinNfc = table.Column<bool>(type: "boolean", nullable: false),
                    ValidarFechaAbono = table.Column<bool>(type: "boolean", nullable: false),
                    RegistrarSalidas = table.Column<bool>(type: "boolean", nullable: false),
                    PermitirSoloUnAccesoPorPartido = table.Column<bool>(type: "boolean", nullable: false),
                    PinAccesoHash = table.Column<string>(type: "text", nullable: true),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaModificacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The integer settings, such as MaxIntentosPorMinuto, TiempoEsperaSegundos and
                    // IntervaloLecturaNfc, are plain 32-bit integer columns with no CHECK
                    // constraint. The database accepts zero or negative values for them, so any
                    // range rule has to be applied before saving.
                    table.PrimaryKey("PK_ConfiguracionControlAcceso", x => x.Id);
                });

            // CartelesPatrocinador and LonasPatrocinador both reference this table with Cascade,
            // so deleting a row here also deletes its poster links and its banner assignments.
            // MontoPatrocinio is required and numeric(10,2). TipoPatrocinador is an integer with
            // no database check on its values. TemporadaId has no foreign key, so deleting a
            // season leaves these rows alone, even though it removes placement rows that point at
            // them.
            migrationBuilder.CreateTable(
                name: "Patrocinadores",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    PersonaContacto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RutaFoto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaLogo = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    SitioWeb = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    TipoPatrocinador = table.Column<int>(type: "integer", nullable: false),
                    MontoPatrocinio = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    FechaInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaFin = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    FechaPago = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // FechaInicio is required, while FechaFin and FechaPago are nullable. Nothing
                    // here checks that FechaFin comes after FechaInicio, or that FechaPago is set
                    // only when EstaPagado is true.
                    table.PrimaryKey("PK_Patrocinadores", x => x.Id);
                });

            // Thirteen tables reference Temporadas through a TemporadaId foreign key. All of them
            // use Cascade except AlumnosEscuela, which uses Restrict. Deleting a season therefore
            // removes its rows in Abonados, Partidos, Campanas and the rest, but the whole delete
            // is refused while any AlumnosEscuela row still belongs to that season. Tables whose
            // TemporadaId has no foreign key (CartelesPartido, Patrocinadores, Configuracion) are
            // not touched.
            migrationBuilder.CreateTable(
                name: "Temporadas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    FechaInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaFin = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    EsActiva = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // EsActiva is a plain boolean, and nothing here limits how many seasons have
                    // it set. The database also doesn't check that FechaFin follows FechaInicio,
                    // or that two seasons' date ranges don't overlap.
                    table.PrimaryKey("PK_Temporadas", x => x.Id);
                });

            // DashboardLayouts, HistorialAcciones and UserPermissions all reference Usuarios with
            // Cascade. Deleting a user therefore also deletes that user's layouts, action log and
            // permission row. Rol is a free string of up to 20 characters rather than a
            // constrained code, so the database accepts any value that fits. UltimoAcceso is
            // nullable, and the seeded row starts with it null.
            migrationBuilder.CreateTable(
                name: "Usuarios",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    NombreUsuario = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    PasswordHash = table.Column<string>(type: "text", nullable: false),
                    Rol = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    NombreCompleto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    UltimoAcceso = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    // PasswordHash is unbounded text, so the stored hash string may have any
                    // length or format. The seed row below writes it as a single string.
                    table.PrimaryKey("PK_Usuarios", x => x.Id);
                });

            // Rows here have no foreign keys at all. EquipoId is free text, not a reference to
            // Equipos (whose Id is an integer), so the database never ties these rows to another
            // table, and Down can drop the table at any point. FechaFin is nullable next to the
            // Activa flag, and nothing links the two. A row may be inactive with no end time, or
            // active with one.
            migrationBuilder.CreateTable(
                name: "UsuariosConectados",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EquipoId = table.Column<string>(type: "text", nullable: false),
                    FechaInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaFin = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Activa = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UsuariosConectados", x => x.Id);
                });

            // This account table has no key in either direction to Usuarios. RefreshTokensWeb
            // references it with Cascade, so deleting a row here deletes all of that account's
            // refresh tokens. PasswordHash is capped at 500 characters here, unlike the unbounded
            // text hash in Usuarios. TokenConfirmacion, TokenRecuperacion and FechaExpiracionToken
            // are all nullable, so an account with no pending token stores null in all three.
            migrationBuilder.CreateTable(
                name: "UsuariosWeb",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Email = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: false),
                    PasswordHash = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Apellidos = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    DNI = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    FechaRegistro = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    EmailConfirmado = table.Column<bool>(type: "boolean", nullable: false),
                    TokenConfirmacion = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    TokenRecuperacion = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    FechaExpiracionToken = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    UltimoAcceso = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    // DNI is required here (NOT NULL, up to 20 characters), whereas Abonados,
                    // AlumnosEscuela and SolicitudesAbonado all allow a null DNI. Email is
                    // required and allows up to 150 characters, longer than the 100 used for Email
                    // in most other tables.
                    table.PrimaryKey("PK_UsuariosWeb", x => x.Id);
                });

            // PlantillasEntrada is the first table in Up with a foreign key, which is why it is
            // created only after CategoriasPlantilla. AnchoCm and AltoCm are double precision
            // (binary floating point), not numeric, so a stored size can carry a tiny rounding
            // difference from the decimal value entered. JsonDiseno is required text rather than
            // jsonb, so the design string is stored exactly as given and isn't checked for valid
            // JSON.
            migrationBuilder.CreateTable(
                name: "PlantillasEntrada",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CategoriaPlantillaId = table.Column<int>(type: "integer", nullable: false),
                    AnchoCm = table.Column<double>(type: "double precision", nullable: false),
                    AltoCm = table.Column<double>(type: "double precision", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    EsPredeterminada = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaModificacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    JsonDiseno = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlantillasEntrada", x => x.Id);
                    // With Restrict, PostgreSQL refuses at once to delete a CategoriasPlantilla
                    // row while any PlantillasEntrada row points at it. To remove a category,
                    // first move its templates to another category or delete them.
                    table.ForeignKey(
                        name: "FK_PlantillasEntrada_CategoriasPlantilla_CategoriaPlantillaId",
                        column: x => x.CategoriaPlantillaId,
                        principalTable: "CategoriasPlantilla",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Has the same shape as PlantillasEntrada, except that the size columns are AnchoPx
            // and AltoPx, also stored as double precision. ImagenesPlantilla and TiposEntrada can
            // both reference the entrada templates, but only ImagenesPlantilla references this
            // table.
            migrationBuilder.CreateTable(
                name: "PlantillasTarjeta",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CategoriaPlantillaId = table.Column<int>(type: "integer", nullable: false),
                    AnchoPx = table.Column<double>(type: "double precision", nullable: false),
                    AltoPx = table.Column<double>(type: "double precision", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    EsPredeterminada = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaModificacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    JsonDiseno = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PlantillasTarjeta", x => x.Id);
                    // The same Restrict rule as for entrada templates. A category can be deleted
                    // only when neither PlantillasEntrada nor PlantillasTarjeta has a row pointing
                    // at it.
                    table.ForeignKey(
                        name: "FK_PlantillasTarjeta_CategoriasPlantilla_CategoriaPlantillaId",
                        column: x => x.CategoriaPlantillaId,
                        principalTable: "CategoriasPlantilla",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // Each row belongs to one season through the required TemporadaId. Foto is bytea, so
            // the image bytes live inside the row rather than being referenced by path. Estado is
            // an integer with no check on its values. CodigoBarras is nullable and carries no
            // uniqueness rule, unlike Abonados.CodigoBarras.
            migrationBuilder.CreateTable(
                name: "AlumnosEscuela",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Apellidos = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    NumeroAlumno = table.Column<int>(type: "integer", nullable: false),
                    FechaNacimiento = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    DNI = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Categoria = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    NombreTutor = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    TelefonoTutor = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    EmailTutor = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Profesor = table.Column<string>(type: "character varying(150)", maxLength: 150, nullable: true),
                    Foto = table.Column<byte[]>(type: "bytea", nullable: true),
                    CodigoBarras = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Impreso = table.Column<bool>(type: "boolean", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AlumnosEscuela", x => x.Id);
                    // Restrict, unlike the Cascade used by every other TemporadaId key in this
                    // migration. A season that still has alumnos can't be deleted until those rows
                    // are deleted or given another TemporadaId. RegistrosAccesoPartido also
                    // references this table with NoAction, so an alumno who has access records
                    // can't be deleted either while those records exist.
                    table.ForeignKey(
                        name: "FK_AlumnosEscuela_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                });

            // CampanaOpciones and CampanaSelecciones both cascade from this table, so deleting a
            // campaign removes its options and every selection made for it. Precio is required and
            // numeric(10,2). Orden is a plain integer with no uniqueness, so two campaigns in one
            // season may share a position. VisibleEnWeb and Activa are independent flags.
            migrationBuilder.CreateTable(
                name: "Campanas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    TipoVariante = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Precio = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    Activa = table.Column<bool>(type: "boolean", nullable: false),
                    VisibleEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Campanas", x => x.Id);
                    // Cascade: deleting a season removes its campaigns, which in turn removes
                    // their CampanaOpciones and CampanaSelecciones rows through those tables' own
                    // cascades.
                    table.ForeignKey(
                        name: "FK_Campanas_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row links one CartelesPartido row to one Patrocinadores row and also carries
            // its own season key. All three foreign keys cascade, so the link disappears when its
            // poster, its sponsor or its season is deleted. Tamaño is double precision.
            // CostoAparicion is nullable numeric(8,2), so the largest cost it can hold is
            // 999999.99.
            migrationBuilder.CreateTable(
                name: "CartelesPatrocinador",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CartelPartidoId = table.Column<int>(type: "integer", nullable: false),
                    PatrocinadorId = table.Column<int>(type: "integer", nullable: false),
                    Posicion = table.Column<int>(type: "integer", nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    Tamaño = table.Column<double>(type: "double precision", nullable: false),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    PersonaContacto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RutaFoto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    CostoAparicion = table.Column<decimal>(type: "numeric(8,2)", nullable: true),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    FechaPago = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CartelesPatrocinador", x => x.Id);
                    // Deleting a CartelesPartido row removes all of its sponsor links. Deleting
                    // links here never touches the CartelesPartido row itself.
                    table.ForeignKey(
                        name: "FK_CartelesPatrocinador_CartelesPartido_CartelPartidoId",
                        column: x => x.CartelPartidoId,
                        principalTable: "CartelesPartido",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a Patrocinadores row removes every poster link for that sponsor.
                    // Together with the cascade on LonasPatrocinador, one sponsor delete clears
                    // both kinds of placement.
                    table.ForeignKey(
                        name: "FK_CartelesPatrocinador_Patrocinadores_PatrocinadorId",
                        column: x => x.PatrocinadorId,
                        principalTable: "Patrocinadores",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // This third cascade path means a season delete removes these links even
                    // though it removes neither the linked CartelesPartido row nor the linked
                    // Patrocinadores row. Both of those tables hold TemporadaId without a foreign
                    // key.
                    table.ForeignKey(
                        name: "FK_CartelesPatrocinador_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // No other table references CartelesPublicitario. MontoAnual is required and
            // numeric(10,2). DNI_CIF is nullable but covered by a unique index (created further
            // down) that doesn't include TemporadaId. TipoColaborador is an integer with no
            // database check on its values. FechaUltimaModificacion is nullable and isn't
            // maintained by the database.
            migrationBuilder.CreateTable(
                name: "CartelesPublicitario",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    PersonaContacto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RutaFoto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaLogo = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    SitioWeb = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    MontoAnual = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    FechaPago = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    TipoColaborador = table.Column<int>(type: "integer", nullable: false),
                    DNI_CIF = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RazonSocial = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaUltimaModificacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CartelesPublicitario", x => x.Id);
                    // Cascade: deleting a season removes its rows here. Because no table
                    // references CartelesPublicitario, no further rows are affected.
                    table.ForeignKey(
                        name: "FK_CartelesPublicitario_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // EquiposImagenes cascades from this table. Partidos stores team names and the
            // IdEquipoLocal and IdEquipoVisitante integers with no foreign key to Equipos, so
            // deleting or renaming a team doesn't change any Partidos row. EsEquipoPropio is a
            // plain boolean, and nothing limits how many teams in a season have it set.
            migrationBuilder.CreateTable(
                name: "Equipos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Ciudad = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Estadio = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Presidente = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Entrenador = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Fundacion = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Web = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaEscudo = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    RutaFoto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    EsEquipoPropio = table.Column<bool>(type: "boolean", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Equipos", x => x.Id);
                    // Cascade: deleting a season removes its teams and, through the
                    // EquiposImagenes cascade, their images.
                    table.ForeignKey(
                        name: "FK_Equipos_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Abonados and AbonadoGenerals reference this table through a nullable GestorId with
            // SetNull. Deleting a gestor keeps those rows and only clears their GestorId. Nombre
            // is required, and the contact columns are optional.
            migrationBuilder.CreateTable(
                name: "Gestores",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Gestores", x => x.Id);
                    // When a season is deleted, its gestores go too. Abonados of the same season
                    // are removed by their own cascade. Any abonado of another season that pointed
                    // at one of these gestores has its GestorId set to null.
                    table.ForeignKey(
                        name: "FK_Gestores_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Ancho and Alto are double precision, and the schema records no unit for them.
            // PrecioPorMes is required and numeric(10,2). Ubicacion and Estado are integers with
            // no database check. LonasPatrocinador cascades from this table, so deleting a banner
            // removes its sponsor assignments. FechaUltimaInspeccion and FechaPago are nullable.
            migrationBuilder.CreateTable(
                name: "LonasCampo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    PersonaContacto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    RutaFoto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Ubicacion = table.Column<int>(type: "integer", nullable: false),
                    Ancho = table.Column<double>(type: "double precision", nullable: false),
                    Alto = table.Column<double>(type: "double precision", nullable: false),
                    PrecioPorMes = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    FechaPago = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaUltimaInspeccion = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LonasCampo", x => x.Id);
                    // Cascade: a season delete removes its banners and, through the
                    // LonasPatrocinador cascade, every sponsor assignment on them.
                    table.ForeignKey(
                        name: "FK_LonasCampo_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Team names and ids are copied into NombreLocal/IdEquipoLocal and
            // NombreVisitante/IdEquipoVisitante with no foreign key to Equipos, so the database
            // keeps these values exactly as written. MarcadorLocal and MarcadorVisitante are
            // nullable, so a match with no score stores null rather than 0. TiposEntrada,
            // PartidosAbonadosMultiAcceso and RegistrosAccesoPartido all cascade from this table.
            // The remaining flags and AforoTotal are required columns.
            migrationBuilder.CreateTable(
                name: "Partidos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    Jornada = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Competicion = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    FechaHoraInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    DuracionEstimada = table.Column<int>(type: "integer", nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    Estadio = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Ciudad = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    NombreLocal = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    IdEquipoLocal = table.Column<int>(type: "integer", nullable: false),
                    NombreVisitante = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    IdEquipoVisitante = table.Column<int>(type: "integer", nullable: false),
                    MarcadorLocal = table.Column<int>(type: "integer", nullable: true),
                    MarcadorVisitante = table.Column<int>(type: "integer", nullable: true),
                    RegistroSocios = table.Column<bool>(type: "boolean", nullable: false),
                    ControlDobleEntrada = table.Column<bool>(type: "boolean", nullable: false),
                    RegistroAccesosEnBD = table.Column<bool>(type: "boolean", nullable: false),
                    EntrenadorLocal = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    EntrenadorVisitante = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    AforoTotal = table.Column<int>(type: "integer", nullable: false),
                    FechaInicioVenta = table.Column<DateTime>(type: "timestamp with time zone", maxLength: 100, nullable: true),
                    FechaFinVenta = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    HoraAperturaPuertas = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    HoraCierrePuertas = table.Column<DateTime>(type: "timestamp with time zone", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Partidos", x => x.Id);
                    // Cascade: deleting a season deletes its matches. From each match, the deletes
                    // reach its ticket types, the tickets of those types, its multi-access
                    // assignments and its access records.
                    table.ForeignKey(
                        name: "FK_Partidos_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The smallest table with a season key, holding only Nombre and TemporadaId. Abonados
            // references it through a nullable PeñaId with SetNull, so deleting a peña leaves its
            // members with PeñaId null. Because the name uses ñ and capitals, raw SQL must
            // double-quote it as "Peñas".
            migrationBuilder.CreateTable(
                name: "Peñas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Peñas", x => x.Id);
                    // Cascade: deleting a season removes its peñas. Abonados in the same season
                    // are removed by their own TemporadaId cascade.
                    table.ForeignKey(
                        name: "FK_Peñas_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Every row needs a Token of up to 50 characters, plus Nombre and Apellidos.
            // AbonadoAnteriorId and AbonadoCreadoId are nullable integers with no foreign key, so
            // they can still hold ids of Abonados rows that no longer exist. CampanasSeleccionJson
            // is varchar(2000) rather than jsonb, so its content is stored as plain text and never
            // validated. Foto is bytea like the other photo columns. Tipo and Estado are integers
            // with no database check.
            migrationBuilder.CreateTable(
                name: "SolicitudesAbonado",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Token = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Tipo = table.Column<int>(type: "integer", nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Apellidos = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    DNI = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    FechaNacimiento = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    CampanasSeleccionJson = table.Column<string>(type: "character varying(2000)", maxLength: 2000, nullable: true),
                    TallaCamiseta = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    TipoAbonoSolicitado = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    PeñaSolicitada = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Foto = table.Column<byte[]>(type: "bytea", nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    AbonadoAnteriorId = table.Column<int>(type: "integer", nullable: true),
                    IpOrigen = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    FechaSolicitud = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaResolucion = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    MotivoRechazo = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    AbonadoCreadoId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SolicitudesAbonado", x => x.Id);
                    // Cascade: deleting a season removes its requests. The request rows don't
                    // reference Abonados, so deleting abonados never removes them.
                    table.ForeignKey(
                        name: "FK_SolicitudesAbonado_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Abonados and AbonadoGenerals point at this table with SetNull. Precio is required
            // and numeric(10,2). PorcentajeDescuentoRenovacion is numeric(5,2), so it holds at
            // most 999.99: 100.00 fits, and 12.345 is stored as 12.35. PrecioRenovacion is also
            // nullable. TipoDescuentoRenovacion is required, so a row with no discount still needs
            // a non-null string there.
            migrationBuilder.CreateTable(
                name: "TiposAbono",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Precio = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    VisibleEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    TieneDescuentoRenovacion = table.Column<bool>(type: "boolean", nullable: false),
                    PrecioRenovacion = table.Column<decimal>(type: "numeric(10,2)", nullable: true),
                    TipoDescuentoRenovacion = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    PorcentajeDescuentoRenovacion = table.Column<decimal>(type: "numeric(5,2)", nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TiposAbono", x => x.Id);
                    // Cascade: deleting a season removes its types. An abonado of another season
                    // that still points at a removed type gets TipoAbonoId set to null.
                    table.ForeignKey(
                        name: "FK_TiposAbono_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each row stores a layout as text in JsonLayout, which isn't checked as JSON, and is
            // tied to a user by UsuarioId with Cascade. The index on UsuarioId is not unique, so
            // the database allows several layouts for the same user.
            migrationBuilder.CreateTable(
                name: "DashboardLayouts",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UsuarioId = table.Column<int>(type: "integer", nullable: false),
                    JsonLayout = table.Column<string>(type: "text", nullable: false),
                    FechaModificacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DashboardLayouts", x => x.Id);
                    // Cascade: deleting a Usuarios row deletes its layouts.
                    table.ForeignKey(
                        name: "FK_DashboardLayouts_Usuarios_UsuarioId",
                        column: x => x.UsuarioId,
                        principalTable: "Usuarios",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Entidad and EntidadId name the affected record as a string and an integer with no
            // foreign key, so they stay as written after that record is gone. Accion is limited to
            // 300 characters and Detalles to 2000; a longer value makes the insert fail rather
            // than being cut. Resultado and TipoAccion are required free strings.
            migrationBuilder.CreateTable(
                name: "HistorialAcciones",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UsuarioId = table.Column<int>(type: "integer", nullable: false),
                    Accion = table.Column<string>(type: "character varying(300)", maxLength: 300, nullable: false),
                    TipoAccion = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    FechaHora = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Resultado = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    Detalles = table.Column<string>(type: "character varying(2000)", maxLength: 2000, nullable: true),
                    Entidad = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    EntidadId = table.Column<int>(type: "integer", nullable: true),
                    NombreMaquina = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_HistorialAcciones", x => x.Id);
                    // Cascade from Usuarios: deleting a user removes every log row with that
                    // UsuarioId, so the log doesn't outlive the user it belongs to.
                    table.ForeignKey(
                        name: "FK_HistorialAcciones_Usuarios_UsuarioId",
                        column: x => x.UsuarioId,
                        principalTable: "Usuarios",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Holds 61 boolean permission columns plus UsuarioId. All of them are NOT NULL with no
            // default, so an insert must set every flag. A new permission needs a new column in a
            // later migration. The unique index on UsuarioId, created near the end of Up, allows
            // at most one permissions row per user.
            migrationBuilder.CreateTable(
                name: "UserPermissions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UsuarioId = table.Column<int>(type: "integer", nullable: false),
                    CanAccessDashboard = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessDashboardWidgets = table.Column<bool>(type: "boolean", nullable: false),
                    CanConfigureDashboardWidgets = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessAbonados = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessAbonadosGenerales = table.Column<bool>(type: "boolean", nullable: false),
                    CanManageAbonadosGenerales = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessTiposAbono = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessGestores = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessPeñas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessUsuarios = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessHistorial = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessConfiguracion = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessConfiguracionImpresion = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessTemplates = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessPlantillas = table.Column<bool>(type: "boolean", nullable: false),
                    CanManagePlantillas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessPartidos = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessTemporadas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessEscuelas = table.Column<bool>(type: "boolean", nullable: false),
                    CanManageEscuelas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessPeticionesWeb = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessCampanas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessEquipos = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessPatrocinadores = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessCartelPublicitario = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessLonasCampo = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessCartelPartidos = table.Column<bool>(type: "boolean", nullable: false),
                    CanCreateAbonados = table.Column<bool>(type: "boolean", nullable: false),
                    CanEditAbonados = table.Column<bool>(type: "boolean", nullable: false),
                    CanDeleteAbonados = table.Column<bool>(type: "boolean", nullable: false),
                    CanExportData = table.Column<bool>(type: "boolean", nullable: false),
                    CanImportData = table.Column<bool>(type: "boolean", nullable: false),
                    CanEdit = table.Column<bool>(type: "boolean", nullable: false),
                    CanDelete = table.Column<bool>(type: "boolean", nullable: false),
                    CanExport = table.Column<bool>(type: "boolean", nullable: false),
                    CanPrint = table.Column<bool>(type: "boolean", nullable: false),
                    CanManageSeasons = table.Column<bool>(type: "boolean", nullable: false),
                    CanChangeLicense = table.Column<bool>(type: "boolean", nullable: false),
                    CanCreateBackups = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessBackupRestore = table.Column<bool>(type: "boolean", nullable: false),
                    CanRestoreBackups = table.Column<bool>(type: "boolean", nullable: false),
                    CanDeleteBackups = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessReportes = table.Column<bool>(type: "boolean", nullable: false),
                    CanGenerateReportes = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessEstadisticas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessEstadisticasAvanzadas = table.Column<bool>(type: "boolean", nullable: false),
                    CanViewEstadisticasAvanzadas = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessControlAcceso = table.Column<bool>(type: "boolean", nullable: false),
                    CanOperateControlAcceso = table.Column<bool>(type: "boolean", nullable: false),
                    CanConfigureControlAcceso = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessControlAccesoAvanzado = table.Column<bool>(type: "boolean", nullable: false),
                    CanConfigureControlAccesoAvanzado = table.Column<bool>(type: "boolean", nullable: false),
                    CanViewRegistrosAcceso = table.Column<bool>(type: "boolean", nullable: false),
                    CanExportRegistrosAcceso = table.Column<bool>(type: "boolean", nullable: false),
                    CanManagePartidos = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessSoporte = table.Column<bool>(type: "boolean", nullable: false),
                    CanRequestSoporte = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessNotificaciones = table.Column<bool>(type: "boolean", nullable: false),
                    CanManageNotificaciones = table.Column<bool>(type: "boolean", nullable: false),
                    CanAccessIntegraciones = table.Column<bool>(type: "boolean", nullable: false),
                    CanManageIntegraciones = table.Column<bool>(type: "boolean", nullable: false),
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_UserPermissions", x => x.Id);
                    // Cascade: deleting a Usuarios row also deletes its permission row, keeping
                    // the one-to-one pair together.
                    table.ForeignKey(
                        name: "FK_UserPermissions_Usuarios_UsuarioId",
                        column: x => x.UsuarioId,
                        principalTable: "Usuarios",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Token allows up to 500 characters, and FechaExpiracion is required. Revocado is a
            // plain boolean, so a row stays in the table until it is deleted. The index on
            // UsuarioWebId is not unique, so one account can hold many token rows at once.
            migrationBuilder.CreateTable(
                name: "RefreshTokensWeb",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    UsuarioWebId = table.Column<int>(type: "integer", nullable: false),
                    Token = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    FechaExpiracion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Revocado = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RefreshTokensWeb", x => x.Id);
                    // Cascade: deleting a UsuariosWeb row removes all of its tokens.
                    table.ForeignKey(
                        name: "FK_RefreshTokensWeb_UsuariosWeb_UsuarioWebId",
                        column: x => x.UsuarioWebId,
                        principalTable: "UsuariosWeb",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // DataUri holds the image inline as unbounded text. Both template keys are nullable,
            // and nothing requires exactly one of them to be set. A row can therefore belong to a
            // tarjeta template, an entrada template, both or neither.
            migrationBuilder.CreateTable(
                name: "ImagenesPlantilla",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    DataUri = table.Column<string>(type: "text", nullable: false),
                    PlantillaTarjetaId = table.Column<int>(type: "integer", nullable: true),
                    PlantillaEntradaId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ImagenesPlantilla", x => x.Id);
                    // No onDelete is given, so EF Core emits NoAction. Deleting a
                    // PlantillasEntrada row that still has images here is refused; delete those
                    // images or set their PlantillaEntradaId to null first.
                    table.ForeignKey(
                        name: "FK_ImagenesPlantilla_PlantillasEntrada_PlantillaEntradaId",
                        column: x => x.PlantillaEntradaId,
                        principalTable: "PlantillasEntrada",
                        principalColumn: "Id");
                    // The same NoAction rule applies toward PlantillasTarjeta. Because the
                    // templates are in turn Restrict-bound to their category, clearing a category
                    // takes three steps in order: its images, then its templates, then the
                    // category itself.
                    table.ForeignKey(
                        name: "FK_ImagenesPlantilla_PlantillasTarjeta_PlantillaTarjetaId",
                        column: x => x.PlantillaTarjetaId,
                        principalTable: "PlantillasTarjeta",
                        principalColumn: "Id");
                });

            // Each option value allows up to 50 characters and has an Orden for its position.
            // Options cascade away with their Campanas row. CampanaSelecciones points here with
            // SetNull.
            migrationBuilder.CreateTable(
                name: "CampanaOpciones",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CampanaId = table.Column<int>(type: "integer", nullable: false),
                    Valor = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CampanaOpciones", x => x.Id);
                    // Cascade: deleting a Campanas row removes its options, which in turn sets
                    // OpcionId to null in any selection that used them, unless the selection is
                    // also being removed by its own Campanas cascade.
                    table.ForeignKey(
                        name: "FK_CampanaOpciones_Campanas_CampanaId",
                        column: x => x.CampanaId,
                        principalTable: "Campanas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Tipo and DataUri are required unbounded text. Rows cascade away with their Equipos
            // row.
            migrationBuilder.CreateTable(
                name: "EquiposImagenes",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EquipoId = table.Column<int>(type: "integer", nullable: false),
                    Tipo = table.Column<string>(type: "text", nullable: false),
                    DataUri = table.Column<string>(type: "text", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EquiposImagenes", x => x.Id);
                    // Cascade from Equipos. There is no unique index on the pair of EquipoId and
                    // Tipo, so a team can have several images with the same Tipo.
                    table.ForeignKey(
                        name: "FK_EquiposImagenes_Equipos_EquipoId",
                        column: x => x.EquipoId,
                        principalTable: "Equipos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // FechaInicio, FechaFin and MontoMensual (numeric(10,2)) are all required. The
            // database doesn't check that FechaFin follows FechaInicio, or that periods for the
            // same banner don't overlap.
            migrationBuilder.CreateTable(
                name: "LonasPatrocinador",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    LonaCampoId = table.Column<int>(type: "integer", nullable: false),
                    PatrocinadorId = table.Column<int>(type: "integer", nullable: false),
                    FechaInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    FechaFin = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    MontoMensual = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    Activa = table.Column<bool>(type: "boolean", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    PersonaContacto = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LonasPatrocinador", x => x.Id);
                    // Cascade: deleting a LonasCampo row removes its sponsor assignments.
                    table.ForeignKey(
                        name: "FK_LonasPatrocinador_LonasCampo_LonaCampoId",
                        column: x => x.LonaCampoId,
                        principalTable: "LonasCampo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a sponsor removes its banner assignments, matching the
                    // cascade on CartelesPatrocinador.
                    table.ForeignKey(
                        name: "FK_LonasPatrocinador_Patrocinadores_PatrocinadorId",
                        column: x => x.PatrocinadorId,
                        principalTable: "Patrocinadores",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Precio is unconstrained numeric, unlike the numeric(p,2) prices elsewhere, so
            // PostgreSQL keeps whatever scale is written: 12.345 stays 12.345 instead of becoming
            // 12.35. Nombre is unbounded text. PlantillaEntradaId is an optional template link.
            migrationBuilder.CreateTable(
                name: "TiposEntrada",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PartidoId = table.Column<int>(type: "integer", nullable: false),
                    Nombre = table.Column<string>(type: "text", nullable: false),
                    Precio = table.Column<decimal>(type: "numeric", nullable: false),
                    PlantillaEntradaId = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TiposEntrada", x => x.Id);
                    // Cascade: deleting a match removes its ticket types and, through the Entradas
                    // cascade, their tickets.
                    table.ForeignKey(
                        name: "FK_TiposEntrada_Partidos_PartidoId",
                        column: x => x.PartidoId,
                        principalTable: "Partidos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Nullable with NoAction: a PlantillasEntrada row used by any ticket type
                    // can't be deleted until those ticket types point elsewhere or have
                    // PlantillaEntradaId set to null.
                    table.ForeignKey(
                        name: "FK_TiposEntrada_PlantillasEntrada_PlantillaEntradaId",
                        column: x => x.PlantillaEntradaId,
                        principalTable: "PlantillasEntrada",
                        principalColumn: "Id");
                });

            // A second abonado table with fewer columns. NumeroSocio is a required string of up to
            // 20 characters here, whereas Abonados stores it as a nullable integer. Observaciones
            // and CodigoBarras are both required, so a row with nothing to note still needs a
            // non-null string. The gestor and type links are optional and cleared by SetNull; the
            // season link cascades.
            migrationBuilder.CreateTable(
                name: "AbonadoGenerals",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    NumeroSocio = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    CodigoBarras = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    GestorId = table.Column<int>(type: "integer", nullable: true),
                    Impreso = table.Column<bool>(type: "boolean", nullable: false),
                    TipoAbonoId = table.Column<int>(type: "integer", nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AbonadoGenerals", x => x.Id);
                    // SetNull on a nullable column: deleting a Gestores row keeps these rows and
                    // sets their GestorId to null.
                    table.ForeignKey(
                        name: "FK_AbonadoGenerals_Gestores_GestorId",
                        column: x => x.GestorId,
                        principalTable: "Gestores",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Cascade: deleting the season removes these rows. RegistrosAccesoPartido
                    // refers to them with NoAction, so the delete fails if an access record still
                    // points at one of them when the constraint is checked, unless that record is
                    // removed in the same operation, as through its Partidos cascade.
                    table.ForeignKey(
                        name: "FK_AbonadoGenerals_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // SetNull: deleting a TiposAbono row leaves these rows in place with
                    // TipoAbonoId null.
                    table.ForeignKey(
                        name: "FK_AbonadoGenerals_TiposAbono_TipoAbonoId",
                        column: x => x.TipoAbonoId,
                        principalTable: "TiposAbono",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // NumeroSocio and NumeroSocioHistorico are nullable integers, while CodigoBarras is
            // required. Foto is bytea. ImportePagado is nullable numeric(10,2). EsRenovacion and
            // Archivado are required flags. The gestor, peña and type links are nullable and use
            // SetNull, and the season link cascades. CampanaSelecciones and
            // PartidosAbonadosMultiAcceso cascade from this table; RegistrosAccesoPartido uses
            // NoAction.
            migrationBuilder.CreateTable(
                name: "Abonados",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    NumeroSocio = table.Column<int>(type: "integer", nullable: true),
                    NumeroSocioHistorico = table.Column<int>(type: "integer", nullable: true),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Apellidos = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    DNI = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Direccion = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    FechaNacimiento = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    TallaCamiseta = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    CodigoBarras = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    EstaPagado = table.Column<bool>(type: "boolean", nullable: false),
                    Impreso = table.Column<bool>(type: "boolean", nullable: false),
                    Foto = table.Column<byte[]>(type: "bytea", nullable: true),
                    ImportePagado = table.Column<decimal>(type: "numeric(10,2)", nullable: true),
                    EsRenovacion = table.Column<bool>(type: "boolean", nullable: false),
                    Archivado = table.Column<bool>(type: "boolean", nullable: false),
                    GestorId = table.Column<int>(type: "integer", nullable: true),
                    PeñaId = table.Column<int>(type: "integer", nullable: true),
                    TipoAbonoId = table.Column<int>(type: "integer", nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Abonados", x => x.Id);
                    // SetNull on the nullable GestorId: deleting a gestor leaves its abonados in
                    // place with no gestor.
                    table.ForeignKey(
                        name: "FK_Abonados_Gestores_GestorId",
                        column: x => x.GestorId,
                        principalTable: "Gestores",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // SetNull: deleting a Peñas row clears PeñaId on its members instead of
                    // deleting them.
                    table.ForeignKey(
                        name: "FK_Abonados_Peñas_PeñaId",
                        column: x => x.PeñaId,
                        principalTable: "Peñas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Cascade: a season delete removes its abonados and, through those tables'
                    // cascades, their campaign selections and multi-access assignments.
                    table.ForeignKey(
                        name: "FK_Abonados_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // SetNull: deleting a TiposAbono row leaves abonados with no type rather than
                    // removing them.
                    table.ForeignKey(
                        name: "FK_Abonados_TiposAbono_TipoAbonoId",
                        column: x => x.TipoAbonoId,
                        principalTable: "TiposAbono",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                });

            // Each ticket belongs to one TiposEntrada row and has a required text barcode. Usada
            // and Impreso are NOT NULL booleans with no database default. The database doesn't
            // enforce uniqueness of CodigoBarras in this table.
            migrationBuilder.CreateTable(
                name: "Entradas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TipoEntradaId = table.Column<int>(type: "integer", nullable: false),
                    CodigoBarras = table.Column<string>(type: "text", nullable: false),
                    Usada = table.Column<bool>(type: "boolean", nullable: false),
                    Impreso = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Entradas", x => x.Id);
                    // Cascade from TiposEntrada: deleting a ticket type removes its tickets.
                    // RegistrosAccesoPartido refers to Entradas with NoAction through
                    // EntradaPartidoId, so a ticket with an access record can't be deleted unless
                    // that record goes in the same operation.
                    table.ForeignKey(
                        name: "FK_Entradas_TiposEntrada_TipoEntradaId",
                        column: x => x.TipoEntradaId,
                        principalTable: "TiposEntrada",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Records which campaign an abonado chose and, optionally, which option. AbonadoId and
            // CampanaId cascade, while OpcionId uses SetNull. Deleting only an option keeps the
            // selection with OpcionId null; deleting the campaign removes the selection outright.
            // The database doesn't check that OpcionId belongs to the same CampanaId.
            migrationBuilder.CreateTable(
                name: "CampanaSelecciones",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CampanaId = table.Column<int>(type: "integer", nullable: false),
                    AbonadoId = table.Column<int>(type: "integer", nullable: false),
                    OpcionId = table.Column<int>(type: "integer", nullable: true),
                    FechaSeleccion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CampanaSelecciones", x => x.Id);
                    // Cascade: deleting an abonado removes all of its campaign selections.
                    table.ForeignKey(
                        name: "FK_CampanaSelecciones_Abonados_AbonadoId",
                        column: x => x.AbonadoId,
                        principalTable: "Abonados",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // SetNull on the nullable OpcionId: removing an option keeps the selection
                    // row.
                    table.ForeignKey(
                        name: "FK_CampanaSelecciones_CampanaOpciones_OpcionId",
                        column: x => x.OpcionId,
                        principalTable: "CampanaOpciones",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.SetNull);
                    // Cascade: deleting a campaign removes every selection made for it.
                    table.ForeignKey(
                        name: "FK_CampanaSelecciones_Campanas_CampanaId",
                        column: x => x.CampanaId,
                        principalTable: "Campanas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Pairs a match with an abonado and records a required FechaAsignacion. Both keys
            // cascade, so the pair disappears when either side is deleted. There is no unique
            // index on PartidoId and AbonadoId together, so the same pair can be stored twice.
            migrationBuilder.CreateTable(
                name: "PartidosAbonadosMultiAcceso",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PartidoId = table.Column<int>(type: "integer", nullable: false),
                    AbonadoId = table.Column<int>(type: "integer", nullable: false),
                    FechaAsignacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PartidosAbonadosMultiAcceso", x => x.Id);
                    // Cascade: deleting an abonado removes its multi-access assignments.
                    table.ForeignKey(
                        name: "FK_PartidosAbonadosMultiAcceso_Abonados_AbonadoId",
                        column: x => x.AbonadoId,
                        principalTable: "Abonados",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Cascade: deleting a match removes its multi-access assignments.
                    table.ForeignKey(
                        name: "FK_PartidosAbonadosMultiAcceso_Partidos_PartidoId",
                        column: x => x.PartidoId,
                        principalTable: "Partidos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PartidoId is required. AbonadoId, AbonadoGeneralId, AlumnoEscuelaId and
            // EntradaPartidoId are all nullable, and nothing requires exactly one of them to be
            // set, so a row may name none of them or several. TipoAcceso is a free string of up to
            // 20 characters, and NombrePersona allows up to 100.
            migrationBuilder.CreateTable(
                name: "RegistrosAccesoPartido",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PartidoId = table.Column<int>(type: "integer", nullable: false),
                    AbonadoId = table.Column<int>(type: "integer", nullable: true),
                    AbonadoGeneralId = table.Column<int>(type: "integer", nullable: true),
                    AlumnoEscuelaId = table.Column<int>(type: "integer", nullable: true),
                    EntradaPartidoId = table.Column<int>(type: "integer", nullable: true),
                    FechaAcceso = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    NombrePersona = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    TipoAcceso = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RegistrosAccesoPartido", x => x.Id);
                    // No onDelete, so NoAction: an AbonadoGenerals row can't be deleted while an
                    // access record still points at it.
                    table.ForeignKey(
                        name: "FK_RegistrosAccesoPartido_AbonadoGenerals_AbonadoGeneralId",
                        column: x => x.AbonadoGeneralId,
                        principalTable: "AbonadoGenerals",
                        principalColumn: "Id");
                    // NoAction toward Abonados: an abonado with access records can't be deleted
                    // until those records are gone.
                    table.ForeignKey(
                        name: "FK_RegistrosAccesoPartido_Abonados_AbonadoId",
                        column: x => x.AbonadoId,
                        principalTable: "Abonados",
                        principalColumn: "Id");
                    // NoAction toward AlumnosEscuela, adding to the Restrict rule that already
                    // protects alumnos from season deletes.
                    table.ForeignKey(
                        name: "FK_RegistrosAccesoPartido_AlumnosEscuela_AlumnoEscuelaId",
                        column: x => x.AlumnoEscuelaId,
                        principalTable: "AlumnosEscuela",
                        principalColumn: "Id");
                    // NoAction toward Entradas: a ticket used in an access record can't be deleted
                    // while that record exists.
                    table.ForeignKey(
                        name: "FK_RegistrosAccesoPartido_Entradas_EntradaPartidoId",
                        column: x => x.EntradaPartidoId,
                        principalTable: "Entradas",
                        principalColumn: "Id");
                    // Only the match link cascades. Deleting a Partidos row removes all of its
                    // access records, which also releases the NoAction holds those records had on
                    // abonados, alumnos and tickets.
                    table.ForeignKey(
                        name: "FK_RegistrosAccesoPartido_Partidos_PartidoId",
                        column: x => x.PartidoId,
                        principalTable: "Partidos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Seeds the settings row with an explicit Id 1, which the identity-by-default key
            // accepts. The columns array is in alphabetical order, not table order, and values are
            // matched by position: the eleventh value, "Mi Club Deportivo", goes to NombreClub,
            // and the sixteenth, null, goes to TemporadaId. OpcionesImpresion is passed as a JSON
            // string and typed jsonb through columnTypes; its defaults include margins of 40 on
            // all four sides.
            migrationBuilder.InsertData(
                table: "Configuracion",
                columns: new[] { "Id", "AutoBackup", "ConfirmarEliminaciones", "DireccionClub", "EmailClub", "FechaCreacion", "FechaModificacion", "FormatoNumeroSocio", "LogoClub", "MostrarAyudas", "NombreClub", "NumeracionAutomatica", "OpcionesImpresion", "RutaEscudo", "TelefonoClub", "TemporadaId", "Version", "WebClub" },
                columnTypes: new[] { "integer", "boolean", "boolean", "text", "text", "timestamp with time zone", "timestamp with time zone", "text", "text", "boolean", "text", "boolean", "jsonb", "text", "text", "integer", "text", "text" },
                values: new object[] { 1, true, true, "", "", new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), "###000", "", true, "Mi Club Deportivo", true, "{\"ImpresoraPredeterminada\":null,\"Tama\\u00F1oPapelTarjetas\":null,\"OrientacionTarjetas\":null,\"CalidadTarjetas\":0,\"ImpresionColorTarjetas\":false,\"TarjetasPorPagina\":0,\"EspaciadoHorizontalTarjetas\":0,\"EspaciadoVerticalTarjetas\":0,\"MarcarComoImpresoAutomaticamente\":false,\"MostrarVistaPreviaTarjetas\":false,\"GuardarCopiaDigitalTarjetas\":false,\"RutaCopiasDigitalesTarjetas\":null,\"ImpresoraListados\":null,\"Tama\\u00F1oPapelListados\":null,\"OrientacionListados\":null,\"MostrarVistaPreviaListados\":false,\"ImpresionColorListados\":false,\"IncluirEstadisticasListados\":false,\"ImpresoraEntradas\":null,\"Tama\\u00F1oPapelEntradas\":null,\"DpiEntradas\":0,\"OrientacionEntradas\":null,\"ImpresionColorEntradas\":false,\"MostrarVistaPreviaEntradas\":false,\"ImpresorasDisponibles\":[],\"Tama\\u00F1oFuenteTexto\":10,\"Tama\\u00F1oFuenteTabla\":9,\"Tama\\u00F1oFuenteEncabezado\":12,\"MargenIzquierdoListados\":40,\"MargenSuperiorListados\":40,\"MargenDerechoListados\":40,\"MargenInferiorListados\":40}", "", "", null, "1.0", "" });

            // Seeds the access-control row, again with alphabetical columns matched by position.
            // IntervaloLecturaNfc gets 500, and MaxIntentosPorMinuto, TiempoEsperaSegundos and
            // TiempoPantallaResultado each get 3. ExportarRegistroAlFinalizar and RegistrarSalidas
            // start false, CarpetaRegistros starts as an empty string, PinAccesoHash starts null,
            // and every other boolean setting starts true.
            migrationBuilder.InsertData(
                table: "ConfiguracionControlAcceso",
                columns: new[] { "Id", "CarpetaRegistros", "ExportarRegistroAlFinalizar", "FechaCreacion", "FechaModificacion", "GuardarRegistroAutomatico", "IntervaloLecturaNfc", "MaxIntentosPorMinuto", "ModoPantallaCompleta", "MonitoreoContinuoNfc", "MostrarEstadisticas", "PermitirAccesoSinNfc", "PermitirSoloUnAccesoPorPartido", "PinAccesoHash", "RegistrarSalidas", "ReproducirSonidos", "TiempoEsperaSegundos", "TiempoPantallaResultado", "ValidarFechaAbono" },
                columnTypes: new[] { "integer", "text", "boolean", "timestamp with time zone", "timestamp with time zone", "boolean", "integer", "integer", "boolean", "boolean", "boolean", "boolean", "boolean", "text", "boolean", "boolean", "integer", "integer", "boolean" },
                values: new object[] { 1, "", false, new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), true, 500, 3, true, true, true, true, true, null, false, true, 3, 3, true });

            // Seeds user Id 1 with username admin, role and full name SuperAdministrador, and a
            // stored hash string; UltimoAcceso starts null. This insert has to come before the
            // UserPermissions seed that follows, because that row's UsuarioId 1 foreign key needs
            // this user to exist.
            migrationBuilder.InsertData(
                table: "Usuarios",
                columns: new[] { "Id", "Activo", "Email", "FechaCreacion", "NombreCompleto", "NombreUsuario", "PasswordHash", "Rol", "UltimoAcceso" },
                columnTypes: new[] { "integer", "boolean", "character varying(100)", "timestamp with time zone", "character varying(100)", "character varying(50)", "text", "character varying(20)", "timestamp with time zone" },
                values: new object[] { 1, true, "admin@sportsdesk.example", new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc), "SuperAdministrador", "admin", "pbkdf2$350000$fhoRRfcbeAaKcDQ/T+ta/g==$lYUSv4QqV1J3LVoTpVc9Q4v+0cAR9fEG0yXJee2wWB0=", "SuperAdministrador", null });

            // Gives user 1 a permission row with every boolean column set to true. Names and
            // values line up by position, with Id first and UsuarioId last. It runs before the
            // unique index on UserPermissions.UsuarioId is created, and as the only row it lets
            // that index build without conflict.
            migrationBuilder.InsertData(
                table: "UserPermissions",
                columns: new[] { "Id", "CanAccessAbonados", "CanAccessAbonadosGenerales", "CanAccessBackupRestore", "CanAccessCampanas", "CanAccessCartelPartidos", "CanAccessCartelPublicitario", "CanAccessConfiguracion", "CanAccessConfiguracionImpresion", "CanAccessControlAcceso", "CanAccessControlAccesoAvanzado", "CanAccessDashboard", "CanAccessDashboardWidgets", "CanAccessEquipos", "CanAccessEscuelas", "CanAccessEstadisticas", "CanAccessEstadisticasAvanzadas", "CanAccessGestores", "CanAccessHistorial", "CanAccessIntegraciones", "CanAccessLonasCampo", "CanAccessNotificaciones", "CanAccessPartidos", "CanAccessPatrocinadores", "CanAccessPeticionesWeb", "CanAccessPeñas", "CanAccessPlantillas", "CanAccessReportes", "CanAccessSoporte", "CanAccessTemplates", "CanAccessTemporadas", "CanAccessTiposAbono", "CanAccessUsuarios", "CanChangeLicense", "CanConfigureControlAcceso", "CanConfigureControlAccesoAvanzado", "CanConfigureDashboardWidgets", "CanCreateAbonados", "CanCreateBackups", "CanDelete", "CanDeleteAbonados", "CanDeleteBackups", "CanEdit", "CanEditAbonados", "CanExport", "CanExportData", "CanExportRegistrosAcceso", "CanGenerateReportes", "CanImportData", "CanManageAbonadosGenerales", "CanManageEscuelas", "CanManageIntegraciones", "CanManageNotificaciones", "CanManagePartidos", "CanManagePlantillas", "CanManageSeasons", "CanOperateControlAcceso", "CanPrint", "CanRequestSoporte", "CanRestoreBackups", "CanViewEstadisticasAvanzadas", "CanViewRegistrosAcceso", "UsuarioId" },
                columnTypes: new[] { "integer", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "boolean", "integer" },
                values: new object[] { 1, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, true, 1 });

            // All indexes are created after the seed inserts, so each index is built over rows
            // already present. This one is a plain, non-unique index on the Estado integer of
            // AbonadoGenerals.
            migrationBuilder.CreateIndex(
                name: "IX_AbonadoGenerals_Estado",
                table: "AbonadoGenerals",
                column: "Estado");

            // PostgreSQL doesn't index foreign key columns automatically. Indexes such as this one
            // on GestorId serve lookups by gestor, and also the SetNull update PostgreSQL runs
            // when a gestor is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_AbonadoGenerals_GestorId",
                table: "AbonadoGenerals",
                column: "GestorId");

            // Not unique: two AbonadoGenerals rows, even in the same season, can share a
            // NumeroSocio, unlike Abonados, where the number is unique per season.
            migrationBuilder.CreateIndex(
                name: "IX_AbonadoGenerals_NumeroSocio",
                table: "AbonadoGenerals",
                column: "NumeroSocio");

            migrationBuilder.CreateIndex(
                name: "IX_AbonadoGenerals_TemporadaId",
                table: "AbonadoGenerals",
                column: "TemporadaId");

            // Serves the SetNull update on TipoAbonoId when a TiposAbono row is deleted, as well
            // as filters by type.
            migrationBuilder.CreateIndex(
                name: "IX_AbonadoGenerals_TipoAbonoId",
                table: "AbonadoGenerals",
                column: "TipoAbonoId");

            // Unique per season: one barcode value may appear once in season 1 and again in season
            // 2, but a second row with that barcode in season 1 fails. With CodigoBarras as the
            // leading column, lookups by barcode across all seasons can also use this index.
            migrationBuilder.CreateIndex(
                name: "IX_Abonados_CodigoBarras_TemporadaId",
                table: "Abonados",
                columns: new[] { "CodigoBarras", "TemporadaId" },
                unique: true);

            // Not unique, so the same DNI can appear twice in one season. DNI is nullable, and
            // rows with a null DNI are indexed as well.
            migrationBuilder.CreateIndex(
                name: "IX_Abonados_DNI_TemporadaId",
                table: "Abonados",
                columns: new[] { "DNI", "TemporadaId" });

            migrationBuilder.CreateIndex(
                name: "IX_Abonados_GestorId",
                table: "Abonados",
                column: "GestorId");

            // Unique per season on a nullable NumeroSocio. PostgreSQL treats each null as
            // distinct, so any number of abonados in a season may have no number yet, while a
            // second row with number 25 in season 3 is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_Abonados_NumeroSocio_TemporadaId",
                table: "Abonados",
                columns: new[] { "NumeroSocio", "TemporadaId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Abonados_PeñaId",
                table: "Abonados",
                column: "PeñaId");

            // Single-column TemporadaId index next to the composites above, in which TemporadaId
            // is the second column. It serves season-only filters and the cascade from Temporadas.
            migrationBuilder.CreateIndex(
                name: "IX_Abonados_TemporadaId",
                table: "Abonados",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_Abonados_TipoAbonoId",
                table: "Abonados",
                column: "TipoAbonoId");

            // Plain index on the nullable Categoria string. PostgreSQL B-tree indexes store null
            // keys too, so rows without a category are indexed as well.
            migrationBuilder.CreateIndex(
                name: "IX_AlumnosEscuela_Categoria",
                table: "AlumnosEscuela",
                column: "Categoria");

            migrationBuilder.CreateIndex(
                name: "IX_AlumnosEscuela_Estado",
                table: "AlumnosEscuela",
                column: "Estado");

            // Unique per season: student number 7 may repeat in a new season, but not twice in the
            // same season. NumeroAlumno is NOT NULL, so every row takes part in this check.
            migrationBuilder.CreateIndex(
                name: "IX_AlumnosEscuela_NumeroAlumno_TemporadaId",
                table: "AlumnosEscuela",
                columns: new[] { "NumeroAlumno", "TemporadaId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_AlumnosEscuela_TemporadaId",
                table: "AlumnosEscuela",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_CampanaOpciones_CampanaId",
                table: "CampanaOpciones",
                column: "CampanaId");

            migrationBuilder.CreateIndex(
                name: "IX_Campanas_TemporadaId",
                table: "Campanas",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_CampanaSelecciones_AbonadoId",
                table: "CampanaSelecciones",
                column: "AbonadoId");

            migrationBuilder.CreateIndex(
                name: "IX_CampanaSelecciones_CampanaId",
                table: "CampanaSelecciones",
                column: "CampanaId");

            // Serves the SetNull update on CampanaSelecciones when a CampanaOpciones row is
            // deleted.
            migrationBuilder.CreateIndex(
                name: "IX_CampanaSelecciones_OpcionId",
                table: "CampanaSelecciones",
                column: "OpcionId");

            // CartelesPartido gets single-column, non-unique indexes on its flags, team names,
            // competition and date, one each in the steps that follow. None of them enforces
            // uniqueness.
            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_Activo",
                table: "CartelesPartido",
                column: "Activo");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_CartelGenerado",
                table: "CartelesPartido",
                column: "CartelGenerado");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_Competicion",
                table: "CartelesPartido",
                column: "Competicion");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_EquipoLocal",
                table: "CartelesPartido",
                column: "EquipoLocal");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_EquipoVisitante",
                table: "CartelesPartido",
                column: "EquipoVisitante");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_EstaPagado",
                table: "CartelesPartido",
                column: "EstaPagado");

            // The FechaPartido index serves date range filters and ordering by date on
            // CartelesPartido.
            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_FechaPartido",
                table: "CartelesPartido",
                column: "FechaPartido");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPartido_Publicado",
                table: "CartelesPartido",
                column: "Publicado");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPatrocinador_Activo",
                table: "CartelesPatrocinador",
                column: "Activo");

            // Composite and not unique, so the same sponsor can be linked to the same poster more
            // than once. With CartelPartidoId as the leading column, this index also covers
            // lookups and the cascade delete by poster, and no separate CartelPartidoId index is
            // created.
            migrationBuilder.CreateIndex(
                name: "IX_CartelesPatrocinador_CartelPartidoId_PatrocinadorId",
                table: "CartelesPatrocinador",
                columns: new[] { "CartelPartidoId", "PatrocinadorId" });

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPatrocinador_EstaPagado",
                table: "CartelesPatrocinador",
                column: "EstaPagado");

            // Covers lookups and the cascade from Patrocinadores, since PatrocinadorId is not the
            // leading column of the composite index above.
            migrationBuilder.CreateIndex(
                name: "IX_CartelesPatrocinador_PatrocinadorId",
                table: "CartelesPatrocinador",
                column: "PatrocinadorId");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPatrocinador_Posicion",
                table: "CartelesPatrocinador",
                column: "Posicion");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPatrocinador_TemporadaId",
                table: "CartelesPatrocinador",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_Activo",
                table: "CartelesPublicitario",
                column: "Activo");

            // Unique across all seasons, not per season. A second row with the same non-null
            // DNI_CIF is rejected even in another season, while rows with a null DNI_CIF never
            // conflict with each other.
            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_DNI_CIF",
                table: "CartelesPublicitario",
                column: "DNI_CIF",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_Email",
                table: "CartelesPublicitario",
                column: "Email");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_EstaPagado",
                table: "CartelesPublicitario",
                column: "EstaPagado");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_FechaCreacion",
                table: "CartelesPublicitario",
                column: "FechaCreacion");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_Nombre",
                table: "CartelesPublicitario",
                column: "Nombre");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_TemporadaId",
                table: "CartelesPublicitario",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_CartelesPublicitario_TipoColaborador",
                table: "CartelesPublicitario",
                column: "TipoColaborador");

            migrationBuilder.CreateIndex(
                name: "IX_DashboardLayouts_UsuarioId",
                table: "DashboardLayouts",
                column: "UsuarioId");

            // Serves the cascade from TiposEntrada to Entradas and lookups of tickets by type.
            migrationBuilder.CreateIndex(
                name: "IX_Entradas_TipoEntradaId",
                table: "Entradas",
                column: "TipoEntradaId");

            migrationBuilder.CreateIndex(
                name: "IX_Equipos_TemporadaId",
                table: "Equipos",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_EquiposImagenes_EquipoId",
                table: "EquiposImagenes",
                column: "EquipoId");

            migrationBuilder.CreateIndex(
                name: "IX_Gestores_TemporadaId",
                table: "Gestores",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_HistorialAcciones_UsuarioId",
                table: "HistorialAcciones",
                column: "UsuarioId");

            // This index and the next one on ImagenesPlantilla serve the NoAction checks. When a
            // template is deleted, PostgreSQL looks for referencing images through these indexes
            // instead of scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_ImagenesPlantilla_PlantillaEntradaId",
                table: "ImagenesPlantilla",
                column: "PlantillaEntradaId");

            migrationBuilder.CreateIndex(
                name: "IX_ImagenesPlantilla_PlantillaTarjetaId",
                table: "ImagenesPlantilla",
                column: "PlantillaTarjetaId");

            migrationBuilder.CreateIndex(
                name: "IX_LonasCampo_TemporadaId",
                table: "LonasCampo",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_LonasPatrocinador_LonaCampoId",
                table: "LonasPatrocinador",
                column: "LonaCampoId");

            migrationBuilder.CreateIndex(
                name: "IX_LonasPatrocinador_PatrocinadorId",
                table: "LonasPatrocinador",
                column: "PatrocinadorId");

            migrationBuilder.CreateIndex(
                name: "IX_Partidos_TemporadaId",
                table: "Partidos",
                column: "TemporadaId");

            // Each side of the pair gets its own single-column index, and neither one enforces
            // uniqueness.
            migrationBuilder.CreateIndex(
                name: "IX_PartidosAbonadosMultiAcceso_AbonadoId",
                table: "PartidosAbonadosMultiAcceso",
                column: "AbonadoId");

            migrationBuilder.CreateIndex(
                name: "IX_PartidosAbonadosMultiAcceso_PartidoId",
                table: "PartidosAbonadosMultiAcceso",
                column: "PartidoId");

            migrationBuilder.CreateIndex(
                name: "IX_Peñas_TemporadaId",
                table: "Peñas",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_PlantillasEntrada_CategoriaPlantillaId",
                table: "PlantillasEntrada",
                column: "CategoriaPlantillaId");

            migrationBuilder.CreateIndex(
                name: "IX_PlantillasTarjeta_CategoriaPlantillaId",
                table: "PlantillasTarjeta",
                column: "CategoriaPlantillaId");

            migrationBuilder.CreateIndex(
                name: "IX_RefreshTokensWeb_UsuarioWebId",
                table: "RefreshTokensWeb",
                column: "UsuarioWebId");

            // Each nullable person or ticket reference in RegistrosAccesoPartido gets its own
            // index, here and in the next three steps. The NoAction check uses these indexes when
            // a referenced row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_RegistrosAccesoPartido_AbonadoGeneralId",
                table: "RegistrosAccesoPartido",
                column: "AbonadoGeneralId");

            migrationBuilder.CreateIndex(
                name: "IX_RegistrosAccesoPartido_AbonadoId",
                table: "RegistrosAccesoPartido",
                column: "AbonadoId");

            migrationBuilder.CreateIndex(
                name: "IX_RegistrosAccesoPartido_AlumnoEscuelaId",
                table: "RegistrosAccesoPartido",
                column: "AlumnoEscuelaId");

            migrationBuilder.CreateIndex(
                name: "IX_RegistrosAccesoPartido_EntradaPartidoId",
                table: "RegistrosAccesoPartido",
                column: "EntradaPartidoId");

            // Serves filters by match and the cascade that removes a match's access records.
            migrationBuilder.CreateIndex(
                name: "IX_RegistrosAccesoPartido_PartidoId",
                table: "RegistrosAccesoPartido",
                column: "PartidoId");

            migrationBuilder.CreateIndex(
                name: "IX_SolicitudesAbonado_TemporadaId",
                table: "SolicitudesAbonado",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_TiposAbono_TemporadaId",
                table: "TiposAbono",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_TiposEntrada_PartidoId",
                table: "TiposEntrada",
                column: "PartidoId");

            migrationBuilder.CreateIndex(
                name: "IX_TiposEntrada_PlantillaEntradaId",
                table: "TiposEntrada",
                column: "PlantillaEntradaId");

            // Unique: inserting a second permissions row for a user who already has one fails, so
            // that user's flags must be changed by updating the existing row.
            migrationBuilder.CreateIndex(
                name: "IX_UserPermissions_UsuarioId",
                table: "UserPermissions",
                column: "UsuarioId",
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops tables in reverse dependency order: each table goes only after every table
            // that references it, so no foreign key blocks a drop. Dropping a table also drops its
            // indexes, keys and seeded rows, so Down needs no separate index or data steps.
            // CampanaSelecciones goes first because it references Abonados, CampanaOpciones and
            // Campanas, all of which are dropped later.
            migrationBuilder.DropTable(
                name: "CampanaSelecciones");

            migrationBuilder.DropTable(
                name: "CartelesPatrocinador");

            migrationBuilder.DropTable(
                name: "CartelesPublicitario");

            migrationBuilder.DropTable(
                name: "Configuracion");

            migrationBuilder.DropTable(
                name: "ConfiguracionControlAcceso");

            migrationBuilder.DropTable(
                name: "DashboardLayouts");

            migrationBuilder.DropTable(
                name: "EquiposImagenes");

            migrationBuilder.DropTable(
                name: "HistorialAcciones");

            migrationBuilder.DropTable(
                name: "ImagenesPlantilla");

            migrationBuilder.DropTable(
                name: "LonasPatrocinador");

            migrationBuilder.DropTable(
                name: "PartidosAbonadosMultiAcceso");

            migrationBuilder.DropTable(
                name: "RefreshTokensWeb");

            // Dropped before AbonadoGenerals, Abonados, AlumnosEscuela, Entradas and Partidos, all
            // five of which it references.
            migrationBuilder.DropTable(
                name: "RegistrosAccesoPartido");

            migrationBuilder.DropTable(
                name: "SolicitudesAbonado");

            migrationBuilder.DropTable(
                name: "UserPermissions");

            migrationBuilder.DropTable(
                name: "UsuariosConectados");

            // CampanaOpciones can be dropped only now, after CampanaSelecciones, which referenced
            // it.
            migrationBuilder.DropTable(
                name: "CampanaOpciones");

            migrationBuilder.DropTable(
                name: "CartelesPartido");

            migrationBuilder.DropTable(
                name: "Equipos");

            migrationBuilder.DropTable(
                name: "PlantillasTarjeta");

            migrationBuilder.DropTable(
                name: "LonasCampo");

            migrationBuilder.DropTable(
                name: "Patrocinadores");

            migrationBuilder.DropTable(
                name: "UsuariosWeb");

            // AbonadoGenerals and Abonados are dropped after every table that points at them, and
            // before Gestores, Peñas and TiposAbono, which they reference.
            migrationBuilder.DropTable(
                name: "AbonadoGenerals");

            migrationBuilder.DropTable(
                name: "Abonados");

            migrationBuilder.DropTable(
                name: "AlumnosEscuela");

            // Entradas goes before TiposEntrada, its principal.
            migrationBuilder.DropTable(
                name: "Entradas");

            // Usuarios is dropped only after DashboardLayouts, HistorialAcciones and
            // UserPermissions.
            migrationBuilder.DropTable(
                name: "Usuarios");

            migrationBuilder.DropTable(
                name: "Campanas");

            migrationBuilder.DropTable(
                name: "Gestores");

            migrationBuilder.DropTable(
                name: "Peñas");

            migrationBuilder.DropTable(
                name: "TiposAbono");

            migrationBuilder.DropTable(
                name: "TiposEntrada");

            // Partidos follows TiposEntrada, PartidosAbonadosMultiAcceso and
            // RegistrosAccesoPartido, all of which referenced it.
            migrationBuilder.DropTable(
                name: "Partidos");

            // PlantillasEntrada goes after both TiposEntrada and ImagenesPlantilla, which
            // reference it.
            migrationBuilder.DropTable(
                name: "PlantillasEntrada");

            // Temporadas comes after all thirteen tables with a foreign key to it.
            migrationBuilder.DropTable(
                name: "Temporadas");

            // CategoriasPlantilla is last, once both template tables are gone. Moving any drop
            // ahead of a table that still references it would make Down fail at that step.
            migrationBuilder.DropTable(
                name: "CategoriasPlantilla");
        }
    }
}
