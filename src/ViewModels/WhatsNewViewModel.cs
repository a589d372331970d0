using System.Windows.Input;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Holds release notes shown after an update; all three texts start empty until set.
    /// </summary>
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

        /// <summary>
        /// Getter-only and never assigned here, so it stays null unless set in a constructor.
        /// </summary>
        public ICommand CerrarCommand { get; }
    }
}
