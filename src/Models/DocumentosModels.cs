using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    /// <summary>
    /// Plantillas para Carnets de Tarjeta
    /// Estilo similar a tarjeta de crédito horizontal
    /// </summary>
    public class PlantillaTarjetaBD : PlantillaBase
    {
        [Key]
        public new int Id { get; set; }

        public new int CategoriaPlantillaId { get; set; }
        public new virtual CategoriaPlantilla? Categoria { get; set; }

        // Dimensiones en píxeles para la UI
        public double AnchoPx { get; set; } = 350;
        public double AltoPx { get; set; } = 220;
    }

    /// <summary>
    /// Plantillas para Entradas (14cm × 7cm)
    /// Tamaño físico: 529.13 px × 264.57 px (96 dpi)
    /// </summary>
    [Table("PlantillasEntrada")]
    public class PlantillaEntradaBD : PlantillaBase
    {
        [Key]
        public new int Id { get; set; }

        public new int CategoriaPlantillaId { get; set; }
        public new virtual CategoriaPlantilla? Categoria { get; set; }

        // Dimensiones físicas fijas en centímetros
        public double AnchoCm { get; set; } = 14.0;
        public double AltoCm { get; set; } = 7.0;
    }

    /// <summary>
    /// Almacenamiento de imágenes utilizadas en las plantillas (base64 embebidas en JSON)
    /// </summary>
    public class ImagenPlantilla
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Nombre opcional para la imagen dentro de la plantilla (ej: "logo-club", "sponsor-1").
        /// </summary>
        [MaxLength(100)]
        public string? Nombre { get; set; }

        /// <summary>
        /// DataURI (data:image/png;base64,...) o ruta de archivo embebida.
        /// Se mantiene formato string para compatibilidad con la UI existente.
        /// </summary>
        [Required]
        public string DataUri { get; set; } = "";

        // FK nullable para relacionar a una plantilla específica
        public int? PlantillaTarjetaId { get; set; }
        public virtual PlantillaTarjetaBD? PlantillaTarjeta { get; set; }

        public int? PlantillaEntradaId { get; set; }
        public virtual PlantillaEntradaBD? PlantillaEntrada { get; set; }
    }
}
