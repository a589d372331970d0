/*
 * Shows the detail of one match, loaded by id on a background task that the constructor starts.
 * Loading either fills Partido and raises the dependent display texts, or reports a missing match
 * or an error through StatusMessage and a message box. The commands close this match's detail
 * window, open its access log as a dialog, and open the edit dialog, reloading the match after a
 * saved edit.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;

namespace ClubManager.ViewModels
{
    public class DetallePartidoViewModel : BaseViewModel
    {
        private readonly int _partidoId;
        private Partido _partido;
        private string _statusMessage = "";
        /// <summary>
        /// Starts true because loading begins in the constructor; CargarDatos clears it in its
        /// finally block.
        /// </summary>
        private bool _isLoading = true;

        public DetallePartidoViewModel(int partidoId)
        {
            _partidoId = partidoId;
            InitializeCommands();
            _ = Task.Run(async () => await CargarDatos()); // Fire and forget to avoid blocking UI
        }

        #region Propiedades

        public Partido Partido
        {
            get => _partido;
            set => SetProperty(ref _partido, value);
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public string TituloPartido => Partido != null ? $"" : "";
        /// <summary>
        /// Falls back to a fixed label when the match or its competition is missing or empty.
        /// </summary>
        public string CompeticionTexto => string.IsNullOrEmpty(Partido?.Competicion) ? "Liga Regular" : Partido.Competicion;
        /// <summary>
        /// Same fallback rule, applied to the stadium.
        /// </summary>
        public string EstadioTexto => string.IsNullOrEmpty(Partido?.Estadio) ? "Estadio Local" : Partido.Estadio;

        #endregion

        #region Comandos

        public ICommand CerrarCommand { get; private set; }
        public ICommand VerRegistroAccesosCommand { get; private set; }
        public ICommand EditarPartidoCommand { get; private set; }

        #endregion

        #region Inicialización

        private void InitializeCommands()
        {
            CerrarCommand = new RelayCommand(() => Cerrar());
            VerRegistroAccesosCommand = new RelayCommand(() => VerRegistroAccesos());
            EditarPartidoCommand = new RelayCommand(() => EditarPartido());
        }

        #endregion

        #region Métodos

        private async Task CargarDatos()
        {
            try
            {
                using var context = new ClubDbContext();
                IsLoading = true;
                StatusMessage = "Cargando detalles del partido...";

                // Temporada is included because EditarPartido passes Partido.Temporada to the edit
                // window.
                var partido = await context.Partidos
                    .Include(p => p.Temporada)
                    .FirstOrDefaultAsync(p => p.Id == _partidoId);

                // The finally block still clears IsLoading on this early return.
                if (partido == null)
                {
                    StatusMessage = "Partido no encontrado";
                    System.Windows.MessageBox.Show(
                        "El partido solicitado no existe.",
                        "Error",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }

                // The assignment and notifications run on the UI thread; the computed texts depend
                // on Partido and are not raised by its setter, so they are notified here.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    Partido = partido;
                    StatusMessage = "Detalles cargados correctamente";
                    OnPropertyChanged(nameof(TituloPartido));
                    OnPropertyChanged(nameof(CompeticionTexto));
                    OnPropertyChanged(nameof(EstadioTexto));
                });
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error cargando datos: {ex.Message}";
                System.Windows.MessageBox.Show(
                    $"Error al cargar los detalles del partido: {ex.Message}",
                    "Error",
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
            finally
            {
                IsLoading = false;
            }
        }

        private void Cerrar()
        {
            try
            {
                // Picks the open detail window whose view model shows the same match id, so with
                // several detail windows open only this match's window closes; if none is found,
                // nothing happens.
                var window = System.Windows.Application.Current.Windows
                    .OfType<Views.DetallePartidoWindow>()
                    .FirstOrDefault(w => ((DetallePartidoViewModel)w.DataContext)._partidoId == _partidoId);
                window?.Close();
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error cerrando ventana: {ex.Message}";
            }
        }

        private void VerRegistroAccesos()
        {
            if (Partido == null) return;

            try
            {
                new Views.RegistroAccesoWindow(Partido)
                {
                    // The currently active window becomes the owner; with no active window the
                    // owner is null.
                    Owner = System.Windows.Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                }.ShowDialog();
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error cargando registro: {ex.Message}";
                System.Windows.MessageBox.Show($"Error cargando registro de accesos: {ex.Message}", "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void EditarPartido()
        {
            if (Partido == null) return;

            try
            {
                // The detail is reloaded only when the edit was saved.
                if (new Views.PartidoEditWindow(Partido.Temporada, Partido).ShowDialog() == true)
                    _ = CargarDatos();
            }
            catch (Exception ex)
            {
                StatusMessage = $"Error: {ex.Message}";
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                new ClubDbContext().Dispose();
            }
            
            base.Dispose(disposing);
        }

        #endregion
    }
}
