/*
 * Turns member data into card visuals and sends them to a printer, an image or a PDF. Each public
 * method first flattens a member into a string dictionary (DatosAbonado or DatosAbonadoGeneral),
 * and CrearTarjeta then draws one side of the template from it onto a Canvas. Imprimir picks the
 * printer, sets up the print ticket, lays the canvases out with DocumentoTarjetas or
 * DocumentoFolio and prints them, saving PNG copies afterwards when configured. All the work runs
 * synchronously inside Task.FromResult on the calling thread, which must be able to create WPF
 * elements. Defaults for DPI and options are read from the configuration service on every call.
 */
using System.IO;
using System.Printing;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ClubManager.Models;

namespace ClubManager.Services
{
    /// <summary>
    /// Prints member cards with a card template (TemplateService): each card is the chosen side of
    /// the template (ElementosAnverso or ElementosReverso) drawn with the member's data, the dynamic
    /// fields and barcodes read from their CampoOrigen ("NombreCompleto", "NumeroSocio", "DNI",
    /// "CodigoBarras", "TipoAbono", …, with or without an "Abonado."/"AbonadoGeneral." prefix).
    /// A card per page of the template's size, or several per sheet (ImprimirTarjetasEnFolioAsync).
    /// The printer is the configured one, or the print dialog when asked for or none is set.
    /// It does not mark the cards as printed; the callers do.
    /// </summary>
    public class CardPrintService : ICardPrintService
    {
        /// <summary>
        /// WPF units per millimetre, 96 / 25.4 ≈ 3.78, so 10 mm is about 37.8 px.
        /// </summary>
        private const double MM_TO_PX = 96.0 / 25.4;

        private readonly TemplateService _templateService;
        /// <summary>
        /// Every use goes through ?., so a null service falls back to built-in defaults.
        /// </summary>
        private readonly IConfiguracionService _configuracionService;

        public CardPrintService(TemplateService templateService, IConfiguracionService configuracionService)
        {
            _templateService = templateService;
            _configuracionService = configuracionService;
        }

        // ==================== Abonados ====================

        public async Task<bool> ImprimirTarjetaAsync(Abonado abonado, PlantillaTarjeta plantilla) =>
            (await ImprimirTarjetaAsync(abonado, plantilla, ConfiguracionPorDefecto(), true)).Exitoso;

        /// <summary>
        /// The callback runs after the whole job has finished, once for each member, and every
        /// member gets the job's single overall result.
        /// </summary>
        public Task<ResultadoImpresion> ImprimirTarjetasAsync(List<Abonado> abonados, PlantillaTarjeta plantilla,
            ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso, Action<Abonado, bool>? onImpresionProgreso = null)
        {
            var resultado = Imprimir(abonados.Select(DatosAbonado).ToList(), plantilla, configuracion, imprimirAnverso,
                $"Tarjetas de abonados ({abonados.Count})", false);
            if (onImpresionProgreso != null)
                foreach (var a in abonados) onImpresionProgreso(a, resultado.Exitoso);
            return Task.FromResult(resultado);
        }

        /// <summary>
        /// A single card, with the job named after its member number and full name.
        /// </summary>
        public Task<ResultadoImpresion> ImprimirTarjetaAsync(Abonado abonado, PlantillaTarjeta plantilla,
            ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso) =>
            Task.FromResult(Imprimir(new List<Dictionary<string, string>> { DatosAbonado(abonado) }, plantilla, configuracion,
                imprimirAnverso, $"Tarjeta {abonado.NumeroSocio} {abonado.NombreCompleto}", false));

        /// <summary>
        /// Same as the list print, but with several cards per sheet of paper.
        /// </summary>
        public Task<ResultadoImpresion> ImprimirTarjetasEnFolioAsync(List<Abonado> abonados, PlantillaTarjeta plantilla,
            ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso) =>
            Task.FromResult(Imprimir(abonados.Select(DatosAbonado).ToList(), plantilla, configuracion, imprimirAnverso,
                $"Tarjetas en folio ({abonados.Count})", true));

        /// <summary>
        /// Previews always show the front side.
        /// </summary>
        public Task<FrameworkElement> GenerarVistaPreviaAsync(Abonado abonado, PlantillaTarjeta plantilla) =>
            Task.FromResult<FrameworkElement>(CrearTarjeta(plantilla, DatosAbonado(abonado), true));

