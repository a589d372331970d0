/*
 * Shows Windows toast notifications for SignalR events while the main window is not active, and
 * brings that window forward when a toast is clicked. The constructor hooks toast activation and
 * Suscribir hooks NotificacionRecibida, so no toast can appear until Suscribir has been called.
 * Each notification is checked against window focus, turned into a title and text by its type, and
 * shown with the type name as tag. Dispose clears the toast history once.
 */
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Windows;
using Microsoft.Toolkit.Uwp.Notifications;

namespace ClubManager.Services
{
    /// <summary>
    /// Servicio de notificaciones Toast Windows.
    /// Se suscribe a eventos del SignalR para generar notificaciones nativas cuando la app no está en primer plano.
    /// Al pulsar un toast, trae la app a primer plano.
    /// </summary>
    public sealed class ToastNotificationService : IDisposable
    {
        private bool _disposed;

        public ToastNotificationService()
        {
            ToastNotificationManagerCompat.OnActivated += OnToastActivated;
        }

        public void Suscribir(ISignalRService signalR)
        {
            signalR.NotificacionRecibida += OnNotificacion;
        }

        private void OnNotificacion(object sender, NotificacionEventArgs args)
        {
            try
            {
                bool appEnPrimerPlano = false;
                // Invoke runs the focus check on the UI thread and waits for it, so
                // appEnPrimerPlano is already set when it is read below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Comprobar si la ventana principal está activa.
                    appEnPrimerPlano = Application.Current.MainWindow?.IsActive ?? false;
                });

                // Si la app está en primer plano visible, no mostrar toast
                if (appEnPrimerPlano)
                    return;

                // Construir mensaje según el tipo de notificación
                string? titulo = null;
                string? mensaje = null;

                // Only NuevaSolicitud and NuevaRespuestaEncuesta set a title; any other type
                // leaves titulo null and no toast is shown.
                switch (args.Tipo)
                {
                    case NotificacionTipo.NuevaSolicitud:
                        (titulo, mensaje) = ("📋 Nueva solicitud web", ExtraerMensajeSolicitud(args.Datos));
                        break;
                    case NotificacionTipo.NuevaRespuestaEncuesta:
                        (titulo, mensaje) = ("📊 Nueva respuesta de encuesta", ExtraerMensajeEncuesta(args.Datos));
                        break;
                }

                if (titulo != null)
                {
                    MostrarToast(titulo, mensaje ?? "Hay actividad nueva en tu club.", args.Tipo.ToString());
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[ToastNotification] Error procesando notificación: {ex.Message}");
            }
        }

        private static string ExtraerMensajeSolicitud(JsonElement? datos)
        {
            if (datos is JsonElement d)
            {
                // GetString throws if the property is neither a string nor null, and the catch in
                // OnNotificacion then drops the notification. With nombre "N" and tipo "T" the
                // text is "N ha enviado una solicitud (T)"; without a nombre the generic text is
                // returned even when tipo is present.
                var nombre = d.TryGetProperty("nombre", out var n) ? n.GetString() : null;
                var tipo = d.TryGetProperty("tipo", out var t) ? t.GetString() : null;
                if (!string.IsNullOrEmpty(nombre))
                    return $"{nombre} ha enviado una solicitud" + (tipo != null ? $" ({tipo})" : "");
            }
            return "Se ha recibido una nueva solicitud desde la web.";
        }

        private static string ExtraerMensajeEncuesta(JsonElement? datos)
        {
            if (datos is JsonElement d)
            {
                var encuesta = d.TryGetProperty("encuestaNombre", out var n) ? n.GetString() : null;
                if (!string.IsNullOrEmpty(encuesta))
                    return $"Alguien ha respondido la encuesta \"{encuesta}\"";
            }
            return "Se ha recibido una nueva respuesta de encuesta.";
        }

        private static void MostrarToast(string titulo, string mensaje, string tag)
        {
            new ToastContentBuilder()
                .AddText(titulo)
                .AddText(mensaje)
                .AddAttributionText("ClubManager")
                .Show(toast =>
                {
                    // A new toast with the same Tag and Group replaces the earlier one, so at most
                    // one toast per notification type stays in the notification history.
                    toast.Tag = tag;
                    toast.Group = "ClubManager";
                });
        }

        private static void OnToastActivated(ToastNotificationActivatedEventArgsCompat args)
        {
            // Traer la app al frente (primer plano en escritorio)
            Application.Current.Dispatcher.Invoke(() =>
            {
                var window = Application.Current.MainWindow;
                if (window == null) return;

                // Restaurar si estaba minimizada
                if (window.WindowState == System.Windows.WindowState.Minimized)
                    window.WindowState = System.Windows.WindowState.Normal;

                // Traer al primer plano
                window.Activate();
                // Turning Topmost on and then off raises the window above other windows without
                // leaving it pinned on top.
                window.Topmost = true;
                window.Topmost = false;
                window.Focus();
            });
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            // Any error from clearing the history is ignored so Dispose does not throw, and the
            // _disposed flag makes later calls do nothing.
            try { ToastNotificationManagerCompat.History.Clear(); } catch { }
        }
    }
}
