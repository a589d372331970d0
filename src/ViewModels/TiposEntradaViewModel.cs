/*
 * Manages the ticket types of one match and the ticket templates they can use. At construction it
 * synchronously loads the match's types with their ticket counts and the list of templates. It
 * then derives a filtered collection from the full list using a name search and an inclusive price
 * range. Every change to a filter property rebuilds that filtered collection and rewrites the
 * status message. Commands open modal windows to create, edit, list or print tickets, delete a
 * type after confirmation, and store a chosen template. Each operation opens its own short-lived
 * ClubDbContext.
 */
using ClubManager.Commands;

using ClubManager.Data;

using ClubManager.Models;

using ClubManager.Views;

using Microsoft.EntityFrameworkCore;

using System;

using System.Collections.Generic;

using System.Collections.ObjectModel;

using System.Linq;

using System.Windows;

using System.Windows.Input;



namespace ClubManager.ViewModels

{

    public class TiposEntradaViewModel : BaseViewModel

    {

        /// <summary>
        /// Match whose types are shown; queries filter by its Id, and it feeds SubTitle and the
        /// edit dialog.
        /// </summary>
        private readonly Partido _partido;

        /// <summary>
        /// Full list for the match; ApplyFilters reads it and produces TiposEntradaFiltered, which
        /// is what gets displayed.
        /// </summary>
        private ObservableCollection<TipoEntrada> _tiposEntrada;

        private ObservableCollection<TipoEntrada> _tiposEntradaFiltered;

        private TipoEntrada? _selectedTipoEntrada;

        private string _searchText = "";

        private decimal? _precioMin;

        private decimal? _precioMax;

        private string _statusMessage = "";

        /// <summary>
        /// Holds lightweight templates with only Id and Nombre, loaded by LoadPlantillasEntrada.
        /// </summary>
        private ObservableCollection<PlantillaEntradaBD> _plantillasEntradaDisponibles = new();



        public TiposEntradaViewModel(Partido partido)

        {

            _partido = partido;

            _tiposEntrada = new ObservableCollection<TipoEntrada>();

            _tiposEntradaFiltered = new ObservableCollection<TipoEntrada>();



            // LoadTiposEntrada already ends with ApplyFilters, so the final call repeats it with
            // the same, still empty, filters.
            InitializeCommands();

            LoadTiposEntrada();

            LoadPlantillasEntrada();

            ApplyFilters();

        }



        // Propiedades

        public string WindowTitle => "Gestión de Tipos de Entrada";

        public string SubTitle => $"Partido: {_partido.NombreLocal} vs {_partido.NombreVisitante} | {_partido.FechaHoraInicio:dd/MM/yyyy HH:mm}";



        public ObservableCollection<TipoEntrada> TiposEntrada

        {

            get => _tiposEntrada;

            set

            {

                // Assigning a new collection refilters; adding to or clearing the current one does
                // not, which is why LoadTiposEntrada calls ApplyFilters itself.
                if (SetProperty(ref _tiposEntrada, value))

                {

                    ApplyFilters();

                }

            }

        }



        public ObservableCollection<TipoEntrada> TiposEntradaFiltered

        {

            get => _tiposEntradaFiltered;

            set => SetProperty(ref _tiposEntradaFiltered, value);

        }



        public TipoEntrada? SelectedTipoEntrada

        {

            get => _selectedTipoEntrada;

            set => SetProperty(ref _selectedTipoEntrada, value);

        }



        public string SearchText

        {

            get => _searchText;

            set

            {

                if (SetProperty(ref _searchText, value))

                {

                    ApplyFilters();

                }

            }

        }



        public decimal? PrecioMin

        {

            get => _precioMin;

            set

            {

                if (SetProperty(ref _precioMin, value))

                {

                    ApplyFilters();

                }

            }

        }



        public decimal? PrecioMax

        {

            get => _precioMax;

            set

            {

                if (SetProperty(ref _precioMax, value))

                {

                    ApplyFilters();

                }

            }

        }



        public string StatusMessage

        {

            get => _statusMessage;

            set => SetProperty(ref _statusMessage, value);

        }



        public ObservableCollection<PlantillaEntradaBD> PlantillasEntradaDisponibles

