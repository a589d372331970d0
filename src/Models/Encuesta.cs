/*
 * Entity classes for internal surveys. An Encuesta belongs to a season through TemporadaId and
 * owns its questions (EncuestaPregunta); each question owns its options (EncuestaOpcion). Each
 * submitted response (EncuestaRespuesta) owns detail rows (EncuestaRespuestaDetalle), and each
 * detail row points to a question by PreguntaId and optionally to an option by OpcionId.
 * Questions, options and details hold a navigation back to their parent, while responses and
 * details reach the survey and the question only by id. The [NotMapped] members work out display
 * values from the state or the question type and are not stored.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    // ============================================================
    // ENCUESTAS INTERNAS: encuesta, preguntas, opciones y respuestas
    // ============================================================
    public class Encuesta
    {
        public int Id { get; set; }

        /// <summary>
        /// Plain foreign key to the season, with no navigation property, so the season has to be
        /// loaded separately.
        /// </summary>
        public int TemporadaId { get; set; }

        [Required, MaxLength(200)]
        public string Nombre { get; set; } = "";

        [MaxLength(2000)]
        public string? Descripcion { get; set; }

        [MaxLength(1000)]
        public string? MensajeBienvenida { get; set; }

        [MaxLength(1000)]
        public string? MensajeAgradecimiento { get; set; }

        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        /// <summary>
        /// Starts empty rather than null, so views can bind to it without a null check.
        /// </summary>
        [MaxLength(20)]
        public string ColorTema { get; set; } = "";

        /// <summary>
        /// New surveys start as Borrador; Activo and ColorEstado below are derived from this value
        /// alone.
        /// </summary>
        public EstadoEncuesta Estado { get; set; } = EstadoEncuesta.Borrador;

        public bool VisibleEnWeb { get; set; }
        public bool SoloAbonados { get; set; }
        public bool RequiereLogin { get; set; }
        public bool PermiteRespuestaAnonima { get; set; }
        public bool PermiteMultiplesRespuestas { get; set; }
        public bool MostrarResultadosEnWeb { get; set; }
        public bool MostrarResultadosAlFinalizar { get; set; }

        /// <summary>0 means no limit.</summary>
        public int LimiteRespuestas { get; set; }

        /// <summary>
        /// Both ends are nullable, so an open start or an open end is allowed.
        /// </summary>
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }

        public int Orden { get; set; }

        /// <summary>
        /// Set when the object is constructed; a value read from the database replaces it.
        /// </summary>
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        public virtual ICollection<EncuestaPregunta> Preguntas { get; set; } = new List<EncuestaPregunta>();
        public virtual ICollection<EncuestaRespuesta> Respuestas { get; set; } = new List<EncuestaRespuesta>();

        /// <summary>
        /// True only for Activa; Cerrada and Archivada surveys count as not active.
        /// </summary>
        [NotMapped]
        public bool Activo => Estado == EstadoEncuesta.Activa;

        /// <summary>
        /// The enum member name as written, e.g. "Borrador", not a translated label.
        /// </summary>
        [NotMapped]
        public string EstadoTexto => Estado.ToString();

        /// <summary>
        /// A hex colour per state; any value outside the four members falls back to the same grey
        /// as Borrador.
        /// </summary>
        [NotMapped]
        public string ColorEstado => Estado switch
        {
            EstadoEncuesta.Borrador => "#9E9E9E",
            EstadoEncuesta.Activa => "#4CAF50",
            EstadoEncuesta.Cerrada => "#FF9800",
            EstadoEncuesta.Archivada => "#607D8B",
            _ => "#9E9E9E"
        };
    }

    public class EncuestaPregunta
    {
        public int Id { get; set; }

        public int EncuestaId { get; set; }
        public virtual Encuesta Encuesta { get; set; } = null!;

        [Required, MaxLength(500)]
        public string Texto { get; set; } = "";

        [MaxLength(1000)]
        public string? Descripcion { get; set; }

        [MaxLength(200)]
        public string? Placeholder { get; set; }

        [MaxLength(100)]
        public string? EtiquetaMinima { get; set; }

        [MaxLength(100)]
        public string? EtiquetaMaxima { get; set; }

        /// <summary>
        /// Questions default to short text; IconoTipo and TipoTexto below are chosen from this
        /// value.
        /// </summary>
        public TipoPregunta TipoPregunta { get; set; } = TipoPregunta.TextoCorto;

        public bool Obligatoria { get; set; }
        public int Orden { get; set; }
        /// <summary>
        /// The minimum and maximum both default to 0, and nothing in these classes checks that the
        /// minimum is not above the maximum.
        /// </summary>
        public int ValorMinimo { get; set; }
        public int ValorMaximo { get; set; }
        /// <summary>
        /// Null means the question sets no character limit.
        /// </summary>
        public int? MaxCaracteres { get; set; }

        public virtual ICollection<EncuestaOpcion> Opciones { get; set; } = new List<EncuestaOpcion>();

        /// <summary>
        /// The emoji shown for each question type; a value not listed, such as a member added to
        /// the enum later, shows "❓".
        /// </summary>
        [NotMapped]
        public string IconoTipo => TipoPregunta switch
        {
            TipoPregunta.TextoCorto => "✏️",
            TipoPregunta.TextoLargo => "📝",
            TipoPregunta.OpcionUnica => "🔘",
            TipoPregunta.OpcionMultiple => "☑️",
            TipoPregunta.Escala => "📏",
            TipoPregunta.SiNo => "👍",
            TipoPregunta.Valoracion => "⭐",
            TipoPregunta.Fecha => "📅",
            TipoPregunta.Numero => "🔢",
            TipoPregunta.Desplegable => "📋",
            _ => "❓"
        };

        /// <summary>
        /// The Spanish label for each type, with "Desconocido" for any value not listed.
        /// </summary>
        [NotMapped]
        public string TipoTexto => TipoPregunta switch
        {
            TipoPregunta.TextoCorto => "Texto corto",
            TipoPregunta.TextoLargo => "Texto largo",
            TipoPregunta.OpcionUnica => "Opción única",
            TipoPregunta.OpcionMultiple => "Opción múltiple",
            TipoPregunta.Escala => "Escala",
            TipoPregunta.SiNo => "Sí / No",
            TipoPregunta.Valoracion => "Valoración",
            TipoPregunta.Fecha => "Fecha",
            TipoPregunta.Numero => "Número",
            TipoPregunta.Desplegable => "Desplegable",
            _ => "Desconocido"
        };
    }

    public class EncuestaOpcion
    {
        public int Id { get; set; }

        public int PreguntaId { get; set; }
        public virtual EncuestaPregunta Pregunta { get; set; } = null!;

        [Required, MaxLength(500)]
        public string Texto { get; set; } = "";

        public int Orden { get; set; }
    }

    public class EncuestaRespuesta
    {
        public int Id { get; set; }

        /// <summary>
        /// Only the id links a response to its survey; there is no navigation property.
        /// </summary>
        public int EncuestaId { get; set; }

        /// <summary>
        /// Kept as a separate flag, so a stored response is not necessarily complete.
        /// </summary>
        public bool Completada { get; set; }

        public DateTime FechaRespuesta { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// The respondent's name and email are both optional.
        /// </summary>
        [MaxLength(200)]
        public string? NombreRespondente { get; set; }

        [MaxLength(100)]
        public string? EmailRespondente { get; set; }

        public virtual ICollection<EncuestaRespuestaDetalle> Detalles { get; set; } = new List<EncuestaRespuestaDetalle>();
    }

    public class EncuestaRespuestaDetalle
    {
        public int Id { get; set; }

        public int RespuestaId { get; set; }
        public virtual EncuestaRespuesta Respuesta { get; set; } = null!;

        public int PreguntaId { get; set; }
        /// <summary>
        /// Nullable, so a detail can answer without pointing to a predefined option.
        /// </summary>
        public int? OpcionId { get; set; }

        /// <summary>
        /// All three value columns are nullable, so a row leaves empty whichever of them its answer
        /// does not use.
        /// </summary>
        public decimal? ValorNumerico { get; set; }
        public DateTime? ValorFecha { get; set; }
        public string? TextoRespuesta { get; set; }
    }
}
