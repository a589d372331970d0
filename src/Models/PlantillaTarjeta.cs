using System;
using System.Collections.Generic;
using System.Linq;

namespace ClubManager.Models
{
    /// <summary>
    /// Plantilla de tarjeta en el diseñador (forma de aplicación de PlantillaTarjetaBD).
    /// Medidas en píxeles WPF (96 dpi). ElementosAnverso y ElementosReverso son las dos caras que se
    /// guardan; Elementos es la lista conjunta (al cargar, anverso seguido de reverso).
    /// </summary>
    public class PlantillaTarjeta
    {
        public int Id { get; set; }
        public string Nombre { get; set; } = "";
        public string Descripcion { get; set; } = "";
        public bool EsPredeterminada { get; set; } = false;
        public int CategoriaPlantillaId { get; set; }
        public DateTime FechaCreacion { get; set; } = DateTime.UtcNow;
        public DateTime FechaModificacion { get; set; } = DateTime.UtcNow;

        // Dimensiones en píxeles (mismos valores por defecto que PlantillaTarjetaBD)
        public double Ancho { get; set; } = 350;
        public double Alto { get; set; } = 220;

        public List<ElementoTarjeta> Elementos { get; set; } = new List<ElementoTarjeta>();
        public List<ElementoTarjeta> ElementosAnverso { get; set; } = new List<ElementoTarjeta>();
        public List<ElementoTarjeta> ElementosReverso { get; set; } = new List<ElementoTarjeta>();

        /// <summary>
        /// Copia nueva (Id 0, no predeterminada, fechas de ahora) con copias de los elementos.
        /// Un elemento que está a la vez en Elementos y en una cara sigue siendo una sola instancia
        /// en la copia.
        /// </summary>
        public PlantillaTarjeta Clonar(string nuevoNombre)
        {
            var copias = new Dictionary<ElementoTarjeta, ElementoTarjeta>(ReferenceEqualityComparer.Instance);
            ElementoTarjeta Copiar(ElementoTarjeta e)
            {
                if (!copias.TryGetValue(e, out var copia))
                {
                    copia = e.Clone();
                    copias[e] = copia;
                }
                return copia;
            }

            return new PlantillaTarjeta
            {
                Id = 0,
                Nombre = string.IsNullOrWhiteSpace(nuevoNombre) ? $"{Nombre} (copia)" : nuevoNombre,
                Descripcion = Descripcion,
                EsPredeterminada = false,
                CategoriaPlantillaId = CategoriaPlantillaId,
                FechaCreacion = DateTime.UtcNow,
                FechaModificacion = DateTime.UtcNow,
                Ancho = Ancho,
                Alto = Alto,
                ElementosAnverso = (ElementosAnverso ?? new List<ElementoTarjeta>()).Select(Copiar).ToList(),
                ElementosReverso = (ElementosReverso ?? new List<ElementoTarjeta>()).Select(Copiar).ToList(),
                Elementos = (Elementos ?? new List<ElementoTarjeta>()).Select(Copiar).ToList()
            };
        }

        /// <summary>
        /// Devuelve la lista de errores; vacía si la plantilla es válida.
        /// </summary>
        public List<string> Validar()
        {
            var errores = new List<string>();

            if (string.IsNullOrWhiteSpace(Nombre))
                errores.Add("El nombre de la plantilla es obligatorio");
            else if (Nombre.Length > 100)
                errores.Add("El nombre no puede superar los 100 caracteres");

            if (Descripcion != null && Descripcion.Length > 500)
                errores.Add("La descripción no puede superar los 500 caracteres");

            if (Ancho <= 0 || Alto <= 0)
                errores.Add($"Las dimensiones de la plantilla deben ser positivas ({Ancho} × {Alto})");

            var todos = (Elementos ?? new List<ElementoTarjeta>())
                .Concat(ElementosAnverso ?? new List<ElementoTarjeta>())
                .Concat(ElementosReverso ?? new List<ElementoTarjeta>())
                .Where(e => e != null)
                .Distinct<ElementoTarjeta>(ReferenceEqualityComparer.Instance)
                .ToList();

            foreach (var e in todos)
            {
                if (string.IsNullOrWhiteSpace(e.Id))
                    errores.Add($"Elemento {e.Tipo} sin identificador");

                if (e.Ancho <= 0 || e.Alto <= 0)
                    errores.Add($"Elemento {e.Tipo} con tamaño no válido ({e.Ancho} × {e.Alto})");

                if (e.Opacidad < 0 || e.Opacidad > 1)
                    errores.Add($"Elemento {e.Tipo} con opacidad fuera de rango ({e.Opacidad})");
            }

            // Los Id deben ser únicos en cada cara (el diseñador indexa por Id)
            foreach (var cara in new[] { ElementosAnverso, ElementosReverso })
            {
                if (cara == null) continue;
                foreach (var id in cara.Where(e => e != null && !string.IsNullOrWhiteSpace(e.Id))
                                       .GroupBy(e => e.Id).Where(g => g.Count() > 1).Select(g => g.Key))
                    errores.Add($"Id de elemento repetido: {id}");
            }

            return errores;
        }
    }
}
