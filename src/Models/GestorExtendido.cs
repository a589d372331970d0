using ClubManager.ViewModels;

namespace ClubManager.Models
{
    /// <summary>
    /// Sales agent display wrapper for the list print; the counts come from the loaded Abonados
    /// navigation and are computed once at construction.
    /// </summary>
    public class GestorExtendido : BaseViewModel
    {
        public Gestor Gestor { get; }

        public GestorExtendido(Gestor gestor)
        {
            Gestor = gestor;
            CalculateExtendedProperties();
        }

        private void CalculateExtendedProperties()
        {
            var abonados = Gestor.Abonados ?? new List<Abonado>();
            TotalAbonados = abonados.Count;
            AbonadosActivos = abonados.Count(a => a.Estado == EstadoAbonado.Activo);
            EstadoTexto = AbonadosActivos > 0 ? "Activo" : "Sin abonados activos";
        }

        // Propiedades delegadas (wrappers)
        public int Id => Gestor.Id;
        public string Nombre => Gestor.Nombre;
        public string? Telefono => Gestor.Telefono;
        public string? Email => Gestor.Email;
        public DateTime FechaCreacion => Gestor.FechaCreacion;

        // Propiedades calculadas extendidas
        public int TotalAbonados { get; private set; }
        public int AbonadosActivos { get; private set; }
        public string EstadoTexto { get; private set; } = "";
    }
}
