/*
 * Plain ticket template holder with the same design fields as PlantillaEntradaBD but no
 * annotations, navigation or images. Descripcion is non-null and defaults to empty, and the size
 * defaults to 14 by 7 cm.
 */
using System;
using System.Text.Json;

namespace ClubManager.Models
{
    /// <summary>
    /// Clase para la gestión de plantillas de entrada (14cm x 7cm)
    /// </summary>
    public class PlantillaEntrada
    {
        public int Id { get; set; }
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public bool EsPredeterminada { get; set; } = false;
        public double AnchoCm { get; set; } = 14.0;
        public double AltoCm { get; set; } = 7.0;
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
        public DateTime FechaModificacion { get; set; } = DateTime.UtcNow;
        public string JsonDiseno { get; set; } = "";

        public int CategoriaPlantillaId { get; set; }
    }
}
