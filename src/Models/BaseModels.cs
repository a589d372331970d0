/*
 * Defines the template category entity and the abstract base that design templates inherit. Each
 * template stores its design as a JSON string, belongs to one category through
 * CategoriaPlantillaId and owns a collection of images. A category links back to both its card
 * templates and its ticket templates.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// Categoría para agrupar plantillas de diseño
    /// </summary>
    public class CategoriaPlantilla
    {
        [Key]
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
        public string? Descripcion { get; set; }

        public bool Activa { get; set; } = true;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        // Navegación
        public virtual ICollection<PlantillaTarjetaBD> PlantillasTarjeta { get; set; } = new List<PlantillaTarjetaBD>();
        /// <summary>
        /// Both collections start as empty lists, so a new category can be iterated or added to
        /// without a null check.
        /// </summary>
        public virtual ICollection<PlantillaEntradaBD> PlantillasEntrada { get; set; } = new List<PlantillaEntradaBD>();
    }

    /// <summary>
    /// Clase base abstracta para plantillas
    /// </summary>
    public abstract class PlantillaBase
    {
        public int Id { get; set; }

        [Required]
        [MaxLength(100)]
        public string Nombre { get; set; } = "";

        [MaxLength(500)]
        public string? Descripcion { get; set; }

        public bool EsPredeterminada { get; set; } = false;

        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;

        public DateTime FechaModificacion { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// An empty string fails [Required], because RequiredAttribute rejects empty strings by
        /// default; the "" default therefore does not pass validation on its own.
        /// </summary>
        [Required]
        public string JsonDiseno { get; set; } = "";

        // Categoría para agrupar plantillas
        public int CategoriaPlantillaId { get; set; }
        public virtual CategoriaPlantilla? Categoria { get; set; }

        // Navegación a imágenes asociadas
        public virtual ICollection<ImagenPlantilla> Imagenes { get; set; } = new List<ImagenPlantilla>();
    }
}
