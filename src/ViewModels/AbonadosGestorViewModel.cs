/*
 * Keeps a searchable list of the members assigned to one manager for a WPF view. The constructor
 * copies the manager's Abonados into a source collection. Every later change to that source ends
 * in ApplyFilters, which rebuilds the bound filtered collection: a search text edit, a database
 * refresh, an add or update, or a removal. RefreshAsync reloads the source from ClubDbContext by
 * the manager's Id, and IsRefreshing disables RefreshCommand while it runs. Dispose cancels and
 * releases the current refresh token source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// ViewModel para mostrar los abonados asignados a un gestor específico
    /// </summary>
    public class AbonadosGestorViewModel : BaseViewModel
    {
        private readonly Gestor _gestor;
        /// <summary>
        /// The unfiltered set; it is edited in place and never reassigned, so ApplyFilters always
        /// reads the same instance.
        /// </summary>
        private readonly ObservableCollection<Abonado> _abonadosSource;
        /// <summary>
        /// Replaced wholesale by ApplyFilters rather than edited, so the view learns of changes
        /// through the AbonadosFiltered notification.
        /// </summary>
        private ObservableCollection<Abonado> _abonadosFiltered;
        private Abonado? _selectedAbonado;
        private CancellationTokenSource? _refreshCts;
        private bool _isRefreshing;
        private string _searchText = "";

        public string GestorNombre { get; }
        
        /// <summary>
        /// Derived from the filtered collection, which is why ApplyFilters raises SubTitle and
        /// IsEmpty by hand.
        /// </summary>
        public string SubTitle => $"{_abonadosFiltered.Count} abonados asignados";

        public ObservableCollection<Abonado> AbonadosFiltered
        {
            get => _abonadosFiltered;
            private set => SetProperty(ref _abonadosFiltered, value);
        }

        public Abonado? SelectedAbonado
        {
            get => _selectedAbonado;
            set => SetProperty(ref _selectedAbonado, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Filtering reruns only when the text actually changes, since SetProperty returns
                // false for an equal value.
                if (SetProperty(ref _searchText, value))
                {
                    ApplyFilters();
                }
            }
        }

        public bool IsEmpty => _abonadosFiltered.Count == 0;

        public ICommand ClearFiltersCommand { get; }
        public ICommand RefreshCommand { get; }

        public AbonadosGestorViewModel(Gestor gestor)
        {
            _gestor = gestor ?? throw new ArgumentNullException(nameof(gestor));
            GestorNombre = gestor.Nombre;

            // Inicializar colecciones
            _abonadosSource = new ObservableCollection<Abonado>(gestor.Abonados ?? new List<Abonado>());
            // Starts as a full copy, so the constructor's ApplyFilters call finds identical Ids
            // and only raises notifications.
            _abonadosFiltered = new ObservableCollection<Abonado>(_abonadosSource);

            // Comandos
            ClearFiltersCommand = new RelayCommand(ClearFilters);
            // The canExecute test reads _isRefreshing; the IsRefreshing setter calls
            // RaiseCanExecuteChanged so bound controls re-query it.
            RefreshCommand = new RelayCommand(async () => await RefreshAsync(), () => !_isRefreshing);

            // Aplicar filtros iniciales
            ApplyFilters();
        }

        private void ClearFilters()
        {
            SearchText = "";
        }

        private void ApplyFilters()
        {
            IEnumerable<Abonado> filtered = _abonadosSource;

            // Filtro de búsqueda
            var searchText = SearchText?.Trim();
            // Text that is empty or only whitespace after Trim skips the filter and shows every
            // member.
            if (!string.IsNullOrEmpty(searchText))
            {
                var searchLower = searchText.ToLowerInvariant();
                // Case-insensitive substring match over several fields; the member number is
                // matched as its digit text, so searching "12" matches NumeroSocio 112 and 1203.
                filtered = filtered.Where(a =>
                    (!string.IsNullOrEmpty(a.Nombre) && a.Nombre.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(a.Apellidos) && a.Apellidos.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(a.NombreCompleto) && a.NombreCompleto.ToLower().Contains(searchLower)) ||
                    (a.NumeroSocio.HasValue && a.NumeroSocio.Value.ToString().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(a.DNI) && a.DNI.ToLower().Contains(searchLower)) ||
                    (!string.IsNullOrEmpty(a.CodigoBarras) && a.CodigoBarras.ToLower().Contains(searchLower))
                );
            }

            // Actualizar colección filtrada
            var filteredList = filtered.ToList();
            
            // If the count and the Ids match in the same order, the existing collection instance
            // is kept. Edits from AddOrUpdateAbonado keep Ids and so take this path.
            if (_abonadosFiltered.Count == filteredList.Count && 
                _abonadosFiltered.Zip(filteredList, (o, n) => o.Id == n.Id).All(b => b))
            {
                OnPropertyChanged(nameof(SubTitle));
                OnPropertyChanged(nameof(IsEmpty));
                return;
            }
            
            // Assigned to the field directly, bypassing the private setter, so the
            // AbonadosFiltered notification is raised explicitly.
            _abonadosFiltered = new ObservableCollection<Abonado>(filteredList);
            OnPropertyChanged(nameof(AbonadosFiltered));
            OnPropertyChanged(nameof(SubTitle));
            OnPropertyChanged(nameof(IsEmpty));
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                if (SetProperty(ref _isRefreshing, value))
                {
                    (RefreshCommand as RelayCommand)?.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Refresca los datos desde la base de datos
        /// </summary>
        private async Task RefreshAsync()
        {
            // Guards against a second call while a refresh is still running, independent of the
            // command's canExecute state.
            if (_isRefreshing) return;
            
            // Any earlier token source is cancelled before a new one is created for this refresh.
            _refreshCts?.Cancel();
            _refreshCts = new CancellationTokenSource();
            var cancellationToken = _refreshCts.Token;

            try
            {
                IsRefreshing = true;
                
                // Recargar el gestor con sus abonados desde la BD
                using (var db = new ClubDbContext())
                {
                    // The list is materialized with ToList inside the using block, before the
                    // context is disposed.
                    var abonados = db.Abonados
                        .Where(a => a.GestorId == _gestor.Id)
                        .OrderBy(a => a.NumeroSocio)
                        .ToList();
                    
                    // If the query throws, execution never reaches this point, so the previous
                    // list stays intact.
                    _abonadosSource.Clear();
                    foreach (var abonado in abonados)
                    {
                        _abonadosSource.Add(abonado);
                    }
                    
                    ApplyFilters();
                }
            }
            catch (OperationCanceledException)
            {
                // Operation was cancelled, do nothing
            }
            catch (Exception ex)
            {
                // Failures go to debug output and a modal error box; they are not rethrown.
                System.Diagnostics.Debug.WriteLine($"Error al refrescar abonados: {ex}");
                System.Windows.MessageBox.Show($"Error al refrescar los abonados: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
            finally
            {
                // Runs on every path, so the command is re-enabled even after an error.
                IsRefreshing = false;
            }
        }

        /// <summary>
        /// Actualiza un abonado en la lista
        /// </summary>
        public void AddOrUpdateAbonado(Abonado abonado)
        {
            if (abonado == null) return;
            
            // Matches by Id. A found instance is updated in place, so other references to it, such
            // as SelectedAbonado, still point at the same object; only the listed properties are
            // copied.
            var existing = _abonadosSource.FirstOrDefault(a => a.Id == abonado.Id);
            if (existing != null)
            {
                // Actualizar abonado existente
                existing.NumeroSocio = abonado.NumeroSocio;
                existing.Nombre = abonado.Nombre;
                existing.Apellidos = abonado.Apellidos;
                existing.DNI = abonado.DNI;
                existing.Email = abonado.Email;
                existing.Telefono = abonado.Telefono;
                existing.CodigoBarras = abonado.CodigoBarras;
                existing.Estado = abonado.Estado;
                existing.EstaPagado = abonado.EstaPagado;
            }
            else
            {
                _abonadosSource.Add(abonado);
            }
            
            ApplyFilters(); // Reaplicar filtros
        }
        
        /// <summary>
        /// Elimina un abonado de la lista
        /// </summary>
        public void RemoveAbonado(int abonadoId)
        {
            // An unknown Id is ignored and no filtering is rerun.
            var item = _abonadosSource.FirstOrDefault(a => a.Id == abonadoId);
            if (item != null)
            {
                _abonadosSource.Remove(item);
                ApplyFilters(); // Reaplicar filtros
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only the latest token source exists to cancel and dispose here, and only when
                // disposing is true.
                _refreshCts?.Cancel();
                _refreshCts?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
