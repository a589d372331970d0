/*
 * Backs a survey editing dialog. It holds the survey's settings and an editable list of questions
 * with their options, loads an existing survey when the given entity's Id is nonzero, and writes
 * everything back through one database context on save. The question and option commands change
 * only the in-memory collections; removals and moves renumber Orden from position, and additions
 * and removals re-raise ResumenPreguntas. On save, an existing survey is reloaded with its
 * questions and options, rows no longer present in the dialog are removed, fields are copied onto
 * the tracked rows, and items with Id 0 are added before a single SaveChangesAsync.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels;

/// <summary>ViewModel del diálogo de edición de encuestas (diseñador de preguntas)</summary>
public class EncuestaEditViewModel : BaseViewModel
{
    /// <summary>
    /// Only its Id is read, to decide whether the dialog is new and which row CargarDatos loads.
    /// </summary>
    private readonly Encuesta _encuesta;
    /// <summary>
    /// Only its Id is used, as the TemporadaId of a newly created survey.
    /// </summary>
    private readonly Temporada _temporada;
    private readonly bool _isNew;
    /// <summary>
    /// Stays 0 until CargarDatos finds the row; Guardar looks up an existing survey by this value,
    /// not by _encuesta.Id.
    /// </summary>
    private int _encuestaId;

    /// <summary>
    /// Raised with true after a save and its history entry complete, and with false by
    /// CancelarCommand.
    /// </summary>
    public event Action<bool>? RequestClose;

    public string WindowTitle => _isNew ? "Nueva Encuesta" : "Editar Encuesta";

    // ─── Propiedades ─────────────────────────────
    private string _nombre = "";
    public string Nombre { get => _nombre; set => SetProperty(ref _nombre, value); }

    private string? _descripcion;
    public string? Descripcion { get => _descripcion; set => SetProperty(ref _descripcion, value); }

    private string? _mensajeBienvenida;
    public string? MensajeBienvenida { get => _mensajeBienvenida; set => SetProperty(ref _mensajeBienvenida, value); }

    private string? _mensajeAgradecimiento;
    public string? MensajeAgradecimiento { get => _mensajeAgradecimiento; set => SetProperty(ref _mensajeAgradecimiento, value); }

    private string? _observaciones;
    public string? Observaciones { get => _observaciones; set => SetProperty(ref _observaciones, value); }

    private string _colorTema = "#2196F3";
    public string ColorTema { get => _colorTema; set => SetProperty(ref _colorTema, value); }

    private bool _visibleEnWeb = true;
    public bool VisibleEnWeb { get => _visibleEnWeb; set => SetProperty(ref _visibleEnWeb, value); }

    private bool _soloAbonados;
    public bool SoloAbonados { get => _soloAbonados; set => SetProperty(ref _soloAbonados, value); }

    private bool _requiereLogin;
    public bool RequiereLogin { get => _requiereLogin; set => SetProperty(ref _requiereLogin, value); }

    private bool _permiteRespuestaAnonima = true;
    public bool PermiteRespuestaAnonima { get => _permiteRespuestaAnonima; set => SetProperty(ref _permiteRespuestaAnonima, value); }

    private bool _permiteMultiplesRespuestas;
    public bool PermiteMultiplesRespuestas { get => _permiteMultiplesRespuestas; set => SetProperty(ref _permiteMultiplesRespuestas, value); }

    private bool _mostrarResultadosEnWeb;
    public bool MostrarResultadosEnWeb { get => _mostrarResultadosEnWeb; set => SetProperty(ref _mostrarResultadosEnWeb, value); }

    private bool _mostrarResultadosAlFinalizar = true;
    public bool MostrarResultadosAlFinalizar { get => _mostrarResultadosAlFinalizar; set => SetProperty(ref _mostrarResultadosAlFinalizar, value); }

    /// <summary>
    /// Kept as text for binding; Guardar parses it with int.TryParse, so non-numeric input is
    /// stored as 0.
    /// </summary>
    private string _limiteRespuestasTexto = "0";
    public string LimiteRespuestasTexto { get => _limiteRespuestasTexto; set => SetProperty(ref _limiteRespuestasTexto, value); }

    private DateTime? _fechaInicio;
    public DateTime? FechaInicio { get => _fechaInicio; set => SetProperty(ref _fechaInicio, value); }

    private DateTime? _fechaFin;
    public DateTime? FechaFin { get => _fechaFin; set => SetProperty(ref _fechaFin, value); }

    /// <summary>
    /// The first entry is the state for a new survey and the fallback when a loaded state has no
    /// matching item.
    /// </summary>
    public ObservableCollection<EstadoEncuestaItem> Estados { get; } = new()
    {
        new() { Value = EstadoEncuesta.Borrador, Texto = "Borrador" },
        new() { Value = EstadoEncuesta.Activa, Texto = "Activa" },
        new() { Value = EstadoEncuesta.Cerrada, Texto = "Cerrada" },
        new() { Value = EstadoEncuesta.Archivada, Texto = "Archivada" }
    };

    private EstadoEncuestaItem? _estadoSeleccionado;
    public EstadoEncuestaItem? EstadoSeleccionado { get => _estadoSeleccionado; set => SetProperty(ref _estadoSeleccionado, value); }

    // Tipos de pregunta disponibles
    public ObservableCollection<TipoPreguntaItem> TiposPregunta { get; } = new()
    {
        new() { Value = TipoPregunta.TextoCorto, Icono = "✏️", Texto = "Texto corto" },
        new() { Value = TipoPregunta.TextoLargo, Icono = "📝", Texto = "Texto largo" },
        new() { Value = TipoPregunta.OpcionUnica, Icono = "🔘", Texto = "Opción única" },
        new() { Value = TipoPregunta.OpcionMultiple, Icono = "☑️", Texto = "Opción múltiple" },
        new() { Value = TipoPregunta.Escala, Icono = "📊", Texto = "Escala lineal" },
        new() { Value = TipoPregunta.SiNo, Icono = "✅", Texto = "Sí / No" },
        new() { Value = TipoPregunta.Valoracion, Icono = "⭐", Texto = "Valoración (★)" },
        new() { Value = TipoPregunta.Fecha, Icono = "📅", Texto = "Fecha" },
        new() { Value = TipoPregunta.Numero, Icono = "🔢", Texto = "Número" },
        new() { Value = TipoPregunta.Desplegable, Icono = "📋", Texto = "Desplegable" }
    };

    // Preguntas en edición
    public ObservableCollection<PreguntaEditable> Preguntas { get; } = new();

    /// <summary>
    /// Target of the option commands: options are added to and removed from this question only.
    /// </summary>
    private PreguntaEditable? _selectedPregunta;
    public PreguntaEditable? SelectedPregunta { get => _selectedPregunta; set => SetProperty(ref _selectedPregunta, value); }

    private string _nuevaOpcionTexto = "";
    public string NuevaOpcionTexto { get => _nuevaOpcionTexto; set => SetProperty(ref _nuevaOpcionTexto, value); }

    /// <summary>
    /// Type used for the next added question; the constructor sets it to the first entry of
    /// TiposPregunta.
    /// </summary>
    private TipoPreguntaItem? _nuevoTipoSeleccionado;
    public TipoPreguntaItem? NuevoTipoSeleccionado { get => _nuevoTipoSeleccionado; set => SetProperty(ref _nuevoTipoSeleccionado, value); }

    /// <summary>
    /// Computed on each read and not notified by the collections, so every method that adds or
    /// removes questions or options raises it by name; with 3 questions, 2 obligatory and 5 options
    /// in total it reads "3 preguntas · 2 obligatorias · 5 opciones totales".
    /// </summary>
    public string ResumenPreguntas => $"📋 {Preguntas.Count} preguntas · {Preguntas.Count(p => p.Obligatoria)} obligatorias · {Preguntas.Sum(p => p.Opciones.Count)} opciones totales";

    // ─── Commands ────────────────────────────────
    public ICommand GuardarCommand { get; }
    public ICommand CancelarCommand { get; }
    public ICommand AñadirPreguntaCommand { get; }
    public ICommand EliminarPreguntaCommand { get; }
    public ICommand SubirPreguntaCommand { get; }
    public ICommand BajarPreguntaCommand { get; }
    public ICommand AñadirOpcionCommand { get; }
    public ICommand EliminarOpcionCommand { get; }

    /// <summary>
    /// An entity with Id 0 opens the dialog in creation mode; any other Id triggers a load from the
    /// database.
    /// </summary>
    public EncuestaEditViewModel(Temporada temporada, Encuesta encuesta)
    {
        _temporada = temporada;
        _encuesta = encuesta;
        _isNew = encuesta.Id == 0;

        GuardarCommand = new RelayCommand(Guardar);
        CancelarCommand = new RelayCommand(() => RequestClose?.Invoke(false));
        AñadirPreguntaCommand = new RelayCommand(AñadirPregunta);
        EliminarPreguntaCommand = new RelayCommand<PreguntaEditable>(EliminarPregunta);
        SubirPreguntaCommand = new RelayCommand<PreguntaEditable>(SubirPregunta);
        BajarPreguntaCommand = new RelayCommand<PreguntaEditable>(BajarPregunta);
        // Adding an option is allowed only when a question is selected and its MuestraOpciones is
        // true.
        AñadirOpcionCommand = new RelayCommand(AñadirOpcion, () => SelectedPregunta?.MuestraOpciones ?? false);
        EliminarOpcionCommand = new RelayCommand<EncuestaOpcion>(EliminarOpcion);

        NuevoTipoSeleccionado = TiposPregunta[0];

        // CargarDatos is async void, so the constructor returns before the data arrives and the
        // properties fill in later through their change notifications.
        if (!_isNew) CargarDatos();
        else EstadoSeleccionado = Estados[0];
    }

    // ─── Cargar encuesta existente ───────────────
    private async void CargarDatos()
    {
        try
        {
            // A fresh context for this load; the entities read here are not tracked by the context
            // Guardar later opens.
            using var ctx = new ClubDbContext();
            // The filtered includes bring questions and options already sorted by Orden, so the
            // editable lists start in stored order.
            var enc = await ctx.Encuestas
                .Include(e => e.Preguntas.OrderBy(p => p.Orden))
                    .ThenInclude(p => p.Opciones.OrderBy(o => o.Orden))
                .FirstOrDefaultAsync(e => e.Id == _encuesta.Id);

            // If the row is not found, the dialog keeps its defaults and _encuestaId stays 0.
            if (enc == null) return;

            _encuestaId = enc.Id;
            Nombre = enc.Nombre;
            Descripcion = enc.Descripcion;
            MensajeBienvenida = enc.MensajeBienvenida;
            MensajeAgradecimiento = enc.MensajeAgradecimiento;
            Observaciones = enc.Observaciones;
            ColorTema = enc.ColorTema;
            VisibleEnWeb = enc.VisibleEnWeb;
            SoloAbonados = enc.SoloAbonados;
            RequiereLogin = enc.RequiereLogin;
            PermiteRespuestaAnonima = enc.PermiteRespuestaAnonima;
            PermiteMultiplesRespuestas = enc.PermiteMultiplesRespuestas;
            MostrarResultadosEnWeb = enc.MostrarResultadosEnWeb;
            MostrarResultadosAlFinalizar = enc.MostrarResultadosAlFinalizar;
            // The numeric limit is turned into text for LimiteRespuestasTexto; Guardar parses it
            // back.
            LimiteRespuestasTexto = enc.LimiteRespuestas.ToString();
            FechaInicio = enc.FechaInicio;
            FechaFin = enc.FechaFin;
            EstadoSeleccionado = Estados.FirstOrDefault(e => e.Value == enc.Estado) ?? Estados[0];

            // Cleared before filling so the list holds only the loaded questions.
            Preguntas.Clear();
            foreach (var p in enc.Preguntas)
                Preguntas.Add(new PreguntaEditable(p));

            if (Preguntas.Count > 0)
                SelectedPregunta = Preguntas[0];

            // The summary is raised once here, after the whole list is rebuilt.
            OnPropertyChanged(nameof(ResumenPreguntas));
        }
        catch (Exception ex)
        {
            MessageBox.Show($"Error cargando encuesta: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // ─── Gestión de preguntas ────────────────────
    private void AñadirPregunta()
    {
        // With no type selected, the new question falls back to short text.
        var tipo = NuevoTipoSeleccionado?.Value ?? TipoPregunta.TextoCorto;
        // Text and order come from the current count, so with 2 questions the new one is "Pregunta
        // 3" with Orden 3.
        var pregunta = new EncuestaPregunta
        {
            Texto = $"Pregunta {Preguntas.Count + 1}",
            TipoPregunta = tipo,
            Orden = Preguntas.Count + 1
        };

        // Añadir opciones por defecto para Sí/No
        if (tipo == TipoPregunta.SiNo)
        {
            // Yes/No questions start with two preset options; for new questions Guardar clears the
            // entity's own Opciones and stores what the wrapper's Opciones holds.
            pregunta.Opciones = new ObservableCollection<EncuestaOpcion>
            {
                new() { Texto = "Sí", Orden = 1 },
                new() { Texto = "No", Orden = 2 }
            };
        }

        var pe = new PreguntaEditable(pregunta);
        Preguntas.Add(pe);
        // The new question becomes the selection, so option commands act on it right away.
        SelectedPregunta = pe;
        OnPropertyChanged(nameof(ResumenPreguntas));
    }

    /// <summary>
    /// Removes the question only from the dialog; the database row is deleted at save, because its
    /// Id is then no longer in the list.
    /// </summary>
    private void EliminarPregunta(PreguntaEditable? item)
    {
        if (item == null) return;
        Preguntas.Remove(item);
        // Removing the second of three questions leaves the remaining two numbered 1 and 2.
        RecalcularOrden();
        // If the removed question was selected, selection moves to the first remaining one, or to
        // null when the list is empty.
        if (SelectedPregunta == item)
            SelectedPregunta = Preguntas.FirstOrDefault();
        OnPropertyChanged(nameof(ResumenPreguntas));
    }

    private void SubirPregunta(PreguntaEditable? item)
    {
        if (item == null) return;
        int idx = Preguntas.IndexOf(item);
        // Index -1 (not in the list) and 0 (already first) both leave the list unchanged.
        if (idx <= 0) return;
        Preguntas.Move(idx, idx - 1);
        RecalcularOrden();
    }

    private void BajarPregunta(PreguntaEditable? item)
    {
        if (item == null) return;
        int idx = Preguntas.IndexOf(item);
        // Rejects items not in the list and the last item, which has no position below it.
        if (idx < 0 || idx >= Preguntas.Count - 1) return;
        Preguntas.Move(idx, idx + 1);
        RecalcularOrden();
    }

    private void RecalcularOrden()
    {
        // Orden is rewritten from position, so after moving the third of three questions up, the
        // items read 1, 2, 3 in their new order.
        for (int i = 0; i < Preguntas.Count; i++)
            Preguntas[i].Orden = i + 1;
    }

    private void AñadirOpcion()
    {
        // Requires a selected question and non-blank text; the stored text is trimmed and numbered
        // after the existing options.
        if (SelectedPregunta == null || string.IsNullOrWhiteSpace(NuevaOpcionTexto)) return;
        SelectedPregunta.Opciones.Add(new EncuestaOpcion
        {
            Texto = NuevaOpcionTexto.Trim(),
            Orden = SelectedPregunta.Opciones.Count + 1
        });
        // The input box is emptied after each added option.
        NuevaOpcionTexto = "";
        OnPropertyChanged(nameof(ResumenPreguntas));
    }

    private void EliminarOpcion(EncuestaOpcion? opcion)
    {
        if (opcion == null || SelectedPregunta == null) return;
        SelectedPregunta.Opciones.Remove(opcion);
        // Remaining options are renumbered 1..n, so removing the first of three leaves 1 and 2.
        for (int i = 0; i < SelectedPregunta.Opciones.Count; i++)
            SelectedPregunta.Opciones[i].Orden = i + 1;
        OnPropertyChanged(nameof(ResumenPreguntas));
    }

    // ─── Guardar encuesta + preguntas en BD ──────
    private async void Guardar()
    {
        // Validation stops the save before any database work; a name and at least one question are
        // required.
        if (string.IsNullOrWhiteSpace(Nombre))
        {
            MessageBox.Show("El nombre de la encuesta es obligatorio.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        if (Preguntas.Count == 0)
        {
            MessageBox.Show("Añade al menos una pregunta.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // A failed parse leaves limiteResp at 0.
        int.TryParse(LimiteRespuestasTexto, out int limiteResp);

        try
        {
            // One context for the whole save, so removals, updates and additions are committed
            // together by the single SaveChangesAsync.
            using var ctx = new ClubDbContext();

            Encuesta encuesta;
            if (_isNew)
            {
                // A new survey is tied to the season passed in and added before its fields are
                // set; the tracked entity picks them up.
                encuesta = new Encuesta { TemporadaId = _temporada.Id };
                ctx.Encuestas.Add(encuesta);
            }
            else
            {
                // Loads the tracked row with every question and option, so the removals and the
                // field copies below act on what is stored.
                encuesta = await ctx.Encuestas
                    .Include(e => e.Preguntas).ThenInclude(p => p.Opciones)
                    .FirstAsync(e => e.Id == _encuestaId);

                // Eliminar preguntas borradas
                var preguntaIdsActuales = Preguntas.Select(p => p.Pregunta.Id).Where(id => id != 0).ToHashSet();
                // With stored questions 4, 5 and 6 and a dialog holding 4, 6 and one new question,
                // the set is {4, 6} and question 5 is removed.
                var eliminarPreguntas = encuesta.Preguntas.Where(p => !preguntaIdsActuales.Contains(p.Id)).ToList();
                ctx.EncuestaPreguntas.RemoveRange(eliminarPreguntas);

                // Eliminar opciones borradas en preguntas existentes
                foreach (var preguntaExistente in encuesta.Preguntas.Where(p => preguntaIdsActuales.Contains(p.Id)))
                {
                    // Each id in the set came from Preguntas, so this lookup always finds the
                    // matching dialog question.
                    var preguntaUi = Preguntas.First(pe => pe.Pregunta.Id == preguntaExistente.Id);
                    var opcionIdsActuales = preguntaUi.Opciones.Select(o => o.Id).Where(id => id != 0).ToHashSet();
                    var eliminarOpciones = preguntaExistente.Opciones.Where(o => !opcionIdsActuales.Contains(o.Id)).ToList();
                    // Options of a kept question whose nonzero Id is missing from the dialog are
                    // removed; options with Id 0 never match a stored one.
                    ctx.EncuestaOpciones.RemoveRange(eliminarOpciones);
                }
            }

            // Text fields are trimmed; optional ones stay null when empty in the dialog.
            encuesta.Nombre = Nombre.Trim();
            encuesta.Descripcion = Descripcion?.Trim();
            encuesta.MensajeBienvenida = MensajeBienvenida?.Trim();
            encuesta.MensajeAgradecimiento = MensajeAgradecimiento?.Trim();
            encuesta.Observaciones = Observaciones?.Trim();
            encuesta.ColorTema = ColorTema;
            // Without a selected state the survey is saved as Borrador.
            encuesta.Estado = EstadoSeleccionado?.Value ?? EstadoEncuesta.Borrador;
            encuesta.VisibleEnWeb = VisibleEnWeb;
            encuesta.SoloAbonados = SoloAbonados;
            encuesta.RequiereLogin = RequiereLogin;
            encuesta.PermiteRespuestaAnonima = PermiteRespuestaAnonima;
            encuesta.PermiteMultiplesRespuestas = PermiteMultiplesRespuestas;
            encuesta.MostrarResultadosEnWeb = MostrarResultadosEnWeb;
            encuesta.MostrarResultadosAlFinalizar = MostrarResultadosAlFinalizar;
            encuesta.LimiteRespuestas = limiteResp;
            // SpecifyKind relabels the chosen value as UTC without shifting its clock time, so
            // 10:00 is stored as 10:00 UTC.
            encuesta.FechaInicio = FechaInicio.HasValue ? DateTime.SpecifyKind(FechaInicio.Value, DateTimeKind.Utc) : null;
            encuesta.FechaFin = FechaFin.HasValue ? DateTime.SpecifyKind(FechaFin.Value, DateTimeKind.Utc) : null;

            // Guardar preguntas
            foreach (var pe in Preguntas)
            {
                // Existing questions are written through the row tracked by this context, not the
                // detached copy the dialog loaded.
                var preguntaDb = pe.Pregunta.Id == 0 ? pe.Pregunta : encuesta.Preguntas.First(p => p.Id == pe.Pregunta.Id);
                // Values come from the wrapper, which holds the dialog's edits, and are written
                // onto either the new entity or the tracked row.
                preguntaDb.Texto = pe.Texto;
                preguntaDb.Descripcion = pe.Descripcion;
                preguntaDb.TipoPregunta = pe.TipoPregunta;
                preguntaDb.Obligatoria = pe.Obligatoria;
                preguntaDb.Orden = pe.Orden;
                preguntaDb.Placeholder = pe.Placeholder;
                preguntaDb.ValorMinimo = pe.ValorMinimo;
                preguntaDb.ValorMaximo = pe.ValorMaximo;
                preguntaDb.EtiquetaMinima = pe.EtiquetaMinima;
                preguntaDb.EtiquetaMaxima = pe.EtiquetaMaxima;
                preguntaDb.MaxCaracteres = pe.MaxCaracteres;

                // New questions (id 0) are the dialog's own objects, attached as new rows; existing
                // ones are the tracked rows, with the fields copied onto them above.
                if (preguntaDb.Id == 0)
                {
                    // Only the dialog's options are stored, not the presets it started with.
                    preguntaDb.Opciones.Clear();
                    // Linking through the navigation sets the foreign key at save, also for a new
                    // survey whose Id is not yet assigned.
                    preguntaDb.Encuesta = encuesta;
                    ctx.EncuestaPreguntas.Add(preguntaDb);
                }

                // Existing options take the order renumbered in the dialog.
                foreach (var op in pe.Opciones.Where(o => o.Id != 0))
                    preguntaDb.Opciones.First(o => o.Id == op.Id).Orden = op.Orden;

                // Guardar opciones nuevas
                foreach (var op in pe.Opciones.Where(o => o.Id == 0))
                {
                    // New options are linked to preguntaDb, the tracked row or the newly added
                    // question, so their foreign key resolves at save.
                    op.Pregunta = preguntaDb;
                    ctx.EncuestaOpciones.Add(op);
                }
            }

            // Generated keys, including the new survey's Id, are assigned here and used by the
            // history entry below.
            await ctx.SaveChangesAsync();

            // Runs only after the commit has succeeded; an exception here goes to the same catch
            // as a save error.
            await HistorialService.LogAsync(
                _isNew ? $"Creada encuesta: {encuesta.Nombre}" : $"Editada encuesta: {encuesta.Nombre}",
                "Encuestas", "Encuesta", encuesta.Id, null, "ok");

            // Reached only after both the save and the history entry succeed.
            RequestClose?.Invoke(true);
        }
        catch (Exception ex)
        {
            // On failure the dialog stays open with its edits intact.
            MessageBox.Show($"Error al guardar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
