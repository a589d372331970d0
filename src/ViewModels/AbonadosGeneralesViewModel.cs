/*
 * Lists the general passes (AbonadoGeneral) of one Temporada, narrowed by a text search and four
 * dropdown filters, with per-row checkboxes that drive bulk edits, list and card printing, NFC
 * writing and several read-only detail windows. The constructor fills the fixed estado and impreso
 * options, then starts the gestor/tipo filter load and the data load without awaiting them. Each
 * of these loads ends in ApplyFilters, which rebuilds AbonadosGeneralesFiltered from the full
 * _abonadosGenerales list. Every checkbox-based action reads IsSelected from the filtered
 * collection only, so ticked rows hidden by a filter are left out. Each database step opens its
 * own short-lived ClubDbContext, and rows are mostly patched in memory and re-notified rather than
 * reloaded.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Extensions;
using ClubManager.Helpers;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// The setters below use SetProperty's bool result so that ApplyFilters runs only when a filter
    /// value really changes.
    /// </summary>
    public class AbonadosGeneralesViewModel : BaseViewModel
    {
        /// <summary>
        /// Created by a field initializer, so it already exists when the constructor body passes it
        /// to ListPrintServiceV2; the card printing methods reuse the same instance.
        /// </summary>
        private readonly IConfiguracionService _configuracionService = new ConfiguracionService();
        private readonly IListPrintServiceV2 _listPrintService;
        /// <summary>
        /// Every query here is scoped by this season's Id: abonados, gestores, tipos and the stats
        /// list. It is also handed to the edit and access-history windows.
        /// </summary>
        private readonly Temporada _temporada;
        /// <summary>
        /// Holds every loaded row for the season, ordered by NumeroSocio. Only LoadDataAsync
        /// replaces its contents, and ApplyFilters always starts from it, so a filter change never
        /// needs a database round trip.
        /// </summary>
        private ObservableCollection<AbonadoGeneralSelectableViewModel> _abonadosGenerales;
        /// <summary>
        /// This is the collection the view shows. ApplyFilters clears and refills this same
        /// instance instead of assigning a new one, so existing bindings to it keep working.
        /// </summary>
        private ObservableCollection<AbonadoGeneralSelectableViewModel> _abonadosGeneralesFiltered;

        /// <summary>
        /// The highlighted grid row. It is separate from the checkbox selection and is read only by
        /// PrintSelectedCommand.
        /// </summary>
        private AbonadoGeneralSelectableViewModel _selectedAbonadoGeneral;

        // Búsqueda
        private string _searchText = "";

        // Selección
        private string _subTitle = "";
        private bool _selectAll;
        /// <summary>
        /// True only while UpdateAllSelection pushes SelectAll into every visible row. While it is
        /// set, per-row SelectionChanged events are ignored, so the totals are recomputed once at
        /// the end rather than once per row.
        /// </summary>
        private bool _updatingSelection = false;

        /// <summary>
        /// Set once from the session permissions by UpdateCanEdit. The editing commands and
        /// WriteNfc check it.
        /// </summary>
        private bool _canEdit;

        // Filtros
        private ObservableCollection<Gestor> _gestoresFilter;
        private ObservableCollection<TipoAbono> _tiposAbonoFilter;
        /// <summary>
        /// Filled by InitializeFilters with an 'all' entry whose Value is null, followed by the two
        /// concrete estados.
        /// </summary>
        private ObservableCollection<EstadoFilterItem> _estadosFilter;
        /// <summary>
        /// Same pattern as the estado list: a null 'all' entry, then true and false.
        /// </summary>
        private ObservableCollection<ImpresoFilterItem> _impresosFilter;
        /// <summary>
        /// A Gestor with Id 0 is the 'all gestores' placeholder added by LoadFiltersAsync;
        /// ApplyFilters and the Show commands treat Id 0 like null.
        /// </summary>
        private Gestor _selectedGestorFilter;
        private TipoAbono _selectedTipoAbonoFilter;
        private EstadoFilterItem _selectedEstadoFilter;
        private ImpresoFilterItem _selectedImpresoFilter;
        /// <summary>
        /// Bound to the grid. SelectedCount, SelectAll and the subtitle are computed over this
        /// collection, not over the full list.
        /// </summary>
        public ObservableCollection<AbonadoGeneralSelectableViewModel> AbonadosGeneralesFiltered 
        { 
            get => _abonadosGeneralesFiltered; 
            set => SetProperty(ref _abonadosGeneralesFiltered, value); 
        }
        public AbonadoGeneralSelectableViewModel SelectedAbonadoGeneral { get => _selectedAbonadoGeneral; set => SetProperty(ref _selectedAbonadoGeneral, value); }

        // ==================== PROPIEDADES DE BÚSQUEDA ====================
        public string SearchText
        {
            get => _searchText;
            set
            {
                // Each change re-filters the full list right away. Assigning the value it already
                // holds does nothing.
                if (SetProperty(ref _searchText, value))
                {
                    ApplyFilters();
                }
            }
        }

        // ==================== PROPIEDADES DE SELECCIÓN ====================
        public string SubTitle
        {
            get => _subTitle;
            set => SetProperty(ref _subTitle, value);
        }

        /// <summary>
        /// When the view sets this, the value is pushed into every visible row.
        /// UpdateSelectionProperties writes the backing field directly instead, so a derived change
        /// does not loop back into UpdateAllSelection. For example, ticking the last unticked row
        /// turns the header box on without re-ticking every row.
        /// </summary>
        public bool SelectAll
        {
            get => _selectAll;
            set
            {
                if (_selectAll != value)
                {
                    _selectAll = value;
                    OnPropertyChanged(nameof(SelectAll));

                    if (!_updatingSelection)
                    {
                        UpdateAllSelection();
                    }
                }
            }
        }

        /// <summary>
        /// Recomputed on each read, so UpdateSelectionProperties raises its change notice by hand.
        /// Example: 10 rows loaded and 4 shown, with 2 of the shown rows ticked and 3 hidden rows
        /// ticked, gives 2.
        /// </summary>
        public int SelectedCount => AbonadosGeneralesFiltered.Count(a => a.IsSelected);
        public bool HasSelectedItems => SelectedCount > 0;

        public bool CanEdit { get => _canEdit; set => SetProperty(ref _canEdit, value); }

        // ==================== PROPIEDADES DE FILTROS ====================
        public ObservableCollection<Gestor> GestoresFilter => _gestoresFilter;
        public ObservableCollection<TipoAbono> TiposAbonoFilter => _tiposAbonoFilter;
        public ObservableCollection<EstadoFilterItem> EstadosFilter => _estadosFilter;
        public ObservableCollection<ImpresoFilterItem> ImpresosFilter => _impresosFilter;

        /// <summary>
        /// Changing any of the four selected filters re-runs ApplyFilters. The filters combine, so
        /// each one narrows the result of the others.
        /// </summary>
        public Gestor SelectedGestorFilter
        {
            get => _selectedGestorFilter;
            set { if (SetProperty(ref _selectedGestorFilter, value)) ApplyFilters(); }
        }
        public TipoAbono SelectedTipoAbonoFilter
        {
            get => _selectedTipoAbonoFilter;
            set { if (SetProperty(ref _selectedTipoAbonoFilter, value)) ApplyFilters(); }
        }
        public EstadoFilterItem SelectedEstadoFilter
        {
            get => _selectedEstadoFilter;
            set { if (SetProperty(ref _selectedEstadoFilter, value)) ApplyFilters(); }
        }
        public ImpresoFilterItem SelectedImpresoFilter
        {
            get => _selectedImpresoFilter;
            set { if (SetProperty(ref _selectedImpresoFilter, value)) ApplyFilters(); }
        }

        // ==================== CLASES AUXILIARES PARA FILTROS ====================
        public class EstadoFilterItem
        {
            /// <summary>
            /// Null means no estado filter. Texto is shown in the dropdown and is also reused in
            /// the printed list subtitle.
            /// </summary>
            public EstadoAbonadoGeneral? Value { get; set; }
            public string Texto { get; set; } = "";
        }

        public class ImpresoFilterItem
        {
            /// <summary>
            /// Null means no printed filter. True and false are compared directly against
            /// AbonadoGeneral.Impreso.
            /// </summary>
            public bool? Value { get; set; }
            public string Texto { get; set; } = "";
        }

        // ==================== COMANDOS ADICIONALES ====================
        public ICommand NewAbonadoGeneralCommand { get; private set; }
        public ICommand EditAbonadoGeneralCommand { get; private set; }
        public ICommand DeleteAbonadoGeneralCommand { get; private set; }
        public ICommand ToggleEstadoCommand { get; private set; }
        public ICommand MarkAsPrintedCommand { get; private set; }
        public ICommand ClearFiltersCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }

        // Comandos de selección
        public ICommand PrintSelectedCommand { get; private set; }
        public ICommand PrintListCommand { get; private set; }
        public ICommand DeleteSelectedCommand { get; private set; }
        public ICommand ActivateSelectedCommand { get; private set; }
        public ICommand DeactivateSelectedCommand { get; private set; }
        public ICommand ClearSelectionCommand { get; private set; }

        // Comandos de impresión V1.5
        public ICommand PrintCardCommand { get; private set; }
        public ICommand PrintSelectedCardsCommand { get; private set; }
        public ICommand WriteNfcCommand { get; private set; }

        // Historial de accesos, abonados de un gestor y estadísticas de un tipo
        public ICommand ShowAccessHistoryCommand { get; private set; }
        public ICommand ShowGestorAbonadosCommand { get; private set; }
        public ICommand ShowTipoAbonoStatsCommand { get; private set; }

        // Comandos para marcar como impreso seleccionados
        public ICommand MarkSelectedAsPrintedCommand { get; private set; }
        public ICommand MarkSelectedAsNotPrintedCommand { get; private set; }

        /// <summary>
        /// InitializeFilters must run before LoadFiltersAsync, because the load ends by selecting
        /// the first estado and impreso entries. Both loads are async void, so the constructor
        /// returns before either finishes. They race to call ApplyFilters, and the one that
        /// finishes last leaves the final view. The CanExecute lambdas read CanEdit when they are
        /// evaluated, so UpdateCanEdit can run after the commands are created.
        /// </summary>
        public AbonadosGeneralesViewModel(Temporada temporada)
        {
            _listPrintService = new ListPrintServiceV2(_configuracionService, new ListPrintConfigService());
            _temporada = temporada;
            _abonadosGenerales = new ObservableCollection<AbonadoGeneralSelectableViewModel>();
            _abonadosGeneralesFiltered = new ObservableCollection<AbonadoGeneralSelectableViewModel>();
            _gestoresFilter = new ObservableCollection<Gestor>();
            _tiposAbonoFilter = new ObservableCollection<TipoAbono>();
            _estadosFilter = new ObservableCollection<EstadoFilterItem>();
            _impresosFilter = new ObservableCollection<ImpresoFilterItem>();

            InitializeCommands();
            InitializeFilters();
            LoadFiltersAsync();
            LoadDataAsync();
            UpdateCanEdit();
        }

        /// <summary>
        /// Data-changing commands require CanEdit. Printing, history and NFC require only a row at
        /// CanExecute time; WriteNfc checks CanEdit itself, after its barcode prompt.
        /// </summary>
        private void InitializeCommands()
        {
            NewAbonadoGeneralCommand = new RelayCommand(NewAbonadoGeneral, () => CanEdit);
            EditAbonadoGeneralCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(EditAbonadoGeneral, a => CanEdit && a != null);
            DeleteAbonadoGeneralCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(DeleteAbonadoGeneral, a => CanEdit && a != null);
            ToggleEstadoCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(ToggleEstado, a => CanEdit && a != null);
            MarkAsPrintedCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(MarkAsPrinted, a => CanEdit && a != null);
            ClearFiltersCommand = new RelayCommand(ClearFilters);

            // Comandos de selección
            PrintSelectedCommand = new RelayCommand(PrintSelected, () => SelectedAbonadoGeneral != null);
            PrintCardCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(PrintCard, a => a != null);
            PrintSelectedCardsCommand = new RelayCommand(PrintSelectedCards, () => HasSelectedItems);
            WriteNfcCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(WriteNfc, a => a != null);
            // No CanExecute condition here; PrintCurrentList reports an empty view with a message
            // instead.
            PrintListCommand = new RelayCommand(PrintCurrentList);
            DeleteSelectedCommand = new RelayCommand(DeleteSelected, () => CanEdit && HasSelectedItems);
            ActivateSelectedCommand = new RelayCommand(ActivateSelected, () => CanEdit && HasSelectedItems);
            DeactivateSelectedCommand = new RelayCommand(DeactivateSelected, () => CanEdit && HasSelectedItems);
            MarkSelectedAsPrintedCommand = new RelayCommand(MarkSelectedAsPrinted, () => CanEdit && HasSelectedItems);
            MarkSelectedAsNotPrintedCommand = new RelayCommand(MarkSelectedAsNotPrinted, () => CanEdit && HasSelectedItems);
            ClearSelectionCommand = new RelayCommand(ClearSelection, () => HasSelectedItems);
            ShowAccessHistoryCommand = new RelayCommand<AbonadoGeneralSelectableViewModel>(ShowAccessHistory, a => a != null);
            // When no gestor is chosen, the lifted comparison null > 0 is false, so the command is
            // disabled for both null and the Id 0 placeholder.
            ShowGestorAbonadosCommand = new RelayCommand(ShowGestorAbonados, () => SelectedGestorFilter?.Id > 0);
            ShowTipoAbonoStatsCommand = new RelayCommand(ShowTipoAbonoStats, () => SelectedTipoAbonoFilter?.Id > 0);
        }


        // ==================== MÉTODOS DE CRUD ====================
        private void NewAbonadoGeneral()
        {
            // Passing null as the entity opens the editor in creation mode.
            var window = new AbonadoGeneralEditWindow(_temporada, null);
            if (window.DataContext is AbonadoGeneralEditViewModel vm)
            {
                // The handlers are attached before ShowDialog because the modal call blocks until
                // the window closes. A batch creation reloads whatever its result; a single save
                // reloads only when it reports success.
                vm.LoteCompleted += (_, __) => LoadDataAsync(); // Recargar cuando se crean múltiples
                vm.SaveCompleted += (_, ok) => { if (ok) LoadDataAsync(); };
            }
            window.ShowDialog();
        }

        private void EditAbonadoGeneral(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            // A null row or entity returns quietly. Only SaveCompleted is handled here, since the
            // batch event belongs to creation.
            if (abonadoVm?.AbonadoGeneral == null) return;
            var window = new AbonadoGeneralEditWindow(_temporada, abonadoVm.AbonadoGeneral);
            if (window.DataContext is AbonadoGeneralEditViewModel vm)
            {
                vm.SaveCompleted += (_, ok) => { if (ok) LoadDataAsync(); };
            }
            window.ShowDialog();
        }

        /// <summary>
        /// Removes the entity instance held by the row through a fresh context, after a Yes/No
        /// confirmation. The list is then reloaded.
        /// </summary>
        private async void DeleteAbonadoGeneral(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            if (abonadoVm?.AbonadoGeneral == null) return;
            var abonado = abonadoVm.AbonadoGeneral;

            var result = MessageBox.Show(
                $"¿Eliminar el abono general {abonado.NumeroSocio}? Esta acción no se puede deshacer.",
                "Confirmar Eliminación", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes) return;

            using (var context = new ClubDbContext())
            {
                context.Set<AbonadoGeneral>().Remove(abonado);
                // The removed entity keeps NumeroSocio and Id in memory, so the history entry
                // below can still cite them after the row is gone.
                await context.SaveChangesAsync();
            }

            await HistorialService.LogAsync($"Eliminado abonado general: {abonado.NumeroSocio}", "AbonadosGenerales", "AbonadoGeneral", abonado.Id);
            // LoadDataAsync is async void and is not awaited, so the success message can appear
            // before the grid refreshes.
            LoadDataAsync();
            MessageBox.Show("Abono general eliminado.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Re-reads the row by Id in a new context, so the save changes only Estado. Any state
        /// other than Activo becomes Activo. Filters are not re-applied, so a row toggled out of
        /// the active estado filter stays visible until the next ApplyFilters.
        /// </summary>
        private async void ToggleEstado(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            if (abonadoVm?.AbonadoGeneral == null) return;

            using (var context = new ClubDbContext())
            {
                var abonado = await context.Set<AbonadoGeneral>().FindAsync(abonadoVm.AbonadoGeneral.Id);
                // FindAsync returns null if the row was deleted elsewhere; nothing changes then
                // and no message is shown.
                if (abonado == null) return;

                abonado.Estado = abonado.Estado == EstadoAbonadoGeneral.Activo
                    ? EstadoAbonadoGeneral.Inactivo
                    : EstadoAbonadoGeneral.Activo;

                await context.SaveChangesAsync();
                await HistorialService.LogAsync($"Abonado general {abonado.NumeroSocio} → {abonado.Estado}", "AbonadosGenerales", "AbonadoGeneral", abonado.Id);
                // The in-memory row is updated only after the save succeeds. The notice refreshes
                // the grid cell, and UpdateSubTitle refreshes the activos count.
                abonadoVm.AbonadoGeneral.Estado = abonado.Estado;
                abonadoVm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                UpdateSubTitle();
            }
        }

        /// <summary>
        /// Flips Impreso in either direction rather than only setting it. Unlike ToggleEstado, it
        /// writes no history entry.
        /// </summary>
        private async void MarkAsPrinted(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            if (abonadoVm?.AbonadoGeneral == null) return;

            using (var context = new ClubDbContext())
            {
                var abonado = await context.Set<AbonadoGeneral>().FindAsync(abonadoVm.AbonadoGeneral.Id);
                if (abonado == null) return;

                abonado.Impreso = !abonado.Impreso;
                await context.SaveChangesAsync();
                abonadoVm.AbonadoGeneral.Impreso = abonado.Impreso;
                abonadoVm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                UpdateSubTitle();
            }
        }

        /// <summary>
        /// Uses one context for all rows: one FindAsync per row and a single SaveChangesAsync at
        /// the end. The in-memory flag is set even when the database row is missing. Example: with
        /// 3 ticked rows and 1 deleted elsewhere, 2 rows are saved but the message still says 3.
        /// </summary>
        private async void MarkSelectedAsPrinted()
        {
            var selected = AbonadosGeneralesFiltered.Where(a => a.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var vm in selected)
                {
                    var abonado = await context.Set<AbonadoGeneral>().FindAsync(vm.AbonadoGeneral.Id);
                    if (abonado != null) abonado.Impreso = true;
                    vm.AbonadoGeneral.Impreso = true;
                    vm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                }
                await context.SaveChangesAsync();
            }

            MessageBox.Show($"{selected.Count} marcados como impresos.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            UpdateSubTitle();
        }

        /// <summary>
        /// Mirrors MarkSelectedAsPrinted, setting Impreso to false on each ticked visible row.
        /// </summary>
        private async void MarkSelectedAsNotPrinted()
        {
            var selected = AbonadosGeneralesFiltered.Where(a => a.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var vm in selected)
                {
                    var abonado = await context.Set<AbonadoGeneral>().FindAsync(vm.AbonadoGeneral.Id);
                    if (abonado != null) abonado.Impreso = false;
                    vm.AbonadoGeneral.Impreso = false;
                    vm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                }
                await context.SaveChangesAsync();
            }

            MessageBox.Show($"{selected.Count} marcados como no impresos.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            UpdateSubTitle();
        }

        /// <summary>
        /// Deletes every ticked visible row in one SaveChangesAsync, after a confirmation that
        /// shows the count. The history entry records only the count, not the individual Ids.
        /// </summary>
        private async void DeleteSelected()
        {
            var selected = AbonadosGeneralesFiltered.Where(a => a.IsSelected).ToList();
            if (!selected.Any()) return;

            var result = MessageBox.Show(
                $"¿Eliminar {selected.Count} abono(s) general(es)?",
                "Confirmar Eliminación Múltiple", MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes) return;

            using (var context = new ClubDbContext())
            {
                context.RemoveRange(selected.Select(s => s.AbonadoGeneral));
                await context.SaveChangesAsync();
            }

            await HistorialService.LogAsync($"Eliminados {selected.Count} abonados generales en lote", "AbonadosGenerales");
            LoadDataAsync();
            MessageBox.Show($"{selected.Count} eliminados.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Forces Activo on each ticked visible row, in the database and in memory, with a single
        /// save. Filters are not re-applied afterwards.
        /// </summary>
        private async void ActivateSelected()
        {
            var selected = AbonadosGeneralesFiltered.Where(a => a.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var vm in selected)
                {
                    var abonado = await context.Set<AbonadoGeneral>().FindAsync(vm.AbonadoGeneral.Id);
                    if (abonado != null)
                    {
                        abonado.Estado = EstadoAbonadoGeneral.Activo;
                    }
                    vm.AbonadoGeneral.Estado = EstadoAbonadoGeneral.Activo;
                    vm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                }
                await context.SaveChangesAsync();
            }

            await HistorialService.LogAsync($"{selected.Count} abonados generales activados", "AbonadosGenerales");
            UpdateSubTitle();
            MessageBox.Show($"{selected.Count} activados.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// The same flow as ActivateSelected, forcing Inactivo.
        /// </summary>
        private async void DeactivateSelected()
        {
            var selected = AbonadosGeneralesFiltered.Where(a => a.IsSelected).ToList();
            if (!selected.Any()) return;

            using (var context = new ClubDbContext())
            {
                foreach (var vm in selected)
                {
                    var abonado = await context.Set<AbonadoGeneral>().FindAsync(vm.AbonadoGeneral.Id);
                    if (abonado != null)
                    {
                        abonado.Estado = EstadoAbonadoGeneral.Inactivo;
                    }
                    vm.AbonadoGeneral.Estado = EstadoAbonadoGeneral.Inactivo;
                    vm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                }
                await context.SaveChangesAsync();
            }

            await HistorialService.LogAsync($"{selected.Count} abonados generales desactivados", "AbonadosGenerales");
            UpdateSubTitle();
            MessageBox.Show($"{selected.Count} desactivados.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        // ==================== CARGA DE DATOS ====================
        public async void LoadDataAsync()
        {
            using (var context = new ClubDbContext())
            {
                var abonados = await context.Set<AbonadoGeneral>()
                    .Include(a => a.Gestor)
                    .Include(a => a.TipoAbono)
                    .Where(a => a.TemporadaId == _temporada.Id)
                    .OrderBy(a => a.NumeroSocio)
                    .ToListAsync();

                // Limpiar suscripciones anteriores
                foreach (var item in _abonadosGenerales)
                {
                    item.SelectionChanged -= OnItemSelectionChanged;
                }

                _abonadosGenerales.Clear();
                foreach (var abonado in abonados)
                {
                    var vm = new AbonadoGeneralSelectableViewModel(abonado);
                    vm.SelectionChanged += OnItemSelectionChanged;
                    _abonadosGenerales.Add(vm);
                }

                // Re-applies the current search and filters to the fresh rows, which also updates
                // the counts and SelectAll.
                ApplyFilters();
            }
        }

        // ==================== CARGA DE FILTROS ====================
        public async void LoadFiltersAsync()
        {
            using (var context = new ClubDbContext())
            {
                var gestores = await context.Set<Gestor>()
                    .Where(g => g.TemporadaId == _temporada.Id)
                    .OrderBy(g => g.Nombre)
                    .ToListAsync();

                _gestoresFilter.Clear();
                _gestoresFilter.Add(new Gestor { Id = 0, Nombre = "Todos los gestores" });
                foreach (var gestor in gestores)
                {
                    _gestoresFilter.Add(gestor);
                }

                var tipos = await context.Set<TipoAbono>()
                    .Where(t => t.TemporadaId == _temporada.Id)
                    .OrderBy(t => t.Nombre)
                    .ToListAsync();

                _tiposAbonoFilter.Clear();
                _tiposAbonoFilter.Add(new TipoAbono { Id = 0, Nombre = "Todos los tipos" });
                foreach (var tipo in tipos)
                {
                    _tiposAbonoFilter.Add(tipo);
                }

                // Each assignment re-runs ApplyFilters when its value changes, so this block can
                // filter up to four times. Selecting the first entries resets any earlier choice
                // to 'all'.
                SelectedGestorFilter = _gestoresFilter.FirstOrDefault();
                SelectedTipoAbonoFilter = _tiposAbonoFilter.FirstOrDefault();
                SelectedEstadoFilter = _estadosFilter.FirstOrDefault();
                SelectedImpresoFilter = _impresosFilter.FirstOrDefault();
            }
        }

        /// <summary>
        /// Fixed options that need no database. The first entry of each list has a null Value,
        /// which means no filtering.
        /// </summary>
        private void InitializeFilters()
        {
            _estadosFilter.Add(new EstadoFilterItem { Value = null, Texto = "Todos los estados" });
            _estadosFilter.Add(new EstadoFilterItem { Value = EstadoAbonadoGeneral.Activo, Texto = "Activos" });
            _estadosFilter.Add(new EstadoFilterItem { Value = EstadoAbonadoGeneral.Inactivo, Texto = "Inactivos" });

            _impresosFilter.Add(new ImpresoFilterItem { Value = null, Texto = "Todos" });
            _impresosFilter.Add(new ImpresoFilterItem { Value = true, Texto = "Impresos" });
            _impresosFilter.Add(new ImpresoFilterItem { Value = false, Texto = "No impresos" });
        }

        /// <summary>
        /// Builds a lazy LINQ chain over the full list; the conditions combine with AND. The search
        /// is a case-insensitive substring match, using ToLower on both sides, over name,
        /// NumeroSocio, gestor name and tipo name, with nulls read as empty. Example: search "ga"
        /// with gestor Id 5 keeps rows where any of the four fields contains "ga" and GestorId is
        /// 5.
        /// </summary>
        private void ApplyFilters()
        {
            var filtered = _abonadosGenerales.AsEnumerable();

            // Búsqueda de texto
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var search = SearchText.ToLower();
                filtered = filtered.Where(a =>
                    (a.AbonadoGeneral.Nombre ?? "").ToLower().Contains(search) ||
                    (a.AbonadoGeneral.NumeroSocio ?? "").ToLower().Contains(search) ||
                    (a.AbonadoGeneral.Gestor?.Nombre ?? "").ToLower().Contains(search) ||
                    (a.AbonadoGeneral.TipoAbono?.Nombre ?? "").ToLower().Contains(search));
            }

            // Filtro por gestor
            if (SelectedGestorFilter != null && SelectedGestorFilter.Id > 0)
            {
                // Compares the foreign key rather than the Gestor navigation, so the filter works
                // whether or not Gestor was loaded.
                filtered = filtered.Where(a => a.AbonadoGeneral.GestorId == SelectedGestorFilter.Id);
            }

            // Filtro por tipo
            if (SelectedTipoAbonoFilter != null && SelectedTipoAbonoFilter.Id > 0)
            {
                filtered = filtered.Where(a => a.AbonadoGeneral.TipoAbonoId == SelectedTipoAbonoFilter.Id);
            }

            // Filtro por estado
            if (SelectedEstadoFilter?.Value != null)
            {
                // Value.Value is safe here because the enclosing condition has already checked
                // that Value is not null.
                filtered = filtered.Where(a => a.AbonadoGeneral.Estado == SelectedEstadoFilter.Value.Value);
            }

            // Filtro por impreso
            if (SelectedImpresoFilter?.Value != null)
            {
                filtered = filtered.Where(a => a.AbonadoGeneral.Impreso == SelectedImpresoFilter.Value.Value);
            }

            // Reuses the same row objects, so ticks survive a filter change. Ticked rows that get
            // hidden stay ticked but drop out of the counts and bulk actions until they are shown
            // again.
            _abonadosGeneralesFiltered.Clear();
            foreach (var abonado in filtered)
            {
                _abonadosGeneralesFiltered.Add(abonado);
            }

            // Actualizar estadísticas y UI
            UpdateSubTitle();
            UpdateSelectionProperties();
        }

        // ==================== CONTROL DE SELECCIÓN ====================
        private void UpdateAllSelection()
        {
            // Only the visible rows change. The try/finally clears the flag and recomputes the
            // totals even if a row setter throws.
            _updatingSelection = true;

            try
            {
                foreach (var item in AbonadosGeneralesFiltered)
                {
                    item.IsSelected = SelectAll;
                }
            }
            finally
            {
                _updatingSelection = false;
                UpdateSelectionProperties();
            }
        }

        /// <summary>
        /// Runs for each row's SelectionChanged event, except while a select-all pass is in
        /// progress.
        /// </summary>
        private void OnItemSelectionChanged()
        {
            if (!_updatingSelection)
            {
                UpdateSelectionProperties();
            }
        }

        /// <summary>
        /// Raises notices for the computed properties, then syncs the header checkbox. It is true
        /// only when at least one row is shown and every shown row is ticked, so an empty view
        /// never shows it checked.
        /// </summary>
        private void UpdateSelectionProperties()
        {
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(HasSelectedItems));

            var allSelected = AbonadosGeneralesFiltered.Count > 0 &&
                              AbonadosGeneralesFiltered.All(a => a.IsSelected);
            if (_selectAll != allSelected)
            {
                // Writes the field rather than the property, which avoids triggering
                // UpdateAllSelection and undoing a single-row change.
                _selectAll = allSelected;
                OnPropertyChanged(nameof(SelectAll));
            }

            UpdateSubTitle();
        }

        /// <summary>
        /// Clears only the visible rows. Rows hidden by a filter keep their ticks and come back
        /// ticked when the filter is lifted.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var item in AbonadosGeneralesFiltered)
            {
                item.IsSelected = false;
            }
            UpdateSelectionProperties();
        }

        // ==================== MÉTODOS DE IMPRESIÓN ====================
        private void PrintSelected()
        {
            // Guards against no highlighted row, then reuses the full single-card flow, including
            // the face dialog.
            if (SelectedAbonadoGeneral?.AbonadoGeneral == null) return;
            PrintCard(SelectedAbonadoGeneral);
        }

        /// <summary>
        /// Prints exactly the rows currently shown, in their current order. The subtitle names each
        /// active filter; for example, search "ana" with the Activos estado gives "Búsqueda: 'ana',
        /// Estado: Activos". With no filters, an empty string is passed.
        /// </summary>
        private async void PrintCurrentList()
        {
            if (!AbonadosGeneralesFiltered.Any())
            {
                MessageBox.Show("No hay abonos generales para imprimir en la vista actual.",
                    "Lista Vacía", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Incluir información de filtros activos en el subtítulo
            var filtros = new List<string>();
            if (!string.IsNullOrWhiteSpace(SearchText)) filtros.Add($"Búsqueda: '{SearchText}'");
            if (SelectedGestorFilter?.Id > 0) filtros.Add($"Gestor: {SelectedGestorFilter.Nombre}");
            if (SelectedTipoAbonoFilter?.Id > 0) filtros.Add($"Tipo: {SelectedTipoAbonoFilter.Nombre}");
            if (SelectedEstadoFilter?.Value != null) filtros.Add($"Estado: {SelectedEstadoFilter.Texto}");
            if (SelectedImpresoFilter?.Value != null) filtros.Add($"Impreso: {SelectedImpresoFilter.Texto}");

            string subtitulo = null;
            if (filtros.Any()) subtitulo = string.Join(", ", filtros);
            await _listPrintService.ImprimirListadoAbonadosGeneralesAsync(AbonadosGeneralesFiltered, subtitulo ?? "");
        }

        /// <summary>
        /// The flow is: face dialog, default template, print options from the saved configuration,
        /// print call, and optionally marking the row as printed. Copias is fixed at 1. Orientation
        /// falls back to "Vertical" when none is configured.
        /// </summary>
        private async void PrintCard(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            if (abonadoVm?.AbonadoGeneral == null) return;

            // Mostrar diálogo de selección de cara
            var caraDialog = new SeleccionCaraImpresionWindow() { Owner = Application.Current.MainWindow };
            // ShowDialog returns bool?, so comparing against true treats both cancel and null as
            // abort. A null ImprimirAnverso also aborts.
            if (caraDialog.ShowDialog() != true || caraDialog.ImprimirAnverso == null) return;
            bool imprimirAnverso = caraDialog.ImprimirAnverso.Value;


            var templateService = new TemplateService();
            var plantilla = await PlantillaPredeterminadaAsync(templateService);
            if (plantilla == null)
            {
                MessageBox.Show("No hay plantilla predeterminada configurada.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            var printService = new CardPrintService(templateService, _configuracionService);
            var configuracion = _configuracionService.GetConfiguracion();

            var opcionesImpresion = new ConfiguracionImpresionEspecifica
            {
                NombreImpresora = configuracion.OpcionesImpresion.ImpresoraPredeterminada,
                TamañoPapel = configuracion.OpcionesImpresion.TamañoPapelTarjetas,
                ImpresionColor = configuracion.OpcionesImpresion.ImpresionColorTarjetas,
                Calidad = configuracion.OpcionesImpresion.CalidadTarjetas,
                Copias = 1,
                MostrarDialogoImpresion = configuracion.OpcionesImpresion.MostrarVistaPreviaTarjetas,
                GuardarCopia = configuracion.OpcionesImpresion.GuardarCopiaDigitalTarjetas,
                RutaCopia = configuracion.OpcionesImpresion.RutaCopiasDigitalesTarjetas,
                OrientacionTarjetas = configuracion.OpcionesImpresion.OrientacionTarjetas ?? "Vertical"
            };

            var resultado = await printService.ImprimirTarjetaGeneralAsync(abonadoVm.AbonadoGeneral, plantilla, opcionesImpresion, imprimirAnverso);

            if (resultado.Exitoso)
            {
                // The row is marked as printed only when the configuration asks for it, and only
                // if it still exists in the database. The in-memory copy is changed after the
                // save.
                if (configuracion.OpcionesImpresion.MarcarComoImpresoAutomaticamente)
                {
                    using (var context = new ClubDbContext())
                    {
                        var abonado = await context.Set<AbonadoGeneral>().FindAsync(abonadoVm.AbonadoGeneral.Id);
                        if (abonado != null)
                        {
                            abonado.Impreso = true;
                            await context.SaveChangesAsync();
                            abonadoVm.AbonadoGeneral.Impreso = true;
                            abonadoVm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                        }
                    }
                }
                MessageBox.Show($"Tarjeta impresa.\nAbonado: {abonadoVm.AbonadoGeneral.Nombre}", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MessageBox.Show("Error al imprimir tarjeta.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The face dialog is shown before the selection is checked, so with no ticked rows the
        /// user answers it and then nothing happens. The command's CanExecute normally prevents
        /// that case.
        /// </summary>
        private async void PrintSelectedCards()
        {
            // Mostrar diálogo de selección de cara
            var caraDialog = new SeleccionCaraImpresionWindow() { Owner = Application.Current.MainWindow };
            if (caraDialog.ShowDialog() != true || caraDialog.ImprimirAnverso == null) return;
            bool imprimirAnverso = caraDialog.ImprimirAnverso.Value;

            var selected = AbonadosGeneralesFiltered.Where(a => a.IsSelected).ToList();
            if (!selected.Any()) return;

            var templateService = new TemplateService();
            var plantilla = await PlantillaPredeterminadaAsync(templateService);
            if (plantilla == null)
            {
                MessageBox.Show("No hay plantilla predeterminada.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var configuracion = _configuracionService.GetConfiguracion();
            var printService = new CardPrintService(templateService, _configuracionService);
            var opcionesImpresion = new ConfiguracionImpresionEspecifica
            {
                NombreImpresora = configuracion.OpcionesImpresion.ImpresoraPredeterminada,
                TamañoPapel = configuracion.OpcionesImpresion.TamañoPapelTarjetas,
                ImpresionColor = configuracion.OpcionesImpresion.ImpresionColorTarjetas,
                Calidad = configuracion.OpcionesImpresion.CalidadTarjetas,
                Copias = 1,
                MostrarDialogoImpresion = configuracion.OpcionesImpresion.MostrarVistaPreviaTarjetas,
                GuardarCopia = configuracion.OpcionesImpresion.GuardarCopiaDigitalTarjetas,
                RutaCopia = configuracion.OpcionesImpresion.RutaCopiasDigitalesTarjetas,
                OrientacionTarjetas = configuracion.OpcionesImpresion.OrientacionTarjetas ?? "Vertical"
            };

            // The entities are handed over in the order of the visible, ticked rows.
            var abonados = selected.Select(v => v.AbonadoGeneral).ToList();
            var resultado = await printService.ImprimirTarjetasGeneralesAsync(abonados, plantilla, opcionesImpresion, imprimirAnverso);

            if (resultado.Exitoso)
            {
                if (configuracion.OpcionesImpresion.MarcarComoImpresoAutomaticamente)
                {
                    using (var context = new ClubDbContext())
                    {
                        // Unlike MarkSelectedAsPrinted, the in-memory flag is set only for rows
                        // still found in the database.
                        foreach (var vm in selected)
                        {
                            var abonado = await context.Set<AbonadoGeneral>().FindAsync(vm.AbonadoGeneral.Id);
                            if (abonado != null)
                            {
                                abonado.Impreso = true;
                                vm.AbonadoGeneral.Impreso = true;
                                vm.NotifyPropertyChanged(nameof(AbonadoGeneralSelectableViewModel.AbonadoGeneral));
                            }
                        }
                        await context.SaveChangesAsync();
                    }
                }
                MessageBox.Show($"{selected.Count} tarjetas impresas.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
                // The reload rebuilds every row, so all ticks are cleared after a batch print.
                LoadDataAsync();
            }
            else
            {
                MessageBox.Show("Error durante la impresión de tarjetas.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The default card template. With none stored, a basic PVC template is saved as the
        /// default (its elements on the front) and used.
        /// </summary>
        private static async Task<PlantillaTarjeta?> PlantillaPredeterminadaAsync(TemplateService templateService)
        {
            var plantilla = await templateService.GetPlantillaPredeterminadaAsync();
            if (plantilla != null) return plantilla;
            // Copies the basic elements into ElementosAnverso so the generated template prints
            // them on the front face.
            plantilla = PvcCardExtensions.CreatePvcTemplateWithBasicElements();
            plantilla.ElementosAnverso = plantilla.Elementos;
            plantilla.EsPredeterminada = true;
            // If saving the generated template fails, null is returned; both callers then report
            // that there is no default template.
            return await templateService.GuardarPlantillaAsync(plantilla) ? plantilla : null;
        }

        /// <summary>
        /// The checks run in this order: barcode warning, permission check, confirmation, then the
        /// writer window. A missing barcode can be accepted, and it is shown as "-" in the
        /// confirmation.
        /// </summary>
        private void WriteNfc(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            if (abonadoVm?.AbonadoGeneral == null) return;

            if (string.IsNullOrWhiteSpace(abonadoVm.AbonadoGeneral.CodigoBarras))
            {
                var result = MessageBox.Show($"El abonado {abonadoVm.AbonadoGeneral.NumeroSocio} no tiene Código de Barras.\n¿Continuar?",
                    "Aviso", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (result != MessageBoxResult.Yes) return;
            }

            if (!CanEdit)
            {
                MessageBox.Show("Sin permisos para NFC.", "Permisos", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            var confirmResult = MessageBox.Show(
                $"Escritura NFC\n\nSocio: {abonadoVm.AbonadoGeneral.NumeroSocio}\n" +
                $"Nombre: {abonadoVm.AbonadoGeneral.Nombre}\nCódigo: {abonadoVm.AbonadoGeneral.CodigoBarras ?? "-"}\n\n¿Continuar?",
                "Confirmar", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (confirmResult != MessageBoxResult.Yes) return;

            var writer = new NfcWriterWindow(abonadoVm.AbonadoGeneral) { Owner = Application.Current.MainWindow };
            if (writer.ShowDialog() == true)
            {
                // LogAction returns a Task that is not awaited here, so the success message does
                // not wait for the log write.
                LogAction($"Escrita NFC {abonadoVm.AbonadoGeneral.NumeroSocio}");
                MessageBox.Show("NFC programada correctamente.", "Éxito", MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        // ==================== HISTORIAL, GESTOR Y TIPO ====================
        private void ShowAccessHistory(AbonadoGeneralSelectableViewModel abonadoVm)
        {
            if (abonadoVm?.AbonadoGeneral == null) return;
            // Passes the row's Id and the season Id, and blocks until the history window closes.
            new HistorialAccesosAbonadoWindow(new HistorialAccesosAbonadoViewModel(abonadoVm.AbonadoGeneral.Id, _temporada.Id, true))
                { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        /// <summary>The members of the gestor chosen in the gestor filter.</summary>
        private async void ShowGestorAbonados()
        {
            // The same condition as the command's CanExecute, which rejects both null and the Id 0
            // placeholder.
            if (!(SelectedGestorFilter?.Id > 0)) return;
            Gestor? gestor;
            using (var context = new ClubDbContext())
            {
                // The filtered Include loads the gestor's Abonados already sorted by NumeroSocio.
                // The context is disposed before the window opens, so the window receives the
                // fully loaded graph.
                gestor = await context.Set<Gestor>().Include(g => g.Abonados.OrderBy(a => a.NumeroSocio))
                    .FirstOrDefaultAsync(g => g.Id == SelectedGestorFilter.Id);
            }
            if (gestor == null) return;
            new AbonadosGestorWindow(new AbonadosGestorViewModel(gestor)) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        /// <summary>The figures of the pass type chosen in the type filter, over the season's members.</summary>
        private async void ShowTipoAbonoStats()
        {
            var tipo = SelectedTipoAbonoFilter;
            // The filter is copied into a local before the await, so a filter change during the
            // query does not alter which tipo is shown.
            if (!(tipo?.Id > 0)) return;
            List<Abonado> abonados;
            using (var context = new ClubDbContext())
            {
                // Loads every Abonado of the season, with its Gestor and sorted by NumeroSocio.
                // The query has no tipo condition; the whole list goes to the stats view model
                // together with the tipo.
                abonados = await context.Set<Abonado>().Include(a => a.Gestor)
                    .Where(a => a.TemporadaId == _temporada.Id).OrderBy(a => a.NumeroSocio).ToListAsync();
            }
            new TipoAbonoStatsWindow(new TipoAbonoStatsViewModel(tipo, abonados)) { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        // ==================== MÉTODOS AUXILIARES ====================
        private void UpdateSubTitle()
        {
            var total = AbonadosGeneralesFiltered.Count;
            var activos = AbonadosGeneralesFiltered.Count(a => a.AbonadoGeneral.Estado == EstadoAbonadoGeneral.Activo);
            var impresos = AbonadosGeneralesFiltered.Count(a => a.AbonadoGeneral.Impreso);
            var selected = SelectedCount;

            if (selected > 0)
            {
                SubTitle = $"{total} abonos generales ({activos} activos, {impresos} impresos) - {selected} seleccionados";
            }
            else
            {
                SubTitle = $"{total} abonos generales ({activos} activos, {impresos} impresos)";
            }
        }

        /// <summary>
        /// Missing permissions count as no edit rights. The value is read only at construction, so
        /// later permission changes in the session do not reach this view model.
        /// </summary>
        private void UpdateCanEdit()
        {
            var perms = UserSession.Instance.CurrentPermissions;
            CanEdit = perms?.CanEditAbonados ?? false;
        }

        /// <summary>
        /// Writes a HistorialAccion row directly with a UTC timestamp and the same module name used
        /// with HistorialService. When no user is logged in, UsuarioId falls back to 1.
        /// </summary>
        private async Task LogAction(string action)
        {
            using (var context = new ClubDbContext())
            {
                var log = new HistorialAccion
                {
                    UsuarioId = UserSession.Instance.CurrentUser?.Id ?? 1,
                    Accion = action,
                    TipoAccion = "AbonadosGenerales",
                    FechaHora = DateTime.UtcNow
                };
                context.HistorialAcciones.Add(log);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Resets each filter to its first entry, the 'all' option. Each assignment that changes a
        /// value re-filters, so this can filter up to five times. If the filter lists are not
        /// loaded yet, FirstOrDefault yields null, which ApplyFilters also treats as no filter.
        /// </summary>
        private void ClearFilters()
        {
            SearchText = "";
            SelectedGestorFilter = _gestoresFilter.FirstOrDefault();
            SelectedTipoAbonoFilter = _tiposAbonoFilter.FirstOrDefault();
            SelectedEstadoFilter = _estadosFilter.FirstOrDefault();
            SelectedImpresoFilter = _impresosFilter.FirstOrDefault();
        }

        }
}
