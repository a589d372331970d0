using ClubManager.ViewModels;

namespace ClubManager.Models
{
    /// <summary>
    /// Membership type display wrapper for the list print; the member count comes from the
    /// loaded Abonados navigation and is computed once at construction.
    /// </summary>
    public class TipoAbonoExtendido : BaseViewModel
    {
        public TipoAbono TipoAbono { get; }

        public TipoAbonoExtendido(TipoAbono tipoAbono)
        {
            TipoAbono = tipoAbono;
            CalculateExtendedProperties();
        }

        private void CalculateExtendedProperties()
        {
            TotalAbonados = TipoAbono.Abonados?.Count ?? 0;
            // Estimated income: the list price times the members of this type.
            Ingresos = TipoAbono.Precio * TotalAbonados;
        }

        // Propiedades delegadas (wrappers)
        public int Id => TipoAbono.Id;
        public string Nombre => TipoAbono.Nombre;
        public string? Descripcion => TipoAbono.Descripcion;
        public decimal Precio => TipoAbono.Precio;
        public DateTime FechaCreacion => TipoAbono.FechaCreacion;

        // Propiedades calculadas extendidas
        public int TotalAbonados { get; private set; }
        public decimal Ingresos { get; private set; }
        public string PrecioFormateado => $"€{Precio:N2}";
        public string IngresosFormateados => $"€{Ingresos:N2}";
    }
}
