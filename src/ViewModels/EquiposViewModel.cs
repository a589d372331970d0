/*
 * Lists the teams of one season, sorted by name, by querying a new ClubDbContext for each load.
 * Changing the search text runs the query again against the database. The list is reloaded after
 * the edit dialog returns true or after a confirmed delete. Every load replaces the whole Equipos
 * collection, so the view gets one property change instead of item-by-item updates. A reload after
 * an edit or delete ignores SearchText, so the full season list shows until the text changes
 * again.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ClubManager.ViewModels
{
    public class EquiposViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        private ObservableCollection<Equipo> _equipos;
        private Equipo? _selectedEquipo;
        private string _searchText = string.Empty;

        public EquiposViewModel(Temporada temporada)
        {
            _temporada = temporada;
            _equipos = new ObservableCollection<Equipo>();

            LoadEquipos();

            NewEquipoCommand = new RelayCommand(NewEquipo);
            // The view uses the non-null canExecute to keep these commands disabled when no team
            // is passed, but the handlers still check for null.
            EditEquipoCommand = new RelayCommand<Equipo>(EditEquipo, e => e != null);
            DeleteEquipoCommand = new RelayCommand<Equipo>(DeleteEquipo, e => e != null);
        }

        public ObservableCollection<Equipo> Equipos
        {
            get => _equipos;
            set => SetProperty(ref _equipos, value);
        }

        public Equipo? SelectedEquipo
        {
            get => _selectedEquipo;
            set => SetProperty(ref _selectedEquipo, value);
        }

        public string SearchText
        {
            get => _searchText;
            // The value is stored before ApplyFilter runs because ApplyFilter reads the SearchText
            // property, not the incoming value.
            set { SetProperty(ref _searchText, value); ApplyFilter(); }
        }

        public ICommand NewEquipoCommand { get; }
        public ICommand EditEquipoCommand { get; }
        public ICommand DeleteEquipoCommand { get; }

        private void LoadEquipos()
        {
            using var ctx = new ClubDbContext();
            var list = ctx.Equipos
                .Where(e => e.TemporadaId == _temporada.Id)
                .OrderBy(e => e.Nombre)
                .ToList();
            Equipos = new ObservableCollection<Equipo>(list);
        }

        private void ApplyFilter()
        {
            using var ctx = new ClubDbContext();
            var query = ctx.Equipos.Where(e => e.TemporadaId == _temporada.Id);
            // Blank or whitespace-only text shows all of the season's teams.
            if (!string.IsNullOrWhiteSpace(SearchText))
                query = query.Where(e => e.Nombre.ToLower().Contains(SearchText.ToLower()));
            var list = query.OrderBy(e => e.Nombre).ToList();
            Equipos = new ObservableCollection<Equipo>(list);
        }

        private void NewEquipo()
        {
            var win = new EquipoEditWindow(null, _temporada);
            if (win.ShowDialog() == true)
                LoadEquipos();
        }

        private void EditEquipo(Equipo? equipo)
        {
            if (equipo == null) return;
            var win = new EquipoEditWindow(equipo, _temporada);
            if (win.ShowDialog() == true)
                LoadEquipos();
        }

        private void DeleteEquipo(Equipo? equipo)
        {
            if (equipo == null) return;
            if (MessageBox.Show($"¿Eliminar el equipo '{equipo.Nombre}'?",
                    "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                using var ctx = new ClubDbContext();
                // The entity was loaded by another context, so Remove attaches it here and marks
                // it deleted; SaveChanges then issues the delete.
                ctx.Equipos.Remove(equipo);
                ctx.SaveChanges();
                LoadEquipos();
            }
        }
    }
}
