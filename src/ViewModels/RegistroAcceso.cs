/*
 * Turns an access record into values ready for display. The constructor copies a
 * RegistroAccesoPartido and normalizes its access type. The computed properties then take names,
 * numbers and types from whichever of Abonado, AbonadoGeneral, AlumnoEscuela or Entrada is set,
 * mostly in that order of precedence. Whether the access is an entry or an exit comes from the
 * text of TipoAcceso.
 */
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class RegistroAcceso
    {
        public int Id { get; set; }
        public DateTime FechaHora { get; set; }
        public string TipoAcceso { get; set; } = "";
        public string? EquipoVisitante { get; set; }
        public string? MetodoAcceso { get; set; }
        public string? Observaciones { get; set; }
        public bool EsValidado { get; set; }

        public Abonado? Abonado { get; set; }
        public Entrada? Entrada { get; set; }
        public string? TipoEntradaNombre { get; set; }
        public AbonadoGeneral? AbonadoGeneral { get; set; }
        public AlumnoEscuela? AlumnoEscuela { get; set; }


        
        public RegistroAcceso()
        {
        }

        public RegistroAcceso(RegistroAccesoPartido registro)
        {
            Id = registro.Id;
            FechaHora = registro.FechaAcceso;
            // Uppercases the first letter of each underscore-separated part, e.g. "abonado_salida"
            // becomes "Abonado_Salida"; EsSalida and TipoBase match case-insensitively regardless.
            TipoAcceso = Capitalizar(registro.TipoAcceso);
            Observaciones = registro.NombrePersona;

            Abonado = registro.Abonado;
            AbonadoGeneral = registro.AbonadoGeneral;
            AlumnoEscuela = registro.AlumnoEscuela;
            Entrada = registro.EntradaPartido;
            // The null-conditional chain leaves this null when the ticket or its type is missing,
            // and TipoAbonoTexto and TipoEntrada then fall back to "".
            TipoEntradaNombre = registro.EntradaPartido?.TipoEntrada?.Nombre;
        }

        // ──────────────────────────────────────────────────────────
        // Propiedades calculadas
        // ──────────────────────────────────────────────────────────
        public string FechaTexto => FechaHora.ToString("dd/MM/yyyy");
        public string HoraTexto => FechaHora.ToString("HH:mm:ss");

        /// <summary>
        /// Any TipoAcceso containing "Salida" anywhere, in any case, counts as an exit; everything
        /// else, including "", counts as an entry.
        /// </summary>
        public bool EsSalida => TipoAcceso.Contains("Salida", StringComparison.OrdinalIgnoreCase);

        public string TipoBase
        {
            get
            {
                // Removes every "_Salida", e.g. "Abonado_Salida" gives "Abonado", while a bare
                // "Salida" without the underscore stays unchanged.
                return TipoAcceso.Replace("_Salida", "", StringComparison.OrdinalIgnoreCase);
            }
        }

        public string ModoIcono => EsSalida ? "⬅\uFE0F" : "➡\uFE0F";
        public string ModoTexto => EsSalida ? "Salida" : "Entrada";

        public string NombreAbonado =>
            Abonado?.NombreCompleto ??
            AbonadoGeneral?.Nombre ??
            (AlumnoEscuela != null
                ? $"{AlumnoEscuela.Nombre} {AlumnoEscuela.Apellidos}"
                : Entrada != null
                    ? $"Entrada: {Entrada.CodigoBarras}"
                    : "Sin datos");

        /// <summary>
        /// A subscriber whose NumeroSocio is null falls through to the next source, but a set
        /// AlumnoEscuela always yields a string and ends the chain before Entrada.
        /// </summary>
        public string NumeroSocioTexto =>
            Abonado?.NumeroSocio?.ToString() ??
            AbonadoGeneral?.NumeroSocio ??
            AlumnoEscuela?.NumeroAlumno.ToString() ??
            Entrada?.CodigoBarras ??
            "";

        /// <summary>
        /// Only Abonado and AlumnoEscuela supply a DNI, so general subscribers and tickets show "".
        /// </summary>
        public string DNITexto =>
            Abonado?.DNI ??
            AlumnoEscuela?.DNI ?? "";

        public string TipoAbonoTexto =>
            Abonado?.TipoAbono?.Nombre ??
            AbonadoGeneral?.TipoAbono?.Nombre ??
            AlumnoEscuela?.Categoria ??
            (Entrada != null ? TipoEntradaNombre : null) ??
            "";

        public string PeñaTexto => Abonado?.Peña?.Nombre ?? "";


        public string CategoriaAlumno => AlumnoEscuela?.Categoria ?? "";

        public string CodigoEntrada => Entrada?.CodigoBarras ?? "";
        public string TipoEntrada => TipoEntradaNombre ?? "";

        public string ResumenAcceso => $"{ModoIcono} {NombreAbonado}";
        
        private static string Capitalizar(string valor)
{
    // Empty or blank input is returned unchanged, and a null becomes "", so TipoAcceso is never null.
    if (string.IsNullOrWhiteSpace(valor))
        return valor ?? "";

    // Splitting keeps empty parts, so "a__b" becomes "A__B" with its separators preserved, and the
    // rest of each part keeps its case.
    return string.Join("_", valor.Split('_')
        .Select(p => p.Length > 0
            ? char.ToUpperInvariant(p[0]) + p.Substring(1)
            : p));
}
    }
}
