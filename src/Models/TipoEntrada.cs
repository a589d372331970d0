/*
 * Defines one ticket type for a match, with its name and price and an optional print template, and
 * holds its issued tickets. EntradasCount is unmapped, so it stays 0 unless code fills it.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace ClubManager.Models
{
    public class TipoEntrada
    {
        public int Id { get; set; }
        public int PartidoId { get; set; }
        public string Nombre { get; set; }
        public decimal Precio { get; set; }

        public virtual Partido Partido { get; set; }

        public int? PlantillaEntradaId { get; set; }
        public virtual PlantillaEntradaBD PlantillaEntrada { get; set; }

        public List<Entrada> Entradas { get; set; } = new List<Entrada>();

        [NotMapped]
        public int EntradasCount { get; set; }
    }
}
