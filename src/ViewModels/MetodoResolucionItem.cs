using ClubManager.Models;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// An entry of the raffle editor's resolution-method combo: Texto is shown, Value is stored.
    /// </summary>
    public class MetodoResolucionItem
    {
        public MetodoResolucion Value { get; set; }
        public string Texto { get; set; } = "";
    }
}
