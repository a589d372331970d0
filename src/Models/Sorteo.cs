/*
 * Describes a raffle within one season: its type, lifecycle state, how the winner is resolved, the
 * number range and grid size it uses, web visibility flags, price, and its prizes and
 * participants. Participants drive number allocation. UltimoNumeroAsignado scans their NumeroHasta
 * values for the highest number handed out, and SiguienteNumeroDisponible adds one to it, so
 * numbering starts at NumeroInicial when nothing is assigned. The other unmapped properties turn
 * Tipo, Estado, MetodoResolucion and the price into display text and colours.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    // ============================================================
    // SORTEO: Sistema de rifas y papeletas
    // ============================================================
    public class Sorteo
    {
        public int Id { get; set; }

        [Required, MaxLength(200)]
        public string Nombre { get; set; } = "";

        [MaxLength(2000)]
        public string? Descripcion { get; set; }

        public TipoSorteo Tipo { get; set; } = TipoSorteo.Papeletas;

        public EstadoSorteo Estado { get; set; } = EstadoSorteo.Borrador;

        // Imagen de portada
        public byte[]? ImagenPortada { get; set; }

        // Método de resolución (cómo se determina el ganador)
        public MetodoResolucion MetodoResolucion { get; set; } = MetodoResolucion.RangoYNumero;

        // Para papeletas: cuántos números hay por tira/papeleta
        public int NumerosPorTira { get; set; } = 10;

        // Rango de números
        public int NumeroInicial { get; set; } = 1;

        // Para sorteos tipo MATRIZ: dimensiones de la cuadrícula
        public int MatrizFilas { get; set; } = 10;
        /// <summary>
        /// Rows and columns default to 10 each, giving a 100-cell grid unless changed.
        /// </summary>
        public int MatrizColumnas { get; set; } = 10;

        // Fechas
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaCierre { get; set; }
        public DateTime? FechaResolucion { get; set; }

        // Configuración
        public bool VisibleEnWeb { get; set; } = true;
        public bool MostrarParticipantesEnWeb { get; set; } = false;
        public bool MostrarResultadosEnWeb { get; set; } = true;
        public int MaxParticipantes { get; set; } = 0;
        public bool Activo { get; set; } = true;

        // Solo abonados/socios pueden participar
        public bool SoloAbonados { get; set; } = false;

        // Precio por participación (0 = gratis)
        [Column(TypeName = "decimal(10,2)")]
        public decimal PrecioParticipacion { get; set; } = 0;

        // Orden de visualización
        public int Orden { get; set; }

        // Observaciones internas
        [MaxLength(1000)]
        public string? Observaciones { get; set; }

        // Texto de reglas
        [MaxLength(1000)]
        public string? ReglasTexto { get; set; }

        // ── Relaciones ──
        public int TemporadaId { get; set; }
        public virtual Temporada Temporada { get; set; }

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        // Navegación
        public virtual ICollection<PremioSorteo> Premios { get; set; } = new List<PremioSorteo>();
        public virtual ICollection<ParticipanteSorteo> Participantes { get; set; } = new List<ParticipanteSorteo>();

        // ── Propiedades calculadas ──

        [NotMapped]
        public string EstadoTexto => Estado.ToString();

        [NotMapped]
        public string TipoTexto => Tipo switch
        {
            TipoSorteo.AleatorioSimple => "Aleatorio Simple",
            TipoSorteo.Papeletas => "Papeletas / Tiras",
            TipoSorteo.Ruleta => "Ruleta",
            TipoSorteo.BomboVirtual => "Bombo Virtual",
            _ => "Desconocido"
        };

        [NotMapped]
        public string MetodoTexto => MetodoResolucion switch
        {
            MetodoResolucion.Automatico => "Automático",
            MetodoResolucion.Manual => "Manual",
            MetodoResolucion.NumeroExacto => "Número exacto",
            MetodoResolucion.RangoYNumero => "Rango + Número",
            _ => "Desconocido"
        };

        /// <summary>
        /// Borrador and any unlisted state share the same grey.
        /// </summary>
        [NotMapped]
        public string ColorEstado => Estado switch
        {
            EstadoSorteo.Borrador => "#9E9E9E",
            EstadoSorteo.Abierto => "#4CAF50",
            EstadoSorteo.Cerrado => "#FF9800",
            EstadoSorteo.Resuelto => "#2196F3",
            EstadoSorteo.Cancelado => "#F44336",
            _ => "#9E9E9E"
        };

        [NotMapped]
        public bool EstaResuelto => Estado == EstadoSorteo.Resuelto;

        [NotMapped]
        public bool EsPapeletas => Tipo == TipoSorteo.Papeletas;

        /// <summary>
        /// A zero or negative price shows "Gratis". A positive price uses N2 in the current
        /// culture, e.g. 5.5 becomes "5,50 €" under a Spanish culture.
        /// </summary>
        [NotMapped]
        public string PrecioFormateado => PrecioParticipacion > 0 ? $"{PrecioParticipacion:N2} €" : "Gratis";

        [NotMapped]
        public int UltimoNumeroAsignado
        {
            get
            {
                // With a null or empty participant collection the last number is one below
                // NumeroInicial, e.g. 0 when numbering starts at 1.
                if (Participantes == null || !Participantes.Any())
                    return NumeroInicial - 1;
                // Only participants with a NumeroHasta count. If none has one, Max over the empty
                // nullable sequence gives null and the fallback NumeroInicial - 1 applies. The
                // result is the highest end, not a count, so gaps between ranges are never reused:
                // ends 10 and 30 give 30.
                return Participantes.Where(p => p.NumeroHasta.HasValue).Max(p => p.NumeroHasta) ?? NumeroInicial - 1;
            }
        }

        /// <summary>
        /// This is the number after the highest assigned one, e.g. 31 when the highest NumeroHasta
        /// is 30, or NumeroInicial when nothing is assigned.
        /// </summary>
        [NotMapped]
        public int SiguienteNumeroDisponible => UltimoNumeroAsignado + 1;
    }
}
