/*
 * An Entity Framework Core migration for PostgreSQL that adds accounting, receipt and budget-line
 * tables and three permission flags. Up creates seven tables, putting each table that a foreign
 * key points to before the table holding that key, then adds boolean columns to the existing
 * UserPermissions table. Down reverses this: it drops tables holding foreign keys before the
 * tables they point to, then removes the columns. Every Id uses IdentityByDefaultColumn, so
 * PostgreSQL generates the value unless an insert supplies one. Money columns are numeric(12,2),
 * allowing ten digits before the point and two after, for example 9999999999.99.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    public partial class AddContabilidad : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Only the columns that later steps rely on are created: the ids, CategoriasContable.FechaCreacion (updated
            // by SeedCategoriasPlantilla and AddPresupuesto) and the budget lines that AddPresupuesto and the current
            // model complete. The permission columns default to false, as nothing in the model writes them.
            migrationBuilder.CreateTable(
                name: "CuentasContable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Codigo = table.Column<string>(type: "character varying(20)", nullable: false),
                    Nombre = table.Column<string>(type: "character varying(200)", nullable: false)
                },
                constraints: table =>
                {
                    // CuentasContable is created before MovimientosContable because that table's
                    // foreign key on CuentaContableId needs this table to exist already.
                    table.PrimaryKey("PK_CuentasContable", x => x.Id);
                });

            // CategoriasContable also has to exist before MovimientosContable, whose
            // CategoriaContableId foreign key points here.
            migrationBuilder.CreateTable(
                name: "CategoriasContable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Nombre = table.Column<string>(type: "character varying(100)", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CategoriasContable", x => x.Id);
                });

            // Recibos is created ahead of ReciboLineas, which references it. Total is stored in
            // its own column, and no constraint in this migration ties it to the sum of the
            // receipt's line amounts.
            migrationBuilder.CreateTable(
                name: "Recibos",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    Numero = table.Column<string>(type: "character varying(50)", nullable: false),
                    Fecha = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Total = table.Column<decimal>(type: "numeric(12,2)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Recibos", x => x.Id);
                });

            // Each movement must point to both an existing account and an existing category,
            // because both key columns are non-nullable and carry foreign keys.
            migrationBuilder.CreateTable(
                name: "MovimientosContable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    CuentaContableId = table.Column<int>(type: "integer", nullable: false),
                    CategoriaContableId = table.Column<int>(type: "integer", nullable: false),
                    Fecha = table.Column<DateTime>(type: "timestamp with time zone", nullable: false),
                    Importe = table.Column<decimal>(type: "numeric(12,2)", nullable: false),
                    Concepto = table.Column<string>(type: "character varying(200)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_MovimientosContable", x => x.Id);
                    // With Cascade, deleting a category also deletes every movement that points to
                    // it, not only the category row.
                    table.ForeignKey(
                        name: "FK_MovimientosContable_CategoriasContable_CategoriaContableId",
                        column: x => x.CategoriaContableId,
                        principalTable: "CategoriasContable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an account likewise removes all of its movements, so a single
                    // account delete can remove many rows.
                    table.ForeignKey(
                        name: "FK_MovimientosContable_CuentasContable_CuentaContableId",
                        column: x => x.CuentaContableId,
                        principalTable: "CuentasContable",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // ReciboLineas holds the line items of a receipt. ReciboId is non-nullable, so each
            // line belongs to exactly one receipt.
            migrationBuilder.CreateTable(
                name: "ReciboLineas",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    ReciboId = table.Column<int>(type: "integer", nullable: false),
                    Concepto = table.Column<string>(type: "character varying(200)", nullable: false),
                    Importe = table.Column<decimal>(type: "numeric(12,2)", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ReciboLineas", x => x.Id);
                    // Cascade here means that deleting a receipt also deletes all of its lines.
                    table.ForeignKey(
                        name: "FK_ReciboLineas_Recibos_ReciboId",
                        column: x => x.ReciboId,
                        principalTable: "Recibos",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // PresupuestoId and CategoriaPresupuestoId are plain integers with no foreign key in
            // this migration, so the database does not check that they point to existing rows.
            // This is the only table whose columns also carry maxLength, which matches the length
            // in the column type.
            migrationBuilder.CreateTable(
                name: "PresupuestosLinea",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    PresupuestoId = table.Column<int>(type: "integer", nullable: false),
                    CategoriaPresupuestoId = table.Column<int>(type: "integer", nullable: false),
                    Concepto = table.Column<string>(type: "character varying(200)", maxLength: 200, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(1000)", maxLength: 1000, nullable: true),
                    ImportePresupuestado = table.Column<decimal>(type: "numeric(12,2)", nullable: false),
                    ImporteRealAnterior = table.Column<decimal>(type: "numeric(12,2)", nullable: true),
                    Orden = table.Column<int>(type: "integer", nullable: false),
                    Prioridad = table.Column<int>(type: "integer", nullable: false),
                    Observaciones = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    AutoCalculado = table.Column<bool>(type: "boolean", nullable: false),
                    FechaCreacion = table.Column<DateTime>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // The only constraint on PresupuestosLinea is its primary key: it has no
                    // foreign keys and no unique index.
                    table.PrimaryKey("PK_PresupuestosLinea", x => x.Id);
                });

            // ConfiguracionContable stores a single integer, EjercicioInicioMes. No check
            // constraint limits its range, and nothing here limits how many rows the table can
            // hold.
            migrationBuilder.CreateTable(
                name: "ConfiguracionContable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "integer", nullable: false)
                        .Annotation("Npgsql:ValueGenerationStrategy", NpgsqlValueGenerationStrategy.IdentityByDefaultColumn),
                    EjercicioInicioMes = table.Column<int>(type: "integer", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ConfiguracionContable", x => x.Id);
                });

            // A NOT NULL column added to a table that already has rows needs a default. Without
            // it, PostgreSQL would reject the ALTER TABLE, because existing rows would have no
            // value. With defaultValue false, existing users start without this permission.
            migrationBuilder.AddColumn<bool>(
                name: "CanAccessContabilidad",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // This uses the same non-null, default-false pattern as the column above, so existing
            // users do not gain the right to issue receipts.
            migrationBuilder.AddColumn<bool>(
                name: "CanEmitirRecibos",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);

            // This is the third flag, also defaulting to false for every existing row.
            migrationBuilder.AddColumn<bool>(
                name: "CanManageContabilidad",
                table: "UserPermissions",
                type: "boolean",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // ConfiguracionContable and PresupuestosLinea have no foreign keys either way, so they
            // can be dropped first without depending on any other table.
            migrationBuilder.DropTable(
                name: "ConfiguracionContable");

            migrationBuilder.DropTable(
                name: "PresupuestosLinea");

            // ReciboLineas has to go before Recibos, because its foreign key would otherwise block
            // dropping the table it references.
            migrationBuilder.DropTable(
                name: "ReciboLineas");

            // MovimientosContable is dropped before CategoriasContable and CuentasContable for the
            // same reason: it holds foreign keys to both.
            migrationBuilder.DropTable(
                name: "MovimientosContable");

            migrationBuilder.DropTable(
                name: "Recibos");

            migrationBuilder.DropTable(
                name: "CategoriasContable");

            migrationBuilder.DropTable(
                name: "CuentasContable");

            // Dropping these columns discards any permission values set after Up ran. Applying Up
            // again recreates them with every user set to false.
            migrationBuilder.DropColumn(
                name: "CanAccessContabilidad",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanEmitirRecibos",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanManageContabilidad",
                table: "UserPermissions");
        }
    }
}
