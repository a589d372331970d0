/*
 * Backs a WPF dialog that creates or edits one Sorteo of a given Temporada, with its prize and
 * participant lists. For an existing Sorteo, the constructor starts an async load from a fresh
 * ClubDbContext that fills the bound properties and collections. For a new one, it preselects the
 * first type, state and resolution method. Prizes and participants are added and removed in memory
 * only, and each participant gets the next consecutive block of numbers. Guardar parses the text
 * fields, copies them onto a tracked entity in a new context, deletes removed children, inserts
 * children with Id 0, saves, and raises RequestClose. SorteoExtendido and EstadoSorteoFilterItem
 * are display wrappers for lists and filters.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    public class SorteoEditViewModel : BaseViewModel
    {
        /// <summary>
        /// Null when creating. When editing, only its Id is read, as the key for the initial load.
        /// </summary>
        private readonly Sorteo? _existing;
        private readonly Temporada _temporada;
        /// <summary>
        /// Decides the window title, whether the constructor loads or sets defaults, and whether
        /// Guardar inserts a new row or updates a stored one.
        /// </summary>
        private readonly bool _isNew;
        /// <summary>
        /// Set only by CargarDatos from the loaded entity. The update path of Guardar looks the
        /// Sorteo up by this value, so it stays 0 if the load found nothing or failed.
        /// </summary>
        private int _sorteoId;
        /// <summary>
        /// Raised with true after a successful save and with false by CancelarCommand, so the view
        /// can close with that result.
        /// </summary>
        public event Action<bool>? RequestClose;

        public string WindowTitle => _isNew ? "Nuevo Sorteo" : "Editar Sorteo";

        private string _nombre = "";
        public string Nombre { get => _nombre; set => SetProperty(ref _nombre, value); }

        private string? _descripcion;
        public string? Descripcion { get => _descripcion; set => SetProperty(ref _descripcion, value); }

        private string? _reglasTexto;
        public string? ReglasTexto { get => _reglasTexto; set => SetProperty(ref _reglasTexto, value); }

        private string? _observaciones;
        public string? Observaciones { get => _observaciones; set => SetProperty(ref _observaciones, value); }

        private bool _visibleEnWeb = true;
        public bool VisibleEnWeb { get => _visibleEnWeb; set => SetProperty(ref _visibleEnWeb, value); }

        private bool _mostrarResultadosEnWeb = true;
        public bool MostrarResultadosEnWeb { get => _mostrarResultadosEnWeb; set => SetProperty(ref _mostrarResultadosEnWeb, value); }

        private bool _soloAbonados;
        public bool SoloAbonados { get => _soloAbonados; set => SetProperty(ref _soloAbonados, value); }

        /// <summary>
        /// Numeric settings are held as text so any input can be bound. They are only parsed, with
        /// fallbacks, in AñadirParticipante and Guardar.
        /// </summary>
        private string _precioTexto = "0";
        public string PrecioTexto { get => _precioTexto; set => SetProperty(ref _precioTexto, value); }

        private string _maxParticipantesTexto = "0";
        public string MaxParticipantesTexto { get => _maxParticipantesTexto; set => SetProperty(ref _maxParticipantesTexto, value); }

        private string _numerosPorTiraTexto = "10";
        public string NumerosPorTiraTexto
        {
            get => _numerosPorTiraTexto;
            set { SetProperty(ref _numerosPorTiraTexto, value); OnPropertyChanged(nameof(EsPapeletas)); }
        }

        private string _numeroInicialTexto = "1";
        public string NumeroInicialTexto { get => _numeroInicialTexto; set => SetProperty(ref _numeroInicialTexto, value); }

        public ObservableCollection<TipoSorteoItem> TiposSorteo { get; } = new()
        {
            new() { Value = TipoSorteo.Papeletas, Texto = "Papeletas / Tiras" },
            new() { Value = TipoSorteo.AleatorioSimple, Texto = "Aleatorio Simple" },
            new() { Value = TipoSorteo.Ruleta, Texto = "Ruleta" },
            new() { Value = TipoSorteo.BomboVirtual, Texto = "Bombo Virtual" },
        };

        private TipoSorteoItem? _tipoSeleccionado;
        /// <summary>
        /// EsPapeletas is computed from this selection, so its change is announced here as well.
        /// </summary>
        public TipoSorteoItem? TipoSeleccionado { get => _tipoSeleccionado; set { SetProperty(ref _tipoSeleccionado, value); OnPropertyChanged(nameof(EsPapeletas)); } }
        public bool EsPapeletas => TipoSeleccionado?.Value == TipoSorteo.Papeletas;

        public ObservableCollection<EstadoSorteoItem> EstadosSorteo { get; } = new()
        {
            new() { Value = EstadoSorteo.Borrador, Texto = "Borrador" },
            new() { Value = EstadoSorteo.Abierto, Texto = "Abierto" },
            new() { Value = EstadoSorteo.Cerrado, Texto = "Cerrado" },
            new() { Value = EstadoSorteo.Resuelto, Texto = "Resuelto" },
            new() { Value = EstadoSorteo.Cancelado, Texto = "Cancelado" },
        };
        private EstadoSorteoItem? _estadoSeleccionado;
        public EstadoSorteoItem? EstadoSeleccionado { get => _estadoSeleccionado; set => SetProperty(ref _estadoSeleccionado, value); }

        public ObservableCollection<MetodoResolucionItem> MetodosResolucion { get; } = new()
        {
            new() { Value = MetodoResolucion.RangoYNumero, Texto = "Rango + Número" },
            new() { Value = MetodoResolucion.NumeroExacto, Texto = "Número exacto" },
            new() { Value = MetodoResolucion.Automatico, Texto = "Automático" },
            new() { Value = MetodoResolucion.Manual, Texto = "Manual" },
        };
        private MetodoResolucionItem? _metodoSeleccionado;
        public MetodoResolucionItem? MetodoSeleccionado { get => _metodoSeleccionado; set => SetProperty(ref _metodoSeleccionado, value); }

        /// <summary>
        /// Holds both entities loaded from the database (nonzero Id) and prizes added in this
        /// dialog (Id 0). Guardar relies on that Id to tell them apart.
        /// </summary>
        public ObservableCollection<PremioSorteo> Premios { get; } = new();
        private string _nuevoPremioNombre = "";
        public string NuevoPremioNombre { get => _nuevoPremioNombre; set => SetProperty(ref _nuevoPremioNombre, value); }
        private string _nuevoPremioValor = "";
        public string NuevoPremioValor { get => _nuevoPremioValor; set => SetProperty(ref _nuevoPremioValor, value); }
        private string _nuevoPremioCantidad = "1";
        public string NuevoPremioCantidad { get => _nuevoPremioCantidad; set => SetProperty(ref _nuevoPremioCantidad, value); }

        /// <summary>
        /// Same split as Premios: loaded participants keep their Id, and ones added here have Id 0
        /// until saved.
        /// </summary>
        public ObservableCollection<ParticipanteSorteo> Participantes { get; } = new();
        private string _nuevoParticipanteNombre = "";
        public string NuevoParticipanteNombre { get => _nuevoParticipanteNombre; set => SetProperty(ref _nuevoParticipanteNombre, value); }
        private string _nuevoParticipanteTelefono = "";
        public string NuevoParticipanteTelefono { get => _nuevoParticipanteTelefono; set => SetProperty(ref _nuevoParticipanteTelefono, value); }
        private string _nuevoParticipanteEmail = "";
        public string NuevoParticipanteEmail { get => _nuevoParticipanteEmail; set => SetProperty(ref _nuevoParticipanteEmail, value); }

        /// <summary>
        /// Rebuilt by ActualizarResumenTiras after every load, add or removal of a participant.
        /// </summary>
        private string _resumenTiras = "";
        public string ResumenTiras { get => _resumenTiras; set => SetProperty(ref _resumenTiras, value); }

        public System.Windows.Input.ICommand GuardarCommand { get; }
        public System.Windows.Input.ICommand CancelarCommand { get; }
        public System.Windows.Input.ICommand AñadirPremioCommand { get; }
        public System.Windows.Input.ICommand EliminarPremioCommand { get; }
        public System.Windows.Input.ICommand AñadirParticipanteCommand { get; }
        public System.Windows.Input.ICommand EliminarParticipanteCommand { get; }

        public SorteoEditViewModel(Sorteo? existing, Temporada temporada)
        {
            _existing = existing;
            _temporada = temporada;
            _isNew = existing == null;

            GuardarCommand = new RelayCommand(Guardar);
            CancelarCommand = new RelayCommand(() => RequestClose?.Invoke(false));
            AñadirPremioCommand = new RelayCommand(AñadirPremio);
            EliminarPremioCommand = new RelayCommand<PremioSorteo>(EliminarPremio);
            AñadirParticipanteCommand = new RelayCommand(AñadirParticipante);
            EliminarParticipanteCommand = new RelayCommand<ParticipanteSorteo>(EliminarParticipante);

            if (!_isNew)
                CargarDatos();
            else
            {
                // New Sorteo defaults are the first entry of each list: Papeletas, Borrador and
                // RangoYNumero.
                TipoSeleccionado = TiposSorteo[0];
                EstadoSeleccionado = EstadosSorteo[0];
                MetodoSeleccionado = MetodosResolucion[0];
            }
        }

        /// <summary>
        /// Runs as async void from the constructor, so the dialog appears first and fields fill in
        /// through change notifications. Errors are caught here and shown as a message, because no
        /// caller can observe them.
        /// </summary>
        private async void CargarDatos()
        {
            try
            {
                using var ctx = new ClubDbContext();
                // The filtered Includes return prizes in Orden order. Participants come back by
                // NumeroDesde, with those lacking one sorted last via int.MaxValue, and then by
                // FechaInscripcion.
                var sorteo = await ctx.Sorteos
                    .Include(s => s.Premios.OrderBy(p => p.Orden))
                    .Include(s => s.Participantes.OrderBy(p => p.NumeroDesde ?? int.MaxValue).ThenBy(p => p.FechaInscripcion))
                    .FirstOrDefaultAsync(s => s.Id == _existing!.Id);

                // If the row no longer exists, nothing is filled in: the selections stay null and
                // _sorteoId stays 0.
                if (sorteo == null) return;

                _sorteoId = sorteo.Id;
                Nombre = sorteo.Nombre;
                Descripcion = sorteo.Descripcion;
                ReglasTexto = sorteo.ReglasTexto;
                Observaciones = sorteo.Observaciones;
                VisibleEnWeb = sorteo.VisibleEnWeb;
                MostrarResultadosEnWeb = sorteo.MostrarResultadosEnWeb;
                SoloAbonados = sorteo.SoloAbonados;
                // "F2" formats with the current culture and may produce a comma, such as "12,50".
                // Guardar turns that comma into a dot before parsing.
                PrecioTexto = sorteo.PrecioParticipacion.ToString("F2");
                MaxParticipantesTexto = sorteo.MaxParticipantes.ToString();
                NumerosPorTiraTexto = sorteo.NumerosPorTira.ToString();
                NumeroInicialTexto = sorteo.NumeroInicial.ToString();
                // A stored value missing from the option list falls back to the list's first entry
                // instead of leaving the ComboBox empty.
                TipoSeleccionado = TiposSorteo.FirstOrDefault(t => t.Value == sorteo.Tipo) ?? TiposSorteo[0];
                EstadoSeleccionado = EstadosSorteo.FirstOrDefault(e => e.Value == sorteo.Estado) ?? EstadosSorteo[0];
                MetodoSeleccionado = MetodosResolucion.FirstOrDefault(m => m.Value == sorteo.MetodoResolucion) ?? MetodosResolucion[0];

                // Cleared before filling, so a repeated load does not duplicate entries. The added
                // objects belong to a context that is disposed when this method ends.
                Premios.Clear();
                foreach (var p in sorteo.Premios) Premios.Add(p);
                Participantes.Clear();
                foreach (var p in sorteo.Participantes) Participantes.Add(p);
                ActualizarResumenTiras();
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error cargando sorteo: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void AñadirPremio()
        {
            if (string.IsNullOrWhiteSpace(NuevoPremioNombre)) return;
            // Commas become dots and the text is parsed invariantly, so "12,50" gives 12.50. Text
            // like "1.234,5" becomes "1.234.5", fails to parse and gives 0.
            var valor = decimal.TryParse(NuevoPremioValor.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0m;
            // A missing, unparseable, zero or negative quantity becomes 1.
            var cant = int.TryParse(NuevoPremioCantidad, out var q) ? q : 1;
            if (cant < 1) cant = 1;
            // Orden is the position at the end of the list, counting from 1. Removing a prize does
            // not renumber the others, so gaps can remain.
            Premios.Add(new PremioSorteo
            {
                Nombre = NuevoPremioNombre.Trim(),
                ValorEstimado = valor > 0 ? valor : null,
                Cantidad = cant,
                Orden = Premios.Count + 1,
            });
            NuevoPremioNombre = "";
            NuevoPremioValor = "";
            NuevoPremioCantidad = "1";
        }

        private void EliminarPremio(PremioSorteo? premio)
        {
            if (premio != null) Premios.Remove(premio);
        }

        /// <summary>
        /// Gives the new participant the block of numbers right after the highest end already
        /// assigned. For example, with NumeroInicial 1 and 10 per strip, the first participant gets
        /// 1–10 and the second 11–20. If the per-strip size is then changed to 5, the third gets
        /// 21–25.
        /// </summary>
        private void AñadirParticipante()
        {
            if (string.IsNullOrWhiteSpace(NuevoParticipanteNombre)) return;

            // Same fallbacks as Guardar: 10 numbers per strip and a start of 1 when the text is
            // invalid or below 1.
            var numPorTira = int.TryParse(NumerosPorTiraTexto, out var np) ? np : 10;
            if (numPorTira < 1) numPorTira = 10;

            var numInicial = int.TryParse(NumeroInicialTexto, out var ni) ? ni : 1;
            if (numInicial < 1) numInicial = 1;

            // Calcular siguiente rango
            int inicio;
            if (Participantes.Count == 0)
                inicio = numInicial;
            else
            {
                // The next block starts from the largest NumeroHasta, not from the participant
                // count. Removing a middle participant leaves a gap, while removing the last one
                // frees its block for reuse. If no participant has an end, Max over the nullable
                // values yields null.
                var ultimoHasta = Participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta);
                // A null maximum falls back to numInicial - 1, so numbering starts at numInicial.
                inicio = (ultimoHasta ?? numInicial - 1) + 1;
            }

            // The range is inclusive: a start of 11 with 10 per strip ends at 20.
            var fin = inicio + numPorTira - 1;

            var participante = new ParticipanteSorteo
            {
                NombreCompleto = NuevoParticipanteNombre.Trim(),
                Telefono = string.IsNullOrWhiteSpace(NuevoParticipanteTelefono) ? null : NuevoParticipanteTelefono.Trim(),
                Email = string.IsNullOrWhiteSpace(NuevoParticipanteEmail) ? null : NuevoParticipanteEmail.Trim(),
                NumeroDesde = inicio,
                NumeroHasta = fin,
                NumeroTicket = $"{inicio}–{fin}",
            };

            Participantes.Add(participante);
            NuevoParticipanteNombre = "";
            NuevoParticipanteTelefono = "";
            NuevoParticipanteEmail = "";
            ActualizarResumenTiras();
        }

        private void EliminarParticipante(ParticipanteSorteo? part)
        {
            if (part != null)
            {
                Participantes.Remove(part);
                ActualizarResumenTiras();
            }
        }

        /// <summary>
        /// The summary spans from the lowest start to the highest end, so gaps are counted. For
        /// example, blocks 1–10 and 21–30 give "2 tiras · Números 1 – 30 · 30 números en total".
        /// </summary>
        private void ActualizarResumenTiras()
        {
            // This check keeps the non-nullable Min and Max calls below away from empty sequences,
            // which would throw.
            if (Participantes.Count == 0 || !Participantes.Any(p => p.NumeroDesde.HasValue) || !Participantes.Any(p => p.NumeroHasta.HasValue))
            {
                ResumenTiras = "";
                return;
            }

            var min = Participantes.Where(p => p.NumeroDesde.HasValue).Min(p => p.NumeroDesde!.Value);
            var max = Participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta!.Value);
            var total = max - min + 1;
            ResumenTiras = $"📊 {Participantes.Count} tiras · Números {min} – {max} · {total} números en total";
        }

        /// <summary>
        /// Also async void and invoked by the command. Validation messages return early with the
        /// dialog still open, and database errors are caught and shown.
        /// </summary>
        private async void Guardar()
        {
            if (string.IsNullOrWhiteSpace(Nombre))
            {
                MessageBox.Show("El nombre es obligatorio.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // This uses the same comma-to-dot invariant parse as the prize value. Blank text gives
            // a price of 0 and other unparseable text is rejected, while a negative price is kept
            // as typed.
            var precio = 0m;
            if (!string.IsNullOrWhiteSpace(PrecioTexto) && !decimal.TryParse(PrecioTexto.Replace(",", "."), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out precio))
            {
                MessageBox.Show("El precio no es válido.", "Validación", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // An unparseable maximum becomes 0, and a negative one is kept as typed.
            // SorteoExtendido treats only values above 0 as a limit.
            var maxPart = int.TryParse(MaxParticipantesTexto, out var mp) ? mp : 0;
            var numPorTira = int.TryParse(NumerosPorTiraTexto, out var npt) ? npt : 10;
            if (numPorTira < 1) numPorTira = 10;
            var numInicial = int.TryParse(NumeroInicialTexto, out var ni2) ? ni2 : 1;
            if (numInicial < 1) numInicial = 1;

            try
            {
                // A new context is used, so the collections' loaded entities are not tracked here.
                // Stored child rows are only deleted or left as they are; only children with Id 0
                // are inserted.
                using var ctx = new ClubDbContext();
                Sorteo sorteo;
                if (_isNew)
                {
                    // TemporadaId is set only on creation, so editing never moves a Sorteo to
                    // another season.
                    sorteo = new Sorteo { TemporadaId = _temporada.Id };
                    ctx.Sorteos.Add(sorteo);
                }
                else
                {
                    // FirstAsync throws when _sorteoId matches no row, for example 0 after a
                    // failed load. The catch below reports it.
                    sorteo = await ctx.Sorteos
                        .Include(s => s.Premios)
                        .Include(s => s.Participantes)
                        .FirstAsync(s => s.Id == _sorteoId);
                    // Every stored prize whose Id is no longer in the dialog's list is deleted.
                    // For example, stored Ids 4, 5 and 6 with only 4 and 6 still listed deletes 5.
                    // The same is done for participants on the next line.
                    ctx.PremiosSorteo.RemoveRange(sorteo.Premios.Where(p => !Premios.Any(np => np.Id == p.Id && p.Id != 0)));
                    ctx.ParticipantesSorteo.RemoveRange(sorteo.Participantes.Where(p => !Participantes.Any(np => np.Id == p.Id && p.Id != 0)));
                }

                sorteo.Nombre = Nombre.Trim();
                sorteo.Descripcion = Descripcion?.Trim();
                sorteo.ReglasTexto = ReglasTexto?.Trim();
                sorteo.Observaciones = Observaciones?.Trim();
                // Null selections, possible when the load found no row, fall back to the same
                // defaults a new Sorteo gets.
                sorteo.Tipo = TipoSeleccionado?.Value ?? TipoSorteo.Papeletas;
                sorteo.Estado = EstadoSeleccionado?.Value ?? EstadoSorteo.Borrador;
                sorteo.MetodoResolucion = MetodoSeleccionado?.Value ?? MetodoResolucion.RangoYNumero;
                sorteo.VisibleEnWeb = VisibleEnWeb;
                sorteo.MostrarResultadosEnWeb = MostrarResultadosEnWeb;
                sorteo.SoloAbonados = SoloAbonados;
                sorteo.PrecioParticipacion = precio;
                sorteo.MaxParticipantes = maxPart;
                sorteo.NumerosPorTira = numPorTira;
                sorteo.NumeroInicial = numInicial;

                // Only Id 0 items are new. Setting the navigation lets EF Core fill in the foreign
                // key, including the key of a Sorteo that is itself being inserted.
                foreach (var pr in Premios.Where(p => p.Id == 0))
                {
                    pr.Sorteo = sorteo;
                    ctx.PremiosSorteo.Add(pr);
                }
                foreach (var part in Participantes.Where(p => p.Id == 0))
                {
                    part.Sorteo = sorteo;
                    ctx.ParticipantesSorteo.Add(part);
                }

                // Insert or update, child deletions and child inserts are all sent in this one
                // call. The dialog is closed with true only after it succeeds.
                await ctx.SaveChangesAsync();
                RequestClose?.Invoke(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error al guardar: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }

    /// <summary>
    /// Wraps a Sorteo for list rows: it passes display properties through and adds counts and a
    /// number range. The counts are supplied by the caller rather than counted here.
    /// </summary>
    public class SorteoExtendido
    {
        public Sorteo Sorteo { get; }
        public int Id => Sorteo.Id;
        public string Nombre => Sorteo.Nombre;
        public string? Descripcion => Sorteo.Descripcion;
        public string EstadoTexto => Sorteo.EstadoTexto;
        public string ColorEstado => Sorteo.ColorEstado;
        public string TipoTexto => Sorteo.TipoTexto;
        public string MetodoTexto => Sorteo.MetodoTexto;
        public bool VisibleEnWeb => Sorteo.VisibleEnWeb;
        public decimal PrecioParticipacion => Sorteo.PrecioParticipacion;
        public string PrecioFormateado => Sorteo.PrecioFormateado;
        public int TotalPremios { get; set; }
        public int TotalParticipantes { get; set; }
        public string ParticipantesTexto
        {
            get
            {
                // With a limit, the text reads like "7/50". A limit of 0 or less shows only the
                // count, "7".
                if (Sorteo.MaxParticipantes > 0)
                    return $"{TotalParticipantes}/{Sorteo.MaxParticipantes}";
                return $"{TotalParticipantes}";
            }
        }
        /// <summary>
        /// Stays "—" unless the constructor finds a number range.
        /// </summary>
        public string RangoNumerosTexto { get; set; } = "—";

        public SorteoExtendido(Sorteo sorteo, int totalPremios = 0, int totalParticipantes = 0)
        {
            Sorteo = sorteo;
            TotalPremios = totalPremios;
            TotalParticipantes = totalParticipantes;

            // A range is only shown for the Papeletas type when Participants were loaded and at
            // least one has a start number. The `== true` also covers a null collection.
            if (sorteo.EsPapeletas && sorteo.Participantes?.Any(p => p.NumeroDesde.HasValue) == true)
            {
                // Lowest start and highest end across all participants. For example, blocks 1–10
                // and 11–20 show "1 – 20".
                var min = sorteo.Participantes.Where(p => p.NumeroDesde.HasValue).Min(p => p.NumeroDesde!.Value);
                var max = sorteo.Participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta!.Value);
                RangoNumerosTexto = $"{min} – {max}";
            }
        }
    }

    /// <summary>
    /// Pairs an optional EstadoSorteo value with its display text for a filter list.
    /// </summary>
    public class EstadoSorteoFilterItem
    {
        public EstadoSorteo? Value { get; set; }
        public string Texto { get; set; } = "";
    }
}
