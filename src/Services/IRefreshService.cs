/*
 * Declares a refresh request channel: callers ask for a refresh of one RefreshType or all, each
 * optionally with a message, and RefreshRequested is the event listeners attach to.
 */
using System;

namespace ClubManager.Services
{
    public enum RefreshType
    {
        Configuration,
        License,
        Theme,
        All
    }

    public interface IRefreshService
    {
        event EventHandler<SimpleRefreshEventArgs> RefreshRequested;
        
        void RequestRefresh(RefreshType type, string message = null);
        void RefreshConfiguration(string message = null);
        void RefreshTheme(string message = null);
        void RequestFullRefresh(string message = null);
    }
}