        {

            get => _plantillasEntradaDisponibles;

            set => SetProperty(ref _plantillasEntradaDisponibles, value);

        }



        // Comandos

        public ICommand NewTipoEntradaCommand { get; private set; }

        public ICommand EditTipoEntradaCommand { get; private set; }

        public ICommand DeleteTipoEntradaCommand { get; private set; }

        public ICommand ShowEntradasCommand { get; private set; }

        public ICommand ClearFiltersCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand PlantillaChangedCommand { get; private set; }
        public ICommand PrintEntradasCommand { get; private set; }





        private void InitializeCommands()

        {

            NewTipoEntradaCommand = new RelayCommand(NewTipoEntrada);

            // The predicate disables these commands when the parameter is null.
            EditTipoEntradaCommand = new RelayCommand<TipoEntrada>(EditTipoEntrada, t => t != null);

            DeleteTipoEntradaCommand = new RelayCommand<TipoEntrada>(DeleteTipoEntrada, t => t != null);

            ShowEntradasCommand = new RelayCommand<TipoEntrada>(ShowEntradas, t => t != null);

            ClearFiltersCommand = new RelayCommand(ClearFilters);

            RefreshCommand = new RelayCommand(Refresh);

            PlantillaChangedCommand = new RelayCommand<TipoEntrada>(GuardarPlantillaTipoEntrada, t => t != null);

            PrintEntradasCommand = new RelayCommand<TipoEntrada>(PrintEntradas, t => t != null);

        }



        private void LoadTiposEntrada()

        {

            using (var db = new ClubDbContext())

            {

                // The projection into an anonymous type lets the database compute EntradasCount as
                // a count without loading the Entradas themselves; results are copied into new,
                // untracked TipoEntrada objects.
                var tipos = db.TiposEntrada

                    .Where(t => t.PartidoId == _partido.Id)

                    .OrderBy(t => t.Nombre)

                    .Select(t => new

                    {

                        t.Id,

                        t.PartidoId,

                        t.Nombre,

                        t.Precio,

                        t.PlantillaEntradaId,

                        EntradasCount = t.Entradas.Count

                    })

                    .AsNoTracking()

                    .ToList();



                // The existing collection is emptied and refilled in place, so the TiposEntrada
                // setter is not involved.
                TiposEntrada.Clear();

                foreach (var item in tipos)

                {

                    TiposEntrada.Add(new TipoEntrada

                    {

                        Id = item.Id,

                        PartidoId = item.PartidoId,

                        Nombre = item.Nombre,

                        Precio = item.Precio,

                        PlantillaEntradaId = item.PlantillaEntradaId,

                        EntradasCount = item.EntradasCount

                    });

                }



                // ApplyFilters on the next line overwrites this message at once.
                StatusMessage = TiposEntrada.Count == 0 

                    ? "No hay tipos de entrada registrados para este partido." 

                    : $"Se han cargado {TiposEntrada.Count} tipos de entrada.";

                ApplyFilters();

            }

        }

        private void PrintEntradas(TipoEntrada tipo)
        {
            if (tipo == null) return;

            // Cargar la plantilla si existe y no está cargada
            if (tipo.PlantillaEntrada == null && tipo.PlantillaEntradaId != null)
            {
                using var db = new ClubDbContext();
                tipo.PlantillaEntrada = db.Set<PlantillaEntradaBD>()
                    .Include(p => p.Imagenes)
                    .AsNoTracking()
                    .FirstOrDefault(p => p.Id == tipo.PlantillaEntradaId.Value);
            }

            var printWindow = new PrintEntradasWindow(tipo)
            {
                Owner = Application.Current.MainWindow
            };
            printWindow.ShowDialog();
        }

        private void ApplyFilters()

