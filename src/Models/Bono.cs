/*
 * Models a voucher with a barcode, a type, a season, and counts of total and consumed uses, plus
 * computed display values for its state, usage and beneficiary. Only the Impreso flag notifies
 * bound views through PropertyChanged; the other properties raise no change events, so computed
 * values such as UsosRestantes are not re-announced when the counts behind them change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    public class Bono : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when none is passed, although
        /// Impreso passes its own name explicitly.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public int Id { get; set; }

        [Required]
        [MaxLength(50)]
        public string CodigoBarras { get; set; } = "";

        public int TipoBonoId { get; set; }
        public virtual TipoBono TipoBono { get; set; } = null!;

        /// <summary>
        /// A new voucher defaults to a single use with none consumed.
        /// </summary>
        public int UsosTotales { get; set; } = 1;
        public int UsosConsumidos { get; set; } = 0;

        // UI tracking (no BD)
        [NotMapped]
        private bool _impreso;
        public bool Impreso
        {
            get => _impreso;
            set
            {
                // The event is skipped when the value is unchanged, so setting the same value
                // again triggers no refresh.
                if (_impreso != value)
                {
                    _impreso = value;
                    OnPropertyChanged(nameof(Impreso));
                }
            }
        }

        public EstadoBono Estado { get; set; } = EstadoBono.Activo;

        // Beneficiario opcional
        [MaxLength(100)]
        public string? BeneficiarioNombre { get; set; }
        [MaxLength(20)]
        public string? BeneficiarioTelefono { get; set; }

        // Observaciones opcionales
        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        /// <summary>
        /// Defaults to the UTC time at which the object is constructed.
        /// </summary>
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        // Temporada asociada
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; } = null!;

        // Navegación
        public virtual ICollection<CanjeoBono> Canjes { get; set; } = new List<CanjeoBono>();

        // =====================================================
        // PROPIEDADES CALCULADAS
        // =====================================================

        [NotMapped]
        public int UsosRestantes => UsosTotales - UsosConsumidos;

        /// <summary>
        /// Any value outside the four listed states maps to "Desconocido".
        /// </summary>
        [NotMapped]
        public string EstadoTexto => Estado switch
        {
            EstadoBono.Activo => "Activo",
            EstadoBono.Agotado => "Agotado",
            EstadoBono.Cancelado => "Cancelado",
            EstadoBono.Caducado => "Caducado",
            _ => "Desconocido"
        };

        [NotMapped]
        public string ColorEstado => Estado switch
        {
            EstadoBono.Activo => "#4CAF50",
            EstadoBono.Agotado => "#FF9800",
            EstadoBono.Cancelado => "#F44336",
            EstadoBono.Caducado => "#9E9E9E",
            _ => "#9E9E9E"
        };

        /// <summary>
        /// With 3 uses consumed out of 10, this reads "3/10".
        /// </summary>
        [NotMapped]
        public string UsosTexto => $"{UsosConsumidos}/{UsosTotales}";

        /// <summary>
        /// Guards against division by zero. A voucher with UsosTotales of 0 yields 0, and 3 of 4
        /// uses yields 75.0.
        /// </summary>
        [NotMapped]
        public double PorcentajeUso => UsosTotales > 0 
            ? (double)UsosConsumidos / UsosTotales * 100 
            : 0;

        /// <summary>
        /// A null name and an empty name are both shown as unassigned.
        /// </summary>
        [NotMapped]
        public string BeneficiarioTexto => !string.IsNullOrEmpty(BeneficiarioNombre) 
            ? BeneficiarioNombre 
            : "Sin asignar";
    }
}
