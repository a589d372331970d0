using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace ClubManager.Services;

/// <summary>
/// Detecta respuestas 503 de mantenimiento y avisa al usuario.
/// </summary>
public static class MaintenanceGuardService
{
    /// <summary>
    /// Not synchronised; a second call arriving while a message is open returns early instead of
    /// stacking boxes.
    /// </summary>
    private static bool _isShowing;

    /// <summary>
    /// Muestra el MessageBox de mantenimiento (solo una vez a la vez).
    /// </summary>
    public static void NotificarMantenimiento(string mensaje)
    {
        if (_isShowing) return;
        _isShowing = true;

        // Invoke blocks the caller until the user closes the box, so the flag is cleared only
        // after dismissal.
        Application.Current.Dispatcher.Invoke(() =>
        {
            MessageBox.Show(
                mensaje,
                "Mantenimiento en curso",
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

            _isShowing = false;
        });
    }

    /// <summary>
    /// Comprueba si la respuesta es un 503 de mantenimiento y notifica a la UI.
    /// Devuelve true si era un 503 de mantenimiento.
    /// </summary>
    public static async Task<bool> CheckResponseAsync(HttpResponseMessage response)
    {
        // Any status other than 503 is left to the caller untouched.
        if (response.StatusCode != HttpStatusCode.ServiceUnavailable)
            return false;

        try
        {
            var content = await response.Content.ReadAsStringAsync();
            using var doc = JsonDocument.Parse(content);
            // A 503 whose body is not JSON, lacks "maintenance" or holds a non-boolean falls into
            // the catch or the check and returns false.
            if (doc.RootElement.TryGetProperty("maintenance", out var isMaint) && isMaint.GetBoolean())
            {
                var mensaje = "El sistema está en mantenimiento. Inténtalo más tarde.";
                // The server's "error" text replaces the default message when present and not
                // null.
                if (doc.RootElement.TryGetProperty("error", out var errProp))
                    mensaje = errProp.GetString() ?? mensaje;
                NotificarMantenimiento(mensaje);
                return true;
            }
        }
        catch { }

        return false;
    }
}
