/*
 * Wraps one match with its home, away and own team for display, through read-only properties that
 * are recomputed from those objects on every read. Crest strings come from team images or a path
 * fallback, and are turned into frozen bitmaps only when they hold a base64 data URI. Match status
 * maps to a hex colour. A finished match is classed as a win, draw or loss for the own team by
 * comparing team Ids.
 */
using ClubManager.Models;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ClubManager.ViewModels
{
    public class PartidoFiltrado : BaseViewModel
    {
        public Partido Partido { get; }
        public Equipo EquipoLocal { get; }
        public Equipo EquipoVisitante { get; }
        public Equipo EquipoPropio { get; }

        /// <summary>
        /// The references are stored without null checks. Most properties dereference Partido, so a
        /// null match throws when they are read, while a null team is handled by the team-based
        /// properties.
        /// </summary>
        public PartidoFiltrado(Partido partido, Equipo equipoLocal, Equipo equipoVisitante, Equipo equipoPropio)
        {
            Partido = partido;
            EquipoLocal = equipoLocal;
            EquipoVisitante = equipoVisitante;
            EquipoPropio = equipoPropio;
        }

        // Propiedades de información básica
        public DateTime FechaPartido => Partido.FechaHoraInicio;

        /// <summary>
        /// The first "escudo" image (any case) with a non-blank data URI wins; RutaEscudo is used
        /// only when there is none.
        /// </summary>
        public string? EscudoLocal => EquipoLocal?.Imagenes?.FirstOrDefault(i => string.Equals(i.Tipo, "Escudo", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(i.DataUri))?.DataUri
            ?? EquipoLocal?.RutaEscudo;

        /// <summary>
        /// Follows the same selection rule as EscudoLocal, applied to the away team.
        /// </summary>
        public string? EscudoVisitante => EquipoVisitante?.Imagenes?.FirstOrDefault(i => string.Equals(i.Tipo, "Escudo", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(i.DataUri))?.DataUri
            ?? EquipoVisitante?.RutaEscudo;

        /// <summary>
        /// This yields null when the crest is a RutaEscudo path, because the decoder accepts only
        /// data URIs.
        /// </summary>
        public ImageSource? EscudoLocalImage => DataUriToImageSource(EscudoLocal);

        public ImageSource? EscudoVisitanteImage => DataUriToImageSource(EscudoVisitante);

        /// <summary>
        /// Only png, jpeg, jpg or bmp data URIs with a base64 payload are accepted. Any other
        /// string, or a payload that fails base64 or image decoding, gives null instead of an
        /// exception.
        /// </summary>
        public static ImageSource? DataUriToImageSource(string? dataUri)
        {
            if (string.IsNullOrWhiteSpace(dataUri))
                return null;

            var match = Regex.Match(dataUri, @"^data:image/(?<type>png|jpeg|jpg|bmp);base64,(?<data>.+)$");
            if (!match.Success)
                return null;

            try
            {
                var imageBytes = Convert.FromBase64String(match.Groups["data"].Value);
                using var stream = new MemoryStream(imageBytes);

                var bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads all pixels during EndInit, so the stream can be disposed when the
                // method returns. Freeze then makes the bitmap immutable so it can be shared
                // across threads.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch
            {
                return null;
            }
        }

        public string PartidoCompleto => $"{Partido.NombreLocal} vs {Partido.NombreVisitante}";

        public string NombreLocal => Partido.NombreLocal;
        public string NombreVisitante => Partido.NombreVisitante;
        public string ResultadoCompleto => Partido.ResultadoFinal;
        public string Estado => Partido.Estado.ToString();

        public string EstadoColor
        {
            get
            {
                // Any state not listed here falls through to grey.
                return Partido.Estado switch
                {
                    EstadoPartido.Finalizado => "#4CAF50",
                    EstadoPartido.Programado => "#2196F3",
                    EstadoPartido.EnJuego => "#FF9800",
                    EstadoPartido.Suspendido => "#F44336",
                    _ => "#9E9E9E"
                };
            }
        }

        /// <summary>
        /// This counts access records, and a null collection counts as zero.
        /// </summary>
        public int TotalAsistentes => Partido.Accesos?.Count ?? 0;

        public Temporada? Temporada => Partido.Temporada;

        public string DuracionTexto => $"{Partido.DuracionEstimada} min";

        // Propiedades para colores basados en el equipo propio
        public bool EsFinalizado => Partido.Estado == EstadoPartido.Finalizado;

        /// <summary>
        /// Teams are matched by Id rather than by reference, so separate instances of the same team
        /// still match. The result is false if either side is null.
        /// </summary>
        public bool EsEquipoPropioLocal => EquipoPropio != null && EquipoLocal != null && EquipoPropio.Id == EquipoLocal.Id;
        public bool EsEquipoPropioVisitante => EquipoPropio != null && EquipoVisitante != null && EquipoPropio.Id == EquipoVisitante.Id;

        public bool HayEquipoPropio => EquipoPropio != null;

        // Propiedades para indicar el resultado desde perspectiva del equipo propio
        public bool EsVictoria
        {
            get
            {
                // Example: if the own team is away and the score is 1–3, the visitor's 3 is
                // greater than the local 1, so the result is true.
                if (!EsFinalizado || !HayEquipoPropio) return false;

                if (EsEquipoPropioLocal)
                    return Partido.MarcadorLocal > Partido.MarcadorVisitante;
                else if (EsEquipoPropioVisitante)
                    return Partido.MarcadorVisitante > Partido.MarcadorLocal;

                return false;
            }
        }

        /// <summary>
        /// Unlike EsVictoria, this does not check which side the own team is on, so any finished
        /// draw counts as long as an own team is set.
        /// </summary>
        public bool EsEmpate => EsFinalizado && HayEquipoPropio && Partido.MarcadorLocal == Partido.MarcadorVisitante;

        public bool EsDerrota
        {
            get
            {
                if (!EsFinalizado || !HayEquipoPropio) return false;

                if (EsEquipoPropioLocal)
                    return Partido.MarcadorLocal < Partido.MarcadorVisitante;
                else if (EsEquipoPropioVisitante)
                    return Partido.MarcadorVisitante < Partido.MarcadorLocal;

                return false;
            }
        }

        /// <summary>
        /// This mirrors only the shared guard conditions. A finished match where the own team is
        /// neither side and the score is not level gives false here and false for all three
        /// results.
        /// </summary>
        public bool EsSinColor => !EsFinalizado || !HayEquipoPropio;
    }
}
