/*
 * Wraps a CartelPublicitario for list display. The constructor fixes state, payment and type
 * labels, a colour for each collaborator type and the EsEmpresa flag from the entity's values at
 * that moment. Pass-through properties and the formatted amount, contact and identification
 * strings read the entity on each access. IsSelected is the only mutable view state and the only
 * member here that calls OnPropertyChanged. The three small filter classes pair an optional value
 * with its display text.
 */
using ClubManager.ViewModels;

namespace ClubManager.Models
{
    public class CartelPublicitarioExtendido : BaseViewModel
    {
        public CartelPublicitario CartelPublicitario { get; }

        /// <summary>
        /// cartelPublicitario must not be null, because CalculateExtendedProperties reads it
        /// immediately.
        /// </summary>
        public CartelPublicitarioExtendido(CartelPublicitario cartelPublicitario)
        {
            CartelPublicitario = cartelPublicitario;
            CalculateExtendedProperties();
        }

        // Propiedades delegadas (wrappers)
        public int Id => CartelPublicitario.Id;
        public string Nombre => CartelPublicitario.Nombre;
        public string? PersonaContacto => CartelPublicitario.PersonaContacto;
        public string? Email => CartelPublicitario.Email;
        public string? Telefono => CartelPublicitario.Telefono;
        public string? Direccion => CartelPublicitario.Direccion;
        public decimal MontoAnual => CartelPublicitario.MontoAnual;
        public DateTime FechaCreacion => CartelPublicitario.FechaCreacion;
        public string? DNI_CIF => CartelPublicitario.DNI_CIF;
        public string? RazonSocial => CartelPublicitario.RazonSocial;

        // Propiedades calculadas extendidas
        public string EstadoTexto { get; private set; } = "";
        public string ColorEstado { get; private set; } = "";
        public string PagoTexto { get; private set; } = "";
        public string ColorPago { get; private set; } = "";
        public string TipoTexto { get; private set; } = "";
        public string ColorTipo { get; private set; } = "";

        public string MontoFormateado => $"€{MontoAnual:N2}";
        public bool TieneFoto => !string.IsNullOrEmpty(CartelPublicitario.RutaFoto);
        public bool TieneLogo => !string.IsNullOrEmpty(CartelPublicitario.RutaLogo);
        public string ContactoCompleto => $"{PersonaContacto} - {Email} - {Telefono}";
        public bool EsEmpresa { get; private set; }
        public string NombreCompleto => CartelPublicitario.NombreCompleto;
        /// <summary>
        /// Unlike NombreCompleto, this has no fallback: a company with no RazonSocial yields only
        /// the DNI_CIF in parentheses after an empty name.
        /// </summary>
        public string IdentificacionCompleta => EsEmpresa ? $"{RazonSocial} ({DNI_CIF})" : $"{Nombre} ({DNI_CIF})";

        // Propiedad para selección
        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            // OnPropertyChanged is called on every assignment, including one that sets the same
            // value again.
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }

        private void CalculateExtendedProperties()
        {
            EstadoTexto = CartelPublicitario.Activo ? "Activo" : "Inactivo";
            ColorEstado = CartelPublicitario.Activo ? "#4CAF50" : "#F44336";

            PagoTexto = CartelPublicitario.EstaPagado ? "Pagado" : "Pendiente";
            ColorPago = CartelPublicitario.EstaPagado ? "#4CAF50" : "#F44336";

            TipoTexto = CartelPublicitario.TipoColaborador.ToString();
            // Any TipoColaborador value not listed, such as an undefined number, gets the grey
            // fallback.
            ColorTipo = CartelPublicitario.TipoColaborador switch
            {
                TipoColaborador.PersonaFisica => "#2196F3",
                TipoColaborador.Empresa => "#4CAF50",
                TipoColaborador.Autonomo => "#FF9800",
                TipoColaborador.Asociacion => "#9C27B0",
                _ => "#9E9E9E"
            };

            // Empresa, Autonomo and Asociacion count as a company; PersonaFisica and unlisted
            // values do not. This choice switches IdentificacionCompleta between RazonSocial and
            // Nombre.
            EsEmpresa = CartelPublicitario.TipoColaborador == TipoColaborador.Empresa ||
                        CartelPublicitario.TipoColaborador == TipoColaborador.Autonomo ||
                        CartelPublicitario.TipoColaborador == TipoColaborador.Asociacion;
        }
    }

    // Clases auxiliares para filtros
    public class TipoColaboradorFilterItem
    {
        /// <summary>
        /// Nullable, so a list can hold an entry with no type alongside the concrete ones.
        /// </summary>
        public TipoColaborador? Value { get; set; }
        public string Texto { get; set; } = "";
    }

    /// <summary>
    /// Value is a nullable bool, so a list can hold true, false and an entry with no value.
    /// </summary>
    public class EstadoPagoFilterItem
    {
        public bool? Value { get; set; }
        public string Texto { get; set; } = "";
    }

    public class EstadoActivoFilterItem
    {
        public bool? Value { get; set; }
        public string Texto { get; set; } = "";
    }
}
