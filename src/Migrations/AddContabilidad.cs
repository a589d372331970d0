using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    public partial class AddContabilidad : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Keep this drop order. PostgreSQL refuses to drop a table that another table's
            // foreign key still references, so any referencing table has to be dropped before the
            // table it points to.
            migrationBuilder.DropTable(
                name: "ConfiguracionContable");

            migrationBuilder.DropTable(
                name: "PresupuestosLinea");

            migrationBuilder.DropTable(
                name: "ReciboLineas");

            migrationBuilder.DropTable(
                name: "MovimientosContable");

            migrationBuilder.DropTable(
                name: "Recibos");

            migrationBuilder.DropTable(
                name: "CategoriasContable");

            migrationBuilder.DropTable(
                name: "CuentasContable");

            // Dropping these columns discards every user's stored value for these three
            // permissions, and running Up again will not restore them.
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
