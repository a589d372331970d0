namespace ClubManager.Models
{
    /// <summary>
    /// One gate scan. Normally only one of AbonadoId, AbonadoGeneralId, AlumnoEscuelaId or
    /// EntradaPartidoId identifies who entered, and all may be null.
    /// </summary>
    public class RegistroAccesoPartido
    {
        public int Id { get; set; }

        // Relación con el Partido
        public int PartidoId { get; set; }
        public virtual Partido Partido { get; set; }

        // Quién ha entrado (puede ser nulo si se usa un simple lector de código de barras de la entrada)
        public int? AbonadoId { get; set; }
        public virtual Abonado Abonado { get; set; }

        // Abonado General (legacy, mantener por compatibilidad)
        public int? AbonadoGeneralId { get; set; }
        public virtual AbonadoGeneral AbonadoGeneral { get; set; }

        // Alumno de escuela que accede con pase de escuela
        public int? AlumnoEscuelaId { get; set; }
        public virtual AlumnoEscuela AlumnoEscuela { get; set; }

        // Si entra con entrada suelta o entrada de escuela
        public int? EntradaPartidoId { get; set; }
        public virtual Entrada EntradaPartido { get; set; }

        // Momento exacto del escaneo
        public DateTime FechaAcceso { get; set; }

        /// <summary>
        /// A copy of the name at scan time, so the log still reads correctly if the linked person
        /// changes or is deleted.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? NombrePersona { get; set; }

        /// <summary>
        /// Free text capped at 20 characters, used to label the access channel.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLength(20)]
        public string? TipoAcceso { get; set; }
    }
}
