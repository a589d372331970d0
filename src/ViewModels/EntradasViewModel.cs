/*
 * Lists the matches of one season ordered by start time and opens the ticket-type dialogs for a
 * chosen match. LoadPartidos runs at construction and after a new ticket type is saved. It refills
 * the same collection from a fresh context and reports the count in SubTitle. The show-types
 * window is modal and is not followed by a reload.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;

namespace ClubManager.ViewModels
{
    public class EntradasViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        private ObservableCollection<Partido> _partidosFiltered;
        private Partido? _selectedPartido;
        private string _subTitle = "";

        public EntradasViewModel(Temporada temporada)
        {
            _temporada = temporada;
            _partidosFiltered = new ObservableCollection<Partido>();
            InitializeCommands();
            LoadPartidos();
        }

        public ObservableCollection<Partido> PartidosFiltered
        {
            get => _partidosFiltered;
            set => SetProperty(ref _partidosFiltered, value);
        }

        public Partido? SelectedPartido
        {
            get => _selectedPartido;
            set => SetProperty(ref _selectedPartido, value);
        }

        public string SubTitle
        {
            get => _subTitle;
            set => SetProperty(ref _subTitle, value);
        }

        // Commands
        public ICommand NewTipoEntradaCommand { get; private set; }
        public ICommand ShowTiposEntradaCommand { get; private set; }

        private void InitializeCommands()
        {
            // The create command acts on SelectedPartido, while the show command takes its match
            // from the command parameter. The two can therefore act on different matches.
            NewTipoEntradaCommand = new RelayCommand(NewTipoEntrada, () => SelectedPartido != null);
            ShowTiposEntradaCommand = new RelayCommand<Partido>(ShowTiposEntrada, p => p != null);
        }

        /// <summary>
        /// Contains no await, so the query and the refill finish before the caller continues.
        /// </summary>
        private async void LoadPartidos()
        {
            using (var context = new ClubDbContext())
            {
                var partidos = context.Partidos
                    .Where(p => p.TemporadaId == _temporada.Id)
                    .OrderBy(p => p.FechaHoraInicio)
                    .ToList();

                PartidosFiltered.Clear();
                foreach (var partido in partidos)
                {
                    PartidosFiltered.Add(partido);
                }

                // For example, three matches in the season give "3 partidos encontrados".
                SubTitle = $"{PartidosFiltered.Count} partidos encontrados";
            }
        }

        private void NewTipoEntrada()
        {
            if (SelectedPartido == null) return;

            var window = new Views.TipoEntradaEditWindow(SelectedPartido, null, null)
            {
                Owner = Application.Current.MainWindow
            };
            // Reloads only when the dialog returns true. Closing it any other way leaves the list
            // unchanged.
            if (window.ShowDialog() == true)
            {
                LoadPartidos();
            }
        }

        private void ShowTiposEntrada(Partido partido)
        {
            // Also guards direct calls, since the command already disables itself for a null
            // parameter.
            if (partido == null) return;

            var window = new Views.TiposEntradaView(partido)
            {
                Owner = Application.Current.MainWindow
            };
            window.ShowDialog();
        }
    }
}
