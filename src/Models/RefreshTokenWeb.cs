using System.ComponentModel.DataAnnotations;

namespace ClubManager.Models;

/// <summary>
/// Refresh token para el Portal Web (sesiones persistentes de usuarios web)
/// </summary>
public class RefreshTokenWeb
{
    public int Id { get; set; }

    /// <summary>
    /// Each token belongs to exactly one web user; a user may hold several tokens, one per
    /// persistent session.
    /// </summary>
    public int UsuarioWebId { get; set; }
    public virtual UsuarioWeb? UsuarioWeb { get; set; }

    [Required]
    [MaxLength(500)]
    public string Token { get; set; } = "";

    /// <summary>
    /// Expiry time; Revocado ends the session even before this moment.
    /// </summary>
    public DateTime FechaExpiracion { get; set; }
    public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
    /// <summary>
    /// Once set, the token must no longer be accepted, whatever its expiry.
    /// </summary>
    public bool Revocado { get; set; } = false;
}
