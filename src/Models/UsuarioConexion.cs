/*
 * Records a connection session for an EquipoId: it starts at creation time in UTC, stays open
 * until FechaFin is set, and is active by default.
 */
using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    public class UsuarioConexion
    {
        [Key]
        public int Id { get; set; }
        public string EquipoId { get; set; } = "";
        public DateTime FechaInicio { get; set; } = DateTime.UtcNow;
        public DateTime? FechaFin { get; set; }
        public bool Activa { get; set; } = true;
    }
}
