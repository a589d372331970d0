using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using ClubManager.Helpers;
using ClubManager.ViewModels;
using ClubManager.Views;
using Microsoft.Win32;
using Velopack;
using Velopack.Sources;

namespace ClubManager.Services
{
    /// <summary>
    /// Resultado de la consulta de actualizaciones a la API
    /// </summary>
    public class UpdateCheckResult
    {
        [System.Text.Json.Serialization.JsonPropertyName("hayActualizacion")]
        public bool HayActualizacion { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("ultimaVersion")]
        public string? UltimaVersion { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("esObligatoria")]
        public bool EsObligatoria { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("titulo")]
        public string? Titulo { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("changelog")]
        public string? Changelog { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("fechaPublicacion")]
        public DateTime? FechaPublicacion { get; set; }
    }

    /// <summary>
    /// Wrapper de Velopack UpdateManager
    /// </summary>
    public class UpdateService : IUpdateService
    {
        private const string RegistryPath = @"Software\ClubManager";
        private const string LastVersionValueName = "LastShownVersion";
        private const string DeferredVersionValueName = "DeferredVersion";
        private const string ReleasesUrl = "https://updates.example/descargas/releases/";

        private readonly UpdateManager _updateManager;

        // JSON serializer options reutilizables
        private static readonly System.Text.Json.JsonSerializerOptions JsonOpts = new()
        {
            PropertyNameCaseInsensitive = true
        };

        public UpdateService()
        {
            var source = new SimpleWebSource(ReleasesUrl);
            _updateManager = new UpdateManager(source);
        }

        /// <summary>
        /// False when running outside a Velopack install, such as during development. Velopack-only
        /// operations are then skipped.
        /// </summary>
        public bool IsInstalledApp => _updateManager.IsInstalled;

        /// <summary>
        /// Versión actual de la app: Velopack si está instalada, o de assembly/fichero si es desarrollo
        /// </summary>
        public Version GetCurrentVersion()
        {
            // Drops the prerelease and metadata parts and keeps three fields, so it compares
            // against the registry-stored three-part string.
            if (_updateManager.IsInstalled && _updateManager.CurrentVersion != null)
            {
                var nugetVer = _updateManager.CurrentVersion;
                return new Version(nugetVer.Major, nugetVer.Minor, nugetVer.Patch);
            }

            // Fallback: leer versión del assembly en tiempo de ejecución
            return GetFileOrAssemblyVersion();
        }

        /// <summary>
        /// Consulta la API del tenant para comprobar si hay actualización disponible
        /// </summary>
        public async Task<UpdateCheckResult?> CheckApiForUpdateAsync()
        {
            try
            {
                var tenant = TenantInfoHelper.Load();
                if (tenant == null || string.IsNullOrWhiteSpace(tenant.ApiUrl))
                    return null;

                // Three fields match the Velopack-derived version. A four-part assembly version
                // would otherwise make the query differ between dev and installed builds.
                var currentVersion = GetCurrentVersion().ToString(3); // major.minor.patch sin el 4o

                using var handler = new HttpClientHandler();
                // A new client is created for each call. This is acceptable only because the call
                // is infrequent.
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(15) };

                var url = $"{tenant.ApiUrl.TrimEnd('/')}/api/updates/check?v={currentVersion}";
                var response = await client.GetAsync(url);
                if (!response.IsSuccessStatusCode) return null;

                var json = await response.Content.ReadAsStringAsync();
                // Returns null on any failure, including non-success status or JSON errors.
                // Callers treat null as "no information", not as "no update".
                return JsonSerializer.Deserialize<UpdateCheckResult>(json, JsonOpts);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[UpdateService] Error consultando API para actualización: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Comprueba si hay actualización disponible a través de Velopack.
        /// Retorna null si no hay o si no está instalada como app (desarrollo).
        /// </summary>
        public async Task<UpdateInfo?> CheckForUpdateAsync()
        {
            if (!_updateManager.IsInstalled)
                return null;

            return await _updateManager.CheckForUpdatesAsync();
        }

        /// <summary>
        /// Descarga la actualización.
        /// </summary>
        public async Task DownloadUpdateAsync(UpdateInfo info, Action<int>? progress = null)
        {
            await _updateManager.DownloadUpdatesAsync(info, progress);
        }

        /// <summary>
        /// Aplica la actualización y reinicia la aplicación.
        /// </summary>
        public void ApplyUpdateAndRestart(UpdateInfo info)
        {
            // Velopack exits the process here, so code after this call should not be expected to
            // run.
            _updateManager.ApplyUpdatesAndRestart(info);
        }

        public static string? GetDeferredVersion()
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.OpenSubKey(RegistryPath);
                return key?.GetValue(DeferredVersionValueName)?.ToString();
            }
            catch
            {
                return null;
            }
        }

