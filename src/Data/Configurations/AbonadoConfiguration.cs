using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    /// <summary>
    /// Abonado rows are scoped by season. Uniqueness holds per TemporadaId, not across the whole
    /// table.
    /// </summary>
    public class AbonadoConfiguration : IEntityTypeConfiguration<Abonado>
    {
        public void Configure(EntityTypeBuilder<Abonado> entity)
        {
            // Índice único en NumeroSocio + TemporadaId: el mismo socio puede existir
            // en temporadas distintas (renovación, rol normal→especial, etc.).
            entity.HasIndex(e => new { e.NumeroSocio, e.TemporadaId }).IsUnique();
            // The same barcode may be reused in another season, but it may not repeat within one
            // season.
            entity.HasIndex(e => new { e.CodigoBarras, e.TemporadaId }).IsUnique();
            entity.HasIndex(e => new { e.DNI, e.TemporadaId }); // Índice compuesto para DNI (no único)

            // Configurar tipos de datos específicos
            entity.Property(e => e.Foto).HasColumnType("bytea");
            // decimal(10,2) allows at most 8 integer digits, so amounts up to 99,999,999.99.
            entity.Property(e => e.ImportePagado).HasColumnType("decimal(10,2)");

            // Configurar relaciones con comportamiento de eliminación
            entity.HasOne(e => e.Gestor)
                .WithMany(g => g.Abonados)
                .HasForeignKey(e => e.GestorId)
                .OnDelete(DeleteBehavior.SetNull); // El abonado se mantiene, solo se desvincula el gestor

            entity.HasOne(e => e.Peña)
                .WithMany(p => p.Abonados)
                .HasForeignKey(e => e.PeñaId)
                .OnDelete(DeleteBehavior.SetNull); // El abonado se mantiene, solo se desvincula la peña

            entity.HasOne(e => e.TipoAbono)
                .WithMany(t => t.Abonados)
                .HasForeignKey(e => e.TipoAbonoId)
                .OnDelete(DeleteBehavior.SetNull); // Importante: Preservar abonado si se elimina tipo
        }
    }
}
