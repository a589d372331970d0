/*
 * Wraps a CartelPartido for display. The constructor stores the entity and at once derives state,
 * payment and active labels with their hex colours, plus the count of active sponsor links. Those
 * derived values are computed once and kept in private-set properties. The pass-through and
 * formatting properties read the wrapped entity on every access, so later changes to the entity
 * show up in them but not in the stored labels.
 */
using ClubManager.ViewModels;

namespace ClubManager.Models
{
    public class CartelPartidoExtendido : BaseViewModel
    {
        public CartelPartido CartelPartido { get; }
        
        /// <summary>
        /// cartelPartido must not be null, because CalculateExtendedProperties dereferences it
        /// straight away.
        /// </summary>
        public CartelPartidoExtendido(CartelPartido cartelPartido)
        {
            CartelPartido = cartelPartido;
            CalculateExtendedProperties();
        }

        private void CalculateExtendedProperties()
        {
            // Calcular total de patrocinadores asignados
            TotalPatrocinadores = CartelPartido.CartelPatrocinadores?.Count(cp => cp.Activo) ?? 0;

            // Calcular textos y colores
            EstadoTexto = CartelPartido.CartelGenerado ? 
                (CartelPartido.Publicado ? "Publicado" : "Generado") : "Pendiente";
            
            ColorEstado = CartelPartido.CartelGenerado ? 
                (CartelPartido.Publicado ? "#4CAF50" : "#2196F3") : "#FF9800";

            PagoTexto = CartelPartido.EstaPagado ? "Pagado" : "Pendiente";
            ColorPago = CartelPartido.EstaPagado ? "#4CAF50" : "#F44336";

            ActivoTexto = CartelPartido.Activo ? "Activo" : "Inactivo";
            ColorActivo = CartelPartido.Activo ? "#4CAF50" : "#F44336";
        }

        // Propiedades delegadas (wrappers) - acceso directo sin validaciones
        public int Id => CartelPartido.Id;
        public string EquipoLocal => CartelPartido.EquipoLocal;
        public string EquipoVisitante => CartelPartido.EquipoVisitante;
        public DateTime FechaPartido => CartelPartido.FechaPartido;
        public string? Competicion => CartelPartido.Competicion;
        public string? Jornada => CartelPartido.Jornada;
        public decimal? PrecioEntrada => CartelPartido.PrecioEntrada;
        public string? PersonaContacto => CartelPartido.PersonaContacto;
        public string? Email => CartelPartido.Email;
        public string? Telefono => CartelPartido.Telefono;
        public string? Direccion => CartelPartido.Direccion;
        
        // Propiedades calculadas extendidas
        public int TotalPatrocinadores { get; private set; }
        public string PartidoCompleto => $"{EquipoLocal} vs {EquipoVisitante}";
        public string FechaFormateada => FechaPartido.ToString("dd/MM/yyyy HH:mm");
        /// <summary>
        /// Uses the current culture's currency format. Only a null price reads Gratis; a price of 0
        /// still prints as a zero amount.
        /// </summary>
        public string PrecioFormateado => PrecioEntrada?.ToString("C") ?? "Gratis";
        public bool PuedeGenerarCartel => !CartelPartido.CartelGenerado;
        /// <summary>
        /// Publishing needs a generated cartel that is not yet published, so the two flags gate
        /// generation and publication in that order.
        /// </summary>
        public bool PuedePublicar => CartelPartido.CartelGenerado && !CartelPartido.Publicado;
        public bool TieneFoto => !string.IsNullOrEmpty(CartelPartido.RutaFoto);
        public string ContactoCompleto => $"{PersonaContacto} - {Email} - {Telefono}";

        public string EstadoTexto { get; private set; } = "";
        public string ColorEstado { get; private set; } = "";
        public string PagoTexto { get; private set; } = "";
        public string ColorPago { get; private set; } = "";
        public string ActivoTexto { get; private set; } = "";
        public string ColorActivo { get; private set; } = "";
    }
}
