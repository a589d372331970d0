/*
 * Maps AlumnoEscuela to the AlumnosEscuela table with column length limits. It stores the photo as
 * PostgreSQL bytea and links each pupil to a Temporada.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using ClubManager.Models;

namespace ClubManager.Data.Configurations
{
    public class AlumnoEscuelaConfiguration : IEntityTypeConfiguration<AlumnoEscuela>
    {
        public void Configure(EntityTypeBuilder<AlumnoEscuela> entity)
        {
            entity.ToTable("AlumnosEscuela");
            entity.HasKey(e => e.Id);

            // NumeroAlumno único dentro de (TemporadaId): cada temporada arranca en 1.
            entity.HasIndex(e => new { e.NumeroAlumno, e.TemporadaId }).IsUnique();
            // Estado and Categoria get plain non-unique indexes for filtering.
            entity.HasIndex(e => e.Estado);
            entity.HasIndex(e => e.Categoria);

            // Nombre and Apellidos are required, so both map to non-nullable columns.
            entity.Property(e => e.Nombre).HasMaxLength(100).IsRequired();
            entity.Property(e => e.Apellidos).HasMaxLength(100).IsRequired();
            entity.Property(e => e.DNI).HasMaxLength(20);
            entity.Property(e => e.NombreTutor).HasMaxLength(100);
            entity.Property(e => e.TelefonoTutor).HasMaxLength(20);
            entity.Property(e => e.EmailTutor).HasMaxLength(100);
            entity.Property(e => e.Direccion).HasMaxLength(500);
            entity.Property(e => e.Categoria).HasMaxLength(50);
            entity.Property(e => e.CodigoBarras).HasMaxLength(50);
            entity.Property(e => e.Observaciones).HasMaxLength(1000);
            // bytea holds the raw image bytes, and no length limit is set here.
            entity.Property(e => e.Foto).HasColumnType("bytea");
            entity.Property(e => e.FechaCreacion).IsRequired();

            // Restrict blocks deleting a Temporada that still has pupils. WithMany() with no
            // argument means Temporada exposes no collection of pupils.
            entity.HasOne(e => e.Temporada)
                .WithMany()
                .HasForeignKey(e => e.TemporadaId)
                .OnDelete(DeleteBehavior.Restrict);
        }
    }
}
