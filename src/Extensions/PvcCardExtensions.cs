/*
 * Converts between millimetres and 96-dpi pixels, and uses those conversions to size, check,
 * repair and build PlantillaTarjeta card templates against the ID-1 PVC format. Template and
 * element dimensions are held in pixels, so each millimetre rule converts with ToMillimeters
 * before comparing with the PVC constants. IsPvcStandardSize and GetOrientation feed
 * GetDimensionInfo. That text appears in ValidateForPvc's size warning, and ValidateForPvc in turn
 * sets GetPvcPrintInfo's RequiereOptimizacion flag. SetToPvcStandardSize, SwapDimensions,
 * AdjustElementsToFit and OptimizeForPvcPrinting change the template in place and stamp
 * FechaModificacion with UTC time, though AdjustElementsToFit does so only when it moved
 * something.
 */
using System;
using System.Windows;
using ClubManager.Models;
using System.Windows.Media;

namespace ClubManager.Extensions
{
    public static class PvcCardExtensions
    {
        // Constantes PVC STANDARD según ISO/IEC 7810 ID-1
        public const double PVC_ANCHO_MM = 85.60;
        public const double PVC_ALTO_MM = 53.98;
        /// <summary>
        /// Not used by any size check here; it is only reported through GetPvcPrintInfo as
        /// GrosorMm.
        /// </summary>
        public const double PVC_GROSOR_MM = 0.76;
        /// <summary>
        /// 96 pixels per inch divided by 25.4 millimetres per inch. For example, 85.60 mm × 3.7795
        /// ≈ 323.53 px and 53.98 mm ≈ 204.02 px, which are the card's landscape pixel size.
        /// </summary>
        public const double MM_TO_PIXELS_96DPI = 3.7795275591;
        /// <summary>
        /// Allowed deviation per side in IsPvcStandardSize; 1 mm is about 3.78 px at 96 dpi.
        /// </summary>
        public const double TOLERANCIA_MM = 1.0;

        /// <summary>
        /// Plain multiplication with no rounding, so results keep fractions such as 323.53.
        /// </summary>
        public static double ToPixels(this double milimetros)
        {
            return milimetros * MM_TO_PIXELS_96DPI;
        }

        /// <summary>
        /// The int is promoted to double before multiplying, so 10 mm becomes 37.795 px rather than
        /// a truncated whole number.
        /// </summary>
        public static double ToPixels(this int milimetros)
        {
            return milimetros * MM_TO_PIXELS_96DPI;
        }

        /// <summary>
        /// Widened to double before multiplying; the float's own precision still limits the result.
        /// </summary>
        public static double ToPixels(this float milimetros)
        {
            return milimetros * MM_TO_PIXELS_96DPI;
        }

        /// <summary>
        /// Inverse of ToPixels: 204 px ÷ 3.7795 ≈ 53.975 mm, so a pixel value rounded to whole
        /// numbers comes back slightly off the exact millimetre constant.
        /// </summary>
        public static double ToMillimeters(this double pixeles)
        {
            return pixeles / MM_TO_PIXELS_96DPI;
        }

        /// <summary>
        /// Same inverse for int and float pixel counts; the division happens in double, so 100 px
        /// gives about 26.46 mm.
        /// </summary>
        public static double ToMillimeters(this int pixeles)
        {
            return pixeles / MM_TO_PIXELS_96DPI;
        }

        public static double ToMillimeters(this float pixeles)
        {
            return pixeles / MM_TO_PIXELS_96DPI;
        }

        /// <summary>
        /// Landscape ID-1 size in 96-dpi pixels, about 323.53 × 204.02, built by calling ToPixels
        /// as an ordinary static method.
        /// </summary>
        public static Size GetPvcSizeInPixels()
        {
            return new Size(
                ToPixels(PVC_ANCHO_MM),
                ToPixels(PVC_ALTO_MM)
            );
        }

        /// <summary>
        /// Packs raw millimetres into a WPF Size, so its Width and Height are millimetres, not
        /// device-independent units.
        /// </summary>
        public static Size GetPvcSizeInMillimeters()
        {
            return new Size(PVC_ANCHO_MM, PVC_ALTO_MM);
        }

