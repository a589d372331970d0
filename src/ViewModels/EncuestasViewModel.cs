/*
 * Lists the surveys of one season. Surveys load with their questions and responses, each is
 * wrapped as EncuestaExtendida, and the result is filtered by text and state into
 * EncuestasFiltradas for the view. Each command that changes data opens its own short-lived
 * ClubDbContext, reloads the row by Id and saves. It then reloads the whole list, so the in-memory
 * wrappers are never edited in place. A SignalR handler attached in the constructor reloads on
 * every new-response notification and is detached in Dispose. Export writes the completed
 * responses of one survey as CSV with a column per question.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace ClubManager.ViewModels
{
    public class EncuestasViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        /// <summary>
        /// _encuestas is the full loaded list and is replaced on every load. _encuestasFiltradas is
        /// what the view binds to, and ApplyFilters rebuilds it from _encuestas.
        /// </summary>
        private ObservableCollection<EncuestaExtendida> _encuestas = new();
        private ObservableCollection<EncuestaExtendida> _encuestasFiltradas = new();
        private EncuestaExtendida _selectedEncuesta;
        private string _searchText = "";
        /// <summary>
        /// Null means no state filter. Otherwise the value is compared with the integer value of
        /// EstadoEncuesta.
        /// </summary>
        private int? _filtroEstado;
        /// <summary>
        /// The delegate is stored so Dispose can remove this exact instance. A new lambda with the
        /// same body would not match and would leave the handler attached.
        /// </summary>
        private EventHandler<NotificacionEventArgs>? _alNotificar;

        public ObservableCollection<EncuestaExtendida> EncuestasFiltradas
        {
            get => _encuestasFiltradas;
            set => SetProperty(ref _encuestasFiltradas, value);
        }

        public EncuestaExtendida SelectedEncuesta
        {
            get => _selectedEncuesta;
            set => SetProperty(ref _selectedEncuesta, value);
        }

        public string SearchText
        {
            get => _searchText;
            set
            {
                // Filtering reruns only when SetProperty reports a change, so assigning the same
                // text does nothing.
                if (SetProperty(ref _searchText, value))
                {
                    ApplyFilters();
                }
            }
        }

        public int? FiltroEstado
        {
            get => _filtroEstado;
            set
            {
                if (SetProperty(ref _filtroEstado, value))
                {
                    ApplyFilters();
                }
            }
        }

        /// <summary>
        /// Counts come from the full list, not the filtered one, and are raised by hand after each
        /// load. With three surveys, one of them Activa, holding 4, 0 and 2 responses, this reads
        /// "Total: 3 encuestas | Activas: 1 | Respuestas: 6".
        /// </summary>
        public string SubTitle => $"Total: {_encuestas.Count} encuestas | " +
                                  $"Activas: {_encuestas.Count(e => e.Encuesta.Estado == EstadoEncuesta.Activa)} | " +
                                  $"Respuestas: {_encuestas.Sum(e => e.TotalRespuestas)}";

        /// <summary>
        /// False when the session has no permissions object.
        /// </summary>
        public bool CanEdit => UserSession.Instance.CurrentPermissions?.CanEdit ?? false;

        public ICommand NuevaEncuestaCommand { get; private set; }
        public ICommand EditarEncuestaCommand { get; private set; }
        public ICommand EliminarEncuestaCommand { get; private set; }
        public ICommand DuplicarEncuestaCommand { get; private set; }
        public ICommand CambiarEstadoCommand { get; private set; }
        public ICommand VerResultadosCommand { get; private set; }
        public ICommand ExportarResultadosCommand { get; private set; }
        public ICommand LimpiarFiltrosCommand { get; private set; }

        public EncuestasViewModel(Temporada temporada)
        {
            _temporada = temporada;

            if (App.SignalR != null)
            {
                // The handler is detached when the section closes (Dispose). It reloads on every
                // new-response notification, for any survey or season.
                _alNotificar = (_, args) =>
                {
                    if (args.Tipo == NotificacionTipo.NuevaRespuestaEncuesta)
                    {
                        // BeginInvoke runs the reload on the UI thread whatever thread raises the
                        // event, because the reload replaces collections the view is bound to.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(async () => await LoadDataAsync());
                    }
                };
                App.SignalR.NotificacionRecibida += _alNotificar;
            }

            InitializeCommands();
            // Fire-and-forget. LoadDataAsync catches its own errors and shows them in a message
            // box.
            _ = LoadDataAsync();
        }

        private void InitializeCommands()
        {
            // The CanExecute checks read CanEdit each time they run. Item commands also need a
            // non-null parameter, and export is disabled while TotalRespuestas is 0.
            NuevaEncuestaCommand = new RelayCommand(NuevaEncuesta, () => CanEdit);
            EditarEncuestaCommand = new RelayCommand<EncuestaExtendida>(EditarEncuesta, e => CanEdit && e != null);
            EliminarEncuestaCommand = new RelayCommand<EncuestaExtendida>(EliminarEncuesta, e => CanEdit && e != null);
            DuplicarEncuestaCommand = new RelayCommand<EncuestaExtendida>(DuplicarEncuesta, e => CanEdit && e != null);
            CambiarEstadoCommand = new RelayCommand<EncuestaExtendida>(CambiarEstado, e => CanEdit && e != null);
            VerResultadosCommand = new RelayCommand<EncuestaExtendida>(VerResultados, e => e != null);
            ExportarResultadosCommand = new RelayCommand<EncuestaExtendida>(ExportarResultados, e => e != null && e.TotalRespuestas > 0);
            LimpiarFiltrosCommand = new RelayCommand(() =>
            {
                SearchText = "";
                FiltroEstado = null;
            });
        }

        private async System.Threading.Tasks.Task LoadDataAsync()
        {
            try
            {
                using var context = new ClubDbContext();
                
                // Loads only this season's surveys, sorted by Orden and then by name for equal
                // Orden.
                var encuestas = await context.Encuestas
                    .Include(e => e.Preguntas)
                    .Include(e => e.Respuestas)
                    .Where(e => e.TemporadaId == _temporada.Id)
                    .OrderBy(e => e.Orden)
                    .ThenBy(e => e.Nombre)
                    .ToListAsync();

                _encuestas = new ObservableCollection<EncuestaExtendida>(
                    encuestas.Select(e => new EncuestaExtendida(e))
                );
                
                ApplyFilters();
                OnPropertyChanged(nameof(SubTitle));
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al cargar encuestas: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void ApplyFilters()
        {
            // The two filters combine with AND. The search is case-insensitive because both sides
            // are lower-cased, and it matches the name or the description. For example "socio"
            // matches "Encuesta Socios", while a null description never matches.
            var filtered = _encuestas.AsEnumerable();

            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                var search = SearchText.ToLower();
                filtered = filtered.Where(e =>
                    e.Nombre.ToLower().Contains(search) ||
                    (e.Descripcion?.ToLower().Contains(search) ?? false)
                );
            }

            if (FiltroEstado.HasValue)
            {
                filtered = filtered.Where(e => (int)e.Encuesta.Estado == FiltroEstado.Value);
            }

            // A new collection is assigned, not edited in place, so the setter's notification
            // makes the view rebind.
            EncuestasFiltradas = new ObservableCollection<EncuestaExtendida>(filtered);
        }

        private void NuevaEncuesta()
        {
            // The new survey only carries its season Id. The edit window does any saving, and the
            // list reloads only when the dialog returns true.
            var encuesta = new Encuesta { TemporadaId = _temporada.Id };
            var window = new EncuestaEditWindow(_temporada, encuesta);
            var result = window.ShowDialog();
            if (result == true)
            {
                _ = LoadDataAsync();
            }
        }

        private void EditarEncuesta(EncuestaExtendida item)
        {
            if (item == null) return;

            var window = new EncuestaEditWindow(_temporada, item.Encuesta);
            var result = window.ShowDialog();
            if (result == true)
            {
                _ = LoadDataAsync();
            }
        }

        private async void EliminarEncuesta(EncuestaExtendida item)
        {
            if (item == null) return;

            // When there are responses, the confirmation text names their count.
            var mensaje = item.TotalRespuestas > 0
                ? $"La encuesta '{item.Nombre}' tiene {item.TotalRespuestas} respuestas.\n\n¿Eliminar encuesta Y todas sus respuestas?"
                : $"¿Eliminar la encuesta '{item.Nombre}'?";

            var result = System.Windows.MessageBox.Show(mensaje, "Confirmar", 
                System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Warning);

            if (result != System.Windows.MessageBoxResult.Yes) return;

            try
            {
                using var context = new ClubDbContext();
                // The row is fetched again in this context so Remove acts on a tracked entity. If
                // it is already gone, nothing happens and no message appears.
                var encuesta = await context.Encuestas.FirstOrDefaultAsync(e => e.Id == item.Id);
                if (encuesta != null)
                {
                    context.Encuestas.Remove(encuesta);
                    await context.SaveChangesAsync();
                    await HistorialService.LogAsync($"Eliminada encuesta: {item.Nombre}", "Encuestas", "Encuesta", item.Id);
                    _ = LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al eliminar: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private async void DuplicarEncuesta(EncuestaExtendida item)
        {
            if (item == null) return;

            try
            {
                using var context = new ClubDbContext();
                // The graph is loaded untracked. Setting every Id to 0 and then calling Add makes
                // EF insert the survey, its questions and their options as new rows with new keys,
                // filling foreign keys from the navigations. Responses are not loaded, so the copy
                // starts with none.
                var original = await context.Encuestas
                    .Include(e => e.Preguntas)
                        .ThenInclude(p => p.Opciones)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(e => e.Id == item.Id);

                if (original == null) return;

                // Clonar
                original.Id = 0;
                original.Nombre = $"{original.Nombre} (Copia)";
                // The copy starts as a draft with a new creation time. A survey named "Socios" is
                // copied as "Socios (Copia)".
                original.Estado = EstadoEncuesta.Borrador;
                original.FechaCreacion = DateTime.UtcNow;

                foreach (var pregunta in original.Preguntas)
                {
                    pregunta.Id = 0;
                    foreach (var opcion in pregunta.Opciones)
                        opcion.Id = 0;
                }

                context.Encuestas.Add(original);
                await context.SaveChangesAsync();
                // After SaveChangesAsync, original.Id holds the generated key, so the log entry
                // points at the copy.
                await HistorialService.LogAsync($"Duplicada encuesta: {item.Nombre}", "Encuestas", "Encuesta", original.Id);
                _ = LoadDataAsync();

                System.Windows.MessageBox.Show($"Encuesta duplicada como '{original.Nombre}'.", "Éxito",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al duplicar: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private async void CambiarEstado(EncuestaExtendida item)
        {
            if (item == null) return;

            // Cycles Borrador → Activa → Cerrada → Archivada → Borrador, and any other value goes
            // to Borrador. The current state is read from the loaded wrapper, not from the
            // database.
            var nuevoEstado = item.Encuesta.Estado switch
            {
                EstadoEncuesta.Borrador => EstadoEncuesta.Activa,
                EstadoEncuesta.Activa => EstadoEncuesta.Cerrada,
                EstadoEncuesta.Cerrada => EstadoEncuesta.Archivada,
                EstadoEncuesta.Archivada => EstadoEncuesta.Borrador,
                _ => EstadoEncuesta.Borrador
            };

            try
            {
                using var context = new ClubDbContext();
                // Only Estado is changed on a freshly loaded row, so other columns keep their
                // stored values.
                var encuesta = await context.Encuestas.FirstOrDefaultAsync(e => e.Id == item.Id);
                if (encuesta != null)
                {
                    encuesta.Estado = nuevoEstado;
                    await context.SaveChangesAsync();
                    await HistorialService.LogAsync($"Encuesta '{item.Nombre}' → {nuevoEstado}", "Encuestas", "Encuesta", item.Id);
                    _ = LoadDataAsync();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void VerResultados(EncuestaExtendida item)
        {
            if (item == null) return;

            var window = new EncuestaResultadosWindow(item.Encuesta);
            window.ShowDialog();
        }

        private async void ExportarResultados(EncuestaExtendida item)
        {
            if (item == null) return;

            try
            {
                using var context = new ClubDbContext();
                // The filtered includes bring questions in Orden order, which sets the column
                // order, and only completed responses with their details.
                var encuesta = await context.Encuestas
                    .Include(e => e.Preguntas.OrderBy(p => p.Orden))
                        .ThenInclude(p => p.Opciones)
                    .Include(e => e.Respuestas.Where(r => r.Completada))
                        .ThenInclude(r => r.Detalles)
                    .AsNoTracking()
                    .FirstOrDefaultAsync(e => e.Id == item.Id);

                if (encuesta == null) return;

                // The suggested name is the survey name plus today's date as yyyyMMdd.
                var dialog = new SaveFileDialog
                {
                    FileName = $"encuesta_{encuesta.Nombre}_{DateTime.Now:yyyyMMdd}.csv",
                    Filter = "CSV|*.csv"
                };

                if (dialog.ShowDialog() != true) return;

                var sb = new StringBuilder();
                
                // Header
                var headers = new List<string> { "Fecha", "Nombre", "Email" };
                headers.AddRange(encuesta.Preguntas.Select(p => p.Texto));
                // Every cell is wrapped in quotes with inner quotes doubled, so commas and quotes
                // in text survive. A question text of Le gusta "X" becomes "Le gusta ""X""", and a
                // null text becomes an empty quoted cell.
                sb.AppendLine(string.Join(",", headers.Select(h => $"\"{h?.Replace("\"", "\"\"")}\"")));

                // Data
                foreach (var respuesta in encuesta.Respuestas)
                {
                    // Fixed leading columns are the date as dd/MM/yyyy HH:mm, the name ("Anónimo"
                    // when null) and the email, left empty when null.
                    var row = new List<string>
                    {
                        $"\"{respuesta.FechaRespuesta:dd/MM/yyyy HH:mm}\"",
                        $"\"{(respuesta.NombreRespondente ?? "Anónimo").Replace("\"", "\"\"")}\"",
                        $"\"{respuesta.EmailRespondente?.Replace("\"", "\"\"")}\""
                    };

                    foreach (var pregunta in encuesta.Preguntas)
                    {
                        // The first detail decides the value kind: option, number, date, then
                        // text. Only options use every detail, joined with "; ". For example two
                        // details pointing to options "Rojo" and "Azul" give "Rojo; Azul", and an
                        // option Id not found gives an empty piece. A question with no detail
                        // gives an empty cell.
                        var detalles = respuesta.Detalles.Where(d => d.PreguntaId == pregunta.Id).ToList();
                        string valor;
                        if (detalles.Count == 0) valor = "";
                        else if (detalles.First().OpcionId.HasValue)
                            valor = string.Join("; ", detalles.Select(d => pregunta.Opciones.FirstOrDefault(o => o.Id == d.OpcionId)?.Texto ?? ""));
                        else if (detalles.First().ValorNumerico.HasValue)
                            valor = detalles.First().ValorNumerico.Value.ToString("G");
                        else if (detalles.First().ValorFecha.HasValue)
                            valor = detalles.First().ValorFecha.Value.ToString("dd/MM/yyyy");
                        else valor = detalles.First().TextoRespuesta ?? "";
                        row.Add($"\"{valor.Replace("\"", "\"\"")}\"");
                    }

                    sb.AppendLine(string.Join(",", row));
                }

                // Encoding.UTF8 writes a byte-order mark at the start of the file.
                await File.WriteAllTextAsync(dialog.FileName, sb.ToString(), Encoding.UTF8);

                // The count is of completed responses only, because of the filtered include.
                HistorialService.Log($"Exportadas {encuesta.Respuestas.Count} respuestas de '{encuesta.Nombre}'", "Exportacion");
                System.Windows.MessageBox.Show($"Exportadas {encuesta.Respuestas.Count} respuestas.", "Éxito",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error: {ex.Message}", "Error",
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Detaches the same delegate stored in the constructor. When it is null, the removal
            // does nothing.
            if (disposing && App.SignalR != null) App.SignalR.NotificacionRecibida -= _alNotificar;
            base.Dispose(disposing);
        }
    }
}
