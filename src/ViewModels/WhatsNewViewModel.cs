/*
 * Holds the current and previous version and the release notes for a what's-new window, plus a
 * command that closes that window.
 */
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;

namespace ClubManager.ViewModels
{
    public class WhatsNewViewModel : BaseViewModel
    {
        private string _versionActual = "";
        private string _versionAnterior = "";
        private string _notas = "";

        public string VersionActual
        {
            get => _versionActual;
            set => SetProperty(ref _versionActual, value);
        }

        public string VersionAnterior
        {
            get => _versionAnterior;
            set => SetProperty(ref _versionAnterior, value);
        }

        public string Notas
        {
            get => _notas;
            set => SetProperty(ref _notas, value);
        }

        /// <summary>Closes the window that shows these notes.</summary>
        public ICommand CerrarCommand { get; }

        public WhatsNewViewModel()
        {
            // The window is found by matching each open window's DataContext against this
            // instance, so the command closes only a window bound to it and does nothing when none
            // is open.
            CerrarCommand = new RelayCommand(() =>
                Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.DataContext == this)?.Close());
        }
    }
}
