/*
 * Keeps a per-user dashboard of tiles on a grid whose row count follows its contents. The
 * constructor reads the tile catalogue allowed for the season and the current permissions,
 * restores the user's saved layout or a default set from the database, and fills each tile's
 * value. In edit mode, moves and resizes go through ClampWidget, then ReorganizarWidgets pushes
 * tiles the edited one now covers into free space of an occupancy matrix, then RecalcularFilas
 * grows or shrinks the rows. Saving stores the whole tile list as JSON in the user's layout row,
 * and cancelling reloads it.
 */
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Views;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.Json;
using System.Windows.Input;

namespace ClubManager.ViewModels
{
    public class DashboardViewModel : BaseViewModel
    {
        private readonly Temporada _temporada;
        private readonly int _usuarioId;
        private bool _modoEdicion;
        /// <summary>
        /// Floor for DynamicRows: RecalcularFilas never shrinks the grid below it, and an empty
        /// dashboard is set to exactly this.
        /// </summary>
        private const int MinFilas = 5;

        public ObservableCollection<DashboardWidget> Widgets { get; } = new ObservableCollection<DashboardWidget>();
        /// <summary>
        /// Catalogue entries available to this user; tiles are matched to it by Id when loading,
        /// refreshing values and placing defaults.
        /// </summary>
        public List<WidgetInfo> TodosLosWidgets { get; }

        /// <summary>
        /// Move and resize commands are ignored while this is false; PersonalizarCommand turns it
        /// on, and saving or cancelling turns it off.
        /// </summary>
        public bool ModoEdicion
        {
            get => _modoEdicion;
            set => SetProperty(ref _modoEdicion, value);
        }

        private int _dynamicCols = 4;
        public int DynamicCols { get => _dynamicCols; set => SetProperty(ref _dynamicCols, value); }

        private int _dynamicRows = 10;
        public int DynamicRows { get => _dynamicRows; set => SetProperty(ref _dynamicRows, value); }

        public ICommand PersonalizarCommand { get; }
        public ICommand GuardarLayoutCommand { get; }
        public ICommand CancelarEdicionCommand { get; }
        public ICommand MoverWidgetCommand { get; }
        public ICommand RedimensionarWidgetCommand { get; }
        public ICommand AbrirSelectorWidgetsCommand { get; }
        public ICommand AñadirWidgetCommand { get; }
        public ICommand EliminarWidgetCommand { get; }

        public DashboardViewModel(Temporada temporada)
        {
            _temporada = temporada;
            // With no signed-in user the id is 0, so the layout is read from and saved under user
            // 0.
            _usuarioId = UserSession.Instance.CurrentUser?.Id ?? 0;

            // Must be set before CargarLayoutUsuario, whose filter and default placement look
            // tiles up in this list.
            TodosLosWidgets = WidgetCatalog.GetAllWidgets(_temporada, UserSession.Instance.CurrentPermissions);

            PersonalizarCommand = new RelayCommand(() => ModoEdicion = true);
            GuardarLayoutCommand = new RelayCommand(GuardarLayout);
            CancelarEdicionCommand = new RelayCommand(CancelarEdicion);
            MoverWidgetCommand = new RelayCommand<object>(MoverWidget);
            RedimensionarWidgetCommand = new RelayCommand<object>(RedimensionarWidget);
            AbrirSelectorWidgetsCommand = new RelayCommand(AbrirSelectorWidgets);
            AñadirWidgetCommand = new RelayCommand<object>(AñadirWidget);
            EliminarWidgetCommand = new RelayCommand<object>(EliminarWidget);

            CargarLayoutUsuario();
            // Tiles restored from JSON carry whatever value was stored, so values are recomputed
            // from the database here.
            ActualizarValoresWidgets();
        }

