using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// An entry of the raffle editor's type combo: Texto is shown, Value is stored.
    /// </summary>
    public class TipoSorteoItem
    {
        public TipoSorteo Value { get; set; }
        public string Texto { get; set; } = "";
    }
}
