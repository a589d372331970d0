/*
 * Each public method turns its input sequence into a list and hands ShowConfigAndPrint a section,
 * a title, the column definitions and a function that builds value accessors for whichever columns
 * the user selects. ShowConfigAndPrint opens a modal configuration window around a
 * ListPrintConfigViewModel. Only when the user confirms does it ask that view model for the full
 * document, pick a printer from the stored configuration and send the job. The abonados listing
 * also offers campaign columns, and only the selected ones get accessors. The shared method
 * returns true only after the document has been handed to the printer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Printing;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ClubManager.Models;
using ClubManager.ViewModels;
using ClubManager.Views;

namespace ClubManager.Services
{
    /// <summary>
    /// Holds no state of its own beyond the two services, which are passed to every view model it
    /// creates.
    /// </summary>
    public class ListPrintServiceV2 : IListPrintServiceV2
    {
        /// <summary>
        /// Passed to the view model, and also read directly here for the printer options that
        /// decide between printing straight away and showing the print dialog.
        /// </summary>
        private readonly IConfiguracionService _configuracionService;
        private readonly IListPrintConfigService _configService;

        public ListPrintServiceV2(IConfiguracionService configuracionService,
                                  IListPrintConfigService configService)
        {
            _configuracionService = configuracionService;
            _configService = configService;
        }

        public async Task<bool> ImprimirListadoAbonadosAsync(
            IEnumerable<AbonadoSelectableViewModel> abonados,
            string filtros = "",
            IEnumerable<Campana>? campañas = null,
            Dictionary<int, Dictionary<int, string>>? seleccionesCampaña = null)
        {
            // Campaign columns are built only when at least one campaign is given. They receive
            // the number of base columns, and a null value means the window shows no campaign
            // columns.
            var cols = ListPrintConfigViewModel.GetAbonadoColumns();
            var campaignCols = (campañas != null && campañas.Any())
                ? ListPrintConfigViewModel.BuildCampaignColumns(campañas, cols.Count)
                : null;

            // The view model calls this with the columns the user has ticked. It starts from the
            // base abonado accessors and then adds campaign accessors, but only when both campaign
            // columns and campaign selections exist.
            var builder = (List<PrintColumnDefinition> selected) =>
            {
                var funcs = ListPrintConfigViewModel.BuildAbonadoColumnFuncs(selected);
                if (campaignCols != null && seleccionesCampaña != null)
                {
                    // Keeps only the campaign columns whose Key matches a selected column: if
                    // three campaigns produced columns and only the second one's column is ticked,
                    // only that one gets an accessor.
                    var activeCampaignCols = campaignCols
                        .Where(c => selected.Any(s => s.Key == c.Key)).ToList();
                    ListPrintConfigViewModel.AddCampaignFuncs(funcs, activeCampaignCols, seleccionesCampaña);
                }
                return funcs;
            };

            // The campaign columns are passed separately so the window can list them beside the
            // base columns. Without seleccionesCampaña they can still be ticked, but the builder
            // adds no accessors for them.
            return await ShowConfigAndPrint(ListPrintSection.Abonados, "👤 Listado de Abonados",
                                             abonados.ToList(), cols, builder, filtros, campaignCols);
        }

        public async Task<bool> ImprimirListadoGestoresAsync(IEnumerable<GestorExtendido> gestores, string filtros = "")
        {
            // The simpler listings pass the view model's static builder as a method group, because
            // they have no extra columns to merge.
            return await ShowConfigAndPrint(ListPrintSection.Gestores, "👥 Listado de Gestores",
                                             gestores.ToList(),
                                             ListPrintConfigViewModel.GetGestorColumns(),
                                             ListPrintConfigViewModel.BuildGestorColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoPeñasAsync(IEnumerable<PeñaExtendida> peñas, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.Peñas, "🏆 Listado de Peñas",
                                             peñas.ToList(),
                                             ListPrintConfigViewModel.GetPeñaColumns(),
                                             ListPrintConfigViewModel.BuildPeñaColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoAbonadosGeneralesAsync(
            IEnumerable<AbonadoGeneralSelectableViewModel> abonadosGenerales, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.AbonadosGenerales, "🧾 Listado de Abonados Generales",
                                             abonadosGenerales.ToList(),
                                             ListPrintConfigViewModel.GetAbonadoGeneralColumns(),
                                             ListPrintConfigViewModel.BuildAbonadoGeneralColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoLonasCampoAsync(
            IEnumerable<LonaCampoExtendida> lonas, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.LonasCampo, "🏟️ Listado de Lonas de Campo",
                                             lonas.ToList(),
                                             ListPrintConfigViewModel.GetLonasCampoColumns(),
                                             ListPrintConfigViewModel.BuildLonasCampoColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoCartelPublicitarioAsync(
            IEnumerable<CartelPublicitarioExtendido> carteles, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.CartelPublicitario, "📢 Listado de Cartel Publicitario",
                                             carteles.ToList(),
                                             ListPrintConfigViewModel.GetCartelPublicitarioColumns(),
                                             ListPrintConfigViewModel.BuildCartelPublicitarioColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoPatrocinadoresAsync(
            IEnumerable<PatrocinadorExtendido> patrocinadores, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.Patrocinadores, "🤝 Listado de Patrocinadores",
                                             patrocinadores.ToList(),
                                             ListPrintConfigViewModel.GetPatrocinadorColumns(),
                                             ListPrintConfigViewModel.BuildPatrocinadorColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoAccesosAbonadosAsync(
            IEnumerable<RegistroAcceso> registros, string filtros = "", string? equipoVisitante = null)
        {
            // Whitespace or null equipoVisitante leaves the plain title, while "Local" gives "⚽
            // Accesos de Abonados vs. Local".
            var titulo = "⚽ Accesos de Abonados" +
                (string.IsNullOrWhiteSpace(equipoVisitante) ? "" : $" vs. {equipoVisitante}");
            return await ShowConfigAndPrint(ListPrintSection.AccesosAbonados, titulo,
                                             registros.ToList(),
                                             ListPrintConfigViewModel.GetAccesosAbonadosColumns(),
                                             ListPrintConfigViewModel.BuildAccesosAbonadosColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoAccesosEntradasAsync(
            IEnumerable<RegistroAcceso> registros, string filtros = "", string? equipoVisitante = null)
        {
            // Same suffix rule as the abonados access listing. The two differ only in section,
            // title and column set.
            var titulo = "🎟️ Accesos por Entrada" +
                (string.IsNullOrWhiteSpace(equipoVisitante) ? "" : $" vs. {equipoVisitante}");
            return await ShowConfigAndPrint(ListPrintSection.AccesosEntradas, titulo,
                                             registros.ToList(),
                                             ListPrintConfigViewModel.GetAccesosEntradasColumns(),
                                             ListPrintConfigViewModel.BuildAccesosEntradasColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoTiposAbonoAsync(
            IEnumerable<TipoAbonoExtendido> tiposAbono, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.TiposAbono, "🎫 Listado de Tipos de Abono",
                                             tiposAbono.ToList(),
                                             ListPrintConfigViewModel.GetTiposAbonoColumns(),
                                             ListPrintConfigViewModel.BuildTiposAbonoColumnFuncs,
                                             filtros);
        }

        public async Task<bool> ImprimirListadoEscuelasAsync(
            IEnumerable<AlumnoEscuelaSelectableViewModel> alumnos, string filtros = "")
        {
            return await ShowConfigAndPrint(ListPrintSection.Escuelas, "🎓 Listado de Alumnos Escuela",
                                             alumnos.ToList(),
                                             ListPrintConfigViewModel.GetEscuelasColumns(),
                                             ListPrintConfigViewModel.BuildEscuelasColumnFuncs,
                                             filtros);
        }

        /// <summary>
        /// itemsSource is typed object because each listing passes a list of a different model.
        /// columnBuilder maps the selected columns to accessor functions keyed by string.
        /// </summary>
        private async Task<bool> ShowConfigAndPrint(
            ListPrintSection section,
            string titulo,
            object itemsSource,
            List<PrintColumnDefinition> columns,
            Func<List<PrintColumnDefinition>, Dictionary<string, Func<object, object?>>> columnBuilder,
            string filtros,
            List<PrintColumnDefinition>? campaignColumns = null)
        {
            try
            {
                var viewModel = new ListPrintConfigViewModel(
                    _configService, _configuracionService, section, titulo,
                    itemsSource, columns, columnBuilder, filtros, campaignColumns);

                // Owning the dialog by the main window keeps it attached to the application while
                // ShowDialog blocks.
                var window = new ListPrintConfigWindow(viewModel)
                {
                    Owner = Application.Current.MainWindow
                };

                // Both checks are needed: a dialog closed with true but without the print flag set
                // on the view model still returns false, and no message is shown.
                if (window.ShowDialog() != true || !viewModel.ResultadoImprimir)
                    return false;

                var doc = viewModel.GenerateFullDocument();
                // A null document is the only generation failure reported with its own message.
                // Exceptions fall through to the outer catch.
                if (doc == null)
                {
                    MessageBox.Show("Error al generar el documento.", "Error",
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The printer for listings takes priority. When it is empty, the general default
                // printer is used instead, and when both are empty the dialog is forced below.
                var config = _configuracionService?.GetConfiguracion();
                var defaultPrinter = config?.OpcionesImpresion.ImpresoraListados;
                if (string.IsNullOrEmpty(defaultPrinter))
                    defaultPrinter = config?.OpcionesImpresion.ImpresoraPredeterminada;

                var pd = new PrintDialog();
                // The dialog appears when the preview option is on or no printer name is known,
                // including when there is no configuration at all. Cancelling it aborts with
                // false.
                if (config?.OpcionesImpresion.MostrarVistaPreviaListados == true
                    || string.IsNullOrEmpty(defaultPrinter))
                {
                    if (pd.ShowDialog() != true) return false;
                }
                else
                {
                    try
                    {
                        // Looks the queue up on the local print server by name, with no dialog
                        // shown. Any exception from the lookup becomes a warning followed by the
                        // normal dialog.
                        var server = new LocalPrintServer();
                        pd.PrintQueue = server.GetPrintQueue(defaultPrinter);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show($"Error con la impresora: {ex.Message}\nSe mostrará el diálogo de impresión.",
                                        "Impresora", MessageBoxButton.OK, MessageBoxImage.Warning);
                        if (pd.ShowDialog() != true) return false;
                    }
                }

                // The job name is the title plus today's date in day/month/year form, so jobs in
                // the spooler can be told apart.
                pd.PrintDocument(doc.DocumentPaginator, $"{titulo} - {DateTime.Now:dd/MM/yyyy}");

                // Counts the items passed in, not the rows of the document. Lists built with
                // ToList implement ICollection and give Count directly, and anything else is
                // enumerated or counted as 0.
                int totalItems = itemsSource is ICollection col ? col.Count
                               : (itemsSource as IEnumerable)?.Cast<object>().Count() ?? 0;
                MessageBox.Show($"✅ Listado enviado a la impresora correctamente.\n\n" +
                                $"📊 {totalItems} elementos impresos",
                                "Impresión Exitosa", MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show($"Error durante la impresión: {ex.Message}", "Error",
                                MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
    }
}
