/*
 * Lets the user drag and resize dashboard widgets on a grid of 120-unit cells, but only while the
 * view model is in edit mode. A left press on a widget border starts a resize if it lands within
 * 10 units of an edge, or a drag otherwise. Mouse moves turn pointer travel into whole-cell steps
 * and pass them to the view model's move and resize commands. Release clears the shared drag and
 * resize fields and the mouse capture. Size changes recompute the grid's column and row counts.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views;

internal static class StackExtensions
{
    // Removes the bottom-most element only; all other elements keep their relative order.
    public static void RemoveBottom<T>(this Stack<T> stack)
    {
        if (stack.Count == 0) return;
        var arr = stack.ToArray();
        stack.Clear();
        // ToArray lists items from the top down, so dropping the last item removes the bottom one.
        // Pushing the rest in reverse restores their order: top-to-bottom [3,2,1] becomes [3,2].
        foreach (var item in arr.Take(arr.Length - 1).Reverse())
            stack.Push(item);
    }
}

public partial class DashboardView : UserControl
{
    private const double CellSize       = 120.0;
    private const double EdgeThreshold  = 10.0;

    /// <summary>
    /// These fields are set on mouse-down and cleared on mouse-up. A resize sets _isResizing and
    /// _resizeStart, and a drag sets _dragStart and _dragOffset. Both kinds set _dragWidget.
    /// </summary>
    private DashboardWidget? _dragWidget;
    private Point?           _dragOffset;
    private Point?           _dragStart;
    private bool             _isResizing;
    private string           _resizeDir   = "";
    private Point?           _resizeStart;

    public DashboardView(Temporada temporada)
    {
        InitializeComponent();
        DataContext = new DashboardViewModel(temporada);
    }

    // ?? resize helper ─────────────────────────────────────────────────────

    private static string GetResizeDirection(Border border, Point pos)
    {
        // All positions are relative to the border. A point within 10 units of an edge counts as
        // on that edge.
        bool left   = pos.X < EdgeThreshold;
        bool right  = pos.X > border.ActualWidth  - EdgeThreshold;
        bool top    = pos.Y < EdgeThreshold;
        bool bottom = pos.Y > border.ActualHeight - EdgeThreshold;

        // Corners are tested before single edges, so (5,5) gives "TopLeft" rather than "Left". On
        // a border narrower than 20 units, the left edge wins over the right.
        if (left  && top)    return "TopLeft";
        if (right && top)    return "TopRight";
        if (left  && bottom) return "BottomLeft";
        if (right && bottom) return "BottomRight";
        if (left)            return "Left";
        if (right)           return "Right";
        if (top)             return "Top";
        if (bottom)          return "Bottom";

        // An empty result means the point is inside the border, which the caller treats as a drag.
        return string.Empty;
    }

    private static Cursor CursorForDirection(string dir) => dir switch
    {
        "Left" or "Right"   => Cursors.SizeWE,
        "Top"  or "Bottom"  => Cursors.SizeNS,
        "TopLeft" or "BottomRight" or "TopRight" or "BottomLeft" => Cursors.SizeNWSE,
        _                   => Cursors.Arrow,
    };

    /// <summary>
    /// Runs the resize command once per cell with Delta ±1, then moves the reference point by whole
    /// cells only, so leftover travel carries into the next move. Dragging 250 units right gives 2
    /// steps and a 240 shift, leaving 10 units.
    /// </summary>
    private void EjecutarResizeAxis(DashboardViewModel vm, int steps, int sign, string direction, ref Point resizeRef, bool esEjeX)
    {
        for (int i = 0; i < Math.Abs(steps); i++)
        {
            vm.RedimensionarWidgetCommand.Execute(new DashboardViewModel.RedimensionArgs
            {
                Widget = _dragWidget!, Direction = direction, Delta = sign
            });
        }

        resizeRef = esEjeX
            ? new Point(resizeRef.X + (steps * CellSize), resizeRef.Y)
            : new Point(resizeRef.X, resizeRef.Y + (steps * CellSize));
    }

    // ?? drag / resize helpers ─────────────────────────────────────────────

    private void WidgetBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // Outside edit mode, none of these handlers do anything.
        if (DataContext is not DashboardViewModel vm || !vm.ModoEdicion) return;

        if (sender is not Border border) return;
        if (border.DataContext is not DashboardWidget widget) return;

        var pos  = e.GetPosition(border);
        var dir  = GetResizeDirection(border, pos);

        if (!string.IsNullOrEmpty(dir))
        {
            _isResizing   = true;
            _resizeDir    = dir;
            _resizeStart  = pos;
            _dragWidget   = widget;
        }
        else
        {
            var canvas = border.Parent as Canvas;
            var posInCanvas = e.GetPosition(canvas);

            // The offset keeps the grab point under the pointer. A widget at column 2 (x=240)
            // pressed at x=275 gives an X offset of 35.
            _dragOffset = new Point(posInCanvas.X - widget.Columna * CellSize,
                                    posInCanvas.Y - widget.Fila   * CellSize);
            _dragStart  = posInCanvas;
            _dragWidget = widget;
        }

        // Capture keeps moves and the release coming to this border even when the pointer leaves
        // it.
        Mouse.Capture(border);
    }

    private void WidgetBorder_MouseMove(object sender, MouseEventArgs e)
    {
        if (DataContext is not DashboardViewModel vm || !vm.ModoEdicion) return;

        if (sender is not Border border) return;

        var pos = e.GetPosition(border);

        // With no operation in progress, hovering only shows the resize cursor for the nearest
        // edge.
        if (_dragWidget == null && !_isResizing)
        {
            border.Cursor = CursorForDirection(GetResizeDirection(border, pos));
            return;
        }

        if (_isResizing && _resizeStart.HasValue && _dragWidget != null && e.LeftButton == MouseButtonState.Pressed)
        {
            var currentRef = _resizeStart.Value;
            var totalDeltaX = pos.X - currentRef.X;
            var totalDeltaY = pos.Y - currentRef.Y;

            // The cast truncates toward zero, so travel under one cell gives no step: 119 gives 0
            // and -130 gives -1.
            int stepsX = (int)(totalDeltaX / CellSize);
            int stepsY = (int)(totalDeltaY / CellSize);

            bool esEsquina = _resizeDir is "TopLeft" or "TopRight" or "BottomLeft" or "BottomRight";
            bool esEjeX    = _resizeDir is "Left" or "Right";
            bool esEjeY    = _resizeDir is "Top" or "Bottom";

            if ((esEsquina || esEjeX) && stepsX != 0)
            {
                // A corner direction is split into a horizontal part here and a vertical part
                // below, each resized on its own axis.
                string dirX = _resizeDir.Contains("Left") ? "Left" : "Right";
                EjecutarResizeAxis(vm, stepsX, Math.Sign(stepsX), dirX, ref currentRef, true);
            }

            if ((esEsquina || esEjeY) && stepsY != 0)
            {
                string dirY = _resizeDir.Contains("Top") ? "Top" : "Bottom";
                EjecutarResizeAxis(vm, stepsY, Math.Sign(stepsY), dirY, ref currentRef, false);
            }

            // The reference point moved by EjecutarResizeAxis is stored here, so the next move
            // measures only the remaining travel.
            _resizeStart = currentRef;

            return;
        }

        if (_dragStart.HasValue && _dragWidget != null && e.LeftButton == MouseButtonState.Pressed
            && _dragOffset.HasValue)
        {
            var canvas     = border.Parent as Canvas;
            var positionInCanvas = e.GetPosition(canvas);
            double newX    = positionInCanvas.X - _dragOffset.Value.X;
            double newY    = positionInCanvas.Y - _dragOffset.Value.Y;

            // The position is clamped so the whole span stays on the grid. With 8 columns and a
            // ColumnSpan of 2, the largest column is 6.
            int newCol     = Math.Max(0, Math.Min(vm.DynamicCols - _dragWidget.ColumnSpan, (int)(newX / CellSize)));
            int newRow     = Math.Max(0, Math.Min(vm.DynamicRows - _dragWidget.RowSpan, (int)(newY / CellSize)));

            // The widget's cell is written before the command runs, and only when the cell
            // actually changes, so sub-cell moves cause no command.
            if (newCol != _dragWidget.Columna || newRow != _dragWidget.Fila)
            {
                _dragWidget.Columna   = newCol;
                _dragWidget.Fila      = newRow;
                vm.MoverWidgetCommand.Execute(_dragWidget);
            }
        }
    }

    private void WidgetBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // A release with no resize or drag in progress is ignored.
        if (!_isResizing && !_dragStart.HasValue) return;

        Mouse.Capture(null);
        _isResizing   = false;
        _resizeDir    = string.Empty;
        _resizeStart  = null;
        _dragStart    = null;
        _dragWidget   = null;
        _dragOffset   = null;

        if (sender is Border border) border.Cursor = Cursors.Arrow;
    }

    // ?? size tracking ──────────────────────────────────────────────────────

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (DataContext is not DashboardViewModel vm) return;

        // Both counts stay at least 1. Rows never drop below the widget count: height 300 with 5
        // widgets gives max(2,5) = 5 rows.
        int newCols = Math.Max(1, (int)(ActualWidth  / CellSize));
        int widgetRows = vm.Widgets.Count;
        int newRows = Math.Max(1, Math.Max((int)(ActualHeight / CellSize), widgetRows));

        vm.UpdateGridSize(newCols, newRows);
    }
}
