/*
 * Shows that, with no activated club, the plan limits act as an unlimited PRO plan and no
 * announcements are returned. The sync call only has to finish without throwing.
 */
using ClubManager.Services;

namespace ClubManager.Tests
{
    /// <summary>With no activated club (no tenant.bin, which only Windows can write).</summary>
    public class SinClubActivadoTests
    {
        [Fact]
        public async Task PlanLimits_WithoutTenant_AreAnUnlimitedPro()
        {
            // Zero for both limits is reported as unlimited, as the description string below
            // shows.
            Assert.Equal((0, 0, "pro"), PlanLimitsService.ObtenerLimites());
            Assert.True(PlanLimitsService.EsProOSuperior());
            Assert.Equal((true, (string?)null), PlanLimitsService.PuedeCrearUsuario());
            Assert.Equal((true, (string?)null), PlanLimitsService.PuedeCrearAbonado(1));
            Assert.Equal("Plan PRO — Abonados: ilimitados · Usuarios: ilimitados", PlanLimitsService.DescripcionPlan());
            await PlanLimitsService.SyncLimitsFromApiAsync();
        }

        [Fact]
        public async Task Anuncios_WithoutTenant_AreEmpty()
        {
            Assert.Empty(await AnuncioService.GetAnunciosActivosAsync());
        }
    }
}
