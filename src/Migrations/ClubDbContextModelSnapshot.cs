/*
 * Describes the complete Entity Framework Core model of ClubDbContext for PostgreSQL through
 * Npgsql. For each entity it records the columns with store types and lengths, the key, indexes
 * and seed rows, then the foreign keys with their delete rules and the navigations. EF Core's
 * migration tooling compares the model built from the context with this snapshot to work out what
 * the next migration must change. BuildModel makes three passes: first columns, keys, indexes and
 * HasData seeds per entity, then HasOne/WithMany relationships, then the collection navigations on
 * the principal types. Entity types are referred to by full name strings.
 */
using ClubManager.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System.Net.NetworkInformation;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    [DbContext(typeof(ClubDbContext))]
    partial class ClubDbContextModelSnapshot : ModelSnapshot
    {
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // MaxIdentifierLength 63 matches PostgreSQL's identifier limit; EF Core shortens
            // longer table, key and index names so they fit.
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.15")
                .HasAnnotation("Relational:MaxIdentifierLength", 63);

            // Makes integer keys PostgreSQL identity columns (GENERATED BY DEFAULT AS IDENTITY).
            // These produce a value when the insert gives none but still accept explicit values,
            // such as the Id values in the HasData seeds below.
            NpgsqlModelBuilderExtensions.UseIdentityByDefaultColumns(modelBuilder);

            // Table Abonados. A barcode and a member number are each unique within one
            // TemporadaId, while DNI is indexed but may repeat. Links to Gestor, Peña and
            // TipoAbono are optional, and TemporadaId is required.
            modelBuilder.Entity("ClubManager.Models.Abonado", b =>
                {
                    // Id is generated on insert and mapped to a PostgreSQL integer identity
                    // column; each entity block below opens with the same pattern.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // IsRequired makes the column NOT NULL, and HasMaxLength(100) becomes
                    // character varying(100), so PostgreSQL rejects values longer than 100
                    // characters.
                    b.Property<string>("Apellidos")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("Archivado")
                        .HasColumnType("boolean");

                    // Required barcode of at most 50 characters; it is unique per season through
                    // the composite index further down, not on its own.
                    b.Property<string>("CodigoBarras")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    // Optional DNI of at most 20 characters; it takes part in the non-unique (DNI,
                    // TemporadaId) index below.
                    b.Property<string>("DNI")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    // Optional, up to 100 characters; the database applies no format check.
                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // EsRenovacion, EstaPagado and Impreso are non-nullable booleans, so each row
                    // stores true or false and never null.
                    b.Property<bool>("EsRenovacion")
                        .HasColumnType("boolean");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    // Stored as a plain integer; the schema does not restrict which values may
                    // appear.
                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    // timestamp with time zone: PostgreSQL stores the instant in UTC, and Npgsql
                    // expects and returns UTC DateTime values for such columns.
                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // Non-nullable here, so every Abonado row carries a FechaNacimiento value;
                    // SolicitudAbonado keeps the same field nullable.
                    b.Property<DateTime>("FechaNacimiento")
                        .HasColumnType("timestamp with time zone");

                    // Photo bytes are stored inline as bytea in the same row, so loading whole
                    // Abonado entities also reads the image data.
                    b.Property<byte[]>("Foto")
                        .HasColumnType("bytea");

                    // Nullable GestorId. With the SetNull rule in the relationship section,
                    // deleting a Gestor clears this column instead of deleting the subscriber.
                    b.Property<int?>("GestorId")
                        .HasColumnType("integer");

                    // decimal(10,2) holds up to 99,999,999.99; PostgreSQL rounds values with more
                    // than two decimals to the column's scale.
                    b.Property<decimal?>("ImportePagado")
                        .HasColumnType("decimal(10,2)");

                    b.Property<bool>("Impreso")
                        .HasColumnType("boolean");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Nullable member number. The unique (NumeroSocio, TemporadaId) index still
                    // allows several rows without a number in one season, because PostgreSQL
                    // treats NULLs as distinct in unique indexes.
                    b.Property<int?>("NumeroSocio")
                        .HasColumnType("integer");

                    // A second nullable integer with no index or constraint of its own.
                    b.Property<int?>("NumeroSocioHistorico")
                        .HasColumnType("integer");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int?>("PeñaId")
                        .HasColumnType("integer");

                    // Limited to 10 characters here, while SolicitudAbonado.TallaCamiseta allows
                    // 50.
                    b.Property<string>("TallaCamiseta")
                        .HasMaxLength(10)
                        .HasColumnType("character varying(10)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // Required: each row belongs to exactly one season, and deleting that season
                    // deletes the row through the Cascade rule below.
                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int?>("TipoAbonoId")
                        .HasColumnType("integer");

                    // Primary key on Id; EF Core names the constraint after the table by
                    // convention.
                    b.HasKey("Id");

                    // Single-column indexes on each foreign key support joins and the lookups of
                    // dependent rows that the delete rules need.
                    b.HasIndex("GestorId");

                    b.HasIndex("PeñaId");

                    b.HasIndex("TemporadaId");

                    b.HasIndex("TipoAbonoId");

                    // Unique per season: a barcode can reappear in another season but not twice
                    // within one. The unique (NumeroSocio, TemporadaId) index two steps below
                    // applies the same rule to member numbers.
                    b.HasIndex("CodigoBarras", "TemporadaId")
                        .IsUnique();

                    // Non-unique, so one DNI may appear several times in a season; the index only
                    // speeds lookups.
                    b.HasIndex("DNI", "TemporadaId");

                    b.HasIndex("NumeroSocio", "TemporadaId")
                        .IsUnique();

                    b.ToTable("Abonados");
                });

            // Table AbonadoGenerals. Unlike Abonado it stores NumeroSocio as required text of up
            // to 20 characters, has no unique index on member number or barcode, and makes
            // Observaciones NOT NULL. Estado and NumeroSocio get plain lookup indexes.
            modelBuilder.Entity("ClubManager.Models.AbonadoGeneral", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Required and limited to 50 characters like Abonado's barcode, but without
                    // any uniqueness rule.
                    b.Property<string>("CodigoBarras")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<int?>("GestorId")
                        .HasColumnType("integer");

                    b.Property<bool>("Impreso")
                        .HasColumnType("boolean");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Text, not integer: PostgreSQL compares and sorts these values as strings, so
                    // "10" orders before "9".
                    b.Property<string>("NumeroSocio")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // NOT NULL here, unlike the optional Observaciones of Abonado.
                    b.Property<string>("Observaciones")
                        .IsRequired()
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int?>("TipoAbonoId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("Estado");

                    b.HasIndex("GestorId");

                    // Non-unique lookup index; the same member number text may be stored more than
                    // once.
                    b.HasIndex("NumeroSocio");

                    b.HasIndex("TemporadaId");

                    b.HasIndex("TipoAbonoId");

                    // Passing (string)null as the schema leaves the table in the connection's
                    // default schema, the same as the single-argument ToTable calls.
                    b.ToTable("AbonadoGenerals", (string)null);
                });

            // Table AlumnosEscuela. NumeroAlumno is unique within a season through the composite
            // index. Categoria and Estado have lookup indexes, and the link to Temporada uses
            // Restrict rather than Cascade.
            modelBuilder.Entity("ClubManager.Models.AlumnoEscuela", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Apellidos")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Categoria")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    // Optional and unindexed, unlike the required barcode columns of Abonado and
                    // Bono.
                    b.Property<string>("CodigoBarras")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<string>("DNI")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // Direccion allows 500 characters here, against 200 in Abonado.
                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("EmailTutor")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaNacimiento")
                        .HasColumnType("timestamp with time zone");

                    b.Property<byte[]>("Foto")
                        .HasColumnType("bytea");

                    b.Property<bool>("Impreso")
                        .HasColumnType("boolean");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("NombreTutor")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Non-nullable integer, so every row has a number. The unique (NumeroAlumno,
                    // TemporadaId) index stops two rows in one season from sharing it.
                    b.Property<int>("NumeroAlumno")
                        .HasColumnType("integer");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    // Free text of up to 150 characters, not a key to any other table.
                    b.Property<string>("Profesor")
                        .HasMaxLength(150)
                        .HasColumnType("character varying(150)");

                    b.Property<string>("TelefonoTutor")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    // Plain lookup index on the category text.
                    b.HasIndex("Categoria");

                    b.HasIndex("Estado");

                    b.HasIndex("TemporadaId");

                    b.HasIndex("NumeroAlumno", "TemporadaId")
                        .IsUnique();

                    b.ToTable("AlumnosEscuela", (string)null);
                });

            // Table Bonos. Its barcode index is unique across the whole table, not per season, so
            // a Bono barcode cannot be reused even in another season. UsosConsumidos and
            // UsosTotales are plain integers, and the schema places no check between them.
            modelBuilder.Entity("ClubManager.Models.Bono", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Beneficiary name and phone are optional text columns of 100 and 20
                    // characters.
                    b.Property<string>("BeneficiarioNombre")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("BeneficiarioTelefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<string>("CodigoBarras")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    // Required foreign key; deleting a TipoBono deletes its Bonos.
                    b.Property<int>("TipoBonoId")
                        .HasColumnType("integer");

                    b.Property<int>("UsosConsumidos")
                        .HasColumnType("integer");

                    b.Property<int>("UsosTotales")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    // Unique over all rows, in contrast to the per-season barcode indexes of
                    // Abonado.
                    b.HasIndex("CodigoBarras")
                        .IsUnique();

                    b.HasIndex("TemporadaId");

                    b.HasIndex("TipoBonoId");

                    b.ToTable("Bonos", (string)null);
                });

            // Table Campanas, linked to a required season. Activa, VisibleEnWeb and Orden are
            // plain columns with no index.
            modelBuilder.Entity("ClubManager.Models.Campana", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activa")
                        .HasColumnType("boolean");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    // Non-nullable price with two decimals, up to 99,999,999.99.
                    b.Property<decimal>("Precio")
                        .HasColumnType("decimal(10,2)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    // Optional text of up to 50 characters.
                    b.Property<string>("TipoVariante")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<bool>("VisibleEnWeb")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Campanas");
                });

            // Table CampanaOpciones: option rows of a Campana with a required Valor of up to 50
            // characters, deleted together with their Campana.
            modelBuilder.Entity("ClubManager.Models.CampanaOpcion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("CampanaId")
                        .HasColumnType("integer");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<string>("Valor")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.HasKey("Id");

                    b.HasIndex("CampanaId");

                    b.ToTable("CampanaOpciones");
                });

            // Table CampanaSelecciones: links an Abonado to a Campana and optionally to one
            // CampanaOpcion. OpcionId is set to null when its option is deleted, while deleting
            // the subscriber or the campaign deletes the selection row.
            modelBuilder.Entity("ClubManager.Models.CampanaSeleccion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("AbonadoId")
                        .HasColumnType("integer");

                    b.Property<int>("CampanaId")
                        .HasColumnType("integer");

                    // Required timestamp stored as timestamp with time zone.
                    b.Property<DateTime>("FechaSeleccion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<int?>("OpcionId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("AbonadoId");

                    b.HasIndex("CampanaId");

                    b.HasIndex("OpcionId");

                    b.ToTable("CampanaSelecciones");
                });

            // Table CanjesBono: one row per redemption, holding only the Bono reference and the
            // time; rows are deleted together with their Bono.
            modelBuilder.Entity("ClubManager.Models.CanjeoBono", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("BonoId")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaCanje")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    b.HasIndex("BonoId");

                    b.ToTable("CanjesBono", (string)null);
                });

            // Table CartelesPartido, indexed separately on Activo, CartelGenerado, Competicion,
            // EquipoLocal, EquipoVisitante, EstaPagado, FechaPartido and Publicado. TemporadaId is
            // a required column, but this model declares no relationship or index for it.
            modelBuilder.Entity("ClubManager.Models.CartelPartido", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<bool>("CartelGenerado")
                        .HasColumnType("boolean");

                    b.Property<string>("Competicion")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Nullable decimal(10,2) cost, up to 99,999,999.99.
                    b.Property<decimal?>("CostoProduccion")
                        .HasColumnType("decimal(10,2)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Both team names are required text of up to 100 characters, not foreign keys
                    // to Equipo.
                    b.Property<string>("EquipoLocal")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("EquipoVisitante")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<string>("Estadio")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Required and indexed, which supports ordering or filtering by match date.
                    b.Property<DateTime>("FechaPartido")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("InformacionAdicional")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("Jornada")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("PersonaContacto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // decimal(6,2) leaves four digits before the point, so the largest storable
                    // price is 9,999.99.
                    b.Property<decimal?>("PrecioEntrada")
                        .HasColumnType("decimal(6,2)");

                    b.Property<bool>("Publicado")
                        .HasColumnType("boolean");

                    // The Ruta* columns here hold up to 500 characters each.
                    b.Property<string>("RutaCartelGenerado")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("RutaFoto")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("RutaImagenLocal")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("RutaImagenVisitante")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("Activo");

                    b.HasIndex("CartelGenerado");

                    b.HasIndex("Competicion");

                    b.HasIndex("EquipoLocal");

                    b.HasIndex("EquipoVisitante");

                    b.HasIndex("EstaPagado");

                    b.HasIndex("FechaPartido");

                    b.HasIndex("Publicado");

                    b.ToTable("CartelesPartido");
                });

            // Table CartelesPatrocinador: joins a CartelPartido to a Patrocinador with placement
            // data (Orden, Posicion, Tamaño) and its own payment fields. It cascades from the
            // poster, the sponsor and the season.
            modelBuilder.Entity("ClubManager.Models.CartelPatrocinador", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<int>("CartelPartidoId")
                        .HasColumnType("integer");

                    // decimal(8,2): up to 999,999.99.
                    b.Property<decimal?>("CostoAparicion")
                        .HasColumnType("decimal(8,2)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // Nullable, unlike the required FechaCreacion above it.
                    b.Property<DateTime?>("FechaPago")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<int>("PatrocinadorId")
                        .HasColumnType("integer");

                    b.Property<string>("PersonaContacto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Integer position with its own index.
                    b.Property<int>("Posicion")
                        .HasColumnType("integer");

                    b.Property<string>("RutaFoto")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    // Tamaño is a double precision floating-point value, not a decimal.
                    b.Property<double>("Tamaño")
                        .HasColumnType("double precision");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("Activo");

                    b.HasIndex("EstaPagado");

                    b.HasIndex("PatrocinadorId");

                    b.HasIndex("Posicion");

                    b.HasIndex("TemporadaId");

                    // The composite (CartelPartidoId, PatrocinadorId) index is not unique, so the
                    // same sponsor can be linked to one poster more than once.
                    b.HasIndex("CartelPartidoId", "PatrocinadorId");

                    b.ToTable("CartelesPatrocinador");
                });

            // Table CartelesPublicitario, with lookup indexes on Activo, Email, EstaPagado,
            // FechaCreacion, Nombre, TemporadaId and TipoColaborador.
            modelBuilder.Entity("ClubManager.Models.CartelPublicitario", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<string>("DNI_CIF")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // FechaPago and FechaUltimaModificacion are nullable timestamps.
                    b.Property<DateTime?>("FechaPago")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaUltimaModificacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<decimal>("MontoAnual")
                        .HasColumnType("decimal(10,2)");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("PersonaContacto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("RazonSocial")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("RutaFoto")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("RutaLogo")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("SitioWeb")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int>("TipoColaborador")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("Activo");

                    // The table's only unique index. DNI_CIF is nullable, so PostgreSQL still
                    // allows many rows without a value.
                    b.HasIndex("DNI_CIF")
                        .IsUnique();

                    b.HasIndex("Email");

                    b.HasIndex("EstaPagado");

                    b.HasIndex("FechaCreacion");

                    b.HasIndex("Nombre");

                    b.HasIndex("TemporadaId");

                    b.HasIndex("TipoColaborador");

                    b.ToTable("CartelesPublicitario");
                });

            // Table CategoriasPlantilla: categories referenced by PlantillaEntradaBD and
            // PlantillaTarjetaBD, with three rows seeded below.
            modelBuilder.Entity("ClubManager.Models.CategoriaPlantilla", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Activa has a database default of true. ValueGeneratedOnAdd tells EF Core the
                    // database can supply the value when an insert leaves the column out.
                    b.Property<bool>("Activa")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("boolean")
                        .HasDefaultValue(true);

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.HasKey("Id");

                    b.ToTable("CategoriasPlantilla");

                    // HasData seeds rows with fixed Ids 1 to 3 that migrations insert. Changing a
                    // seeded value here makes the next migration emit an update for that row.
                    // FechaCreacion uses DateTimeKind.Utc as the timestamp with time zone column
                    // expects.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            Activa = true,
                            Descripcion = "Plantillas para tarjetas PVC de abonados",
                            FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            Nombre = "Tarjetas de Socio"
                        },
                        new
                        {
                            Id = 2,
                            Activa = true,
                            Descripcion = "Plantillas para entradas de partidos",
                            FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            Nombre = "Entradas de Partido"
                        },
                        new
                        {
                            Id = 3,
                            Activa = true,
                            Descripcion = "Plantillas de uso general",
                            FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            Nombre = "General"
                        });
                });

            // Table CategoriasPresupuesto, referenced by PresupuestoLinea. Nineteen rows are
            // seeded below.
            modelBuilder.Entity("ClubManager.Models.CategoriaPresupuesto", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activa")
                        .HasColumnType("boolean");

                    // Up to 10 characters; the seeded values are seven-character hex colour
                    // strings such as "#4CAF50".
                    b.Property<string>("Color")
                        .HasMaxLength(10)
                        .HasColumnType("character varying(10)");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<bool>("EsPredeterminada")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // Nullable; several seed rows omit it, so those rows store null.
                    b.Property<string>("FuenteCalculo")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    // Up to 10 characters, enough for the seeded emoji, some of which are made of
                    // two code points.
                    b.Property<string>("Icono")
                        .HasMaxLength(10)
                        .HasColumnType("character varying(10)");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<int>("Tipo")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    // Unique on (Nombre, Tipo): a name may exist once per Tipo value, so the same
                    // name could appear under Tipo 0 and under Tipo 1 but not twice under one.
                    b.HasIndex("Nombre", "Tipo")
                        .IsUnique();

                    b.ToTable("CategoriasPresupuesto");

                    // Nineteen fixed rows. Ids 1 to 9 have Tipo 0 and Ids 10 to 19 have Tipo 1.
                    // Within each group Orden counts up from 1 and the last row uses 99, and the
                    // names differ within each Tipo as the unique index requires. Each seed row
                    // sets Activa and EsPredeterminada to true.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            Activa = true,
                            Color = "#4CAF50",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            FuenteCalculo = "Abonados",
                            Icono = "💰",
                            Nombre = "Abonados",
                            Orden = 1,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 2,
                            Activa = true,
                            Color = "#2196F3",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            FuenteCalculo = "Patrocinadores",
                            Icono = "🤝",
                            Nombre = "Patrocinios",
                            Orden = 2,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 3,
                            Activa = true,
                            Color = "#FF9800",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            FuenteCalculo = "Entradas",
                            Icono = "🎫",
                            Nombre = "Entradas",
                            Orden = 3,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 4,
                            Activa = true,
                            Color = "#9C27B0",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🏛️",
                            Nombre = "Subvenciones",
                            Orden = 4,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 5,
                            Activa = true,
                            Color = "#00BCD4",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "👕",
                            Nombre = "Merchandising",
                            Orden = 5,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 6,
                            Activa = true,
                            Color = "#E91E63",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            FuenteCalculo = "Sorteos",
                            Icono = "🎲",
                            Nombre = "Sorteos y Rifas",
                            Orden = 6,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 7,
                            Activa = true,
                            Color = "#FF5722",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            FuenteCalculo = "CartelPublicitario",
                            Icono = "📣",
                            Nombre = "Cartel Publicitario",
                            Orden = 7,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 8,
                            Activa = true,
                            Color = "#795548",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            FuenteCalculo = "Lonas",
                            Icono = "🖼️",
                            Nombre = "Lonas de Campo",
                            Orden = 8,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 9,
                            Activa = true,
                            Color = "#607D8B",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "📋",
                            Nombre = "Otros Ingresos",
                            Orden = 99,
                            Tipo = 0
                        },
                        new
                        {
                            Id = 10,
                            Activa = true,
                            Color = "#F44336",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "⚽",
                            Nombre = "Plantilla Deportiva",
                            Orden = 1,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 11,
                            Activa = true,
                            Color = "#3F51B5",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🏟️",
                            Nombre = "Instalaciones",
                            Orden = 2,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 12,
                            Activa = true,
                            Color = "#009688",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🚌",
                            Nombre = "Desplazamientos",
                            Orden = 3,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 13,
                            Activa = true,
                            Color = "#FF9800",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "📢",
                            Nombre = "Marketing",
                            Orden = 4,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 14,
                            Activa = true,
                            Color = "#607D8B",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🏢",
                            Nombre = "Administración",
                            Orden = 5,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 15,
                            Activa = true,
                            Color = "#CDDC39",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🧾",
                            Nombre = "Arbitraje",
                            Orden = 6,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 16,
                            Activa = true,
                            Color = "#8BC34A",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🎓",
                            Nombre = "Escuela Deportiva",
                            Orden = 7,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 17,
                            Activa = true,
                            Color = "#673AB7",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🛡️",
                            Nombre = "Seguros y Licencias",
                            Orden = 8,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 18,
                            Activa = true,
                            Color = "#03A9F4",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "🎽",
                            Nombre = "Material Deportivo",
                            Orden = 9,
                            Tipo = 1
                        },
                        new
                        {
                            Id = 19,
                            Activa = true,
                            Color = "#9E9E9E",
                            EsPredeterminada = true,
                            FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc),
                            Icono = "📋",
                            Nombre = "Otros Gastos",
                            Orden = 99,
                            Tipo = 1
                        });
                });

            // Table Configuracion, a settings table seeded with a single row, Id 1. Most of its
            // text columns are NOT NULL text with no length limit, and the seed supplies a value
            // for each of them.
            modelBuilder.Entity("ClubManager.Models.Configuracion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("AutoBackup")
                        .HasColumnType("boolean");

                    b.Property<bool>("ConfirmarEliminaciones")
                        .HasColumnType("boolean");

                    // Unbounded text that is NOT NULL; inserts must supply a non-null string.
                    b.Property<string>("DireccionClub")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("EmailClub")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaModificacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("FormatoNumeroSocio")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("LogoClub")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<bool>("MostrarAyudas")
                        .HasColumnType("boolean");

                    b.Property<string>("NombreClub")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<bool>("NumeracionAutomatica")
                        .HasColumnType("boolean");

                    // OpcionesImpresion is jsonb. PostgreSQL parses and validates the JSON on
                    // write and stores it in binary form, so whitespace and key order are not kept
                    // when it is read back.
                    b.Property<string>("OpcionesImpresion")
                        .IsRequired()
                        .HasColumnType("jsonb");

                    b.Property<string>("RutaEscudo")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("TelefonoClub")
                        .IsRequired()
                        .HasColumnType("text");

                    // Nullable TemporadaId with no relationship declared in this model.
                    b.Property<int?>("TemporadaId")
                        .HasColumnType("integer");

                    // Required text with no length limit, like most columns in this table.
                    b.Property<string>("Version")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("WebClub")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    b.ToTable("Configuracion");

                    // The single seed row holds the OpcionesImpresion JSON as an escaped C#
                    // string; it must remain valid JSON, or the jsonb insert fails.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            AutoBackup = true,
                            ConfirmarEliminaciones = true,
                            DireccionClub = "",
                            EmailClub = "",
                            FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            FechaModificacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            FormatoNumeroSocio = "###000",
                            LogoClub = "",
                            MostrarAyudas = true,
                            NombreClub = "Mi Club Deportivo",
                            NumeracionAutomatica = true,
                            OpcionesImpresion = "{\"ImpresoraPredeterminada\":null,\"Tama\\u00F1oPapelTarjetas\":null,\"OrientacionTarjetas\":null,\"CalidadTarjetas\":0,\"ImpresionColorTarjetas\":false,\"TarjetasPorPagina\":0,\"EspaciadoHorizontalTarjetas\":0,\"EspaciadoVerticalTarjetas\":0,\"MarcarComoImpresoAutomaticamente\":false,\"MostrarVistaPreviaTarjetas\":false,\"GuardarCopiaDigitalTarjetas\":false,\"RutaCopiasDigitalesTarjetas\":null,\"ImpresoraListados\":null,\"Tama\\u00F1oPapelListados\":null,\"OrientacionListados\":null,\"MostrarVistaPreviaListados\":false,\"ImpresionColorListados\":false,\"IncluirEstadisticasListados\":false,\"ImpresoraEntradas\":null,\"Tama\\u00F1oPapelEntradas\":null,\"DpiEntradas\":0,\"OrientacionEntradas\":null,\"ImpresionColorEntradas\":false,\"MostrarVistaPreviaEntradas\":false,\"ImpresorasDisponibles\":[],\"Tama\\u00F1oFuenteTexto\":10,\"Tama\\u00F1oFuenteTabla\":9,\"Tama\\u00F1oFuenteEncabezado\":12,\"MargenIzquierdoListados\":40,\"MargenSuperiorListados\":40,\"MargenDerechoListados\":40,\"MargenInferiorListados\":40}",
                            RutaEscudo = "",
                            TelefonoClub = "",
                            Version = "1.0",
                            WebClub = ""
                        });
                });

            // Table ConfiguracionControlAcceso, another single-row settings table seeded with Id
            // 1.
            modelBuilder.Entity("ClubManager.Models.ConfiguracionControlAcceso", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Required unbounded text.
                    b.Property<string>("CarpetaRegistros")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<bool>("ExportarRegistroAlFinalizar")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaModificacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<bool>("GuardarRegistroAutomatico")
                        .HasColumnType("boolean");

                    b.Property<int>("IntervaloLecturaNfc")
                        .HasColumnType("integer");

                    b.Property<int>("MaxIntentosPorMinuto")
                        .HasColumnType("integer");

                    b.Property<bool>("ModoPantallaCompleta")
                        .HasColumnType("boolean");

                    b.Property<bool>("MonitoreoContinuoNfc")
                        .HasColumnType("boolean");

                    b.Property<bool>("MostrarEstadisticas")
                        .HasColumnType("boolean");

                    b.Property<bool>("PermitirAccesoSinNfc")
                        .HasColumnType("boolean");

                    b.Property<bool>("PermitirSoloUnAccesoPorPartido")
                        .HasColumnType("boolean");

                    // Nullable text; the seed row does not set it, so it starts as null.
                    b.Property<string>("PinAccesoHash")
                        .HasColumnType("text");

                    b.Property<bool>("RegistrarSalidas")
                        .HasColumnType("boolean");

                    b.Property<bool>("ReproducirSonidos")
                        .HasColumnType("boolean");

                    b.Property<int>("TiempoEsperaSegundos")
                        .HasColumnType("integer");

                    b.Property<int>("TiempoPantallaResultado")
                        .HasColumnType("integer");

                    b.Property<bool>("ValidarFechaAbono")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.ToTable("ConfiguracionControlAcceso");

                    // Seeded integers such as IntervaloLecturaNfc, MaxIntentosPorMinuto and
                    // TiempoEsperaSegundos are stored as given; the schema adds no range checks.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            CarpetaRegistros = "",
                            ExportarRegistroAlFinalizar = false,
                            FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            FechaModificacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            GuardarRegistroAutomatico = true,
                            IntervaloLecturaNfc = 500,
                            MaxIntentosPorMinuto = 3,
                            ModoPantallaCompleta = true,
                            MonitoreoContinuoNfc = true,
                            MostrarEstadisticas = true,
                            PermitirAccesoSinNfc = true,
                            PermitirSoloUnAccesoPorPartido = true,
                            RegistrarSalidas = false,
                            ReproducirSonidos = true,
                            TiempoEsperaSegundos = 3,
                            TiempoPantallaResultado = 3,
                            ValidarFechaAbono = true
                        });
                });

            // Table DashboardLayouts: a layout stored as JSON text for a Usuario. Rows are deleted
            // together with their user.
            modelBuilder.Entity("ClubManager.Models.DashboardLayout", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("FechaModificacion")
                        .HasColumnType("timestamp with time zone");

                    // Plain text rather than jsonb, so PostgreSQL does not check that the content
                    // is JSON.
                    b.Property<string>("JsonLayout")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<int>("UsuarioId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    // Not unique, so the schema allows more than one layout row per user.
                    b.HasIndex("UsuarioId");

                    b.ToTable("DashboardLayouts");
                });

            // Table Encuestas. TemporadaId is a required integer, but no index or relationship to
            // Temporada is declared, so deleting a season does not remove surveys through the
            // database.
            modelBuilder.Entity("ClubManager.Models.Encuesta", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Required text of up to 20 characters.
                    b.Property<string>("ColorTema")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // Descripcion allows 2000 characters, twice the size of the message columns
                    // below.
                    b.Property<string>("Descripcion")
                        .HasMaxLength(2000)
                        .HasColumnType("character varying(2000)");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // FechaInicio and FechaFin are both nullable, and the schema does not check
                    // their order.
                    b.Property<DateTime?>("FechaFin")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaInicio")
                        .HasColumnType("timestamp with time zone");

                    b.Property<int>("LimiteRespuestas")
                        .HasColumnType("integer");

                    b.Property<string>("MensajeAgradecimiento")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("MensajeBienvenida")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<bool>("MostrarResultadosAlFinalizar")
                        .HasColumnType("boolean");

                    b.Property<bool>("MostrarResultadosEnWeb")
                        .HasColumnType("boolean");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<bool>("PermiteMultiplesRespuestas")
                        .HasColumnType("boolean");

                    b.Property<bool>("PermiteRespuestaAnonima")
                        .HasColumnType("boolean");

                    b.Property<bool>("RequiereLogin")
                        .HasColumnType("boolean");

                    b.Property<bool>("SoloAbonados")
                        .HasColumnType("boolean");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<bool>("VisibleEnWeb")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.ToTable("Encuestas");
                });

            // Table EncuestaOpciones: choice rows of an EncuestaPregunta, removed together with
            // their question.
            modelBuilder.Entity("ClubManager.Models.EncuestaOpcion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<int>("PreguntaId")
                        .HasColumnType("integer");

                    b.Property<string>("Texto")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.HasKey("Id");

                    b.HasIndex("PreguntaId");

                    b.ToTable("EncuestaOpciones");
                });

            // Table EncuestaPreguntas, cascading from Encuesta. MaxCaracteres is nullable.
            modelBuilder.Entity("ClubManager.Models.EncuestaPregunta", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Descripcion")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int>("EncuestaId")
                        .HasColumnType("integer");

                    b.Property<string>("EtiquetaMaxima")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("EtiquetaMinima")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int?>("MaxCaracteres")
                        .HasColumnType("integer");

                    b.Property<bool>("Obligatoria")
                        .HasColumnType("boolean");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<string>("Placeholder")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<string>("Texto")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<int>("TipoPregunta")
                        .HasColumnType("integer");

                    // ValorMinimo and ValorMaximo are non-nullable integers with no database check
                    // that the minimum is not above the maximum.
                    b.Property<int>("ValorMaximo")
                        .HasColumnType("integer");

                    b.Property<int>("ValorMinimo")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("EncuestaId");

                    b.ToTable("EncuestaPreguntas");
                });

            // Table EncuestaRespuestas: one response row, deleted together with its Encuesta. The
            // relationship section gives it no navigation back to the survey.
            modelBuilder.Entity("ClubManager.Models.EncuestaRespuesta", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Completada")
                        .HasColumnType("boolean");

                    // Respondent email and name are optional.
                    b.Property<string>("EmailRespondente")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("EncuestaId")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaRespuesta")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("NombreRespondente")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.HasKey("Id");

                    b.HasIndex("EncuestaId");

                    b.ToTable("EncuestaRespuestas");
                });

            // Table EncuestaRespuestaDetalles: answer values inside a response. Only RespuestaId
            // is a foreign key; PreguntaId and the nullable OpcionId are plain integers here.
            modelBuilder.Entity("ClubManager.Models.EncuestaRespuestaDetalle", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int?>("OpcionId")
                        .HasColumnType("integer");

                    b.Property<int>("PreguntaId")
                        .HasColumnType("integer");

                    b.Property<int>("RespuestaId")
                        .HasColumnType("integer");

                    // Unbounded text, nullable.
                    b.Property<string>("TextoRespuesta")
                        .HasColumnType("text");

                    b.Property<DateTime?>("ValorFecha")
                        .HasColumnType("timestamp with time zone");

                    // numeric without precision or scale keeps whatever digits are written, within
                    // PostgreSQL's numeric limits.
                    b.Property<decimal?>("ValorNumerico")
                        .HasColumnType("numeric");

                    b.HasKey("Id");

                    b.HasIndex("RespuestaId");

                    b.ToTable("EncuestaRespuestaDetalles");
                });

            // Table Entradas: ticket rows of a TipoEntrada, deleted together with it.
            modelBuilder.Entity("ClubManager.Models.Entrada", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Required unbounded text with no index or uniqueness rule, unlike the barcode
                    // columns of Abonado and Bono.
                    b.Property<string>("CodigoBarras")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<bool>("Impreso")
                        .HasColumnType("boolean");

                    b.Property<int>("TipoEntradaId")
                        .HasColumnType("integer");

                    // Usada and Impreso are non-nullable booleans.
                    b.Property<bool>("Usada")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.HasIndex("TipoEntradaId");

                    b.ToTable("Entradas");
                });

            // Table Equipos, each tied to a required season and deleted with it.
            modelBuilder.Entity("ClubManager.Models.Equipo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Ciudad")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Entrenador")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // A plain boolean; the schema does not limit how many rows set it.
                    b.Property<bool>("EsEquipoPropio")
                        .HasColumnType("boolean");

                    b.Property<string>("Estadio")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Fundacion")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("Presidente")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("RutaEscudo")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("RutaFoto")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<string>("Web")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Equipos");
                });

            // Table EquiposImagenes: image rows of an Equipo with a required free-text Tipo,
            // removed when their Equipo is deleted.
            modelBuilder.Entity("ClubManager.Models.EquipoImagen", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Image data kept as unbounded text.
                    b.Property<string>("DataUri")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<int>("EquipoId")
                        .HasColumnType("integer");

                    b.Property<string>("Tipo")
                        .IsRequired()
                        .HasColumnType("text");

                    b.HasKey("Id");

                    b.HasIndex("EquipoId");

                    b.ToTable("EquiposImagenes");
                });

            // Table GanadoresSorteo. ParticipanteId and PremioId are foreign keys with cascade
            // delete. SorteoId is a plain integer with no index or relationship, and
            // NumeroGanador, RangoDesde and RangoHasta are nullable.
            modelBuilder.Entity("ClubManager.Models.GanadorSorteo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("FechaResolucion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("MetodoUtilizado")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<int?>("NumeroGanador")
                        .HasColumnType("integer");

                    b.Property<int>("ParticipanteId")
                        .HasColumnType("integer");

                    b.Property<bool>("PremioEntregado")
                        .HasColumnType("boolean");

                    b.Property<int>("PremioId")
                        .HasColumnType("integer");

                    b.Property<int?>("RangoDesde")
                        .HasColumnType("integer");

                    b.Property<int?>("RangoHasta")
                        .HasColumnType("integer");

                    b.Property<int>("SorteoId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("ParticipanteId");

                    b.HasIndex("PremioId");

                    b.ToTable("GanadoresSorteo");
                });

            // Table Gestores, per season. Abonado and AbonadoGeneral rows may point here, and
            // their GestorId becomes null when a Gestor is deleted.
            modelBuilder.Entity("ClubManager.Models.Gestor", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Gestores");
                });

            // Table HistorialAcciones with required Accion, Resultado and TipoAccion text. Each
            // row needs a UsuarioId and is deleted together with that Usuario.
            modelBuilder.Entity("ClubManager.Models.HistorialAccion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Accion")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("character varying(300)");

                    // Detalles allows up to 2000 characters.
                    b.Property<string>("Detalles")
                        .HasMaxLength(2000)
                        .HasColumnType("character varying(2000)");

                    b.Property<string>("Entidad")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int?>("EntidadId")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaHora")
                        .HasColumnType("timestamp with time zone");

                    // Optional machine name of up to 100 characters.
                    b.Property<string>("NombreMaquina")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Resultado")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<string>("TipoAccion")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<int>("UsuarioId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("UsuarioId");

                    b.ToTable("HistorialAcciones");
                });

            // Table ImagenesPlantilla: image rows with two nullable foreign keys,
            // PlantillaEntradaId and PlantillaTarjetaId. The schema lets a row reference a ticket
            // template, a card template, both or neither.
            modelBuilder.Entity("ClubManager.Models.ImagenPlantilla", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("DataUri")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Nombre")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int?>("PlantillaEntradaId")
                        .HasColumnType("integer");

                    b.Property<int?>("PlantillaTarjetaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("PlantillaEntradaId");

                    b.HasIndex("PlantillaTarjetaId");

                    b.ToTable("ImagenesPlantilla");
                });

            // Table LonasCampo. Ancho and Alto are double precision values, Ubicacion and Estado
            // are integers, and PrecioPorMes is decimal(10,2).
            modelBuilder.Entity("ClubManager.Models.LonaCampo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<double>("Alto")
                        .HasColumnType("double precision");

                    b.Property<double>("Ancho")
                        .HasColumnType("double precision");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaPago")
                        .HasColumnType("timestamp with time zone");

                    // Nullable timestamp.
                    b.Property<DateTime?>("FechaUltimaInspeccion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("PersonaContacto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<decimal>("PrecioPorMes")
                        .HasColumnType("decimal(10,2)");

                    b.Property<string>("RutaFoto")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int>("Ubicacion")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("LonasCampo");
                });

            // Table LonasPatrocinador: a Patrocinador linked to a LonaCampo between FechaInicio
            // and FechaFin, both required. Deleting either the LonaCampo or the Patrocinador
            // deletes the row.
            modelBuilder.Entity("ClubManager.Models.LonaPatrocinador", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activa")
                        .HasColumnType("boolean");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaFin")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaInicio")
                        .HasColumnType("timestamp with time zone");

                    b.Property<int>("LonaCampoId")
                        .HasColumnType("integer");

                    // Non-nullable decimal(10,2) amount.
                    b.Property<decimal>("MontoMensual")
                        .HasColumnType("decimal(10,2)");

                    b.Property<int>("PatrocinadorId")
                        .HasColumnType("integer");

                    b.Property<string>("PersonaContacto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.HasKey("Id");

                    b.HasIndex("LonaCampoId");

                    b.HasIndex("PatrocinadorId");

                    b.ToTable("LonasPatrocinador");
                });

            // Table ParticipantesSorteo, deleted together with its Sorteo. NumeroDesde and
            // NumeroHasta are nullable.
            modelBuilder.Entity("ClubManager.Models.ParticipanteSorteo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<DateTime>("FechaInscripcion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("NombreCompleto")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<int?>("NumeroDesde")
                        .HasColumnType("integer");

                    b.Property<int?>("NumeroHasta")
                        .HasColumnType("integer");

                    // Required, up to 50 characters; no unique index covers it.
                    b.Property<string>("NumeroTicket")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<bool>("Pagado")
                        .HasColumnType("boolean");

                    b.Property<int>("SorteoId")
                        .HasColumnType("integer");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.HasKey("Id");

                    b.HasIndex("SorteoId");

                    b.ToTable("ParticipantesSorteo");
                });

            // Table Partidos, cascading from Temporada. Team names are stored in their own
            // required columns next to the team id columns.
            modelBuilder.Entity("ClubManager.Models.Partido", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Non-nullable integer; the schema applies no range check.
                    b.Property<int>("AforoTotal")
                        .HasColumnType("integer");

                    b.Property<string>("Ciudad")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Competicion")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("ControlDobleEntrada")
                        .HasColumnType("boolean");

                    b.Property<int>("DuracionEstimada")
                        .HasColumnType("integer");

                    b.Property<string>("EntrenadorLocal")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("EntrenadorVisitante")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Estadio")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("FechaFinVenta")
                        .HasColumnType("timestamp with time zone");

                    // FechaHoraInicio is required, while the venta and puertas timestamps around
                    // it are nullable.
                    b.Property<DateTime>("FechaHoraInicio")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaInicioVenta")
                        .HasMaxLength(100)
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("HoraAperturaPuertas")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("HoraCierrePuertas")
                        .HasColumnType("timestamp with time zone");

                    // IdEquipoLocal and IdEquipoVisitante are plain integers with no relationship
                    // to Equipo in this model.
                    b.Property<int>("IdEquipoLocal")
                        .HasColumnType("integer");

                    b.Property<int>("IdEquipoVisitante")
                        .HasColumnType("integer");

                    // Jornada allows 50 characters here against 20 in CartelPartido.
                    b.Property<string>("Jornada")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    // Both scores are nullable integers.
                    b.Property<int?>("MarcadorLocal")
                        .HasColumnType("integer");

                    b.Property<int?>("MarcadorVisitante")
                        .HasColumnType("integer");

                    b.Property<string>("NombreLocal")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("NombreVisitante")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("RegistroAccesosEnBD")
                        .HasColumnType("boolean");

                    b.Property<bool>("RegistroSocios")
                        .HasColumnType("boolean");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Partidos");
                });

            // Table PartidosAbonadosMultiAcceso: pairs of PartidoId and AbonadoId, each indexed
            // separately. No unique index stops the same pair from being stored twice. Deleting
            // the Partido or the Abonado deletes the row.
            modelBuilder.Entity("ClubManager.Models.PartidoAbonadoMultiAcceso", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("AbonadoId")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaAsignacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<int>("PartidoId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("AbonadoId");

                    b.HasIndex("PartidoId");

                    b.ToTable("PartidosAbonadosMultiAcceso");
                });

            // Table Patrocinadores. TemporadaId is required but has no index or relationship in
            // this model. CartelPatrocinador and LonaPatrocinador rows cascade from here.
            modelBuilder.Entity("ClubManager.Models.Patrocinador", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<bool>("EstaPagado")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // FechaFin is nullable while FechaInicio is required.
                    b.Property<DateTime?>("FechaFin")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaInicio")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaPago")
                        .HasColumnType("timestamp with time zone");

                    b.Property<decimal>("MontoPatrocinio")
                        .HasColumnType("decimal(10,2)");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<string>("PersonaContacto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("RutaFoto")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("RutaLogo")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("SitioWeb")
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int>("TipoPatrocinador")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.ToTable("Patrocinadores");
                });

            // Table Peñas with only a required name and a season. Abonado rows reference it
            // optionally and get null when it is deleted.
            modelBuilder.Entity("ClubManager.Models.Peña", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Peñas");
                });

            // Table PlantillasEntrada: ticket templates with a design held as JSON text and a size
            // in centimetres. The category link uses Restrict, so a CategoriaPlantilla in use
            // cannot be deleted.
            modelBuilder.Entity("ClubManager.Models.PlantillaEntradaBD", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<double>("AltoCm")
                        .HasColumnType("double precision");

                    b.Property<double>("AnchoCm")
                        .HasColumnType("double precision");

                    b.Property<int>("CategoriaPlantillaId")
                        .HasColumnType("integer");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    // A plain boolean; nothing in the schema limits how many rows are marked as
                    // the default.
                    b.Property<bool>("EsPredeterminada")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaModificacion")
                        .HasColumnType("timestamp with time zone");

                    // Required unbounded text, not jsonb, so PostgreSQL does not validate it as
                    // JSON.
                    b.Property<string>("JsonDiseno")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.HasKey("Id");

                    b.HasIndex("CategoriaPlantillaId");

                    b.ToTable("PlantillasEntrada");
                });

            // Table PlantillasTarjeta: card templates with a JSON design and a size in pixels
            // (AnchoPx, AltoPx), also restricted on category delete.
            modelBuilder.Entity("ClubManager.Models.PlantillaTarjetaBD", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<double>("AltoPx")
                        .HasColumnType("double precision");

                    b.Property<double>("AnchoPx")
                        .HasColumnType("double precision");

                    b.Property<int>("CategoriaPlantillaId")
                        .HasColumnType("integer");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<bool>("EsPredeterminada")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaModificacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("JsonDiseno")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.HasKey("Id");

                    b.HasIndex("CategoriaPlantillaId");

                    b.ToTable("PlantillasTarjeta");
                });

            // Table PremiosSorteo: prize rows of a Sorteo, deleted with it. ValorEstimado is an
            // optional decimal(10,2).
            modelBuilder.Entity("ClubManager.Models.PremioSorteo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("Cantidad")
                        .HasColumnType("integer");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<int>("SorteoId")
                        .HasColumnType("integer");

                    b.Property<decimal?>("ValorEstimado")
                        .HasColumnType("decimal(10,2)");

                    b.HasKey("Id");

                    b.HasIndex("SorteoId");

                    b.ToTable("PremiosSorteo");
                });

            // Table Presupuestos, per season. Escenario and Estado are integers, and the approval
            // and closing dates are nullable.
            modelBuilder.Entity("ClubManager.Models.Presupuesto", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int>("Escenario")
                        .HasColumnType("integer");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("FechaAprobacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaCierre")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Presupuestos");
                });

            // Table PresupuestosLinea: one line under a Presupuesto and a CategoriaPresupuesto. It
            // is deleted when either of them is deleted.
            modelBuilder.Entity("ClubManager.Models.PresupuestoLinea", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Plain booleans and integers (AutoCalculado, Orden, Prioridad) with no
                    // constraints beyond NOT NULL.
                    b.Property<bool>("AutoCalculado")
                        .HasColumnType("boolean");

                    b.Property<int>("CategoriaPresupuestoId")
                        .HasColumnType("integer");

                    b.Property<string>("Concepto")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // decimal(12,2) holds up to 9,999,999,999.99. ImporteRealAnterior is the only
                    // nullable amount.
                    b.Property<decimal>("ImportePresupuestado")
                        .HasColumnType("decimal(12,2)");

                    b.Property<decimal>("ImporteReal")
                        .HasColumnType("decimal(12,2)");

                    b.Property<decimal?>("ImporteRealAnterior")
                        .HasColumnType("decimal(12,2)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    b.Property<int>("PresupuestoId")
                        .HasColumnType("integer");

                    b.Property<int>("Prioridad")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("CategoriaPresupuestoId");

                    b.HasIndex("PresupuestoId");

                    b.ToTable("PresupuestosLinea");
                });

            // Table PresupuestoMensuales: monthly amounts of a line, with Mes as a plain integer.
            // No unique index stops two rows for the same line and month.
            modelBuilder.Entity("ClubManager.Models.PresupuestoMensual", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<decimal>("ImportePresupuestado")
                        .HasColumnType("decimal(12,2)");

                    b.Property<decimal>("ImporteReal")
                        .HasColumnType("decimal(12,2)");

                    b.Property<int>("Mes")
                        .HasColumnType("integer");

                    b.Property<int>("PresupuestoLineaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("PresupuestoLineaId");

                    b.ToTable("PresupuestoMensuales");
                });

            // Table RefreshTokensWeb: tokens of a UsuarioWeb with an expiry and a Revocado flag,
            // deleted together with that user.
            modelBuilder.Entity("ClubManager.Models.RefreshTokenWeb", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaExpiracion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<bool>("Revocado")
                        .HasColumnType("boolean");

                    // Required, up to 500 characters. Only UsuarioWebId is indexed, so queries by
                    // Token have no index to use.
                    b.Property<string>("Token")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<int>("UsuarioWebId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.HasIndex("UsuarioWebId");

                    b.ToTable("RefreshTokensWeb");
                });

            // Table RegistrosAccesoPartido: access rows for a Partido. Four nullable foreign keys
            // (AbonadoGeneralId, AbonadoId, AlumnoEscuelaId, EntradaPartidoId) reference the
            // different record types an access can relate to. The schema does not require exactly
            // one of them to be set.
            modelBuilder.Entity("ClubManager.Models.RegistroAccesoPartido", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int?>("AbonadoGeneralId")
                        .HasColumnType("integer");

                    b.Property<int?>("AbonadoId")
                        .HasColumnType("integer");

                    b.Property<int?>("AlumnoEscuelaId")
                        .HasColumnType("integer");

                    b.Property<int?>("EntradaPartidoId")
                        .HasColumnType("integer");

                    b.Property<DateTime>("FechaAcceso")
                        .HasColumnType("timestamp with time zone");

                    // Optional name text of up to 100 characters, with TipoAcceso limited to 20.
                    b.Property<string>("NombrePersona")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("PartidoId")
                        .HasColumnType("integer");

                    b.Property<string>("TipoAcceso")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.HasKey("Id");

                    b.HasIndex("AbonadoGeneralId");

                    b.HasIndex("AbonadoId");

                    b.HasIndex("AlumnoEscuelaId");

                    b.HasIndex("EntradaPartidoId");

                    b.HasIndex("PartidoId");

                    b.ToTable("RegistrosAccesoPartido");
                });

            // Table SolicitudesAbonado, holding its own personal data fields, photo, and the
            // requested peña and subscription type as text. AbonadoAnteriorId and AbonadoCreadoId
            // are plain nullable integers without relationships, and Token is required, up to 50
            // characters.
            modelBuilder.Entity("ClubManager.Models.SolicitudAbonado", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<int?>("AbonadoAnteriorId")
                        .HasColumnType("integer");

                    b.Property<int?>("AbonadoCreadoId")
                        .HasColumnType("integer");

                    b.Property<string>("Apellidos")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // varchar(2000) rather than jsonb, so PostgreSQL does not check the content.
                    b.Property<string>("CampanasSeleccionJson")
                        .HasMaxLength(2000)
                        .HasColumnType("character varying(2000)");

                    b.Property<string>("DNI")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<string>("Direccion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    // Nullable here, unlike the required FechaNacimiento of Abonado.
                    b.Property<DateTime?>("FechaNacimiento")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaResolucion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaSolicitud")
                        .HasColumnType("timestamp with time zone");

                    // Photo bytes stored inline as bytea.
                    b.Property<byte[]>("Foto")
                        .HasColumnType("bytea");

                    // Up to 50 characters.
                    b.Property<string>("IpOrigen")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<string>("MotivoRechazo")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    // Free text of up to 100 characters, not a key to Peña; TipoAbonoSolicitado
                    // below is likewise text rather than a key to TipoAbono.
                    b.Property<string>("PeñaSolicitada")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("TallaCamiseta")
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int>("Tipo")
                        .HasColumnType("integer");

                    b.Property<string>("TipoAbonoSolicitado")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("Token")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("SolicitudesAbonado");
                });

            // Table Sorteos, per season, with a cover image stored inline as bytea. MatrizFilas,
            // MatrizColumnas, NumeroInicial and NumerosPorTira are plain integers with no
            // cross-column checks.
            modelBuilder.Entity("ClubManager.Models.Sorteo", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(2000)
                        .HasColumnType("character varying(2000)");

                    b.Property<int>("Estado")
                        .HasColumnType("integer");

                    b.Property<DateTime?>("FechaCierre")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaInicio")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaResolucion")
                        .HasColumnType("timestamp with time zone");

                    // Nullable bytea, so a raffle row can exist without an image.
                    b.Property<byte[]>("ImagenPortada")
                        .HasColumnType("bytea");

                    b.Property<int>("MatrizColumnas")
                        .HasColumnType("integer");

                    b.Property<int>("MatrizFilas")
                        .HasColumnType("integer");

                    b.Property<int>("MaxParticipantes")
                        .HasColumnType("integer");

                    b.Property<int>("MetodoResolucion")
                        .HasColumnType("integer");

                    b.Property<bool>("MostrarParticipantesEnWeb")
                        .HasColumnType("boolean");

                    b.Property<bool>("MostrarResultadosEnWeb")
                        .HasColumnType("boolean");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(200)
                        .HasColumnType("character varying(200)");

                    b.Property<int>("NumeroInicial")
                        .HasColumnType("integer");

                    b.Property<int>("NumerosPorTira")
                        .HasColumnType("integer");

                    b.Property<string>("Observaciones")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<int>("Orden")
                        .HasColumnType("integer");

                    // Non-nullable decimal(10,2), up to 99,999,999.99.
                    b.Property<decimal>("PrecioParticipacion")
                        .HasColumnType("decimal(10,2)");

                    b.Property<string>("ReglasTexto")
                        .HasMaxLength(1000)
                        .HasColumnType("character varying(1000)");

                    b.Property<bool>("SoloAbonados")
                        .HasColumnType("boolean");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<int>("Tipo")
                        .HasColumnType("integer");

                    b.Property<bool>("VisibleEnWeb")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("Sorteos");
                });

            // Table Temporadas. Many tables reference it with cascade delete, so removing a season
            // removes its subscribers, teams, matches, raffles, budgets and more. AlumnoEscuela
            // uses Restrict instead, so while students remain the delete is refused.
            modelBuilder.Entity("ClubManager.Models.Temporada", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<bool>("EsActiva")
                        .HasColumnType("boolean");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    // FechaInicio and FechaFin are both required, and the schema does not check
                    // their order. EsActiva is a plain boolean with no uniqueness rule.
                    b.Property<DateTime>("FechaFin")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaInicio")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    b.HasKey("Id");

                    b.ToTable("Temporadas");
                });

            // Table TiposAbono, per season. Abonado and AbonadoGeneral rows reference it
            // optionally and get null when it is deleted.
            modelBuilder.Entity("ClubManager.Models.TipoAbono", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // decimal(5,2) holds up to 999.99. PrecioRenovacion is also optional, while
                    // TipoDescuentoRenovacion is required text of up to 20 characters.
                    b.Property<decimal?>("PorcentajeDescuentoRenovacion")
                        .HasColumnType("decimal(5,2)");

                    b.Property<decimal>("Precio")
                        .HasColumnType("decimal(10,2)");

                    b.Property<decimal?>("PrecioRenovacion")
                        .HasColumnType("decimal(10,2)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.Property<bool>("TieneDescuentoRenovacion")
                        .HasColumnType("boolean");

                    b.Property<string>("TipoDescuentoRenovacion")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<bool>("VisibleEnWeb")
                        .HasColumnType("boolean");

                    b.HasKey("Id");

                    b.HasIndex("TemporadaId");

                    b.ToTable("TiposAbono");
                });

            // Table TiposBono. TemporadaId is a required integer with no relationship or index.
            // Deleting a TipoBono deletes its Bonos.
            modelBuilder.Entity("ClubManager.Models.TipoBono", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    // Color and Icono are required text of 20 and 10 characters.
                    b.Property<string>("Color")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    b.Property<string>("Descripcion")
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<DateTime?>("FechaValidezDesde")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime?>("FechaValidezHasta")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Icono")
                        .IsRequired()
                        .HasMaxLength(10)
                        .HasColumnType("character varying(10)");

                    // Non-nullable integer; the schema does not compare it with the UsosTotales of
                    // related Bonos.
                    b.Property<int>("MaxUsos")
                        .HasColumnType("integer");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<decimal>("Precio")
                        .HasColumnType("decimal(10,2)");

                    b.Property<int>("TemporadaId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    b.ToTable("TiposBono");
                });

            // Table TiposEntrada: a ticket type of a Partido, optionally bound to a
            // PlantillaEntradaBD.
            modelBuilder.Entity("ClubManager.Models.TipoEntrada", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Required unbounded text.
                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<int>("PartidoId")
                        .HasColumnType("integer");

                    b.Property<int?>("PlantillaEntradaId")
                        .HasColumnType("integer");

                    // numeric with no precision or scale, unlike the decimal(10,2) prices
                    // elsewhere.
                    b.Property<decimal>("Precio")
                        .HasColumnType("numeric");

                    b.HasKey("Id");

                    b.HasIndex("PartidoId");

                    b.HasIndex("PlantillaEntradaId");

                    b.ToTable("TiposEntrada");
                });

            // Table UserPermissions: one boolean column per permission plus UsuarioId.
            modelBuilder.Entity("ClubManager.Models.UserPermissions", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    // Each permission is a NOT NULL boolean; EF Core writes every flag on insert,
                    // so a flag the entity leaves unset is stored as false.
                    b.Property<bool>("CanAccessAbonados")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessAbonadosGenerales")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessBackupRestore")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessBonos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessCampanas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessCartelPartidos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessCartelPublicitario")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessConfiguracion")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessConfiguracionImpresion")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessControlAcceso")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessControlAccesoAvanzado")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessDashboard")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessDashboardWidgets")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessEncuestas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessEquipos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessEscuelas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessEstadisticas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessEstadisticasAvanzadas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessGestores")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessHistorial")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessIntegraciones")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessLonasCampo")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessNotificaciones")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessPartidos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessPatrocinadores")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessPeticionesWeb")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessPeñas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessPlantillas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessPresupuestos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessReportes")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessSoporte")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessSorteos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessTemplates")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessTemporadas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessTiposAbono")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanAccessUsuarios")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanChangeLicense")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanConfigureControlAcceso")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanConfigureControlAccesoAvanzado")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanConfigureDashboardWidgets")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanCreateAbonados")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanCreateBackups")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanDelete")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanDeleteAbonados")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanDeleteBackups")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanEdit")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanEditAbonados")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanEditWeb")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanExport")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanExportData")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanExportRegistrosAcceso")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanGenerateReportes")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanImportData")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageAbonadosGenerales")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageBonos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageEncuestas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageEscuelas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageIntegraciones")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageNotificaciones")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManagePartidos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManagePlantillas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManagePresupuestos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageSeasons")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanManageSorteos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanOperateControlAcceso")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanPrint")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanPrintBonos")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanRequestSoporte")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanRestoreBackups")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanViewEstadisticasAvanzadas")
                        .HasColumnType("boolean");

                    b.Property<bool>("CanViewRegistrosAcceso")
                        .HasColumnType("boolean");

                    b.Property<int>("UsuarioId")
                        .HasColumnType("integer");

                    b.HasKey("Id");

                    // Unique, which backs the one-to-one link to Usuario: a user has at most one
                    // permissions row.
                    b.HasIndex("UsuarioId")
                        .IsUnique();

                    b.ToTable("UserPermissions");

                    // Seeds permissions row Id 1 for Usuario Id 1, with every flag in the seed set
                    // to true.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            CanAccessAbonados = true,
                            CanAccessAbonadosGenerales = true,
                            CanAccessBackupRestore = true,
                            CanAccessBonos = true,
                            CanAccessCampanas = true,
                            CanAccessCartelPartidos = true,
                            CanAccessCartelPublicitario = true,
                            CanAccessConfiguracion = true,
                            CanAccessConfiguracionImpresion = true,
                            CanAccessControlAcceso = true,
                            CanAccessControlAccesoAvanzado = true,
                            CanAccessDashboard = true,
                            CanAccessDashboardWidgets = true,
                            CanAccessEncuestas = true,
                            CanAccessEquipos = true,
                            CanAccessEscuelas = true,
                            CanAccessEstadisticas = true,
                            CanAccessEstadisticasAvanzadas = true,
                            CanAccessGestores = true,
                            CanAccessHistorial = true,
                            CanAccessIntegraciones = true,
                            CanAccessLonasCampo = true,
                            CanAccessNotificaciones = true,
                            CanAccessPartidos = true,
                            CanAccessPatrocinadores = true,
                            CanAccessPeticionesWeb = true,
                            CanAccessPeñas = true,
                            CanAccessPlantillas = true,
                            CanAccessPresupuestos = true,
                            CanAccessReportes = true,
                            CanAccessSoporte = true,
                            CanAccessSorteos = true,
                            CanAccessTemplates = true,
                            CanAccessTemporadas = true,
                            CanAccessTiposAbono = true,
                            CanAccessUsuarios = true,
                            CanChangeLicense = true,
                            CanConfigureControlAcceso = true,
                            CanConfigureControlAccesoAvanzado = true,
                            CanConfigureDashboardWidgets = true,
                            CanCreateAbonados = true,
                            CanCreateBackups = true,
                            CanDelete = true,
                            CanDeleteAbonados = true,
                            CanDeleteBackups = true,
                            CanEdit = true,
                            CanEditAbonados = true,
                            CanEditWeb = true,
                            CanExport = true,
                            CanExportData = true,
                            CanExportRegistrosAcceso = true,
                            CanGenerateReportes = true,
                            CanImportData = true,
                            CanManageAbonadosGenerales = true,
                            CanManageBonos = true,
                            CanManageEncuestas = true,
                            CanManageEscuelas = true,
                            CanManageIntegraciones = true,
                            CanManageNotificaciones = true,
                            CanManagePartidos = true,
                            CanManagePlantillas = true,
                            CanManagePresupuestos = true,
                            CanManageSeasons = true,
                            CanManageSorteos = true,
                            CanOperateControlAcceso = true,
                            CanPrint = true,
                            CanPrintBonos = true,
                            CanRequestSoporte = true,
                            CanRestoreBackups = true,
                            CanViewEstadisticasAvanzadas = true,
                            CanViewRegistrosAcceso = true,
                            UsuarioId = 1
                        });
                });

            // Table Usuarios. Rol is required, up to 20 characters.
            modelBuilder.Entity("ClubManager.Models.Usuario", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<string>("Email")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<DateTime>("FechaCreacion")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("NombreCompleto")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    // Required, up to 50 characters.
                    b.Property<string>("NombreUsuario")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("character varying(50)");

                    // Unbounded text, which fits the "pbkdf2$" strings PasswordHelper.Hash
                    // produces.
                    b.Property<string>("PasswordHash")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<string>("Rol")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // Nullable, unlike the required FechaCreacion.
                    b.Property<DateTime?>("UltimoAcceso")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    b.ToTable("Usuarios");

                    // Seeds user Id 1 with the SuperAdministrador role. Its PasswordHash starts
                    // with "pbkdf2$", so PasswordHelper.Verify checks it with PBKDF2 using the
                    // iteration count embedded in the string. Changing the seeded hash here makes
                    // the next migration update that row.
                    b.HasData(
                        new
                        {
                            Id = 1,
                            Activo = true,
                            Email = "admin@sportsdesk.example",
                            FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, 0, DateTimeKind.Utc),
                            NombreCompleto = "SuperAdministrador",
                            NombreUsuario = "admin",
                            PasswordHash = "pbkdf2$350000$fhoRRfcbeAaKcDQ/T+ta/g==$lYUSv4QqV1J3LVoTpVc9Q4v+0cAR9fEG0yXJee2wWB0=",
                            Rol = "SuperAdministrador"
                        });
                });

            // Table UsuariosConectados: session rows with a start time and an optional end time;
            // no user column or relationship is declared.
            modelBuilder.Entity("ClubManager.Models.UsuarioConexion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activa")
                        .HasColumnType("boolean");

                    // Required text, so it cannot hold a foreign key to the integer Equipo.Id.
                    b.Property<string>("EquipoId")
                        .IsRequired()
                        .HasColumnType("text");

                    b.Property<DateTime?>("FechaFin")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaInicio")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    b.ToTable("UsuariosConectados");
                });

            // Table UsuariosWeb: web accounts with required Apellidos, DNI, Nombre and
            // PasswordHash (up to 500 characters).
            modelBuilder.Entity("ClubManager.Models.UsuarioWeb", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("integer");

                    NpgsqlPropertyBuilderExtensions.UseIdentityByDefaultColumn(b.Property<int>("Id"));

                    b.Property<bool>("Activo")
                        .HasColumnType("boolean");

                    b.Property<string>("Apellidos")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("DNI")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // Required, up to 150 characters.
                    b.Property<string>("Email")
                        .IsRequired()
                        .HasMaxLength(150)
                        .HasColumnType("character varying(150)");

                    // EmailConfirmado is a plain boolean; FechaExpiracionToken is nullable.
                    b.Property<bool>("EmailConfirmado")
                        .HasColumnType("boolean");

                    b.Property<DateTime?>("FechaExpiracionToken")
                        .HasColumnType("timestamp with time zone");

                    b.Property<DateTime>("FechaRegistro")
                        .HasColumnType("timestamp with time zone");

                    b.Property<string>("Nombre")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("PasswordHash")
                        .IsRequired()
                        .HasMaxLength(500)
                        .HasColumnType("character varying(500)");

                    b.Property<string>("Telefono")
                        .HasMaxLength(20)
                        .HasColumnType("character varying(20)");

                    // Confirmation and recovery tokens are nullable text of up to 100 characters.
                    b.Property<string>("TokenConfirmacion")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<string>("TokenRecuperacion")
                        .HasMaxLength(100)
                        .HasColumnType("character varying(100)");

                    b.Property<DateTime?>("UltimoAcceso")
                        .HasColumnType("timestamp with time zone");

                    b.HasKey("Id");

                    b.ToTable("UsuariosWeb");
                });

            // Relationship pass, where HasOne/WithMany pairs define foreign keys and delete rules.
            // For Abonado, deleting a Gestor, Peña or TipoAbono sets the matching column to null.
            modelBuilder.Entity("ClubManager.Models.Abonado", b =>
                {
                    b.HasOne("ClubManager.Models.Gestor", "Gestor")
                        .WithMany("Abonados")
                        .HasForeignKey("GestorId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("ClubManager.Models.Peña", "Peña")
                        .WithMany("Abonados")
                        .HasForeignKey("PeñaId")
                        .OnDelete(DeleteBehavior.SetNull);

                    // WithMany() with no argument means Temporada has no collection of Abonados;
                    // the link is navigable only from this side. Deleting the season deletes the
                    // subscriber.
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.TipoAbono", "TipoAbono")
                        .WithMany("Abonados")
                        .HasForeignKey("TipoAbonoId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Gestor");

                    b.Navigation("Peña");

                    b.Navigation("Temporada");

                    b.Navigation("TipoAbono");
                });

            // Mirrors Abonado's rules: optional Gestor and TipoAbono with SetNull, required
            // Temporada with Cascade.
            modelBuilder.Entity("ClubManager.Models.AbonadoGeneral", b =>
                {
                    b.HasOne("ClubManager.Models.Gestor", "Gestor")
                        .WithMany("AbonadosGenerales")
                        .HasForeignKey("GestorId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.TipoAbono", "TipoAbono")
                        .WithMany("AbonadosGenerales")
                        .HasForeignKey("TipoAbonoId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Gestor");

                    b.Navigation("Temporada");

                    b.Navigation("TipoAbono");
                });

            // Restrict: PostgreSQL refuses to delete a Temporada that still has AlumnoEscuela
            // rows, and with it the season's other cascading deletes.
            modelBuilder.Entity("ClubManager.Models.AlumnoEscuela", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // A Bono is deleted when its Temporada or its TipoBono is deleted; PostgreSQL accepts
            // such multiple cascade paths.
            modelBuilder.Entity("ClubManager.Models.Bono", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.TipoBono", "TipoBono")
                        .WithMany("Bonos")
                        .HasForeignKey("TipoBonoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");

                    b.Navigation("TipoBono");
                });

            modelBuilder.Entity("ClubManager.Models.Campana", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // Options cascade from Campana. CampanaSeleccion rows that point at a deleted option
            // only lose their OpcionId, through the SetNull rule below.
            modelBuilder.Entity("ClubManager.Models.CampanaOpcion", b =>
                {
                    b.HasOne("ClubManager.Models.Campana", "Campana")
                        .WithMany("Opciones")
                        .HasForeignKey("CampanaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Campana");
                });

            // A selection cascades from both Abonado and Campana, so deleting either parent
            // deletes it.
            modelBuilder.Entity("ClubManager.Models.CampanaSeleccion", b =>
                {
                    b.HasOne("ClubManager.Models.Abonado", "Abonado")
                        .WithMany()
                        .HasForeignKey("AbonadoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.Campana", "Campana")
                        .WithMany("Selecciones")
                        .HasForeignKey("CampanaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Optional link: SetNull keeps the selection and clears OpcionId.
                    b.HasOne("ClubManager.Models.CampanaOpcion", "Opcion")
                        .WithMany()
                        .HasForeignKey("OpcionId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Abonado");

                    b.Navigation("Campana");

                    b.Navigation("Opcion");
                });

            // Deleting a Bono removes its CanjeoBono rows.
            modelBuilder.Entity("ClubManager.Models.CanjeoBono", b =>
                {
                    b.HasOne("ClubManager.Models.Bono", "Bono")
                        .WithMany("Canjes")
                        .HasForeignKey("BonoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Bono");
                });

            // CartelPatrocinador cascades from three parents: the poster, the sponsor and the
            // season.
            modelBuilder.Entity("ClubManager.Models.CartelPatrocinador", b =>
                {
                    b.HasOne("ClubManager.Models.CartelPartido", "CartelPartido")
                        .WithMany("CartelPatrocinadores")
                        .HasForeignKey("CartelPartidoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.Patrocinador", "Patrocinador")
                        .WithMany("CartelPatrocinadores")
                        .HasForeignKey("PatrocinadorId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("CartelPartido");

                    b.Navigation("Patrocinador");

                    b.Navigation("Temporada");
                });

            // Deleting a season deletes its CartelPublicitario rows.
            modelBuilder.Entity("ClubManager.Models.CartelPublicitario", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // Layouts are deleted with their Usuario; Usuario has no navigation to them.
            modelBuilder.Entity("ClubManager.Models.DashboardLayout", b =>
                {
                    b.HasOne("ClubManager.Models.Usuario", "Usuario")
                        .WithMany()
                        .HasForeignKey("UsuarioId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Usuario");
                });

            // The survey tables cascade downward: Encuesta to EncuestaPregunta to EncuestaOpcion,
            // and Encuesta to EncuestaRespuesta to EncuestaRespuestaDetalle.
            modelBuilder.Entity("ClubManager.Models.EncuestaOpcion", b =>
                {
                    b.HasOne("ClubManager.Models.EncuestaPregunta", "Pregunta")
                        .WithMany("Opciones")
                        .HasForeignKey("PreguntaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Pregunta");
                });

            modelBuilder.Entity("ClubManager.Models.EncuestaPregunta", b =>
                {
                    b.HasOne("ClubManager.Models.Encuesta", "Encuesta")
                        .WithMany("Preguntas")
                        .HasForeignKey("EncuestaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Encuesta");
                });

            modelBuilder.Entity("ClubManager.Models.EncuestaRespuesta", b =>
                {
                    // null as the navigation name: EncuestaRespuesta has no property pointing to
                    // its survey, only the EncuestaId foreign key.
                    b.HasOne("ClubManager.Models.Encuesta", null)
                        .WithMany("Respuestas")
                        .HasForeignKey("EncuestaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("ClubManager.Models.EncuestaRespuestaDetalle", b =>
                {
                    // Detail rows are removed with their response, which is removed with its
                    // Encuesta.
                    b.HasOne("ClubManager.Models.EncuestaRespuesta", "Respuesta")
                        .WithMany("Detalles")
                        .HasForeignKey("RespuestaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Respuesta");
                });

            // Tickets are deleted with their TipoEntrada, which in turn cascades from Partido.
            modelBuilder.Entity("ClubManager.Models.Entrada", b =>
                {
                    b.HasOne("ClubManager.Models.TipoEntrada", "TipoEntrada")
                        .WithMany("Entradas")
                        .HasForeignKey("TipoEntradaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("TipoEntrada");
                });

            // Teams cascade from their season, and team images cascade from the team in the next
            // block.
            modelBuilder.Entity("ClubManager.Models.Equipo", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            modelBuilder.Entity("ClubManager.Models.EquipoImagen", b =>
                {
                    // EquipoImagen rows go with their Equipo.
                    b.HasOne("ClubManager.Models.Equipo", "Equipo")
                        .WithMany("Imagenes")
                        .HasForeignKey("EquipoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Equipo");
                });

            // A winner row is deleted when its participant or its prize is deleted. Both of those
            // cascade from Sorteo, so deleting a raffle clears its winners through either path.
            modelBuilder.Entity("ClubManager.Models.GanadorSorteo", b =>
                {
                    b.HasOne("ClubManager.Models.ParticipanteSorteo", "Participante")
                        .WithMany()
                        .HasForeignKey("ParticipanteId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.PremioSorteo", "Premio")
                        .WithMany("Ganadores")
                        .HasForeignKey("PremioId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Participante");

                    b.Navigation("Premio");
                });

            // Gestores cascade from their season.
            modelBuilder.Entity("ClubManager.Models.Gestor", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // History rows are deleted with the Usuario they belong to.
            modelBuilder.Entity("ClubManager.Models.HistorialAccion", b =>
                {
                    b.HasOne("ClubManager.Models.Usuario", "Usuario")
                        .WithMany("HistorialAcciones")
                        .HasForeignKey("UsuarioId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Usuario");
                });

            // No OnDelete is given for these optional links, so EF Core's default for optional
            // relationships applies. EF nulls the key on dependents it is tracking, and the
            // database itself neither cascades nor nulls. A template that untracked image rows
            // still reference cannot be deleted.
            modelBuilder.Entity("ClubManager.Models.ImagenPlantilla", b =>
                {
                    b.HasOne("ClubManager.Models.PlantillaEntradaBD", "PlantillaEntrada")
                        .WithMany("Imagenes")
                        .HasForeignKey("PlantillaEntradaId");

                    b.HasOne("ClubManager.Models.PlantillaTarjetaBD", "PlantillaTarjeta")
                        .WithMany("Imagenes")
                        .HasForeignKey("PlantillaTarjetaId");

                    b.Navigation("PlantillaEntrada");

                    b.Navigation("PlantillaTarjeta");
                });

            // Banner rows cascade from their season.
            modelBuilder.Entity("ClubManager.Models.LonaCampo", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // LonaPatrocinador rows cascade from both the LonaCampo and the Patrocinador.
            modelBuilder.Entity("ClubManager.Models.LonaPatrocinador", b =>
                {
                    b.HasOne("ClubManager.Models.LonaCampo", "LonaCampo")
                        .WithMany("LonasPatrocinador")
                        .HasForeignKey("LonaCampoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.Patrocinador", "Patrocinador")
                        .WithMany("LonasPatrocinador")
                        .HasForeignKey("PatrocinadorId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("LonaCampo");

                    b.Navigation("Patrocinador");
                });

            // Participants cascade from their Sorteo.
            modelBuilder.Entity("ClubManager.Models.ParticipanteSorteo", b =>
                {
                    b.HasOne("ClubManager.Models.Sorteo", "Sorteo")
                        .WithMany("Participantes")
                        .HasForeignKey("SorteoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Sorteo");
                });

            // The one season relationship with a collection on Temporada (Partidos); the other
            // season links use WithMany() with no navigation.
            modelBuilder.Entity("ClubManager.Models.Partido", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany("Partidos")
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // Cascades from both the Abonado and the Partido.
            modelBuilder.Entity("ClubManager.Models.PartidoAbonadoMultiAcceso", b =>
                {
                    b.HasOne("ClubManager.Models.Abonado", "Abonado")
                        .WithMany()
                        .HasForeignKey("AbonadoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.Partido", "Partido")
                        .WithMany("AbonadosMultiAcceso")
                        .HasForeignKey("PartidoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Abonado");

                    b.Navigation("Partido");
                });

            // Peñas cascade from their season, and subscribers referencing them get PeñaId set to
            // null.
            modelBuilder.Entity("ClubManager.Models.Peña", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // Restrict: a CategoriaPlantilla that ticket or card templates still reference cannot
            // be deleted until those templates are moved or removed.
            modelBuilder.Entity("ClubManager.Models.PlantillaEntradaBD", b =>
                {
                    b.HasOne("ClubManager.Models.CategoriaPlantilla", "Categoria")
                        .WithMany("PlantillasEntrada")
                        .HasForeignKey("CategoriaPlantillaId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Categoria");
                });

            modelBuilder.Entity("ClubManager.Models.PlantillaTarjetaBD", b =>
                {
                    b.HasOne("ClubManager.Models.CategoriaPlantilla", "Categoria")
                        .WithMany("PlantillasTarjeta")
                        .HasForeignKey("CategoriaPlantillaId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("Categoria");
                });

            // Prizes cascade from their Sorteo.
            modelBuilder.Entity("ClubManager.Models.PremioSorteo", b =>
                {
                    b.HasOne("ClubManager.Models.Sorteo", "Sorteo")
                        .WithMany("Premios")
                        .HasForeignKey("SorteoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Sorteo");
                });

            // Budgets cascade from their season.
            modelBuilder.Entity("ClubManager.Models.Presupuesto", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // Deleting a CategoriaPresupuesto deletes every budget line filed under it, whichever
            // budget those lines belong to.
            modelBuilder.Entity("ClubManager.Models.PresupuestoLinea", b =>
                {
                    b.HasOne("ClubManager.Models.CategoriaPresupuesto", "Categoria")
                        .WithMany()
                        .HasForeignKey("CategoriaPresupuestoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("ClubManager.Models.Presupuesto", "Presupuesto")
                        .WithMany("Lineas")
                        .HasForeignKey("PresupuestoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Categoria");

                    b.Navigation("Presupuesto");
                });

            // Monthly rows cascade from their line, so a season delete runs Temporada,
            // Presupuesto, PresupuestoLinea, PresupuestoMensual in turn.
            modelBuilder.Entity("ClubManager.Models.PresupuestoMensual", b =>
                {
                    b.HasOne("ClubManager.Models.PresupuestoLinea", "Linea")
                        .WithMany("DesgloseMensual")
                        .HasForeignKey("PresupuestoLineaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Linea");
                });

            // Refresh tokens are deleted with their UsuarioWeb.
            modelBuilder.Entity("ClubManager.Models.RefreshTokenWeb", b =>
                {
                    b.HasOne("ClubManager.Models.UsuarioWeb", "UsuarioWeb")
                        .WithMany()
                        .HasForeignKey("UsuarioWebId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("UsuarioWeb");
                });

            // Only the Partido link is required and cascading. The four optional links have no
            // delete rule, as with ImagenPlantilla, so the database neither nulls nor removes
            // access rows when the referenced record is deleted.
            modelBuilder.Entity("ClubManager.Models.RegistroAccesoPartido", b =>
                {
                    b.HasOne("ClubManager.Models.AbonadoGeneral", "AbonadoGeneral")
                        .WithMany()
                        .HasForeignKey("AbonadoGeneralId");

                    b.HasOne("ClubManager.Models.Abonado", "Abonado")
                        .WithMany()
                        .HasForeignKey("AbonadoId");

                    b.HasOne("ClubManager.Models.AlumnoEscuela", "AlumnoEscuela")
                        .WithMany()
                        .HasForeignKey("AlumnoEscuelaId");

                    b.HasOne("ClubManager.Models.Entrada", "EntradaPartido")
                        .WithMany()
                        .HasForeignKey("EntradaPartidoId");

                    b.HasOne("ClubManager.Models.Partido", "Partido")
                        .WithMany("Accesos")
                        .HasForeignKey("PartidoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Abonado");

                    b.Navigation("AbonadoGeneral");

                    b.Navigation("AlumnoEscuela");

                    b.Navigation("EntradaPartido");

                    b.Navigation("Partido");
                });

            // Requests cascade from their season.
            modelBuilder.Entity("ClubManager.Models.SolicitudAbonado", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // Raffles cascade from their season, and from there to participants, prizes and
            // winners.
            modelBuilder.Entity("ClubManager.Models.Sorteo", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // TiposAbono cascade from their season.
            modelBuilder.Entity("ClubManager.Models.TipoAbono", b =>
                {
                    b.HasOne("ClubManager.Models.Temporada", "Temporada")
                        .WithMany()
                        .HasForeignKey("TemporadaId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Temporada");
                });

            // TipoEntrada cascades from Partido; its optional template link has no delete rule, as
            // with ImagenPlantilla.
            modelBuilder.Entity("ClubManager.Models.TipoEntrada", b =>
                {
                    b.HasOne("ClubManager.Models.Partido", "Partido")
                        .WithMany("TiposEntrada")
                        .HasForeignKey("PartidoId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Optional link without OnDelete; see the ImagenPlantilla relationships for
                    // what that means on delete.
                    b.HasOne("ClubManager.Models.PlantillaEntradaBD", "PlantillaEntrada")
                        .WithMany()
                        .HasForeignKey("PlantillaEntradaId");

                    b.Navigation("Partido");

                    b.Navigation("PlantillaEntrada");
                });

            // One-to-one: WithOne("Permissions") together with the foreign key on UserPermissions
            // makes Usuario the principal, and deleting a Usuario deletes its permissions row.
            modelBuilder.Entity("ClubManager.Models.UserPermissions", b =>
                {
                    b.HasOne("ClubManager.Models.Usuario", "Usuario")
                        .WithOne("Permissions")
                        .HasForeignKey("ClubManager.Models.UserPermissions", "UsuarioId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Usuario");
                });

            // Navigation pass, which declares the navigations on principal types so EF Core can
            // load them; these calls add no columns or keys.
            modelBuilder.Entity("ClubManager.Models.Bono", b =>
                {
                    b.Navigation("Canjes");
                });

            modelBuilder.Entity("ClubManager.Models.Campana", b =>
                {
                    b.Navigation("Opciones");

                    b.Navigation("Selecciones");
                });

            modelBuilder.Entity("ClubManager.Models.CartelPartido", b =>
                {
                    b.Navigation("CartelPatrocinadores");
                });

            // Both template lists whose Restrict rules protect a category in use.
            modelBuilder.Entity("ClubManager.Models.CategoriaPlantilla", b =>
                {
                    b.Navigation("PlantillasEntrada");

                    b.Navigation("PlantillasTarjeta");
                });

            modelBuilder.Entity("ClubManager.Models.Encuesta", b =>
                {
                    b.Navigation("Preguntas");

                    b.Navigation("Respuestas");
                });

            modelBuilder.Entity("ClubManager.Models.EncuestaPregunta", b =>
                {
                    b.Navigation("Opciones");
                });

            modelBuilder.Entity("ClubManager.Models.EncuestaRespuesta", b =>
                {
                    b.Navigation("Detalles");
                });

            modelBuilder.Entity("ClubManager.Models.Equipo", b =>
                {
                    b.Navigation("Imagenes");
                });

            // Gestor exposes both kinds of subscriber that reference it.
            modelBuilder.Entity("ClubManager.Models.Gestor", b =>
                {
                    b.Navigation("Abonados");

                    b.Navigation("AbonadosGenerales");
                });

            modelBuilder.Entity("ClubManager.Models.LonaCampo", b =>
                {
                    b.Navigation("LonasPatrocinador");
                });

            modelBuilder.Entity("ClubManager.Models.Partido", b =>
                {
                    b.Navigation("AbonadosMultiAcceso");

                    b.Navigation("Accesos");

                    b.Navigation("TiposEntrada");
                });

            modelBuilder.Entity("ClubManager.Models.Patrocinador", b =>
                {
                    b.Navigation("CartelPatrocinadores");

                    b.Navigation("LonasPatrocinador");
                });

            modelBuilder.Entity("ClubManager.Models.Peña", b =>
                {
                    b.Navigation("Abonados");
                });

            modelBuilder.Entity("ClubManager.Models.PlantillaEntradaBD", b =>
                {
                    b.Navigation("Imagenes");
                });

            modelBuilder.Entity("ClubManager.Models.PlantillaTarjetaBD", b =>
                {
                    b.Navigation("Imagenes");
                });

            modelBuilder.Entity("ClubManager.Models.PremioSorteo", b =>
                {
                    b.Navigation("Ganadores");
                });

            modelBuilder.Entity("ClubManager.Models.Presupuesto", b =>
                {
                    b.Navigation("Lineas");
                });

            modelBuilder.Entity("ClubManager.Models.PresupuestoLinea", b =>
                {
                    b.Navigation("DesgloseMensual");
                });

            modelBuilder.Entity("ClubManager.Models.Sorteo", b =>
                {
                    b.Navigation("Participantes");

                    b.Navigation("Premios");
                });

            // Temporada's only navigation is Partidos; other season dependents are reachable only
            // from their own side.
            modelBuilder.Entity("ClubManager.Models.Temporada", b =>
                {
                    b.Navigation("Partidos");
                });

            // TipoAbono lists both Abonado and AbonadoGeneral rows, whose links become null when
            // it is deleted.
            modelBuilder.Entity("ClubManager.Models.TipoAbono", b =>
                {
                    b.Navigation("Abonados");

                    b.Navigation("AbonadosGenerales");
                });

            modelBuilder.Entity("ClubManager.Models.TipoBono", b =>
                {
                    b.Navigation("Bonos");
                });

            modelBuilder.Entity("ClubManager.Models.TipoEntrada", b =>
                {
                    b.Navigation("Entradas");
                });

            // Usuario exposes its history list and the single Permissions reference from the
            // one-to-one link.
            modelBuilder.Entity("ClubManager.Models.Usuario", b =>
                {
                    b.Navigation("HistorialAcciones");

                    b.Navigation("Permissions");
                });
#pragma warning restore 612, 618
        }
    }
}
