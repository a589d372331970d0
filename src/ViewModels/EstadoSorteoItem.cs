using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// An entry of the raffle editor's state combo: Texto is shown, Value is stored.
    /// </summary>
    public class EstadoSorteoItem
    {
        public EstadoSorteo Value { get; set; }
        public string Texto { get; set; } = "";
    }
}
