/*
 * Defines the immutable event arguments handed to subscribers: a refresh notice with a RefreshType
 * and optional message, and a hub notification with a NotificacionTipo and optional JSON data.
 */
using System.Text.Json;

namespace ClubManager.Services
{
    // ── EventArgs ───────────────────────────────────────────────────────────────

    public class SimpleRefreshEventArgs : EventArgs
    {
        public RefreshType Type { get; }
        public string? Message { get; }

        public SimpleRefreshEventArgs(RefreshType type, string? message = null)
        {
            Type    = type;
            Message = message;
        }
    }

    public class NotificacionEventArgs : EventArgs
    {
        public NotificacionTipo Tipo  { get; }
        /// <summary>
        /// Null when the incoming message carried no "datos" property.
        /// </summary>
        public JsonElement?     Datos { get; }

        public NotificacionEventArgs(NotificacionTipo tipo, JsonElement? datos)
        {
            Tipo  = tipo;
            Datos = datos;
        }
    }
}
