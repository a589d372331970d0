using System;
using System.IO;
using System.Threading.Tasks;
using System.Net.Http;

namespace ClubManager.Services
{
    /// <summary>
    /// Servicio que envía notificaciones a la web cuando el cliente cambia el estado de una solicitud.
    /// Esto permite que la página web se actualice en tiempo real.
    /// </summary>
    public static class SolicitudNotificacionService
    {
        /// <summary>
        /// One shared client for all calls avoids exhausting sockets; each request gives up after
        /// 15 seconds.
        /// </summary>
        private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
        private static readonly string ApiUrlFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "ClubManager", "api_url.txt");

        public static async Task<bool> NotificarCambioEstadoAsync(string token)
        {
            try
            {
                // Ruta principal: guardado por el instalador (ClubDataSetup)
                // Fallback: extraer Host de la connection string (puede ser un hostname directo o tunnel)
                string apiUrl = ObtenerApiUrl();
                // With no URL from the file or the connection string, nothing is sent and false is
                // returned.
                if (string.IsNullOrWhiteSpace(apiUrl)) return false;

                // The token is escaped so characters such as "/" or "?" cannot alter the route.
                var url = $"{apiUrl.TrimEnd('/')}/api/solicitudes/{Uri.EscapeDataString(token)}/notificar";
                var response = await _http.PostAsync(url, null);
                if (response.IsSuccessStatusCode)
                {
                    // The body is read and discarded; only the status code decides the result.
                    await response.Content.ReadAsStringAsync();
                    return true;
                }
                else
                {
                    await response.Content.ReadAsStringAsync();
                    return false;
                }
            }
            catch (TaskCanceledException)
            {
                return false;
            }
            catch (System.Net.Http.HttpRequestException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Obtiene la URL de la API con la siguiente prioridad:
        /// 1. Archivo guardado por el instalador (AppData\ClubManager\api_url.txt)
        /// 2. Connection string (Host=) — puede ser un hostname directo o un tunnel
        /// </summary>
        public static string? ObtenerApiUrl()
        {
            // 1. Archivo de instalación
            try
            {
                // A non-empty saved file always wins over the connection string; a blank file
                // falls through to it.
                if (File.Exists(ApiUrlFile))
                {
                    var url = File.ReadAllText(ApiUrlFile).Trim();
                    if (!string.IsNullOrWhiteSpace(url)) return url;
                }
            }
            catch { }

            // 2. Connection string con Host=
            try
            {
                var connStr = ClubManager.Helpers.ConnectionFileHelper.LoadConnectionString();
                if (!string.IsNullOrWhiteSpace(connStr))
                {
                    // Parts with a second "=" split into more than two pieces and are skipped, so
                    // "Host=a=b" yields no host.
                    var host = connStr.Split(';')
                                      .Select(p => p.Split('='))
                                      .Where(p => p.Length == 2 &&
                                                  p[0].Trim().Equals("Host", StringComparison.OrdinalIgnoreCase))
                                      .Select(p => p[1].Trim())
                                      .FirstOrDefault();

                    if (!string.IsNullOrWhiteSpace(host))
                    {
                        if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host == "127.0.0.1")
                            return $"http://{host}:5113";
                        return $"https://{host}";
                    }
                }
            }
            catch { }

            return null;
        }

        /// <summary>
        /// Prueba la conexión a la API y devuelve true si responde.
        /// </summary>
        public static async Task<(bool ok, string mensaje)> ProbarConexionAsync()
        {
            var url = ObtenerApiUrl();
            if (string.IsNullOrWhiteSpace(url)) return (false, "No hay URL de API configurada.");

            try
            {
                // Any 2xx from the club config endpoint counts as reachable; its content is not
                // checked.
                var resp = await _http.GetAsync($"{url.TrimEnd('/')}/api/config/club");
                if (resp.IsSuccessStatusCode)
                {
                    await resp.Content.ReadAsStringAsync();
                    return (true, $"✅ Conectado a {url}");
                }
                // Non-success answers report the numeric status together with the URL tried, to
                // help diagnose a wrong address.
                return (false, $"HTTP {(int)resp.StatusCode} en {url}");
            }
            catch (Exception ex)
            {
                return (false, $"❌ {ex.Message} — URL: {url}");
            }
        }

        /// <summary>
        /// Guarda la URL manualmente (para pruebas o ajuste desde el código).
        /// </summary>
        public static void GuardarApiUrl(string url)
        {
            try
            {
                // Creates the AppData folder first, since WriteAllText fails when the directory is
                // missing.
                Directory.CreateDirectory(Path.GetDirectoryName(ApiUrlFile)!);
                // The stored value is trimmed here and trimmed again on read, so surrounding
                // whitespace never reaches the URL.
                File.WriteAllText(ApiUrlFile, url.Trim());
            }
            catch { }
        }

        /// <summary>
        /// Borra la URL guardada manualmente (restablece a connection string).
        /// </summary>
        public static void EliminarApiUrl()
        {
            // After deletion ObtenerApiUrl falls back to the connection string host; errors are
            // ignored.
            try { if (File.Exists(ApiUrlFile)) File.Delete(ApiUrlFile); } catch { }
        }
    }
}
