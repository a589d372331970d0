/*
 * Models a team as an entity tied to one season by `TemporadaId`, with length-limited contact,
 * venue and media fields and an `Imagenes` collection. The class implements
 * `INotifyPropertyChanged`, but its auto-properties raise no events; `OnPropertyChanged` is
 * protected, so only code in this class or a derived class can fire it.
 */
namespace ClubManager.Models
{
    public class Equipo : System.ComponentModel.INotifyPropertyChanged
    {
        public int Id { get; set; }

        [System.ComponentModel.DataAnnotations.Required]
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string Nombre { get; set; } = "";

        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Ciudad { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Estadio { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Presidente { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Entrenador { get; set; }

        /// <summary>
        /// Stored as free text of up to 100 characters, not as a date.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Fundacion { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Web { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(100)]
        public string? Email { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(20)]
        public string? Telefono { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(500)]
        public string? Direccion { get; set; }

        /// <summary>
        /// Holds a path string rather than image bytes, unlike `Foto` in `AlumnoEscuela`.
        /// </summary>
        [System.ComponentModel.DataAnnotations.MaxLength(500)]
        public string? RutaEscudo { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(500)]
        public string? RutaFoto { get; set; }

        [System.ComponentModel.DataAnnotations.MaxLength(1000)]
        public string? Observaciones { get; set; }

        /// <summary>
        /// Defaults to false, so a new team is not flagged unless this is set explicitly.
        /// </summary>
        public bool EsEquipoPropio { get; set; } = false;

        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;

        /// <summary>
        /// Starts as an empty collection, so a new instance can be iterated or added to without a
        /// null check.
        /// </summary>
        public virtual ICollection<EquipoImagen> Imagenes { get; set; } = [];

        /// <summary>
        /// Set in UTC when the object is constructed; loading from storage overwrites it.
        /// </summary>
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
            => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
}
