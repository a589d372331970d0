/*
 * Sends the entered key in the X-Tenant-Key header to the portal's validate endpoint, with a
 * 10-second timeout. A TenantLocalInfo is saved only when the status is a success and the answer
 * says Valid. Timeouts, network errors and unreadable JSON go to the catch, which shows their
 * message.
 */
using System.Net.Http;
using System.Text.Json;
using System.Windows;
using ClubManager.Helpers;
using ClubManager.Services;

namespace ClubManager.Views
{
    /// <summary>
    /// Activates the club against the portal: the key is checked with /api/tenant/validate, as
    /// PlanLimitsService does, and only a valid answer is saved. Closing it leaves the program
    /// without a tenant.
    /// </summary>
    public partial class ActivacionWindow : Window
    {
        public ActivacionWindow()
        {
            InitializeComponent();
        }

        private async void Activar_Click(object sender, RoutedEventArgs e)
        {
            ErrorText.Text = "";
            // Trailing slashes are trimmed, so a URL typed with one still gets a single slash
            // before "api".
            var apiUrl = ApiUrlBox.Text.Trim().TrimEnd('/');
            var apiKey = ApiKeyBox.Text.Trim();
            try
            {
                using var http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                http.DefaultRequestHeaders.Add("X-Tenant-Key", apiKey);
                var resp = await http.GetAsync($"{apiUrl}/api/tenant/validate");
                // A status that is not a success is handled like an invalid key.
                var datos = resp.IsSuccessStatusCode
                    ? JsonSerializer.Deserialize<PlanLimitsService.ValidateResponse>(await resp.Content.ReadAsStringAsync(), PlanLimitsService.JsonOpts)
                    : null;
                if (datos is null || !datos.Valid)
                {
                    ErrorText.Text = "La clave del club no es válida.";
                    return;
                }
                // A missing Slug or ClubName is stored as an empty string.
                var info = new TenantLocalInfo { ApiUrl = apiUrl, ApiKey = apiKey, Slug = datos.Slug ?? "", ClubName = datos.ClubName ?? "" };
                // Plan and limits replace the defaults only when the answer carries them.
                if (!string.IsNullOrWhiteSpace(datos.Plan)) info.Plan = datos.Plan;
                if (datos.MaxAbonados.HasValue) info.MaxAbonados = datos.MaxAbonados.Value;
                if (datos.MaxUsuariosWpf.HasValue) info.MaxUsuariosWpf = datos.MaxUsuariosWpf.Value;
                TenantInfoHelper.Save(info);
                // Set only after the info has been saved, so the caller sees true only for a
                // stored activation.
                DialogResult = true;
            }
            catch (Exception ex)
            {
                ErrorText.Text = $"No se pudo validar la clave: {ex.Message}";
            }
        }
    }
}
