/*
 * Configures CategoriaPlantilla, which both PlantillasTarjeta and PlantillasEntrada point back to
 * through CategoriaPlantillaId. It also seeds three categories with fixed Ids 1 to 3 and a
 * constant FechaCreacion. HasData values must stay the same from run to run, or every new
 * migration would try to update the seeded rows.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CategoriaPlantillaConfiguration : IEntityTypeConfiguration<CategoriaPlantilla>
    {
        public void Configure(EntityTypeBuilder<CategoriaPlantilla> entity)
        {
            entity.HasKey(e => e.Id);

            entity.Property(e => e.Nombre)
                  .HasMaxLength(100)
                  .IsRequired();

            entity.Property(e => e.Descripcion)
                  .HasMaxLength(500);

            // EF Core uses this database default only when Activa holds its CLR default on insert,
            // so a new category left at that value is stored as true.
            entity.Property(e => e.Activa)
                  .HasDefaultValue(true);

            entity.Property(e => e.FechaCreacion)
                  .IsRequired();

            // Relaciones one-to-many
            entity.HasMany(e => e.PlantillasTarjeta)
                  .WithOne(p => p.Categoria)
                  .HasForeignKey(p => p.CategoriaPlantillaId)
                  .OnDelete(DeleteBehavior.Restrict);

            // Restrict on both collections means a category still referenced by any template
            // cannot be deleted, and SaveChanges fails until those templates are moved or removed.
            entity.HasMany(e => e.PlantillasEntrada)
                  .WithOne(p => p.Categoria)
                  .HasForeignKey(p => p.CategoriaPlantillaId)
                  .OnDelete(DeleteBehavior.Restrict);

            // Datos seed
            entity.HasData(
                new CategoriaPlantilla 
                { 
                    Id = 1, 
                    Nombre = "Tarjetas de Socio", 
                    Descripcion = "Plantillas para tarjetas PVC de abonados",
                    Activa = true,
                    FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc)
                },
                new CategoriaPlantilla 
                { 
                    Id = 2, 
                    Nombre = "Entradas de Partido", 
                    Descripcion = "Plantillas para entradas de partidos",
                    Activa = true,
                    FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc)
                },
                new CategoriaPlantilla 
                { 
                    Id = 3, 
                    Nombre = "General", 
                    Descripcion = "Plantillas de uso general",
                    Activa = true,
                    FechaCreacion = new DateTime(2025, 8, 11, 0, 0, 0, DateTimeKind.Utc)
                }
            );
        }
    }
}
