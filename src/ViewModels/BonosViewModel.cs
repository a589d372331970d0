/*
 * Loads one season's vouchers (bonos) and voucher types from the database, shows them through a
 * filtered view, and opens dialogs that create, edit, generate, print and delete them.
 * CargarDatosAsync is the single reload path: it queries with a short-lived ClubDbContext and
 * then, on the UI dispatcher, replaces Bonos, rebuilds the type filter list and recomputes the
 * totals. Each filter property setter calls AplicarFiltros, which rebuilds the predicate on the
 * collection's default view. Dialog actions call CargarDatosAsync again afterwards, in most cases
 * only when the dialog returns true.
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
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.ViewModels;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// ViewModel principal para la gestión de bonos de la temporada
    /// </summary>
    public class BonosViewModel : BaseViewModel
    {
        /// <summary>
        /// Fixed for the view model's lifetime; both queries in CargarDatosAsync are limited to
        /// this season's Id.
        /// </summary>
        private readonly Temporada _temporada;
        private ObservableCollection<Bono> _bonos = new();
        private System.ComponentModel.ICollectionView? _bonosFiltrados;
        private Bono? _bonoSeleccionado;
        private string _filtroTexto = "";
        private int _totalBonos;
        private int _totalActivos;
        private int _totalAgotados;
        private int _totalCanjes;
        private int _totalTipos;
        private ObservableCollection<TipoBono> _tiposBonoFiltro = new();
        private TipoBono? _tipoBonoSeleccionadoFiltro;
        private ObservableCollection<string> _estadosFiltro = new() { "Todos", "Activo", "Agotado", "Cancelado", "Caducado" };
        private string _estadoSeleccionadoFiltro = "Todos";
        private string _statusMessage = "";

        public BonosViewModel(Temporada temporada)
        {
            _temporada = temporada;
            InitializeCommands();
            // The load is started but not awaited, so the constructor returns before any data
            // arrives; CargarDatosAsync catches its own exceptions.
            _ = CargarDatosAsync();
        }

        #region Propiedades

        public string Subtitulo => $"Temporada {_temporada.Nombre}";

        public ObservableCollection<Bono> Bonos
        {
            get => _bonos;
            // A new collection needs its own filtered view, so the setter reapplies the filters
            // right after storing it.
            set { SetProperty(ref _bonos, value); AplicarFiltros(); }
        }

        public System.ComponentModel.ICollectionView? BonosFiltrados
        {
            get => _bonosFiltrados;
            set => SetProperty(ref _bonosFiltrados, value);
        }

        public Bono? BonoSeleccionado
        {
            get => _bonoSeleccionado;
            set => SetProperty(ref _bonoSeleccionado, value);
        }

        public int TotalBonos
        {
            get => _totalBonos;
            set => SetProperty(ref _totalBonos, value);
        }

        public int TotalActivos
        {
            get => _totalActivos;
            set => SetProperty(ref _totalActivos, value);
        }

        public int TotalAgotados
        {
            get => _totalAgotados;
            set => SetProperty(ref _totalAgotados, value);
        }

        public int TotalCanjes
        {
            get => _totalCanjes;
            set => SetProperty(ref _totalCanjes, value);
        }

        public int TotalTipos
        {
            get => _totalTipos;
            set => SetProperty(ref _totalTipos, value);
        }

        public string FiltroTexto
        {
            get => _filtroTexto;
            // Reassigning the filter in AplicarFiltros makes the view re-evaluate every item, so
            // each filter change shows at once.
            set { SetProperty(ref _filtroTexto, value); AplicarFiltros(); }
        }

        public ObservableCollection<TipoBono> TiposBonoFiltro
        {
            get => _tiposBonoFiltro;
            set => SetProperty(ref _tiposBonoFiltro, value);
        }

        public TipoBono? TipoBonoSeleccionadoFiltro
        {
            get => _tipoBonoSeleccionadoFiltro;
            set { SetProperty(ref _tipoBonoSeleccionadoFiltro, value); AplicarFiltros(); }
        }

        public ObservableCollection<string> EstadosFiltro
        {
            get => _estadosFiltro;
            set => SetProperty(ref _estadosFiltro, value);
        }

        public string EstadoSeleccionadoFiltro
        {
            get => _estadoSeleccionadoFiltro;
            set { SetProperty(ref _estadoSeleccionadoFiltro, value); AplicarFiltros(); }
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set => SetProperty(ref _statusMessage, value);
        }

        #endregion

        #region Comandos

        public ICommand NuevoTipoBonoCommand { get; private set; } = null!;
        public ICommand GestionarTiposCommand { get; private set; } = null!;
        public ICommand GenerarBonosCommand { get; private set; } = null!;
        public ICommand ImprimirCommand { get; private set; } = null!;
        public ICommand EditarBonoCommand { get; private set; } = null!;
        public ICommand EliminarBonoCommand { get; private set; } = null!;
        public ICommand VerHistorialCommand { get; private set; } = null!;
        public ICommand LimpiarFiltrosCommand { get; private set; } = null!;
        public ICommand RefrescarCommand { get; private set; } = null!;

        private void InitializeCommands()
        {
            NuevoTipoBonoCommand = new RelayCommand(NuevoTipoBono);
            GestionarTiposCommand = new RelayCommand(GestionarTipos);
            GenerarBonosCommand = new RelayCommand(GenerarBonos);
            ImprimirCommand = new RelayCommand(Imprimir);
            EditarBonoCommand = new RelayCommand<Bono>(EditarBono);
            EliminarBonoCommand = new RelayCommand<Bono>(EliminarBono);
            VerHistorialCommand = new RelayCommand<Bono>(VerHistorial);
            LimpiarFiltrosCommand = new RelayCommand(LimpiarFiltros);
            // The task is discarded as in the constructor; load errors surface through the message
            // box inside CargarDatosAsync.
            RefrescarCommand = new RelayCommand(() => _ = CargarDatosAsync());
        }

        #endregion

        #region Carga de datos

        /// <summary>
        /// Runs two queries on one context, then applies all UI-bound changes in a single
        /// dispatcher call; any failure shows an error box and leaves the previous data on screen.
        /// </summary>
        private async Task CargarDatosAsync()
        {
            try
            {
                // Set before the first await, so it runs on the calling thread.
                StatusMessage = "Cargando bonos…";

                using var db = new ClubDbContext();

                // Canjes are included because TotalCanjes counts them, and TipoBono because the
                // text filter matches on the type name.
                var bonos = await db.Bonos
                    .Include(b => b.TipoBono)
                    .Include(b => b.Canjes)
                    .Where(b => b.TemporadaId == _temporada.Id)
                    .OrderByDescending(b => b.FechaCreacion)
                    .ToListAsync();

                var tipos = await db.TiposBono
                    .Where(t => t.TemporadaId == _temporada.Id)
                    .OrderBy(t => t.Nombre)
                    .ToListAsync();

                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Going through the property setter makes AplicarFiltros run for the new
                    // collection.
                    Bonos = new ObservableCollection<Bono>(bonos);

                    TiposBonoFiltro.Clear();
                    // Entry with Id 0 stands for "all types"; AplicarFiltros skips the type check
                    // when the selected Id is 0.
                    TiposBonoFiltro.Add(new TipoBono { Id = 0, Nombre = "Todos" });
                    foreach (var t in tipos) TiposBonoFiltro.Add(t);
                    // Every reload resets the type filter to "all", while the text and state
                    // filters keep their values.
                    TipoBonoSeleccionadoFiltro = TiposBonoFiltro[0];

                    TotalBonos = bonos.Count;
                    TotalActivos = bonos.Count(b => b.Estado == EstadoBono.Activo);
                    TotalAgotados = bonos.Count(b => b.Estado == EstadoBono.Agotado);
                    // Null Canjes count as zero; for example, three vouchers with 2, 0 and a null
                    // list give 2.
                    TotalCanjes = bonos.Sum(b => b.Canjes?.Count ?? 0);
                    TotalTipos = tipos.Count;

                    StatusMessage = $"{TotalBonos} bono(s) encontrado(s)";
                });
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(() =>
                    MessageBox.Show($"Error al cargar bonos: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error));
            }
        }

        #endregion

        #region Filtros

        /// <summary>
        /// Takes the default view of the current Bonos collection and replaces its predicate. The
        /// predicate reads the filter properties while it runs, so it always uses their current
        /// values. An item must pass the text, type and state checks together to be shown.
        /// </summary>
        private void AplicarFiltros()
        {
            var view = System.Windows.Data.CollectionViewSource.GetDefaultView(Bonos);
            view.Filter = obj =>
            {
                if (obj is not Bono b) return false;

                if (!string.IsNullOrWhiteSpace(FiltroTexto))
                {
                    // The match is case-insensitive and by substring: "ana" matches a beneficiary
                    // named "Ana López". A null field counts as no match, and an item is dropped
                    // only if none of the three fields match.
                    var f = FiltroTexto.ToLowerInvariant();
                    if ((b.CodigoBarras?.ToLowerInvariant().Contains(f) != true) &&
                        (b.BeneficiarioNombre?.ToLowerInvariant().Contains(f) != true) &&
                        (b.TipoBono?.Nombre?.ToLowerInvariant().Contains(f) != true))
                        return false;
                }

                // A null selection and the Id 0 placeholder both let every type through.
                if (TipoBonoSeleccionadoFiltro is { Id: not 0 } && b.TipoBonoId != TipoBonoSeleccionadoFiltro.Id)
                    return false;

                if (EstadoSeleccionadoFiltro != "Todos" && b.EstadoTexto != EstadoSeleccionadoFiltro)
                    return false;

                return true;
            };
            BonosFiltrados = view;
        }

        /// <summary>
        /// Each assignment goes through a setter, so the filters are reapplied up to three times.
        /// The type reset needs the placeholder to exist, which holds only after a load.
        /// </summary>
        private void LimpiarFiltros()
        {
            FiltroTexto = "";
            EstadoSeleccionadoFiltro = "Todos";
            if (TiposBonoFiltro.Count > 0) TipoBonoSeleccionadoFiltro = TiposBonoFiltro[0];
        }

        #endregion

        #region Comandos - Acciones

        private void NuevoTipoBono()
        {
            var win = new TipoBonoEditWindow(_temporada, null) { Owner = Application.Current.MainWindow };
            // Reloads only when the dialog returns true, so a cancelled dialog leaves the list
            // unchanged.
            if (win.ShowDialog() == true) _ = CargarDatosAsync();
        }

        private void GestionarTipos()
        {
            var win = new TiposBonoWindow(_temporada) { Owner = Application.Current.MainWindow };
            win.ShowDialog();
            // Reloads whatever the dialog result, since types may have been changed inside it.
            _ = CargarDatosAsync();
        }

        private void GenerarBonos()
        {
            var win = new BonosGenerarWindow(_temporada) { Owner = Application.Current.MainWindow };
            if (win.ShowDialog() == true) _ = CargarDatosAsync();
        }

        /// <summary>
        /// Selects from the full Bonos collection rather than the filtered view: active vouchers
        /// not yet marked printed, whatever filters are active.
        /// </summary>
        private void Imprimir()
        {
            // Imprimir bonos activos sin imprimir todavía
            var pendientes = Bonos.Where(b => b.Estado == EstadoBono.Activo && !b.Impreso).ToList();
            if (pendientes.Count == 0)
            {
                MessageBox.Show("No hay bonos activos sin imprimir.", "Aviso", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }
            var win = new PrintBonosWindow(pendientes) { Owner = Application.Current.MainWindow };
            win.ShowDialog();
        }

        private void EditarBono(Bono? bono)
        {
            if (bono == null) return;
            var win = new BonoEditWindow(bono) { Owner = Application.Current.MainWindow };
            if (win.ShowDialog() == true) _ = CargarDatosAsync();
        }

        /// <summary>
        /// Because it is async void, nothing awaits it, so every failure must be caught here. The
        /// confirmation box returns early on any answer other than Yes.
        /// </summary>
        private async void EliminarBono(Bono? bono)
        {
            if (bono == null) return;
            var conf = MessageBox.Show(
                $"¿Eliminar el bono {bono.CodigoBarras}?\nEsta acción no se puede deshacer.",
                "Confirmar eliminación", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (conf != MessageBoxResult.Yes) return;
            try
            {
                using var db = new ClubDbContext();
                // The voucher is looked up again by Id in a fresh context instead of removing the
                // displayed instance.
                var db2 = await db.Bonos.FindAsync(bono.Id);
                // If the row no longer exists, nothing is removed or logged, but the reload and
                // the status message below still run.
                if (db2 != null)
                {
                    db.Bonos.Remove(db2);
                    await db.SaveChangesAsync();
                    // Logged only after SaveChangesAsync completes, so a failed save leaves no
                    // history entry.
                    await HistorialService.LogAsync(
                        $"Bono eliminado: {bono.CodigoBarras}", "Bonos", "Bono", bono.Id);
                }
                // Awaited so that the message below replaces the count message that
                // CargarDatosAsync writes.
                await CargarDatosAsync();
                StatusMessage = $"Bono {bono.CodigoBarras} eliminado";
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al eliminar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void VerHistorial(Bono? bono)
        {
            if (bono == null) return;
            var win = new BonoHistorialWindow(bono) { Owner = Application.Current.MainWindow };
            win.ShowDialog();
        }

        #endregion
    }
}
