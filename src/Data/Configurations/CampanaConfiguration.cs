/*
 * Configures Campana with a required name of up to 100 characters, a decimal(10,2) price, a link
 * to its Temporada, and two child collections.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CampanaConfiguration : IEntityTypeConfiguration<Campana>
    {
        public void Configure(EntityTypeBuilder<Campana> entity)
        {
            entity.HasKey(x => x.Id);
            entity.Property(x => x.Nombre).HasMaxLength(100).IsRequired();
            entity.Property(x => x.Precio).HasColumnType("decimal(10,2)");

            entity.HasOne(x => x.Temporada)
                .WithMany()
                .HasForeignKey(x => x.TemporadaId);

            // Cascade means deleting a Campana also deletes its options and selections, so neither
            // can outlive it.
            entity.HasMany(x => x.Opciones)
                .WithOne(o => o.Campana)
                .HasForeignKey(o => o.CampanaId)
                .OnDelete(DeleteBehavior.Cascade);

            entity.HasMany(x => x.Selecciones)
                .WithOne(s => s.Campana)
                .HasForeignKey(s => s.CampanaId)
                .OnDelete(DeleteBehavior.Cascade);
        }
    }
}
