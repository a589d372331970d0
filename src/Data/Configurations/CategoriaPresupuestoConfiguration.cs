/*
 * Defines CategoriaPresupuesto and seeds nineteen default categories, each with EsPredeterminada
 * set. Ids 1 to 9 are Ingreso and Ids 10 to 19 are Gasto. Orden restarts at 1 for each Tipo, and
 * the two Otros rows use 99, so sorting by Tipo and then Orden puts them last in their group.
 * Seeded values, FechaCreacion included, are constants because HasData compares them at every
 * migration.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CategoriaPresupuestoConfiguration : IEntityTypeConfiguration<CategoriaPresupuesto>
    {
        /// <summary>
        /// Tipo has no conversion configured, so EF Core's convention stores the enum as its
        /// underlying integer.
        /// </summary>
        public void Configure(EntityTypeBuilder<CategoriaPresupuesto> builder)
        {
            // Seed rows need explicit Id values, and changing a seeded Id makes the next migration
            // delete the old row and insert a new one.
            builder.HasKey(c => c.Id);

            // Nombre is required, and through the unique index on (Nombre, Tipo) each name can
            // appear only once per Tipo. The same name can exist once as Ingreso and once as
            // Gasto, but a custom category that reuses a seeded name with the same Tipo, such as
            // Abonados as Ingreso, is refused by the database.
            builder.Property(c => c.Nombre)
                .IsRequired()
                .HasMaxLength(100);

            // Descripcion is optional, and none of the seeds sets it.
            builder.Property(c => c.Descripcion)
                .HasMaxLength(500);

            // Icono holds short strings, and the seeded ones are emoji. The limit counts UTF-16
            // code units, so a single emoji can use two or more of the 10.
            builder.Property(c => c.Icono)
                .HasMaxLength(10);

            // Color is limited to 10 characters, and each seeded value is a seven-character string
            // starting with #.
            builder.Property(c => c.Color)
                .HasMaxLength(10);

            // FuenteCalculo is set on only six Ingreso seeds (Abonados, Patrocinadores, Entradas,
            // Sorteos, CartelPublicitario, Lonas). It is left unset on the other Ingreso seeds and
            // on every Gasto seed, and values longer than 50 characters do not fit the column.
            builder.Property(c => c.FuenteCalculo)
                .HasMaxLength(50);

            // Índice único por nombre + tipo
            builder.HasIndex(c => new { c.Nombre, c.Tipo })
                .IsUnique();

            // Seed data - Categorías predeterminadas
            builder.HasData(
                // INGRESOS
                new CategoriaPresupuesto { Id = 1, Nombre = "Abonados", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "💰", Color = "#4CAF50", Orden = 1, EsPredeterminada = true, FuenteCalculo = "Abonados", FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 2, Nombre = "Patrocinios", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "🤝", Color = "#2196F3", Orden = 2, EsPredeterminada = true, FuenteCalculo = "Patrocinadores", FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 3, Nombre = "Entradas", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "🎫", Color = "#FF9800", Orden = 3, EsPredeterminada = true, FuenteCalculo = "Entradas", FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 4, Nombre = "Subvenciones", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "🏛\uFE0F", Color = "#9C27B0", Orden = 4, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 5, Nombre = "Merchandising", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "👕", Color = "#00BCD4", Orden = 5, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 6, Nombre = "Sorteos y Rifas", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "🎲", Color = "#E91E63", Orden = 6, EsPredeterminada = true, FuenteCalculo = "Sorteos", FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 7, Nombre = "Cartel Publicitario", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "📣", Color = "#FF5722", Orden = 7, EsPredeterminada = true, FuenteCalculo = "CartelPublicitario", FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 8, Nombre = "Lonas de Campo", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "🖼\uFE0F", Color = "#795548", Orden = 8, EsPredeterminada = true, FuenteCalculo = "Lonas", FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 9, Nombre = "Otros Ingresos", Tipo = TipoPartidaPresupuesto.Ingreso, Icono = "📋", Color = "#607D8B", Orden = 99, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },

                // GASTOS
                new CategoriaPresupuesto { Id = 10, Nombre = "Plantilla Deportiva", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "⚽", Color = "#F44336", Orden = 1, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 11, Nombre = "Instalaciones", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🏟\uFE0F", Color = "#3F51B5", Orden = 2, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 12, Nombre = "Desplazamientos", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🚌", Color = "#009688", Orden = 3, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 13, Nombre = "Marketing", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "📢", Color = "#FF9800", Orden = 4, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 14, Nombre = "Administración", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🏢", Color = "#607D8B", Orden = 5, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 15, Nombre = "Arbitraje", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🧾", Color = "#CDDC39", Orden = 6, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 16, Nombre = "Escuela Deportiva", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🎓", Color = "#8BC34A", Orden = 7, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 17, Nombre = "Seguros y Licencias", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🛡\uFE0F", Color = "#673AB7", Orden = 8, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 18, Nombre = "Material Deportivo", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "🎽", Color = "#03A9F4", Orden = 9, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) },
                new CategoriaPresupuesto { Id = 19, Nombre = "Otros Gastos", Tipo = TipoPartidaPresupuesto.Gasto, Icono = "📋", Color = "#9E9E9E", Orden = 99, EsPredeterminada = true, FechaCreacion = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc) }
            );
        }
    }
}
