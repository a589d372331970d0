using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    public partial class AgregarEncuestas : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped children first so no foreign key still points at a dropped table:
            // response details before options and responses, questions before surveys. Reordering
            // would fail the rollback.
            migrationBuilder.DropTable(name: "EncuestaRespuestaDetalles");
            migrationBuilder.DropTable(name: "EncuestaOpciones");
            migrationBuilder.DropTable(name: "EncuestaRespuestas");
            migrationBuilder.DropTable(name: "EncuestaPreguntas");
            migrationBuilder.DropTable(name: "Encuestas");
            // Dropping these permission columns discards every user's stored survey access
            // settings.
            migrationBuilder.DropColumn(name: "CanAccessEncuestas", table: "UserPermissions");
            migrationBuilder.DropColumn(name: "CanManageEncuestas", table: "UserPermissions");
        }
    }
}
