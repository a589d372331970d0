namespace ClubManager.ViewModels
{
    /// <summary>
    /// A tile placed on the dashboard: the catalogue entry it came from (WidgetInfo, by Id), its
    /// cell position and span, and its current value. DashboardViewModel stores the whole set as
    /// JSON per user, so every member is settable; position, span and Valor notify because they
    /// change while the tile is on screen.
    /// </summary>
    public class DashboardWidget : BaseViewModel
    {
        private string _id = "";
        private string _icono = "";
        private string _titulo = "";
        private string _subtitulo = "";
        private string _background = "#3B82F6";
        private string _foreground = "White";
        private int _columna;
        private int _fila;
        private int _columnSpan = 1;
        private int _rowSpan = 1;
        private object? _valor;

        public string Id { get => _id; set => SetProperty(ref _id, value); }
        public string Icono { get => _icono; set => SetProperty(ref _icono, value); }
        public string Titulo { get => _titulo; set => SetProperty(ref _titulo, value); }
        public string Subtitulo { get => _subtitulo; set => SetProperty(ref _subtitulo, value); }
        public string Background { get => _background; set => SetProperty(ref _background, value); }
        public string Foreground { get => _foreground; set => SetProperty(ref _foreground, value); }
        public int Columna { get => _columna; set => SetProperty(ref _columna, value); }
        public int Fila { get => _fila; set => SetProperty(ref _fila, value); }
        public int ColumnSpan { get => _columnSpan; set => SetProperty(ref _columnSpan, value); }
        public int RowSpan { get => _rowSpan; set => SetProperty(ref _rowSpan, value); }

        /// <summary>
        /// Whatever the catalogue's GetValor returns (a count, a sum, a text or a list). Read back
        /// from JSON it is a JsonElement until ActualizarValoresWidgets recomputes it.
        /// </summary>
        public object? Valor { get => _valor; set => SetProperty(ref _valor, value); }
    }
}
