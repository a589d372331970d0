/*
 * Defines the CartelPartido table with non-unique indexes on its filter fields, column sizes for
 * its text fields and fixed precision for its two decimal amounts. No relationship is set up here;
 * the link to sponsors is configured from the CartelPatrocinador side.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CartelPartidoConfiguration : IEntityTypeConfiguration<CartelPartido>
    {
        public void Configure(EntityTypeBuilder<CartelPartido> entity)
        {
            // Primary key
            entity.HasKey(e => e.Id);

            // Índices para búsquedas rápidas
            entity.HasIndex(e => e.FechaPartido);
            // None of these indexes is unique, so several rows may share the same teams, date,
            // competition or flag values.
            entity.HasIndex(e => e.EquipoLocal);
            entity.HasIndex(e => e.EquipoVisitante);
            entity.HasIndex(e => e.Competicion);
            entity.HasIndex(e => e.CartelGenerado);
            entity.HasIndex(e => e.Publicado);
            entity.HasIndex(e => e.Activo);
            entity.HasIndex(e => e.EstaPagado);

            // Propiedades con longitud máxima
            entity.Property(e => e.EquipoLocal).HasMaxLength(100).IsRequired();
            // HasMaxLength sizes the columns in migrations. EF Core does not check lengths before
            // saving, so an over-long value can only be refused by the database.
            entity.Property(e => e.EquipoVisitante).HasMaxLength(100).IsRequired();
            entity.Property(e => e.Direccion).HasMaxLength(500);
            entity.Property(e => e.Email).HasMaxLength(100);
            entity.Property(e => e.Telefono).HasMaxLength(20);
            entity.Property(e => e.PersonaContacto).HasMaxLength(100);
            entity.Property(e => e.RutaFoto).HasMaxLength(500);
            entity.Property(e => e.RutaImagenLocal).HasMaxLength(500);
            entity.Property(e => e.RutaImagenVisitante).HasMaxLength(500);
            entity.Property(e => e.RutaCartelGenerado).HasMaxLength(500);
            entity.Property(e => e.Competicion).HasMaxLength(100);
            entity.Property(e => e.Estadio).HasMaxLength(100);
            entity.Property(e => e.Jornada).HasMaxLength(20);
            entity.Property(e => e.InformacionAdicional).HasMaxLength(1000);
            entity.Property(e => e.Observaciones).HasMaxLength(1000);

            // Configuración de decimales
            entity.Property(e => e.PrecioEntrada).HasColumnType("decimal(6,2)");
            // decimal(10,2) keeps two decimals and eight integer digits, up to 99999999.99, while
            // PrecioEntrada's decimal(6,2) tops out at 9999.99.
            entity.Property(e => e.CostoProduccion).HasColumnType("decimal(10,2)");
        }
    }
}
