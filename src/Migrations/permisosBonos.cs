/*
 * EF Core migration that creates a permisos table keyed by name and a rol_permisos table linking
 * role names to permissions, then seeds the two bonos.* permissions and grants both to two roles
 * through raw SQL. Down deletes those seeded rows and then drops both tables. Every insert ends
 * with ON CONFLICT DO NOTHING, so a row whose key already exists is skipped instead of failing the
 * migration.
 */
using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using System;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260321224755_permisosBonos")]
    public partial class permisosBonos : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The role permission tables that the inserts below write; no entity maps them.
            migrationBuilder.CreateTable(
                name: "permisos",
                columns: table => new
                {
                    Nombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Descripcion = table.Column<string>(type: "character varying(500)", maxLength: 500, nullable: true),
                    Categoria = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: true)
                },
                constraints: table =>
                {
                    // The name is the key, so inserting a name that already exists is a conflict
                    // and the seed insert below skips it.
                    table.PrimaryKey("PK_permisos", x => x.Nombre);
                });

            migrationBuilder.CreateTable(
                name: "rol_permisos",
                columns: table => new
                {
                    RolNombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    PermisoNombre = table.Column<string>(type: "character varying(100)", maxLength: 100, nullable: false),
                    Permitido = table.Column<bool>(type: "boolean", nullable: false),
                    FechaAsignacion = table.Column<DateTimeOffset>(type: "timestamp with time zone", nullable: false)
                },
                constraints: table =>
                {
                    // Composite key allows one row per role and permission pair; a repeated pair
                    // hits this key and does nothing.
                    table.PrimaryKey("PK_rol_permisos", x => new { x.RolNombre, x.PermisoNombre });
                    // Deleting a permission also deletes its grants; RolNombre has no foreign key,
                    // so roles are plain text here.
                    table.ForeignKey(
                        name: "FK_rol_permisos_permisos_PermisoNombre",
                        column: x => x.PermisoNombre,
                        principalTable: "permisos",
                        principalColumn: "Nombre",
                        onDelete: ReferentialAction.Cascade);
                });

            // Read once so all four grant rows share the same timestamp; the u format writes it as
            // a UTC string ending in Z.
            var now = DateTimeOffset.UtcNow;

            // Crear permisos si no existen
            migrationBuilder.Sql(@"INSERT INTO permisos(""Nombre"",""Descripcion"",""Categoria"") VALUES ('bonos.aplicar','Aplicar bonos a abonos','Socios') ON CONFLICT DO NOTHING;");
            migrationBuilder.Sql(@"INSERT INTO permisos(""Nombre"",""Descripcion"",""Categoria"") VALUES ('bonos.generar','Generar bonos mensuales','Socios') ON CONFLICT DO NOTHING;");

            // Two roles times two permissions gives four grant inserts, each its own SQL
            // operation.
            var roles = new[] { "Administrador", "Recepcion" };
            var permisos = new[] { "bonos.aplicar", "bonos.generar" };

            foreach (var rol in roles)
            {
                foreach (var permiso in permisos)
                {
                    // Doubling each single quote keeps a quote inside the name from ending the SQL
                    // string literal.
                    var permisoEscapado = permiso.Replace("'", "''");
                    // 't' is PostgreSQL's boolean literal for true.
                    migrationBuilder.Sql($@"
                    INSERT INTO rol_permisos(""RolNombre"", ""PermisoNombre"", ""Permitido"", ""FechaAsignacion"")
                    VALUES ('{rol}', '{permisoEscapado}', 't', '{now:u}')
                    ON CONFLICT DO NOTHING;");
                }
            }
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.Sql(@"DELETE FROM rol_permisos WHERE ""PermisoNombre"" IN ('bonos.aplicar', 'bonos.generar');");
            migrationBuilder.Sql(@"DELETE FROM permisos WHERE ""Nombre"" IN ('bonos.aplicar', 'bonos.generar');");

            // rol_permisos goes first because its foreign key references permisos.
            migrationBuilder.DropTable(
                name: "rol_permisos");

            migrationBuilder.DropTable(
                name: "permisos");
        }
    }
}
