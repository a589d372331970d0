/*
 * Loads and saves print settings for list printing, one per ListPrintSection.
 */
using ClubManager.Models;

namespace ClubManager.Services
{
    public interface IListPrintConfigService
    {
        ListPrintSectionConfig LoadConfig(ListPrintSection section);
        void SaveConfig(ListPrintSectionConfig config);
    }
}
