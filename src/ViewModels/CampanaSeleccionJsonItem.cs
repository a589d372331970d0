using System.Text.Json.Serialization;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// One campaign chosen in a web request, as stored in SolicitudAbonado.CampanasSeleccionJson:
    /// [{campanId, opcionId}].
    /// </summary>
    public class CampanaSeleccionJsonItem
    {
        [JsonPropertyName("campanId")]
        public int CampanaId { get; set; }
        public int? OpcionId { get; set; }
    }
}
