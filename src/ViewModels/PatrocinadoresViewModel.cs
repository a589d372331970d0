/*
 * Shows a season's sponsors as a searchable, filterable list, and lets the user create, edit,
 * delete, export to CSV and print them. LoadData reads the season's sponsors into the full list
 * _patrocinadores. ApplyFilters then copies the matching ones into PatrocinadoresFiltered, the
 * collection the view binds, and refreshes SubTitle from it. Any change to the search text or to
 * either filter selection re-runs ApplyFilters, and each successful create, edit or delete calls
 * LoadData again. Export, print and the subtitle all work on the filtered list, not on the full
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.EntityFrameworkCore;
using MaterialDesignThemes.Wpf;
using ClubManager.Models;
using ClubManager.Data;
using ClubManager.Commands;
using ClubManager.Views;
using ClubManager.Services;
using System.Collections.ObjectModel;

namespace ClubManager.ViewModels
{
    public class PatrocinadoresViewModel : BaseViewModel
    {
        private readonly IListPrintServiceV2 _listPrintService;
        /// <summary>
        /// Every sponsor of the season as read by LoadData. ApplyFilters only reads it and never
        /// changes it.
        /// </summary>
        private ObservableCollection<PatrocinadorExtendido> _patrocinadores;
        /// <summary>
        /// The filtered view. ApplyFilters refills this same instance with Clear and Add instead of
        /// replacing it, so bindings to it stay attached.
        /// </summary>
        private ObservableCollection<PatrocinadorExtendido> _patrocinadoresFiltered;
        private readonly Temporada _temporada;
        private PatrocinadorExtendido _selectedPatrocinador;
        private string _searchText = "";
        private string _subTitle = "";
        private bool _canEdit;

        // Opciones para los filtros
        private ObservableCollection<FilterItem> _tiposPatrocinadorFilter;
        private ObservableCollection<FilterItem> _estadosPagoFilter;

        public PatrocinadoresViewModel(Temporada temporada)
        {
            _temporada = temporada;
            _listPrintService = new ListPrintServiceV2(new ConfiguracionService(), new ListPrintConfigService());
            // These must exist before InitializeFilters runs, because it adds to the filter lists
            // and, through ApplyFilters, clears the filtered list.
            _patrocinadores = new ObservableCollection<PatrocinadorExtendido>();
            _patrocinadoresFiltered = new ObservableCollection<PatrocinadorExtendido>();
            _tiposPatrocinadorFilter = new ObservableCollection<FilterItem>();
            _estadosPagoFilter = new ObservableCollection<FilterItem>();
            
            InitializeCommands();
            // Selecting the default filters here already runs ApplyFilters while _patrocinadores
            // is still empty, so the view starts with no rows.
            InitializeFilters();
            // LoadData is async void and returns at its first await, so UpdateCanEdit runs before
            // the sponsors are in the list.
            LoadData();
            UpdateCanEdit();
        }

        // Propiedades para binding
        public ObservableCollection<PatrocinadorExtendido> PatrocinadoresFiltered
        {
            get => _patrocinadoresFiltered;
            set => SetProperty(ref _patrocinadoresFiltered, value);
        }

        public PatrocinadorExtendido? SelectedPatrocinador
        {
            get => _selectedPatrocinador;
            set => SetProperty(ref _selectedPatrocinador, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Each new value refilters the full in-memory list; no database query is made.
                SetProperty(ref _searchText, value);
                ApplyFilters();
            }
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

        // Filtros
        public ObservableCollection<FilterItem> TiposPatrocinadorFilter
        {
            get => _tiposPatrocinadorFilter;
            set => SetProperty(ref _tiposPatrocinadorFilter, value);
        }

        public ObservableCollection<FilterItem> EstadosPagoFilter
        {
            get => _estadosPagoFilter;
            set => SetProperty(ref _estadosPagoFilter, value);
        }

        private FilterItem? _selectedTipoFilter;
        public FilterItem? SelectedTipoFilter
        {
            get => _selectedTipoFilter;
            set
            {
                SetProperty(ref _selectedTipoFilter, value);
                ApplyFilters();
            }
        }

        private FilterItem? _selectedPagoFilter;
        public FilterItem? SelectedPagoFilter
        {
            get => _selectedPagoFilter;
            set
            {
                SetProperty(ref _selectedPagoFilter, value);
                ApplyFilters();
            }
        }

        // Comandos
        public ICommand NewPatrocinadorCommand { get; private set; }
        public ICommand EditPatrocinadorCommand { get; private set; }
        public ICommand DeletePatrocinadorCommand { get; private set; }
        public ICommand ViewLonasCommand { get; private set; }
        public ICommand ViewCartelesCommand { get; private set; }
        public ICommand ClearFiltersCommand { get; private set; }
        public ICommand ExportCommand { get; private set; }
        public ICommand PrintListCommand { get; private set; }

        /// <summary>
        /// Edit and delete need CanEdit and a non-null sponsor parameter, while ViewLonas and
        /// ViewCarteles need only the parameter. The null-forgiving p! in each execute relies on
        /// the matching CanExecute having refused null.
        /// </summary>
        private void InitializeCommands()
        {
            NewPatrocinadorCommand = new RelayCommand(
                () => NewPatrocinador(),
                () => CanEdit
            );

            EditPatrocinadorCommand = new RelayCommand<PatrocinadorExtendido>(
                p => EditPatrocinador(p!),
                p => CanEdit && p != null
            );

            DeletePatrocinadorCommand = new RelayCommand<PatrocinadorExtendido>(
                p => DeletePatrocinador(p!),
                p => CanEdit && p != null
            );

            ViewLonasCommand = new RelayCommand<PatrocinadorExtendido>(
                p => ViewLonas(p!),
                p => p != null
            );

            ViewCartelesCommand = new RelayCommand<PatrocinadorExtendido>(
                p => ViewCarteles(p!),
                p => p != null
            );

            ClearFiltersCommand = new RelayCommand(() => ClearFilters());
            ExportCommand = new RelayCommand(() => ExportData());
            PrintListCommand = new RelayCommand(() => PrintCurrentList());
        }

        /// <summary>
        /// Opens the edit window with only the season and reloads from the database only when the
        /// dialog returns true, so a cancelled dialog leaves the list as it is.
        /// </summary>
        private void NewPatrocinador()
        {
            try
            {
                var window = new EditarPatrocinadorWindow(_temporada);
                if (window.ShowDialog() == true)
                {
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al crear patrocinador: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Passes the wrapped entity to the window. As with a new sponsor, the list is reloaded
        /// from the database only after a dialog result of true.
        /// </summary>
        private void EditPatrocinador(PatrocinadorExtendido patrocinador)
        {
            if (patrocinador?.Patrocinador == null) return;

            try
            {
                var window = new EditarPatrocinadorWindow(_temporada, patrocinador.Patrocinador);
                if (window.ShowDialog() == true)
                {
                    LoadData();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al editar patrocinador: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// A sponsor with any lona or cartel assigned is refused with a warning before any
        /// confirmation is shown. Otherwise, after Yes, the entity is removed in a fresh context,
        /// the removal is logged with its id, and the list is reloaded. Because the method is async
        /// void, database and log errors are caught and shown here.
        /// </summary>
        private async void DeletePatrocinador(PatrocinadorExtendido patrocinador)
        {
            if (patrocinador?.Patrocinador == null) return;

            // Verificar si tiene lonas o carteles asignados antes de eliminar
            if (patrocinador.TotalLonas > 0 || patrocinador.TotalCarteles > 0)
            {
                MessageBox.Show(
                    $"No se puede eliminar el patrocinador '{patrocinador.Nombre}' porque tiene {patrocinador.TotalLonas} lonas y {patrocinador.TotalCarteles} carteles asignados.\n\n" +
                    "Primero elimine las asignaciones.",
                    "No se puede eliminar",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }

            var result = MessageBox.Show(
                $"¿Está seguro de eliminar el patrocinador '{patrocinador.Nombre}'?\n\n" +
                "Esta acción no se puede deshacer.",
                "Confirmar Eliminación",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    using var context = new ClubDbContext();
                    // The entity was read by the context that LoadData disposed. Remove attaches
                    // it to this new context and marks it deleted, so SaveChangesAsync deletes it
                    // by its key.
                    context.Patrocinadores.Remove(patrocinador.Patrocinador);
                    await context.SaveChangesAsync();
                    
                    // Historial
                    await HistorialService.LogAsync($"Eliminado patrocinador: {patrocinador.Nombre}", "Patrocinadores", "Patrocinador", patrocinador.Patrocinador.Id);
                    
                    // LoadData is not awaited, so the success message below can appear before the
                    // list has refreshed.
                    LoadData();
                    
                    MessageBox.Show("Patrocinador eliminado correctamente.", "Éxito", 
                                  MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error al eliminar patrocinador: {ex.Message}", "Error", 
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Reads the sponsor's lona assignments for this season, ordered by start date. The season
        /// is taken from the assigned LonaCampo, not from the assignment itself. Dates are turned
        /// into dd/MM/yyyy strings inside the projection, and the anonymous rows go to
        /// PatrocinadorListaWindow.
        /// </summary>
        private async void ViewLonas(PatrocinadorExtendido patrocinador)
        {
            if (patrocinador == null) return;

            try
            {
                using var context = new ClubDbContext();
                var lonas = await context.LonasPatrocinador
                    .Where(lp => lp.PatrocinadorId == patrocinador.Id && lp.LonaCampo!.TemporadaId == _temporada.Id)
                    .OrderBy(lp => lp.FechaInicio)
                    .Select(lp => new
                    {
                        Lona = lp.LonaCampo!.Nombre, Inicio = lp.FechaInicio.ToString("dd/MM/yyyy"), Fin = lp.FechaFin.ToString("dd/MM/yyyy"),
                        ImporteMensual = lp.MontoMensual, Pagada = lp.EstaPagado, Activa = lp.Activa
                    })
                    .ToListAsync();
                new PatrocinadorListaWindow($"Lonas de {patrocinador.Nombre}", lonas).ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar lonas: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Works like ViewLonas, but the season filter is on the assignment's own TemporadaId, and
        /// rows are ordered by the CartelPartido match date. The match label joins the local and
        /// visiting team with " - ".
        /// </summary>
        private async void ViewCarteles(PatrocinadorExtendido patrocinador)
        {
            if (patrocinador == null) return;

            try
            {
                using var context = new ClubDbContext();
                var carteles = await context.CartelesPatrocinador
                    .Where(cp => cp.PatrocinadorId == patrocinador.Id && cp.TemporadaId == _temporada.Id)
                    .OrderBy(cp => cp.CartelPartido.FechaPartido)
                    .Select(cp => new
                    {
                        Partido = cp.CartelPartido.EquipoLocal + " - " + cp.CartelPartido.EquipoVisitante,
                        Fecha = cp.CartelPartido.FechaPartido.ToString("dd/MM/yyyy"), Posicion = cp.Posicion, Orden = cp.Orden,
                        Coste = cp.CostoAparicion, Pagado = cp.EstaPagado, Activo = cp.Activo
                    })
                    .ToListAsync();
                new PatrocinadorListaWindow($"Carteles de {patrocinador.Nombre}", carteles).ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar carteles: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each assignment runs ApplyFilters through its setter, so the list is refiltered three
        /// times. FirstOrDefault picks the null-valued "all" entry that InitializeFilters put
        /// first.
        /// </summary>
        private void ClearFilters()
        {
            SearchText = "";
            SelectedTipoFilter = TiposPatrocinadorFilter.FirstOrDefault();
            SelectedPagoFilter = EstadosPagoFilter.FirstOrDefault();
        }

        /// <summary>
        /// The suggested file name stamps the current UTC time as yyyyMMdd_HHmm. The success
        /// message shows only after ExportarCsv returns, and any write failure lands in the catch
        /// instead.
        /// </summary>
        private void ExportData()
        {
            try
            {
                var saveFileDialog = new Microsoft.Win32.SaveFileDialog
                {
                    Filter = "Archivo CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*",
                    DefaultExt = "csv",
                    FileName = $"Patrocinadores_{DateTime.UtcNow:yyyyMMdd_HHmm}.csv"
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    ExportarCsv(saveFileDialog.FileName);
                    MessageBox.Show("Patrocinadores exportados correctamente.", "Exportación Completa",
                                  MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al exportar: {ex.Message}", "Error",
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Writes the filtered list, one row per sponsor, separated by ';' with invariant numbers,
        /// as the budget export does.
        /// </summary>
        private void ExportarCsv(string filePath)
        {
            // Invariant culture gives the amount a dot decimal, so 1500 becomes 1500.00. It also
            // keeps "/" as the date separator in dd/MM/yyyy whatever the user's culture is.
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var csvContent = new System.Text.StringBuilder();
            csvContent.AppendLine("Nombre;Tipo;Contacto;Email;Telefono;Importe;Inicio;Fin;Pago;Estado;Lonas;Carteles");
            foreach (var p in PatrocinadoresFiltered)
            {
                csvContent.AppendLine(string.Format(culture, "{0};{1};{2};{3};{4};{5:F2};{6:dd/MM/yyyy};{7:dd/MM/yyyy};{8};{9};{10};{11}",
                    p.Nombre, p.TipoTexto, p.PersonaContacto, p.Email, p.Telefono, p.MontoPatrocinio,
                    p.FechaInicio, p.FechaFin, p.PagoTexto, p.EstadoTexto, p.TotalLonas, p.TotalCarteles));
            }
            System.IO.File.WriteAllText(filePath, csvContent.ToString(), System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// Stops with a message when the filtered list is empty. Otherwise it builds a text
        /// describing the active filters and hands the filtered list to the print service. The
        /// history entry is written only when the service reports success.
        /// </summary>
        private async void PrintCurrentList()
        {
            try
            {
                if (!PatrocinadoresFiltered.Any())
                {
                    MessageBox.Show("No hay patrocinadores para imprimir en la vista actual.", "Lista Vacía", 
                        MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Construir descripción de filtros aplicados
                var filtrosDescripcion = new List<string>();
                
                if (!string.IsNullOrWhiteSpace(SearchText))
                    filtrosDescripcion.Add($"Búsqueda: '{SearchText}'");
                
                // The "all" entries have a null Value, so only a real choice is described. For
                // example, searching "bar" with one type chosen and payments left at all gives
                // "Búsqueda: 'bar', Tipo: " followed by that type's name.
                if (SelectedTipoFilter != null && SelectedTipoFilter.Value != null)
                    filtrosDescripcion.Add($"Tipo: {SelectedTipoFilter.Display}");
                
                if (SelectedPagoFilter != null && SelectedPagoFilter.Value != null)
                    filtrosDescripcion.Add($"Pago: {SelectedPagoFilter.Display}");
                
                string filtrosTexto = filtrosDescripcion.Any() ? string.Join(", ", filtrosDescripcion) : "Sin filtros";

                // Usar el nuevo servicio V2 con configuración personalizable
                var success = await _listPrintService.ImprimirListadoPatrocinadoresAsync(PatrocinadoresFiltered, filtrosTexto);
                if (success)
                {
                    await HistorialService.LogAsync(
                        $"Impreso listado de patrocinadores - {PatrocinadoresFiltered.Count} elementos", 
                        "Impresion");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al preparar impresión: {ex.Message}", "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Each list starts with an entry whose Value is null, which ApplyFilters and
        /// PrintCurrentList read as no filter. Type entries carry the TipoPatrocinador value itself
        /// and show its enum name, while payment entries carry a bool. ApplyFilters casts Value
        /// back to exactly these types, so any new entry must keep them.
        /// </summary>
        private void InitializeFilters()
        {
            // Filtros por tipo de patrocinador
            TiposPatrocinadorFilter.Clear();
            TiposPatrocinadorFilter.Add(new FilterItem { Value = null, Display = "Todos los tipos" });
            
            foreach (TipoPatrocinador tipo in Enum.GetValues<TipoPatrocinador>())
            {
                TiposPatrocinadorFilter.Add(new FilterItem { Value = tipo, Display = tipo.ToString() });
            }
            
            // Selecting the first entry triggers ApplyFilters through the setter.
            SelectedTipoFilter = TiposPatrocinadorFilter.First();

            // Filtros por estado de pago
            EstadosPagoFilter.Clear();
            EstadosPagoFilter.Add(new FilterItem { Value = null, Display = "Todos los pagos" });
            EstadosPagoFilter.Add(new FilterItem { Value = true, Display = "Pagado" });
            EstadosPagoFilter.Add(new FilterItem { Value = false, Display = "Pendiente" });
            
            SelectedPagoFilter = EstadosPagoFilter.First();
        }

        /// <summary>
        /// Reads the season's sponsors in name order, including their lona and cartel assignments,
        /// wraps each in PatrocinadorExtendido and replaces the full list, then refilters. A new
        /// context per call means each reload sees the current rows. A query failure shows a
        /// message before the full list is cleared, so the previous list stays.
        /// </summary>
        private async void LoadData()
        {
            try
            {
                using var context = new ClubDbContext();
                
                var patrocinadores = await context.Patrocinadores
                    .Include(p => p.LonasPatrocinador)
                    .Include(p => p.CartelPatrocinadores)
                    .Where(p => p.TemporadaId == _temporada.Id)
                    .OrderBy(p => p.Nombre)
                    .ToListAsync();

                _patrocinadores.Clear();
                foreach (var patrocinador in patrocinadores)
                {
                    var extendido = new PatrocinadorExtendido(patrocinador);
                    _patrocinadores.Add(extendido);
                }
                
                ApplyFilters();
                UpdateSubTitle();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar patrocinadores: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Chains the three filters, and a sponsor must match all of them. Each filter is skipped
        /// when the search is blank or its selected entry has a null Value. The query is lazy and
        /// runs in the foreach that refills PatrocinadoresFiltered, so rows keep the name order of
        /// _patrocinadores.
        /// </summary>
        private void ApplyFilters()
        {
            try
            {
                var filtered = _patrocinadores.AsEnumerable();

                // Filtro por texto de búsqueda
                if (!string.IsNullOrWhiteSpace(SearchText))
                {
                    // Both sides are lowercased, so "BAR" finds a Nombre "Bar Central" or an Email
                    // containing "bar". A null PersonaContacto or Email yields null from ?., which
                    // == true turns into no match instead of an exception.
                    var searchLower = SearchText.ToLower();
                    filtered = filtered.Where(p =>
                        p.Nombre.ToLower().Contains(searchLower) ||
                        (p.PersonaContacto?.ToLower().Contains(searchLower) == true) ||
                        (p.Email?.ToLower().Contains(searchLower) == true));
                }

                // Filtro por tipo de patrocinador
                if (SelectedTipoFilter?.Value != null)
                {
                    // The cast holds because InitializeFilters stores the enum value itself in
                    // Value.
                    var tipoFilter = (TipoPatrocinador)SelectedTipoFilter.Value;
                    filtered = filtered.Where(p => p.Patrocinador.TipoPatrocinador == tipoFilter);
                }

                // Filtro por estado de pago
                if (SelectedPagoFilter?.Value != null)
                {
                    // Value here is one of the boxed bools: true for paid, false for pending.
                    var pagoFilter = (bool)SelectedPagoFilter.Value;
                    filtered = filtered.Where(p => p.Patrocinador.EstaPagado == pagoFilter);
                }

                PatrocinadoresFiltered.Clear();
                foreach (var patrocinador in filtered)
                {
                    PatrocinadoresFiltered.Add(patrocinador);
                }

                UpdateSubTitle();
            }
            catch (Exception ex)
            {
                // Log error pero no mostrar al usuario ya que es un error de filtrado
                System.Diagnostics.Debug.WriteLine($"Error al aplicar filtros: {ex.Message}");
            }
        }

        /// <summary>
        /// All figures cover the filtered view only. For example, three shown sponsors, two active
        /// and one paid, with amounts 100, 250.50 and 0, give "3 patrocinadores (2 activos, 1
        /// pagados) - Total: " followed by 350.50 formatted as currency in the current culture.
        /// </summary>
        private void UpdateSubTitle()
        {
            var total = PatrocinadoresFiltered.Count;
            var activos = PatrocinadoresFiltered.Count(p => p.Patrocinador.Activo);
            var pagados = PatrocinadoresFiltered.Count(p => p.Patrocinador.EstaPagado);
            var montoTotal = PatrocinadoresFiltered.Sum(p => p.MontoPatrocinio);
            
            SubTitle = $"{total} patrocinadores ({activos} activos, {pagados} pagados) - Total: {montoTotal:C}";
        }

        private void UpdateCanEdit()
        {
            CanEdit = true; // Por ahora, siempre permitir edición
        }
    }

    // Clase auxiliar para filtros
    public class FilterItem
    {
        /// <summary>
        /// Null marks the "all" entry. Otherwise it holds a TipoPatrocinador or a bool, depending
        /// on which list the item sits in, as InitializeFilters sets up.
        /// </summary>
        public object? Value { get; set; }
        public string Display { get; set; } = "";
    }
}
