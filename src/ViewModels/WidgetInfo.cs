/*
 * Plain data holders: one describes a dashboard widget's text, colours, default grid placement,
 * required permission and how it computes its value, and two pair a name with a subscriber count.
 */
using System;

namespace ClubManager.ViewModels
{
    public class WidgetInfo
    {
        public string Id { get; set; } = "";
        public string Icono { get; set; } = "";
        public string Titulo { get; set; } = "";
        public string Subtitulo { get; set; } = "";
        public string Background { get; set; } = "#3B82F6";
        public string Foreground { get; set; } = "White";
        public int DefaultCol { get; set; }
        public int DefaultRow { get; set; }
        /// <summary>
        /// Spans start at 1, so a widget fills one cell unless told otherwise.
        /// </summary>
        public int DefaultColSpan { get; set; } = 1;
        public int DefaultRowSpan { get; set; } = 1;
        public string Permiso { get; set; } = "";
        /// <summary>
        /// Receives the database context and a season and returns the value to show; the default
        /// returns an empty string for any input.
        /// </summary>
        public Func<ClubManager.Data.ClubDbContext, ClubManager.Models.Temporada, object> GetValor { get; set; } =
            (_, __) => "";
    }

    public class GestorAbonadosInfo
    {
        public string NombreGestor { get; set; } = "";
        public int TotalAbonados { get; set; }
    }

    public class PeñaAbonadosInfo
    {
        public string NombrePeña { get; set; } = "";
        public int TotalAbonados { get; set; }
    }
}
