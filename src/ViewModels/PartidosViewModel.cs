/*
 * Shows the matches of one season, filtered by a competition tab and a free-text search, with
 * commands that open dialogs to create, edit, delete, manage ticket types or record results.
 * LoadPartidos reads the season's matches from the database, replaces each match's Asistentes with
 * the count of its access records, rebuilds the tabs and then filters. ApplyFilters works only on
 * the in-memory _allPartidos list, so the database is read again only after a dialog or a
 * deletion. Changing SearchText or SelectedTab filters again.
 */
using System.Collections.ObjectModel;
using ClubManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using ClubManager.Data;
using ClubManager.ViewModels;
using ClubManager.Commands;
using ClubManager.Views;
using ClubManager.Services;
using System.Windows;

namespace ClubManager.ViewModels
{
    public class PartidosViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;

        private ObservableCollection<Partido> _partidos;
        private Partido? _selectedPartido;
        private string _searchText;
        /// <summary>
        /// Unfiltered matches of the season; Partidos is always rebuilt from this list.
        /// </summary>
        private List<Partido> _allPartidos = new List<Partido>();
        private CompeticionTab _selectedTab;
        private ObservableCollection<CompeticionTab> _tabs = new ObservableCollection<CompeticionTab>();

        public ObservableCollection<Partido> Partidos
        {
            get => _partidos;
            set => SetProperty(ref _partidos, value);
        }
        public Partido? SelectedPartido
        {
            get => _selectedPartido;
            set => SetProperty(ref _selectedPartido, value);
        }
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Filtering runs only when SetProperty returns true.
                if (SetProperty(ref _searchText, value))
                    ApplyFilters();
            }
        }
        
        public ObservableCollection<CompeticionTab> Tabs
        {
            get => _tabs;
            set => SetProperty(ref _tabs, value);
        }

        public CompeticionTab SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (SetProperty(ref _selectedTab, value))
                    ApplyFilters();
            }
        }

        public ICommand NewPartidoCommand { get; }
        public ICommand EditPartidoCommand { get; }
        public ICommand DeletePartidoCommand { get; }
        public ICommand ShowTiposEntradaCommand { get; }
        public ICommand ShowResultadoCommand { get; }

        public PartidosViewModel(Temporada temporada)
        {
            _temporada = temporada;
            _partidos = new ObservableCollection<Partido>();
            NewPartidoCommand = new RelayCommand(NewPartido);
            EditPartidoCommand = new RelayCommand(EditPartido, () => SelectedPartido != null);
            DeletePartidoCommand = new RelayCommand(DeletePartido, () => SelectedPartido != null);
            // These take the match as a command parameter instead of reading SelectedPartido, so a
            // row's own button can act on its match.
            ShowTiposEntradaCommand = new RelayCommand<Partido>(ShowTiposEntrada, p => p != null);
            ShowResultadoCommand = new RelayCommand<Partido>(ShowResultado, p => p != null);
            LoadPartidos();
        }

        private void LoadPartidos()
        {
            using var db = new ClubDbContext();
            _allPartidos = db.Set<Partido>()
                .Where(p => p.TemporadaId == _temporada.Id)
                .OrderBy(p => p.FechaHoraInicio)
                .ToList();

            // Recompute Asistentes from real access records
            var partidoIds = _allPartidos.Select(p => p.Id).ToList();
            // Counts access records per match in one grouped query. Matches with no records are
            // absent from the dictionary, and GetValueOrDefault then gives 0; for example, records
            // for ids 3, 3 and 5 give {3: 2, 5: 1}, and match 4 gets 0.
            var attendeesMap = db.Set<RegistroAccesoPartido>()
                .Where(r => partidoIds.Contains(r.PartidoId))
                .GroupBy(r => r.PartidoId)
                .Select(g => new { PartidoId = g.Key, Count = g.Count() })
                .ToDictionary(x => x.PartidoId, x => x.Count);

            foreach (var p in _allPartidos)
            {
                p.Asistentes = attendeesMap.GetValueOrDefault(p.Id);
            }
            // RefreshTabs must come before ApplyFilters, because filtering reads _selectedTab,
            // which RefreshTabs restores.
            RefreshTabs();
            ApplyFilters();
        }

        private void RefreshTabs()
        {
            string previousSelection = _selectedTab?.Nombre;

            var competitions = _allPartidos
                .Where(p => !string.IsNullOrWhiteSpace(p.Competicion))
                .Select(p => p.Competicion.Trim())
                .GroupBy(c => c)
                .Select(g => new CompeticionTab { Nombre = g.Key, Count = g.Count() })
                .OrderBy(t => t.Nombre)
                .ToList();

            var allTabs = new List<CompeticionTab>
            {
                new CompeticionTab { Nombre = "Todos", Count = _allPartidos.Count, EsTodos = true }
            };
            allTabs.AddRange(competitions);

            Tabs = new ObservableCollection<CompeticionTab>(allTabs);

            _selectedTab = Tabs.FirstOrDefault(t => t.Nombre == previousSelection) ?? Tabs.First();
            OnPropertyChanged(nameof(SelectedTab));
        }

        private void ApplyFilters()
        {
            var filteredList = _allPartidos.AsEnumerable();

            if (_selectedTab != null && !_selectedTab.EsTodos)
            {
                filteredList = filteredList
                    .Where(p => p.Competicion?.Trim() == _selectedTab.Nombre);
            }

            // A match passes if any of the four fields contains the text, ignoring case; a null
            // field counts as no match.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                filteredList = filteredList.Where(p =>
                    (p.Jornada?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (p.Competicion?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (p.Estadio?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false) ||
                    (p.Ciudad?.Contains(SearchText, StringComparison.OrdinalIgnoreCase) ?? false)
                );
            }

            // A new collection is assigned, raising a property change, rather than editing the
            // existing one.
            Partidos = new ObservableCollection<Partido>(filteredList);
        }

        private void NewPartido()
        {
            var dialog = new PartidoEditWindow(_temporada, null);
            // The log entry depends on the dialog result, but the reload after it always runs.
            if (dialog.ShowDialog() == true)
            {
                HistorialService.Log("Creado nuevo partido", "Partidos");
            }
            LoadPartidos();
        }
        private void EditPartido()
        {
            if (SelectedPartido == null) return;
            // A local reference is kept for the log message after the dialog closes.
            var partido = SelectedPartido;
            var dialog = new PartidoEditWindow(_temporada, partido);
            if (dialog.ShowDialog() == true)
            {
                HistorialService.Log($"Editado partido: {partido.Jornada}", "Partidos", "Partido", partido.Id);
            }
            LoadPartidos();
        }
        private void DeletePartido()
        {
            if (SelectedPartido == null) return;
            var result = MessageBox.Show("¿Seguro que quieres eliminar este partido?", "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (result != MessageBoxResult.Yes) return;
            var partido = SelectedPartido;
            
            using var db = new ClubDbContext();
            // The match was loaded by an earlier context that is now disposed; Remove attaches it
            // to this context and marks it deleted.
            db.Set<Partido>().Remove(partido);
            db.SaveChanges();
            // The log comes after SaveChanges, so nothing is logged if the save throws.
            HistorialService.Log($"Eliminado partido: {partido.Jornada} ({partido.Competicion})", "Partidos", "Partido", partido.Id);
            LoadPartidos();
        }

        private void ShowTiposEntrada(Partido partido)
        {
            if (partido == null) return;
            var dialog = new TiposEntradaView(partido)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            dialog.ShowDialog();
        }

        private void ShowResultado(Partido partido)
        {
            if (partido == null) return;
            var dialog = new ResultadoPartidoWindow(partido)
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            // Unlike create and edit, this reloads only when the dialog returns true.
            if (dialog.ShowDialog() == true)
                LoadPartidos();
        }
    }
}
