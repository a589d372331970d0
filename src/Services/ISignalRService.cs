/*
 * Declares an asynchronously disposable notification client that connects with optional
 * cancellation, disconnects, reports EstaConectado and raises NotificacionRecibida.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    /// <summary>
    /// Kinds of incoming notification.
    /// </summary>
    public enum NotificacionTipo
    {
        NuevaSolicitud,
        NuevaRespuestaEncuesta,
        Mantenimiento,
        NuevoAnuncio
    }

    public interface ISignalRService : IAsyncDisposable
    {
        event EventHandler<NotificacionEventArgs> NotificacionRecibida;
        bool EstaConectado { get; }
        Task ConectarAsync(CancellationToken ct = default);
        Task DesconectarAsync();
    }
}
