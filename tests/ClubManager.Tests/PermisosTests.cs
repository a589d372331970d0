/*
 * Tests that each permission item writes through to its UserPermissions flag and that the
 * permission screen's items are built and grouped correctly. The first test binds one item to the
 * CanAccessUsuarios property by reflection, then shows that blocking the item stops IsChecked
 * writes and that SetSinBloqueo still writes. The second test builds items from a permissions
 * object, groups them by column and then by section, and checks counts, grouping keys, order and
 * the initial checked state.
 */
using System.Reflection;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Tests
{
    public class PermisosTests
    {
        [Fact]
        public void PermisoItem_IgnoresWritesWhileBlocked_UnlessSetSinBloqueo()
        {
            var permisos = new UserPermissions();
            var prop = typeof(UserPermissions).GetProperty(nameof(UserPermissions.CanAccessUsuarios))!;
            var item = new PermisoItem(prop, permisos, prop.GetCustomAttribute<PermisoInfoAttribute>()!);

            item.IsChecked = true;
            Assert.True(permisos.CanAccessUsuarios);

            item.Bloqueado = true;
            item.IsChecked = false;
            // While the item is blocked, the unchecking above leaves the flag true.
            Assert.True(permisos.CanAccessUsuarios);
            Assert.False(item.Editable);

            item.SetSinBloqueo(false);
            Assert.False(permisos.CanAccessUsuarios);
        }

        [Fact]
        public void Permissions_GroupByColumnThenSection_InOrder()
        {
            var permisos = new UserPermissions { CanAccessDashboard = true };
            var items = PermisosViewModel.CrearPermisoItems(permisos);
            // Only bool properties whose PermisoInfo attribute is marked Visible should become
            // items.
            var visibles = typeof(UserPermissions).GetProperties()
                .Count(p => p.PropertyType == typeof(bool) && p.GetCustomAttribute<PermisoInfoAttribute>()?.Visible == true);
            Assert.Equal(visibles, items.Count);

            var columnas = PermisosViewModel.AgruparPermisos(items);
            Assert.Equal(items.Count, columnas.Sum(c => c.Secciones.Sum(s => s.Permisos.Count)));
            // Each column name appears once, so no column is split into two groups.
            Assert.Equal(columnas.Count, columnas.Select(c => c.Columna).Distinct().Count());
            foreach (var (columna, secciones) in columnas)
                foreach (var (seccion, lista) in secciones)
                {
                    Assert.All(lista, i => Assert.Equal((columna, seccion), (i.Columna, i.Seccion)));
                    // Within a section, items keep ascending Orden.
                    Assert.Equal(lista.Select(i => i.Orden).Order(), lista.Select(i => i.Orden));
                }

            var panel = columnas.Single(c => c.Columna == "Acceso a Módulos").Secciones
                .Single(s => s.Seccion == "Módulos principales").Permisos
                .Single(i => i.NombrePropiedad == nameof(UserPermissions.CanAccessDashboard));
            // The item starts checked because CanAccessDashboard was set to true when the
            // permissions were created.
            Assert.True(panel.IsChecked);
        }
    }
}
