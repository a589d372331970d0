/*
 * Fetches the current tenant's active announcements from its configured API and returns them as a
 * list. Tenant data is loaded first, and its ApiUrl, Plan and Slug build the request URL. Missing
 * configuration, a non-success status, a JSON null or any exception all give an empty list, so
 * callers never get null or an exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using ClubManager.Helpers;

namespace ClubManager.Services
{
    /// <summary>
    /// Consulta anuncios activos de Admin Hub filtrados por plan del tenant.
    /// Endpoint publico: no requiere apikey.
    /// </summary>
    public static class AnuncioService
    {
        /// <summary>
        /// Case-insensitive matching lets JSON keys such as "titulo" fill Titulo.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOpts = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
        };

        public static async Task<List<AnuncioActivo>> GetAnunciosActivosAsync()
        {
            try
            {
                var tenant = TenantInfoHelper.Load();
                if (tenant == null || string.IsNullOrWhiteSpace(tenant.ApiUrl))
                {
                    return new List<AnuncioActivo>();
                }

                using var handler = new HttpClientHandler();
                // A timeout after 10 seconds throws, and the catch below turns it into an empty
                // list.
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };

                // TrimEnd removes trailing slashes so the path never gets a double slash, and Plan
                // and Slug are escaped for the query string.
                var url = $"{tenant.ApiUrl.TrimEnd('/')}/api/admin/anuncios/active" +
                          $"?plan={Uri.EscapeDataString(tenant.Plan)}&slug={Uri.EscapeDataString(tenant.Slug)}";

                var resp = await client.GetAsync(url);
                if (!resp.IsSuccessStatusCode)
                {
                    return new List<AnuncioActivo>();
                }

                var json = await resp.Content.ReadAsStringAsync();
                // Deserialize returns null for the JSON literal null, hence the fallback.
                return JsonSerializer.Deserialize<List<AnuncioActivo>>(json, JsonOpts)
                       ?? new List<AnuncioActivo>();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"[AnuncioService] {ex.Message}");
                return new List<AnuncioActivo>();
            }
        }
    }

    public class AnuncioActivo
    {
        public int Id { get; set; }
        public string Titulo { get; set; } = "";
        public string Mensaje { get; set; } = "";
        /// <summary>
        /// Stays "info" when the response omits the field.
        /// </summary>
        public string Severidad { get; set; } = "info";
        public DateTime FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
    }
}