        private void GuardarLayout()
        {
            using var db = new ClubDbContext();
            // The whole tile list is serialized, including each tile's column, row and spans, so
            // loading restores positions and sizes.
            var json = JsonSerializer.Serialize(Widgets.ToArray());
            var now = DateTime.UtcNow;

            // Updates this user's existing layout row, or adds one when none exists.
            var layout = db.DashboardLayouts.FirstOrDefault(x => x.UsuarioId == _usuarioId);
            if (layout != null)
            {
                layout.JsonLayout = json;
                layout.FechaModificacion = now;
                db.Update(layout);
            }
            else
            {
                db.Add(new DashboardLayout { UsuarioId = _usuarioId, JsonLayout = json, FechaModificacion = now });
            }
            db.SaveChanges();
            ModoEdicion = false;
        }

        private void CargarLayoutUsuario()
        {
            using var db = new ClubDbContext();
            var layout = db.DashboardLayouts.FirstOrDefault(x => x.UsuarioId == _usuarioId);

            Widgets.Clear();
            // Falls back to defaults when there is no row, the JSON is blank or deserializing
            // throws; a saved list that filters down to nothing stays empty because of the return
            // below.
            if (layout != null && !string.IsNullOrWhiteSpace(layout.JsonLayout))
            {
                try
                {
                    var savedWidgets = JsonSerializer.Deserialize<DashboardWidget[]>(layout.JsonLayout) ?? Array.Empty<DashboardWidget>();
                    // Only the tiles the catalogue offers this user, so a tile whose permission is
                    // gone is not shown.
                    foreach (var w in savedWidgets.Where(w => TodosLosWidgets.Any(i => i.Id == w.Id)))
                    {
                        Widgets.Add(w);
                    }
                    return;
                }
                catch { }
            }
            InicializarWidgetsPorDefecto();
        }

        private void InicializarWidgetsPorDefecto()
        {
            Widgets.Clear();
            using var db = new ClubDbContext();
            // Ids missing from this user's catalogue are skipped, and each tile goes to its
            // catalogue default cell without checking for overlap.
            var defaults = new[] { "socios", "ingresos", "entradas", "proximo_partido" };
            foreach (var id in defaults)
            {
                var info = TodosLosWidgets.FirstOrDefault(w => w.Id == id);
                if (info != null)
                {
                    Widgets.Add(CrearWidget(info, db, info.DefaultCol, info.DefaultRow));
                }
            }
        }

        /// <summary>
        /// Discards unsaved edits by reloading the stored layout from the database, with the tiles'
        /// current values.
        /// </summary>
        private void CancelarEdicion()
        {
            ModoEdicion = false;
            CargarLayoutUsuario();
            ActualizarValoresWidgets();
            // Rows are refitted because the discarded edits may have grown the grid.
            RecalcularFilas();
        }

        /// <summary>
        /// A tile whose id is no longer in the catalogue keeps its old value.
        /// </summary>
        public void ActualizarValoresWidgets()
        {
            using var db = new ClubDbContext();
            foreach (var widget in Widgets)
            {
                var info = TodosLosWidgets.FirstOrDefault(w => w.Id == widget.Id);
                if (info != null)
                {
                    widget.Valor = info.GetValor(db, _temporada);
                }
            }
        }

        private void AñadirWidget(object param)
        {
            if (!(param is WidgetInfo info)) return;
            // A tile id already on the dashboard is ignored, so each catalogue entry appears at
            // most once.
            if (Widgets.Any(w => w.Id == info.Id)) return;

            using var db = new ClubDbContext();
            // The new tile takes the first free area in reading order of the current grid; for
            // example, a 2x1 tile on an empty 4-column grid lands at column 0, row 0.
            var (col, row) = BuscarPrimeraLibre(ObtenerMatrizOcupacion(), info.DefaultColSpan, info.DefaultRowSpan);
            Widgets.Add(CrearWidget(info, db, col, row));
            RecalcularFilas();
        }

        private void EliminarWidget(object param)
        {
            if (!(param is WidgetInfo info)) return;
            var w = Widgets.FirstOrDefault(x => x.Id == info.Id);
            // Removal is by Id rather than by reference, so the catalogue entry passed in finds
            // the matching tile; an absent id leaves the list unchanged, but rows are still
            // refitted.
            if (w != null) Widgets.Remove(w);
            RecalcularFilas();
        }

