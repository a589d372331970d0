/*
 * Sets the key of CampanaOpcion and makes Valor a required text column of at most 50 characters.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CampanaOpcionConfiguration : IEntityTypeConfiguration<CampanaOpcion>
    {
        public void Configure(EntityTypeBuilder<CampanaOpcion> entity)
        {
            entity.HasKey(x => x.Id);
            entity.Property(x => x.Valor).HasMaxLength(50).IsRequired();
        }
    }
}
