using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// An income or expense category of the budget. FuenteCalculo names the data that fills the
    /// real amount automatically (Abonados, Patrocinadores…), or is null.
    /// </summary>
    public class CategoriaPresupuesto
    {
        public int Id { get; set; }

        public string Nombre { get; set; } = "";
        public string? Descripcion { get; set; }
        public string? Icono { get; set; }
        public string? Color { get; set; }
        public string? FuenteCalculo { get; set; }

        public TipoPartidaPresupuesto Tipo { get; set; }
        public int Orden { get; set; }
        public bool EsPredeterminada { get; set; }
        public bool Activa { get; set; } = true;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        [NotMapped]
        public string TipoTexto => Tipo == TipoPartidaPresupuesto.Ingreso ? "Ingreso" : "Gasto";
    }
}
