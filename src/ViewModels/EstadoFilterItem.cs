/*
 * Combo entry pairing a label with an optional EstadoAbonado filter value.
 */
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class EstadoFilterItem
    {
        public string Texto { get; set; } = "";
        public EstadoAbonado? Value { get; set; }
        public override string ToString() => Texto;
    }
}
