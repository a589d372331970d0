/*
 * Maps Bono to the Bonos table with a required barcode that is unique across the whole table. It
 * links each voucher to its TipoBono, its Temporada and its redemptions (Canjes).
 */
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace ClubManager.Data.Configurations
{
    public class BonoConfiguration : IEntityTypeConfiguration<Bono>
    {
        public void Configure(EntityTypeBuilder<Bono> builder)
        {
            builder.ToTable("Bonos");
            builder.HasKey(b => b.Id);

            builder.Property(b => b.CodigoBarras)
                .IsRequired()
                .HasMaxLength(50);

            // Uniqueness covers the whole table, not one season, so a code cannot be reused in
            // another Temporada.
            builder.HasIndex(b => b.CodigoBarras)
                .IsUnique();

            builder.HasOne(b => b.TipoBono)
                .WithMany(t => t.Bonos)
                .HasForeignKey(b => b.TipoBonoId);

            builder.HasOne(b => b.Temporada)
                .WithMany()
                .HasForeignKey(b => b.TemporadaId);

            builder.HasMany(b => b.Canjes)
                .WithOne(c => c.Bono)
                .HasForeignKey(c => c.BonoId);

            // Impreso has no column, so it is never stored or loaded.
            builder.Ignore(b => b.Impreso);
        }
    }
}
