using System;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// ViewModel de la ventana de finalización de partido.
    /// </summary>
    public class ResultadoPartidoViewModel : BaseViewModel
    {
        private readonly Partido _partido;
        private readonly ResultadoPartidoWindow _window;
        private int _golesLocal;
        private int _golesVisitante;

        /// <summary>
        /// Both arguments are required; the window is kept so Finalizar and Cancelar can set its
        /// result and close it.
        /// </summary>
        public ResultadoPartidoViewModel(Partido partido, ResultadoPartidoWindow window)
        {
            _partido = partido ?? throw new ArgumentNullException(nameof(partido));
            _window = window ?? throw new ArgumentNullException(nameof(window));
            InitializeCommands();
        }

        public int GolesLocal
        {
            get => _golesLocal;
            // Negative input is stored as zero (for example, -2 becomes 0), so the home goals are
            // never below zero.
            set => SetProperty(ref _golesLocal, Math.Max(0, value));
        }

        public int GolesVisitante
        {
            get => _golesVisitante;
            // Same clamp as the home goals: the away goals are never below zero.
            set => SetProperty(ref _golesVisitante, Math.Max(0, value));
        }

        public ICommand FinalizarCommand { get; private set; } = null!;
        public ICommand CancelarCommand { get; private set; } = null!;

        private void InitializeCommands()
        {
            FinalizarCommand = new RelayCommand(Finalizar);
            CancelarCommand = new RelayCommand(Cancelar);
        }

        private void Finalizar()
        {
            // The match is read again by its Id, so the result is stored on the current row.
            using var db = new ClubDbContext();
            var partido = db.Partidos.First(p => p.Id == _partido.Id);
            partido.MarcadorLocal = GolesLocal;
            partido.MarcadorVisitante = GolesVisitante;
            partido.Estado = EstadoPartido.Finalizado;
            db.SaveChanges();

            _window.DialogResult = true;
            _window.Close();
        }

        private void Cancelar()
        {
            // Setting DialogResult before closing makes ShowDialog return false, so the caller can
            // tell a cancel apart from a finished result.
            _window.DialogResult = false;
            _window.Close();
        }
    }
}
