using System;
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace ClubManager.Migrations
{
    /// <summary>
    /// Brings the schema to the current model: the budget tables, with the seeded categories, the keys of
    /// the budget lines that AddContabilidad created, and the budget permissions.
    /// </summary>
    [DbContext(typeof(ClubDbContext))]
    [Migration("20261214100000_CompletarPresupuestos")]
    public partial class CompletarPresupuestos : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable(
                name: "CategoriasPresupuesto",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Icono = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    Color = table.Column<string>(type: "character varying(10)", maxLength: 10, nullable: true),
                    FuenteCalculo = table.Column<string>(type: "character varying(50)", maxLength: 50, nullable: true),
                    Tipo = table.Column<int>(type: "integer", nullable: false),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    EsPredeterminada = table.Column<bool>(type: "boolean", nullable: false),
                    Activa = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CategoriasPresupuesto", x => x.Id);
                });

            migrationBuilder.CreateTable(
                name: "Presupuestos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    TemporadaId = table.Column<int>(type: "integer", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Escenario = table.Column<int>(type: "integer", nullable: false),
                    Estado = table.Column<int>(type: "integer", nullable: false),
                    FechaAprobacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    FechaCierre = table.Column<DateTime>(type: "timestamp with time zone", nullable: true),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Presupuestos", x => x.Id);
                    table.ForeignKey(
                        name: "FK_Presupuestos_Temporadas_TemporadaId",
                        column: x => x.TemporadaId,
                        principalTable: "Temporadas",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.CreateTable(
                name: "PresupuestoMensuales",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PresupuestoLineaId = table.Column<int>(type: "integer", nullable: false),
                    Mes = table.Column<int>(type: "integer", nullable: false),
                    ImportePresupuestado = table.Column<decimal>(type: "numeric(12,2)", nullable: false),
                    ImporteReal = table.Column<decimal>(type: "numeric(12,2)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PresupuestoMensuales", x => x.Id);
                    table.ForeignKey(
                        name: "FK_PresupuestoMensuales_PresupuestosLinea_PresupuestoLineaId",
                        column: x => x.PresupuestoLineaId,
                        principalTable: "PresupuestosLinea",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            migrationBuilder.InsertData(
                table: "CategoriasPresupuesto",
                columns: new[] { "Id", "Activa", "Color", "Descripcion", "EsPredeterminada", "FechaCreacion", "FuenteCalculo", "Icono", "Nombre", "Orden", "Tipo" },
                columnTypes: new[] { "integer", "boolean", "character varying(10)", "character varying(500)", "boolean", "timestamp with time zone", "character varying(50)", "character varying(10)", "character varying(100)", "integer", "integer" },
                values: new object[,]
                {
                    { 1, true, "#4CAF50", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Abonados", "💰", "Abonados", 1, 0 },
                    { 2, true, "#2196F3", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Patrocinadores", "🤝", "Patrocinios", 2, 0 },
                    { 3, true, "#FF9800", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Entradas", "🎫", "Entradas", 3, 0 },
                    { 4, true, "#9C27B0", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🏛️", "Subvenciones", 4, 0 },
                    { 5, true, "#00BCD4", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "👕", "Merchandising", 5, 0 },
                    { 6, true, "#E91E63", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Sorteos", "🎲", "Sorteos y Rifas", 6, 0 },
                    { 7, true, "#FF5722", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "CartelPublicitario", "📣", "Cartel Publicitario", 7, 0 },
                    { 8, true, "#795548", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), "Lonas", "🖼️", "Lonas de Campo", 8, 0 },
                    { 9, true, "#607D8B", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "📋", "Otros Ingresos", 99, 0 },
                    { 10, true, "#F44336", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "⚽", "Plantilla Deportiva", 1, 1 },
                    { 11, true, "#3F51B5", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🏟️", "Instalaciones", 2, 1 },
                    { 12, true, "#009688", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🚌", "Desplazamientos", 3, 1 },
                    { 13, true, "#FF9800", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "📢", "Marketing", 4, 1 },
                    { 14, true, "#607D8B", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🏢", "Administración", 5, 1 },
                    { 15, true, "#CDDC39", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🧾", "Arbitraje", 6, 1 },
                    { 16, true, "#8BC34A", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🎓", "Escuela Deportiva", 7, 1 },
                    { 17, true, "#673AB7", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🛡️", "Seguros y Licencias", 8, 1 },
                    { 18, true, "#03A9F4", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "🎽", "Material Deportivo", 9, 1 },
                    { 19, true, "#9E9E9E", null, true, new DateTime(2025, 1, 1, 0, 0, 0, 0, DateTimeKind.Utc), null, "📋", "Otros Gastos", 99, 1 }
                });

            migrationBuilder.CreateIndex(
                name: "IX_CategoriasPresupuesto_Nombre_Tipo",
                table: "CategoriasPresupuesto",
                columns: new[] { "Nombre", "Tipo" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PresupuestoMensuales_PresupuestoLineaId",
                table: "PresupuestoMensuales",
                column: "PresupuestoLineaId");

            migrationBuilder.CreateIndex(
                name: "IX_Presupuestos_TemporadaId",
                table: "Presupuestos",
                column: "TemporadaId");

            migrationBuilder.CreateIndex(
                name: "IX_PresupuestosLinea_CategoriaPresupuestoId",
                table: "PresupuestosLinea",
                column: "CategoriaPresupuestoId");

            migrationBuilder.CreateIndex(
                name: "IX_PresupuestosLinea_PresupuestoId",
                table: "PresupuestosLinea",
                column: "PresupuestoId");

            migrationBuilder.AddForeignKey(
                name: "FK_PresupuestosLinea_CategoriasPresupuesto_CategoriaPresupuest~",
                table: "PresupuestosLinea",
                column: "CategoriaPresupuestoId",
                principalTable: "CategoriasPresupuesto",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddForeignKey(
                name: "FK_PresupuestosLinea_Presupuestos_PresupuestoId",
                table: "PresupuestosLinea",
                column: "PresupuestoId",
                principalTable: "Presupuestos",
                principalColumn: "Id",
                onDelete: ReferentialAction.Cascade);

            migrationBuilder.AddColumn<bool>(
                name: "CanAccessPresupuestos",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.AddColumn<bool>(
                name: "CanManagePresupuestos",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            migrationBuilder.UpdateData(
                table: "UserPermissions",
                keyColumns: new[] { "Id" },
                keyColumnTypes: new[] { "integer" },
                keyValues: new object[] { 1 },
                columns: new[] { "CanAccessPresupuestos", "CanManagePresupuestos" },
                columnTypes: new[] { "boolean", "boolean" },
                values: new object[] { true, true });

            // The seeds above and in earlier steps write their ids by hand, so each identity sequence is moved
            // past them; otherwise the first user or category the program adds would take id 1 again.
            foreach (var tabla in new[] { "Usuarios", "UserPermissions", "Configuracion", "ConfiguracionControlAcceso", "CategoriasPlantilla", "CategoriasPresupuesto" })
                migrationBuilder.Sql($@"SELECT setval(pg_get_serial_sequence('""{tabla}""', 'Id'), (SELECT MAX(""Id"") FROM ""{tabla}""));");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropForeignKey(
                name: "FK_PresupuestosLinea_CategoriasPresupuesto_CategoriaPresupuest~",
                table: "PresupuestosLinea");

            migrationBuilder.DropForeignKey(
                name: "FK_PresupuestosLinea_Presupuestos_PresupuestoId",
                table: "PresupuestosLinea");

            migrationBuilder.DropIndex(
                name: "IX_PresupuestosLinea_CategoriaPresupuestoId",
                table: "PresupuestosLinea");

            migrationBuilder.DropIndex(
                name: "IX_PresupuestosLinea_PresupuestoId",
                table: "PresupuestosLinea");

            migrationBuilder.DropTable(
                name: "PresupuestoMensuales");

            migrationBuilder.DropTable(
                name: "Presupuestos");

            migrationBuilder.DropTable(
                name: "CategoriasPresupuesto");

            migrationBuilder.DropColumn(
                name: "CanAccessPresupuestos",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanManagePresupuestos",
                table: "UserPermissions");
        }
    }
}
