using ClubManager.Models;

namespace ClubManager.Services
{
    /// <summary>
    /// Interfaz para los servicios de configuración del club
    /// </summary>
    public interface IConfiguracionService
    {
        /// <summary>
        /// Obtiene la configuración del club
        /// </summary>
        /// <returns>Configuración del club</returns>
        Configuracion GetConfiguracion();

        /// <summary>
        /// Guarda la configuración del club
        /// </summary>
        /// <param name="configuracion">Configuración a guardar</param>
        void SaveConfiguracion(Configuracion configuracion);

        /// <summary>
        /// Exporta la configuración a un archivo
        /// </summary>
        /// <param name="configuracion">Configuración a exportar</param>
        /// <param name="filePath">Ruta del archivo de exportación</param>
        void ExportConfiguracion(Configuracion configuracion, string filePath);

        /// <summary>
        /// Importa la configuración desde un archivo
        /// </summary>
        /// <param name="filePath">Ruta del archivo de importación</param>
        /// <returns>Configuración importada</returns>
        Configuracion ImportConfiguracion(string filePath);
    }
}
