/*
 * Maps CampanaSeleccion rows to their Abonado and their chosen CampanaOpcion, and gives each link
 * its own delete rule.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CampanaSeleccionConfiguration : IEntityTypeConfiguration<CampanaSeleccion>
    {
        public void Configure(EntityTypeBuilder<CampanaSeleccion> entity)
        {
            entity.HasKey(x => x.Id);

            // Abonado gets no inverse collection here, and deleting an Abonado also deletes all of
            // its selections.
            entity.HasOne<Abonado>(x => x.Abonado)
                .WithMany()
                .HasForeignKey(x => x.AbonadoId)
                .OnDelete(DeleteBehavior.Cascade);

            // Deleting an option keeps the selection row and clears its OpcionId instead.
            entity.HasOne<CampanaOpcion>(x => x.Opcion)
                .WithMany()
                .HasForeignKey(x => x.OpcionId)
                .OnDelete(DeleteBehavior.SetNull);
        }
    }
}