        /// <summary>
        /// Rendered at the configured card DPI, or at 300 when none is set.
        /// </summary>
        public Task<BitmapSource> GenerarImagenTarjetaAsync(Abonado abonado, PlantillaTarjeta plantilla) =>
            Task.FromResult(Renderizar(CrearTarjeta(plantilla, DatosAbonado(abonado), true), DpiConfigurado()));

        /// <summary>
        /// Returns false instead of throwing when the export fails.
        /// </summary>
        public Task<bool> ExportarTarjetaAPdfAsync(Abonado abonado, PlantillaTarjeta plantilla, string rutaArchivo) =>
            Task.FromResult(ExportarPdf(CrearTarjeta(plantilla, DatosAbonado(abonado), true), rutaArchivo));

        // ==================== Abonados generales ====================

        public async Task<bool> ImprimirTarjetaGeneralAsync(AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla) =>
            (await ImprimirTarjetaGeneralAsync(abonadoGeneral, plantilla, ConfiguracionPorDefecto(), true)).Exitoso;

        /// <summary>
        /// Works like ImprimirTarjetasAsync but with the general-member field set, and has no
        /// progress callback.
        /// </summary>
        public Task<ResultadoImpresion> ImprimirTarjetasGeneralesAsync(List<AbonadoGeneral> abonadosGenerales, PlantillaTarjeta plantilla,
            ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso) =>
            Task.FromResult(Imprimir(abonadosGenerales.Select(DatosAbonadoGeneral).ToList(), plantilla, configuracion,
                imprimirAnverso, $"Tarjetas de abonados generales ({abonadosGenerales.Count})", false));

        public Task<ResultadoImpresion> ImprimirTarjetaGeneralAsync(AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla,
            ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso) =>
            Task.FromResult(Imprimir(new List<Dictionary<string, string>> { DatosAbonadoGeneral(abonadoGeneral) }, plantilla,
                configuracion, imprimirAnverso, $"Tarjeta {abonadoGeneral.NumeroSocio}", false));

        public Task<FrameworkElement> GenerarVistaPreviaGeneralAsync(AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla) =>
            Task.FromResult<FrameworkElement>(CrearTarjeta(plantilla, DatosAbonadoGeneral(abonadoGeneral), true));

        public Task<BitmapSource> GenerarImagenTarjetaGeneralAsync(AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla) =>
            Task.FromResult(Renderizar(CrearTarjeta(plantilla, DatosAbonadoGeneral(abonadoGeneral), true), DpiConfigurado()));

        public Task<bool> ExportarTarjetaGeneralAPdfAsync(AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla, string rutaArchivo) =>
            Task.FromResult(ExportarPdf(CrearTarjeta(plantilla, DatosAbonadoGeneral(abonadoGeneral), true), rutaArchivo));

        // ==================== Impresoras ====================

        public List<string> GetImpresorasDisponibles()
        {
            // Any failure while enumerating printers gives an empty list.
            try
            {
                using var server = new LocalPrintServer();
                // Both local queues and connected network printers are listed, each by its full
                // name.
                return server.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections })
                    .Select(q => q.FullName).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        public Task<bool> ValidarImpresoraAsync(string nombreImpresora)
        {
            // A blank name is rejected without touching the print server.
            if (string.IsNullOrWhiteSpace(nombreImpresora)) return Task.FromResult(false);
            try
            {
                using var server = new LocalPrintServer();
                using var cola = server.GetPrintQueue(nombreImpresora);
                // Refresh reloads the queue's status so the checks below are current.
                cola.Refresh();
                // Counts as ready only when the queue is not offline, not in error and not
                // unavailable; other flags, such as paper out, are not checked.
                return Task.FromResult(!cola.IsOffline && !cola.IsInError && !cola.IsNotAvailable);
            }
            catch (Exception)
            {
                // An unknown queue name throws and ends up here as false.
                return Task.FromResult(false);
            }
        }

        // ==================== Impresión ====================

