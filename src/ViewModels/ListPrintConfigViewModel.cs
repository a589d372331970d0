/*
 * Builds a configurable print layout for a list of items and keeps a one-page preview of it in
 * sync. The constructor loads the column definitions, applies the settings stored for the section,
 * counts the items, hooks each column's SelectionChanged and renders the first preview. Layout
 * setters, column reordering and selection changes rebuild PreviewDocument, which shows at most 20
 * rows. Imprimir saves the settings and signals the outcome through ResultadoImprimir and
 * CloseAction. GenerateFullDocument paginates every item with the same settings. Cell text comes
 * from a key-to-accessor dictionary made by the injected column builder, which the static
 * Get…Columns and Build…ColumnFuncs pairs supply for each list type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.Commands;
using MaterialDesignThemes.Wpf;


namespace ClubManager.ViewModels
{
    /// <summary>
    /// Holds the print settings and column list for one section. It renders both the preview and
    /// the full document with the same table builder, so the two always share column order, widths
    /// and cell text rules.
    /// </summary>
    public class ListPrintConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads and saves the per-section settings: ApplyStoredConfig reads them in the
        /// constructor, and SaveCurrentConfig writes them only when printing.
        /// </summary>
        private readonly IListPrintConfigService _configService;
        /// <summary>
        /// Provides the club configuration whose NombreClub is shown in the header. It is called
        /// with ?., so a null service just leaves the club line out.
        /// </summary>
        private readonly IConfiguracionService _configuracionService;
        /// <summary>
        /// Key under which settings are loaded and saved, so each section keeps its own column
        /// choices and layout.
        /// </summary>
        private readonly ListPrintSection _section;

        /// <summary>
        /// Master list of every column, base columns first and then campaign columns. Its position
        /// order is the print order after a reorder, and SaveCurrentConfig persists that position
        /// as Order.
        /// </summary>
        public ObservableCollection<PrintColumnDefinition> AvailableColumns { get; }

        /// <summary>
        /// Builds a new collection on every read from the selected columns sorted by Order, so
        /// bindings see changes only when OnColumnChanged raises this property's change
        /// notification.
        /// </summary>
        public ObservableCollection<PrintColumnDefinition> SelectedColumns =>
            new ObservableCollection<PrintColumnDefinition>(
                AvailableColumns.Where(c => c.IsSelected).OrderBy(c => c.Order)
            );

        /// <summary>
        /// Campaign columns kept apart only so the view can group them. The same instances also sit
        /// in AvailableColumns, so selecting one in either place affects the printout.
        /// </summary>
        public ObservableCollection<PrintColumnDefinition> CampaignColumns { get; }

        /// <summary>
        /// True when at least one campaign column was passed to the constructor.
        /// </summary>
        public bool HasCampaigns => CampaignColumns.Any();

        private string _titulo = "", _filtros = "";
        /// <summary>
        /// Titulo and Filtros do not rebuild the preview when set, unlike the layout properties
        /// below, so a change to them shows only after the next rebuild.
        /// </summary>
        public string Titulo
        {
            get => _titulo;
            set => SetProperty(ref _titulo, value);
        }
        /// <summary>
        /// The filter description. The text "Sin filtros", null or empty all hide the filter line,
        /// and the total line is shown instead.
        /// </summary>
        public string Filtros
        {
            get => _filtros;
            set => SetProperty(ref _filtros, value);
        }

        private string _orientacion = "Horizontal";
        /// <summary>
        /// Must be one of the strings in Orientaciones. GetPageDimensions treats any value other
        /// than "Horizontal" as portrait.
        /// </summary>
        public string Orientacion
        {
            get => _orientacion;
            // The preview is rebuilt only when SetProperty reports a change, so assigning the
            // current value costs nothing. The same pattern repeats in each layout setter below.
            set { if (SetProperty(ref _orientacion, value)) RefreshPreview(); }
        }

        private string _tamañoPapel = "A4";
        /// <summary>
        /// Compared by exact string in GetPageDimensions. Any value other than "A4" or "A5" falls
        /// through to Letter ("Carta") dimensions.
        /// </summary>
        public string TamañoPapel
        {
            get => _tamañoPapel;
            set { if (SetProperty(ref _tamañoPapel, value)) RefreshPreview(); }
        }

        private double _fontSizeTabla = 9;
        /// <summary>
        /// Base size for table text. Cells and headers use this minus 1, with floors of 5 to 8
        /// depending on the element, and it also sets the row height used for pagination.
        /// </summary>
        public double FontSizeTabla
        {
            get => _fontSizeTabla;
            set { if (SetProperty(ref _fontSizeTabla, value)) RefreshPreview(); }
        }

        private double _fontSizeEncabezado = 12;
        /// <summary>
        /// Title size. The date and page-number text use this minus 4 and the club line this minus
        /// 2, each with a minimum size.
        /// </summary>
        public double FontSizeEncabezado
        {
            get => _fontSizeEncabezado;
            set { if (SetProperty(ref _fontSizeEncabezado, value)) RefreshPreview(); }
        }

        private bool _incluirFiltros = true;
        /// <summary>
        /// Decides whether the filter description replaces the top total line. It has no effect
        /// when Filtros is empty or "Sin filtros".
        /// </summary>
        public bool IncluirFiltros
        {
            get => _incluirFiltros;
            set { if (SetProperty(ref _incluirFiltros, value)) RefreshPreview(); }
        }

        private bool _incluirTotal = true;
        /// <summary>
        /// Adds the footer total row. It also shows a top total line whenever the filter line is
        /// not shown, so with both on the total can appear twice.
        /// </summary>
        public bool IncluirTotal
        {
            get => _incluirTotal;
            set { if (SetProperty(ref _incluirTotal, value)) RefreshPreview(); }
        }

        private bool _incluirFechaHora = true;
        public bool IncluirFechaHora
        {
            get => _incluirFechaHora;
            set { if (SetProperty(ref _incluirFechaHora, value)) RefreshPreview(); }
        }

        private bool _incluirNombreClub = true;
        public bool IncluirNombreClub
        {
            get => _incluirNombreClub;
            set { if (SetProperty(ref _incluirNombreClub, value)) RefreshPreview(); }
        }

        /// <summary>
        /// Page margins in WPF units (1/96 inch). Left and right also shrink the panel and table
        /// width: on horizontal A4, 1123 - 40 - 40 leaves 1043 for the table.
        /// </summary>
        private double _margenIzq = 40;
        public double MargenIzq
        {
            get => _margenIzq;
            set { if (SetProperty(ref _margenIzq, value)) RefreshPreview(); }
        }

        private double _margenSup = 40;
        public double MargenSup
        {
            get => _margenSup;
            set { if (SetProperty(ref _margenSup, value)) RefreshPreview(); }
        }

        private double _margenDer = 40;
        public double MargenDer
        {
            get => _margenDer;
            set { if (SetProperty(ref _margenDer, value)) RefreshPreview(); }
        }

        private double _margenInf = 40;
        public double MargenInf
        {
            get => _margenInf;
            set { if (SetProperty(ref _margenInf, value)) RefreshPreview(); }
        }

        /// <summary>
        /// Null when no column is selected or when building the preview throws, so the view must
        /// handle a missing document.
        /// </summary>
        private FixedDocument? _previewDocument;
        public FixedDocument? PreviewDocument
        {
            get => _previewDocument;
            set => SetProperty(ref _previewDocument, value);
        }

        /// <summary>
        /// These strings must match the literals tested in GetPageDimensions and set in
        /// ResetDefaults.
        /// </summary>
        public List<string> Orientaciones { get; } = new() { "Horizontal", "Vertical" };
        public List<string> TamañosPapel { get; } = new() { "A4", "A5", "Carta" };

        /// <summary>
        /// Items to print, kept as object. It is counted in the constructor and enumerated again on
        /// every preview and full build.
        /// </summary>
        private readonly object? _itemsSource;
        /// <summary>
        /// Turns the selected columns into a map from column Key to a function that reads that
        /// column's value from one item. Keys missing from the map print as empty cells.
        /// </summary>
        private readonly Func<List<PrintColumnDefinition>, Dictionary<string, Func<object, object>>> _columnBuilder;

        /// <summary>
        /// Item count fixed in the constructor. It appears in the total lines and in ResumenTexto
        /// and is not recounted if the source changes.
        /// </summary>
        public int TotalElementos { get; private set; }

        public int TotalColumnasSeleccionadas =>
            AvailableColumns.Count(c => c.IsSelected);

        /// <summary>
        /// Summary such as "120 elementos · 6 columnas". It is refreshed by OnColumnChanged.
        /// </summary>
        public string ResumenTexto => $"{TotalElementos} elementos · {TotalColumnasSeleccionadas} columnas";

        /// <summary>
        /// True only after Imprimir ran. Cancelar and closing without a command leave it false.
        /// </summary>
        public bool ResultadoImprimir { get; private set; }

        public ICommand MoveUpCommand { get; }
        public ICommand MoveDownCommand { get; }
        public ICommand SelectAllCommand { get; }
        public ICommand DeselectAllCommand { get; }
        public ICommand ImprimirCommand { get; }
        public ICommand CancelarCommand { get; }
        public ICommand ResetCommand { get; }

        /// <summary>
        /// Column highlighted in the list. MoveUp and MoveDown act on it, and their commands are
        /// disabled while it is null.
        /// </summary>
        private PrintColumnDefinition? _selectedColumn;
        public PrintColumnDefinition? SelectedColumn
        {
            get => _selectedColumn;
            set => SetProperty(ref _selectedColumn, value);
        }

        /// <summary>
        /// Supplied by the owner to close the dialog. Imprimir and Cancelar invoke it only after
        /// setting ResultadoImprimir, so the owner can read the result when the dialog closes.
        /// </summary>
        public Action? CloseAction { get; set; }

        /// <summary>
        /// Titulo and Filtros are written to their fields, not through the properties, so no change
        /// notification or preview is triggered before the collections exist.
        /// </summary>
        public ListPrintConfigViewModel(
            IListPrintConfigService configService,
            IConfiguracionService configuracionService,
            ListPrintSection section,
            string titulo,
            object? itemsSource,
            List<PrintColumnDefinition> allColumns,
            Func<List<PrintColumnDefinition>, Dictionary<string, Func<object, object>>> columnBuilder,
            string filtros = "",
            List<PrintColumnDefinition>? campaignColumns = null)
        {
            _configService = configService;
            _configuracionService = configuracionService;
            _section = section;
            _titulo = titulo;
            _filtros = filtros;
            _itemsSource = itemsSource;
            _columnBuilder = columnBuilder;

            AvailableColumns = new ObservableCollection<PrintColumnDefinition>();
            CampaignColumns = new ObservableCollection<PrintColumnDefinition>();

            // The can-execute checks depend on SelectedColumn and on column selection. They are
            // re-queried when RelayCommand re-evaluates them, not on every individual change here.
            MoveUpCommand = new RelayCommand(MoveUp, () => SelectedColumn != null);
            MoveDownCommand = new RelayCommand(MoveDown, () => SelectedColumn != null);
            SelectAllCommand = new RelayCommand(SelectAll, null);
            DeselectAllCommand = new RelayCommand(DeselectAll, null);
            // Printing is allowed only with at least one selected column, which matches
            // RefreshPreview and GenerateFullDocument both giving null when nothing is selected.
            ImprimirCommand = new RelayCommand(Imprimir, () => AvailableColumns.Any(c => c.IsSelected));
            CancelarCommand = new RelayCommand(Cancelar, null);
            ResetCommand = new RelayCommand(ResetDefaults, null);

            // Base columns go in first so that campaign columns, whose Order starts after them,
            // end up at the end of the list.
            foreach (var col in allColumns)
                AvailableColumns.Add(col);

            // Añadir columnas de campañas
            if (campaignColumns != null)
            {
                // Each campaign column is added to both collections as the same object, so
                // selection state is shared between the campaign group and the main list.
                foreach (var col in campaignColumns)
                {
                    CampaignColumns.Add(col);
                    AvailableColumns.Add(col);
                }
                OnPropertyChanged(nameof(HasCampaigns));
            }

            // Runs before the SelectionChanged handlers are attached, so restoring IsSelected does
            // not fire OnColumnChanged for every column. The layout setters it calls still rebuild
            // the preview with TotalElementos at 0, and the final RefreshPreview below corrects
            // that.
            ApplyStoredConfig();

            // Uses Count for collections to avoid enumerating. Other sequences are enumerated
            // once, and a null or non-enumerable source counts as 0.
            TotalElementos = itemsSource is ICollection col3 ? col3.Count
                : itemsSource is IEnumerable enumerable ? enumerable.Cast<object>().Count()
                : 0;

            // Attached after the stored configuration is applied, so later selection changes
            // refresh the counts, SelectedColumns and the preview.
            foreach (var col in AvailableColumns)
                col.SelectionChanged += OnColumnChanged;

            // Final render with the restored settings and the real item count.
            RefreshPreview();
        }

        /// <summary>
        /// Overlays the saved settings for this section onto the defaults. An empty saved column
        /// list counts as "nothing stored" and leaves all defaults, including the layout values,
        /// untouched.
        /// </summary>
        private void ApplyStoredConfig()
        {
            // Each stored layout value goes through its property setter, so each one that differs
            // rebuilds the preview.
            var stored = _configService.LoadConfig(_section);
            if (stored.Columns.Count == 0) return;

            Orientacion = stored.Orientacion;
            TamañoPapel = stored.TamañoPapel;
            FontSizeTabla = stored.FontSizeTabla;
            FontSizeEncabezado = stored.FontSizeEncabezado;
            IncluirFiltros = stored.IncluirFiltrosEnCabecera;
            IncluirTotal = stored.IncluirTotalEnPie;
            IncluirFechaHora = stored.IncluirFechaHora;
            IncluirNombreClub = stored.IncluirNombreClub;
            MargenIzq = stored.MargenIzquierdo;
            MargenSup = stored.MargenSuperior;
            MargenDer = stored.MargenDerecho;
            MargenInf = stored.MargenInferior;

            // Stored keys that match no current column are ignored. Current columns absent from
            // the store keep their default selection and Order.
            foreach (var sc in stored.Columns)
            {
                // Matched by Key, so the campaign column "Campana_7" keeps its choice only while
                // campaign 7 is still passed in.
                var col = AvailableColumns.FirstOrDefault(c => c.Key == sc.Key);
                if (col != null)
                {
                    col.IsSelected = sc.IsSelected;
                    col.Order = sc.Order;
                }
            }

            // OrderBy is stable, so ties keep the current list order. Stored B=0 and A=2 with a
            // new column C of default Order 1 give B, C, A. The list is rebuilt in place because
            // the ObservableCollection instance is what the view binds to.
            var ordered = AvailableColumns.OrderBy(c => c.Order).ToList();
            AvailableColumns.Clear();
            foreach (var c in ordered) AvailableColumns.Add(c);
        }

        /// <summary>
        /// Writes the whole current state for this section. It is called only from Imprimir, so
        /// cancelling discards any changes.
        /// </summary>
        private void SaveCurrentConfig()
        {
            // Order is saved as the list position i, not the column's Order value, so the saved
            // order matches what is shown even if Order values were stale or tied.
            var config = new ListPrintSectionConfig
            {
                Section = _section,
                Orientacion = Orientacion,
                TamañoPapel = TamañoPapel,
                FontSizeTabla = FontSizeTabla,
                FontSizeEncabezado = FontSizeEncabezado,
                IncluirFiltrosEnCabecera = IncluirFiltros,
                IncluirTotalEnPie = IncluirTotal,
                IncluirFechaHora = IncluirFechaHora,
                IncluirNombreClub = IncluirNombreClub,
                MargenIzquierdo = MargenIzq,
                MargenSuperior = MargenSup,
                MargenDerecho = MargenDer,
                MargenInferior = MargenInf,
                Columns = AvailableColumns.Select((c, i) => new PrintColumnSaved
                {
                    Key = c.Key,
                    IsSelected = c.IsSelected,
                    Order = i
                }).ToList()
            };
            // The next ApplyStoredConfig for this section reads back what is written here.
            _configService.SaveConfig(config);
        }

        /// <summary>
        /// Handler for each column's SelectionChanged. It raises the derived properties that depend
        /// on the selection set, because those properties are computed and cannot notify by
        /// themselves.
        /// </summary>
        private void OnColumnChanged()
        {
            OnPropertyChanged(nameof(TotalColumnasSeleccionadas));
            OnPropertyChanged(nameof(ResumenTexto));
            OnPropertyChanged(nameof(SelectedColumns));
            RefreshPreview();
        }

        /// <summary>
        /// Moves the highlighted column one place toward the front of the print order. At the top
        /// (index 0) nothing happens.
        /// </summary>
        private void MoveUp()
        {
            if (SelectedColumn == null) return;
            // IndexOf returns -1 if the column is not in the list, which fails idx > 0, so nothing
            // moves.
            int idx = AvailableColumns.IndexOf(SelectedColumn);
            if (idx > 0)
            {
                // Move changes the position in place, so the bindings and SelectedColumn stay on
                // the same object.
                AvailableColumns.Move(idx, idx - 1);
                // Order must be renumbered before the preview is built, because RefreshPreview
                // sorts selected columns by Order, not by list position.
                RefreshOrders();
                RefreshPreview();
            }
        }

        /// <summary>
        /// Mirror of MoveUp. The last position cannot move down, and for a column not in the list,
        /// -1 passes the bound and Move then receives an index of -1.
        /// </summary>
        private void MoveDown()
        {
            if (SelectedColumn == null) return;
            int idx = AvailableColumns.IndexOf(SelectedColumn);
            if (idx < AvailableColumns.Count - 1)
            {
                AvailableColumns.Move(idx, idx + 1);
                RefreshOrders();
                RefreshPreview();
            }
        }

        /// <summary>
        /// Makes each column's Order equal to its list index, e.g. after moving index 3 to 2 the
        /// columns read 0,1,2,3 in their new order.
        /// </summary>
        private void RefreshOrders()
        {
            for (int i = 0; i < AvailableColumns.Count; i++)
                AvailableColumns[i].Order = i;
        }

        /// <summary>
        /// Each assignment can fire the column's SelectionChanged, so the preview may rebuild once
        /// per column.
        /// </summary>
        private void SelectAll()
        {
            foreach (var col in AvailableColumns)
                col.IsSelected = true;
        }

        private void DeselectAll()
        {
            foreach (var col in AvailableColumns)
                col.IsSelected = false;
        }

        /// <summary>
        /// Restores the hard-coded defaults, matching the field initializers, and selects every
        /// column. It does not restore the column order or the default selection of each column,
        /// and nothing is saved until Imprimir.
        /// </summary>
        private void ResetDefaults()
        {
            // Selects every column, including campaign columns, which BuildCampaignColumns creates
            // unselected.
            foreach (var col in AvailableColumns)
                col.IsSelected = true;
            Orientacion = "Horizontal";
            TamañoPapel = "A4";
            FontSizeTabla = 9; FontSizeEncabezado = 12;
            // The chained assignment passes true to each setter in turn, each of which may rebuild
            // the preview.
            IncluirFiltros = IncluirTotal = IncluirFechaHora = IncluirNombreClub = true;
            MargenIzq = MargenSup = MargenDer = MargenInf = 40;
            // Forces a rebuild even when no setter reported a change, e.g. when the settings
            // already matched the defaults.
            RefreshPreview();
        }

        /// <summary>
        /// Persists first, so the saved settings are stored before the dialog closes and the caller
        /// builds the document.
        /// </summary>
        private void Imprimir()
        {
            SaveCurrentConfig();
            ResultadoImprimir = true;
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Only flags cancellation and closes. Nothing typed since opening is persisted.
        /// </summary>
        private void Cancelar()
        {
            ResultadoImprimir = false;
            CloseAction?.Invoke();
        }

        /// <summary>
        /// Renders a single page: an optional header, a total or filter line, a table of at most
        /// the first 20 items and an optional footer. Any exception clears PreviewDocument instead
        /// of propagating to the bound setter that caused the rebuild.
        /// </summary>
        public void RefreshPreview()
        {
            try
            {
                // Same selection and ordering as GenerateFullDocument, so the preview columns
                // match the printed ones.
                var selected = AvailableColumns.Where(c => c.IsSelected).OrderBy(c => c.Order).ToList();
                if (!selected.Any()) { PreviewDocument = null; return; }

                // Read again on each rebuild, so a changed club name appears on the next preview.
                var config = _configuracionService?.GetConfiguracion();
                GetPageDimensions(out double w, out double h);

                var doc = new FixedDocument();
                var page = new FixedPage { Width = w, Height = h };
                // The panel sits inside the page with the margins applied. Its width is set
                // explicitly so the header star columns and the table have a known width to
                // divide.
                var panel = new StackPanel
                {
                    Margin = new Thickness(MargenIzq, MargenSup, MargenDer, MargenInf),
                    Width = w - MargenIzq - MargenDer
                };

                // The header is skipped entirely when neither date nor club name is wanted, which
                // also drops the title. GenerateFullDocument's header always shows the title.
                if (IncluirFechaHora || IncluirNombreClub)
                {
                    var headerGrid = new Grid();
                    // Star widths 1:2:1 give the date a quarter, the title half and an empty
                    // quarter on the right, which keeps the title centred on the page.
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    if (IncluirFechaHora)
                    {
                        // The minimum of 6 keeps the date readable with small title sizes: a
                        // header size of 8 would give 4, so 6 is used.
                        var fechaBlock = new TextBlock
                        {
                            Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm"),
                            FontSize = Math.Max(6, FontSizeEncabezado - 4),
                            Foreground = Brushes.Gray,
                            HorizontalAlignment = HorizontalAlignment.Left
                        };
                        Grid.SetColumn(fechaBlock, 0);
                        headerGrid.Children.Add(fechaBlock);
                    }

                    // Removes a fixed set of emoji-plus-space prefixes from the title so the
                    // printed header shows plain text. The same list is repeated in
                    // BuildPageHeader, and the two must be kept in step.
                    string cleanTitle = Titulo.Replace("👤 ", "").Replace("👥 ", "").Replace("🏆 ", "").Replace("⚽ ", "")
                        .Replace("🎟️ ", "").Replace("📢 ", "").Replace("🤝 ", "").Replace("🏟️ ", "").Replace("🧾 ", "").Replace("🎫 ", "").Replace("🎓 ", "");
                    var titleStack = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
                    titleStack.Children.Add(new TextBlock
                    {
                        Text = cleanTitle,
                        FontSize = FontSizeEncabezado,
                        FontWeight = FontWeights.Bold,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        TextWrapping = TextWrapping.Wrap
                    });
                    
                    // Needs both the flag and a configuration. A null service or configuration
                    // silently omits the club line.
                    if (IncluirNombreClub && config != null)
                    {
                        titleStack.Children.Add(new TextBlock
                        {
                            Text = config.NombreClub,
                            FontSize = Math.Max(7, FontSizeEncabezado - 2),
                            FontWeight = FontWeights.SemiBold,
                            Foreground = Brushes.DarkBlue,
                            HorizontalAlignment = HorizontalAlignment.Center,
                            Margin = new Thickness(0, -1, 0, 0)
                        });
                    }

                    Grid.SetColumn(titleStack, 1);
                    headerGrid.Children.Add(titleStack);
                    panel.Children.Add(headerGrid);
                }

                // The filter line already includes the total, so the plain total line below is
                // used only when filters are hidden or empty.
                if (IncluirFiltros && !string.IsNullOrEmpty(Filtros) && Filtros != "Sin filtros")
                {
                    panel.Children.Add(new TextBlock
                    {
                        Text = $"Total: {TotalElementos} · Filtros: {Filtros}",
                        FontSize = Math.Max(6, FontSizeTabla - 1),
                        Foreground = Brushes.DarkBlue,
                        Margin = new Thickness(0, 3, 0, 3),
                        TextWrapping = TextWrapping.Wrap
                    });
                }
                else if (IncluirTotal)
                {
                    // Shown only when the filter line is not. With IncluirTotal on, the footer
                    // repeats this total.
                    panel.Children.Add(new TextBlock
                    {
                        Text = $"Total: {TotalElementos}",
                        FontSize = Math.Max(6, FontSizeTabla - 1),
                        FontWeight = FontWeights.SemiBold,
                        Margin = new Thickness(0, 3, 0, 3)
                    });
                }

                // Accessors are built only for the selected columns. A builder that throws here
                // empties the preview through the outer catch.
                var colDefs = _columnBuilder(selected);
                var items = _itemsSource as IEnumerable;
                // A null or non-enumerable source gives an empty list, so the table shows only its
                // header row.
                var allItems = items?.Cast<object>().ToList() ?? new List<object>();
                // The preview is limited to 20 rows to keep rebuilds cheap. The total lines still
                // show the full TotalElementos.
                var previewItems = allItems.Take(20).ToList();

                // The width passed is the page width minus side margins, the same value
                // GenerateFullDocument uses, so column widths match the printout.
                var table = BuildPreviewTable(previewItems, selected, colDefs, w - MargenIzq - MargenDer);
                panel.Children.Add(table);

                // Footer with the total on the left and a fixed label on the right, separated by a
                // star column that takes the remaining width.
                if (IncluirTotal)
                {
                    var footerGrid = new Grid { Margin = new Thickness(0, 4, 0, 0) };
                    footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                    footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                    var totalBlock = new TextBlock
                    {
                        Text = $"Total: {TotalElementos}",
                        FontSize = Math.Max(6, FontSizeTabla - 1),
                        FontWeight = FontWeights.SemiBold
                    };
                    Grid.SetColumn(totalBlock, 0);
                    footerGrid.Children.Add(totalBlock);

                    var clubBlock = new TextBlock
                    {
                        Text = "ClubManager",
                        FontSize = Math.Max(6, FontSizeTabla - 2),
                        Foreground = Brushes.Gray
                    };
                    Grid.SetColumn(clubBlock, 2);
                    footerGrid.Children.Add(clubBlock);
                    panel.Children.Add(footerGrid);
                }

                // A FixedPage needs a PageContent wrapper before it can be added to
                // FixedDocument.Pages.
                page.Children.Add(panel);
                var pageContent = new PageContent { Child = page };
                doc.Pages.Add(pageContent);

                PreviewDocument = doc;
            }
            catch (Exception)
            {
                // Any rendering error leaves no preview rather than a partial one.
                PreviewDocument = null;
            }
        }

        /// <summary>
        /// Lays out a bordered grid with one fixed-width column per selected column, a header row
        /// and one row per item. Cell text comes from the accessor map, and a missing accessor, a
        /// null value or a failing accessor each map to a fixed text, so one bad cell never aborts
        /// the table.
        /// </summary>
        private UIElement BuildPreviewTable(
            List<object> items,
            List<PrintColumnDefinition> selectedCols,
            Dictionary<string, Func<object, object>> colDefs,
            double tableWidth)
        {
            var border = new Border
            {
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(1),
                Margin = new Thickness(0, 2, 0, 2)
            };

            var grid = new Grid();
            int colCount = selectedCols.Count;
            // Columns share the width equally but never go below 30. 1043 / 8 gives 130.375 each,
            // while 40 columns would give 26.075 and be raised to 30, making a 1200-wide table
            // wider than the panel.
            double colWidth = Math.Max(30, tableWidth / colCount);

            // Pixel widths are used rather than star widths, so the same layout results whether or
            // not the grid is measured inside a panel.
            for (int i = 0; i < colCount; i++)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(colWidth, GridUnitType.Pixel) });

            // Row 0 is the header. Item rows therefore start at index 1, which is why cells use r
            // + 1.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < colCount; i++)
            {
                var headerBorder = new Border
                {
                    Background = new SolidColorBrush(Color.FromRgb(220, 220, 220)),
                    BorderBrush = Brushes.Black,
                    BorderThickness = new Thickness(0, 0, i < colCount - 1 ? 1 : 0, 1),
                    Padding = new Thickness(2, 1, 2, 1),
                    Child = new TextBlock
                    {
                        Text = selectedCols[i].DisplayName,
                        FontWeight = FontWeights.Bold,
                        FontSize = Math.Max(5, FontSizeTabla - 1),
                        TextTrimming = TextTrimming.CharacterEllipsis,
                        HorizontalAlignment = HorizontalAlignment.Center
                    }
                };
                Grid.SetColumn(headerBorder, i);
                Grid.SetRow(headerBorder, 0);
                grid.Children.Add(headerBorder);
            }

            // An empty item list leaves just the header row.
            for (int r = 0; r < items.Count; r++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                var item = items[r];
                for (int c = 0; c < colCount; c++)
                {
                    string key = selectedCols[c].Key;
                    string text = "";
                    try
                    {
                        // A key missing from the map gives an empty cell. A null value also
                        // becomes empty, and any exception from the accessor (e.g. a cast to the
                        // wrong item type) shows "-".
                        if (colDefs.TryGetValue(key, out var accessor))
                            text = accessor(item)?.ToString() ?? "";
                    }
                    catch { text = "-"; }

                    // Even rows are white and odd rows slightly grey, so rows alternate starting
                    // with white for the first item.
                    var cellBorder = new Border
                    {
                        Background = r % 2 == 0 ? Brushes.White : new SolidColorBrush(Color.FromRgb(250, 250, 250)),
                        BorderBrush = Brushes.LightGray,
                        BorderThickness = new Thickness(0, 0, c < colCount - 1 ? 1 : 0, 0.5),
                        Padding = new Thickness(2, 1, 2, 1),
                        Child = new TextBlock
                        {
                            Text = text,
                            FontSize = Math.Max(5, FontSizeTabla - 1),
                            TextTrimming = TextTrimming.CharacterEllipsis
                        }
                    };
                    Grid.SetColumn(cellBorder, c);
                    Grid.SetRow(cellBorder, r + 1);
                    grid.Children.Add(cellBorder);
                }
            }

            border.Child = grid;
            return border;
        }

        /// <summary>
        /// Page sizes in WPF units of 1/96 inch. A4 is 210 × 297 mm, which is about 794 × 1123, and
        /// "Horizontal" swaps them to 1123 × 794. Any paper name other than A4 or A5 gets Letter
        /// (8.5 × 11 in = 816 × 1056).
        /// </summary>
        private void GetPageDimensions(out double w, out double h)
        {
            if (TamañoPapel == "A4")
            {
                if (Orientacion == "Horizontal") { w = 1123; h = 794; }
                else { w = 794; h = 1123; }
            }
            else if (TamañoPapel == "A5")
            {
                if (Orientacion == "Horizontal") { w = 794; h = 559; }
                else { w = 559; h = 794; }
            }
            else // Carta
            {
                if (Orientacion == "Horizontal") { w = 1056; h = 816; }
                else { w = 816; h = 1056; }
            }
        }

        /// <summary>
        /// Paginates all items into one page per itemsPerPage rows, each page with its own header,
        /// info line, table and footer. It returns null when no column is selected, when there are
        /// no items or when anything throws, so callers must check the result before printing.
        /// </summary>
        public FixedDocument? GenerateFullDocument()
        {
            try
            {
                var selected = AvailableColumns.Where(c => c.IsSelected).OrderBy(c => c.Order).ToList();
                // Null with no selected columns, matching the disabled state of ImprimirCommand.
                if (!selected.Any()) return null;

                var config = _configuracionService?.GetConfiguracion();
                GetPageDimensions(out double pageWidth, out double pageHeight);
                var colDefs = _columnBuilder(selected);

                var items = _itemsSource as IEnumerable;
                var allItems = items?.Cast<object>().ToList() ?? new List<object>();
                // Unlike the preview, an empty source produces no document at all rather than a
                // page with an empty table.
                if (!allItems.Any()) return null;

                // The row count per page is estimated from the font size, not measured, so very
                // long wrapped text can still overflow a page.
                var itemsPerPage = CalculateItemsPerPage(pageHeight);
                // Pages are rounded up: 95 items at 40 per page gives 2.375, so 3 pages, with the
                // last holding 15 rows.
                var totalPages = Math.Max(1, (int)Math.Ceiling((double)allItems.Count / itemsPerPage));
                var doc = new FixedDocument();

                for (int page = 0; page < totalPages; page++)
                {
                    var pageElement = new FixedPage { Width = pageWidth, Height = pageHeight };
                    var panel = new StackPanel
                    {
                        Margin = new Thickness(MargenIzq, MargenSup, MargenDer, MargenInf),
                        Width = pageWidth - MargenIzq - MargenDer
                    };

                    // Page numbers are 1-based, and the header shows them only when there is more
                    // than one page.
                    BuildPageHeader(panel, config, page + 1, totalPages, pageWidth);
                    // The filter or total line is repeated on every page, not just the first.
                    BuildPageInfo(panel);

                    // Skip/Take slices the materialised list, so page 2 of 40 per page takes items
                    // 40 to 79.
                    int start = page * itemsPerPage;
                    var pageItems = allItems.Skip(start).Take(itemsPerPage).ToList();
                    var table = BuildPreviewTable(pageItems, selected, colDefs, pageWidth - MargenIzq - MargenDer);
                    panel.Children.Add(table);

                    // The footer carries the overall total, not a per-page count.
                    BuildPageFooter(panel, page + 1, totalPages);

                    pageElement.Children.Add(panel);
                    doc.Pages.Add(new PageContent { Child = pageElement });
                }

                return doc;
            }
            catch (Exception)
            {
                // Any failure returns null rather than a partial document.
                return null;
            }
        }

        /// <summary>
        /// Estimates how many table rows fit under the header within the vertical margins.
        /// Horizontal A4 (794 high) with font 9: row height max(12, 16) = 16, space 794 - 60 - 40 -
        /// 40 = 654, so 654 / 16 = 40.875 gives 40 rows.
        /// </summary>
        private int CalculateItemsPerPage(double pageHeight)
        {
            // A fixed allowance for the header, info line and footer, not a measured height.
            double headerHeight = 60;
            // Font size plus 7 approximates text plus padding and border. The floor of 12 applies
            // when the font is 5 or less.
            double rowHeight = Math.Max(12, FontSizeTabla + 7);
            double available = pageHeight - headerHeight - MargenSup - MargenInf;
            // At least 10 rows per page even when margins leave little or negative space. This
            // also keeps the page-count division away from zero.
            return Math.Max(10, (int)(available / rowHeight));
        }

        /// <summary>
        /// Adds the per-page header: the date on the left, the cleaned title and optional club name
        /// in the middle, and "page/total" on the right. The title is always present here, unlike
        /// the preview header. pageWidth is accepted but not used; the star columns split the panel
        /// width.
        /// </summary>
        private void BuildPageHeader(StackPanel panel, Configuracion? config, int page, int total, double pageWidth)
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            // DateTime.Now is read for each page, so pages built across a minute boundary can show
            // different times.
            if (IncluirFechaHora)
            {
                var fechaBlock = new TextBlock
                {
                    Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm"),
                    FontSize = Math.Max(8, FontSizeEncabezado - 4),
                    Foreground = Brushes.Gray
                };
                Grid.SetColumn(fechaBlock, 0);
                grid.Children.Add(fechaBlock);
            }

            // Same prefix removal as in RefreshPreview. The two lists must stay identical for the
            // preview and print to show the same title.
            string cleanTitle = Titulo.Replace("👤 ", "").Replace("👥 ", "").Replace("🏆 ", "").Replace("⚽ ", "")
                .Replace("🎟️ ", "").Replace("📢 ", "").Replace("🤝 ", "").Replace("🏟️ ", "").Replace("🧾 ", "").Replace("🎫 ", "").Replace("🎓 ", "");
            var titleStack = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
            titleStack.Children.Add(new TextBlock
            {
                Text = cleanTitle,
                FontSize = FontSizeEncabezado,
                FontWeight = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            });
            
            if (IncluirNombreClub && config != null)
            {
                titleStack.Children.Add(new TextBlock
                {
                    Text = config.NombreClub,
                    FontSize = Math.Max(9, FontSizeEncabezado - 2),
                    FontWeight = FontWeights.SemiBold,
                    Foreground = Brushes.DarkBlue,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Margin = new Thickness(0, -2, 0, 0)
                });
            }

            Grid.SetColumn(titleStack, 1);
            grid.Children.Add(titleStack);

            // A single-page document has no page counter, e.g. "2/3" appears only when total is 3.
            if (total > 1)
            {
                var pageBlock = new TextBlock
                {
                    Text = $"{page}/{total}",
                    FontSize = Math.Max(8, FontSizeEncabezado - 4),
                    Foreground = Brushes.Gray,
                    HorizontalAlignment = HorizontalAlignment.Right
                };
                Grid.SetColumn(pageBlock, 2);
                grid.Children.Add(pageBlock);
            }

            panel.Children.Add(grid);
        }

        /// <summary>
        /// Adds the same filter-or-total line as the preview, with font floors of 8 instead of 6.
        /// </summary>
        private void BuildPageInfo(StackPanel panel)
        {
            // "Sin filtros" is treated like an empty filter text, so it never appears in print.
            if (IncluirFiltros && !string.IsNullOrEmpty(Filtros) && Filtros != "Sin filtros")
            {
                panel.Children.Add(new TextBlock
                {
                    Text = $"Total: {TotalElementos} · Filtros: {Filtros}",
                    FontSize = Math.Max(8, FontSizeTabla - 1),
                    Foreground = Brushes.DarkBlue,
                    Margin = new Thickness(0, 3, 0, 3),
                    TextWrapping = TextWrapping.Wrap
                });
            }
            else if (IncluirTotal)
            {
                panel.Children.Add(new TextBlock
                {
                    Text = $"Total: {TotalElementos}",
                    FontSize = Math.Max(8, FontSizeTabla - 1),
                    FontWeight = FontWeights.SemiBold,
                    Margin = new Thickness(0, 3, 0, 3)
                });
            }
        }

        /// <summary>
        /// Adds the footer total and fixed label to each page. Its font is FontSizeTabla - 2 with a
        /// floor of 7, which is smaller than the preview's footer.
        /// </summary>
        private void BuildPageFooter(StackPanel panel, int page, int total)
        {
            // The footer exists only to show the total, so with IncluirTotal off nothing is added.
            if (!IncluirTotal) return;

            var footerGrid = new Grid { Margin = new Thickness(0, 4, 0, 0) };
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var totalBlock = new TextBlock
            {
                Text = $"Total: {TotalElementos}",
                FontSize = Math.Max(7, FontSizeTabla - 2),
                FontWeight = FontWeights.SemiBold
            };
            Grid.SetColumn(totalBlock, 0);
            footerGrid.Children.Add(totalBlock);

            var clubBlock = new TextBlock
            {
                Text = "ClubManager",
                FontSize = Math.Max(7, FontSizeTabla - 2),
                Foreground = Brushes.Gray
            };
            Grid.SetColumn(clubBlock, 2);
            footerGrid.Children.Add(clubBlock);

            panel.Children.Add(footerGrid);
        }

        /// <summary>
        /// Default member columns for the full member list. Keys must match the switch in
        /// BuildAbonadoColumnFuncs, and the incrementing order gives 0 to 15 in list order.
        /// </summary>
        public static List<PrintColumnDefinition> GetAbonadoColumns()
        {
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="NumeroSocio",      DisplayName="Nº Socio",        Category="Identificación", IsSelected=true,  Order=order++ },
                new() { Key="NombreCompleto",   DisplayName="Nombre Completo", Category="Identificación", IsSelected=true,  Order=order++ },
                new() { Key="DNI",              DisplayName="DNI",             Category="Identificación", IsSelected=true,  Order=order++ },
                new() { Key="Telefono",         DisplayName="Teléfono",        Category="Contacto",       IsSelected=true,  Order=order++ },
                new() { Key="Email",            DisplayName="Email",           Category="Contacto",       IsSelected=false, Order=order++ },
                new() { Key="Direccion",        DisplayName="Dirección",       Category="Contacto",       IsSelected=false, Order=order++ },
                new() { Key="FechaNacimiento",  DisplayName="Fecha Nacimiento",Category="Personal",       IsSelected=false, Order=order++ },
                new() { Key="Gestor",           DisplayName="Gestor",          Category="Gestión",        IsSelected=true,  Order=order++ },
                new() { Key="Peña",             DisplayName="Peña",            Category="Gestión",        IsSelected=true,  Order=order++ },
                new() { Key="TipoAbono",        DisplayName="Tipo Abono",      Category="Gestión",        IsSelected=true,  Order=order++ },
                new() { Key="CodigoBarras",     DisplayName="Código Barras",   Category="Identificación", IsSelected=false, Order=order++ },
                new() { Key="Pagado",           DisplayName="Pagado",          Category="Estado",         IsSelected=true,  Order=order++ },
                new() { Key="Impreso",          DisplayName="Impreso",         Category="Estado",         IsSelected=true,  Order=order++ },
                new() { Key="Estado",           DisplayName="Estado",          Category="Estado",         IsSelected=false, Order=order++ },
                new() { Key="Observaciones",    DisplayName="Observaciones",   Category="Extras",         IsSelected=false, Order=order++ },
                new() { Key="FechaCreacion",    DisplayName="Fecha Creación",  Category="Sistema",        IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Maps each selected member column to an accessor that casts the item to
        /// AbonadoSelectableViewModel and reads its Abonado. Any other item type throws inside the
        /// accessor, and BuildPreviewTable prints "-".
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildAbonadoColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            // Unselected columns get no accessor, so a caller that passes unfiltered columns still
            // builds only what is printed.
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                // Known keys read a field and replace null text with "-". Any other key, such as a
                // campaign column, gets a fallback accessor from BuildCampaignFunc;
                // AddCampaignFuncs can then replace that entry.
                Func<object, object> fn = col.Key switch
                {
                    "NumeroSocio"    => o => ((AbonadoSelectableViewModel)o).Abonado.NumeroSocio,
                    "NombreCompleto" => o => ((AbonadoSelectableViewModel)o).Abonado.NombreCompleto,
                    "DNI"            => o => ((AbonadoSelectableViewModel)o).Abonado.DNI ?? "-",
                    "Telefono"       => o => ((AbonadoSelectableViewModel)o).Abonado.Telefono ?? "-",
                    "Email"          => o => ((AbonadoSelectableViewModel)o).Abonado.Email ?? "-",
                    "Direccion"      => o => ((AbonadoSelectableViewModel)o).Abonado.Direccion ?? "-",
                    "FechaNacimiento"=> o => ((AbonadoSelectableViewModel)o).Abonado.FechaNacimiento.ToString("dd/MM/yyyy"),
                    "Gestor"         => o => ((AbonadoSelectableViewModel)o).Abonado.Gestor?.Nombre ?? "-",
                    "Peña"           => o => ((AbonadoSelectableViewModel)o).Abonado.Peña?.Nombre ?? "-",
                    "TipoAbono"      => o => ((AbonadoSelectableViewModel)o).Abonado.TipoAbono?.Nombre ?? "-",
                    "CodigoBarras"   => o => ((AbonadoSelectableViewModel)o).Abonado.CodigoBarras ?? "-",
                    "Pagado"         => o => ((AbonadoSelectableViewModel)o).Abonado.PagoTexto,
                    "Impreso"        => o => ((AbonadoSelectableViewModel)o).Abonado.Impreso ? "Sí" : "No",
                    "Estado"         => o => ((AbonadoSelectableViewModel)o).Abonado.EstadoTexto,
                    "Observaciones"  => o => ((AbonadoSelectableViewModel)o).Abonado.Observaciones ?? "-",
                    "FechaCreacion"  => o => ((AbonadoSelectableViewModel)o).Abonado.FechaCreacion.ToString("dd/MM/yyyy"),
                    _                => BuildCampaignFunc(col)
                };
                // The indexer overwrites, so if a key is listed twice the later column's accessor
                // wins.
                map[col.Key] = fn;
            }
            return map;
        }

        /// <summary>
        /// Fallback accessor for keys the member switch does not know. Both paths return "-" for
        /// every item; real campaign values are installed later by AddCampaignFuncs under the same
        /// key.
        /// </summary>
        private static Func<object, object> BuildCampaignFunc(PrintColumnDefinition col)
        {
            if (!col.IsCampaignColumn || !col.CampaignId.HasValue)
                return _ => "-";

            // Las columnas de campaña se resuelven en el ViewModel del padre que tiene los datos cargados
            return o => "-";
        }

        /// <summary>
        /// Manager columns, all selected by default, with keys matching BuildGestorColumnFuncs.
        /// </summary>
        public static List<PrintColumnDefinition> GetGestorColumns()
        {
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Nombre",           DisplayName="Nombre",          IsSelected=true, Order=order++ },
                new() { Key="TotalAbonados",    DisplayName="Total Abonados",  IsSelected=true, Order=order++ },
                new() { Key="AbonadosActivos",  DisplayName="Abonados Activos",IsSelected=true, Order=order++ },
                new() { Key="Estado",           DisplayName="Estado",          IsSelected=true, Order=order++ },
                new() { Key="FechaCreacion",    DisplayName="Fecha Creación",  IsSelected=true, Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for GestorExtendido items. Counts are returned as numbers and turned into text
        /// by BuildPreviewTable's ToString call.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildGestorColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Nombre"          => o => ((GestorExtendido)o).Nombre,
                    "TotalAbonados"   => o => ((GestorExtendido)o).TotalAbonados,
                    "AbonadosActivos" => o => ((GestorExtendido)o).AbonadosActivos,
                    "Estado"          => o => ((GestorExtendido)o).EstadoTexto,
                    "FechaCreacion"   => o => ((GestorExtendido)o).FechaCreacion.ToString("dd/MM/yyyy"),
                    _                 => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        /// <summary>
        /// Supporter-group columns, all selected by default, with keys matching
        /// BuildPeñaColumnFuncs.
        /// </summary>
        public static List<PrintColumnDefinition> GetPeñaColumns()
        {
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Nombre",           DisplayName="Nombre",          IsSelected=true, Order=order++ },
                new() { Key="TotalAbonados",    DisplayName="Total Abonados",  IsSelected=true, Order=order++ },
                new() { Key="AbonadosActivos",  DisplayName="Abonados Activos",IsSelected=true, Order=order++ },
                new() { Key="AbonadosPagados",  DisplayName="Abonados Pagados",IsSelected=true, Order=order++ },
                new() { Key="PorcentajePagados",DisplayName="% Pagados",       IsSelected=true, Order=order++ },
                new() { Key="Estado",           DisplayName="Estado",          IsSelected=true, Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for PeñaExtendida items. The percentage is formatted to one decimal with a
        /// sign, e.g. 66.666 becomes "66.7%" with the decimal separator of the current culture.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildPeñaColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Nombre"           => o => ((PeñaExtendida)o).Nombre,
                    "TotalAbonados"    => o => ((PeñaExtendida)o).TotalAbonados,
                    "AbonadosActivos"  => o => ((PeñaExtendida)o).AbonadosActivos,
                    "AbonadosPagados"  => o => ((PeñaExtendida)o).AbonadosPagados,
                    "PorcentajePagados"=> o => $"{((PeñaExtendida)o).PorcentajePagados:F1}%",
                    "Estado"           => o => ((PeñaExtendida)o).EstadisticaTexto,
                    _                  => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        /// <summary>
        /// Columns for general-ticket members, all selected by default.
        /// </summary>
        public static List<PrintColumnDefinition> GetAbonadoGeneralColumns()
        {
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="NumeroSocio",    DisplayName="Nº Socio",       IsSelected=true,  Order=order++ },
                new() { Key="Nombre",         DisplayName="Nombre",         IsSelected=true,  Order=order++ },
                new() { Key="Pagado",         DisplayName="Pagado",         IsSelected=true,  Order=order++ },
                new() { Key="Gestor",         DisplayName="Gestor",         IsSelected=true,  Order=order++ },
                new() { Key="CodigoBarras",   DisplayName="Código Barras",  IsSelected=true,  Order=order++ },
                new() { Key="Observaciones",  DisplayName="Observaciones",  IsSelected=true,  Order=order++ },
                new() { Key="FechaCreacion",  DisplayName="Fecha Creación", IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for AbonadoGeneralSelectableViewModel items. A blank name prints as "General",
        /// while the barcode is returned as is and prints empty if null.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildAbonadoGeneralColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "NumeroSocio"    => o => ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.NumeroSocio,
                    "Nombre"         => o => string.IsNullOrWhiteSpace(((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.Nombre) ? "General" : ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.Nombre,
                    "Pagado"         => o => ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.PagoTexto,
                    "Gestor"         => o => ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.Gestor?.Nombre ?? "-",
                    "CodigoBarras"   => o => ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.CodigoBarras,
                    "Observaciones"  => o => ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.Observaciones ?? "-",
                    "FechaCreacion"  => o => ((AbonadoGeneralSelectableViewModel)o).AbonadoGeneral.FechaCreacion.ToString("dd/MM/yyyy"),
                    _                => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        // ─── Lonas de Campo ───
        public static List<PrintColumnDefinition> GetLonasCampoColumns()
        {
            // Pitch-banner columns, all selected by default, with keys matching
            // BuildLonasCampoColumnFuncs.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Nombre",          DisplayName="Nombre",          IsSelected=true,  Order=order++ },
                new() { Key="Ubicacion",       DisplayName="Ubicación",       IsSelected=true,  Order=order++ },
                new() { Key="Estado",          DisplayName="Estado",          IsSelected=true,  Order=order++ },
                new() { Key="PrecioAnual",     DisplayName="Precio/Año",      IsSelected=true,  Order=order++ },
                new() { Key="Patrocinador",    DisplayName="Patrocinador",    IsSelected=true,  Order=order++ },
                new() { Key="Pagado",          DisplayName="Pagado",          IsSelected=true,  Order=order++ },
                new() { Key="PersonaContacto", DisplayName="Persona Contacto",IsSelected=true,  Order=order++ },
                new() { Key="Telefono",        DisplayName="Teléfono",        IsSelected=true,  Order=order++ },
                new() { Key="FechaCreacion",   DisplayName="Fecha Creación",  IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for LonaCampoExtendida items. Some values come from the wrapper and some from
        /// its inner LonaCampo.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildLonasCampoColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Nombre"          => o => ((LonaCampoExtendida)o).Nombre,
                    "Ubicacion"       => o => ((LonaCampoExtendida)o).UbicacionTexto,
                    "Estado"          => o => ((LonaCampoExtendida)o).EstadoTexto,
                    "PrecioAnual"     => o => (((LonaCampoExtendida)o).PrecioPorMes * 12).ToString("C"),
                    "Patrocinador"    => o => ((LonaCampoExtendida)o).PatrocinadorActual ?? "Sin asignar",
                    "Pagado"          => o => ((LonaCampoExtendida)o).LonaCampo.EstaPagado ? "Sí" : "No",
                    "PersonaContacto" => o => ((LonaCampoExtendida)o).PersonaContacto ?? "-",
                    "Telefono"        => o => ((LonaCampoExtendida)o).Telefono ?? "-",
                    "FechaCreacion"   => o => ((LonaCampoExtendida)o).LonaCampo.FechaCreacion.ToString("dd/MM/yyyy"),
                    _                 => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        // ─── Cartel Publicitario ───
        public static List<PrintColumnDefinition> GetCartelPublicitarioColumns()
        {
            // Advertising-board columns, all selected by default.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Nombre",          DisplayName="Nombre",          IsSelected=true,  Order=order++ },
                new() { Key="Tipo",            DisplayName="Tipo",            IsSelected=true,  Order=order++ },
                new() { Key="DNI_CIF",         DisplayName="DNI/CIF",         IsSelected=true,  Order=order++ },
                new() { Key="Email",           DisplayName="Email",           IsSelected=true,  Order=order++ },
                new() { Key="Telefono",        DisplayName="Teléfono",        IsSelected=true,  Order=order++ },
                new() { Key="MontoAnual",      DisplayName="Monto Anual",     IsSelected=true,  Order=order++ },
                new() { Key="Estado",          DisplayName="Estado",          IsSelected=true,  Order=order++ },
                new() { Key="Pago",            DisplayName="Pago",            IsSelected=true,  Order=order++ },
                new() { Key="PersonaContacto", DisplayName="Persona Contacto",IsSelected=true,  Order=order++ },
                new() { Key="FechaCreacion",   DisplayName="Fecha Creación",  IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for CartelPublicitarioExtendido items. Missing contact fields print "-", and
        /// money and status come as preformatted text from the wrapper.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildCartelPublicitarioColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Nombre"          => o => ((CartelPublicitarioExtendido)o).NombreCompleto,
                    "Tipo"            => o => ((CartelPublicitarioExtendido)o).TipoTexto,
                    "DNI_CIF"         => o => ((CartelPublicitarioExtendido)o).CartelPublicitario.DNI_CIF ?? "-",
                    "Email"           => o => ((CartelPublicitarioExtendido)o).CartelPublicitario.Email ?? "-",
                    "Telefono"        => o => ((CartelPublicitarioExtendido)o).CartelPublicitario.Telefono ?? "-",
                    "MontoAnual"      => o => ((CartelPublicitarioExtendido)o).MontoFormateado,
                    "Estado"          => o => ((CartelPublicitarioExtendido)o).EstadoTexto,
                    "Pago"            => o => ((CartelPublicitarioExtendido)o).PagoTexto,
                    "PersonaContacto" => o => ((CartelPublicitarioExtendido)o).CartelPublicitario.PersonaContacto ?? "-",
                    "FechaCreacion"   => o => ((CartelPublicitarioExtendido)o).CartelPublicitario.FechaCreacion.ToString("dd/MM/yyyy"),
                    _                 => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        // ─── Patrocinador ───
        public static List<PrintColumnDefinition> GetPatrocinadorColumns()
        {
            // Sponsor columns, all selected by default.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Nombre",          DisplayName="Nombre",          IsSelected=true,  Order=order++ },
                new() { Key="Tipo",            DisplayName="Tipo",            IsSelected=true,  Order=order++ },
                new() { Key="Email",           DisplayName="Email",           IsSelected=true,  Order=order++ },
                new() { Key="Telefono",        DisplayName="Teléfono",        IsSelected=true,  Order=order++ },
                new() { Key="MontoAnual",      DisplayName="Monto Anual",     IsSelected=true,  Order=order++ },
                new() { Key="Estado",          DisplayName="Estado",          IsSelected=true,  Order=order++ },
                new() { Key="Pago",            DisplayName="Pago",            IsSelected=true,  Order=order++ },
                new() { Key="PersonaContacto", DisplayName="Persona Contacto",IsSelected=true,  Order=order++ },
                new() { Key="FechaCreacion",   DisplayName="Fecha Creación",  IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for PatrocinadorExtendido items, reading contact data from the inner
        /// Patrocinador and formatted texts from the wrapper.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildPatrocinadorColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Nombre"          => o => ((PatrocinadorExtendido)o).Nombre,
                    "Tipo"            => o => ((PatrocinadorExtendido)o).TipoTexto,
                    "Email"           => o => ((PatrocinadorExtendido)o).Patrocinador.Email ?? "-",
                    "Telefono"        => o => ((PatrocinadorExtendido)o).Patrocinador.Telefono ?? "-",
                    "MontoAnual"      => o => ((PatrocinadorExtendido)o).MontoFormateado,
                    "Estado"          => o => ((PatrocinadorExtendido)o).EstadoTexto,
                    "Pago"            => o => ((PatrocinadorExtendido)o).PagoTexto,
                    "PersonaContacto" => o => ((PatrocinadorExtendido)o).Patrocinador.PersonaContacto ?? "-",
                    "FechaCreacion"   => o => ((PatrocinadorExtendido)o).Patrocinador.FechaCreacion.ToString("dd/MM/yyyy"),
                    _                 => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        // ─── Accesos Abonados ───
        public static List<PrintColumnDefinition> GetAccesosAbonadosColumns()
        {
            // Member access-log columns. Date, time and notes start unselected.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="NumeroSocio",  DisplayName="Nº Socio",       IsSelected=true,  Order=order++ },
                new() { Key="NombreCompleto",DisplayName="Nombre Completo",IsSelected=true,  Order=order++ },
                new() { Key="DNI",           DisplayName="DNI",             IsSelected=true,  Order=order++ },
                new() { Key="TipoAbono",     DisplayName="Tipo Abono",     IsSelected=true,  Order=order++ },
                new() { Key="Peña",          DisplayName="Peña",            IsSelected=true,  Order=order++ },
                new() { Key="TipoAcceso",    DisplayName="Tipo",            IsSelected=true,  Order=order++ },
                new() { Key="Fecha",         DisplayName="Fecha",          IsSelected=false, Order=order++ },
                new() { Key="Hora",          DisplayName="Hora",           IsSelected=false, Order=order++ },
                new() { Key="Observaciones", DisplayName="Observaciones",   IsSelected=false, Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for RegistroAcceso items. Date and time come from one FechaHora value
        /// formatted two ways, and blank notes print "-".
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildAccesosAbonadosColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "NumeroSocio"    => o => ((RegistroAcceso)o).NumeroSocioTexto,
                    "NombreCompleto" => o => ((RegistroAcceso)o).NombreAbonado,
                    "DNI"            => o => ((RegistroAcceso)o).DNITexto,
                    "TipoAbono"      => o => ((RegistroAcceso)o).TipoAbonoTexto,
                    "Peña"           => o => ((RegistroAcceso)o).PeñaTexto,
                    "TipoAcceso"     => o => ((RegistroAcceso)o).TipoAcceso,
                    "Fecha"          => o => ((RegistroAcceso)o).FechaHora.ToString("dd/MM/yyyy"),
                    "Hora"           => o => ((RegistroAcceso)o).FechaHora.ToString("HH:mm:ss"),
                    "Observaciones"  => o => string.IsNullOrWhiteSpace(((RegistroAcceso)o).Observaciones) ? "-" : ((RegistroAcceso)o).Observaciones,
                    _                => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        // ─── Accesos Entradas ───
        public static List<PrintColumnDefinition> GetAccesosEntradasColumns()
        {
            // Ticket access-log columns, all selected by default.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Fecha",          DisplayName="Fecha",         IsSelected=true,  Order=order++ },
                new() { Key="Hora",           DisplayName="Hora",          IsSelected=true,  Order=order++ },
                new() { Key="CodigoEntrada",  DisplayName="Código Entrada",IsSelected=true,  Order=order++ },
                new() { Key="TipoEntrada",    DisplayName="Tipo Entrada",  IsSelected=true,  Order=order++ },
                new() { Key="TipoAcceso",     DisplayName="Tipo",          IsSelected=true,  Order=order++ },
                new() { Key="Observaciones",  DisplayName="Observaciones",  IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for RegistroAcceso rows of ticket entries.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildAccesosEntradasColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Fecha"         => o => ((RegistroAcceso)o).FechaHora.ToString("dd/MM/yyyy"),
                    "Hora"          => o => ((RegistroAcceso)o).FechaHora.ToString("HH:mm:ss"),
                    "CodigoEntrada" => o => ((RegistroAcceso)o).CodigoEntrada,
                    "TipoEntrada"   => o => string.IsNullOrWhiteSpace(((RegistroAcceso)o).TipoEntrada) ? (((RegistroAcceso)o).TipoEntradaNombre ?? "-") : ((RegistroAcceso)o).TipoEntrada,
                    "TipoAcceso"    => o => ((RegistroAcceso)o).TipoAcceso,
                    "Observaciones" => o => string.IsNullOrWhiteSpace(((RegistroAcceso)o).Observaciones) ? "-" : ((RegistroAcceso)o).Observaciones,
                    _               => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }
        // ─── Campañas ───
        public static List<PrintColumnDefinition> BuildCampaignColumns(IEnumerable<Campana> campanas, int startOrder)
        {
            // Creates one unselected column per active campaign. Inactive campaigns are skipped,
            // so their stored selections are ignored by ApplyStoredConfig.
            var list = new List<PrintColumnDefinition>();
            foreach (var c in campanas.Where(x => x.Activa))
            {
                // The key embeds the campaign Id, e.g. Id 7 gives "Campana_7", which is how saved
                // choices and accessors find the column again. Order continues from startOrder,
                // e.g. 16 after the 16 member columns.
                list.Add(new PrintColumnDefinition
                {
                    Key = $"Campana_{c.Id}",
                    DisplayName = "🏷️ " + c.Nombre,
                    Category = "Campañas",
                    IsSelected = false,
                    Order = startOrder++,
                    IsCampaignColumn = true,
                    CampaignId = c.Id
                });
            }
            return list;
        }

        /// <summary>
        /// Installs the real accessors for selected campaign columns into an existing map,
        /// overwriting entries with the same key. Run after BuildAbonadoColumnFuncs, it replaces
        /// that method's "-" fallbacks. The lookup table is keyed first by member Id, then by
        /// campaign Id.
        /// </summary>
        public static void AddCampaignFuncs(
            Dictionary<string, Func<object, object>> map,
            List<PrintColumnDefinition> campaignCols,
            Dictionary<int, Dictionary<int, string>> seleccionesPorAbonado)
        {
            // Columns without a CampaignId are skipped, so they keep whatever accessor the map
            // already had.
            foreach (var col in campaignCols.Where(c => c.IsSelected && c.CampaignId.HasValue))
            {
                // Copied into a local so each lambda captures its own campaign Id rather than the
                // loop variable.
                int cid = col.CampaignId!.Value;
                map[col.Key] = o =>
                {
                    // Items must be AbonadoSelectableViewModel. Any other type throws here and the
                    // table shows "-".
                    int abonadoId = ((AbonadoSelectableViewModel)o).Abonado.Id;
                    if (seleccionesPorAbonado.TryGetValue(abonadoId, out var dict) &&
                        dict.TryGetValue(cid, out var valor))
                        return valor;
                    // A member with no entry, or no value for this campaign, prints "-".
                    return "-";
                };
            }
        }

        // ─── Tipos de Abono ───
        public static List<PrintColumnDefinition> GetTiposAbonoColumns()
        {
            // Membership-type columns, all selected by default.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="Nombre",        DisplayName="Nombre",         IsSelected=true,  Order=order++ },
                new() { Key="Descripcion",   DisplayName="Descripción",    IsSelected=true,  Order=order++ },
                new() { Key="Precio",        DisplayName="Precio",         IsSelected=true,  Order=order++ },
                new() { Key="TotalAbonados", DisplayName="Abonados",       IsSelected=true,  Order=order++ },
                new() { Key="Ingresos",      DisplayName="Ingresos Est.",  IsSelected=true,  Order=order++ },
                new() { Key="FechaCreacion", DisplayName="Fecha Creación", IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for TipoAbonoExtendido items. Price and income come preformatted, the member
        /// count as a number, and a null description as "-".
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildTiposAbonoColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                Func<object, object> fn = col.Key switch
                {
                    "Nombre"        => o => ((TipoAbonoExtendido)o).Nombre,
                    "Descripcion"   => o => ((TipoAbonoExtendido)o).Descripcion ?? "-",
                    "Precio"        => o => ((TipoAbonoExtendido)o).PrecioFormateado,
                    "TotalAbonados" => o => ((TipoAbonoExtendido)o).TotalAbonados,
                    "Ingresos"      => o => ((TipoAbonoExtendido)o).IngresosFormateados,
                    "FechaCreacion" => o => ((TipoAbonoExtendido)o).FechaCreacion.ToString("dd/MM/yyyy"),
                    _               => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }

        // ─── Escuelas ───
        public static List<PrintColumnDefinition> GetEscuelasColumns()
        {
            // School student columns. Tutor email, address, teacher and status start unselected.
            int order = 0;
            return new List<PrintColumnDefinition>
            {
                new() { Key="NumeroAlumno",     DisplayName="Nº",             IsSelected=true,  Order=order++ },
                new() { Key="NombreCompleto",   DisplayName="Nombre Completo",IsSelected=true,  Order=order++ },
                new() { Key="DNI",              DisplayName="DNI",             IsSelected=true,  Order=order++ },
                new() { Key="Categoria",        DisplayName="Categoría",       IsSelected=true,  Order=order++ },
                new() { Key="Edad",             DisplayName="Edad",            IsSelected=true,  Order=order++ },
                new() { Key="Tutor",            DisplayName="Tutor",           IsSelected=true,  Order=order++ },
                new() { Key="Telefono",         DisplayName="Teléfono",        IsSelected=true,  Order=order++ },
                new() { Key="EmailTutor",       DisplayName="Email Tutor",     IsSelected=false, Order=order++ },
                new() { Key="Direccion",        DisplayName="Dirección",       IsSelected=false, Order=order++ },
                new() { Key="Profesor",         DisplayName="Profesor",        IsSelected=false, Order=order++ },
                new() { Key="Pagado",           DisplayName="Pagado",          IsSelected=true,  Order=order++ },
                new() { Key="Impreso",          DisplayName="Impreso",         IsSelected=true,  Order=order++ },
                new() { Key="Estado",           DisplayName="Estado",          IsSelected=false, Order=order++ },
                new() { Key="FechaCreacion",    DisplayName="Fecha Creación",  IsSelected=true,  Order=order++ },
            };
        }

        /// <summary>
        /// Accessors for AlumnoEscuelaSelectableViewModel items, reading from the wrapped Alumno.
        /// </summary>
        public static Dictionary<string, Func<object, object>> BuildEscuelasColumnFuncs(List<PrintColumnDefinition> selected)
        {
            var map = new Dictionary<string, Func<object, object>>();
            foreach (var col in selected.Where(c => c.IsSelected))
            {
                // Phone reads the tutor's phone number, and a boolean printed flag becomes "Sí" or
                // "No".
                Func<object, object> fn = col.Key switch
                {
                    "NumeroAlumno"   => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.NumeroAlumno,
                    "NombreCompleto" => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.NombreCompleto,
                    "DNI"            => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.DNI ?? "-",
                    "Categoria"      => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.Categoria,
                    "Edad"           => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.Edad,
                    "Tutor"          => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.NombreTutor ?? "-",
                    "Telefono"       => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.TelefonoTutor ?? "-",
                    "EmailTutor"     => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.EmailTutor ?? "-",
                    "Direccion"      => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.Direccion ?? "-",
                    "Profesor"       => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.Profesor ?? "-",
                    "Pagado"         => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.PagoTexto,
                    "Impreso"        => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.Impreso ? "Sí" : "No",
                    "Estado"         => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.EstadoTexto,
                    "FechaCreacion"  => o => ((AlumnoEscuelaSelectableViewModel)o).Alumno.FechaCreacion.ToString("dd/MM/yyyy"),
                    _                => o => "-"
                };
                map[col.Key] = fn;
            }
            return map;
        }
    }
}
