/*
 * Maps CanjeoBono to the CanjesBono table and links each row to the Canjes collection of its Bono.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class CanjeBonoConfiguration : IEntityTypeConfiguration<CanjeoBono>
    {
        public void Configure(EntityTypeBuilder<CanjeoBono> builder)
        {
            builder.ToTable("CanjesBono");
            builder.HasKey(c => c.Id);

            // No delete rule is set, so EF Core's convention applies, which depends on whether
            // BonoId is nullable.
            builder.HasOne(c => c.Bono)
                .WithMany(b => b.Canjes)
                .HasForeignKey(c => c.BonoId);
        }
    }
}