        private ResultadoImpresion Imprimir(List<Dictionary<string, string>> tarjetas, PlantillaTarjeta plantilla,
            ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso, string nombreTrabajo, bool enFolio)
        {
            // An empty list fails at once without opening a dialog, and both counts stay 0.
            if (tarjetas.Count == 0)
                return new ResultadoImpresion { Exitoso = false, Mensaje = "No hay tarjetas que imprimir." };
            try
            {
                var dialogo = new PrintDialog();
                // The dialog appears when it is requested or when no printer name is configured.
                if (configuracion.MostrarDialogoImpresion || string.IsNullOrWhiteSpace(configuracion.NombreImpresora))
                {
                    // A cancelled dialog marks every card as failed.
                    if (dialogo.ShowDialog() != true)
                        return new ResultadoImpresion { Exitoso = false, TarjetasFallidas = tarjetas.Count, Mensaje = "Impresión cancelada." };
                }
                else
                {
                    // An unknown printer name throws here, and the catch below turns that into a
                    // failed result carrying the message.
                    dialogo.PrintQueue = new LocalPrintServer().GetPrintQueue(configuracion.NombreImpresora);
                }

                var ticket = dialogo.PrintTicket;
                // A copy count of 0 or less is raised to 1.
                ticket.CopyCount = Math.Max(1, configuracion.Copias);
                ticket.OutputColor = configuracion.ImpresionColor ? OutputColor.Color : OutputColor.Monochrome;
                // A Calidad of 0 keeps the printer's own resolution.
                if (configuracion.Calidad > 0)
                    ticket.PageResolution = new PageResolution(configuracion.Calidad, configuracion.Calidad);
                // Only the exact string "Horizontal" selects landscape; any other value prints in
                // portrait.
                ticket.PageOrientation = configuracion.OrientacionTarjetas == "Horizontal"
                    ? PageOrientation.Landscape : PageOrientation.Portrait;

                // Each card gets a new canvas, since a WPF element can belong to only one page.
                var visuales = tarjetas.Select(d => CrearTarjeta(plantilla, d, imprimirAnverso)).ToList();
                var documento = enFolio ? DocumentoFolio(visuales, plantilla, configuracion) : DocumentoTarjetas(visuales, plantilla);
                // Success here means the document was handed to the spooler, not that the cards
                // have come out of the printer.
                dialogo.PrintDocument(documento.DocumentPaginator, nombreTrabajo);

                // The copies are saved only after printing, and their own failures are swallowed
                // inside GuardarCopias.
                if (configuracion.GuardarCopia)
                    GuardarCopias(plantilla, tarjetas, imprimirAnverso, configuracion);

                return new ResultadoImpresion { Exitoso = true, TarjetasExitosas = tarjetas.Count };
            }
            catch (Exception ex)
            {
                // Any exception marks every card as failed and reports the exception's message.
                return new ResultadoImpresion { Exitoso = false, TarjetasFallidas = tarjetas.Count, Mensaje = ex.Message };
            }
        }

        /// <summary>One page of the card's size per card (card printers).</summary>
        private static FixedDocument DocumentoTarjetas(List<Canvas> tarjetas, PlantillaTarjeta plantilla)
        {
            var documento = new FixedDocument();
            // Each page has exactly the template size, so a 350 × 220 template gives 350 × 220 px
            // pages.
            documento.DocumentPaginator.PageSize = new Size(plantilla.Ancho, plantilla.Alto);
            foreach (var tarjeta in tarjetas)
            {
                var pagina = new FixedPage { Width = plantilla.Ancho, Height = plantilla.Alto, Background = Brushes.White };
                pagina.Children.Add(tarjeta);
                documento.Pages.Add(new PageContent { Child = pagina });
            }
            return documento;
        }

