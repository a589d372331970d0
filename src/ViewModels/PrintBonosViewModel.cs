/*
 * Lets the user choose which bonos to print and at what size in centimetres, then lays them out in
 * rows on one or more pages for the default printer. The constructor wraps each bono in a
 * BonoSeleccionable, all selected at first, and passes their selection changes on as
 * Seleccionados. Imprimir converts the size to pixels and fills each page left to right, then top
 * to bottom, with drawings from RenderBonoVector. It writes each page to the print queue, and only
 * after every page is written marks the selected bonos as Impreso.
 */
using System.Collections.ObjectModel;
using System.Printing;
using System.Windows.Input;
using ClubManager.Commands;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager.ViewModels;

public class PrintBonosViewModel : BaseViewModel
{
    private readonly List<Bono> _bonos;
    /// <summary>
    /// Card width and height in centimetres; Imprimir converts them at 96 px per inch, so 5 cm
    /// becomes about 188.98 px.
    /// </summary>
    private double _anchoCm = 5.0;
    private double _altoCm = 5.0;

    public ObservableCollection<BonoSeleccionable> BonosSeleccionables { get; }
    public int TotalBonos => BonosSeleccionables.Count;
    public int Seleccionados => BonosSeleccionables.Count(b => b.IsSelected);

    public double AnchoCm
    {
        get => _anchoCm;
        set => SetProperty(ref _anchoCm, value);
    }

    public double AltoCm
    {
        get => _altoCm;
        set => SetProperty(ref _altoCm, value);
    }

    public ICommand ImprimirCommand { get; }
    public ICommand CerrarCommand { get; }
    public ICommand SeleccionarTodosCommand { get; }
    public ICommand DeseleccionarTodosCommand { get; }
    public Action? CloseAction { get; set; }

    public PrintBonosViewModel(List<Bono> bonos)
    {
        _bonos = bonos;
        BonosSeleccionables = new ObservableCollection<BonoSeleccionable>(
            bonos.Select(b => new BonoSeleccionable(b)));
        // Each item's change raises Seleccionados, so the count bound in the view refreshes when
        // one checkbox is toggled.
        foreach (var b in BonosSeleccionables) b.PropertyChanged += (_, _) => OnPropertyChanged(nameof(Seleccionados));
        ImprimirCommand = new RelayCommand(Imprimir);
        CerrarCommand = new RelayCommand(Cerrar);
        SeleccionarTodosCommand = new RelayCommand(SeleccionarTodos);
        DeseleccionarTodosCommand = new RelayCommand(DeseleccionarTodos);
    }

    private void SeleccionarTodos() { foreach (var b in BonosSeleccionables) b.IsSelected = true; OnPropertyChanged(nameof(Seleccionados)); }
    private void DeseleccionarTodos() { foreach (var b in BonosSeleccionables) b.IsSelected = false; OnPropertyChanged(nameof(Seleccionados)); }

