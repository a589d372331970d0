/*
 * Backs a WPF list of one season's advertising-sign collaborators. It loads their rows from the
 * database and wraps each in a CartelPublicitarioExtendido, then shows a filtered copy that the
 * view binds to. Changing the search text or any of the three filters rebuilds that copy through
 * ApplyFilters. Single-row and bulk commands change or delete entities through short-lived
 * ClubDbContext instances, write a HistorialService entry, then reload everything from the
 * database. Selection lives in each wrapper's IsSelected flag, and the view model re-raises the
 * selection summary properties and command availability whenever that flag changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Holds two lists: every loaded wrapper in _colaboradores, and the subset shown after
    /// filtering. Selection, bulk actions, printing and export all read only the shown subset.
    /// </summary>
    public class CartelPublicitarioViewModel : BaseViewModel
    {
        // Colecciones de dats
        private readonly ObservableCollection<CartelPublicitarioExtendido> _colaboradores;
        /// <summary>
        /// Cleared and refilled in place by ApplyFilters, so the view keeps binding to the same
        /// instance. A selected row that a filter hides is left out of counts and bulk actions
        /// until it is visible again.
        /// </summary>
        private readonly ObservableCollection<CartelPublicitarioExtendido> _colaboradoresFiltered;

        /// <summary>
        /// Has no setter because the collection instance never changes after the constructor; only
        /// its contents do.
        /// </summary>
        public ObservableCollection<CartelPublicitarioExtendido> ColaboradoresFiltered
        {
            get { return _colaboradoresFiltered; }
        }
        
        // Filtros
        private string _searchText = "";
        /// <summary>
        /// In each filter item, a null Value means that filter is off. The first entry of each
        /// option list is built that way.
        /// </summary>
        private TipoColaboradorFilterItem? _selectedTipoColaboradorFilter;
        private EstadoPagoFilterItem? _selectedEstadoPagoFilter;
        private EstadoActivoFilterItem? _selectedEstadoActivoFilter;
        
        // Temporada actual
        private readonly Temporada _temporada;
        
        // Servicios
        private readonly IListPrintServiceV2 _listPrintService;

        /// <summary>
        /// The collections must exist before InitializeFilters runs, because setting the selected
        /// filters triggers ApplyFilters. LoadDataAsync is not awaited, so the constructor returns
        /// with an empty list that fills once the query completes.
        /// </summary>
        public CartelPublicitarioViewModel(Temporada temporada)
        {
            _temporada = temporada;
            _colaboradores = new ObservableCollection<CartelPublicitarioExtendido>();
            _colaboradoresFiltered = new ObservableCollection<CartelPublicitarioExtendido>();
            
            // Inicializar servicios
            var configService = new ConfiguracionService();
            var listPrintConfigService = new ListPrintConfigService();
            // The print service is built here from its two configuration services and kept for
            // PrintList.
            _listPrintService = new ListPrintServiceV2(configService, listPrintConfigService);

            InitializeCommands();
            InitializeFilters();
            // Starts the first load for this season; any load error is shown in a message box, not
            // thrown to the caller.
            LoadDataAsync();
        }
        
        #region Filter Collections
        /// <summary>
        /// Each of these three option lists is filled once by InitializeFilters and bound by the
        /// view as a choice list.
        /// </summary>
        public ObservableCollection<TipoColaboradorFilterItem> TiposColaboradorFilter { get; } = new();
        public ObservableCollection<EstadoPagoFilterItem> EstadosPagoFilter { get; } = new();
        public ObservableCollection<EstadoActivoFilterItem> EstadosActivosFilter { get; } = new();
        #endregion

        #region Public Properties
        public string SearchText
        {
            get => _searchText;
            set
            {
                // SetProperty returns false when the text is unchanged, so assigning the same text
                // again does not rebuild the list.
                if (SetProperty(ref _searchText, value))
                {
                    ApplyFilters();
                }
            }
        }

        private CartelPublicitarioExtendido? _selectedColaborador;
        /// <summary>
        /// Only stores the value and raises a change notification. The commands in this class get
        /// their target row from the command parameter, not from this property.
        /// </summary>
        public CartelPublicitarioExtendido? SelectedColaborador
        {
            get => _selectedColaborador;
            set => SetProperty(ref _selectedColaborador, value);
        }

        /// <summary>
        /// Counts every loaded row for the season, not only the visible ones. It is raised only
        /// after a load, so filtering does not change it. For example, two paid rows of 100 and
        /// 50.5 give "Ingresos anuales: €150.50", with separators in the current culture's N2
        /// format.
        /// </summary>
        public string SubTitle => 
            $"Total: {_colaboradores.Count} colaboradores | " +
            $"Activos: {_colaboradores.Count(c => c.CartelPublicitario.Activo)} | " +
            $"Pagados: {_colaboradores.Count(c => c.CartelPublicitario.EstaPagado)} | " +
            $"Ingresos anuales: €{_colaboradores.Where(c => c.CartelPublicitario.EstaPagado).Sum(c => c.CartelPublicitario.MontoAnual):N2}";

        public TipoColaboradorFilterItem? SelectedTipoColaboradorFilter
        {
            get => _selectedTipoColaboradorFilter;
            set
            {
                // A changed selection applies at once, so the visible list follows the combo box
                // without a separate search step.
                if (SetProperty(ref _selectedTipoColaboradorFilter, value))
                {
                    ApplyFilters();
                }
            }
        }

        public EstadoPagoFilterItem? SelectedEstadoPagoFilter
        {
            get => _selectedEstadoPagoFilter;
            set
            {
                if (SetProperty(ref _selectedEstadoPagoFilter, value))
                {
                    ApplyFilters();
                }
            }
        }

        public EstadoActivoFilterItem? SelectedEstadoActivoFilter
        {
            get => _selectedEstadoActivoFilter;
            set
            {
                if (SetProperty(ref _selectedEstadoActivoFilter, value))
                {
                    ApplyFilters();
                }
            }
        }

        /// <summary>
        /// Both this property and SelectedCount look only at visible rows. CanExecute of every bulk
        /// command depends on them.
        /// </summary>
        public bool HasSelectedItems
        {
            get => _colaboradoresFiltered.Any(c => c.IsSelected);
        }

        public int SelectedCount
        {
            get => _colaboradoresFiltered.Count(c => c.IsSelected);
        }

        public bool SelectAll
        {
            // Returns false for an empty list, so the header checkbox is not shown as checked when
            // nothing is visible.
            get => _colaboradoresFiltered.Any() && _colaboradoresFiltered.All(c => c.IsSelected);
            set
            {
                // Setting each flag also fires OnColaboradorPropertyChanged per row. The
                // notifications below are raised once more after the whole loop has run.
                foreach (var colaborador in _colaboradoresFiltered)
                {
                    colaborador.IsSelected = value;
                }
                OnPropertyChanged(nameof(SelectAll));
                OnPropertyChanged(nameof(HasSelectedItems));
                OnPropertyChanged(nameof(SelectedCount));
                // Makes WPF ask every command's CanExecute again, so bulk buttons enable or
                // disable straight after the selection changes.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Both permissions default to false when the session has no current permissions.
        /// </summary>
        public bool CanEdit => UserSession.Instance.CurrentPermissions?.CanEdit ?? false;
        public bool CanDelete => UserSession.Instance.CurrentPermissions?.CanDelete ?? false;
        #endregion

        #region Commands
        /// <summary>
        /// Each command property is assigned in InitializeCommands during construction; the null!
        /// only covers the moment before that.
        /// </summary>
        public ICommand NewColaboradorCommand { get; private set; } = null!;
        public ICommand EditColaboradorCommand { get; private set; } = null!;
        public ICommand DeleteColaboradorCommand { get; private set; } = null!;
        public ICommand ToggleEstadoCommand { get; private set; } = null!;
        public ICommand TogglePagoCommand { get; private set; } = null!;
        public ICommand ChangePhotoCommand { get; private set; } = null!;
        public ICommand ViewDetailsCommand { get; private set; } = null!;
        public ICommand PrintListCommand { get; private set; } = null!;
        public ICommand ExportCommand { get; private set; } = null!;
        public ICommand ClearFiltersCommand { get; private set; } = null!;
        public ICommand ActivateSelectedCommand { get; private set; } = null!;
        public ICommand DeactivateSelectedCommand { get; private set; } = null!;
        public ICommand MarkSelectedAsPaidCommand { get; private set; } = null!;
        public ICommand MarkSelectedAsPendingCommand { get; private set; } = null!;
        public ICommand DeleteSelectedCommand { get; private set; } = null!;
        public ICommand ClearSelectionCommand { get; private set; } = null!;
        #endregion

        #region Command Initialization
        /// <summary>
        /// Every execute delegate calls an async void method, so Execute returns before the work
        /// ends. Row commands are enabled only when a row is passed as the parameter, and bulk
        /// commands only when at least one visible row is selected.
        /// </summary>
        private void InitializeCommands()
        {
            NewColaboradorCommand = new RelayCommand(() => NewColaboradorAsync(), () => CanEdit);
            // The null-forgiving operator relies on CanExecute having rejected a null parameter;
            // the called methods check for null again anyway.
            EditColaboradorCommand = new RelayCommand<CartelPublicitarioExtendido?>(
                (colaborador) => EditColaboradorAsync(colaborador!), 
                (colaborador) => CanEdit && colaborador != null);
            DeleteColaboradorCommand = new RelayCommand<CartelPublicitarioExtendido?>(
                (colaborador) => DeleteColaboradorAsync(colaborador!), 
                (colaborador) => CanDelete && colaborador != null);
            ToggleEstadoCommand = new RelayCommand<CartelPublicitarioExtendido?>(
                (colaborador) => ToggleEstadoAsync(colaborador!), 
                (colaborador) => CanEdit && colaborador != null);
            TogglePagoCommand = new RelayCommand<CartelPublicitarioExtendido?>(
                (colaborador) => TogglePagoAsync(colaborador!), 
                (colaborador) => CanEdit && colaborador != null);
            ChangePhotoCommand = new RelayCommand<CartelPublicitarioExtendido?>(
                (colaborador) => ChangePhotoAsync(colaborador!), 
                (colaborador) => CanEdit && colaborador != null);
            ViewDetailsCommand = new RelayCommand<CartelPublicitarioExtendido?>(
                (colaborador) => ViewDetails(colaborador!), 
                (colaborador) => colaborador != null);
            // Print, export and clear are always enabled. PrintList reports an empty list itself.
            PrintListCommand = new RelayCommand(() => PrintList(), () => true);
            ExportCommand = new RelayCommand(() => Export(), () => true);
            ClearFiltersCommand = new RelayCommand(() => ClearFilters(), () => true);
            
            // Bulk action commands
            ActivateSelectedCommand = new RelayCommand(() => ActivateSelectedAsync(), () => CanEdit && HasSelectedItems);
            DeactivateSelectedCommand = new RelayCommand(() => DeactivateSelectedAsync(), () => CanEdit && HasSelectedItems);
            MarkSelectedAsPaidCommand = new RelayCommand(() => MarkSelectedAsPaidAsync(), () => CanEdit && HasSelectedItems);
            MarkSelectedAsPendingCommand = new RelayCommand(() => MarkSelectedAsPendingAsync(), () => CanEdit && HasSelectedItems);
            DeleteSelectedCommand = new RelayCommand(() => DeleteSelectedAsync(), () => CanDelete && HasSelectedItems);
            ClearSelectionCommand = new RelayCommand(() => ClearSelection(), () => HasSelectedItems);
        }
        #endregion

        #region Filter Initialization
        /// <summary>
        /// Each list starts with a null-valued "all" entry followed by the concrete options.
        /// Selecting those first entries at the end brings the view into the unfiltered state.
        /// </summary>
        private void InitializeFilters()
        {
            // Initialize Tipo Colaborador filters
            TiposColaboradorFilter.Clear();
            TiposColaboradorFilter.Add(new TipoColaboradorFilterItem { Value = null, Texto = "Todos los tipos" });
            TiposColaboradorFilter.Add(new TipoColaboradorFilterItem { Value = TipoColaborador.PersonaFisica, Texto = "Persona Física" });
            TiposColaboradorFilter.Add(new TipoColaboradorFilterItem { Value = TipoColaborador.Empresa, Texto = "Empresa" });
            TiposColaboradorFilter.Add(new TipoColaboradorFilterItem { Value = TipoColaborador.Autonomo, Texto = "Autónomo" });
            TiposColaboradorFilter.Add(new TipoColaboradorFilterItem { Value = TipoColaborador.Asociacion, Texto = "Asociación" });

            // Initialize Estado Pago filters
            EstadosPagoFilter.Clear();
            EstadosPagoFilter.Add(new EstadoPagoFilterItem { Value = null, Texto = "Todos los pagos" });
            EstadosPagoFilter.Add(new EstadoPagoFilterItem { Value = true, Texto = "Pagados" });
            EstadosPagoFilter.Add(new EstadoPagoFilterItem { Value = false, Texto = "Pendientes" });

            // Initialize Estado Activo filters
            EstadosActivosFilter.Clear();
            EstadosActivosFilter.Add(new EstadoActivoFilterItem { Value = null, Texto = "Todos los estados" });
            EstadosActivosFilter.Add(new EstadoActivoFilterItem { Value = true, Texto = "Activos" });
            EstadosActivosFilter.Add(new EstadoActivoFilterItem { Value = false, Texto = "Inactivos" });

            // Each of these assignments can run ApplyFilters; at construction time the loaded list
            // is still empty, so the rebuilds are cheap.
            SelectedTipoColaboradorFilter = TiposColaboradorFilter.FirstOrDefault();
            SelectedEstadoPagoFilter = EstadosPagoFilter.FirstOrDefault();
            SelectedEstadoActivoFilter = EstadosActivosFilter.FirstOrDefault();
        }
        #endregion

        #region Data Loading
        /// <summary>
        /// Reads only rows of the current season, ordered by Nombre, and rebuilds all wrappers.
        /// Selection flags on the previous wrappers are not copied to the new ones. Callers do not
        /// await it, so code after a call runs before the new data arrives.
        /// </summary>
        private async void LoadDataAsync()
        {
            try
            {
                // The context is disposed when the method ends, so the loaded entities are
                // detached. Later updates attach them to fresh contexts.
                using var context = new ClubDbContext();
                var cartelesPublicitarios = await context.CartelesPublicitario
                    .Where(c => c.TemporadaId == _temporada.Id)
                    .OrderBy(c => c.Nombre)
                    .ToListAsync();
                
                _colaboradores.Clear();
                
                foreach (var cartelPublicitario in cartelesPublicitarios)
                {
                    var colaborador = new CartelPublicitarioExtendido(cartelPublicitario);
                    // Subscribes so that checking a row's checkbox updates the selection totals
                    // and command states.
                    colaborador.PropertyChanged += OnColaboradorPropertyChanged;
                    _colaboradores.Add(colaborador);
                }
                
                // The filtered list is rebuilt first, then SubTitle is raised so the totals
                // reflect the new data.
                ApplyFilters();
                OnPropertyChanged(nameof(SubTitle));
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cargar colaboradores: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Only IsSelected changes matter here; other property changes of the wrapper are ignored.
        /// </summary>
        private void OnColaboradorPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CartelPublicitarioExtendido.IsSelected))
            {
                OnPropertyChanged(nameof(HasSelectedItems));
                OnPropertyChanged(nameof(SelectedCount));
                OnPropertyChanged(nameof(SelectAll));
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Combines the active criteria with AND. For example, search "gar", type Empresa and
        /// payment Pendientes keep a row only if one of the six text fields contains "gar", its
        /// type is Empresa and EstaPagado is false. The query is deferred and runs in the foreach
        /// below, after the Clear.
        /// </summary>
        private void ApplyFilters()
        {
            _colaboradoresFiltered.Clear();
            
            var filtered = _colaboradores.AsEnumerable();

            // Search filter
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                // Both sides are lowered with the current culture, so matching ignores case, and
                // any substring counts. Nombre is read without a null check, unlike the optional
                // fields that follow.
                var searchLower = SearchText.ToLower();
                filtered = filtered.Where(c => 
                    c.CartelPublicitario.Nombre.ToLower().Contains(searchLower) ||
                    (!string.IsNullOrEmpty(c.CartelPublicitario.RazonSocial) && c.CartelPublicitario.RazonSocial.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(c.CartelPublicitario.DNI_CIF) && c.CartelPublicitario.DNI_CIF.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(c.CartelPublicitario.Email) && c.CartelPublicitario.Email.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(c.CartelPublicitario.Telefono) && c.CartelPublicitario.Telefono.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(c.CartelPublicitario.PersonaContacto) && c.CartelPublicitario.PersonaContacto.ToLower().Contains(searchLower)));
            }

            // Tipo Colaborador filter
            if (SelectedTipoColaboradorFilter?.Value != null)
            {
                // The lambda reads the selected filter when the foreach enumerates, which happens
                // right after in this same method.
                filtered = filtered.Where(c => c.CartelPublicitario.TipoColaborador == SelectedTipoColaboradorFilter.Value);
            }

            // Estado Pago filter
            if (SelectedEstadoPagoFilter?.Value != null)
            {
                filtered = filtered.Where(c => c.CartelPublicitario.EstaPagado == SelectedEstadoPagoFilter.Value);
            }

            // Estado Activo filter
            if (SelectedEstadoActivoFilter?.Value != null)
            {
                filtered = filtered.Where(c => c.CartelPublicitario.Activo == SelectedEstadoActivoFilter.Value);
            }

            // Items are added one at a time, so the view receives one collection notification per
            // row.
            foreach (var colaborador in filtered)
            {
                _colaboradoresFiltered.Add(colaborador);
            }

            // The visible rows changed, so the selection totals and the state of SelectAll may
            // have changed too.
            OnPropertyChanged(nameof(HasSelectedItems));
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(SelectAll));
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Each assignment rebuilds the list only if its value actually changes, so this costs at
        /// most four rebuilds.
        /// </summary>
        private void ClearFilters()
        {
            SearchText = "";
            SelectedTipoColaboradorFilter = TiposColaboradorFilter.FirstOrDefault();
            SelectedEstadoPagoFilter = EstadosPagoFilter.FirstOrDefault();
            SelectedEstadoActivoFilter = EstadosActivosFilter.FirstOrDefault();
        }
        #endregion

        #region Command Methods
        /// <summary>
        /// Creates an empty entity and hands it to the edit window. The list is reloaded only when
        /// the dialog returns true; a cancel leaves it as it was.
        /// </summary>
        private async void NewColaboradorAsync()
        {
            try
            {
                // Create a new CartelPublicitario object
                var newCartelPublicitario = new CartelPublicitario();
                
                // Open the edit window with the new object
                var editWindow = new Views.CartelPublicitarioEditWindow(_temporada, newCartelPublicitario);
                if (editWindow.ShowDialog() == true)
                {
                    LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al crear nuevo colaborador: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Passes the wrapper's own entity instance to the edit window and reloads from the
        /// database only when the dialog returns true.
        /// </summary>
        private async void EditColaboradorAsync(CartelPublicitarioExtendido colaborador)
        {
            if (colaborador?.CartelPublicitario == null) return;

            try
            {
                // Open the edit window with the existing object
                var editWindow = new Views.CartelPublicitarioEditWindow(_temporada, colaborador.CartelPublicitario);
                if (editWindow.ShowDialog() == true)
                {
                    LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al editar colaborador: {ex.Message}", "Error", 
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Asks for confirmation first; any answer other than Yes does nothing.
        /// </summary>
        private async void DeleteColaboradorAsync(CartelPublicitarioExtendido colaborador)
        {
            if (colaborador?.CartelPublicitario == null) return;

            var result = MessageBox.Show(
                $"¿Está seguro de eliminar al colaborador '{colaborador.NombreCompleto}'?\n\n" +
                "Esta acción no se puede deshacer.",
                "Confirmar Eliminación",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    using var context = new ClubDbContext();
                    // Remove attaches the detached entity to this new context and marks it
                    // deleted, so SaveChangesAsync deletes it by key.
                    context.CartelesPublicitario.Remove(colaborador.CartelPublicitario);
                    await context.SaveChangesAsync();

                    // Log historial
                    await HistorialService.LogAsync(
                        accion: $"Eliminado colaborador: {colaborador.NombreCompleto}",
                        tipoAccion: "Carteles",
                        entidad: "CartelPublicitario",
                        entidadId: colaborador.CartelPublicitario.Id);

                    // The reload is not awaited, so the success message can appear before the list
                    // refreshes.
                    LoadDataAsync();
                    MessageBox.Show("Colaborador eliminado correctamente.", "Éxito",
                                  MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error al eliminar colaborador: {ex.Message}", "Error",
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Flips Activo on the in-memory entity, stamps the change time in UTC, then saves through
        /// Update, which marks the whole entity as modified. If saving fails, the error is shown,
        /// no reload runs, and the wrapper keeps the flipped value.
        /// </summary>
        private async void ToggleEstadoAsync(CartelPublicitarioExtendido colaborador)
        {
            if (colaborador?.CartelPublicitario == null) return;

            try
            {
                using var context = new ClubDbContext();
                colaborador.CartelPublicitario.Activo = !colaborador.CartelPublicitario.Activo;
                colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                
                context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                await context.SaveChangesAsync();

                // Log historial
                await HistorialService.LogAsync(
                    accion: $"Cambio de estado colaborador: {colaborador.NombreCompleto} - {(colaborador.CartelPublicitario.Activo ? "Activado" : "Desactivado")}",
                    tipoAccion: "Carteles",
                    entidad: "CartelPublicitario",
                    entidadId: colaborador.CartelPublicitario.Id);

                LoadDataAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cambiar estado: {ex.Message}", "Error",
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Keeps FechaPago in step with the flag. Going from pending to paid stamps the current UTC
        /// time, and going from paid to pending sets it back to null.
        /// </summary>
        private async void TogglePagoAsync(CartelPublicitarioExtendido colaborador)
        {
            if (colaborador?.CartelPublicitario == null) return;

            try
            {
                using var context = new ClubDbContext();
                colaborador.CartelPublicitario.EstaPagado = !colaborador.CartelPublicitario.EstaPagado;
                colaborador.CartelPublicitario.FechaPago = colaborador.CartelPublicitario.EstaPagado ? 
                    DateTime.UtcNow : null;
                colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                
                context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                await context.SaveChangesAsync();

                // Log historial
                await HistorialService.LogAsync(
                    accion: $"Cambio de pago colaborador: {colaborador.NombreCompleto} - {(colaborador.CartelPublicitario.EstaPagado ? "Marcado como pagado" : "Marcado como pendiente")}",
                    tipoAccion: "Carteles",
                    entidad: "CartelPublicitario",
                    entidadId: colaborador.CartelPublicitario.Id);

                LoadDataAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al cambiar estado de pago: {ex.Message}", "Error",
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Stores the chosen file path as it is; the image file is not copied. Cancelling the
        /// dialog changes nothing.
        /// </summary>
        private async void ChangePhotoAsync(CartelPublicitarioExtendido colaborador)
        {
            if (colaborador?.CartelPublicitario == null) return;

            var openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Title = "Seleccionar foto del colaborador",
                Filter = "Archivos de imagen|*.jpg;*.jpeg;*.png;*.bmp;*.gif|Todos los archivos|*.*",
                Multiselect = false
            };

            if (openFileDialog.ShowDialog() == true)
            {
                try
                {
                    using var context = new ClubDbContext();
                    colaborador.CartelPublicitario.RutaFoto = openFileDialog.FileName;
                    colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                    
                    context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                    await context.SaveChangesAsync();

                    // Log historial
                    await HistorialService.LogAsync(
                        accion: $"Foto actualizada para colaborador: {colaborador.NombreCompleto}",
                        tipoAccion: "Carteles",
                        entidad: "CartelPublicitario",
                        entidadId: colaborador.CartelPublicitario.Id);

                    LoadDataAsync();
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error al actualizar foto: {ex.Message}", "Error",
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Builds a plain-text summary for a message box. Observaciones is added only when it is
        /// non-empty, and the creation date is shown as dd/MM/yyyy.
        /// </summary>
        private void ViewDetails(CartelPublicitarioExtendido colaborador)
        {
            if (colaborador == null) return;

            var details = $"DETALLES DEL COLABORADOR\n\n" +
                         $"Nombre: {colaborador.NombreCompleto}\n" +
                         $"Tipo: {colaborador.TipoTexto}\n" +
                         $"DNI/CIF: {colaborador.CartelPublicitario.DNI_CIF}\n" +
                         $"Email: {colaborador.CartelPublicitario.Email}\n" +
                         $"Teléfono: {colaborador.CartelPublicitario.Telefono}\n" +
                         $"Dirección: {colaborador.CartelPublicitario.Direccion}\n" +
                         $"Monto Anual: {colaborador.MontoFormateado}\n" +
                         $"Estado: {colaborador.EstadoTexto}\n" +
                         $"Pago: {colaborador.PagoTexto}\n" +
                         $"Fecha Creación: {colaborador.CartelPublicitario.FechaCreacion:dd/MM/yyyy}\n";

            if (!string.IsNullOrEmpty(colaborador.CartelPublicitario.Observaciones))
            {
                details += $"Observaciones: {colaborador.CartelPublicitario.Observaciones}\n";
            }

            MessageBox.Show(details, "Detalles del Colaborador", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Prints only the rows visible now, with a note of the active filters. For example, search
        /// "sol" with payment Pagados gives "Búsqueda: 'sol', Pago: Pagados", and no active filter
        /// gives "Sin filtros".
        /// </summary>
        private async void PrintList()
        {
            try
            {
                if (!ColaboradoresFiltered.Any())
                {
                    MessageBox.Show("No hay colaboradores para imprimir en la vista actual.", "Lista Vacía",
                                  MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Building filter description
                var filters = new List<string>();
                
                if (!string.IsNullOrWhiteSpace(SearchText))
                    filters.Add($"Búsqueda: '{SearchText}'");
                
                // Filters left on their null-valued "all" entry are not listed in the description.
                if (SelectedTipoColaboradorFilter != null && SelectedTipoColaboradorFilter.Value != null)
                    filters.Add($"Tipo: {SelectedTipoColaboradorFilter.Texto}");
                
                if (SelectedEstadoPagoFilter != null && SelectedEstadoPagoFilter.Value != null)
                    filters.Add($"Pago: {SelectedEstadoPagoFilter.Texto}");
                
                if (SelectedEstadoActivoFilter != null && SelectedEstadoActivoFilter.Value != null)
                    filters.Add($"Estado: {SelectedEstadoActivoFilter.Texto}");

                string filterDescription = filters.Any() ? string.Join(", ", filters) : "Sin filtros";

                // Use the V2 print service
                bool impreso = await _listPrintService.ImprimirListadoCartelPublicitarioAsync(ColaboradoresFiltered, filterDescription);
                
                // The print is logged only when the service returns true.
                if (impreso)
                {
                    // Log the print action
                    await HistorialService.LogAsync(
                        accion: $"Impreso listado de cartel publicitario - {ColaboradoresFiltered.Count} elementos",
                        tipoAccion: "Impresion"
                    );
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al preparar impresión: {ex.Message}", "Error",
                              MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Suggests a file name stamped with the current UTC time to the minute. The success
        /// message shows only when the user confirms the dialog and writing does not throw.
        /// </summary>
        private void Export()
        {
            try
            {
                var saveFileDialog = new SaveFileDialog
                {
                    Filter = "Archivo CSV (*.csv)|*.csv|Todos los archivos (*.*)|*.*",
                    DefaultExt = "csv",
                    FileName = $"CartelPublicitario_{DateTime.UtcNow:yyyyMMdd_HHmm}.csv"
                };

                if (saveFileDialog.ShowDialog() == true)
                {
                    ExportarCsv(saveFileDialog.FileName);
                    MessageBox.Show("Colaboradores exportados correctamente.", "Exportación Completa",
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
        /// Writes the filtered list, one row per collaborator, separated by ';' with invariant
        /// numbers, as the budget export does.
        /// </summary>
        private void ExportarCsv(string filePath)
        {
            // With the invariant culture, a MontoAnual of 1234.5 is written as 1234.50 whatever
            // the system culture's decimal separator is.
            var culture = System.Globalization.CultureInfo.InvariantCulture;
            var csvContent = new System.Text.StringBuilder();
            csvContent.AppendLine("Nombre;Tipo;DNI_CIF;Contacto;Email;Telefono;ImporteAnual;Estado;Pago");
            foreach (var c in ColaboradoresFiltered)
            {
                csvContent.AppendLine(string.Format(culture, "{0};{1};{2};{3};{4};{5};{6:F2};{7};{8}",
                    c.NombreCompleto, c.TipoTexto, c.DNI_CIF, c.PersonaContacto, c.Email, c.Telefono,
                    c.MontoAnual, c.EstadoTexto, c.PagoTexto));
            }
            // Replaces the whole file if it already exists.
            System.IO.File.WriteAllText(filePath, csvContent.ToString(), System.Text.Encoding.UTF8);
        }

        /// <summary>
        /// This context stays alive for the whole awaited ProcessSelectedItemsAsync call, and the
        /// lambda saves each row through it one by one. If a row fails partway, the rows before it
        /// remain saved.
        /// </summary>
        private async void ActivateSelectedAsync()
        {
            using var context = new ClubDbContext();
            
            await ProcessSelectedItemsAsync("activar", async (colaborador) =>
            {

                colaborador.CartelPublicitario.Activo = true;
                colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                await context.SaveChangesAsync();
            });
        }

        /// <summary>
        /// Same pattern as activation, setting Activo to false for each selected visible row.
        /// </summary>
        private async void DeactivateSelectedAsync()
        {
            using var context = new ClubDbContext();

            await ProcessSelectedItemsAsync("desactivar", async (colaborador) =>
            {

                colaborador.CartelPublicitario.Activo = false;
                colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                await context.SaveChangesAsync();
            });
        }

        /// <summary>
        /// Stamps FechaPago with the current UTC time on every row, even one that was already paid.
        /// </summary>
        private async void MarkSelectedAsPaidAsync()
        {
            using var context = new ClubDbContext();
            
            await ProcessSelectedItemsAsync("marcar como pagado", async (colaborador) =>
            {

                colaborador.CartelPublicitario.EstaPagado = true;
                colaborador.CartelPublicitario.FechaPago = DateTime.UtcNow;
                colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                await context.SaveChangesAsync();
            });
        }

        /// <summary>
        /// Clears FechaPago with the flag, matching what TogglePagoAsync does for a single row.
        /// </summary>
        private async void MarkSelectedAsPendingAsync()
        {
            using var context = new ClubDbContext();

            await ProcessSelectedItemsAsync("marcar como pendiente", async (colaborador) =>
            {

                colaborador.CartelPublicitario.EstaPagado = false;
                colaborador.CartelPublicitario.FechaPago = null;
                colaborador.CartelPublicitario.FechaUltimaModificacion = DateTime.UtcNow;
                context.CartelesPublicitario.Update(colaborador.CartelPublicitario);
                await context.SaveChangesAsync();
            });
        }

        /// <summary>
        /// Takes a snapshot of the selected visible rows before asking for confirmation, so the
        /// count in the prompt matches what gets deleted. The deletions are saved in a single
        /// SaveChangesAsync call.
        /// </summary>
        private async void DeleteSelectedAsync()
        {
            var selectedItems = _colaboradoresFiltered.Where(c => c.IsSelected).ToList();
            if (!selectedItems.Any()) return;

            var result = MessageBox.Show(
                $"¿Está seguro de eliminar {selectedItems.Count} colaborador(es) seleccionado(s)?\n\n" +
                "Esta acción no se puede deshacer.",
                "Confirmar Eliminación Múltiple",
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    using var context = new ClubDbContext();
                    var colaboradores = selectedItems.Select(s => s.CartelPublicitario).ToList();
                    
                    context.CartelesPublicitario.RemoveRange(colaboradores);
                    await context.SaveChangesAsync();

                    // Log historial
                    await HistorialService.LogAsync(
                        accion: $"Eliminados {colaboradores.Count} colaboradores en lote",
                        tipoAccion: "Carteles");

                    LoadDataAsync();
                    MessageBox.Show($"{colaboradores.Count} colaborador(es) eliminado(s) correctamente.", "Éxito",
                                  MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error al eliminar colaboradores: {ex.Message}", "Error",
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Unchecks only the visible rows; selected rows hidden by a filter keep their flag.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var colaborador in _colaboradoresFiltered)
            {
                colaborador.IsSelected = false;
            }
            OnPropertyChanged(nameof(HasSelectedItems));
            OnPropertyChanged(nameof(SelectedCount));
            OnPropertyChanged(nameof(SelectAll));
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Takes a snapshot of the selected visible rows and asks for confirmation with the action
        /// text. For example, three rows with "activar" ask "¿Está seguro de activar 3
        /// colaborador(es) seleccionado(s)?". It then awaits processAction for each row in turn,
        /// and an exception stops the loop and skips the log and the reload.
        /// </summary>
        private async Task ProcessSelectedItemsAsync(string action, Func<CartelPublicitarioExtendido, Task> processAction)
        {
            var selectedItems = _colaboradoresFiltered.Where(c => c.IsSelected).ToList();
            if (!selectedItems.Any()) return;

            var result = MessageBox.Show(
                $"¿Está seguro de {action} {selectedItems.Count} colaborador(es) seleccionado(s)?",
                "Confirmar Acción Múltiple",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    using var context = new ClubDbContext();
                    foreach (var colaborador in selectedItems)
                    {
                        await processAction(colaborador);
                    }
                    
                    await context.SaveChangesAsync();

                    // Log historial
                    await HistorialService.LogAsync(
                        accion: $"Acción '{action}' aplicada a {selectedItems.Count} colaboradores",
                        tipoAccion: "Carteles");

                    // Reloads from the database so the list shows the saved values; the reload is
                    // not awaited before the success message.
                    LoadDataAsync();
                    MessageBox.Show($"Acción aplicada a {selectedItems.Count} colaborador(es) correctamente.", "Éxito",
                                  MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error al procesar colaboradores: {ex.Message}", "Error",
                                  MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion

        /// <summary>
        /// Compares with object.Equals and raises the notification only on a real change. The
        /// filter setters use the returned bool to avoid extra rebuilds.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
