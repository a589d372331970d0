/*
 * Follows DataContextChanged, moving the PropertyChanged subscription from the old view model to
 * the new one and giving the new one the canvas. Drag state is held in _arrastrado and
 * _desplazamiento: set on left button down, read on mouse move, cleared on button up. Capturing
 * the mouse on the canvas keeps move and up events arriving even when the pointer leaves it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ClubManager.Models;
using ClubManager.ViewModels;

namespace ClubManager.Views
{
    /// <summary>
    /// The ticket designer section. The view model draws the elements on CanvasEntrada (SetCanvas);
    /// here a click selects the element under the mouse and dragging moves it (snapped to the grid
    /// when that is on), and the grid is drawn as the canvas background. The main window disposes
    /// the view model when the section closes.
    /// </summary>
    public partial class EntradaDesignerView : UserControl
    {
        /// <summary>
        /// Null while the DataContext is not an EntradaDesignerViewModel; every handler then
        /// returns early.
        /// </summary>
        private EntradaDesignerViewModel? _vm;
        /// <summary>
        /// The element being dragged; null when no drag is in progress.
        /// </summary>
        private ElementoTarjeta? _arrastrado;
        /// <summary>
        /// Offset from the element's top-left corner to the grab point, so the element does not
        /// jump to the cursor: a click at (110,60) on an element at (100,50) stores (10,10).
        /// </summary>
        private Point _desplazamiento;

        public EntradaDesignerView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing stops a replaced view model from still redrawing this grid.
            if (_vm != null) _vm.PropertyChanged -= OnViewModelPropertyChanged;
            _vm = e.NewValue as EntradaDesignerViewModel;
            // Any other DataContext leaves the canvas and its background as they were.
            if (_vm == null) return;
            _vm.PropertyChanged += OnViewModelPropertyChanged;
            _vm.SetCanvas(CanvasEntrada);
            ActualizarCuadricula();
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName is nameof(EntradaDesignerViewModel.ShowGrid) or nameof(EntradaDesignerViewModel.GridSize))
                ActualizarCuadricula();
        }

        /// <summary>
        /// Builds one GridSize tile, a white square with lines on its top and left edges, and tiles
        /// it in absolute units; with GridSize 20, lines fall at 0, 20, 40 pixels and so on.
        /// </summary>
        private void ActualizarCuadricula()
        {
            if (_vm == null) return;
            if (!_vm.ShowGrid)
            {
                CanvasEntrada.Background = Brushes.White;
                return;
            }
            var tamaño = _vm.GridSize;
            var linea = new GeometryDrawing(null, new Pen(Brushes.Gainsboro, 0.5),
                new GeometryGroup { Children = { new LineGeometry(new Point(0, 0), new Point(tamaño, 0)), new LineGeometry(new Point(0, 0), new Point(0, tamaño)) } });
            var fondo = new DrawingGroup();
            fondo.Children.Add(new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(0, 0, tamaño, tamaño))));
            fondo.Children.Add(linea);
            CanvasEntrada.Background = new DrawingBrush(fondo)
            {
                TileMode = TileMode.Tile,
                Viewport = new Rect(0, 0, tamaño, tamaño),
                ViewportUnits = BrushMappingMode.Absolute,
                Viewbox = new Rect(0, 0, tamaño, tamaño),
                ViewboxUnits = BrushMappingMode.Absolute
            };
        }

        /// <summary>The element whose visual (a direct child of the canvas) holds the clicked point.</summary>
        private ElementoTarjeta? ElementoEn(DependencyObject? origen)
        {
            // Reaching the canvas itself means the background was hit, which yields null and
            // clears the selection.
            while (origen != null && origen != CanvasEntrada)
            {
                if (origen is FrameworkElement fe && fe.Parent == CanvasEntrada)
                    return fe.Tag as ElementoTarjeta;
                // Content elements such as text runs are not Visuals, so their logical parent is
                // followed instead.
                origen = origen is Visual ? VisualTreeHelper.GetParent(origen) : LogicalTreeHelper.GetParent(origen);
            }
            return null;
        }

        private void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_vm == null) return;
            var elemento = ElementoEn(e.OriginalSource as DependencyObject);
            // Selection is set before the lock check, so a locked element can still be selected
            // but not dragged.
            _vm.ElementoSeleccionado = elemento;
            if (elemento == null || elemento.Bloqueado) return;

            var p = e.GetPosition(CanvasEntrada);
            _desplazamiento = new Point(p.X - elemento.X, p.Y - elemento.Y);
            _arrastrado = elemento;
            // Capture keeps MouseMove and MouseLeftButtonUp coming to the canvas while the pointer
            // is outside it.
            CanvasEntrada.CaptureMouse();
            // Marks the click handled so the drag start is not handled again by other controls.
            e.Handled = true;
        }

        private void Canvas_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a drag or with the left button up are ignored.
            if (_vm == null || _arrastrado == null || e.LeftButton != MouseButtonState.Pressed) return;
            var p = e.GetPosition(CanvasEntrada);
            // The element notifies the view model, which moves its visual (NotificarMovimientoElemento).
            _arrastrado.X = _vm.SnapX(p.X - _desplazamiento.X);
            // Position is the cursor minus the grab offset, then passed through the view model's
            // snapping: a cursor at (150,90) with offset (10,10) gives (140,80) before snapping.
            _arrastrado.Y = _vm.SnapY(p.Y - _desplazamiento.Y);
        }

        private void Canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Runs on every button up, drag or not; clearing the state ends the drag so later
            // moves are ignored.
            _arrastrado = null;
            CanvasEntrada.ReleaseMouseCapture();
        }
    }
}
