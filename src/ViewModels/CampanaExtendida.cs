/*
 * Wraps a Campana for display, passing its main fields through and adding display text, icon names
 * and colour strings. TotalSelecciones is passed to the constructor and can be changed later;
 * every other value is read from the wrapped Campana on each access.
 */
using System.Linq;
using System.Windows;
using ClubManager.Commands;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Extensión de Campana que añade información de selecciones para la UI
    /// </summary>
    public class CampanaExtendida
    {
        public Campana Campana { get; }
        
        public int Id => Campana.Id;
        public string Nombre => Campana.Nombre;
        public string? Descripcion => Campana.Descripcion;
        public bool Activa => Campana.Activa;
        public bool VisibleEnWeb => Campana.VisibleEnWeb;
        public decimal Precio => Campana.Precio;
        
        public int TotalSelecciones { get; set; }
        
        public string TipoVarianteTexto => Campana.TipoVariante ?? "Sin variante";
        
        /// <summary>
        /// Option values joined in Orden order; for example, options "M" (Orden 2) and "S" (Orden
        /// 1) give "S, M", and no options give "—".
        /// </summary>
        public string OpcionesTexto => Campana.Opciones.Any() 
            ? string.Join(", ", Campana.Opciones.OrderBy(o => o.Orden).Select(o => o.Valor))
            : "—";
        
        /// <summary>
        /// Any price that is zero or below displays as "Gratis".
        /// </summary>
        public string PrecioFormateado => Precio > 0 ? $"{Precio:N2} €" : "Gratis";
        public string IconoActiva => Activa ? "CheckCircle" : "CloseCircle";
        public string ColorActiva => Activa ? "#4CAF50" : "#F44336";
        public string IconoWeb => VisibleEnWeb ? "Web" : "WebOff";
        public string ColorWeb => VisibleEnWeb ? "#1a73e8" : "#9E9E9E";

        public CampanaExtendida(Campana campana, int totalSelecciones = 0)
        {
            Campana = campana;
            TotalSelecciones = totalSelecciones;
        }
    }
}