        public static void SetDeferredVersion(string version)
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.CreateSubKey(RegistryPath);
                key?.SetValue(DeferredVersionValueName, version);
            }
            catch
            {
                // Silencioso
            }
        }

        public static void ClearDeferredVersion()
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.CreateSubKey(RegistryPath);
                key?.DeleteValue(DeferredVersionValueName, throwOnMissingValue: false);
            }
            catch
            {
                // Silencioso
            }
        }

        /// <summary>
        /// Muestra la ventana "Novedades" si es la primera vez con esta versión.
        /// Usa registro en Windows para tracking.
        /// Lee las release notes desde la BD del tenant via API para mostrar novedades reales.
        /// Fallback: archivo ReleaseNotes.md local (útil para desarrollo).
        /// </summary>
        public async Task ShowWhatsNewIfUpdatedAsync(System.Windows.Window? owner = null)
        {
            try
            {
                var currentVersion = GetCurrentVersion();
                // Setting CLUBMANAGER_FORCE_WHATSNEW=1 shows the window even when the version has
                // not changed.
                var forceShow = string.Equals(
                    Environment.GetEnvironmentVariable("CLUBMANAGER_FORCE_WHATSNEW"),
                    "1",
                    StringComparison.OrdinalIgnoreCase);

                var lastRaw = GetLastShownVersion();

                Version? lastVersion = null;
                var shouldShow = true;

                // A missing or unparsable value counts as a first run and shows the window.
                if (!string.IsNullOrWhiteSpace(lastRaw) && Version.TryParse(lastRaw, out var parsed))
                {
                    lastVersion = parsed;
                    shouldShow = parsed != currentVersion;
                }

                if (forceShow)
                    shouldShow = true;

                if (!shouldShow)
                    return;

                // Intentar cargar release notes desde la API del tenant (BD)
                var notasMarkdown = await LoadReleaseNotesFromApiAsync(currentVersion.ToString(3)) 
                                    ?? LoadReleaseNotesLocal(currentVersion.ToString());

                var vm = new WhatsNewViewModel
                {
                    VersionActual = currentVersion.ToString(),
                    VersionAnterior = lastVersion?.ToString() ?? "Primera vez",
                    Notas = notasMarkdown
                };

                var ownerWindow = owner
                    ?? Application.Current?.MainWindow
                    ?? Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive);

                var window = new WhatsNewWindow
                {
                    Owner = ownerWindow,
                    DataContext = vm
                };

                // Mostrar en el hilo UI
                if (Application.Current.Dispatcher.CheckAccess())
                    window.ShowDialog();
                else
                    await Application.Current.Dispatcher.InvokeAsync(() => window.ShowDialog());

                // Recorded only after the dialog closes. If showing it throws, the version is not
                // stored, and the window is tried again on the next start.
                SetLastShownVersion(currentVersion.ToString());
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[UpdateService] Error mostrando ventana Novedades: {ex.Message}");
            }
        }

        /// <summary>
        /// Consulta la API para obtener las últimas N release notes de la BD del tenant.
        /// Genera markdown concatenado listo para mostrar en la ventana de novedades.
        /// </summary>
        private static async Task<string?> LoadReleaseNotesFromApiAsync(string version)
        {
            try
            {
                var tenant = TenantInfoHelper.Load();
                if (tenant == null || string.IsNullOrWhiteSpace(tenant.ApiUrl))
                    return null;

                using var handler = new HttpClientHandler();
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };

                // Pedimos las 5 más recientes para mostrar notas actualizadas
                var url = $"{tenant.ApiUrl.TrimEnd('/')}/api/admin/release-notes/latest?count=5";
                var response = await client.GetAsync(url);
                if (!response.IsSuccessStatusCode) return null;

                var json = await response.Content.ReadAsStringAsync();
                using var doc = JsonDocument.Parse(json);
                var root = doc.RootElement;
                // GetArrayLength throws if the root is not an array. The catch turns that into
                // null, which triggers the local fallback.
                if (root.GetArrayLength() == 0) return null;

                // Construir markdown concatenando las release notes
                var sb = new StringBuilder();
                foreach (var el in root.EnumerateArray())
                {
                    // GetProperty throws if any item lacks one of these fields, and that discards
                    // the whole list.
                    var ver = el.GetProperty("version").GetString() ?? "";
                    var titulo = el.GetProperty("titulo").GetString() ?? "";
                    var contenido = el.GetProperty("contenido").GetString() ?? "";

                    sb.AppendLine($"## v{ver} — {titulo}");
                    sb.AppendLine();
                    sb.AppendLine(contenido);
                    sb.AppendLine();
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[UpdateService] Error consultando release notes API: {ex.Message}");
                return null;
            }
        }

        #region Private helpers

        /// <summary>
        /// Obtiene la versión del fichero o assembly (fallback para desarrollo y si Velopack no dispone de CurrentVersion)
        /// </summary>
        private static Version GetFileOrAssemblyVersion()
        {
            var mainAssembly = Assembly.GetExecutingAssembly();

            // Intentar leer la versión del recurso VersionInfo del EXE (incrustado en el .exe)
            try
            {
                // Location is empty for single-file publishes. GetVersionInfo then throws, and the
                // code falls back to the assembly attribute.
                var fileVersionInfo = FileVersionInfo.GetVersionInfo(mainAssembly.Location);
                // ProductVersion can carry a suffix such as "+commit", which fails to parse.
                // FileVersion is tried next.
                if (Version.TryParse(fileVersionInfo.ProductVersion, out var prodVer))
                    return prodVer;
                if (Version.TryParse(fileVersionInfo.FileVersion, out var fileVer))
                    return fileVer;
            }
            catch
            {
                // Ignorar errores de lectura de versión del fichero
            }

            // Último recurso: versión del atributo del assembly
            return mainAssembly.GetName().Version ?? new Version(1, 0, 0, 0);
        }

        private static string? GetLastShownVersion()
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.CreateSubKey(RegistryPath);
                return key?.GetValue(LastVersionValueName)?.ToString();
            }
            catch
            {
                return null;
            }
        }

        private static void SetLastShownVersion(string version)
        {
            try
            {
                using RegistryKey? key = Registry.CurrentUser.CreateSubKey(RegistryPath);
                key?.SetValue(LastVersionValueName, version);
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[UpdateService] Error guardando versión: {ex.Message}");
            }
        }

        /// <summary>
        /// Lee el fichero ReleaseNotes.md local y extrae la sección de la versión actual.
        /// Fallback para cuando la API no está disponible (desarrollo offline).
        /// </summary>
        private static string LoadReleaseNotesLocal(string currentVersion)
        {
            try
            {
                var appDir = AppContext.BaseDirectory;

                var candidates = new[]
                {
                    Path.Combine(appDir, "ReleaseNotes.md"),
                    Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ClubManager", "ReleaseNotes.md"),
                };

                var found = candidates.FirstOrDefault(File.Exists);
                if (found != null)
                {
                    var markdown = File.ReadAllText(found, Encoding.UTF8);
                    markdown = ReplaceTokens(markdown, currentVersion);

                    var section = ExtractSectionForVersion(markdown, currentVersion);
                    if (!string.IsNullOrWhiteSpace(section))
                        return section;

                    // With no matching section, up to 8000 characters of the whole file are shown,
                    // with a truncation mark.
                    return Truncate(markdown, 8000);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine($"[UpdateService] Error leyendo ReleaseNotes: {ex.Message}");
            }

            return $"Se ha actualizado a la versión {currentVersion}.\n\nMejoras generales de estabilidad y rendimiento.";
        }

        private static string ReplaceTokens(string text, string version)
        {
            text = text.Replace("{{Version}}", version);
            text = text.Replace("{{Date}}", DateTime.Now.ToString("dd/MM/yyyy"));
            return text;
        }

        /// <summary>
        /// Extrae desde el encabezado "## v{version}" hasta el siguiente "## v..." o fin de fichero.
        /// </summary>
        private static string? ExtractSectionForVersion(string markdown, string version)
        {
            var majorMinor = version.Contains('.') ? version.Substring(0, version.LastIndexOf('.')) : version;

            // The lazy match runs until the next line starting with "## " or end of text. The
            // version is only a prefix, so "1.4.2" also matches a "## v1.4.20" heading that
            // appears first.
            var exactPattern = @"(##\s+v?" + Regex.Escape(version) + @".*?)(?=\n##\s|\z)";
            var fallbackPattern = @"(##\s+v?" + Regex.Escape(majorMinor) + @".*?)(?=\n##\s|\z)";

            var match = Regex.Match(markdown, exactPattern, RegexOptions.Singleline);
            if (match.Success)
                return match.Groups[1].Value.Trim();

            match = Regex.Match(markdown, fallbackPattern, RegexOptions.Singleline);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }

        private static string Truncate(string text, int maxLength)
        {
            return text.Length > maxLength ? text[..maxLength] + "\n\n_(truncado)_" : text;
        }

        #endregion
    }
}
