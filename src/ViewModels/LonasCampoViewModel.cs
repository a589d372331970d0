/*
 * Backs the field-banner screen for one Temporada. LoadData reads that season's LonaCampo rows
 * with their sponsor links and wraps each one in LonaCampoExtendida inside _lonas. ApplyFilters
 * then copies the matching subset into LonasFiltered, and the grid, the CSV export and the
 * printout all use that subset. The search text and the three combo selections each re-run
 * ApplyFilters from their setters, and UpdateSubTitle recomputes counts and monthly income from
 * the filtered rows. Create, edit, delete and sponsor actions open dialogs or write to the
 * database, then rebuild everything through LoadData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    public class LonasCampoViewModel : BaseViewModel
    {
        // Servicio de impresión de listados
        private readonly IListPrintServiceV2? _listPrintService;

        // Datos originales
        private ObservableCollection<LonaCampoExtendida> _lonas;
        /// <summary>
        /// _lonas holds every banner of the season, and _lonasFiltered is the visible subset; the
        /// subset is refilled in place rather than replaced, so bindings keep the same collection.
        /// </summary>
        private ObservableCollection<LonaCampoExtendida> _lonasFiltered;

        // Colecciones de filtros
        private ObservableCollection<FilterItem> _ubicacionesFilter;
        private ObservableCollection<FilterItem> _estadosLonaFilter;
        private ObservableCollection<FilterItem> _estadosPagoFilter;

        // Propiedades de filtros
        private FilterItem? _selectedUbicacionFilter;
        /// <summary>
        /// A selected FilterItem whose Value is null means no filtering on that criterion; the
        /// first item of each list is built that way.
        /// </summary>
        private FilterItem? _selectedEstadoFilter;
        private FilterItem? _selectedPagoFilter;
        private string _searchText = "";
        private string _subTitle = "";

        // Datos para edición
        private readonly Temporada _temporada;
        private LonaCampoExtendida? _selectedLona;
        /// <summary>
        /// Read from the current user's permissions; it gates the new, edit and delete commands but
        /// not sponsor assignment or photo viewing.
        /// </summary>
        private bool _canEdit;

        public LonasCampoViewModel(Temporada temporada)
        {
            _temporada = temporada;

            // Assigned only here from concrete dependencies, so the field is set for the object's
            // whole lifetime.
            _listPrintService = new ListPrintServiceV2(new ConfiguracionService(), new ListPrintConfigService());

            _lonas = new ObservableCollection<LonaCampoExtendida>();
            _lonasFiltered = new ObservableCollection<LonaCampoExtendida>();
            _ubicacionesFilter = new ObservableCollection<FilterItem>();
            _estadosLonaFilter = new ObservableCollection<FilterItem>();
            _estadosPagoFilter = new ObservableCollection<FilterItem>();

            // Order matters: setting the default selections in InitializeFilters already runs
            // ApplyFilters on an empty _lonas, and LoadData returns at its first await, so
            // UpdateCanEdit runs before the rows arrive.
            InitializeCommands();
            InitializeFilters();
            LoadData();
            UpdateCanEdit();
        }

        #region Properties

        // Lonas filtradas para mostrar en la UI
        public ObservableCollection<LonaCampoExtendida> LonasFiltered
        {
            get => _lonasFiltered;
            set => SetProperty(ref _lonasFiltered, value);
        }

        public LonaCampoExtendida? SelectedLona
        {
            get => _selectedLona;
            set => SetProperty(ref _selectedLona, value);
        }

        public string SearchText
        {
            get => _searchText;
            // Every change re-filters the in-memory list without querying the database.
            set { SetProperty(ref _searchText, value); ApplyFilters(); }
        }

        public string SubTitle
        {
            get => _subTitle;
            set => SetProperty(ref _subTitle, value);
        }

        public bool CanEdit
        {
            get => _canEdit;
            set => SetProperty(ref _canEdit, value);
        }

        // Colecciones para los ComboBox de filtros
        public ObservableCollection<FilterItem> UbicacionesFilter
        {
            get => _ubicacionesFilter;
            set => SetProperty(ref _ubicacionesFilter, value);
        }

        public ObservableCollection<FilterItem> EstadosLonaFilter
        {
            get => _estadosLonaFilter;
            set => SetProperty(ref _estadosLonaFilter, value);
        }

        public ObservableCollection<FilterItem> EstadosPagoFilter
        {
            get => _estadosPagoFilter;
            set => SetProperty(ref _estadosPagoFilter, value);
        }

        // Items seleccionados en los ComboBox
        public FilterItem? SelectedUbicacionFilter
        {
            get => _selectedUbicacionFilter;
            set
            {
                SetProperty(ref _selectedUbicacionFilter, value);
                ApplyFilters();
            }
        }

        public FilterItem? SelectedEstadoFilter
        {
            get => _selectedEstadoFilter;
            set
            {
                SetProperty(ref _selectedEstadoFilter, value);
                ApplyFilters();
            }
        }

        public FilterItem? SelectedPagoFilter
        {
            get => _selectedPagoFilter;
            set
            {
                SetProperty(ref _selectedPagoFilter, value);
                ApplyFilters();
            }
        }

        #endregion

        #region Commands

        public ICommand NewLonaCommand { get; private set; } = null!;
        public ICommand EditLonaCommand { get; private set; } = null!;
        public ICommand DeleteLonaCommand { get; private set; } = null!;
        public ICommand AsignarPatrocinadorCommand { get; private set; } = null!;
        public ICommand VerFotoCommand { get; private set; } = null!;
        public ICommand ClearFiltersCommand { get; private set; } = null!;
        public ICommand ExportCommand { get; private set; } = null!;
        public ICommand PrintListCommand { get; private set; } = null!;

        private void InitializeCommands()
        {
            // Edit and delete need both CanEdit and a non-null command parameter; sponsor
            // assignment needs only a banner, and photo viewing also requires TieneFoto.
            NewLonaCommand = new RelayCommand(NewLona, () => CanEdit);
            EditLonaCommand = new RelayCommand<LonaCampoExtendida>(EditLona, (l) => CanEdit && l != null);
            DeleteLonaCommand = new RelayCommand<LonaCampoExtendida>(DeleteLona, (l) => CanEdit && l != null);
            AsignarPatrocinadorCommand = new RelayCommand<LonaCampoExtendida>(AsignarPatrocinador, (l) => l != null);
            VerFotoCommand = new RelayCommand<LonaCampoExtendida>(VerFoto, (l) => l != null && l.TieneFoto);
            ClearFiltersCommand = new RelayCommand(ClearFilters);
            ExportCommand = new RelayCommand(ExportData);
            PrintListCommand = new RelayCommand(PrintCurrentList);
        }

        private void NewLona()
        {
            try
            {
                using var context = new ClubDbContext();
                // Passes null instead of an existing LonaCampo; only a true dialog result triggers
                // a reload, so cancelling leaves the list untouched.
                var window = new EditarLonaWindow(_temporada, null);

                var result = window.ShowDialog();
                if (result == true)
                {
                    LoadData(); // Recargar datos
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al crear lona: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void EditLona(LonaCampoExtendida? lona)
        {
            // Wrappers without an underlying LonaCampo are ignored silently.
            if (lona?.LonaCampo == null)
                return;

            try
            {
                using var context = new ClubDbContext();
                // The dialog receives the LonaCampo instance the list already holds; after a true
                // result the list is rebuilt from the database.
                var window = new EditarLonaWindow(_temporada, lona.LonaCampo);

                var result = window.ShowDialog();
                if (result == true)
                {
                    LoadData(); // Recargar datos
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al editar lona: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// async void: a failure of the sponsor check is shown and ends the delete.
        /// </summary>
        private async void DeleteLona(LonaCampoExtendida? lona)
        {
            if (lona?.LonaCampo == null)
                return;

            // One context spans both awaits, so the sponsor check and the removal run against the
            // same instance, which is disposed when the method ends.
            using var context = new ClubDbContext();

            // Verificar si tiene patrocinadores asignados
            bool tienePatrocinadores;
            try
            {
                // Only active sponsor links block deletion; a banner whose links are all inactive
                // can be removed.
                tienePatrocinadores = await context.LonasPatrocinador
                    .AnyAsync(lp => lp.LonaCampoId == lona.Id && lp.Activa);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al eliminar lona: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                return;
            }

            if (tienePatrocinadores)
            {
                System.Windows.MessageBox.Show($"No se puede eliminar la lona '{lona.Nombre}' porque tiene patrocinadores asignados.\n\nPrimero retire las asignaciones.",
                               "No se puede eliminar", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // Confirmation is asked only after the sponsor check passes, and any answer other than
            // Yes ends the method with nothing changed.
            var result = System.Windows.MessageBox.Show($"¿Está seguro de eliminar la lona '{lona.Nombre}'?\n\nEsta acción no se puede deshacer.",
                                        "Confirmar Eliminación",
                                        System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);

            if (result == System.Windows.MessageBoxResult.Yes)
            {
                try
                {
                    // Remove attaches the entity loaded by an earlier context to this one and
                    // marks it deleted; SaveChangesAsync then issues the delete.
                    context.LonasCampo.Remove(lona.LonaCampo);
                    await context.SaveChangesAsync();

                    // The history entry is written only after the delete has been saved.
                    await HistorialService.LogAsync($"Eliminada lona: {lona.Nombre}", "Lonas", "LonaCampo", lona.LonaCampo.Id);

                    // LoadData is async void, so the success message below can appear before the
                    // list has finished refreshing.
                    LoadData(); // Recargar datos

                    System.Windows.MessageBox.Show("Lona eliminada correctamente.", "Éxito",
                                   System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show($"Error al eliminar lona: {ex.Message}", "Error",
                                   System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        private void AsignarPatrocinador(LonaCampoExtendida? lona)
        {
            if (lona == null)
                return;

            try
            {
                // The dialog result is ignored: the list reloads after every close, whatever the
                // outcome.
                var window = new AsignarPatrocinadorWindow(lona.LonaCampo!);
                window.ShowDialog();
                LoadData(); // Recargar para ver cambios
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al abrir gestión de patrocinadores: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void VerFoto(LonaCampoExtendida? lona)
        {
            if (lona == null || !lona.TieneFoto)
                return;

            try
            {
                // The path is checked on disk first; UseShellExecute hands it to the shell, so the
                // program registered for the file type opens it.
                if (File.Exists(lona.LonaCampo!.RutaFoto!))
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = lona.LonaCampo.RutaFoto!,
                        UseShellExecute = true
                    });
                }
                else
                {
                    System.Windows.MessageBox.Show("La imagen no se encuentra en la ruta especificada.", "Archivo no encontrado",
                                   System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al abrir la imagen: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void ClearFilters()
        {
            SearchText = "";
            // Each assignment re-runs ApplyFilters through its setter, so clearing performs four
            // filter passes; FirstOrDefault picks the null-valued "all" entry built in
            // InitializeFilters.
            SelectedUbicacionFilter = UbicacionesFilter.FirstOrDefault();
            SelectedEstadoFilter = EstadosLonaFilter.FirstOrDefault();
            SelectedPagoFilter = EstadosPagoFilter.FirstOrDefault();
        }

        private void ExportData()
        {
            try
            {
                // The suggested name stamps the current UTC time as yyyyMMdd_HHmm; choosing
                // another extension with the second filter is allowed.
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "Archivo CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*",
                    DefaultExt = "csv",
                    FileName = $"LonasCampo_{DateTime.UtcNow:yyyyMMdd_HHmm}.csv"
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    // Only the filtered rows are written, so the file matches what the grid
                    // currently shows.
                    ExportarCsv(saveFileDialog.FileName);
                    System.Windows.MessageBox.Show("Lonas exportadas correctamente.", "Exportación Completa",
                                   System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al exportar: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes the filtered list, one row per banner, separated by ';' with invariant numbers,
        /// as the budget export does.
        /// </summary>
        private void ExportarCsv(string filePath)
        {
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var csvContent = new System.Text.StringBuilder();
            csvContent.AppendLine("Nombre;Ubicacion;Ancho;Alto;PrecioPorMes;Patrocinador;Estado;Pago;Activa;Contacto;Email;Telefono");
            foreach (var l in LonasFiltered)
            {
                // Only PrecioPorMes gets a fixed two decimals; for example a price of 30 becomes
                // 30.00 while an Ancho of 2.5 stays 2.5, with '.' as decimal separator under the
                // invariant culture.
                csvContent.AppendLine(string.Format(culture, "{0};{1};{2};{3};{4:F2};{5};{6};{7};{8};{9};{10};{11}",
                    l.Nombre, l.UbicacionTexto, l.LonaCampo.Ancho, l.LonaCampo.Alto, l.PrecioPorMes, l.PatrocinadorActual,
                    l.EstadoTexto, l.PagoTexto, l.ActivoTexto, l.PersonaContacto, l.Email, l.Telefono));
            }
            // Encoding.UTF8 writes a byte-order mark at the start, and an existing file at the
            // path is overwritten.
            System.IO.File.WriteAllText(filePath, csvContent.ToString(), System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// async void: every failure, including those from the print service, is caught and shown
        /// here; an empty filtered list stops before the service is called.
        /// </summary>
        private async void PrintCurrentList()
        {
            try
            {
                // Verificar que hay lonas para imprimir
                if (!LonasFiltered.Any())
                {
                    System.Windows.MessageBox.Show("No hay lonas para imprimir en la vista actual.",
                                   "Lista Vacía", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                    return;
                }

                // Generar descripción de filtros aplicados
                var filtrosAplicados = new List<string>();

                // Builds a readable summary of the active criteria for the printout, counting only
                // selections with a non-null Value; for example, search "red" plus the Pendiente
                // payment item gives "Búsqueda: 'red', Pago: Pendiente".
                if (!string.IsNullOrWhiteSpace(SearchText))
                    filtrosAplicados.Add($"Búsqueda: '{SearchText}'");

                if (SelectedUbicacionFilter?.Value != null)
                    filtrosAplicados.Add($"Ubicación: {SelectedUbicacionFilter.Display}");

                if (SelectedEstadoFilter?.Value != null)
                    filtrosAplicados.Add($"Estado: {SelectedEstadoFilter.Display}");

                if (SelectedPagoFilter?.Value != null)
                    filtrosAplicados.Add($"Pago: {SelectedPagoFilter.Display}");

                string filtrosDescripcion = filtrosAplicados.Any()
                    ? string.Join(", ", filtrosAplicados)
                    : "Sin filtros";

                // Llamar al servicio de impresión V2
                var success = await _listPrintService!.ImprimirListadoLonasCampoAsync(LonasFiltered, filtrosDescripcion);

                if (success)
                {
                    // Registrar en historial
                    await HistorialService.LogAsync($"Impreso listado de lonas de campo - {LonasFiltered.Count} elementos", "Impresion");
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al preparar impresión: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Each list begins with a null-valued "all" item followed by one item per enum value,
        /// shown by its enum name; the payment list uses true and false instead, matching the casts
        /// in ApplyFilters.
        /// </summary>
        private void InitializeFilters()
        {
            // Inicializar ubicaciones
            UbicacionesFilter.Clear();
            UbicacionesFilter.Add(new FilterItem { Value = null, Display = "Todas las ubicaciones" });
            foreach (UbicacionLona ubicacion in Enum.GetValues<UbicacionLona>())
            {
                UbicacionesFilter.Add(new FilterItem { Value = ubicacion, Display = ubicacion.ToString() });
            }
            // Each of these three selections fires ApplyFilters through its setter.
            SelectedUbicacionFilter = UbicacionesFilter.First();

            // Inicializar estados de lona
            EstadosLonaFilter.Clear();
            EstadosLonaFilter.Add(new FilterItem { Value = null, Display = "Todos los estados" });
            foreach (EstadoLona estado in Enum.GetValues<EstadoLona>())
            {
                EstadosLonaFilter.Add(new FilterItem { Value = estado, Display = estado.ToString() });
            }
            SelectedEstadoFilter = EstadosLonaFilter.First();

            // Inicializar estados de pago
            EstadosPagoFilter.Clear();
            EstadosPagoFilter.Add(new FilterItem { Value = null, Display = "Todos los pagos" });
            EstadosPagoFilter.Add(new FilterItem { Value = true, Display = "Pagado" });
            EstadosPagoFilter.Add(new FilterItem { Value = false, Display = "Pendiente" });
            SelectedPagoFilter = EstadosPagoFilter.First();
        }

        #endregion

        #region Data Loading and Filtering

        /// <summary>
        /// async void: callers cannot await it, so their following code runs before the reload
        /// completes. Only the chosen season's banners are read, ordered by Nombre, with every
        /// sponsor link and its Patrocinador included.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                using var context = new ClubDbContext();

                var lonas = await context.LonasCampo
                    .Include(l => l.LonasPatrocinador)
                        .ThenInclude(lp => lp.Patrocinador)
                    .Where(l => l.TemporadaId == _temporada.Id)
                    .OrderBy(l => l.Nombre)
                    .ToListAsync();

                // _lonas is cleared only after the query succeeds, so a failed load keeps the
                // previous rows and shows an error.
                _lonas.Clear();

                // Convertir cada LonaCampo a LonaCampoExtendida
                foreach (var lona in lonas)
                {
                    var extendida = new LonaCampoExtendida(lona);
                    _lonas.Add(extendida);
                }

                // ApplyFilters already calls UpdateSubTitle, so the subtitle is computed twice per
                // load.
                ApplyFilters();
                UpdateSubTitle();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al cargar lonas: {ex.Message}", "Error",
                               System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void ApplyFilters()
        {
            try
            {
                // Criteria combine with AND, each narrowing a deferred query; nothing is evaluated
                // until the copy loop below.
                var filteredLonas = _lonas.AsEnumerable();

                // Filtrar por texto con verificaciones null-safe
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    // Both sides are lowercased with the current culture for a case-insensitive
                    // match; a null PersonaContacto counts as no match instead of throwing.
                    var searchLower = SearchText.ToLower();
                    filteredLonas = filteredLonas.Where(l =>
                        l.Nombre.ToLower().Contains(searchLower) ||
                        l.UbicacionTexto.ToLower().Contains(searchLower) ||
                        (l.PersonaContacto?.ToLower().Contains(searchLower) ?? false));
                }

                // Filtrar por ubicación
                if (SelectedUbicacionFilter?.Value != null)
                {
                    // Value holds a boxed enum or bool, so each cast matches the item type created
                    // in InitializeFilters.
                    var ubicacionFilter = (UbicacionLona)SelectedUbicacionFilter.Value;
                    filteredLonas = filteredLonas.Where(l => l.LonaCampo.Ubicacion == ubicacionFilter);
                }

                // Filtrar por estado
                if (SelectedEstadoFilter?.Value != null)
                {
                    var estadoFilter = (EstadoLona)SelectedEstadoFilter.Value;
                    filteredLonas = filteredLonas.Where(l => l.LonaCampo.Estado == estadoFilter);
                }

                // Filtrar por pago
                if (SelectedPagoFilter?.Value != null)
                {
                    var pagoFilter = (bool)SelectedPagoFilter.Value;
                    filteredLonas = filteredLonas.Where(l => l.LonaCampo.EstaPagado == pagoFilter);
                }

                // The bound collection is cleared and refilled item by item, raising one change
                // notification per item instead of being swapped for a new instance.
                LonasFiltered.Clear();
                foreach (var lona in filteredLonas)
                    LonasFiltered.Add(lona);

                UpdateSubTitle();
            }
            catch (Exception)
            {
            }
        }

        private void UpdateSubTitle()
        {
            // Counts come from the filtered rows, so the subtitle follows the active filters; a
            // banner in any state other than Disponible or Ocupada counts only toward the total.
            var total = LonasFiltered.Count;
            var disponibles = LonasFiltered.Count(l => l.LonaCampo.Estado == EstadoLona.Disponible);
            var ocupadas = LonasFiltered.Count(l => l.LonaCampo.Estado == EstadoLona.Ocupada);
            // Adds PrecioPorMes of occupied rows only. For example, two occupied banners at 100
            // and 150 give 250 a month, shown with the current culture's currency format.
            var ingresosTotales = LonasFiltered.Where(l => l.LonaCampo.Estado == EstadoLona.Ocupada).Sum(l => l.PrecioPorMes);

            // For example, five rows with two available and three occupied give "5 lonas (2
            // disponibles, 3 ocupadas)" followed by the income in currency format.
            SubTitle = $"{total} lonas ({disponibles} disponibles, {ocupadas} ocupadas) - Ingresos: {ingresosTotales:C}/mes";
        }

        private void UpdateCanEdit()
        {
            var permissions = UserSession.Instance.CurrentPermissions;
            // Without a session or permissions, CanEdit is false; the commands read CanEdit each
            // time their CanExecute is queried.
            CanEdit = permissions?.CanEdit ?? false;
        }

        #endregion
    }
}
