using ClubManager.Data;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

#nullable disable

namespace ClubManager.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(ClubDbContext))]
    [Migration("20260315001154_InitialCreate")]
    public partial class InitialCreate : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in dependency order, so each table that holds a foreign key to another is
            // removed before the table it references. PostgreSQL rejects dropping a table that a
            // remaining foreign key still points to, so reordering these calls can make the
            // rollback fail partway.
            migrationBuilder.DropTable(
                name: "CampanaSelecciones");

            migrationBuilder.DropTable(
                name: "CartelesPatrocinador");

            migrationBuilder.DropTable(
                name: "CartelesPublicitario");

            migrationBuilder.DropTable(
                name: "Configuracion");

            migrationBuilder.DropTable(
                name: "ConfiguracionControlAcceso");

            migrationBuilder.DropTable(
                name: "DashboardLayouts");

            migrationBuilder.DropTable(
                name: "EquiposImagenes");

            migrationBuilder.DropTable(
                name: "HistorialAcciones");

            migrationBuilder.DropTable(
                name: "ImagenesPlantilla");

            migrationBuilder.DropTable(
                name: "LonasPatrocinador");

            migrationBuilder.DropTable(
                name: "PartidosAbonadosMultiAcceso");

            migrationBuilder.DropTable(
                name: "RefreshTokensWeb");

            migrationBuilder.DropTable(
                name: "RegistrosAccesoPartido");

            migrationBuilder.DropTable(
                name: "SolicitudesAbonado");

            migrationBuilder.DropTable(
                name: "UserPermissions");

            migrationBuilder.DropTable(
                name: "UsuariosConectados");

            // Tables from here on are referenced by the ones already dropped above, so they can
            // only go once those are gone.
            migrationBuilder.DropTable(
                name: "CampanaOpciones");

            migrationBuilder.DropTable(
                name: "CartelesPartido");

            migrationBuilder.DropTable(
                name: "Equipos");

            migrationBuilder.DropTable(
                name: "PlantillasTarjeta");

            migrationBuilder.DropTable(
                name: "LonasCampo");

            migrationBuilder.DropTable(
                name: "Patrocinadores");

            migrationBuilder.DropTable(
                name: "UsuariosWeb");

            // This group of tables is referenced by the tables above, so it has to follow them.
            migrationBuilder.DropTable(
                name: "AbonadoGenerals");

            migrationBuilder.DropTable(
                name: "Abonados");

            migrationBuilder.DropTable(
                name: "AlumnosEscuela");

            migrationBuilder.DropTable(
                name: "Entradas");

            migrationBuilder.DropTable(
                name: "Usuarios");

            // The rest are parent tables at the root of the reference chains. They come last
            // because everything that pointed to them has already been removed.
            migrationBuilder.DropTable(
                name: "Campanas");

            migrationBuilder.DropTable(
                name: "Gestores");

            migrationBuilder.DropTable(
                name: "Peñas");

            migrationBuilder.DropTable(
                name: "TiposAbono");

            migrationBuilder.DropTable(
                name: "TiposEntrada");

            migrationBuilder.DropTable(
                name: "Partidos");

            migrationBuilder.DropTable(
                name: "PlantillasEntrada");

            migrationBuilder.DropTable(
                name: "Temporadas");

            // Dropping a table also removes its rows, indexes and constraints, so running this
            // rollback deletes all stored data with no way to recover it.
            migrationBuilder.DropTable(
                name: "CategoriasPlantilla");
        }
    }
}
