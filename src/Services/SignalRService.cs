/*
 * Keeps a SignalR client connection to the club hub, authenticated by a tenant key header, and
 * turns incoming "Notificacion" messages into typed events. The hub URL and key are read once in
 * the constructor from TenantInfoHelper. ConectarAsync must run before notifications can arrive.
 * Each message whose "tipo" parses as a NotificacionTipo raises NotificacionRecibida, and a
 * Mantenimiento message first hands its text to MaintenanceGuardService. DesconectarAsync and
 * DisposeAsync release the connection.
 */
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using ClubManager.Helpers;

namespace ClubManager.Services
{
    public class SignalRService : ISignalRService, IAsyncDisposable
    {
        /// <summary>
        /// Null until ConectarAsync builds it and again after DesconectarAsync.
        /// </summary>
        private HubConnection? _connection;
        private readonly string _hubUrl;
        private readonly string _tenantKey;

        // Evento principal — las vistas se suscriben aquí
        public event EventHandler<NotificacionEventArgs>? NotificacionRecibida;
        public bool EstaConectado => _connection?.State == HubConnectionState.Connected;

        public SignalRService()
        {
            var info  = TenantInfoHelper.Load();
            _hubUrl   = info?.ApiUrl?.TrimEnd('/') + "/hubs/club";
            _tenantKey = info?.ApiKey ?? "";
        }

        // ── CONECTAR ──────────────────────────────────────────────────────────

        public async Task ConectarAsync(CancellationToken ct = default)
        {
            // Without a key nothing is built, so _connection stays null and EstaConectado stays
            // false.
            if (string.IsNullOrEmpty(_tenantKey)) return;

            // Each call builds a new connection and replaces the field. After the five listed
            // delays (2, 5, 10, 30 and 60 seconds) automatic reconnection gives up and the
            // connection closes.
            _connection = new HubConnectionBuilder()
                .WithUrl(_hubUrl, options =>
                {
                    options.Headers.Add("X-Tenant-Key", _tenantKey);
                })
                .WithAutomaticReconnect(new[]
                {
                    TimeSpan.FromSeconds(2),
                    TimeSpan.FromSeconds(5),
                    TimeSpan.FromSeconds(10),
                    TimeSpan.FromSeconds(30),
                    TimeSpan.FromSeconds(60),
                })
                .Build();

            // Escuchar notificaciones genéricas
            _connection.On<JsonElement>("Notificacion", OnNotificacion);

            _connection.Reconnected += _ => Task.CompletedTask;
            _connection.Closed      += _ => Task.CompletedTask;

            try
            {
                // Start failures, cancellation included, are swallowed, so callers learn the
                // outcome only from EstaConectado.
                await _connection.StartAsync(ct);
            }
            catch (Exception) { }
        }

        private void OnNotificacion(JsonElement payload)
        {
            try
            {
                // A payload without "tipo" throws here and the message is dropped by the catch
                // below; "datos" is optional and becomes null when absent.
                var tipoStr = payload.GetProperty("tipo").GetString();
                var datos   = payload.TryGetProperty("datos", out var d) ? (JsonElement?)d : null;

                // A null or unrecognised "tipo" makes TryParse return false and the message is
                // ignored.
                if (Enum.TryParse<NotificacionTipo>(tipoStr, out var tipo))
                {
                    // Si el cliente se pone en mantenimiento, avisar al servicio de mantenimiento
                    if (tipo == NotificacionTipo.Mantenimiento)
                    {
                        var mensaje = "Este club está en mantenimiento. Inténtalo más tarde.";
                        if (datos.HasValue && datos.Value.TryGetProperty("mensaje", out var msgEl))
                            mensaje = msgEl.GetString() ?? mensaje;
                        // The maintenance guard is told before any subscriber of
                        // NotificacionRecibida runs.
                        Services.MaintenanceGuardService.NotificarMantenimiento(mensaje);
                    }

                    // Subscribers run synchronously inside the hub callback; if one throws, later
                    // subscribers are skipped and the exception is swallowed.
                    NotificacionRecibida?.Invoke(this, new NotificacionEventArgs(tipo, datos));
                }
            }
            catch (Exception) { }
        }

        // ── DESCONECTAR ───────────────────────────────────────────────────────

        public async Task DesconectarAsync()
        {
            if (_connection is not null)
            {
                // Disposing stops the connection, and clearing the field makes repeat calls
                // no-ops.
                await _connection.DisposeAsync();
                _connection = null;
            }
        }

        public async ValueTask DisposeAsync()
        {
            await DesconectarAsync();
            GC.SuppressFinalize(this);
        }
    }
}
