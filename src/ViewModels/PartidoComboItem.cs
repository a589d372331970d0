/*
 * Wraps a Partido for combo boxes and shows it as the local name, a dash, then the visitor name.
 */
using ClubManager.Models;

namespace ClubManager.ViewModels
{
    public class PartidoComboItem
    {
        public Partido Partido { get; }
        public string Display => $"{Partido.NombreLocal} - {Partido.NombreVisitante}";

        public PartidoComboItem(Partido partido)
        {
            Partido = partido;
        }
    }
}
