/*
 * Ticket printing window: on load it picks the type's template or the default one, parses its
 * elements from JSON and counts the type's tickets; Imprimir reloads every ticket of the type with
 * its type and match, builds one FixedPage per ticket, prints them and then flags them as printed.
 * Text, barcode and image visuals come from CardPrintService, and dynamic field values from a key
 * map built for each ticket.
 */
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Views
{
    /// <summary>
    /// Prints the tickets of one type with its template (tipo.PlantillaEntrada, else the default
    /// ticket template): one page of the template's size per ticket, each element drawn as the
    /// designer draws it with the ticket's data. The printed tickets are then marked Impreso.
    /// </summary>
    public partial class PrintEntradasWindow : Window
    {
        /// <summary>
        /// Centimetres to WPF device-independent pixels (96 per inch, 2.54 cm per inch): the
        /// default 14 cm width becomes about 529.1 px.
        /// </summary>
        private const double CM_TO_PX = 96.0 / 2.54;

        private readonly TipoEntrada _tipo;
        private string _nombrePlantilla = "";
        /// <summary>
        /// These defaults remain only when no template is found, and then the element list is empty
        /// and the load returns before enabling Imprimir.
        /// </summary>
        private double _anchoCm = 14.0, _altoCm = 7.0;
        private List<ElementoTarjeta> _elementos = new();

        public PrintEntradasWindow(TipoEntrada tipo)
        {
            InitializeComponent();
            _tipo = tipo;
            Titulo.Text = $"Imprimir entradas: {tipo.Nombre}";
            // CargarAsync catches its own errors, so this async handler shows them in EstadoTexto
            // instead of rethrowing.
            Loaded += async (_, _) => await CargarAsync();
        }

        private async Task CargarAsync()
        {
            try
            {
                if (_tipo.PlantillaEntrada != null)
                {
                    var p = _tipo.PlantillaEntrada;
                    (_nombrePlantilla, _anchoCm, _altoCm) = (p.Nombre, p.AnchoCm, p.AltoCm);
                    // Empty or unreadable JSON yields an empty list, which leads to the
                    // no-template message below.
                    _elementos = LeerElementos(p.JsonDiseno);
                    // Images whose data URI is not in the JSON come back from the template's image
                    // rows, matched by name as TemplateService does.
                    foreach (var img in _elementos.OfType<ElementoImagen>().Where(i => string.IsNullOrEmpty(i.DataUri)))
                        img.DataUri = p.Imagenes?.FirstOrDefault(i => i.Nombre == img.Nombre)?.DataUri;
                }
                else
                {
                    // The default ticket template is fetched only when the type has none; its
                    // images are not filled in from image rows here.
                    var p = await new TemplateService().GetPlantillaEntradaPredeterminadaAsync();
                    if (p != null)
                    {
                        (_nombrePlantilla, _anchoCm, _altoCm) = (p.Nombre + " (predeterminada)", p.AnchoCm, p.AltoCm);
                        _elementos = LeerElementos(p.JsonDiseno);
                    }
                }

                using var db = new ClubDbContext();
                // The total of the type's tickets decides whether printing is allowed; the
                // unprinted count is only shown.
                var total = await db.Entradas.CountAsync(e => e.TipoEntradaId == _tipo.Id);
                var noImpresas = await db.Entradas.CountAsync(e => e.TipoEntradaId == _tipo.Id && !e.Impreso);
                TotalesTexto.Text = $"{total} entradas, {noImpresas} sin imprimir";

                // An empty element list covers a missing template, an empty design and unreadable
                // JSON alike; the counts are shown before this check.
                if (_elementos.Count == 0)
                {
                    PlantillaTexto.Text = "El tipo no tiene plantilla y no hay plantilla de entrada predeterminada. " +
                                          "Crea una en el Diseñador de entradas.";
                    return;
                }
                PlantillaTexto.Text = $"Plantilla: {_nombrePlantilla} ({_anchoCm:F1} × {_altoCm:F1} cm)";
                // Printing needs a template and at least one ticket, and it prints every ticket of
                // the type, not only the unprinted ones.
                ImprimirButton.IsEnabled = total > 0;
            }
            catch (Exception ex)
            {
                EstadoTexto.Text = "Error al cargar: " + ex.Message;
            }
        }

        private static List<ElementoTarjeta> LeerElementos(string? json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new List<ElementoTarjeta>();
            // A JSON error gives an empty list rather than failing the load; other exception types
            // reach CargarAsync's catch.
            try { return JsonSerializer.Deserialize<List<ElementoTarjeta>>(json) ?? new List<ElementoTarjeta>(); }
            catch (JsonException) { return new List<ElementoTarjeta>(); }
        }

        private void Imprimir_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                List<Entrada> entradas;
                using (var db = new ClubDbContext())
                {
                    // Tickets are read untracked with their type and match, because
                    // ObtenerDatosEntrada reads match fields through TipoEntrada; ordering by Id
                    // fixes the page order.
                    entradas = db.Entradas.AsNoTracking()
                        .Include(x => x.TipoEntrada).ThenInclude(t => t.Partido)
                        .Where(x => x.TipoEntradaId == _tipo.Id)
                        .OrderBy(x => x.Id)
                        .ToList();
                }
                if (entradas.Count == 0)
                {
                    EstadoTexto.Text = "No hay entradas que imprimir.";
                    return;
                }

                // The dialog comes after the ticket check, and cancelling it prints nothing and
                // flags nothing.
                var dialog = new PrintDialog();
                if (dialog.ShowDialog() != true)
                {
                    EstadoTexto.Text = "Impresión cancelada.";
                    return;
                }

                // Page size in pixels from the template: 14 × 7 cm gives about 529 × 265 px, used
                // for the paginator and for every page.
                double ancho = _anchoCm * CM_TO_PX, alto = _altoCm * CM_TO_PX;
                var documento = new FixedDocument();
                documento.DocumentPaginator.PageSize = new Size(ancho, alto);
                foreach (var entrada in entradas)
                {
                    var pagina = new FixedPage { Width = ancho, Height = alto, Background = Brushes.White };
                    pagina.Children.Add(CrearEntradaVisual(entrada, ancho, alto));
                    documento.Pages.Add(new PageContent { Child = pagina });
                }
                dialog.PrintDocument(documento.DocumentPaginator, $"Entradas {_tipo.Nombre}");

                // Tickets are flagged Impreso only after PrintDocument returns, with one bulk
                // update on the printed Ids that bypasses change tracking.
                var ids = entradas.Select(x => x.Id).ToList();
                using (var db = new ClubDbContext())
                    db.Entradas.Where(x => ids.Contains(x.Id))
                        .ExecuteUpdate(s => s.SetProperty(x => x.Impreso, true));
                EstadoTexto.Text = $"{entradas.Count} entradas enviadas a la impresora.";
            }
            catch (Exception ex)
            {
                // A failure while loading, printing or flagging is shown here; if the flagging
                // update fails, already printed tickets stay unflagged.
                MessageBox.Show("Error al imprimir: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // =====================================================
        //  DIBUJO DE UNA ENTRADA (mismas reglas que el diseñador)
        // =====================================================

        private Canvas CrearEntradaVisual(Entrada entrada, double ancho, double alto)
        {
            // The field map is built per ticket, while the template elements are shared by all
            // pages.
            var datos = ObtenerDatosEntrada(entrada);
            var canvas = new Canvas { Width = ancho, Height = alto, ClipToBounds = true };
            // Hidden elements are skipped; the rest are added in ZIndex order, and the same ZIndex
            // is set on each visual.
            foreach (var el in _elementos.Where(x => x.Visible).OrderBy(x => x.ZIndex))
            {
                // Dynamic fields are drawn with word wrap off and plain texts with their own
                // setting; an element of any other kind yields null and is skipped.
                FrameworkElement? visual = el switch
                {
                    ElementoTexto t => CardPrintService.CrearTexto(t.Texto, t.FontFamily, t.FontSize, t.Color, t.IsBold, t.IsItalic,
                        t.IsUnderline, t.TextAlignment, t.WordWrap, t),
                    ElementoCampoDinamico c => CardPrintService.CrearTexto(TextoCampo(c, datos), c.FontFamily, c.FontSize, c.Color,
                        c.IsBold, c.IsItalic, c.IsUnderline, c.TextAlignment, false, c),
                    ElementoCodigoBarras cb => CardPrintService.CrearCodigoBarras(cb, ValorCodigoBarras(cb.CampoOrigen, entrada)),
                    ElementoImagen im => CardPrintService.CrearImagen(im),
                    _ => null
                };
                if (visual == null) continue;

                Canvas.SetLeft(visual, el.X);
                Canvas.SetTop(visual, el.Y);
                Panel.SetZIndex(visual, el.ZIndex);
                visual.Opacity = el.Opacidad;
                // Rotation turns the visual about its centre; an angle of zero leaves no
                // transform.
                if (el.Rotacion != 0)
                {
                    visual.RenderTransformOrigin = new Point(0.5, 0.5);
                    visual.RenderTransform = new RotateTransform(el.Rotacion);
                }
                canvas.Children.Add(visual);
            }
            return canvas;
        }

        /// <summary>
        /// Source keys "Entrada.Id" or "Id" encode the ticket Id; any other key falls back to the
        /// ticket's barcode, or an empty string when it has none.
        /// </summary>
        private static string ValorCodigoBarras(string campo, Entrada entrada) => campo switch
        {
            "Entrada.Id" or "Id" => entrada.Id.ToString(),
            _ => entrada.CodigoBarras ?? ""
        };

        private static string TextoCampo(ElementoCampoDinamico c, Dictionary<string, string> datos)
        {
            // A key missing from the map leaves valor null, which concatenates as empty: with
            // prefix "Id: " it still prints "Id: ", and with no prefix or suffix it prints
            // TextoSiVacio, as does whitespace-only text.
            datos.TryGetValue(c.CampoOrigen, out var valor);
            var texto = c.Prefijo + valor + c.Sufijo;
            return string.IsNullOrWhiteSpace(texto) ? c.TextoSiVacio : texto;
        }

        /// <summary>The designer's field keys (EntradaDesignerViewModel.ObtenerDatosEntrada).</summary>
        private static Dictionary<string, string> ObtenerDatosEntrada(Entrada entrada)
        {
            var datos = new Dictionary<string, string>
            {
                ["Entrada.Id"] = entrada.Id.ToString(),
                ["Entrada.CodigoBarras"] = entrada.CodigoBarras ?? ""
            };
            var tipo = entrada.TipoEntrada;
            // Without a type or a match only the keys added so far exist, so elements bound to
            // later keys print their TextoSiVacio.
            if (tipo == null) return datos;
            datos["TipoEntrada.Nombre"] = tipo.Nombre ?? "";
            // Two decimals with the current culture's separator, e.g. 12.5 becomes "12.50" or
            // "12,50".
            datos["TipoEntrada.Precio"] = tipo.Precio.ToString("F2");
            var p = tipo.Partido;
            if (p == null) return datos;
            datos["Partido.NombreLocal"] = p.NombreLocal ?? "";
            datos["Partido.NombreVisitante"] = p.NombreVisitante ?? "";
            // Joins local and visitor as "A - B"; a null side becomes empty but the separator
            // stays.
            datos["Partido.NombrePartido"] = p.NombreLocal + " - " + p.NombreVisitante;
            // Fixed day/month/year hour:minute pattern; the "/" and ":" separators still follow
            // the current culture.
            datos["Partido.FechaHoraInicio"] = p.FechaHoraInicio.ToString("dd/MM/yyyy HH:mm");
            datos["Partido.Jornada"] = p.Jornada ?? "";
            datos["Partido.Competicion"] = p.Competicion ?? "";
            datos["Partido.Estadio"] = p.Estadio ?? "";
            datos["Partido.Ciudad"] = p.Ciudad ?? "";
            return datos;
        }
    }
}
