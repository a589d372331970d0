/*
 * Maps AbonadoGeneral to the AbonadoGenerals table and limits its text column lengths. It makes
 * NumeroSocio and FechaCreacion required, and indexes NumeroSocio and Estado for lookups.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class AbonadoGeneralConfiguration : IEntityTypeConfiguration<AbonadoGeneral>
    {
        public void Configure(EntityTypeBuilder<AbonadoGeneral> entity)
        {
            entity.ToTable("AbonadoGenerals");
            entity.HasKey(e => e.Id);
            entity.Property(e => e.NumeroSocio).HasMaxLength(20).IsRequired();
            entity.Property(e => e.Nombre).HasMaxLength(100);
            entity.Property(e => e.CodigoBarras).HasMaxLength(50);
            entity.Property(e => e.Observaciones).HasMaxLength(1000);
            entity.Property(e => e.FechaCreacion).IsRequired();

            // Unlike the season-scoped unique index on Abonado, this index on NumeroSocio is not
            // unique, so duplicate member numbers are accepted.
            entity.HasIndex(e => e.NumeroSocio);
            entity.HasIndex(e => e.Estado);

            // Deleting a TipoAbono or Gestor sets the foreign key to null and keeps the row.
            entity.HasOne(e => e.TipoAbono)
                .WithMany(t => t.AbonadosGenerales)
                .HasForeignKey(e => e.TipoAbonoId)
                .OnDelete(DeleteBehavior.SetNull);

            entity.HasOne(e => e.Gestor)
                .WithMany(g => g.AbonadosGenerales)
                .HasForeignKey(e => e.GestorId)
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
