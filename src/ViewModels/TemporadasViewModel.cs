/*
 * Drives the seasons screen. It loads every season with per-season counts of members, matches and
 * campaigns, plus estimated and collected income, and exposes them as cards for the view to bind
 * to. Selecting a card recomputes the permission-based flags that the commands' can-execute
 * delegates read, and it hides any open comparison. Each database operation opens its own
 * ClubDbContext. Every path that changes data ends by calling LoadTemporadas, which rebuilds both
 * collections. Deleting a season removes its dependent rows by hand, in dependency order, before
 * the season row itself goes.
 */
using System.Collections.ObjectModel;
using Microsoft.EntityFrameworkCore;
using ClubManager.Data;
using ClubManager.Commands;
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class TemporadasViewModel : BaseViewModel
    {
        /// <summary>
        /// Season this view model treats as active when deciding what may be deleted. It starts as
        /// the constructor argument and is replaced only by a successful ActivarTemporada.
        /// </summary>
        private Temporada _temporadaActiva;
        /// <summary>
        /// Card list rebuilt in place by LoadTemporadas through Clear and Add, so bound views see
        /// item changes rather than a new collection.
        /// </summary>
        private ObservableCollection<TemporadaCardItem> _temporadaCards = new();
        private TemporadaCardItem? _selectedCard;
        private bool _canEdit;
        private bool _canDelete;
        private bool _canActivate;
        private bool _hasSelection;
        private bool _canCompare;
        private bool _showComparativa;
        private ComparativaData? _comparativa;

        /// <summary>
        /// Raw season entities, filled in the same newest-first order as TemporadaCards on every
        /// load.
        /// </summary>
        public ObservableCollection<Temporada> Temporadas { get; } = new();
        public ObservableCollection<TemporadaCardItem> TemporadaCards
        {
            get => _temporadaCards;
            set => SetProperty(ref _temporadaCards, value);
        }

        public TemporadaCardItem? SelectedCard
        {
            get => _selectedCard;
            set
            {
                // Side effects run only when the selection actually changes. Re-selecting the same
                // card therefore neither closes an open comparison nor recomputes the flags.
                if (SetProperty(ref _selectedCard, value))
                {
                    // Flags are recomputed before HasSelection is raised, so anything reacting to
                    // HasSelection already sees the matching CanEdit, CanDelete and CanActivate
                    // values.
                    UpdateCanEditDelete();
                    HasSelection = value != null;
                    // A comparison belongs to the card it was computed for, so it is hidden
                    // whenever the selection moves.
                    ShowComparativa = false;
                    // SelectedTemporada is computed from SelectedCard and has no setter of its
                    // own, so its change notification has to be raised here.
                    OnPropertyChanged(nameof(SelectedTemporada));
                }
            }
        }

        public bool CanEdit
        {
            get => _canEdit;
            set => SetProperty(ref _canEdit, value);
        }

        public bool CanDelete
        {
            get => _canDelete;
            set => SetProperty(ref _canDelete, value);
        }

        public bool CanActivate
        {
            get => _canActivate;
            set => SetProperty(ref _canActivate, value);
        }

        public bool HasSelection
        {
            get => _hasSelection;
            set => SetProperty(ref _hasSelection, value);
        }

        public bool CanCompare
        {
            get => _canCompare;
            set => SetProperty(ref _canCompare, value);
        }

        public bool ShowComparativa
        {
            get => _showComparativa;
            set => SetProperty(ref _showComparativa, value);
        }

        public ComparativaData? Comparativa
        {
            get => _comparativa;
            set => SetProperty(ref _comparativa, value);
        }

        /// <summary>
        /// Null when nothing is selected; otherwise the entity carried by the card.
        /// </summary>
        public Temporada? SelectedTemporada => SelectedCard?.Temporada;

        public System.Windows.Input.ICommand NewTemporadaCommand { get; }
        public System.Windows.Input.ICommand EditTemporadaCommand { get; }
        public System.Windows.Input.ICommand DeleteTemporadaCommand { get; }
        public System.Windows.Input.ICommand ActivarTemporadaCommand { get; }
        public System.Windows.Input.ICommand CompararCommand { get; }
        public System.Windows.Input.ICommand ImportarCsvCommand { get; }

        public TemporadasViewModel(Temporada temporadaActiva)
        {
            _temporadaActiva = temporadaActiva;

            // Creating a season needs no selection, so this command checks the session permission
            // directly instead of going through UpdateCanEditDelete. A missing permissions object
            // counts as no permission.
            NewTemporadaCommand = new RelayCommand(() => NewTemporada(), () => UserSession.Instance.CurrentPermissions?.CanManageSeasons ?? false);
            EditTemporadaCommand = new RelayCommand(() => EditTemporada(), () => CanEdit);
            DeleteTemporadaCommand = new RelayCommand(() => DeleteTemporada(), () => CanDelete);
            ActivarTemporadaCommand = new RelayCommand(() => ActivarTemporada(), () => CanActivate);
            CompararCommand = new RelayCommand(() => CompararConAnterior(), () => CanCompare);
            // Import is gated by the same flag as editing: a selected card and the
            // season-management permission.
            ImportarCsvCommand = new RelayCommand(() => ImportarCsv(), () => CanEdit);

            // LoadTemporadas is async void, so the constructor returns before the cards are
            // filled; the collections start empty and fill in when the queries finish.
            LoadTemporadas();
        }

        private async void LoadTemporadas()
        {
            try
            {
                // A fresh context per load means every reload reads current database state rather
                // than entities tracked by an earlier operation.
                using var context = new ClubDbContext();
                var temporadas = await context.Temporadas.OrderByDescending(t => t.FechaInicio).ToListAsync();

                // Aggregates are grouped by TemporadaId in the database and brought back as small
                // per-season rows, instead of loading members. Total counts every member; Pagados
                // counts only those with EstaPagado.
                var abonadoCounts = await context.Abonados
                    .GroupBy(a => a.TemporadaId)
                    .Select(g => new { TemporadaId = g.Key, Total = g.Count(), Pagados = g.Count(a => a.EstaPagado) })
                    .ToListAsync();

                // Jugados counts only matches in the Finalizado state. For example, 10 matches of
                // which 4 are finished give Total 10 and Jugados 4.
                var partidoCounts = await context.Partidos
                    .GroupBy(p => p.TemporadaId)
                    .Select(g => new { TemporadaId = g.Key, Total = g.Count(), Jugados = g.Count(p => p.Estado == EstadoPartido.Finalizado) })
                    .ToListAsync();

                var campanaCounts = await context.Campanas
                    .GroupBy(c => c.TemporadaId)
                    .Select(g => new { TemporadaId = g.Key, Total = g.Count() })
                    .ToListAsync();

                // Estimated income sums the TipoAbono price of every member who has a pass type,
                // paid or not. Members without a pass type add nothing.
                var ingresosEstimados = await context.Abonados
                    .Where(a => a.TipoAbono != null)
                    .Select(a => new { a.TemporadaId, a.TipoAbono!.Precio })
                    .GroupBy(x => x.TemporadaId)
                    .Select(g => new { TemporadaId = g.Key, Total = g.Sum(x => x.Precio) })
                    .ToListAsync();

                // Collected income uses the same sum restricted to paid members. For example,
                // three members at 50, 50 and 80 with only the 80 one paid give an estimate of 180
                // and a collected total of 80.
                var ingresosCobrados = await context.Abonados
                    .Where(a => a.TipoAbono != null && a.EstaPagado)
                    .Select(a => new { a.TemporadaId, a.TipoAbono!.Precio })
                    .GroupBy(x => x.TemporadaId)
                    .Select(g => new { TemporadaId = g.Key, Total = g.Sum(x => x.Precio) })
                    .ToListAsync();

                // Both collections are cleared only after all queries have succeeded. A failed
                // query jumps to the catch and leaves the previous cards on screen.
                TemporadaCards.Clear();
                Temporadas.Clear();

                foreach (var t in temporadas)
                {
                    Temporadas.Add(t);
                    // Seasons with no rows in a given aggregate get null here, and the
                    // null-coalescing below turns that into zero rather than failing.
                    var ac = abonadoCounts.FirstOrDefault(s => s.TemporadaId == t.Id);
                    var pc = partidoCounts.FirstOrDefault(s => s.TemporadaId == t.Id);
                    var cc = campanaCounts.FirstOrDefault(s => s.TemporadaId == t.Id);
                    var ie = ingresosEstimados.FirstOrDefault(s => s.TemporadaId == t.Id);
                    var ic = ingresosCobrados.FirstOrDefault(s => s.TemporadaId == t.Id);

                    TemporadaCards.Add(new TemporadaCardItem
                    {
                        Temporada = t,
                        TotalAbonados = ac?.Total ?? 0,
                        AbonadosPagados = ac?.Pagados ?? 0,
                        TotalPartidos = pc?.Total ?? 0,
                        PartidosJugados = pc?.Jugados ?? 0,
                        TotalCampanas = cc?.Total ?? 0,
                        IngresoEstimado = ie?.Total ?? 0,
                        IngresoCobrado = ic?.Total ?? 0
                    });
                }

                // Re-evaluated because the card count may have changed, which affects CanCompare.
                // It also runs with whatever SelectedCard currently holds, since the setter is not
                // called by the reload.
                UpdateCanEditDelete();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al cargar temporadas: {ex.Message}",
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private void UpdateCanEditDelete()
        {
            // Returns false when the session has no permissions object, which disables every
            // editing flag.
            var canManage = UserSession.Instance.CurrentPermissions?.CanManageSeasons ?? false;
            bool hasSelection = SelectedCard != null;
            CanEdit = hasSelection && canManage;
            // Deletion is blocked for the season held in _temporadaActiva, compared by Id, not by
            // the EsActiva flag of the selected entity.
            CanDelete = hasSelection && canManage && SelectedCard!.Temporada.Id != _temporadaActiva.Id;
            // Activation is offered only for a season whose own EsActiva flag is false; this needs
            // no database query.
            CanActivate = hasSelection && canManage && !SelectedCard!.Temporada.EsActiva;
            // Comparing needs at least two cards but no permission. Whether an earlier season
            // actually exists is checked later, in CompararConAnterior.
            CanCompare = hasSelection && TemporadaCards.Count > 1;
        }

        private void NewTemporada()
        {
            // The wizard receives the current active season. The list is reloaded only when the
            // dialog reports success, so a cancelled wizard costs no query.
            var window = new Views.AsistenteTemporadaWindow(_temporadaActiva);
            if (window.ShowDialog() == true)
            {
                LoadTemporadas();
            }
        }

        private void EditTemporada()
        {
            if (SelectedCard == null) return;
            // The selected entity is handed to the edit dialog, and the list is rebuilt only when
            // the dialog returns true.
            var window = new Views.EditarTemporadaWindow(SelectedCard.Temporada);
            if (window.ShowDialog() == true)
            {
                LoadTemporadas();
            }
        }

        /// <summary>
        /// Imports members from a CSV file into the selected season; its card's counts are reloaded.
        /// </summary>
        private void ImportarCsv()
        {
            if (SelectedCard == null) return;
            // The dialog is owned by the application's main window. Its result is ignored.
            new Views.CsvImportWindow(SelectedCard.Temporada) { Owner = System.Windows.Application.Current.MainWindow }.ShowDialog();
            // Reloads after every import dialog, whether or not anything was imported, so the
            // member counts and income on the cards reflect the import.
            LoadTemporadas();
        }

        private async void ActivarTemporada()
        {
            if (SelectedCard == null) return;
            var temporada = SelectedCard.Temporada;

            // Nothing touches the database until the user confirms; any answer other than Yes
            // returns silently.
            var confirm = System.Windows.MessageBox.Show(
                $"¿Está seguro de establecer «{temporada.Nombre}» como temporada activa?\n\n" +
                "La temporada activa actual se desactivará y toda la aplicación " +
                "cambiará a la nueva temporada.",
                "Establecer como activa",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Question);

            if (confirm != System.Windows.MessageBoxResult.Yes) return;

            try
            {
                using var context = new ClubDbContext();
                // Every currently active season is loaded and cleared, not just one, so after the
                // save the target is the only season marked active.
                var activas = await context.Temporadas.Where(t => t.EsActiva).ToListAsync();
                foreach (var ta in activas) ta.EsActiva = false;

                // The target is looked up by Id in this context, so the flag is set on a tracked
                // entity rather than on the card's copy.
                var target = await context.Temporadas.FindAsync(temporada.Id);
                if (target == null)
                {
                    // On this early return the cleared flags above are only in memory; no
                    // SaveChangesAsync has run, so the database is left as it was.
                    System.Windows.MessageBox.Show("No se encontró la temporada en la base de datos.",
                        "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    return;
                }

                target.EsActiva = true;
                var config = await context.Configuracion.FirstOrDefaultAsync();
                // Both configuration fields are set only when a configuration row exists. With no
                // row, only the season flags are saved.
                if (config != null) config.Version = target.Nombre;
                if (config != null) config.TemporadaId = target.Id;
                // The cleared flags, the new flag and the configuration change are written in a
                // single SaveChangesAsync call.
                await context.SaveChangesAsync();

                // From here the newly activated season is the one CanDelete and DeleteTemporada
                // refuse to delete.
                _temporadaActiva = target;

                System.Windows.MessageBox.Show($"La temporada «{target.Nombre}» es ahora la temporada activa.",
                    "Temporada activada",
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Information);

                // The static notification is raised before the list is rebuilt.
                AsistenteTemporadaViewModel.NotificarTemporadaCreada();
                LoadTemporadas();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al activar la temporada: {ex.Message}",
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private async void CompararConAnterior()
        {
            if (SelectedCard == null) return;
            // The command acts as a toggle: when a comparison is showing, invoking it again just
            // hides it without recomputing.
            if (ShowComparativa)
            {
                ShowComparativa = false;
                return;
            }

            try
            {
                var actual = SelectedCard.Temporada;
                // The previous season is the card with the latest start date strictly earlier than
                // the selected one's. If seasons A, B and C start in that order and C is selected,
                // B is chosen; selecting A finds none.
                var anterior = TemporadaCards
                    .Where(c => c.Temporada.FechaInicio < actual.FechaInicio)
                    .OrderByDescending(c => c.Temporada.FechaInicio)
                    .FirstOrDefault();

                // Reached when the selected season is the earliest one, even though CanCompare
                // allowed the command because more than one card exists.
                if (anterior == null)
                {
                    System.Windows.MessageBox.Show(
                        $"No existe una temporada anterior a «{actual.Nombre}» con la que comparar.",
                        "Sin datos para comparar",
                        System.Windows.MessageBoxButton.OK,
                        System.Windows.MessageBoxImage.Information);
                    return;
                }

                using var context = new ClubDbContext();

                // DNIs de cada temporada
                var dnisActual = await context.Abonados
                    .Where(a => a.TemporadaId == actual.Id && a.DNI != null && a.DNI != "")
                    .Select(a => a.DNI)
                    .ToListAsync();

                var dnisAnterior = await context.Abonados
                    .Where(a => a.TemporadaId == anterior.Temporada.Id && a.DNI != null && a.DNI != "")
                    .Select(a => a.DNI)
                    .ToListAsync();

                // Sets compare DNIs case-insensitively and drop duplicates, so "x1" and "X1" in
                // one season count as a single person.
                var setActual = new HashSet<string>(dnisActual, StringComparer.OrdinalIgnoreCase);
                var setAnterior = new HashSet<string>(dnisAnterior, StringComparer.OrdinalIgnoreCase);

                // Renewed members are in both sets, new members only in the current one, and
                // dropped members only in the previous one. For example, current {A, B, C} and
                // previous {B, D} give 1 renewed, 2 new and 1 dropped.
                var renovados = setActual.Count(d => setAnterior.Contains(d));
                var nuevos = setActual.Count(d => !setAnterior.Contains(d));
                var bajas = setAnterior.Count(d => !setActual.Contains(d));

                Comparativa = new ComparativaData
                {
                    NombreActual = actual.Nombre,
                    NombreAnterior = anterior.Temporada.Nombre,
                    SociosActual = SelectedCard.TotalAbonados,
                    SociosAnterior = anterior.TotalAbonados,
                    IngresosActual = SelectedCard.IngresoEstimado,
                    IngresosAnterior = anterior.IngresoEstimado,
                    SociosRenovados = renovados,
                    SociosNuevos = nuevos,
                    SociosBaja = bajas
                };
                // Set only after Comparativa is assigned, so the view never shows the panel with
                // stale data.
                ShowComparativa = true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al calcular comparativa: {ex.Message}",
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        private async void DeleteTemporada()
        {
            if (SelectedCard == null) return;

            // Repeats the CanDelete rule in case the command runs while the flag is stale.
            if (SelectedCard.Temporada.Id == _temporadaActiva.Id)
            {
                System.Windows.MessageBox.Show("No se puede eliminar la temporada activa.",
                    "Acción no permitida", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            var result = System.Windows.MessageBox.Show(
                $"¿Está seguro de eliminar la temporada '{SelectedCard.Temporada.Nombre}'?\n\n" +
                "Se eliminarán TODOS los datos relacionados (abonados, peñas, gestores, tipos de abono, patrocinadores, lonas, carteles, etc.).\n\n" +
                "Esta acción no se puede deshacer.",
                "Confirmar eliminación",
                System.Windows.MessageBoxButton.YesNo,
                System.Windows.MessageBoxImage.Warning);

            if (result != System.Windows.MessageBoxResult.Yes) return;

            try
            {
                using var context = new ClubDbContext();
                // The Id is read before any awaited work, and only the Id is used from here on.
                var temporadaId = SelectedCard.Temporada.Id;

                // Dependent rows go first, through DeleteRelatedData's staged saves, so the season
                // row is removed last.
                await DeleteRelatedData(context, temporadaId);

                var temporada = await context.Temporadas.FindAsync(temporadaId);
                // A season that is already gone is skipped without error, and the success message
                // is still shown.
                if (temporada != null)
                {
                    context.Temporadas.Remove(temporada);
                    await context.SaveChangesAsync();
                }

                System.Windows.MessageBox.Show("Temporada eliminada correctamente.",
                    "Éxito", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                LoadTemporadas();
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show($"Error al eliminar temporada: {ex.Message}",
                    "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Removes every row tied to the season, working from the most dependent tables up to the
        /// direct children, so each removal runs after the rows that point at it. Each RemoveRange
        /// over a query loads the matching entities into the context and marks them for deletion.
        /// SaveChangesAsync is called at several points so that earlier groups are written before
        /// their parents are removed.
        /// </summary>
        private async Task DeleteRelatedData(ClubDbContext context, int temporadaId)
        {
            // Datos que dependen de Partidos
            var partidoIds = await context.Partidos.Where(p => p.TemporadaId == temporadaId).Select(p => p.Id).ToListAsync();
            // Datos que dependen de Abonados
            var abonadoIds = await context.Abonados.Where(a => a.TemporadaId == temporadaId).Select(a => a.Id).ToListAsync();
            // Datos que dependen de AlumnosEscuela
            var alumnoEscuelaIds = await context.AlumnosEscuela.Where(a => a.TemporadaId == temporadaId).Select(a => a.Id).ToListAsync();
            // Datos que dependen de AbonadosGenerales
            var abonadoGeneralIds = await context.AbonadosGenerales.Where(ag => ag.TemporadaId == temporadaId).Select(ag => ag.Id).ToListAsync();

            // 1. Eliminar RegistrosAccesoPartido
            if (partidoIds.Count > 0)
                context.RegistrosAccesoPartido.RemoveRange(context.RegistrosAccesoPartido.Where(r => partidoIds.Contains(r.PartidoId)));
            // Access records are removed by match and also by each kind of holder, so records
            // linked only to a member, a school pupil or a general subscriber are caught too. The
            // Count guards skip queries when a list is empty.
            if (abonadoIds.Count > 0)
                context.RegistrosAccesoPartido.RemoveRange(context.RegistrosAccesoPartido.Where(r => r.AbonadoId.HasValue && abonadoIds.Contains(r.AbonadoId.Value)));
            if (alumnoEscuelaIds.Count > 0)
                context.RegistrosAccesoPartido.RemoveRange(context.RegistrosAccesoPartido.Where(r => r.AlumnoEscuelaId.HasValue && alumnoEscuelaIds.Contains(r.AlumnoEscuelaId.Value)));
            if (abonadoGeneralIds.Count > 0)
                context.RegistrosAccesoPartido.RemoveRange(context.RegistrosAccesoPartido.Where(r => r.AbonadoGeneralId.HasValue && abonadoGeneralIds.Contains(r.AbonadoGeneralId.Value)));

            // 2. Eliminar PartidosAbonadosMultiAcceso
            if (partidoIds.Count > 0)
                context.PartidosAbonadosMultiAcceso.RemoveRange(context.PartidosAbonadosMultiAcceso.Where(m => partidoIds.Contains(m.PartidoId)));
            if (abonadoIds.Count > 0)
                context.PartidosAbonadosMultiAcceso.RemoveRange(context.PartidosAbonadosMultiAcceso.Where(m => abonadoIds.Contains(m.AbonadoId)));

            // Access records and multi-access rows are written out before match-dependent ticket
            // types and the rest are touched.
            await context.SaveChangesAsync();

            // 3. Eliminar Entradas y TiposEntrada (dependen de Partidos)
            if (partidoIds.Count > 0)
            {
                // Ticket Ids per type are collected first, because tickets point at ticket types
                // and must be marked for removal along with them.
                var tipoEntradaIds = await context.TiposEntrada.Where(te => partidoIds.Contains(te.PartidoId)).Select(te => te.Id).ToListAsync();
                if (tipoEntradaIds.Count > 0)
                    context.Entradas.RemoveRange(context.Entradas.Where(e => tipoEntradaIds.Contains(e.TipoEntradaId)));
                context.TiposEntrada.RemoveRange(context.TiposEntrada.Where(te => partidoIds.Contains(te.PartidoId)));
            }

            // 4. Eliminar CampanaSelecciones, CampanaOpciones, Campanas
            var campanaIds = await context.Campanas.Where(c => c.TemporadaId == temporadaId).Select(c => c.Id).ToListAsync();
            if (campanaIds.Count > 0)
            {
                context.CampanaSelecciones.RemoveRange(context.CampanaSelecciones.Where(cs => campanaIds.Contains(cs.CampanaId)));
                context.CampanaOpciones.RemoveRange(context.CampanaOpciones.Where(co => campanaIds.Contains(co.CampanaId)));
            }
            // Runs even when no campaigns were found; the query then matches nothing.
            context.Campanas.RemoveRange(context.Campanas.Where(c => c.TemporadaId == temporadaId));

            // 5. Eliminar Encuestas, EncuestaPreguntas, EncuestaOpciones, EncuestaRespuestas, EncuestaRespuestaDetalles
            var encuestaIds = await context.Encuestas.Where(e => e.TemporadaId == temporadaId).Select(e => e.Id).ToListAsync();
            if (encuestaIds.Count > 0)
            {
                // Survey answers are removed from their details upward, and questions from their
                // options upward, so no removed row is left referenced by a remaining one.
                var respuestaIds = await context.EncuestaRespuestas.Where(r => encuestaIds.Contains(r.EncuestaId)).Select(r => r.Id).ToListAsync();
                if (respuestaIds.Count > 0)
                    context.EncuestaRespuestaDetalles.RemoveRange(context.EncuestaRespuestaDetalles.Where(d => respuestaIds.Contains(d.RespuestaId)));
                context.EncuestaRespuestas.RemoveRange(context.EncuestaRespuestas.Where(r => encuestaIds.Contains(r.EncuestaId)));

                var preguntaIds = await context.EncuestaPreguntas.Where(p => encuestaIds.Contains(p.EncuestaId)).Select(p => p.Id).ToListAsync();
                if (preguntaIds.Count > 0)
                    context.EncuestaOpciones.RemoveRange(context.EncuestaOpciones.Where(o => preguntaIds.Contains(o.PreguntaId)));
                context.EncuestaPreguntas.RemoveRange(context.EncuestaPreguntas.Where(p => encuestaIds.Contains(p.EncuestaId)));
            }
            context.Encuestas.RemoveRange(context.Encuestas.Where(e => e.TemporadaId == temporadaId));

            // 6. Eliminar Sorteos, GanadorSorteo, ParticipanteSorteo, PremioSorteo
            var sorteoIds = await context.Sorteos.Where(s => s.TemporadaId == temporadaId).Select(s => s.Id).ToListAsync();
            if (sorteoIds.Count > 0)
            {
                context.GanadoresSorteo.RemoveRange(context.GanadoresSorteo.Where(g => sorteoIds.Contains(g.SorteoId)));
                context.ParticipantesSorteo.RemoveRange(context.ParticipantesSorteo.Where(p => sorteoIds.Contains(p.SorteoId)));
                context.PremiosSorteo.RemoveRange(context.PremiosSorteo.Where(p => sorteoIds.Contains(p.SorteoId)));
            }
            context.Sorteos.RemoveRange(context.Sorteos.Where(s => s.TemporadaId == temporadaId));

            // 7. Eliminar TiposBono, Bonos, CanjeoBono
            var tipoBonoIds = await context.TiposBono.Where(t => t.TemporadaId == temporadaId).Select(t => t.Id).ToListAsync();
            if (tipoBonoIds.Count > 0)
            {
                // Redemptions reference vouchers, which reference voucher types, so the chain is
                // cleared from redemptions up to the types.
                var bonoIds = await context.Bonos.Where(b => tipoBonoIds.Contains(b.TipoBonoId)).Select(b => b.Id).ToListAsync();
                if (bonoIds.Count > 0)
                    context.CanjesBono.RemoveRange(context.CanjesBono.Where(c => bonoIds.Contains(c.BonoId)));
                context.Bonos.RemoveRange(context.Bonos.Where(b => tipoBonoIds.Contains(b.TipoBonoId)));
            }
            context.TiposBono.RemoveRange(context.TiposBono.Where(t => t.TemporadaId == temporadaId));

            // 8. Eliminar Presupuestos, PresupuestoLineas, PresupuestoMensuales
            var presupuestoIds = await context.Presupuestos.Where(p => p.TemporadaId == temporadaId).Select(p => p.Id).ToListAsync();
            if (presupuestoIds.Count > 0)
            {
                // Monthly rows hang off budget lines, which hang off budgets. All three levels are
                // removed inside this block, since the budget Ids are already known.
                var lineaIds = await context.PresupuestoLineas.Where(l => presupuestoIds.Contains(l.PresupuestoId)).Select(l => l.Id).ToListAsync();
                if (lineaIds.Count > 0)
                    context.PresupuestoMensuales.RemoveRange(context.PresupuestoMensuales.Where(m => lineaIds.Contains(m.PresupuestoLineaId)));
                context.PresupuestoLineas.RemoveRange(context.PresupuestoLineas.Where(l => presupuestoIds.Contains(l.PresupuestoId)));
                context.Presupuestos.RemoveRange(context.Presupuestos.Where(p => presupuestoIds.Contains(p.Id)));
            }

            // 9. Guardar antes de eliminar datos que tienen más dependencias
            await context.SaveChangesAsync();

            // 10. Eliminar datos con menos dependencias
            context.CartelesPatrocinador.RemoveRange(context.CartelesPatrocinador.Where(c => c.TemporadaId == temporadaId));
            context.CartelesPartido.RemoveRange(context.CartelesPartido.Where(c => c.TemporadaId == temporadaId));
            await context.SaveChangesAsync();

            context.SolicitudesAbonado.RemoveRange(context.SolicitudesAbonado.Where(s => s.TemporadaId == temporadaId));
            context.Equipos.RemoveRange(context.Equipos.Where(e => e.TemporadaId == temporadaId));
            // School pupils can be removed now because their access records went in step 1.
            context.AlumnosEscuela.RemoveRange(context.AlumnosEscuela.Where(a => a.TemporadaId == temporadaId));
            await context.SaveChangesAsync();

            context.AbonadosGenerales.RemoveRange(context.AbonadosGenerales.Where(ag => ag.TemporadaId == temporadaId));
            // Members go in the final save, after their access records, multi-access rows and
            // everything else gathered above.
            context.Abonados.RemoveRange(context.Abonados.Where(a => a.TemporadaId == temporadaId));
            context.Peñas.RemoveRange(context.Peñas.Where(p => p.TemporadaId == temporadaId));
            context.Gestores.RemoveRange(context.Gestores.Where(g => g.TemporadaId == temporadaId));
            context.TiposAbono.RemoveRange(context.TiposAbono.Where(t => t.TemporadaId == temporadaId));
            context.LonasCampo.RemoveRange(context.LonasCampo.Where(l => l.TemporadaId == temporadaId));
            context.Patrocinadores.RemoveRange(context.Patrocinadores.Where(p => p.TemporadaId == temporadaId));
            context.CartelesPublicitario.RemoveRange(context.CartelesPublicitario.Where(c => c.TemporadaId == temporadaId));
            // Matches are removed last among the season's data, once the access records,
            // multi-access rows, ticket types and tickets that referred to them have already been
            // deleted.
            context.Partidos.RemoveRange(context.Partidos.Where(p => p.TemporadaId == temporadaId));
            await context.SaveChangesAsync();
        }
    }
}