        /// <summary>
        /// Cards laid out in rows on sheets of the configured paper (TamañoPapel), at most
        /// TarjetasPorPagina per sheet, with the club's card spacing (mm) and a 10 mm margin.
        /// </summary>
        private FixedDocument DocumentoFolio(List<Canvas> tarjetas, PlantillaTarjeta plantilla, ConfiguracionImpresionEspecifica configuracion)
        {
            var opciones = _configuracionService?.GetConfiguracion()?.OpcionesImpresion;
            // A paper value that is not in the list falls back to the first available size.
            var papel = OpcionesImpresionClub.TamañosPapelDisponibles.FirstOrDefault(t => t.Value == configuracion.TamañoPapel)
                        ?? OpcionesImpresionClub.TamañosPapelDisponibles[0];
            double ancho = papel.Ancho * MM_TO_PX, alto = papel.Alto * MM_TO_PX;
            // Landscape swaps the sheet's width and height.
            if (configuracion.OrientacionTarjetas == "Horizontal") (ancho, alto) = (alto, ancho);
            double margen = 10 * MM_TO_PX;
            double espH = (opciones?.EspaciadoHorizontalTarjetas ?? 5) * MM_TO_PX;
            double espV = (opciones?.EspaciadoVerticalTarjetas ?? 5) * MM_TO_PX;
            // One spacing is added back because n cards need only n − 1 gaps. On a 210 × 297 mm
            // sheet (793.7 × 1122.5 px) with a 37.8 px margin, 18.9 px gaps and a 350 × 220 card:
            // columns = (793.7 − 75.6 + 18.9) / 368.9 ≈ 1.998 → 1, rows = (1122.5 − 75.6 + 18.9) /
            // 238.9 ≈ 4.46 → 4, giving 4 cards per sheet.
            int columnas = Math.Max(1, (int)((ancho - 2 * margen + espH) / (plantilla.Ancho + espH)));
            int filas = Math.Max(1, (int)((alto - 2 * margen + espV) / (plantilla.Alto + espV)));
            int porPagina = columnas * filas;
            // A configured TarjetasPorPagina of 0 or less, or missing options, leaves the
            // geometric count as it is; a positive value can only lower it.
            if (opciones?.TarjetasPorPagina > 0) porPagina = Math.Min(porPagina, opciones.TarjetasPorPagina);

            var documento = new FixedDocument();
            documento.DocumentPaginator.PageSize = new Size(ancho, alto);
            // Each pass fills one sheet, and the last sheet may be only partly filled.
            for (int inicio = 0; inicio < tarjetas.Count; inicio += porPagina)
            {
                var pagina = new FixedPage { Width = ancho, Height = alto, Background = Brushes.White };
                for (int i = 0; i < porPagina && inicio + i < tarjetas.Count; i++)
                {
                    var tarjeta = tarjetas[inicio + i];
                    // Card i goes to column i % columnas and row i / columnas; with 2 columns, i =
                    // 3 lands in column 1, row 1.
                    FixedPage.SetLeft(tarjeta, margen + (i % columnas) * (plantilla.Ancho + espH));
                    FixedPage.SetTop(tarjeta, margen + (i / columnas) * (plantilla.Alto + espV));
                    pagina.Children.Add(tarjeta);
                }
                documento.Pages.Add(new PageContent { Child = pagina });
            }
            return documento;
        }

        /// <summary>
        /// A PNG of each printed card in RutaCopia (or Documents\ClubManager\Tarjetas), named by
        /// member number and time. Drawn again, as the printed visuals belong to their pages.
        /// </summary>
        private static void GuardarCopias(PlantillaTarjeta plantilla, List<Dictionary<string, string>> tarjetas, bool imprimirAnverso,
            ConfiguracionImpresionEspecifica configuracion)
        {
            try
            {
                // A blank RutaCopia uses the default folder under Documents, and CreateDirectory
                // leaves an existing folder as it is.
                var carpeta = string.IsNullOrWhiteSpace(configuracion.RutaCopia)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "ClubManager", "Tarjetas")
                    : configuracion.RutaCopia;
                Directory.CreateDirectory(carpeta);
                // One local-time stamp is shared by every file of the job.
                var marca = DateTime.Now.ToString("yyyyMMdd_HHmmss");
                for (int i = 0; i < tarjetas.Count; i++)
                {
                    tarjetas[i].TryGetValue("NumeroSocio", out var numero);
                    // Characters not allowed in file names are removed; a card with no NumeroSocio
                    // key is named by its 1-based position instead.
                    var nombre = string.Concat((numero ?? (i + 1).ToString()).Split(Path.GetInvalidFileNameChars()));
                    var encoder = new PngBitmapEncoder();
                    // Saved at the job's Calidad, or at 300 DPI when that is 0.
                    encoder.Frames.Add(BitmapFrame.Create(Renderizar(CrearTarjeta(plantilla, tarjetas[i], imprimirAnverso), configuracion.Calidad > 0 ? configuracion.Calidad : 300)));
                    // The trailing index keeps file names distinct even when two cards share a
                    // number or it is empty.
                    using var fs = File.Create(Path.Combine(carpeta, $"Tarjeta_{nombre}_{marca}_{i + 1}.png"));
                    encoder.Save(fs);
                }
            }
            catch (Exception)
            {
                // La copia digital es opcional: no invalida una impresión ya enviada
            }
        }