        /// <summary>
        /// Accepts either orientation. It is landscape when the width is near 85.60 mm and the
        /// height near 53.98 mm, and portrait when the two are swapped, each side within
        /// TOLERANCIA_MM. Example: 320 × 205 px converts to 84.67 × 54.24 mm, off by 0.93 and 0.26,
        /// so the result is true. A 300 px width is 79.4 mm and fails both tests.
        /// </summary>
        public static bool IsPvcStandardSize(this PlantillaTarjeta plantilla)
        {
            if (plantilla == null) return false;

            double anchoMm = plantilla.Ancho.ToMillimeters();
            double altoMm = plantilla.Alto.ToMillimeters();

            // Landscape test; both sides must be within tolerance at once.
            bool anchoCorrecto = Math.Abs(anchoMm - PVC_ANCHO_MM) <= TOLERANCIA_MM &&
                                 Math.Abs(altoMm - PVC_ALTO_MM) <= TOLERANCIA_MM;

            // Portrait test: the same two sides compared against the swapped constants.
            bool orientacionVertical = Math.Abs(anchoMm - PVC_ALTO_MM) <= TOLERANCIA_MM &&
                                       Math.Abs(altoMm - PVC_ANCHO_MM) <= TOLERANCIA_MM;

            return anchoCorrecto || orientacionVertical;
        }

        /// <summary>
        /// Overwrites both dimensions with the exact ID-1 pixel values: horizontal gives 323.53 ×
        /// 204.02 px, otherwise 204.02 × 323.53. Existing elements are neither moved nor resized,
        /// so after a switch to portrait some may lie outside the card until AdjustElementsToFit
        /// pulls them back.
        /// </summary>
        public static void SetToPvcStandardSize(this PlantillaTarjeta plantilla, bool horizontal = true)
        {
            if (plantilla == null) return;

            if (horizontal)
            {
                plantilla.Ancho = PVC_ANCHO_MM.ToPixels();
                plantilla.Alto = PVC_ALTO_MM.ToPixels();
            }
            else
            {
                plantilla.Ancho = PVC_ALTO_MM.ToPixels();
                plantilla.Alto = PVC_ANCHO_MM.ToPixels();
            }

            plantilla.FechaModificacion = DateTime.UtcNow;
        }

        /// <summary>
        /// Swaps Ancho and Alto to turn the card between landscape and portrait. Element
        /// coordinates stay as they were, so elements placed for the old orientation can fall
        /// outside the new bounds.
        /// </summary>
        public static void SwapDimensions(this PlantillaTarjeta plantilla)
        {
            if (plantilla == null) return;

            var tempAncho = plantilla.Ancho;
            plantilla.Ancho = plantilla.Alto;
            plantilla.Alto = tempAncho;

            plantilla.FechaModificacion = DateTime.UtcNow;
        }

        /// <summary>
        /// The comparison is strictly greater-than, so a square template (Ancho equal to Alto) is
        /// reported as "Vertical".
        /// </summary>
        public static string GetOrientation(this PlantillaTarjeta plantilla)
        {
            if (plantilla == null) return "Desconocida";

            return plantilla.Ancho > plantilla.Alto ? "Horizontal" : "Vertical";
        }

        /// <summary>
        /// Builds the one-line summary that ValidateForPvc puts into its size warning. For the
        /// default template it reads "📏 85.6 × 54.0 mm | 324 × 204 px | Horizontal | ✅ PVC | Ratio:
        /// 1.59:1", because 323.53 ÷ 204.02 ≈ 1.59. The F0/F1/F2 formats use the current culture,
        /// so the decimal separator may be a comma.
        /// </summary>
        public static string GetDimensionInfo(this PlantillaTarjeta plantilla)
        {
            if (plantilla == null) return "Sin información";

            double anchoMm = plantilla.Ancho.ToMillimeters();
            double altoMm = plantilla.Alto.ToMillimeters();
            string orientacion = plantilla.GetOrientation();
            bool esPvcStandard = plantilla.IsPvcStandardSize();
            // Double division: an Alto of zero yields infinity or NaN in the text instead of an
            // exception.
            double ratio = plantilla.Ancho / plantilla.Alto;

            return $"📏 {anchoMm:F1} × {altoMm:F1} mm | {plantilla.Ancho:F0} × {plantilla.Alto:F0} px | {orientacion} | {(esPvcStandard ? "✅ PVC" : "⚠️ Personalizado")} | " +
                   $"Ratio: {ratio:F2}:1";
        }