        private DashboardWidget CrearWidget(WidgetInfo info, ClubDbContext db, int col, int row)
        {
            return new DashboardWidget
            {
                Id = info.Id,
                Icono = info.Icono,
                Titulo = info.Titulo,
                Subtitulo = info.Subtitulo,
                Background = info.Background,
                Foreground = info.Foreground,
                Columna = col,
                Fila = row,
                ColumnSpan = info.DefaultColSpan,
                RowSpan = info.DefaultRowSpan,
                Valor = info.GetValor(db, _temporada)
            };
        }

        private void MoverWidget(object param)
        {
            DashboardWidget w = param as DashboardWidget;
            // The tile's new position is not set here; this only clamps it, relocates the tiles it
            // now covers and refits the rows.
            if (w == null || !ModoEdicion) return;
            ClampWidget(w);
            ReorganizarWidgets(w);
            RecalcularFilas();
        }

        private void RedimensionarWidget(object param)
        {
            RedimensionArgs a = param as RedimensionArgs;
            if (a == null || a.Widget == null || !ModoEdicion) return;
            var w = a.Widget;
            // Each call moves one edge by one cell whatever the size of Delta, and spans never
            // drop below 1. Left and Top keep the opposite edge fixed: growing Left from column 2
            // span 1 gives column 1 span 2. Any other direction changes nothing but still runs the
            // clamp and reorganize steps.
            switch (a.Direction)
            {
                case "Left":
                    if (a.Delta < 0 && w.Columna > 0) { w.Columna--; w.ColumnSpan++; }
                    else if (a.Delta > 0 && w.ColumnSpan > 1) { w.Columna++; w.ColumnSpan--; }
                    break;
                case "Right":
                    if (a.Delta > 0) { w.ColumnSpan++; }
                    else if (a.Delta < 0 && w.ColumnSpan > 1) { w.ColumnSpan--; }
                    break;
                case "Top":
                    if (a.Delta < 0 && w.Fila > 0) { w.Fila--; w.RowSpan++; }
                    else if (a.Delta > 0 && w.RowSpan > 1) { w.Fila++; w.RowSpan--; }
                    break;
                case "Bottom":
                    if (a.Delta > 0) { w.RowSpan++; }
                    else if (a.Delta < 0 && w.RowSpan > 1) { w.RowSpan--; }
                    break;
            }
            ClampWidget(w);
            ReorganizarWidgets(w);
            RecalcularFilas();
        }

        /// <summary>
        /// Keeps position non-negative and spans at least 1; there is no upper bound against
        /// DynamicCols or DynamicRows.
        /// </summary>
        private static void ClampWidget(DashboardWidget w)
        {
            w.Columna = Math.Max(0, w.Columna);
            w.Fila = Math.Max(0, w.Fila);
            w.ColumnSpan = Math.Max(1, w.ColumnSpan);
            w.RowSpan = Math.Max(1, w.RowSpan);
        }

        /// <summary>
        /// Keeps one empty row below the lowest tile when growing, and trims empty trailing rows
        /// when shrinking. With 10 rows, a tile at row 8 with RowSpan 2 ends at 9, so rows become
        /// 11. If the lowest tile instead ends at row 3, rows 9 down to 5 are empty and the loop
        /// stops at MinFilas, 5.
        /// </summary>
        private void RecalcularFilas()
        {
            if (!Widgets.Any()) { DynamicRows = MinFilas; return; }
            // Index of the lowest occupied row: a tile at Fila 2 with RowSpan 3 covers rows 2 to
            // 4.
            int maxBottom = Widgets.Max(w => w.Fila + w.RowSpan - 1);
            if (maxBottom >= DynamicRows - 1)
            {
                DynamicRows = maxBottom + 2;
                return;
            }
            while (DynamicRows > MinFilas)
            {
                int ultima = DynamicRows - 1;
                bool ocupada = Widgets.Any(w =>
                    w.Fila <= ultima && w.Fila + w.RowSpan - 1 >= ultima);
                if (ocupada) break;
                DynamicRows--;
            }
        }

