/*
 * Holds two small configuration records. One is an image attached to a team, stored as a type tag
 * plus the whole image as a data URI string. The other is a user's dashboard layout, kept as one
 * serialized JSON string with its last-change UTC time.
 */
namespace ClubManager.Models
{
    // ============================================================
    // ENTIDADES AUXILIARES PARA CONFIGURACIÓN
    // ============================================================


    public class EquipoImagen
    {
        public int Id { get; set; }

        public int EquipoId { get; set; }
        public virtual Equipo Equipo { get; set; }

        public string Tipo { get; set; } = "";           // "escudo", "camiseta_titular"
        public string DataUri { get; set; } = "";         // "data:image/png;base64,..."

    }

    public class DashboardLayout
    {
        public int Id { get; set; }

        public int UsuarioId { get; set; }
        public virtual Usuario Usuario { get; set; }

        public string JsonLayout { get; set; } = "";       // Layout completo serializado
        public DateTime FechaModificacion { get; set; } = DateTime.UtcNow;
    }
}