        /// <summary>
        /// Pulls each element back inside the template with a margin and returns how many elements
        /// changed; an element counts once however many of its sides were corrected. Positions are
        /// corrected first, then oversized widths and heights are clamped. The clamp also resets X
        /// or Y to the margin, overriding the position step.
        /// </summary>
        public static int AdjustElementsToFit(this PlantillaTarjeta plantilla)
        {
            if (plantilla?.Elementos == null) return 0;

            int elementosAjustados = 0;
            // The margin is in pixels, the same unit as Ancho and Alto, not millimetres.
            double margen = 1.0;

            foreach (var elemento in plantilla.Elementos)
            {
                bool fueAjustado = false;

                // Only negative coordinates are moved here; an X between 0 and the margin is left
                // where it is.
                if (elemento.X < 0)
                {
                    elemento.X = margen;
                    fueAjustado = true;
                }
                else if (elemento.X + elemento.Ancho > plantilla.Ancho)
                {
                    // Places the element one margin from the right edge. Example: on a 323.53-px
                    // card, X = 300 with Ancho = 40 becomes X = 282.53. For an element wider than
                    // the card, the Max keeps X at 1 and the width clamp below handles the rest.
                    elemento.X = Math.Max(margen, plantilla.Ancho - elemento.Ancho - margen);
                    fueAjustado = true;
                }

                if (elemento.Y < 0)
                {
                    elemento.Y = margen;
                    fueAjustado = true;
                }
                else if (elemento.Y + elemento.Alto > plantilla.Alto)
                {
                    elemento.Y = Math.Max(margen, plantilla.Alto - elemento.Alto - margen);
                    fueAjustado = true;
                }

                // Width clamp example: Ancho 400 on a 323.53-px card becomes 321.53 (card width
                // minus both margins), and X is forced to 1.
                if (elemento.Ancho > plantilla.Ancho - (margen * 2))
                {
                    elemento.Ancho = plantilla.Ancho - (margen * 2);
                    elemento.X = margen;
                    fueAjustado = true;
                }

                // Same clamp vertically: on a 204.02-px card the largest height kept is 202.02,
                // with Y set to 1.
                if (elemento.Alto > plantilla.Alto - (margen * 2))
                {
                    elemento.Alto = plantilla.Alto - (margen * 2);
                    elemento.Y = margen;
                    fueAjustado = true;
                }

                if (fueAjustado) elementosAjustados++;
            }

            // The timestamp changes only when something moved, so calling this on a template that
            // already fits leaves FechaModificacion as it was.
            if (elementosAjustados > 0)
            {
                plantilla.FechaModificacion = DateTime.UtcNow;
            }

            return elementosAjustados;
        }

        /// <summary>
        /// Builds an empty landscape template. The initializer sets no dimensions;
        /// SetToPvcStandardSize then fills them and stamps FechaModificacion again with a fresh UTC
        /// read.
        /// </summary>
        public static PlantillaTarjeta CreateDefaultPvcTemplate(
            string nombre = "Tarjeta PVC",
            string descripcion = "Plantilla PVC estándar")
        {
            var plantilla = new PlantillaTarjeta
            {
                Nombre = nombre,
                Descripcion = descripcion,
                FechaCreacion = DateTime.UtcNow,
                FechaModificacion = DateTime.UtcNow,
                Elementos = new System.Collections.Generic.List<ElementoTarjeta>()
            };

            plantilla.SetToPvcStandardSize(horizontal: true);
            return plantilla;
        }

        /// <summary>
        /// Adds seven sample elements to a landscape card: an image frame, four dynamic fields, a
        /// barcode and a fixed title, positioned in pixels. Checked against 323.53 × 204.02 px, the
        /// largest right edge is 320 and the lowest bottom edge is 190, with no negative positions.
        /// ValidateForPvc therefore raises no bounds errors for this set.
        /// </summary>
        public static PlantillaTarjeta CreatePvcTemplateWithBasicElements(
            string nombre = "Tarjeta PVC Básica")
        {
            var plantilla = CreateDefaultPvcTemplate(nombre, "Plantilla PVC con elementos básicos");

            // Built as a separate list and assigned at the end, replacing the empty list made by
            // CreateDefaultPvcTemplate; the assignment does not touch FechaModificacion.
            var elementos = new System.Collections.Generic.List<ElementoTarjeta>();

            // Each element gets a fresh GUID string as Id. ZIndex rises from 1 to 7 in the order
            // the elements are added.
            elementos.Add(new ElementoImagen
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Imagen",
                X = 5, Y = 5,
                Ancho = 40, Alto = 40,
                ZIndex = 1,
                RutaImagen = "",
                MantenerAspecto = true,
                Redondez = 5,
                ColorBorde = Colors.LightGray,
                GrosorBorde = 1
            });

