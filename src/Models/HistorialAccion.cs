/*
 * Records one action taken by a Usuario: a required description, a TipoAccion category, an
 * outcome, optional details, and an optional Entidad name plus EntidadId for the affected record.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    public class HistorialAccion
    {
        public int Id { get; set; }

        public int UsuarioId { get; set; }

        [Required]
        [MaxLength(300)]
        public string Accion { get; set; } = "";

        [MaxLength(50)]
        public string TipoAccion { get; set; } = ""; // Login, Permiso, Abonado, Sistema, etc.

        public DateTime FechaHora { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Starts as "ok", so an entry saved without setting Resultado reads as a success.
        /// </summary>
        [MaxLength(20)]
        public string Resultado { get; set; } = "ok"; // ok / error / warn

        [MaxLength(2000)]
        public string? Detalles { get; set; }

        [MaxLength(100)]
        public string? Entidad { get; set; }

        public int? EntidadId { get; set; }

        [MaxLength(100)]
        public string? NombreMaquina { get; set; } // Nombre de la máquina que realiza la acción

        public virtual Usuario Usuario { get; set; } = null!;
    }
}
