/*
 * Sets up the PostgreSQL schema for draws as an Entity Framework Core migration, and also adds
 * three permission flags to UserPermissions. Up creates Sorteos, then the participant and prize
 * tables that point to it, then the winner table that points to both of those. It then indexes
 * each foreign key column and adds the flags. Down undoes this in reverse dependency order, so no
 * table is dropped while another table still references it. Each table's creation depends on the
 * tables created before it, so the order of calls inside Up is not free to change.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260325120000_AddSorteos")]
    /// <inheritdoc />
    public partial class AddSorteos : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Sorteos must be created first because the other three tables reference its Id.
            // Identity-by-default lets PostgreSQL generate Id when an insert omits it, but still
            // accepts an explicit value. The numeric(10,2) money columns hold at most eight digits
            // before the point and two after, so the largest value is 99999999.99. The three
            // nullable timestamps may stay empty; every other non-text column is required.
            migrationBuilder.CreateTable(
                name: "Sorteos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(2000)", maxLength: 2000, nullable: true),
                    Tipo = table.Column<int>(type: "integer", nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    ImagenPortada = table.Column<byte[]>(type: "bytea", nullable: true),
                    MetodoResolucion = table.Column<int>(type: "integer", nullable: false),
                    NumerosPorTira = table.Column<int>(type: "integer", nullable: false),
                    NumeroInicial = table.Column<int>(type: "integer", nullable: false),
                    MatrizFilas = table.Column<int>(type: "integer", nullable: false),
                    MatrizColumnas = table.Column<int>(type: "integer", nullable: false),
                    FechaInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    FechaCierre = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    FechaResolucion = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    VisibleEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    MostrarParticipantesEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    MostrarResultadosEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    MaxParticipantes = table.Column<int>(type: "integer", nullable: false),
                    Activo = table.Column<bool>(type: "boolean", nullable: false),
                    SoloAbonados = table.Column<bool>(type: "boolean", nullable: false),
                    PrecioParticipacion = table.Column<decimal>(type: "numeric(10,2)", nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    ReglasTexto = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Sorteos", x => x.Id);
                    // The cascade means that deleting a Temporadas row removes its Sorteos rows.
                    // Those deletions in turn cascade to their participants, prizes and winners
                    // through the foreign keys below.
                    table.ForeignKey(
                        name: "FK_Sorteos_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Each participant row belongs to exactly one Sorteos row through SorteoId.
            // NumeroDesde and NumeroHasta are both nullable, so a participant can be stored
            // without any number range. NumeroTicket is required text of up to 50 characters.
            migrationBuilder.CreateTable(
                name: "ParticipantesSorteo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SorteoId = table.Column<int>(type: "integer", nullable: false),
                    NombreCompleto = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Telefono = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: true),
                    Email = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    NumeroDesde = table.Column<int>(type: "integer", nullable: true),
                    NumeroHasta = table.Column<int>(type: "integer", nullable: true),
                    NumeroTicket = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: false),
                    Pagado = table.Column<bool>(type: "boolean", nullable: false),
                    FechaInscripcion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ParticipantesSorteo", x => x.Id);
                    // Deleting a Sorteos row removes all of its participants. Any winner rows that
                    // reference those participants are then removed by the GanadoresSorteo
                    // cascade.
                    table.ForeignKey(
                        name: "FK_ParticipantesSorteo_Sorteos_SorteoId",
                        column: x => x.SorteoId,
                        principalTable: "Sorteos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Prize rows reference their draw in the same way as participants do, and are removed
            // with it on delete. ValorEstimado is nullable while Cantidad and Orden are required.
            migrationBuilder.CreateTable(
                name: "PremiosSorteo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SorteoId = table.Column<int>(type: "integer", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    ValorEstimado = table.Column<decimal>(type: "numeric(10,2)", nullable: true),
                    Cantidad = table.Column<int>(type: "integer", nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PremiosSorteo", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PremiosSorteo_Sorteos_SorteoId",
                        column: x => x.SorteoId,
                        principalTable: "Sorteos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This table is created last among the four because its foreign keys need both
            // ParticipantesSorteo and PremiosSorteo to exist already. SorteoId is stored as a
            // required integer but gets no foreign key constraint here. MetodoUtilizado is
            // required text of up to 200 characters. The three number columns are nullable.
            migrationBuilder.CreateTable(
                name: "GanadoresSorteo",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    SorteoId = table.Column<int>(type: "integer", nullable: false),
                    PremioId = table.Column<int>(type: "integer", nullable: false),
                    ParticipanteId = table.Column<int>(type: "integer", nullable: false),
                    FechaResolucion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    NumeroGanador = table.Column<int>(type: "integer", nullable: true),
                    RangoDesde = table.Column<int>(type: "integer", nullable: true),
                    RangoHasta = table.Column<int>(type: "integer", nullable: true),
                    MetodoUtilizado = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    PremioEntregado = table.Column<bool>(type: "boolean", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GanadoresSorteo", x => x.Id);
                    // A winner row is reached by two cascade paths when its draw is deleted: one
                    // through the participant and one through the prize. PostgreSQL accepts such
                    // overlapping cascades, and the row is deleted once.
                    table.ForeignKey(
                        name: "FK_GanadoresSorteo_ParticipantesSorteo_ParticipanteId",
                        column: x => x.ParticipanteId,
                        principalTable: "ParticipantesSorteo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_GanadoresSorteo_PremiosSorteo_PremioId",
                        column: x => x.PremioId,
                        principalTable: "PremiosSorteo",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not create indexes on foreign key columns by itself. These five
            // indexes let joins and cascading deletes find child rows without scanning the whole
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_GanadoresSorteo_ParticipanteId",
                table: "GanadoresSorteo",
                column: "ParticipanteId");

            migrationBuilder.CreateIndex(
                name: "IX_GanadoresSorteo_PremioId",
                table: "GanadoresSorteo",
                column: "PremioId");

            migrationBuilder.CreateIndex(
                name: "IX_ParticipantesSorteo_SorteoId",
                table: "ParticipantesSorteo",
                column: "SorteoId");

            migrationBuilder.CreateIndex(
                name: "IX_PremiosSorteo_SorteoId",
                table: "PremiosSorteo",
                column: "SorteoId");

            migrationBuilder.CreateIndex(
                name: "IX_Sorteos_TemporadaId",
                table: "Sorteos",
                column: "TemporadaId");

            // The default of false fills the new column in every existing UserPermissions row.
            // Without it, adding a NOT NULL column to a table that already has rows would fail in
            // PostgreSQL.
            migrationBuilder.AddColumn<bool>(
                name: "CanAccessSorteos",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // The same default rule applies here, so every existing user starts with this flag
            // off.
            migrationBuilder.AddColumn<bool>(
                name: "CanEditWeb",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // This is the third flag. It must exist before the UpdateData call below, which sets
            // all three flags together.
            migrationBuilder.AddColumn<bool>(
                name: "CanManageSorteos",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // This step must run after the three AddColumn calls because it writes to those
            // columns. Only the row whose Id is 1 gets all three flags set to true; every other
            // existing row keeps the default of false.
            migrationBuilder.UpdateData(
                table: "UserPermissions",
                keyColumns: new[] { "Id" },
                keyColumnTypes: new[] { "integer" },
                keyValues: new object[] { 1 },
                columns: new[] { "CanAccessSorteos", "CanEditWeb", "CanManageSorteos" },
                columnTypes: new[] { "boolean", "boolean", "boolean" },
                values: new object[] { true, true, true });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Winner rows hold foreign keys into participants and prizes, so this table is dropped
            // first. Dropping those parent tables before it would violate its constraints.
            migrationBuilder.DropTable(
                name: "GanadoresSorteo");

            // Participants and prizes only depend on Sorteos, so they can be dropped in either
            // order once the winner table is gone.
            migrationBuilder.DropTable(
                name: "ParticipantesSorteo");

            migrationBuilder.DropTable(
                name: "PremiosSorteo");

            // Sorteos is dropped last among the tables, after every table that referenced it. The
            // Temporadas table it pointed to is left untouched.
            migrationBuilder.DropTable(
                name: "Sorteos");

            // Dropping the three flag columns discards every stored permission value. Running Up
            // again restores the columns with false everywhere except the row with Id 1.
            migrationBuilder.DropColumn(
                name: "CanAccessSorteos",
                table: "UserPermissions");

            // This drop is independent of the other two column drops and of the table drops above.
            migrationBuilder.DropColumn(
                name: "CanEditWeb",
                table: "UserPermissions");

            // The column drops could run in any order, since no constraint involves them.
            migrationBuilder.DropColumn(
                name: "CanManageSorteos",
                table: "UserPermissions");
        }
    }
}
