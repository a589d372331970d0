using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Metadata;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    public partial class AddSorteos : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Winners are dropped first because they presumably reference prizes and participants,
            // which reference draws; dropping a referenced table before the tables that point at
            // it would fail on the foreign keys.
            migrationBuilder.DropTable(
                name: "GanadoresSorteo");

            migrationBuilder.DropTable(
                name: "ParticipantesSorteo");

            migrationBuilder.DropTable(
                name: "PremiosSorteo");

            migrationBuilder.DropTable(
                name: "Sorteos");

            // Dropping these permission columns discards every user's stored flag values, so
            // reapplying Up restores the columns but not the previous settings.
            migrationBuilder.DropColumn(
                name: "CanAccessSorteos",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanEditWeb",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanManageSorteos",
                table: "UserPermissions");
        }
    }
}
