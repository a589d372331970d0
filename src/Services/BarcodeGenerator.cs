/*
 * Turns a text value into barcode graphics with ZXing.Net. Codificar is the single path to ZXing
 * and yields a BitMatrix of dark and light modules. GenerateBarcode copies that matrix into a
 * greyscale bitmap sized in pixels, and GenerateBarcodeVector first turns millimetres into dots at
 * the given DPI and then merges dark runs into rectangles.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZXing;
using ZXing.Common;

namespace ClubManager.Services
{
    /// <summary>
    /// Draws barcodes with ZXing.Net: as a bitmap for the ticket designer, or as vector bars for
    /// printing. The type is a format name such as "Code128" or "QR_CODE"; null when the value
    /// cannot be encoded.
    /// </summary>
    public static class BarcodeGenerator
    {
        public static BitmapSource? GenerateBarcode(string valor, double ancho, double alto, string tipo, bool mostrarTexto)
        {
            // Fractional sizes are truncated to whole pixels before encoding.
            var matriz = Codificar(valor, (int)ancho, (int)alto, tipo);
            if (matriz == null) return null;
            var pixeles = new byte[matriz.Width * matriz.Height];
            for (int y = 0; y < matriz.Height; y++)
                for (int x = 0; x < matriz.Width; x++)
                    pixeles[y * matriz.Width + x] = matriz[x, y] ? (byte)0 : (byte)255;
            // Gray8 uses one byte per pixel, so the row stride equals the matrix width.
            var bmp = BitmapSource.Create(matriz.Width, matriz.Height, 96, 96, PixelFormats.Gray8, null, pixeles, matriz.Width);
            // Frozen so the bitmap can be used from threads other than the one that created it.
            bmp.Freeze();
            return bmp;
        }

        public static Drawing? GenerateBarcodeVector(string valor, double anchoMm, double altoMm, string tipo, int dpi)
        {
            // Millimetres to dots: for example, 50 mm at 300 DPI is 50 / 25.4 × 300 ≈ 590.55,
            // rounded to 591.
            int ancho = (int)Math.Round(anchoMm / 25.4 * dpi), alto = (int)Math.Round(altoMm / 25.4 * dpi);
            var matriz = Codificar(valor, ancho, alto, tipo);
            if (matriz == null) return null;
            var barras = new GeometryGroup();
            for (int y = 0; y < matriz.Height; y++)
                for (int x = 0; x < matriz.Width; x++)
                    if (matriz[x, y])
                    {
                        // Consecutive dark modules of a row make one rectangle.
                        int inicio = x;
                        while (x + 1 < matriz.Width && matriz[x + 1, y]) x++;
                        // A run from module 3 to module 6 becomes one rectangle at x 3, 4 units
                        // wide and 1 high.
                        barras.Children.Add(new RectangleGeometry(new Rect(inicio, y, x - inicio + 1, 1)));
                    }
            var dibujo = new DrawingGroup();
            // The white background is added first so that the black bars draw on top of it.
            dibujo.Children.Add(new GeometryDrawing(Brushes.White, null, new RectangleGeometry(new Rect(0, 0, matriz.Width, matriz.Height))));
            dibujo.Children.Add(new GeometryDrawing(Brushes.Black, null, barras));
            dibujo.Freeze();
            return dibujo;
        }

        private static BitMatrix? Codificar(string valor, int ancho, int alto, string tipo)
        {
            if (string.IsNullOrEmpty(valor)) return null;
            // Only letters and digits are kept and compared with the enum names without
            // underscores, ignoring case, so "QR_CODE" and "qrcode" both match QR_CODE, "Code128"
            // matches CODE_128, and any unmatched name falls back to CODE_128.
            var nombre = new string(tipo.Where(char.IsLetterOrDigit).ToArray());
            var formato = Enum.GetValues<BarcodeFormat>()
                .FirstOrDefault(f => string.Equals(f.ToString().Replace("_", ""), nombre, StringComparison.OrdinalIgnoreCase), BarcodeFormat.CODE_128);
            try
            {
                // Sizes below 1 are raised to 1, and MARGIN 0 leaves no quiet zone around the
                // code.
                return new MultiFormatWriter().encode(valor, formato, Math.Max(1, ancho), Math.Max(1, alto),
                    new Dictionary<EncodeHintType, object> { [EncodeHintType.MARGIN] = 0 });
            }
            catch (Exception)
            {
                // Any encoding failure, such as a value the chosen format cannot hold, yields null
                // instead of an exception.
                return null;
            }
        }
    }
}
