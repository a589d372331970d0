/*
 * Wraps a Patrocinador for display. The constructor counts its active LonasPatrocinador and
 * CartelPatrocinadores links and fixes state, payment and sponsor-type labels with hex colours.
 * Those stored values show the entity as it was at construction. The pass-through properties and
 * the amount, photo, logo and contact members read it on each access.
 */
using ClubManager.ViewModels;

namespace ClubManager.Models
{
    public class PatrocinadorExtendido : BaseViewModel
    {
        public Patrocinador Patrocinador { get; }
        
        /// <summary>
        /// patrocinador must not be null, because it is dereferenced at once.
        /// </summary>
        public PatrocinadorExtendido(Patrocinador patrocinador)
        {
            Patrocinador = patrocinador;
            CalculateExtendedProperties();
        }

        private void CalculateExtendedProperties()
        {
            // Calcular contadores
            TotalLonas = Patrocinador.LonasPatrocinador?.Count(lp => lp.Activa) ?? 0;
            TotalCarteles = Patrocinador.CartelPatrocinadores?.Count(cp => cp.Activo) ?? 0;

            // Calcular textos y colores
            EstadoTexto = Patrocinador.Activo ? "Activo" : "Inactivo";
            ColorEstado = Patrocinador.Activo ? "#4CAF50" : "#F44336";

            PagoTexto = Patrocinador.EstaPagado ? "Pagado" : "Pendiente";
            ColorPago = Patrocinador.EstaPagado ? "#4CAF50" : "#F44336";

            TipoTexto = Patrocinador.TipoPatrocinador.ToString();
            // Unlisted TipoPatrocinador values, including undefined numbers, get grey.
            ColorTipo = Patrocinador.TipoPatrocinador switch
            {
                TipoPatrocinador.Principal => "#9C27B0",   // Púrpura
                TipoPatrocinador.Secundario => "#2196F3",  // Azul
                TipoPatrocinador.Local => "#4CAF50",       // Verde
                TipoPatrocinador.Colaborador => "#FF9800", // Naranja
                _ => "#9E9E9E"                            // Gris
            };
        }

        // Propiedades delegadas (wrappers) - acceso directo sin validaciones
        public int Id => Patrocinador.Id;
        public string Nombre => Patrocinador.Nombre;
        public string? PersonaContacto => Patrocinador.PersonaContacto;
        public string? Email => Patrocinador.Email;
        public string? Telefono => Patrocinador.Telefono;
        public string? Direccion => Patrocinador.Direccion;
        public decimal MontoPatrocinio => Patrocinador.MontoPatrocinio;
        public DateTime FechaInicio => Patrocinador.FechaInicio;
        public DateTime? FechaFin => Patrocinador.FechaFin;

        // Propiedades calculadas extendidas
        public int TotalLonas { get; private set; }
        public int TotalCarteles { get; private set; }

        public string EstadoTexto { get; private set; } = "";
        public string ColorEstado { get; private set; } = "";
        public string PagoTexto { get; private set; } = "";
        public string ColorPago { get; private set; } = "";
        public string TipoTexto { get; private set; } = "";
        public string ColorTipo { get; private set; } = "";

        /// <summary>
        /// The euro sign is fixed and the digits use the current culture's N2 format, so 2500 gives
        /// €2,500.00 under en-US.
        /// </summary>
        public string MontoFormateado => $"€{MontoPatrocinio:N2}";
        public bool TieneFoto => !string.IsNullOrEmpty(Patrocinador.RutaFoto);
        public bool TieneLogo => !string.IsNullOrEmpty(Patrocinador.RutaLogo);
        /// <summary>
        /// Null contact parts are rendered as empty text between the dashes.
        /// </summary>
        public string ContactoCompleto => $"{PersonaContacto} - {Email} - {Telefono}";
    }
}
