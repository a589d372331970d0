/*
 * Checks the database the shared fixture prepares. All migrations are applied in id order and
 * leave no model changes pending, and the seeds give an admin user, full permissions, settings and
 * categories. New rows must take fresh ids, and print options saved with the settings row must be
 * readable from a second context.
 */
using ClubManager.Helpers;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    [Collection("db")]
    public class MigrationTests
    {
        private readonly DatabaseFixture _db;

        public MigrationTests(DatabaseFixture db) => _db = db;

        [Fact]
        public void Migrations_RunInOrderAndEndAtTheCurrentModel()
        {
            using var ctx = _db.CreateContext();
            Assert.Empty(ctx.Database.GetPendingMigrations());
            Assert.False(ctx.Database.HasPendingModelChanges());
            var applied = ctx.Database.GetAppliedMigrations().ToList();
            // Applied ids must already be in ordinal order, so each migration's id prefix sets the
            // order in which it runs.
            Assert.Equal(applied.OrderBy(id => id, StringComparer.Ordinal), applied);
            Assert.Contains(applied, id => id.EndsWith("_AddSorteos"));
            Assert.Contains(applied, id => id.EndsWith("_AgregarEncuestas"));

            // AbonadoGeneral has one key to TipoAbono, the one its AbonadosGenerales list follows.
            var claves = ctx.Model.FindEntityType(typeof(AbonadoGeneral))!.GetForeignKeys()
                .Where(fk => fk.PrincipalEntityType.ClrType == typeof(TipoAbono)).ToList();
            Assert.Equal("AbonadosGenerales", Assert.Single(claves).PrincipalToDependent?.Name);
        }

        [Fact]
        public void Seeds_AdminWithEveryPermission_SettingsAndCategories()
        {
            using var ctx = _db.CreateContext();
            var admin = ctx.Usuarios.Single(u => u.NombreUsuario == "admin");
            // The stored hash must verify with PasswordHelper against the seeded password.
            Assert.True(PasswordHelper.Verify("Admin123!", admin.PasswordHash));

            var permisos = ctx.UserPermissions.Single(p => p.UsuarioId == admin.Id);
            // Every writable bool property of UserPermissions is checked, so any new permission
            // flag must also be seeded true for admin.
            var flags = typeof(UserPermissions).GetProperties().Where(p => p.PropertyType == typeof(bool) && p.CanWrite);
            Assert.All(flags, p => Assert.True((bool)p.GetValue(permisos)!, p.Name));

            var configuracion = ctx.Configuracion.Single();
            Assert.Equal("Mi Club Deportivo", configuracion.NombreClub);
            Assert.NotNull(configuracion.OpcionesImpresion);
            Assert.Equal(500, ctx.ConfiguracionControlAcceso.Single().IntervaloLecturaNfc);
            Assert.Equal(3, ctx.CategoriasPlantilla.Count());
            // There are 19 seeded budget categories, and 9 of them are income.
            Assert.Equal(19, ctx.CategoriasPresupuesto.Count(c => c.EsPredeterminada));
            Assert.Equal(9, ctx.CategoriasPresupuesto.Count(c => c.EsPredeterminada && c.Tipo == TipoPartidaPresupuesto.Ingreso));
        }

        [Fact]
        public void NewRows_AfterTheSeeds_TakeFreshIds()
        {
            using var ctx = _db.CreateContext();
            // Unique name suffixes let this test run again on the shared database without clashing
            // with earlier rows.
            var usuario = new Usuario { NombreUsuario = "recepcion" + Guid.NewGuid().ToString("N")[..6], PasswordHash = PasswordHelper.Hash("x"), NombreCompleto = "Recepción", Email = "r@club.example", Rol = "Usuario" };
            ctx.Usuarios.Add(usuario);
            ctx.CategoriasPresupuesto.Add(new CategoriaPresupuesto { Nombre = "Cantina " + Guid.NewGuid().ToString("N")[..6], Tipo = TipoPartidaPresupuesto.Ingreso });
            ctx.SaveChanges();
            Assert.True(usuario.Id > 1);
        }

        [Fact]
        public void PrintOptions_AreStoredWithTheSettingsRow()
        {
            using (var ctx = _db.CreateContext())
            {
                var configuracion = ctx.Configuracion.Single();
                configuracion.OpcionesImpresion.ImpresoraListados = "Oficina";
                // The value is saved by one context and read by another, so the assertion sees the
                // stored value, not the tracked object.
                ctx.SaveChanges();
            }
            using (var ctx = _db.CreateContext())
                Assert.Equal("Oficina", ctx.Configuracion.Single().OpcionesImpresion.ImpresoraListados);
        }
    }
}
