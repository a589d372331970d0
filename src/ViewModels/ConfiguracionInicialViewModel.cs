/*
 * Drives a WPF setup dialog: the constructor fills in the season from today's date and binds both
 * commands to the window it is given. Each property setter raises PropertyChanged so bound fields
 * refresh. Saving shows a confirmation, sets DialogResult to true and closes the window, while
 * cancelling just closes it.
 */
using ClubManager.Commands;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

namespace ClubManager.ViewModels
{
    public class ConfiguracionInicialViewModel : INotifyPropertyChanged
    {
        private string _nombreClub = "";
        private string _temporadaActual;
        private string _adminNombre = "";
        private string _adminUsuario = "";
        private string _adminPassword = "";
        private string _adminEmail = "";
        private readonly Window _window;

        // Propiedades
        public string NombreClub { get => _nombreClub; set { _nombreClub = value; OnPropertyChanged(); } }
        public string TemporadaActual { get => _temporadaActual; set { _temporadaActual = value; OnPropertyChanged(); } }
        public string AdminNombre { get => _adminNombre; set { _adminNombre = value; OnPropertyChanged(); } }
        public string AdminUsuario { get => _adminUsuario; set { _adminUsuario = value; OnPropertyChanged(); } }
        public string AdminPassword { get => _adminPassword; set { _adminPassword = value; OnPropertyChanged(); } }
        public string AdminEmail { get => _adminEmail; set { _adminEmail = value; OnPropertyChanged(); } }

        public ICommand GuardarConfiguracionCommand { get; }
        public ICommand CancelarCommand { get; }

        /// <summary>
        /// The window must be the dialog this view model is bound to, since both commands act on
        /// it.
        /// </summary>
        public ConfiguracionInicialViewModel(Window window)
        {
            _window = window;

            // Autocompletar temporada
            _temporadaActual = CalcularTemporadaActual();

            GuardarConfiguracionCommand = new RelayCommand(GuardarConfiguracion);
            // Closing without setting DialogResult makes ShowDialog return false to the caller.
            CancelarCommand = new RelayCommand(() => _window.Close());
        }

        // La temporada empieza en julio
        public static string CalcularTemporadaActual()
        {
            DateTime hoy = DateTime.Today;
            // Months from July on start a new season, so March 2025 gives start 2024 and
            // "2024-2025", while July 2025 gives "2025-2026".
            int anioInicio = hoy.Month >= 7 ? hoy.Year : hoy.Year - 1;
            int anioFin = anioInicio + 1;
            return $"{anioInicio}-{anioFin}";
        }

        private void GuardarConfiguracion()
        {
            MessageBox.Show("Configuración guardada correctamente.", "Configuración", MessageBoxButton.OK, MessageBoxImage.Information);
            // Setting DialogResult only works on a window opened with ShowDialog; otherwise WPF
            // throws InvalidOperationException.
            _window.DialogResult = true;
            _window.Close();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the setters pass no argument.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string prop = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