        private ConfiguracionImpresionEspecifica ConfiguracionPorDefecto()
        {
            // When the service, its configuration or the print options are missing, a default
            // options object is used instead.
            var o = _configuracionService?.GetConfiguracion()?.OpcionesImpresion ?? new OpcionesImpresionClub();
            return new ConfiguracionImpresionEspecifica
            {
                NombreImpresora = o.ImpresoraPredeterminada,
                TamañoPapel = o.TamañoPapelTarjetas,
                ImpresionColor = o.ImpresionColorTarjetas,
                Calidad = o.CalidadTarjetas,
                Copias = 1,
                MostrarDialogoImpresion = o.MostrarVistaPreviaTarjetas,
                GuardarCopia = o.GuardarCopiaDigitalTarjetas,
                RutaCopia = o.RutaCopiasDigitalesTarjetas,
                OrientacionTarjetas = o.OrientacionTarjetas ?? "Vertical"
            };
        }

        private int DpiConfigurado()
        {
            // A DPI of 0 or a missing setting falls back to 300.
            var dpi = _configuracionService?.GetConfiguracion()?.OpcionesImpresion?.CalidadTarjetas ?? 0;
            return dpi > 0 ? dpi : 300;
        }

        // ==================== Datos de la tarjeta ====================

        private static Dictionary<string, string> DatosAbonado(Abonado a) => new()
        {
            ["Nombre"] = a.Nombre ?? "",
            ["Apellidos"] = a.Apellidos ?? "",
            ["NombreCompleto"] = a.NombreCompleto,
            ["NumeroSocio"] = a.NumeroSocio?.ToString() ?? "",
            ["NumeroSocioHistorico"] = a.NumeroSocioHistorico?.ToString() ?? "",
            ["DNI"] = a.DNI ?? "",
            ["CodigoBarras"] = a.CodigoBarras ?? "",
            ["Telefono"] = a.Telefono ?? "",
            ["Email"] = a.Email ?? "",
            ["Direccion"] = a.Direccion ?? "",
            ["FechaNacimiento"] = a.FechaNacimiento == default ? "" : a.FechaNacimiento.ToString("dd/MM/yyyy"),
            ["TallaCamiseta"] = a.TallaCamiseta ?? "",
            ["TipoAbono"] = a.TipoAbono?.Nombre ?? "",
            ["Peña"] = a.Peña?.Nombre ?? "",
            ["Gestor"] = a.Gestor?.Nombre ?? "",
            ["Temporada"] = a.Temporada?.Nombre ?? "",
            ["Estado"] = a.EstadoTexto
        };

        /// <summary>
        /// General members have fewer keys: NombreCompleto repeats Nombre, and fields such as DNI
        /// resolve to "" through ValorCampo.
        /// </summary>
        private static Dictionary<string, string> DatosAbonadoGeneral(AbonadoGeneral a) => new()
        {
            ["Nombre"] = a.Nombre ?? "",
            ["NombreCompleto"] = a.Nombre ?? "",
            ["NumeroSocio"] = a.NumeroSocio ?? "",
            ["CodigoBarras"] = a.CodigoBarras ?? "",
            ["TipoAbono"] = a.TipoAbono?.Nombre ?? "",
            ["Gestor"] = a.Gestor?.Nombre ?? "",
            ["Temporada"] = a.Temporada?.Nombre ?? "",
            ["Observaciones"] = a.Observaciones ?? "",
            ["Estado"] = a.EstadoTexto
        };

