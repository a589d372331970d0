/*
 * One numbered, timestamped history line. Display joins the number, the description and the time
 * as hours, minutes and seconds.
 */
using System;

namespace ClubManager.ViewModels
{
    public class EntradaHistorialItem
    {
        public int Numero { get; set; }
        public DateTime Hora { get; set; }
        public string Descripcion { get; set; } = "";
        public string Display => $"#{Numero}  {Descripcion}  ({Hora:HH:mm:ss})";
    }
}