            // The widest element: it spans 50 to 250 px of the 323.53-px width.
            elementos.Add(new ElementoCampoDinamico
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Campo Dinámico",
                X = 50, Y = 10,
                Ancho = 200, Alto = 20,
                ZIndex = 2,
                CampoOrigen = "NombreCompleto",
                FontFamily = "Arial",
                FontSize = 14,
                Color = Colors.Black,
                TextAlignment = System.Windows.TextAlignment.Left,
                IsBold = true,
                Prefijo = "",
                Sufijo = "",
                TextoSiVacio = "NOMBRE DEL ABONADO"
            });

            // Sits under the name line (Y 32 to 47) and shares its row with the DNI field that
            // starts at X 160.
            elementos.Add(new ElementoCampoDinamico
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Campo Dinámico",
                X = 50, Y = 32,
                Ancho = 100, Alto = 15,
                ZIndex = 3,
                CampoOrigen = "NumeroSocio",
                FontFamily = "Arial",
                FontSize = 11,
                Color = Colors.DarkBlue,
                TextAlignment = System.Windows.TextAlignment.Left,
                IsBold = false,
                Prefijo = "Socio: ",
                Sufijo = "",
                TextoSiVacio = "N/A"
            });

            elementos.Add(new ElementoCampoDinamico
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Campo Dinámico",
                X = 160, Y = 32,
                Ancho = 90, Alto = 15,
                ZIndex = 4,
                CampoOrigen = "DNI",
                FontFamily = "Arial",
                FontSize = 11,
                Color = Colors.DarkBlue,
                TextAlignment = System.Windows.TextAlignment.Left,
                IsBold = false,
                Prefijo = "DNI: ",
                Sufijo = "",
                TextoSiVacio = "N/A"
            });

            // 40 px is about 10.58 mm, above both the 5 mm warning threshold in ValidateForPvc and
            // the 8 mm floor in OptimizeForPvcPrinting, so neither touches it.
            elementos.Add(new ElementoCodigoBarras
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Código de Barras",
                X = 10, Y = 150,
                Ancho = 200, Alto = 40,
                ZIndex = 5,
                TipoCodigo = "Code128",
                CampoOrigen = "CodigoBarras",
                MostrarTexto = true,
                FontFamily = "Courier New",
                FontSize = 8,
                ColorTexto = Colors.Black,
                ColorFondo = Colors.White
            });

            // Right edge 220 + 100 = 320 px and bottom edge 175 + 15 = 190 px, just inside the
            // card.
            elementos.Add(new ElementoCampoDinamico
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Campo Dinámico",
                X = 220, Y = 175,
                Ancho = 100, Alto = 15,
                ZIndex = 6,
                CampoOrigen = "TipoAbono",
                FontFamily = "Arial",
                FontSize = 9,
                Color = Colors.Gray,
                TextAlignment = System.Windows.TextAlignment.Center,
                IsBold = false,
                Prefijo = "",
                Sufijo = "",
                TextoSiVacio = "TEMPORADA"
            });

            // Shares the right-hand column (X 220 to 320) with the TipoAbono field lower down.
            elementos.Add(new ElementoTexto
            {
                Id = Guid.NewGuid().ToString(),
                Tipo = "Texto",
                X = 220, Y = 5,
                Ancho = 100, Alto = 25,
                ZIndex = 7,
                Texto = "CLUB MANAGER",
                FontFamily = "Arial",
                FontSize = 10,
                Color = Colors.DarkBlue,
                TextAlignment = System.Windows.TextAlignment.Center,
                IsBold = true,
                IsItalic = false,
                IsUnderline = false
            });

            plantilla.Elementos = elementos;
            return plantilla;
        }

        /// <summary>
        /// Collects problems without changing the template. Positions outside the card are errors.
        /// A non-PVC size, elements under 1 mm, ElementoTexto fonts under 6 pt and barcodes under 5
        /// mm tall are warnings. A null template yields a single error and returns at once, and a
        /// null element list is treated as empty.
        /// </summary>
        public static ValidationResult ValidateForPvc(this PlantillaTarjeta plantilla)
        {
            var result = new ValidationResult();

            if (plantilla == null)
            {
                result.AddError("La plantilla no puede ser nula");
                return result;
            }

            if (!plantilla.IsPvcStandardSize())
            {
                result.AddWarning($"Las dimensiones no son estándar PVC. Actual: {plantilla.GetDimensionInfo()}");
            }

            foreach (var elemento in plantilla.Elementos ?? new System.Collections.Generic.List<ElementoTarjeta>())
            {
                // One element can add both this error and the next one, for example X = -5 with
                // Ancho 400 on a 323.53-px card.
                if (elemento.X < 0 || elemento.Y < 0)
                {
                    result.AddError($"Elemento {elemento.Tipo} está fuera del área (posición negativa)");
                }

                if (elemento.X + elemento.Ancho > plantilla.Ancho ||
                    elemento.Y + elemento.Alto > plantilla.Alto)
                {
                    result.AddError($"Elemento {elemento.Tipo} excede los límites de la tarjeta");
                }

                double anchoMm = elemento.Ancho.ToMillimeters();
                double altoMm = elemento.Alto.ToMillimeters();

                // 1 mm is about 3.78 px, so an element 3 px tall (0.79 mm) produces this warning.
                if (anchoMm < 1.0 || altoMm < 1.0)
                {
                    result.AddWarning($"Elemento {elemento.Tipo} es muy pequeño para PVC ({anchoMm:F1}×{altoMm:F1}mm)");
                }

                // The font-size test applies to elements of type ElementoTexto.
                if (elemento is ElementoTexto textoElem && textoElem.FontSize < 6)
                {
                    result.AddWarning($"Texto con fuente muy pequeña ({textoElem.FontSize}pt) puede no ser legible en PVC");
                }

                // 5 mm is about 18.9 px. The height is converted twice, once for the test and once
                // for the message.
                if (elemento is ElementoCodigoBarras codigoElem && codigoElem.Alto.ToMillimeters() < 5)
                {
                    result.AddWarning($"Código de barras muy bajo ({codigoElem.Alto.ToMillimeters():F1}mm) para PVC");
                }
            }

            return result;
        }

        /// <summary>
        /// Raises small values and replaces listed font families in place; it never shrinks
        /// anything. Text and dynamic-field fonts go up to at least 8. "Times New Roman" or "Serif"
        /// (exact, case-sensitive match) become Arial. Barcodes get at least 8 mm of height and a
        /// Courier New font of at least 7. After it runs, ValidateForPvc's text-size and
        /// barcode-height warnings cannot fire for these elements.
        /// </summary>
        public static void OptimizeForPvcPrinting(this PlantillaTarjeta plantilla)
        {
            if (plantilla?.Elementos == null) return;

            foreach (var elemento in plantilla.Elementos)
            {
                if (elemento is ElementoTexto texto)
                {
                    if (texto.FontSize < 8)
                        texto.FontSize = 8;

                    if (texto.FontFamily == "Times New Roman" || texto.FontFamily == "Serif")
                        texto.FontFamily = "Arial";
                }

                if (elemento is ElementoCampoDinamico campo)
                {
                    if (campo.FontSize < 8)
                        campo.FontSize = 8;

                    if (campo.FontFamily == "Times New Roman" || campo.FontFamily == "Serif")
                        campo.FontFamily = "Arial";
                }

                if (elemento is ElementoCodigoBarras codigo)
                {
                    // 8 mm is about 30.24 px. The height grows downward from the same Y, so a
                    // barcode near the bottom edge can end up past Alto, and ValidateForPvc then
                    // reports it as out of bounds.
                    if (codigo.Alto.ToMillimeters() < 8)
                        codigo.Alto = 8.0.ToPixels();

                    // Set unconditionally, replacing whatever font family the barcode had.
                    codigo.FontFamily = "Courier New";
                    if (codigo.FontSize < 7)
                        codigo.FontSize = 7;
                }
            }

            // Stamped on every run with a non-null element list, even when no value changed,
            // unlike AdjustElementsToFit.
            plantilla.FechaModificacion = DateTime.UtcNow;
        }

        /// <summary>
        /// Summarises the template for printing. It has no null check, so a null template throws on
        /// the first dimension read. RequiereOptimizacion runs the full ValidateForPvc pass and
        /// copies its HasWarnings. DpiRecomendado is a fixed 300 whatever the template, and
        /// TamañoPixels is in the same 96-dpi units as Ancho and Alto.
        /// </summary>
        public static PvcPrintInfo GetPvcPrintInfo(this PlantillaTarjeta plantilla)
        {
            return new PvcPrintInfo
            {
                TamañoMm = new Size(
                    plantilla.Ancho.ToMillimeters(),
                    plantilla.Alto.ToMillimeters()
                ),
                TamañoPixels = new Size(plantilla.Ancho, plantilla.Alto),
                DpiRecomendado = 300,
                TipoMaterial = "PVC",
                GrosorMm = PVC_GROSOR_MM,
                EsEstandar = plantilla.IsPvcStandardSize(),
                Orientacion = plantilla.GetOrientation(),
                ElementosCount = plantilla.Elementos?.Count ?? 0,
                RequiereOptimizacion = plantilla.ValidateForPvc().HasWarnings
            };
        }
    }
}
