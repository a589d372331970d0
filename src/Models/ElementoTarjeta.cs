/*
 * Defines the elements of a card or ticket design: a base class with position, size, stacking,
 * visibility, lock, opacity and rotation, and four subclasses for text, images, barcodes and
 * data-bound fields, each of which sets its display name into Tipo from its constructor. Each
 * property of these classes goes through SetProperty, so PropertyChanged fires once per actual
 * change. Colours cross JSON through ColorJsonConverter as hex strings, and Clone yields a copy
 * that shares no subscribers with its source.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Media;
using Color = System.Windows.Media.Color;

namespace ClubManager.Models
{
    /// <summary>
    /// Elemento del diseño de una tarjeta o entrada. Posición y tamaño en píxeles WPF (96 dpi).
    /// En JSON cada subtipo se guarda con el discriminador "$type" (Texto, Imagen, CodigoBarras,
    /// CampoDinamico), que va en primer lugar; un objeto sin discriminador, o con uno desconocido,
    /// se lee como ElementoTarjeta base (el diseñador lo dibuja como elemento no soportado).
    /// </summary>
    [JsonPolymorphic(
        TypeDiscriminatorPropertyName = "$type",
        IgnoreUnrecognizedTypeDiscriminators = true,
        UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToNearestAncestor)]
    [JsonDerivedType(typeof(ElementoTexto), "Texto")]
    [JsonDerivedType(typeof(ElementoImagen), "Imagen")]
    [JsonDerivedType(typeof(ElementoCodigoBarras), "CodigoBarras")]
    [JsonDerivedType(typeof(ElementoCampoDinamico), "CampoDinamico")]
    public class ElementoTarjeta : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by SetProperty through OnPropertyChanged; Clone clears it on the copy.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName lets each setter pass no name, so the event carries the property's own
        /// name.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // The null-conditional call means nothing is raised while there are no subscribers.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Asigna y notifica solo si el valor cambia.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            // EqualityComparer<T>.Default compares doubles, colours and strings by value, so
            // writing the value already held returns false and raises nothing; for doubles this
            // includes NaN, which Equals treats as equal to itself.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            // The result lets a setter do extra work only when the value really changed; the
            // setters here ignore it.
            return true;
        }

        /// <summary>
        /// Each new element gets a fresh GUID string; when read from JSON the stored Id replaces it
        /// through the public setter, so a design keeps its keys across save and load.
        /// </summary>
        private string _id = Guid.NewGuid().ToString();
        /// <summary>
        /// Clave del elemento en el diseñador (índice de visuales y suscripciones): única dentro
        /// del diseño.
        /// </summary>
        public string Id { get => _id; set => SetProperty(ref _id, value); }

        /// <summary>
        /// Set by each subclass constructor and written to JSON like any other property; a plain
        /// ElementoTarjeta starts with an empty string.
        /// </summary>
        private string _tipo = "";
        /// <summary>
        /// Nombre mostrado del tipo: "Texto", "Imagen", "Código de Barras" o "Campo Dinámico".
        /// </summary>
        public string Tipo { get => _tipo; set => SetProperty(ref _tipo, value); }

        private double _x;
        public double X { get => _x; set => SetProperty(ref _x, value); }

        private double _y;
        public double Y { get => _y; set => SetProperty(ref _y, value); }

        /// <summary>
        /// A new element is 100 by 30 pixels until resized.
        /// </summary>
        private double _ancho = 100;
        public double Ancho { get => _ancho; set => SetProperty(ref _ancho, value); }

        private double _alto = 30;
        public double Alto { get => _alto; set => SetProperty(ref _alto, value); }

        private int _zIndex;
        public int ZIndex { get => _zIndex; set => SetProperty(ref _zIndex, value); }

        private bool _visible = true;
        public bool Visible { get => _visible; set => SetProperty(ref _visible, value); }

        private bool _bloqueado;
        public bool Bloqueado { get => _bloqueado; set => SetProperty(ref _bloqueado, value); }

        private double _opacidad = 1.0;
        /// <summary>0 a 1.</summary>
        public double Opacidad { get => _opacidad; set => SetProperty(ref _opacidad, value); }

        private double _rotacion;
        /// <summary>Grados, en sentido horario, alrededor del centro.</summary>
        public double Rotacion { get => _rotacion; set => SetProperty(ref _rotacion, value); }

        /// <summary>
        /// Copia con el mismo Id y los mismos valores (todos son valores o cadenas, así que la
        /// copia es independiente). La copia no lleva los suscriptores de PropertyChanged.
        /// </summary>
        public virtual ElementoTarjeta Clone()
        {
            // MemberwiseClone copies every field of the runtime type, so the subclasses are copied
            // whole without overriding Clone; the Id is copied too, so a copy placed beside its
            // original needs a new Id to keep Ids unique within the design.
            var copia = (ElementoTarjeta)MemberwiseClone();
            // The event's delegate field is copied as well; clearing it keeps edits to the copy
            // from reaching the original's listeners.
            copia.PropertyChanged = null;
            return copia;
        }
    }

    public class ElementoTexto : ElementoTarjeta
    {
        public ElementoTexto()
        {
            // Runs before anyone can subscribe, so setting Tipo here raises an event with no
            // listeners.
            Tipo = "Texto";
        }

        private string _texto = "";
        public string Texto { get => _texto; set => SetProperty(ref _texto, value); }

        private string _fontFamily = "Arial";
        public string FontFamily { get => _fontFamily; set => SetProperty(ref _fontFamily, value); }

        private double _fontSize = 12;
        public double FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }

        private Color _color = Colors.Black;
        /// <summary>
        /// The attribute routes this colour through ColorJsonConverter for both reading and
        /// writing, as on the other colour properties of these classes.
        /// </summary>
        [JsonConverter(typeof(ColorJsonConverter))]
        public Color Color { get => _color; set => SetProperty(ref _color, value); }

        private bool _isBold;
        public bool IsBold { get => _isBold; set => SetProperty(ref _isBold, value); }

        private bool _isItalic;
        public bool IsItalic { get => _isItalic; set => SetProperty(ref _isItalic, value); }

        private bool _isUnderline;
        public bool IsUnderline { get => _isUnderline; set => SetProperty(ref _isUnderline, value); }

        private TextAlignment _textAlignment = TextAlignment.Left;
        public TextAlignment TextAlignment { get => _textAlignment; set => SetProperty(ref _textAlignment, value); }

        private bool _wordWrap = true;
        public bool WordWrap { get => _wordWrap; set => SetProperty(ref _wordWrap, value); }
    }

    public class ElementoImagen : ElementoTarjeta
    {
        public ElementoImagen()
        {
            Tipo = "Imagen";
        }

        private string? _dataUri;
        /// <summary>
        /// data:image/...;base64,... (o una ruta de archivo). Se copia también a ImagenesPlantilla,
        /// que la devuelve al cargar emparejando por Nombre.
        /// </summary>
        public string? DataUri { get => _dataUri; set => SetProperty(ref _dataUri, value); }

        private string _rutaImagen = "";
        public string RutaImagen { get => _rutaImagen; set => SetProperty(ref _rutaImagen, value); }

        private string? _nombre;
        public string? Nombre { get => _nombre; set => SetProperty(ref _nombre, value); }

        private bool _mantenerAspecto = true;
        public bool MantenerAspecto { get => _mantenerAspecto; set => SetProperty(ref _mantenerAspecto, value); }

        private double _redondez;
        public double Redondez { get => _redondez; set => SetProperty(ref _redondez, value); }

        private double _grosorBorde;
        public double GrosorBorde { get => _grosorBorde; set => SetProperty(ref _grosorBorde, value); }

        private Color _colorBorde = Colors.Transparent;
        [JsonConverter(typeof(ColorJsonConverter))]
        public Color ColorBorde { get => _colorBorde; set => SetProperty(ref _colorBorde, value); }
    }

    public class ElementoCodigoBarras : ElementoTarjeta
    {
        public ElementoCodigoBarras()
        {
            Tipo = "Código de Barras";
        }

        private string _tipoCodigo = "Code128";
        public string TipoCodigo { get => _tipoCodigo; set => SetProperty(ref _tipoCodigo, value); }

        private string _campoOrigen = "";
        /// <summary>Campo de datos que da el valor codificado (p. ej. "Entrada.CodigoBarras").</summary>
        public string CampoOrigen { get => _campoOrigen; set => SetProperty(ref _campoOrigen, value); }

        private bool _mostrarTexto = true;
        public bool MostrarTexto { get => _mostrarTexto; set => SetProperty(ref _mostrarTexto, value); }

        private string _fontFamily = "Consolas";
        public string FontFamily { get => _fontFamily; set => SetProperty(ref _fontFamily, value); }

        private double _fontSize = 10;
        public double FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }

        private Color _colorTexto = Colors.Black;
        [JsonConverter(typeof(ColorJsonConverter))]
        public Color ColorTexto { get => _colorTexto; set => SetProperty(ref _colorTexto, value); }

        private Color _colorFondo = Colors.White;
        [JsonConverter(typeof(ColorJsonConverter))]
        public Color ColorFondo { get => _colorFondo; set => SetProperty(ref _colorFondo, value); }
    }

    public class ElementoCampoDinamico : ElementoTarjeta
    {
        public ElementoCampoDinamico()
        {
            Tipo = "Campo Dinámico";
        }

        private string _campoOrigen = "";
        /// <summary>Clave del dato mostrado (p. ej. "Partido.NombreLocal", "NumeroSocio").</summary>
        public string CampoOrigen { get => _campoOrigen; set => SetProperty(ref _campoOrigen, value); }

        private string _fontFamily = "Arial";
        public string FontFamily { get => _fontFamily; set => SetProperty(ref _fontFamily, value); }

        private double _fontSize = 12;
        public double FontSize { get => _fontSize; set => SetProperty(ref _fontSize, value); }

        private Color _color = Colors.Black;
        [JsonConverter(typeof(ColorJsonConverter))]
        public Color Color { get => _color; set => SetProperty(ref _color, value); }

        private bool _isBold;
        public bool IsBold { get => _isBold; set => SetProperty(ref _isBold, value); }

        private bool _isItalic;
        public bool IsItalic { get => _isItalic; set => SetProperty(ref _isItalic, value); }

        private bool _isUnderline;
        public bool IsUnderline { get => _isUnderline; set => SetProperty(ref _isUnderline, value); }

        private TextAlignment _textAlignment = TextAlignment.Left;
        public TextAlignment TextAlignment { get => _textAlignment; set => SetProperty(ref _textAlignment, value); }

        private string _prefijo = "";
        public string Prefijo { get => _prefijo; set => SetProperty(ref _prefijo, value); }

        private string _sufijo = "";
        public string Sufijo { get => _sufijo; set => SetProperty(ref _sufijo, value); }

        private string _textoSiVacio = "";
        /// <summary>Texto mostrado cuando prefijo + valor + sufijo queda en blanco.</summary>
        public string TextoSiVacio { get => _textoSiVacio; set => SetProperty(ref _textoSiVacio, value); }
    }

    /// <summary>
    /// Color de WPF en JSON como "#AARRGGBB". Al leer acepta también "#RRGGBB" (opaco) y la forma
    /// de objeto que escribe System.Text.Json sin conversor ({"A":..,"R":..,"G":..,"B":..}).
    /// </summary>
    public sealed class ColorJsonConverter : JsonConverter<Color>
    {
        /// <summary>
        /// Dispatches on the current token: null, a hex string or an object of channels; any other
        /// token is refused.
        /// </summary>
        public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Null:
                    // A JSON null yields default(Color), with all four channels zero, rather than
                    // an error.
                    return default;

                case JsonTokenType.String:
                    return ParseHex(reader.GetString());

                case JsonTokenType.StartObject:
                    // Channels missing from the object keep these starting values, alpha 255 and
                    // the others 0, so {"R":200} reads as A=255, R=200, G=0, B=0.
                    byte a = 255, r = 0, g = 0, b = 0;
                    // Reads until the object's closing brace and leaves the reader on EndObject,
                    // the last token of the value, where the serializer expects a converter to
                    // stop.
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                    {
                        // Any token other than a property name inside the object does not fit this
                        // shape and fails the read.
                        if (reader.TokenType != JsonTokenType.PropertyName)
                            throw new JsonException("Color: se esperaba un nombre de propiedad");
                        var nombre = reader.GetString();
                        // Moves from the property name to its value.
                        reader.Read();
                        // Only whole numbers from 0 to 255 count as channels; a fraction such as
                        // ScA 0.5, a value such as 300 or a non-number goes to Skip, which passes
                        // over a nested object or array whole.
                        if (reader.TokenType == JsonTokenType.Number && reader.TryGetByte(out var valor))
                        {
                            // Names match without regard to case, so "a" and "A" both set alpha; a
                            // null name, or another name with a byte value such as ScA 1, is read
                            // and ignored.
                            switch (nombre?.ToUpperInvariant())
                            {
                                case "A": a = valor; break;
                                case "R": r = valor; break;
                                case "G": g = valor; break;
                                case "B": b = valor; break;
                            }
                        }
                        else
                        {
                            // ScA/ScR/ScG/ScB, ColorContext u otros: se ignoran.
                            reader.Skip();
                        }
                    }
                    // Example: {"A":128,"R":10,"ScA":0.5} gives A=128, R=10, G=0, B=0.
                    return Color.FromArgb(a, r, g, b);

                default:
                    // Numbers, arrays and booleans are not accepted as a colour.
                    throw new JsonException($"Color: token inesperado {reader.TokenType}");
            }
        }

        public override void Write(Utf8JsonWriter writer, Color value, JsonSerializerOptions options)
        {
            // Each channel becomes two uppercase hex digits in A, R, G, B order, so A=255, R=16,
            // G=32, B=0 writes "#FF102000", which ParseHex reads back unchanged.
            writer.WriteStringValue($"#{value.A:X2}{value.R:X2}{value.G:X2}{value.B:X2}");
        }

        private static Color ParseHex(string? texto)
        {
            // Null is treated as empty and fails the length check below; surrounding spaces and
            // any leading '#' characters are removed, so " #336699 " becomes "336699".
            var hex = (texto ?? "").Trim().TrimStart('#');
            // Six digits are taken as opaque: "336699" becomes "FF336699".
            if (hex.Length == 6) hex = "FF" + hex;
            // Any other length, including three-digit shorthand, or a non-hex character makes the
            // colour invalid and the read fails.
            if (hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var argb))
                throw new JsonException($"Color no válido: '{texto}'");

            // The shifts take the bytes from high to low and each byte cast keeps the low eight
            // bits: 0xFF336699 gives A=0xFF, R=0x33, G=0x66, B=0x99.
            return Color.FromArgb(
                (byte)(argb >> 24),
                (byte)(argb >> 16),
                (byte)(argb >> 8),
                (byte)argb);
        }
    }
}
