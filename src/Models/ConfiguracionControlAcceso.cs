namespace ClubManager.Models
{
    /// <summary>
    /// Settings of the match gate (access control): one row, seeded with Id 1.
    /// </summary>
    public class ConfiguracionControlAcceso
    {
        public int Id { get; set; }

        public int MaxIntentosPorMinuto { get; set; }
        public int TiempoEsperaSegundos { get; set; }
        public bool ReproducirSonidos { get; set; }
        public int TiempoPantallaResultado { get; set; }
        public bool ModoPantallaCompleta { get; set; }
        public bool MostrarEstadisticas { get; set; }
        public bool GuardarRegistroAutomatico { get; set; }
        public bool ExportarRegistroAlFinalizar { get; set; }
        public string CarpetaRegistros { get; set; } = "";
        public bool MonitoreoContinuoNfc { get; set; }
        public int IntervaloLecturaNfc { get; set; }
        public bool PermitirAccesoSinNfc { get; set; }
        public bool ValidarFechaAbono { get; set; }
        public bool RegistrarSalidas { get; set; }
        public bool PermitirSoloUnAccesoPorPartido { get; set; }

        /// <summary>PasswordHelper hash of the gate PIN; null when no PIN is set.</summary>
        public string? PinAccesoHash { get; set; }

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
        public DateTime FechaModificacion { get; set; } = DateTime.UtcNow;
    }
}
