using ClubManager.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace ClubManager.Migrations
{
    public partial class AddBonos : Migration
    {
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "CanjesBono");

            migrationBuilder.DropTable(
                name: "Bonos");

            migrationBuilder.DropTable(
                name: "TiposBono");

            migrationBuilder.DropColumn(
                name: "CanAccessBonos",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanManageBonos",
                table: "UserPermissions");

            migrationBuilder.DropColumn(
                name: "CanPrintBonos",
                table: "UserPermissions");
        }
    }
}
