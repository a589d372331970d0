/*
 * Reads the tenant's plan and limits from the locally stored tenant info and uses them to gate
 * creating abonados and usuarios by counting database rows, where a limit of 0 means unlimited.
 * SyncLimitsFromApiAsync refreshes that stored info from the API's validate endpoint and saves
 * only when a field changed, so later checks see the new values. Errors in the sync or the counts
 * are swallowed: the sync keeps the local data and the checks allow creation. Missing tenant info
 * counts as plan "pro" with no limits.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using ClubManager.Data;
using ClubManager.Helpers;

namespace ClubManager.Services;

/// <summary>
/// Comprueba los límites del plan contratado antes de crear nuevos registros.
/// </summary>
public static class PlanLimitsService
{
    // ── Plan en caché ────────────────────────────────────────────────────────
    public static (int MaxAbonados, int MaxUsuarios, string Plan) ObtenerLimites()
    {
        // Each call goes through TenantInfoHelper.Load, and nothing is kept in this class between
        // calls.
        var info = TenantInfoHelper.Load();
        if (info is null)
            return (0, 0, "pro"); // fallback: ilimitado

        // The user limit returned is the WPF user limit, not the general MaxUsuarios from the API.
        return (info.MaxAbonados, info.MaxUsuariosWpf, info.Plan);
    }

    public static bool EsProOSuperior()
    {
        var (_, _, plan) = ObtenerLimites();
        // The comparison is exact and case-sensitive, so a stored "PRO" would not match.
        return plan is "pro" or "enterprise";
    }

    public static bool EsEnterprise()
    {
        var (_, _, plan) = ObtenerLimites();
        return plan == "enterprise";
    }

    public static string MensajeUpgradePro(string funcionalidad) =>
        $"La función «{funcionalidad}» requiere el plan PRO o superior.\n\n" +
        "Contacta con soporte para ampliar tu plan:\n" +
        "contacto@soporte.example";

    // ── Sincronizar con el API ───────────────────────────────────────────────
    internal static readonly JsonSerializerOptions JsonOpts =
        new() { PropertyNameCaseInsensitive = true };

    /// <summary>
    /// The numeric fields are nullable so that a field missing from the response can be told apart
    /// from 0, which means unlimited.
    /// </summary>
    internal sealed class ValidateResponse
    {
        public bool Valid { get; set; }
        public string? Slug { get; set; }
        public string? ClubName { get; set; }
        public string? Plan { get; set; }
        public int? MaxUsuarios { get; set; }
        public int? MaxAbonados { get; set; }
        public int? MaxUsuariosWpf { get; set; }
    }

    /// <summary>
    /// Consulta el API con la API Key del tenant y actualiza los datos locales
    /// con los límites y el plan actuales.
    /// Si el API no responde, los datos locales se conservan sin cambios.
    /// </summary>
    public static async Task SyncLimitsFromApiAsync()
    {
        var info = TenantInfoHelper.Load();
        // Without tenant info, an API URL or a key, no request is made.
        if (info is null || string.IsNullOrWhiteSpace(info.ApiUrl)
                         || string.IsNullOrWhiteSpace(info.ApiKey))
            return;

        try
        {
            var handler = new System.Net.Http.HttpClientHandler();
            using var http = new System.Net.Http.HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
            http.DefaultRequestHeaders.Add("X-Tenant-Key", info.ApiKey);

            // Trimming a trailing slash from ApiUrl avoids a double slash before the path.
            var resp = await http.GetAsync($"{info.ApiUrl.TrimEnd('/')}/api/tenant/validate");
            // The maintenance check only notifies the user. A 503 still fails the success check
            // and leaves the local data unchanged.
            await MaintenanceGuardService.CheckResponseAsync(resp);
            if (!resp.IsSuccessStatusCode) return;

            var json = await resp.Content.ReadAsStringAsync();
            var data = JsonSerializer.Deserialize<ValidateResponse>(json, JsonOpts);
            if (data is null || !data.Valid) return;

            bool changed = false;

            // Blank values never overwrite local data, and each field sets changed only when it
            // differs.
            if (!string.IsNullOrWhiteSpace(data.Plan) && data.Plan != info.Plan)
            {
                info.Plan = data.Plan;
                changed = true;
            }

            if (data.MaxAbonados.HasValue && data.MaxAbonados.Value != info.MaxAbonados)
            {
                info.MaxAbonados = data.MaxAbonados.Value;
                changed = true;
            }

            if (data.MaxUsuariosWpf.HasValue && data.MaxUsuariosWpf.Value != info.MaxUsuariosWpf)
            {
                info.MaxUsuariosWpf = data.MaxUsuariosWpf.Value;
                changed = true;
            }

            if (!string.IsNullOrWhiteSpace(data.ClubName) && data.ClubName != info.ClubName)
            {
                info.ClubName = data.ClubName;
                changed = true;
            }

            // Saving only on change avoids rewriting the local file on every sync.
            if (changed)
                TenantInfoHelper.Save(info);
        }
        catch
        {
            // Sin conexión — se mantienen los datos locales
        }
    }

    /// <summary>Comprueba si se pueden crear más abonados en la temporada dada.</summary>
    public static (bool Ok, string? Mensaje) PuedeCrearAbonado(int temporadaId)
    {
        var (maxAbonados, _, plan) = ObtenerLimites();
        if (maxAbonados == 0) return (true, null); // ilimitado
        try
        {
            using var db = new ClubDbContext();
            // Only abonados of the given season count. With a limit of 500, 500 existing blocks
            // creation and 499 allows it.
            var total = db.Abonados.Count(a => a.TemporadaId == temporadaId);
            if (total >= maxAbonados)
                return (false,
                    $"Has alcanzado el límite de {maxAbonados} abonados del plan {plan.ToUpperInvariant()}.\n\n" +
                    "Contacta con soporte para ampliar tu plan:\n" +
                    "contacto@soporte.example");
        }
        catch { }
        return (true, null);
    }

    /// <summary>Comprueba si se pueden crear más usuarios (todas las temporadas).</summary>
    public static (bool Ok, string? Mensaje) PuedeCrearUsuario()
    {
        var (_, maxUsuarios, plan) = ObtenerLimites();
        if (maxUsuarios == 0) return (true, null); // ilimitado
        try
        {
            using var db = new ClubDbContext();
            // Users are counted across all seasons, unlike abonados.
            var total = db.Usuarios.Count();
            if (total >= maxUsuarios)
                return (false,
                    $"Has alcanzado el límite de {maxUsuarios} usuarios del plan {plan.ToUpperInvariant()}.\n\n" +
                    "Contacta con soporte para ampliar tu plan:\n" +
                    "contacto@soporte.example");
        }
        catch { }
        return (true, null);
    }

    /// <summary>Texto descriptivo del plan actual para mostrar en la UI.</summary>
    public static string DescripcionPlan()
    {
        // A limit of 0 for abonados and 3 for usuarios with plan "pro" gives "Plan PRO — Abonados:
        // ilimitados · Usuarios: máx. 3".
        var (maxAb, maxUs, plan) = ObtenerLimites();
        var ab = maxAb == 0 ? "ilimitados" : $"máx. {maxAb}";
        var us = maxUs == 0 ? "ilimitados" : $"máx. {maxUs}";
        return $"Plan {plan.ToUpperInvariant()} — Abonados: {ab} · Usuarios: {us}";
    }
}
