/*
 * Declares application update operations: reading the current version, showing what's new,
 * checking for updates through an API or as an UpdateInfo, downloading with integer progress, and
 * applying and restarting.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Velopack;

namespace ClubManager.Services
{
    public interface IUpdateService
    {
        Task ShowWhatsNewIfUpdatedAsync(Window owner = null);
        Version GetCurrentVersion();
        bool IsInstalledApp { get; }
        Task<UpdateCheckResult> CheckApiForUpdateAsync();
        
        // Métodos genéricos (mantener compatibilidad)
        Task<UpdateInfo> CheckForUpdateAsync();
        Task DownloadUpdateAsync(UpdateInfo info, Action<int> progress = null);
        void ApplyUpdateAndRestart(UpdateInfo info);
    }
}