        /// <summary>
        /// Sets the grid size directly, without refitting rows or moving tiles.
        /// </summary>
        public void UpdateGridSize(int cols, int rows)
        {
            DynamicCols = cols;
            DynamicRows = rows;
        }

        private void AbrirSelectorWidgets()
        {
            new WidgetSelectorDialog(this)
            {
                Owner = System.Windows.Application.Current.MainWindow
            }.ShowDialog();
        }

        private bool[,] ObtenerMatrizOcupacion()
        {
            // Indexed [column, row], matching BuscarPrimeraLibre, which reads columns from
            // dimension 0 and rows from dimension 1.
            var matriz = new bool[DynamicCols, DynamicRows];
            foreach (var w in Widgets)
                MarcarOcupada(matriz, w);
            return matriz;
        }

        private void MarcarOcupada(bool[,] m, DashboardWidget w)
        {
            // Cells past the grid's current size are skipped, so a tile wider or taller than the
            // grid marks only the part that fits instead of indexing out of range.
            for (int r = w.Fila; r < w.Fila + w.RowSpan && r < DynamicRows; r++)
                for (int c = w.Columna; c < w.Columna + w.ColumnSpan && c < DynamicCols; c++)
                    m[c, r] = true;
        }

        /// <summary>
        /// The edited tile keeps its place. Only tiles overlapping it are moved, in collection
        /// order, each to the first free area left once the unmoved tiles, the edited tile and the
        /// earlier moved tiles are marked.
        /// </summary>
        private void ReorganizarWidgets(DashboardWidget editado)
        {
            var matriz = new bool[DynamicCols, DynamicRows];
            var desplazados = new List<DashboardWidget>();

            foreach (var w in Widgets)
            {
                if (w == editado) continue;
                if (HaySolapamiento(w, editado))
                    desplazados.Add(w);
                else
                    MarcarOcupada(matriz, w);
            }

            // Marked after the scan so displaced tiles cannot be placed over the edited one.
            MarcarOcupada(matriz, editado);

            foreach (var w in desplazados)
            {
                var (col, fila) = BuscarPrimeraLibre(matriz, w.ColumnSpan, w.RowSpan);
                w.Columna = col;
                w.Fila = fila;
                MarcarOcupada(matriz, w);
            }
        }

        private static bool HaySolapamiento(DashboardWidget a, DashboardWidget b)
        {
            // Edges are half-open, so tiles that only touch do not overlap: column 0 with span 2
            // covers columns 0 and 1, and a tile starting at column 2 is clear.
            return !(a.Columna + a.ColumnSpan <= b.Columna ||
                     b.Columna + b.ColumnSpan <= a.Columna ||
                     a.Fila + a.RowSpan <= b.Fila ||
                     b.Fila + b.RowSpan <= a.Fila);
        }

        /// <summary>
        /// Scans rows top to bottom and, within each row, columns left to right, returning the
        /// top-left cell of the first cs by rs block that has no marked cell.
        /// </summary>
        private (int Col, int Row) BuscarPrimeraLibre(bool[,] m, int cs, int rs)
        {
            int maxFilas = m.GetLength(1);
            int maxCols = m.GetLength(0);
            for (int r = 0; r <= maxFilas - rs; r++)
                for (int c = 0; c <= maxCols - cs; c++)
                {
                    bool libre = true;
                    for (int rr = r; rr < r + rs && libre; rr++)
                        for (int cc = c; cc < c + cs && libre; cc++)
                            if (m[cc, rr]) libre = false;
                    if (libre) return (c, r);
                }
            // With no free area, this returns the bottom-right slot even though it is occupied, so
            // tiles can end up overlapping. If a span is larger than the grid, the result is
            // held at column or row 0.
            return (Math.Max(0, maxCols - cs), Math.Max(0, maxFilas - rs));
        }

        /// <summary>
        /// Parameter of RedimensionarWidgetCommand; Direction is compared with Left, Right, Top and
        /// Bottom, and only the sign of Delta is used.
        /// </summary>
        public record RedimensionArgs
        {
            public DashboardWidget Widget { get; init; }
            public string Direction { get; init; } = "";
            public int Delta { get; init; }
        }
    }
}