        /// <summary>
        /// The value of a CampoOrigen: the key itself, or without its "Abonado.", "AbonadoGeneral."
        /// or "Socio." prefix, or "TipoAbono.Nombre"-style keys by their entity name.
        /// </summary>
        public static string ValorCampo(Dictionary<string, string> datos, string? campo)
        {
            // A blank field name yields an empty string.
            if (string.IsNullOrWhiteSpace(campo)) return "";
            // An exact key match comes first, and it is case-sensitive.
            if (datos.TryGetValue(campo, out var valor)) return valor;
            // The prefix is matched ignoring case, but the rest of the name must match a key
            // exactly; for example, "Abonado.DNI" looks up "DNI".
            foreach (var prefijo in new[] { "Abonado.", "AbonadoGeneral.", "Socio." })
                if (campo.StartsWith(prefijo, StringComparison.OrdinalIgnoreCase)
                    && datos.TryGetValue(campo[prefijo.Length..], out valor))
                    return valor;
            // "TipoAbono.Nombre" becomes "TipoAbono" and "Peña.Nombre" becomes "Peña", the keys
            // that already hold those names.
            if (campo.EndsWith(".Nombre") && datos.TryGetValue(campo[..^".Nombre".Length], out valor)) return valor;
            // Field names that are not recognised print as empty.
            return "";
        }

        // ==================== Dibujo de una tarjeta ====================

        private static Canvas CrearTarjeta(PlantillaTarjeta plantilla, Dictionary<string, string> datos, bool anverso)
        {
            var elementos = anverso ? plantilla.ElementosAnverso : plantilla.ElementosReverso;
            // ClipToBounds cuts off anything placed or rotated beyond the card's edges.
            var canvas = new Canvas { Width = plantilla.Ancho, Height = plantilla.Alto, ClipToBounds = true, Background = Brushes.White };
            // Hidden elements are skipped; OrderBy is stable, so elements with equal ZIndex keep
            // their list order.
            foreach (var el in (elementos ?? new List<ElementoTarjeta>()).Where(x => x.Visible).OrderBy(x => x.ZIndex))
            {
                // Dynamic fields never wrap, and a barcode with no CampoOrigen uses the member's
                // CodigoBarras; element types not listed draw nothing.
                FrameworkElement? visual = el switch
                {
                    ElementoTexto t => CrearTexto(t.Texto, t.FontFamily, t.FontSize, t.Color, t.IsBold, t.IsItalic,
                        t.IsUnderline, t.TextAlignment, t.WordWrap, t),
                    ElementoCampoDinamico c => CrearTexto(TextoCampo(c, datos), c.FontFamily, c.FontSize, c.Color,
                        c.IsBold, c.IsItalic, c.IsUnderline, c.TextAlignment, false, c),
                    ElementoCodigoBarras cb => CrearCodigoBarras(cb, string.IsNullOrWhiteSpace(cb.CampoOrigen)
                        ? ValorCampo(datos, "CodigoBarras") : ValorCampo(datos, cb.CampoOrigen)),
                    ElementoImagen im => CrearImagen(im),
                    _ => null
                };
                // Images that fail to load, and unknown element types, are skipped.
                if (visual == null) continue;

                Canvas.SetLeft(visual, el.X);
                Canvas.SetTop(visual, el.Y);
                Panel.SetZIndex(visual, el.ZIndex);
                visual.Opacity = el.Opacidad;
                if (el.Rotacion != 0)
                {
                    // Rotation turns the element about its centre rather than its top-left corner.
                    visual.RenderTransformOrigin = new Point(0.5, 0.5);
                    visual.RenderTransform = new RotateTransform(el.Rotacion);
                }
                canvas.Children.Add(visual);
            }
            return canvas;
        }

        private static string TextoCampo(ElementoCampoDinamico c, Dictionary<string, string> datos)
        {
            // TextoSiVacio is used only when the whole result is blank; Prefijo "Nº " with an
            // empty value still shows "Nº ".
            var texto = c.Prefijo + ValorCampo(datos, c.CampoOrigen) + c.Sufijo;
            return string.IsNullOrWhiteSpace(texto) ? c.TextoSiVacio : texto;
        }

