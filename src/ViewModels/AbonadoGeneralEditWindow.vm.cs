/*
 * Backs the WPF dialog that creates or edits one general subscriber (AbonadoGeneral) in a season,
 * and can also create many of them in a batch. The constructor fills the gestor and
 * subscription-type lists for the season from a fresh database context, then either copies an
 * existing entity into the form or proposes a new number and barcode. Property setters run
 * validation. Every property change calls CommandManager.InvalidateRequerySuggested, which makes
 * the save and batch commands re-check whether they can run. Saving writes through a new context,
 * logs to HistorialService and closes the owning window. The batch path builds all entities on a
 * background task and stores them in one SaveChanges call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using ClubManager.Commands;
using ClubManager.Models;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// The IDataErrorInfo indexer exposes the two error strings kept by the Validate methods, so
    /// bindings show the same messages that CanSave checks.
    /// </summary>
    public class AbonadoGeneralEditViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Null when creating. When editing, its Id is used to reload the tracked entity on save
        /// and to exclude the record itself from the duplicate-number check.
        /// </summary>
        private readonly AbonadoGeneral? _original;
        private readonly bool _isEditing;
        private readonly Temporada _temporada;
        /// <summary>
        /// Every database access opens its own short-lived context from this factory and disposes
        /// it at the end of that method, so no context outlives a single operation.
        /// </summary>
        private readonly Func<Data.ClubDbContext> _contextFactory;
        private bool _impreso;
        private bool _estaPagado;
        private int _progresoLote;
        private int _totalLote;
        private bool _mostrandoProgresoLote;
        /// <summary>
        /// Exists only while a batch is running; CancelarLote signals it and the batch's finally
        /// block clears it.
        /// </summary>
        private System.Threading.CancellationTokenSource? _loteCts;

        private Gestor? _gestorSeleccionado;
        public Gestor? GestorSeleccionado
        {
            get => _gestorSeleccionado;
            set => SetProperty(ref _gestorSeleccionado, value);
        }

        private TipoAbono? _tipoAbonoSeleccionado;
        public TipoAbono? TipoAbonoSeleccionado
        {
            get => _tipoAbonoSeleccionado;
            set => SetProperty(ref _tipoAbonoSeleccionado, value);
        }

        /// <summary>
        /// True in create mode, meaning no entity was passed to the constructor.
        /// </summary>
        public bool IsNew => !_isEditing;

        public event EventHandler<bool>? SaveCompleted;
        public event EventHandler? LoteCompleted;

        // ==================== Propiedades de ventana ====================
        private string _windowTitle = "";
        public string WindowTitle { get => _windowTitle; set => SetProperty(ref _windowTitle, value); }

        private string _subTitle = "";
        public string SubTitle { get => _subTitle; set => SetProperty(ref _subTitle, value); }

        // ==================== Propiedades de formulario ====================
        private string _numeroSocio = "";
        /// <summary>
        /// Each real change to the number runs a database query for duplicates inside the season.
        /// </summary>
        public string NumeroSocio { get => _numeroSocio; set { if (SetProperty(ref _numeroSocio, value)) ValidateNumeroSocio(); } }

        private string _nombre = "";
        public string Nombre { get => _nombre; set { if (SetProperty(ref _nombre, value)) ValidateNombre(); } }

        private EstadoAbonadoGeneral _estado = EstadoAbonadoGeneral.Activo;
        public EstadoAbonadoGeneral Estado { get => _estado; set => SetProperty(ref _estado, value); }

        /// <summary>
        /// Two-way bool view of Estado for a checkbox: true maps to Activo, false to Inactivo, and
        /// any other state reads as false.
        /// </summary>
        public bool EsActivo
        {
            get => Estado == EstadoAbonadoGeneral.Activo;
            set => Estado = value ? EstadoAbonadoGeneral.Activo : EstadoAbonadoGeneral.Inactivo;
        }

        private string _codigoBarras = "";
        public string CodigoBarras { get => _codigoBarras; set => SetProperty(ref _codigoBarras, value); }

        private string _observaciones = "";
        public string Observaciones { get => _observaciones; set => SetProperty(ref _observaciones, value); }

        private DateTime _fechaCreacion = DateTime.UtcNow;
        public DateTime FechaCreacion { get => _fechaCreacion; set => SetProperty(ref _fechaCreacion, value); }

        public bool Impreso { get => _impreso; set => SetProperty(ref _impreso, value); }

        public bool EstaPagado { get => _estaPagado; set => SetProperty(ref _estaPagado, value); }

        // ==================== Validación ====================
        public string Error => "";

        /// <summary>
        /// Only NumeroSocio and Nombre carry errors; every other column reports an empty string,
        /// meaning valid.
        /// </summary>
        public string this[string columnName] => columnName switch
        {
            "NumeroSocio" => NumeroSocioError,
            "Nombre" => NombreError,
            _ => ""
        };

        private string _numeroSocioError = "";
        public string NumeroSocioError
        {
            get => _numeroSocioError;
            // Raising HasNumeroSocioError alongside lets the bound error label switch visibility
            // whenever the message changes.
            private set { if (SetProperty(ref _numeroSocioError, value)) OnPropertyChanged(nameof(HasNumeroSocioError)); }
        }

        private string _nombreError = "";
        public string NombreError
        {
            get => _nombreError;
            private set { if (SetProperty(ref _nombreError, value)) OnPropertyChanged(nameof(HasNombreError)); }
        }

        /// <summary>
        /// A Visibility value lets the error label bind directly without a converter: Collapsed
        /// when there is no message.
        /// </summary>
        public Visibility HasNumeroSocioError => string.IsNullOrEmpty(NumeroSocioError) ? Visibility.Collapsed : Visibility.Visible;
        public Visibility HasNombreError => string.IsNullOrEmpty(NombreError) ? Visibility.Collapsed : Visibility.Visible;

        // ==================== Creación por lote ====================
        private int _cantidadLote = 1;
        public int CantidadLote
        {
            get => _cantidadLote;
            // CrearLoteCommand's can-execute depends on this value, so requery is triggered as
            // soon as the quantity changes.
            set { if (SetProperty(ref _cantidadLote, value)) CommandManager.InvalidateRequerySuggested(); }
        }

        private string _loteStatus = "";
        public string LoteStatus { get => _loteStatus; set => SetProperty(ref _loteStatus, value); }

        public int ProgresoLote { get => _progresoLote; set => SetProperty(ref _progresoLote, value); }
        public int TotalLote { get => _totalLote; set => SetProperty(ref _totalLote, value); }
        public bool MostrandoProgresoLote { get => _mostrandoProgresoLote; set => SetProperty(ref _mostrandoProgresoLote, value); }

        // ==================== Commands & Collections ====================
        public ICommand SaveCommand { get; private set; } = null!;
        public ICommand CrearLoteCommand { get; private set; } = null!;
        public ICommand CancelarLoteCommand { get; private set; } = null!;

        /// <summary>
        /// Filled once by LoadGestoresTemporada and replaced, not modified in place, which is why
        /// that method raises PropertyChanged for it.
        /// </summary>
        public ObservableCollection<Gestor> GestoresTemporada { get; private set; } = new();
        public ObservableCollection<TipoAbono> TiposAbonoTemporada { get; private set; } = new();

        // ==================== Constructor ====================
        public AbonadoGeneralEditViewModel(Temporada temporada, AbonadoGeneral? abonadoGeneral = null, Func<Data.ClubDbContext>? contextFactory = null)
        {
            _temporada = temporada;
            _original = abonadoGeneral;
            _isEditing = abonadoGeneral != null;
            // Without an injected factory, each access creates a new default ClubDbContext.
            _contextFactory = contextFactory ?? (() => new Data.ClubDbContext());

            // Commands are created first because the setters called below raise PropertyChanged,
            // and that can make WPF requery the commands.
            InitializeCommands();
            InitializeUI();
            // The lists must be loaded before LoadAbonadoGeneralData, which picks the selected
            // gestor and type from these collections by Id. If loaded later, both selections would
            // stay null.
            LoadGestoresTemporada();
            LoadTiposAbonoTemporada();

            if (_isEditing && abonadoGeneral != null)
            {
                LoadAbonadoGeneralData(abonadoGeneral);
            }
            else
            {
                // Setting NumeroSocio through its property also runs the duplicate check against
                // the proposed number.
                NumeroSocio = GenerateNextNumeroSocio();
                CodigoBarras = GenerateCodigoBarras();
                FechaCreacion = DateTime.UtcNow;
                Estado = EstadoAbonadoGeneral.Activo;
                Impreso = false;
                EstaPagado = false;
            }
        }

        // ==================== Inicialización ====================
        private void InitializeCommands()
        {
            // Save is enabled only while both error strings are empty and the number is not blank.
            SaveCommand = new RelayCommand(SaveAbonadoGeneral, CanSave);
            // Disabled while a batch is running, so a second batch cannot start over the first
            // one's CancellationTokenSource.
            CrearLoteCommand = new RelayCommand(CrearAbonadosLote, () => CantidadLote > 0 && !MostrandoProgresoLote);
            CancelarLoteCommand = new RelayCommand(CancelarLote, () => MostrandoProgresoLote);
        }

        private void InitializeUI()
        {
            if (_isEditing)
            {
                WindowTitle = "✏️ Editar Abonado General";
                SubTitle = "Modifica los datos del abono general";
            }
            else
            {
                WindowTitle = "➕ Nuevo Abonado General";
                SubTitle = "Introduce los datos del abono general";
            }
        }

        private void LoadAbonadoGeneralData(AbonadoGeneral a)
        {
            NumeroSocio = a.NumeroSocio;
            Nombre = a.Nombre;
            Estado = a.Estado;
            CodigoBarras = a.CodigoBarras;
            Observaciones = a.Observaciones;
            FechaCreacion = a.FechaCreacion;
            Impreso = a.Impreso;
            EstaPagado = a.EstaPagado;

            // A stored Id that is not among this season's gestores gives a null selection, and
            // saving then writes a null GestorId.
            GestorSeleccionado = a.GestorId.HasValue ? GestoresTemporada.FirstOrDefault(g => g.Id == a.GestorId) : null;
            TipoAbonoSeleccionado = a.TipoAbonoId.HasValue ? TiposAbonoTemporada.FirstOrDefault(t => t.Id == a.TipoAbonoId) : null;
        }

        // ==================== Carga de datos ====================
        private void LoadGestoresTemporada()
        {
            try
            {
                using var context = _contextFactory();
                // Only this season's gestores, sorted by name, are offered. On any exception the
                // form still opens, with an empty list.
                var gestores = context.Set<Gestor>()
                    .Where(g => g.TemporadaId == _temporada.Id)
                    .OrderBy(g => g.Nombre)
                    .ToList();
                GestoresTemporada = new ObservableCollection<Gestor>(gestores);
                OnPropertyChanged(nameof(GestoresTemporada));
            }
            catch (Exception)
            {
                GestoresTemporada = new ObservableCollection<Gestor>();
            }
        }

        private void LoadTiposAbonoTemporada()
        {
            try
            {
                using var context = _contextFactory();
                var tipos = context.Set<TipoAbono>()
                    .Where(t => t.TemporadaId == _temporada.Id)
                    .OrderBy(t => t.Nombre)
                    .ToList();
                TiposAbonoTemporada = new ObservableCollection<TipoAbono>(tipos);
                OnPropertyChanged(nameof(TiposAbonoTemporada));
            }
            catch (Exception)
            {
                TiposAbonoTemporada = new ObservableCollection<TipoAbono>();
            }
        }

        // ==================== Generación de IDs ====================
        private string GenerateNextNumeroSocio()
        {
            try
            {
                using var context = _contextFactory();
                // The prefix filter runs in the database. AsEnumerable then moves the parsing to
                // memory, because slicing off "AB" and int.TryParse cannot be translated to SQL.
                int max = context.Set<AbonadoGeneral>()
                    .Where(a => a.TemporadaId == _temporada.Id && a.NumeroSocio.StartsWith("AB"))
                    .Select(a => a.NumeroSocio)
                    .AsEnumerable()
                    .Select(s => { int num; return int.TryParse(s[2..], out num) ? num : 0; })
                    .DefaultIfEmpty(0)
                    .Max();
                // Example: existing AB00007, AB00012 and ABX parse to 7, 12 and 0, so the result
                // is AB00013. D5 pads to five digits; past 99999 the number simply grows longer.
                // If the query fails, the result falls back to AB00001.
                return $"AB{max + 1:D5}";
            }
            catch { return "AB00001"; }
        }

        /// <summary>
        /// Builds a 12-character code, each character drawn from the 36 digits and capital letters
        /// using the shared thread-safe Random, which allows 36^12 possible values.
        /// </summary>
        private static string GenerateCodigoBarras()
        {
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            Span<char> buffer = stackalloc char[12];
            var random = Random.Shared;
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = chars[random.Next(chars.Length)];
            return new string(buffer);
        }

        // ==================== Validación ====================
        private void ValidateNumeroSocio()
        {
            // The error is cleared first, so a value that is now valid removes an earlier message.
            NumeroSocioError = "";
            if (string.IsNullOrWhiteSpace(NumeroSocio))
            {
                NumeroSocioError = "El número es obligatorio";
                return;
            }

            using var context = _contextFactory();
            bool exists = context.Set<AbonadoGeneral>()
                .Any(a => a.TemporadaId == _temporada.Id && a.NumeroSocio == NumeroSocio && (_original == null || a.Id != _original.Id));
            if (exists)
                NumeroSocioError = "Número ya existente en la temporada";
        }

        private void ValidateNombre()
        {
            NombreError = string.IsNullOrWhiteSpace(Nombre) ? "El nombre es obligatorio" : "";
        }

        private bool CanSave()
        {
            // NombreError is set only when Nombre changes, so a new form whose name was never
            // touched can still be saved.
            return string.IsNullOrEmpty(NumeroSocioError) && string.IsNullOrEmpty(NombreError) && !string.IsNullOrWhiteSpace(NumeroSocio);
        }

        private void SaveAbonadoGeneral()
        {
            try
            {
                using var context = _contextFactory();

                // A blank or duplicate number is replaced with the next free one before
                // validating. Assigning through the property re-runs the duplicate check.
                if (string.IsNullOrWhiteSpace(NumeroSocio) || NumeroSocioError.Length > 0)
                    NumeroSocio = GenerateNextNumeroSocio();

                // Checked again after the possible regeneration, since the new number may itself
                // fail validation, or the name may be in error.
                if (!CanSave())
                {
                    MessageBox.Show("Corrige los errores antes de guardar.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                AbonadoGeneral abonado;
                if (_isEditing && _original != null)
                {
                    // The entity is reloaded in this context so SaveChanges updates the tracked
                    // row. First throws if it was deleted meanwhile, and the catch below reports
                    // that failure.
                    abonado = context.Set<AbonadoGeneral>().First(a => a.Id == _original.Id);
                }
                else
                {
                    // The creation date and season are set only here, so edits never change them,
                    // and the form's FechaCreacion is not copied back.
                    abonado = new AbonadoGeneral { FechaCreacion = DateTime.UtcNow, TemporadaId = _temporada.Id };
                    context.Set<AbonadoGeneral>().Add(abonado);
                }

                abonado.NumeroSocio = NumeroSocio.Trim();
                // An empty name is stored as "General", the same default the batch path uses.
                abonado.Nombre = string.IsNullOrWhiteSpace(Nombre) ? "General" : Nombre.Trim();
                abonado.Estado = Estado;
                abonado.GestorId = GestorSeleccionado?.Id;
                abonado.TipoAbonoId = TipoAbonoSeleccionado?.Id;
                abonado.CodigoBarras = string.IsNullOrWhiteSpace(CodigoBarras) ? GenerateCodigoBarras() : CodigoBarras.Trim();
                abonado.Observaciones = Observaciones?.Trim() ?? "";
                abonado.Impreso = Impreso;
                abonado.EstaPagado = EstaPagado;

                // After SaveChanges, a newly added entity carries its database-assigned Id, which
                // the history entry below records.
                context.SaveChanges();

                Services.HistorialService.Log(
                    _isEditing ? "Editado abonado general: " + abonado.NumeroSocio + " - " + abonado.Nombre : "Creado abonado general: " + abonado.NumeroSocio + " - " + abonado.Nombre,
                    "AbonadosGenerales", "AbonadoGeneral", abonado.Id, null, "ok");

                // The event fires before the window closes, so listeners can react while the view
                // model is still attached to it.
                SaveCompleted?.Invoke(this, true);
                CloseWindow(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error al guardar: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                SaveCompleted?.Invoke(this, false);
            }
        }

        // ==================== Creación por lote ====================
        private async void CrearAbonadosLote()
        {
            // Guards against a direct call with a non-positive quantity; the command's can-execute
            // already blocks this from the UI.
            if (CantidadLote < 1)
            {
                LoteStatus = "Cantidad inválida.";
                return;
            }

            // A new source is made per batch. CancelarLote reaches it through the field, while the
            // loop observes the copied token.
            _loteCts = new System.Threading.CancellationTokenSource();
            var token = _loteCts.Token;

            MostrandoProgresoLote = true;
            ProgresoLote = 0;
            TotalLote = CantidadLote;
            LoteStatus = "Creando...";

            int creados = 0, saltados = 0;

            try
            {
                // The queries and the loop run on a thread-pool thread so the dialog stays
                // responsive. Passing the token makes a cancellation requested before the task
                // starts end it immediately.
                await System.Threading.Tasks.Task.Run(() =>
                {
                    using var context = _contextFactory();

                    // All existing AB numbers are read once; the maximum and the set of used
                    // numbers below are then computed in memory.
                    var existentes = context.Set<AbonadoGeneral>()
                        .Where(a => a.TemporadaId == _temporada.Id && a.NumeroSocio.StartsWith("AB"))
                        .Select(a => a.NumeroSocio).ToList();
                    var usados = new HashSet<string>(existentes);

                    // Same parsing rule as GenerateNextNumeroSocio. Example: a maximum of 12 and a
                    // quantity of 3 produce AB00013, AB00014 and AB00015.
                    int max = existentes.AsEnumerable()
                        .Select(s => { int n; return int.TryParse(s[2..], out n) ? n : 0; })
                        .DefaultIfEmpty(0)
                        .Max();

                    string nombreBase = string.IsNullOrWhiteSpace(Nombre) ? "General" : Nombre.Trim();
                    var lote = new List<AbonadoGeneral>(CantidadLote);

                    for (int i = 0; i < CantidadLote; i++)
                    {
                        // Cancellation is checked once per item. Once the loop ends, SaveChanges
                        // runs without the token.
                        token.ThrowIfCancellationRequested();
                        max++;
                        string numSocio = $"AB{max:D5}";
                        // A number already in the set is counted as skipped and not replaced, so
                        // the batch then holds fewer than CantidadLote entities.
                        if (usados.Contains(numSocio)) { saltados++; continue; }
                        usados.Add(numSocio);

                        var a = new AbonadoGeneral
                        {
                            NumeroSocio = numSocio,
                            Nombre = nombreBase,
                            Estado = Estado,
                            GestorId = GestorSeleccionado?.Id,
                            TipoAbonoId = TipoAbonoSeleccionado?.Id,
                            CodigoBarras = GenerateCodigoBarras(),
                            Observaciones = Observaciones?.Trim() ?? "",
                            FechaCreacion = DateTime.UtcNow,
                            Impreso = Impreso,
                            EstaPagado = EstaPagado,
                            TemporadaId = _temporada.Id
                        };
                        lote.Add(a);
                        creados++;

                        // Progress is pushed every 5 items and on the last one. Example: a
                        // quantity of 12 reports 5, 10 and 12.
                        if (creados % 5 == 0 || creados == CantidadLote)
                        {
                            // ProgressoLote is bound to the UI, so it is set through the
                            // dispatcher rather than from the worker thread.
                            Application.Current.Dispatcher.BeginInvoke(() => ProgresoLote = creados);
                        }
                    }

                    // All entities are added at once and stored in a single SaveChanges call, so
                    // cancelling during the loop stores none of them.
                    if (lote.Count > 0)
                        context.Set<AbonadoGeneral>().AddRange(lote);
                    context.SaveChanges();

                }, token);

                // Logged only after the background task finished without an exception; a cancelled
                // or failed batch skips the log.
                Services.HistorialService.Log(
                    $"Creados {creados} abonados generales en lote",
                    "AbonadosGenerales",
                    null, null, $"Saltados: {saltados}", "ok");

                LoteStatus = $"Creados {creados}. Saltados {saltados}.";
            }
            catch (OperationCanceledException)
            {
                LoteStatus = "Cancelado.";
            }
            catch (Exception ex)
            {
                LoteStatus = "Error: " + ex.Message;
            }
            finally
            {
                // Runs on every outcome: it hides progress (which also re-enables CrearLoteCommand
                // through requery), notifies listeners and drops the source so cancel has nothing
                // to signal.
                MostrandoProgresoLote = false;
                LoteCompleted?.Invoke(this, EventArgs.Empty);
                _loteCts = null;
            }
        }

        private void CancelarLote()
        {
            // Does nothing when no batch is running, because the field is null then.
            _loteCts?.Cancel();
        }

        private void CloseWindow(bool result)
        {
            // Finds the edit window bound to this exact view model, sets its dialog result and
            // closes it. If none matches, nothing happens.
            foreach (Window w in Application.Current.Windows)
            {
                if (w is AbonadoGeneralEditWindow && w.DataContext == this)
                {
                    w.DialogResult = result;
                    w.Close();
                    return;
                }
            }
        }

        // ==================== INotifyPropertyChanged ====================
        private bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // Equal values return false without raising an event, which is why setters that chain
            // validation or requery run those steps only on real changes.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            // Every property change except the two title texts makes WPF re-evaluate all command
            // can-execute checks.
            if (propertyName != nameof(WindowTitle) && propertyName != nameof(SubTitle))
                CommandManager.InvalidateRequerySuggested();
        }
    }
}
