/*
 * Creates the PostgreSQL schema for surveys and adds two permission flags to UserPermissions. The
 * schema has five tables: surveys, the questions and submitted responses under each survey, the
 * options under each question, and the per-question answer rows under each response. Up builds the
 * tables parent-first so that each foreign key points at a table that already exists. It then
 * indexes every foreign-key column and switches both new flags on for the permission row with Id
 * 1. Down undoes this child-first and then drops the two columns. The DbContext attribute binds
 * the migration to ClubDbContext, and the Migration id fixes its place in the migration sequence.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260326120000_AgregarEncuestas")]
    /// <inheritdoc />
    public partial class AgregarEncuestas : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Root table, which every other table created here depends on directly or through a
            // parent. The identity-by-default strategy lets the database number rows while still
            // accepting an explicit Id on insert. TemporadaId is a plain required integer, and
            // this migration puts no constraint on it. FechaInicio and FechaFin may be null, while
            // FechaCreacion is always required.
            migrationBuilder.CreateTable(
                name: "Encuestas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(2000)", maxLength: 2000, nullable: true),
                    MensajeBienvenida = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    MensajeAgradecimiento = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Observaciones = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    ColorTema = table.Column<string>(type: "character varying(20)", maxLength: 20, nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    VisibleEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    SoloAbonados = table.Column<bool>(type: "boolean", nullable: false),
                    RequiereLogin = table.Column<bool>(type: "boolean", nullable: false),
                    PermiteRespuestaAnonima = table.Column<bool>(type: "boolean", nullable: false),
                    PermiteMultiplesRespuestas = table.Column<bool>(type: "boolean", nullable: false),
                    MostrarResultadosEnWeb = table.Column<bool>(type: "boolean", nullable: false),
                    MostrarResultadosAlFinalizar = table.Column<bool>(type: "boolean", nullable: false),
                    LimiteRespuestas = table.Column<int>(type: "integer", nullable: false),
                    FechaInicio = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    FechaFin = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The key is the table's only constraint, so rows here can be inserted without
                    // any other row existing first.
                    table.PrimaryKey("PK_Encuestas", x => x.Id);
                });

            // Created second because its EncuestaId column references Encuestas. ValorMinimo and
            // ValorMaximo are required integers, while MaxCaracteres may be null.
            migrationBuilder.CreateTable(
                name: "EncuestaPreguntas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EncuestaId = table.Column<int>(type: "integer", nullable: false),
                    Texto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    Placeholder = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    EtiquetaMinima = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    EtiquetaMaxima = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true),
                    TipoPregunta = table.Column<int>(type: "integer", nullable: false),
                    Obligatoria = table.Column<bool>(type: "boolean", nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    ValorMinimo = table.Column<int>(type: "integer", nullable: false),
                    ValorMaximo = table.Column<int>(type: "integer", nullable: false),
                    MaxCaracteres = table.Column<int>(type: "integer", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EncuestaPreguntas", x => x.Id);
                    // Cascade means that deleting a survey deletes its questions. Through the
                    // constraint on EncuestaOpciones, that also deletes those questions' options.
                    table.ForeignKey(
                        name: "FK_EncuestaPreguntas_Encuestas_EncuestaId",
                        column: x => x.EncuestaId,
                        principalTable: "Encuestas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Responses hang off the survey, not off a question. Respondent name and email are
            // nullable, so a response row can exist with neither of them filled in.
            migrationBuilder.CreateTable(
                name: "EncuestaRespuestas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EncuestaId = table.Column<int>(type: "integer", nullable: false),
                    Completada = table.Column<bool>(type: "boolean", nullable: false),
                    FechaRespuesta = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    NombreRespondente = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: true),
                    EmailRespondente = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EncuestaRespuestas", x => x.Id);
                    // Also cascades from Encuestas, so deleting a survey removes its responses
                    // together with its questions.
                    table.ForeignKey(
                        name: "FK_EncuestaRespuestas_Encuestas_EncuestaId",
                        column: x => x.EncuestaId,
                        principalTable: "Encuestas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Must follow EncuestaPreguntas because its PreguntaId column references that table.
            migrationBuilder.CreateTable(
                name: "EncuestaOpciones",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PreguntaId = table.Column<int>(type: "integer", nullable: false),
                    Texto = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EncuestaOpciones", x => x.Id);
                    // Deleting a question removes its options. For example, deleting a survey
                    // removes its questions, and that in turn removes every option under them.
                    table.ForeignKey(
                        name: "FK_EncuestaOpciones_EncuestaPreguntas_PreguntaId",
                        column: x => x.PreguntaId,
                        principalTable: "EncuestaPreguntas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A single table holds every kind of answer, using separate nullable columns for a
            // chosen option, a number, a date and free text. ValorNumerico is numeric with no
            // precision or scale given, and TextoRespuesta is unbounded text.
            migrationBuilder.CreateTable(
                name: "EncuestaRespuestaDetalles",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    RespuestaId = table.Column<int>(type: "integer", nullable: false),
                    PreguntaId = table.Column<int>(type: "integer", nullable: false),
                    OpcionId = table.Column<int>(type: "integer", nullable: true),
                    ValorNumerico = table.Column<decimal>(type: "numeric", nullable: true),
                    ValorFecha = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    TextoRespuesta = table.Column<string>(type: "text", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EncuestaRespuestaDetalles", x => x.Id);
                    // RespuestaId is the only constrained column. PreguntaId and OpcionId are
                    // stored as plain integers, so these rows are removed only through their
                    // response: survey, then response, then detail.
                    table.ForeignKey(
                        name: "FK_EncuestaRespuestaDetalles_EncuestaRespuestas_RespuestaId",
                        column: x => x.RespuestaId,
                        principalTable: "EncuestaRespuestas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PostgreSQL does not index referencing columns on its own. These four indexes cover
            // lookups by parent and the row searches that each cascade delete makes.
            migrationBuilder.CreateIndex(
                name: "IX_EncuestaOpciones_PreguntaId",
                table: "EncuestaOpciones",
                column: "PreguntaId");

            // Serves reads of a survey's questions and the cascade from Encuestas to
            // EncuestaPreguntas.
            migrationBuilder.CreateIndex(
                name: "IX_EncuestaPreguntas_EncuestaId",
                table: "EncuestaPreguntas",
                column: "EncuestaId");

            // Serves reads of a response's answer lines and the cascade from EncuestaRespuestas.
            migrationBuilder.CreateIndex(
                name: "IX_EncuestaRespuestaDetalles_RespuestaId",
                table: "EncuestaRespuestaDetalles",
                column: "RespuestaId");

            // Serves reads of a survey's responses and the cascade from Encuestas to
            // EncuestaRespuestas.
            migrationBuilder.CreateIndex(
                name: "IX_EncuestaRespuestas_EncuestaId",
                table: "EncuestaRespuestas",
                column: "EncuestaId");

            // Adding a NOT NULL column to a table that already has rows needs a default. Every
            // existing row therefore starts with false.
            migrationBuilder.AddColumn<bool>(
                name: "CanAccessEncuestas",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Same rule as the access flag: existing rows get false, and new rows that give no
            // value also get false.
            migrationBuilder.AddColumn<bool>(
                name: "CanManageEncuestas",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // Must run after both AddColumn calls because it writes to the new columns. Only the
            // row whose Id is 1 gets true for both flags, and every other row keeps false.
            migrationBuilder.UpdateData(
                table: "UserPermissions",
                keyColumns: new[] { "Id" },
                keyColumnTypes: new[] { "integer" },
                keyValues: new object[] { 1 },
                columns: new[] { "CanAccessEncuestas", "CanManageEncuestas" },
                columnTypes: new[] { "boolean", "boolean" },
                values: new object[] { true, true });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Children go first because PostgreSQL refuses to drop a table that another table's
            // foreign key still references. Detalles goes before Respuestas, Opciones before
            // Preguntas, and Encuestas last. Dropping a table also removes its indexes and foreign
            // keys.
            migrationBuilder.DropTable(name: "EncuestaRespuestaDetalles");
            migrationBuilder.DropTable(name: "EncuestaOpciones");
            migrationBuilder.DropTable(name: "EncuestaRespuestas");
            migrationBuilder.DropTable(name: "EncuestaPreguntas");
            migrationBuilder.DropTable(name: "Encuestas");
            // Dropping the two columns discards their values, including those set on row 1 in Up,
            // so no separate data reversal is needed.
            migrationBuilder.DropColumn(name: "CanAccessEncuestas", table: "UserPermissions");
            migrationBuilder.DropColumn(name: "CanManageEncuestas", table: "UserPermissions");
        }
    }
}
