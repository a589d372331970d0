/*
 * Entity Framework entity for a web portal user: login credentials, personal details, account
 * flags and token fields, plus a display name that is built from the name parts and never stored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models;

/// <summary>
/// Usuario del Portal Web (registro libre separado de usuarios internos del club)
/// </summary>
public class UsuarioWeb
{
    public int Id { get; set; }

    // ── Credenciales ──
    [Required]
    [MaxLength(150)]
    public string Email { get; set; } = "";

    [Required]
    [MaxLength(500)]
    public string PasswordHash { get; set; } = "";

    // ── Datos personales ──
    [Required]
    [MaxLength(100)]
    public string Nombre { get; set; } = "";

    [Required]
    [MaxLength(100)]
    public string Apellidos { get; set; } = "";

    [Required]
    [MaxLength(20)]
    public string DNI { get; set; } = "";

    [MaxLength(20)]
    public string? Telefono { get; set; }

    // ── Estado ──
    public DateTime FechaRegistro { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// New accounts start active but with the email unconfirmed.
    /// </summary>
    public bool Activo { get; set; } = true;
    public bool EmailConfirmado { get; set; } = false;

    [MaxLength(100)]
    public string? TokenConfirmacion { get; set; }

    [MaxLength(100)]
    public string? TokenRecuperacion { get; set; }

    /// <summary>
    /// One expiry date is held for both token fields above.
    /// </summary>
    public DateTime? FechaExpiracionToken { get; set; }

    public DateTime? UltimoAcceso { get; set; }

    // ── Computed ──
    [NotMapped]
    public string NombreCompleto => $"{Nombre} {Apellidos}";
}
