/*
 * Wraps a LonaCampo for display. The constructor derives location and size text, the current
 * sponsor name, and state, payment and active labels with hex colours, storing them once.
 * Pass-through properties, the price text and EstaOcupada read the entity on each access, so they
 * can disagree with the stored labels after the entity changes.
 */
using ClubManager.ViewModels;

namespace ClubManager.Models
{
    public class LonaCampoExtendida : BaseViewModel
    {
        public LonaCampo LonaCampo { get; }
        
        public LonaCampoExtendida(LonaCampo lonaCampo)
        {
            LonaCampo = lonaCampo;
            CalculateExtendedProperties();
        }

        private void CalculateExtendedProperties()
        {
            // Calcular textos y colores
            UbicacionTexto = LonaCampo.Ubicacion.ToString();
            // Uses the current culture's number format, so 3 and 1.5 give "3m x 1.5m" under en-US
            // or "3m x 1,5m" under es-ES.
            DimensionesTexto = $"{LonaCampo.Ancho}m x {LonaCampo.Alto}m";
            
            // Obtener patrocinador actual
            var patrocinadorActual = LonaCampo.LonasPatrocinador?
                .Where(lp => lp.Activa && lp.FechaInicio <= DateTime.UtcNow && lp.FechaFin >= DateTime.UtcNow)
                .FirstOrDefault();
            PatrocinadorActual = patrocinadorActual?.Patrocinador?.Nombre ?? "Disponible";

            EstadoTexto = LonaCampo.Estado.ToString();
            // Colours follow the state enum, and any other value falls back to grey.
            ColorEstado = LonaCampo.Estado switch
            {
                EstadoLona.Disponible => "#4CAF50",     // Verde
                EstadoLona.Ocupada => "#2196F3",        // Azul
                EstadoLona.Mantenimiento => "#FF9800",  // Naranja
                EstadoLona.DañoDaBaja => "#F44336",     // Rojo
                _ => "#9E9E9E"                        // Gris
            };

            PagoTexto = LonaCampo.EstaPagado ? "Pagado" : "Pendiente";
            ColorPago = LonaCampo.EstaPagado ? "#4CAF50" : "#F44336";

            ActivoTexto = LonaCampo.Activo ? "Activo" : "Inactivo";
            ColorActivo = LonaCampo.Activo ? "#4CAF50" : "#F44336";
        }

        // Propiedades delegadas (wrappers) - acceso directo sin validaciones
        public int Id => LonaCampo.Id;
        public string Nombre => LonaCampo.Nombre;
        public string? PersonaContacto => LonaCampo.PersonaContacto;
        public string? Email => LonaCampo.Email;
        public string? Telefono => LonaCampo.Telefono;
        public string? Direccion => LonaCampo.Direccion;
        public decimal PrecioPorMes => LonaCampo.PrecioPorMes;

        // Propiedades calculadas extendidas
        public string UbicacionTexto { get; private set; } = "";
        public string DimensionesTexto { get; private set; } = "";
        /// <summary>
        /// Appends /mes to the N2 amount, so 50 gives €50.00/mes under en-US.
        /// </summary>
        public string PrecioFormateado => $"€{PrecioPorMes:N2}/mes";
        public string PatrocinadorActual { get; private set; } = "";
        public string EstadoTexto { get; private set; } = "";
        public string ColorEstado { get; private set; } = "";
        public string PagoTexto { get; private set; } = "";
        public string ColorPago { get; private set; } = "";
        public string ActivoTexto { get; private set; } = "";
        public string ColorActivo { get; private set; } = "";
        /// <summary>
        /// Reads Estado live and does not depend on PatrocinadorActual, which comes from assignment
        /// dates.
        /// </summary>
        public bool EstaOcupada => LonaCampo.Estado == EstadoLona.Ocupada;
        public bool TieneFoto => !string.IsNullOrEmpty(LonaCampo.RutaFoto);
        public string ContactoCompleto => $"{PersonaContacto} - {Email} - {Telefono}";
    }
}