    private void Imprimir()
    {
        // Snapshot of the selection taken once, so the layout, the Impreso marking and the final
        // count all use the same list.
        var seleccionados = BonosSeleccionables.Where(b => b.IsSelected).ToList();
        if (seleccionados.Count == 0)
        {
            System.Windows.MessageBox.Show("No hay bonos seleccionados para imprimir.", "Aviso",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
            return;
        }

        try
        {
            double dpi = 96.0;
            // 96 / 2.54 gives about 37.8 px per cm.
            double cmToPx = 1.0 / 2.54 * dpi;
            double achoPx = AnchoCm * cmToPx;
            double altoPx = AltoCm * cmToPx;
            double gapPx = 4.0; // 1mm gap entre bonos

            var printServer = new LocalPrintServer();
            var printQueue = printServer.DefaultPrintQueue;
            var printTicket = printQueue.DefaultPrintTicket;

            // Orientación vertical del papel
            printTicket.PageOrientation = PageOrientation.Portrait;
            // If the ticket gives no media size or no dimensions, A4 and the fixed pixel fallbacks
            // below are used.
            var paperSize = printTicket.PageMediaSize ?? new PageMediaSize(PageMediaSizeName.ISOA4);
            double pageWidth = paperSize.Width ?? 793.7;
            double pageHeight = paperSize.Height ?? 1122.5;

            // Generar página(s) con todos los bonos
            int i = 0;
            // Each pass builds one page. The counter i is shared with the inner for loop, so each
            // page starts at the first bono the previous page could not fit. Example: 5 cm cards
            // on a 793.7 × 1122.5 page fit four per row, since a fifth would end at 960.9. They
            // fit five rows, since a sixth would end at 1153.9, so a page holds 20 cards.
            while (i < seleccionados.Count)
            {
                int inicioPagina = i;
                var visual = new System.Windows.Media.DrawingVisual();
                using (var dc = visual.RenderOpen())
                {
                    double posX = 0;
                    double posY = 0;

                    for (; i < seleccionados.Count; i++)
                    {
                        // Starts a new row when the card would pass the right edge.
                        if (posX + achoPx > pageWidth)
                        {
                            posX = 0;
                            posY += altoPx + gapPx;
                        }

                        // Ends the page when the card would pass the bottom edge, but only if the
                        // page already holds a card; this keeps at least one card per page, so i
                        // always advances and the while loop ends.
                        if (posY + altoPx > pageHeight && i > inicioPagina)
                            break;

                        var drawing = RenderBonoVector(seleccionados[i].Bono, achoPx, altoPx);
                        dc.PushTransform(new System.Windows.Media.TranslateTransform(posX, posY));
                        dc.DrawDrawing(drawing);
                        dc.Pop();

                        posX += achoPx + gapPx;
                    }
                }

                // A new writer is created for each page, so each page goes out in its own Write
                // call with the shared ticket.
                var writer = PrintQueue.CreateXpsDocumentWriter(printQueue);
                writer.Write(visual, printTicket);
            }

            // Marcar como impreso
            foreach (var item in seleccionados)
                item.Bono.Impreso = true;

            System.Windows.MessageBox.Show($"{seleccionados.Count} bono(s) enviados a impresión.",
                "Impresión", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
        }
        catch (Exception ex)
        {
            // Any failure from the print system or from drawing ends up here; the bonos are not
            // marked Impreso, because the marking loop runs after all writes.
            System.Windows.MessageBox.Show("Error al imprimir: " + ex.Message, "Error",
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
    }

    /// <summary>
    /// Draws one card in its own coordinates from (0,0) to the given size, so the caller only has
    /// to translate it into place: a white box with a border, a 3 px accent bar, a centred icon,
    /// the name, the use count, a Code128 barcode and its text.
    /// </summary>
    private static System.Windows.Media.Drawing RenderBonoVector(Bono bono, double anchoPx, double altoPx)
    {
        var dv = new System.Windows.Media.DrawingVisual();
        using (var dc = dv.RenderOpen())
        {
            var rect = new System.Windows.Rect(0, 0, anchoPx, altoPx);
            double padding = 8.0;

            // Fondo blanco
            dc.DrawRectangle(System.Windows.Media.Brushes.White, new System.Windows.Media.Pen(System.Windows.Media.Brushes.LightGray, 0.5), rect);

            // Color de categoría (barra superior)
            var colorStr = bono.TipoBono?.Color ?? "#22c55e";
            System.Windows.Media.Brush accentBrush;
            try
            {
                // ConvertFromString throws on text it cannot parse, so an invalid category colour
                // falls back to the fixed brush below.
                accentBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(colorStr)!);
            }
            catch
            {
                accentBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(0x22, 0xc5, 0x5e));
            }
            dc.DrawRectangle(accentBrush, null, new System.Windows.Rect(0, 0, anchoPx, 3));

            // Icono del bono (grande, centrado arriba)
            var iconoText = new System.Windows.Media.FormattedText(
                bono.TipoBono?.Icono ?? "🎫",
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface("Segoe UI Emoji"), 26, System.Windows.Media.Brushes.Black, pixelsPerDip: 1.0);
            dc.DrawText(iconoText, new System.Windows.Point((anchoPx - iconoText.Width) / 2, padding + 4));

            // Nombre del bono (bold, centrado)
            var nombreText = new System.Windows.Media.FormattedText(
                bono.TipoBono?.Nombre ?? "Bono",
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface(new System.Windows.Media.FontFamily("Segoe UI"), System.Windows.FontStyles.Normal, System.Windows.FontWeights.Bold, System.Windows.FontStretches.Normal),
                11, System.Windows.Media.Brushes.Black, pixelsPerDip: 1.0)
            {
                // The width limit lets centred alignment work inside the padded area and makes
                // long names wrap.
                MaxTextWidth = anchoPx - padding * 2,
                TextAlignment = System.Windows.TextAlignment.Center
            };
            dc.DrawText(nombreText, new System.Windows.Point(padding, padding + 36));

            // Usos
            var usosText = new System.Windows.Media.FormattedText(
                $"{bono.UsosTotales} uso(s)",
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface("Segoe UI"), 9, System.Windows.Media.Brushes.Gray, pixelsPerDip: 1.0)
            {
                MaxTextWidth = anchoPx - padding * 2,
                TextAlignment = System.Windows.TextAlignment.Center
            };
            // The use count is placed under the name using the name's measured height, so a
            // wrapped name pushes it down.
            dc.DrawText(usosText, new System.Windows.Point(padding, padding + 36 + nombreText.Height + 2));

            // Código de barras vectorial
            double codigoWidthMm = (anchoPx - padding * 2) * 25.4 / 96.0;
            double barcodeHeightPx = altoPx * 0.3;
            double barcodeHeightMm = barcodeHeightPx * 25.4 / 96.0;
            var barcode = BarcodeGenerator.GenerateBarcodeVector(bono.CodigoBarras, codigoWidthMm, barcodeHeightMm, "Code128", 96);
            // Leaves room for the code text under the barcode: with 188.98 px, the barcode runs
            // from y 108.3 to 165.0 and the text starts at 169.0.
            double barcodeY = altoPx - barcodeHeightPx - padding - 16;
            // Bounds of zero size would make the scale divide by zero, so such barcodes are
            // skipped while the code text is still drawn.
            if (barcode != null && barcode.Bounds.Width > 0 && barcode.Bounds.Height > 0)
            {
                // The translate is pushed before the scale so that the scale acts from the
                // barcode's origin; each of the two pushes needs its own Pop.
                dc.PushTransform(new System.Windows.Media.TranslateTransform(padding, barcodeY));
                dc.PushTransform(new System.Windows.Media.ScaleTransform(
                    (anchoPx - padding * 2) / barcode.Bounds.Width,
                    barcodeHeightPx / barcode.Bounds.Height));
                dc.DrawDrawing(barcode);
                dc.Pop();
                dc.Pop();
            }

            // Número de código debajo del barcode
            var textoCodigo = new System.Windows.Media.FormattedText(
                bono.CodigoBarras,
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface("Consolas"), 8, System.Windows.Media.Brushes.Black, pixelsPerDip: 1.0)
            {
                MaxTextWidth = anchoPx - padding * 2,
                TextAlignment = System.Windows.TextAlignment.Center
            };
            dc.DrawText(textoCodigo, new System.Windows.Point(padding, altoPx - padding - 12));
        }

        // Read after the using block, because the drawing content is committed to the visual only
        // when the context is closed.
        return dv.Drawing;
    }

    /// <summary>
    /// Does nothing when the view has not set CloseAction.
    /// </summary>
    private void Cerrar() => CloseAction?.Invoke();
}

/// <summary>
/// Wraps a Bono with a selection flag for the checklist; IsSelected starts true, so every bono is
/// selected by default.
/// </summary>
public class BonoSeleccionable : BaseViewModel
{
    public Bono Bono { get; }
    private bool _isSelected = true;
    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
    public BonoSeleccionable(Bono bono) { Bono = bono; }
}
