/*
 * Makes a copy of a Patrocinador by building a new instance and assigning each listed property
 * from the original, so edits to the copy do not change the original object's own properties.
 */
using ClubManager.ViewModels;
using ClubManager.Models;
using ClubManager.Services;

namespace ClubManager
{
    // Extensiones para clonar para la vista de gestión

    public static class PatrocinadorExtensions
    {
        /// <summary>
        /// The original must not be null: an extension call on a null reference still runs, and
        /// reading its first property throws NullReferenceException.
        /// </summary>
        public static Patrocinador Clone(this Patrocinador original)
        {
            // Any property not named here keeps the new object's default value, so a property
            // added to Patrocinador must also be added to this list.
            return new Patrocinador
            {
                Id = original.Id,
                Nombre = original.Nombre,
                Descripcion = original.Descripcion,
                Direccion = original.Direccion,
                Email = original.Email,
                Telefono = original.Telefono,
                PersonaContacto = original.PersonaContacto,
                RutaFoto = original.RutaFoto,
                RutaLogo = original.RutaLogo,
                SitioWeb = original.SitioWeb,
                TipoPatrocinador = original.TipoPatrocinador,
                MontoPatrocinio = original.MontoPatrocinio,
                EstaPagado = original.EstaPagado,
                FechaInicio = original.FechaInicio,
                FechaFin = original.FechaFin,
                FechaPago = original.FechaPago,
                Activo = original.Activo,
                TemporadaId = original.TemporadaId,
                FechaCreacion = original.FechaCreacion,
                Observaciones = original.Observaciones
            };
        }
    }
}
