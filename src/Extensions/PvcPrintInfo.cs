/*
 * Holds the size, orientation, resolution and element count of a PVC card print for a preview, and
 * formats them as one summary line. Size here is the WPF type from System.Windows.
 */
using System.Windows;

namespace ClubManager.Extensions
{
    /// <summary>
    /// Información de impresión PVC para vista previa
    /// </summary>
    public class PvcPrintInfo
    {
        public string TipoMaterial { get; set; } = "PVC";
        public string Orientacion { get; set; } = "Horizontal";
        public Size TamañoMm { get; set; }
        public Size TamañoPixels { get; set; }
        public int DpiRecomendado { get; set; }
        public double GrosorMm { get; set; }
        public bool EsEstandar { get; set; }
        public int ElementosCount { get; set; }
        public bool RequiereOptimizacion { get; set; }

        public override string ToString()
        {
            // Sizes print with one decimal; for example, an 85.6 by 54 mm card shows as
            // 85.6×54.0mm.
            return $"📄 {TamañoMm.Width:F1}×{TamañoMm.Height:F1}mm | {Orientacion} | " +
                   $"{(EsEstandar ? "Estándar" : "Personalizado")} | {ElementosCount} elementos | {DpiRecomendado} DPI";
        }
    }
}
