/*
 * Configures CartelPatrocinador as the join between a CartelPartido and a Patrocinador, exposed as
 * CartelPatrocinadores on both sides. The composite index on (CartelPartidoId, PatrocinadorId) is
 * not unique, so the same pair may appear more than once, and it also serves lookups by
 * CartelPartidoId alone. CostoAparicion is stored as decimal(8,2), so its largest value is
 * 999999.99.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CartelPatrocinadorConfiguration : IEntityTypeConfiguration<CartelPatrocinador>
    {
        public void Configure(EntityTypeBuilder<CartelPatrocinador> entity)
        {
            // Primary key
            entity.HasKey(e => e.Id);

            // Índices
            entity.HasIndex(e => new { e.CartelPartidoId, e.PatrocinadorId });
            entity.HasIndex(e => e.Activo);
            entity.HasIndex(e => e.EstaPagado);
            // Posicion is indexed on its own, not together with CartelPartidoId.
            entity.HasIndex(e => e.Posicion);

            // Relaciones
            entity.HasOne(e => e.CartelPartido)
                  .WithMany(c => c.CartelPatrocinadores)
                  .HasForeignKey(e => e.CartelPartidoId)
                  .OnDelete(DeleteBehavior.Cascade);

            // Both links cascade, so deleting either the CartelPartido or the Patrocinador removes
            // its join rows.
            entity.HasOne(e => e.Patrocinador)
                  .WithMany(p => p.CartelPatrocinadores)
                  .HasForeignKey(e => e.PatrocinadorId)
                  .OnDelete(DeleteBehavior.Cascade);

            // Propiedades con longitud máxima
            entity.Property(e => e.Email).HasMaxLength(100);
            entity.Property(e => e.Telefono).HasMaxLength(20);
            entity.Property(e => e.PersonaContacto).HasMaxLength(100);
            entity.Property(e => e.RutaFoto).HasMaxLength(500);
            entity.Property(e => e.Observaciones).HasMaxLength(1000);

            // Configuración de decimales
            entity.Property(e => e.CostoAparicion).HasColumnType("decimal(8,2)");
        }
    }
}
