/*
 * Represents a login account with a required NombreUsuario, a stored PasswordHash, a Rol that
 * defaults to "Usuario", an Activo flag and timestamps, plus optional per-user permissions and the
 * actions it has logged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models
{
    public class Usuario
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(50)]
        public string NombreUsuario { get; set; } = "";

        [Required]
        public string PasswordHash { get; set; } = "";

        [Required]
        [MaxLength(20)]
        public string Rol { get; set; } = "Usuario";

        [MaxLength(100)]
        public string? NombreCompleto { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        public bool Activo { get; set; } = true;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        public DateTime? UltimoAcceso { get; set; }

        /// <summary>
        /// Nullable, so a Usuario can exist with no UserPermissions at all, and code that reads it
        /// must handle null.
        /// </summary>
        public virtual UserPermissions? Permissions { get; set; }
        public virtual ICollection<HistorialAccion> HistorialAcciones { get; set; } = new List<HistorialAccion>();
    }
}