        internal static TextBlock CrearTexto(string texto, string fuente, double tamaño, Color color, bool negrita,
            bool cursiva, bool subrayado, TextAlignment alineacion, bool ajustar, ElementoTarjeta e)
        {
            var tb = new TextBlock
            {
                Text = texto,
                FontFamily = new FontFamily(fuente),
                FontSize = tamaño,
                Foreground = new SolidColorBrush(color),
                FontWeight = negrita ? FontWeights.Bold : FontWeights.Normal,
                FontStyle = cursiva ? FontStyles.Italic : FontStyles.Normal,
                TextAlignment = alineacion,
                TextWrapping = ajustar ? TextWrapping.Wrap : TextWrapping.NoWrap,
                Width = e.Ancho,
                Height = e.Alto
            };
            if (subrayado) tb.TextDecorations = TextDecorations.Underline;
            return tb;
        }

        internal static FrameworkElement? CrearImagen(ElementoImagen e)
        {
            // An embedded data URI takes precedence over a file path.
            var origen = !string.IsNullOrEmpty(e.DataUri) ? e.DataUri : e.RutaImagen;
            if (string.IsNullOrEmpty(origen)) return null;
            try
            {
                var bmp = new BitmapImage();
                if (origen.StartsWith("data:image", StringComparison.OrdinalIgnoreCase))
                {
                    // The Base64 data starts after the first comma; without a comma, IndexOf gives
                    // −1 so the whole string is decoded, which fails and returns null.
                    using var ms = new MemoryStream(Convert.FromBase64String(origen[(origen.IndexOf(',') + 1)..]));
                    bmp.BeginInit();
                    bmp.StreamSource = ms;
                    // OnLoad reads the stream during EndInit, so disposing it afterwards is
                    // harmless.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }
                else if (File.Exists(origen))
                {
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(origen, UriKind.Absolute);
                    // OnLoad loads the file completely at once, so the file is not kept open
                    // afterwards.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.EndInit();
                }
                else return null;
                // Frozen so the bitmap can be shared with the print and render paths.
                bmp.Freeze();

                var img = new Image
                {
                    Source = bmp, Width = e.Ancho, Height = e.Alto,
                    Stretch = e.MantenerAspecto ? Stretch.Uniform : Stretch.Fill
                };
                // A Border wraps the image only when it needs rounded corners or an outline.
                if (e.Redondez > 0 || e.GrosorBorde > 0)
                    return new Border
                    {
                        Width = e.Ancho, Height = e.Alto,
                        CornerRadius = new CornerRadius(e.Redondez),
                        BorderThickness = new Thickness(e.GrosorBorde),
                        BorderBrush = e.GrosorBorde > 0 ? new SolidColorBrush(e.ColorBorde) : Brushes.Transparent,
                        ClipToBounds = true,
                        Child = img
                    };
                return img;
            }
            catch (Exception) { return null; }
        }

        internal static FrameworkElement CrearCodigoBarras(ElementoCodigoBarras e, string valor)
        {
            var panel = new StackPanel
            {
                Width = e.Ancho, Height = e.Alto,
                Background = new SolidColorBrush(e.ColorFondo),
                ClipToBounds = true
            };
            // 20 px are kept below the bars for the text line.
            var altoBarras = e.MostrarTexto ? e.Alto - 20 : e.Alto;
            // Dibujado a tres veces la resolución de pantalla, para la impresora.
            var bmp = string.IsNullOrEmpty(valor) ? null
                : BarcodeGenerator.GenerateBarcode(valor, Math.Max(50, e.Ancho) * 3, Math.Max(20, altoBarras) * 3, e.TipoCodigo, false);
            // With an empty value or an encoding failure, only the background (and the text, if
            // enabled) is drawn.
            if (bmp != null)
            {
                var img = new Image
                {
                    Source = bmp, Stretch = Stretch.Uniform,
                    Width = Math.Max(50, e.Ancho), Height = Math.Max(20, altoBarras),
                    HorizontalAlignment = HorizontalAlignment.Center
                };
                // Nearest-neighbour scaling keeps bar edges sharp instead of blurring them.
                RenderOptions.SetBitmapScalingMode(img, BitmapScalingMode.NearestNeighbor);
                panel.Children.Add(img);
            }
            // The text is added even when the value is empty.
            if (e.MostrarTexto)
                panel.Children.Add(new TextBlock
                {
                    Text = valor,
                    FontFamily = new FontFamily(e.FontFamily),
                    FontSize = Math.Max(8, e.FontSize),
                    Foreground = new SolidColorBrush(e.ColorTexto),
                    HorizontalAlignment = HorizontalAlignment.Center
                });
            return panel;
        }

        private static BitmapSource Renderizar(FrameworkElement tarjeta, int dpi)
        {
            // The card is not in any visual tree, so without Measure and Arrange it would have no
            // layout and render empty.
            var tamaño = new Size(tarjeta.Width, tarjeta.Height);
            tarjeta.Measure(tamaño);
            tarjeta.Arrange(new Rect(tamaño));
            tarjeta.UpdateLayout();
            // At 300 DPI a 350 × 220 card gives ceil(1093.75) × ceil(687.5) = 1094 × 688 pixels.
            var rtb = new RenderTargetBitmap((int)Math.Ceiling(tamaño.Width * dpi / 96.0), (int)Math.Ceiling(tamaño.Height * dpi / 96.0),
                dpi, dpi, PixelFormats.Pbgra32);
            rtb.Render(tarjeta);
            rtb.Freeze();
            return rtb;
        }

        /// <summary>
        /// A one-page PDF of the card's size holding the card drawn at 300 DPI as a JPEG image
        /// (no PDF library is used).
        /// </summary>
        private static bool ExportarPdf(FrameworkElement tarjeta, string rutaArchivo)
        {
            try
            {
                var imagen = Renderizar(tarjeta, 300);
                // JPEG at quality 95 lets the image go straight into the PDF through the DCTDecode
                // filter.
                var encoder = new JpegBitmapEncoder { QualityLevel = 95 };
                encoder.Frames.Add(BitmapFrame.Create(imagen));
                byte[] jpeg;
                using (var ms = new MemoryStream()) { encoder.Save(ms); jpeg = ms.ToArray(); }

                // Puntos PDF (1/72 in) desde píxeles WPF (1/96 in)
                var inv = System.Globalization.CultureInfo.InvariantCulture;
                // For example, 350 px → 262.5 pt; the invariant culture makes sure a decimal point
                // is written whatever the system locale.
                string ancho = (tarjeta.Width * 72 / 96).ToString("0.##", inv), alto = (tarjeta.Height * 72 / 96).ToString("0.##", inv);
                // The cm operator scales the image's unit square to the full page, and Do draws
                // it.
                var contenido = Encoding.ASCII.GetBytes($"q {ancho} 0 0 {alto} 0 0 cm /Im0 Do Q");

                using var pdf = new MemoryStream();
                var offsets = new List<long>();
                void Escribir(string s) { var b = Encoding.ASCII.GetBytes(s); pdf.Write(b, 0, b.Length); }
                // Objects are numbered 1 to 5 in the order they are written, so the calls below
                // must stay in this order to match references such as "2 0 R" and "4 0 R".
                void Objeto(string cabecera, byte[]? flujo = null)
                {
                    offsets.Add(pdf.Position);
                    Escribir($"{offsets.Count} 0 obj\n{cabecera}\n");
                    if (flujo != null) { Escribir("stream\n"); pdf.Write(flujo, 0, flujo.Length); Escribir("\nendstream\n"); }
                    Escribir("endobj\n");
                }
                Escribir("%PDF-1.4\n");
                Objeto("<< /Type /Catalog /Pages 2 0 R >>");
                Objeto("<< /Type /Pages /Kids [3 0 R] /Count 1 >>");
                Objeto($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {ancho} {alto}] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>");
                Objeto($"<< /Type /XObject /Subtype /Image /Width {imagen.PixelWidth} /Height {imagen.PixelHeight} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode /Length {jpeg.Length} >>", jpeg);
                Objeto($"<< /Length {contenido.Length} >>", contenido);
                long xref = pdf.Position;
                // Entry 0 is the standard free entry, and each entry after it is 20 bytes: a
                // 10-digit offset, the generation number and "n".
                Escribir($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
                foreach (var o in offsets) Escribir($"{o:D10} 00000 n \n");
                // Size counts the five objects plus entry 0, and startxref points to where the
                // xref table begins.
                Escribir($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
                // Any existing file at the path is overwritten.
                File.WriteAllBytes(rutaArchivo, pdf.ToArray());
                return true;
            }
            catch (Exception)
            {
                // Any failure, whether rendering, encoding or writing, is reported only as false.
                return false;
            }
        }
    }
}
