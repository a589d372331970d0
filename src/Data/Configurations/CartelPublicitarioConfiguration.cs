/*
 * Configures CartelPublicitario with lookup indexes and column sizes. It stores MontoAnual as
 * decimal(10,2), up to 99999999.99, and TipoColaborador as its int value. DNI_CIF is the only
 * unique index, so no two rows can share it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CartelPublicitarioConfiguration : IEntityTypeConfiguration<CartelPublicitario>
    {
        public void Configure(EntityTypeBuilder<CartelPublicitario> entity)
        {
            // Primary key
            entity.HasKey(e => e.Id);

            // Índices para búsquedas rápidas
            entity.HasIndex(e => e.Nombre);
            // A second row with an existing DNI_CIF is refused by the database when SaveChanges
            // runs, which surfaces as a DbUpdateException.
            entity.HasIndex(e => e.DNI_CIF).IsUnique();
            entity.HasIndex(e => e.Email);
            // TipoColaborador is converted to int, so this index is on the numeric value, and
            // renumbering the enum changes what stored rows mean.
            entity.HasIndex(e => e.TipoColaborador);
            entity.HasIndex(e => e.Activo);
            entity.HasIndex(e => e.EstaPagado);
            // FechaCreacion is indexed so rows can be filtered or sorted by creation time without
            // scanning the table.
            entity.HasIndex(e => e.FechaCreacion);

            // Propiedades con longitud máxima
            entity.Property(e => e.Nombre).HasMaxLength(100).IsRequired();
            entity.Property(e => e.Descripcion).HasMaxLength(500);
            entity.Property(e => e.Direccion).HasMaxLength(500);
            entity.Property(e => e.Email).HasMaxLength(100);
            entity.Property(e => e.Telefono).HasMaxLength(20);
            entity.Property(e => e.PersonaContacto).HasMaxLength(100);
            entity.Property(e => e.RutaFoto).HasMaxLength(500);
            entity.Property(e => e.RutaLogo).HasMaxLength(500);
            entity.Property(e => e.SitioWeb).HasMaxLength(200);
            entity.Property(e => e.DNI_CIF).HasMaxLength(100);
            entity.Property(e => e.RazonSocial).HasMaxLength(100);
            entity.Property(e => e.Observaciones).HasMaxLength(1000);

            // Configuración de decimales
            entity.Property(e => e.MontoAnual).HasColumnType("decimal(10,2)");

            // Configuración de enums
            entity.Property(e => e.TipoColaborador).HasConversion<int>();
        }
    }
}