        {

            // Filters are chained lazily and evaluated when the new collection is built; a type
            // must pass every active one.
            var filtered = _tiposEntrada.AsEnumerable();



            // Filtro por texto

            if (!string.IsNullOrWhiteSpace(SearchText))

            {

                // This is a case-insensitive substring match on the trimmed text; for example,
                // "vip" matches "Tribuna VIP".
                filtered = filtered.Where(t => 

                    t.Nombre.Contains(SearchText.Trim(), StringComparison.OrdinalIgnoreCase));

            }



            // Filtro por precio

            if (PrecioMin.HasValue)

            {

                // Both bounds are inclusive: with PrecioMin 10 and PrecioMax 20, prices 10 and 20
                // pass and 25 does not; a minimum above the maximum leaves nothing.
                filtered = filtered.Where(t => t.Precio >= PrecioMin.Value);

            }



            if (PrecioMax.HasValue)

            {

                filtered = filtered.Where(t => t.Precio <= PrecioMax.Value);

            }



            // Assigning a new collection, rather than refilling the old one, gives bound lists a
            // single property change.
            TiposEntradaFiltered = new ObservableCollection<TipoEntrada>(filtered);

            StatusMessage = TiposEntradaFiltered.Count == 0 

                ? "No hay resultados con los filtros actuales." 

                : $"Mostrando {TiposEntradaFiltered.Count} tipos de entrada.";

        }



        private void ClearFilters()

        {

            // Each setter refilters only when its value changes; the explicit call below covers
            // the case where all filters were already empty.
            SearchText = "";

            PrecioMin = null;

            PrecioMax = null;

            ApplyFilters();

        }



        public void Refresh()

        {

            // Templates are reloaded as well, so the selectable list picks up changes.
            LoadTiposEntrada();
            LoadPlantillasEntrada();

        }



        private void NewTipoEntrada()

        {

            // Null marks a new type; the dialog receives this view model, and nothing here reloads
            // the list after it closes.
            var editWindow = new TipoEntradaEditWindow(_partido, null, this)

            {

                Owner = Application.Current.MainWindow

            };

            editWindow.ShowDialog();

        }



        private void EditTipoEntrada(TipoEntrada tipo)

        {

            if (tipo == null) return;



            var editWindow = new TipoEntradaEditWindow(_partido, tipo, this)

            {

                Owner = Application.Current.MainWindow

            };

            editWindow.ShowDialog();

        }



        private void DeleteTipoEntrada(TipoEntrada tipo)

        {

            if (tipo == null) return;



            var result = MessageBox.Show(

                $"¿Eliminar el tipo de entrada '{tipo.Nombre}'?",

                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Warning);

                

            if (result == MessageBoxResult.Yes)

            {

                using (var db = new ClubDbContext())

                {

                    // The type is looked up again by Id in a fresh context; if it is already gone,
                    // only the reload runs.
                    var t = db.TiposEntrada.FirstOrDefault(x => x.Id == tipo.Id);

                    if (t != null)

                    {

                        db.TiposEntrada.Remove(t);

                        db.SaveChanges();

                    }

                    // This reload runs whether or not a row was removed.
                    LoadTiposEntrada();

                }

            }

        }



        private void ShowEntradas(TipoEntrada tipo)

        {

            if (tipo == null) return;



            var entradasWindow = new EntradasTipoView(tipo)

            {

                Owner = Application.Current.MainWindow

            };

            entradasWindow.ShowDialog();

        }



        private void LoadPlantillasEntrada()

        {

            using (var db = new ClubDbContext())

            {

                var plantillas = db.Set<PlantillaEntradaBD>()

                    .OrderBy(p => p.Nombre)

                    .Select(p => new PlantillaEntradaBD { Id = p.Id, Nombre = p.Nombre })

                    .AsNoTracking()

                    .ToList();



                PlantillasEntradaDisponibles = new ObservableCollection<PlantillaEntradaBD>(plantillas);

            }

        }



        public void GuardarPlantillaTipoEntrada(TipoEntrada tipoEntrada)

        {

            using (var db = new ClubDbContext())

            {

                var tipo = db.TiposEntrada

                    .FirstOrDefault(t => t.Id == tipoEntrada.Id);



                if (tipo != null)

                {

                    // The in-memory object already holds the chosen template id, and only that
                    // value is copied onto the stored row.
                    tipo.PlantillaEntradaId = tipoEntrada.PlantillaEntradaId;

                    db.SaveChanges();

                }

                // Clearing the cached template makes PrintEntradas load the newly chosen one on
                // the next print; this happens even when no row was found.
                tipoEntrada.PlantillaEntrada = null;

            }

        }



    }

}
