/*
 * Holds one season ticket holder for one season: identity and contact data, a required barcode,
 * state, payment and print flags, an optional photo as bytes, optional links to Gestor, Peña and
 * TipoAbono, and a required Temporada link through TemporadaId. Of the stored properties only
 * Impreso raises PropertyChanged, so listeners hear nothing when the others change. The
 * [NotMapped] members are recomputed from other properties on every read and have no column.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Runtime.CompilerServices;

namespace ClubManager.Models
{
    /// <summary>
    /// A season ticket holder. Each row belongs to one season; a renewal is a new row in the next
    /// season.
    /// </summary>
    public class Abonado : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the Impreso setter raises the
        /// event for "Impreso" without naming it.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public int Id { get; set; }

        public int? NumeroSocio { get; set; }
        public int? NumeroSocioHistorico { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [Required]
        [MaxLength(100)]
        public string Apellidos { get; set; } = "";

        [MaxLength(20)]
        public string? DNI { get; set; }

        [MaxLength(100)]
        public string? Email { get; set; }

        [MaxLength(20)]
        public string? Telefono { get; set; }

        [MaxLength(200)]
        public string? Direccion { get; set; }

        public DateTime FechaNacimiento { get; set; }

        [MaxLength(10)]
        public string? TallaCamiseta { get; set; }

        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        [Required]
        [MaxLength(50)]
        public string CodigoBarras { get; set; } = "";

        public EstadoAbonado Estado { get; set; } = EstadoAbonado.Activo;

        public bool EstaPagado { get; set; }

        private bool _impreso;
        public bool Impreso
        {
            get => _impreso;
            set
            {
                // The event is raised only on a real change, so assigning true to an already
                // printed holder notifies nobody.
                if (_impreso != value)
                {
                    _impreso = value;
                    OnPropertyChanged();
                }
            }
        }

        public byte[]? Foto { get; set; }

        public decimal? ImportePagado { get; set; }

        public bool EsRenovacion { get; set; }
        public bool Archivado { get; set; }

        public int? GestorId { get; set; }
        public virtual Gestor? Gestor { get; set; }

        public int? PeñaId { get; set; }
        public virtual Peña? Peña { get; set; }

        public int? TipoAbonoId { get; set; }
        public virtual TipoAbono? TipoAbono { get; set; }

        public int TemporadaId { get; set; }
        /// <summary>
        /// Starts as null despite its non-nullable type; it has a value only once it is assigned or
        /// loaded with the row.
        /// </summary>
        public virtual Temporada Temporada { get; set; } = null!;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Trim drops the joining space when one part is empty: Nombre "Ana" with empty Apellidos
        /// gives "Ana" rather than "Ana ".
        /// </summary>
        [NotMapped]
        public string NombreCompleto => $"{Nombre} {Apellidos}".Trim();

        [NotMapped]
        public string EstadoTexto => Estado.ToString();

        [NotMapped]
        public string PagoTexto => EstaPagado ? "Pagado" : "Pendiente";

        /// <summary>
        /// A colour string chosen by EstaPagado, matching the two cases of PagoTexto.
        /// </summary>
        [NotMapped]
        public string ColorPago => EstaPagado ? "#4CAF50" : "#F44336";
    }
}
