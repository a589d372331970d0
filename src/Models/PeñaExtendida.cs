using ClubManager.ViewModels;

namespace ClubManager.Models
{
    /// <summary>
    /// Supporter group display wrapper for the list print; the counts come from the loaded
    /// Abonados navigation and are computed once at construction.
    /// </summary>
    public class PeñaExtendida : BaseViewModel
    {
        public Peña Peña { get; }

        public PeñaExtendida(Peña peña)
        {
            Peña = peña;
            CalculateExtendedProperties();
        }

        private void CalculateExtendedProperties()
        {
            var abonados = Peña.Abonados ?? new List<Abonado>();
            TotalAbonados = abonados.Count;
            AbonadosActivos = abonados.Count(a => a.Estado == EstadoAbonado.Activo);
            AbonadosPagados = abonados.Count(a => a.EstaPagado);
            // A group with no members shows 0 %.
            PorcentajePagados = TotalAbonados > 0 ? AbonadosPagados * 100.0 / TotalAbonados : 0;
            EstadisticaTexto = $"{AbonadosPagados}/{TotalAbonados} pagados";
        }

        // Propiedades delegadas (wrappers)
        public int Id => Peña.Id;
        public string Nombre => Peña.Nombre;

        // Propiedades calculadas extendidas
        public int TotalAbonados { get; private set; }
        public int AbonadosActivos { get; private set; }
        public int AbonadosPagados { get; private set; }
        public double PorcentajePagados { get; private set; }
        public string EstadisticaTexto { get; private set; } = "";
    }
}
