using System.Collections.Generic;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    /// <summary>
    /// Interfaz para el servicio de exportación de datos
    /// </summary>
    public interface IExportService
    {
        /// <summary>
        /// Exporta los datos de abonados a un formato CSV
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportAbonadosToCSV();

        /// <summary>
        /// Exporta los tipos de abono a un formato CSV
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportTiposAbonoToCSV();

        /// <summary>
        /// Exporta los datos de gestores a un formato CSV
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportGestoresToCSV();

        /// <summary>
        /// Exporta los datos de peñas a un formato CSV
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportPeñasToCSV();

        /// <summary>
        /// Exporta los datos de usuarios a un formato CSV
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportUsuariosToCSV();

        /// <summary>
        /// Exporta los datos de historial de abonados a un formato CSV
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportHistorialToCSV();

        /// <summary>
        /// Crea una copia de seguridad completa de todos los datos
        /// </summary>
        /// <returns>Tarea asíncrona</returns>
        Task ExportCompleteBackup();

        /// <summary>
        /// Exporta un informe personalizado
        /// </summary>
        /// <param name="title">Título del informe</param>
        /// <param name="data">Datos del informe</param>
        /// <returns>Tarea asíncrona</returns>
        Task ExportCustomReport(string title, string data);

        /// <summary>
        /// Exporta datos a Excel
        /// </summary>
        /// <typeparam name="T">Tipo de datos a exportar</typeparam>
        /// <param name="data">Datos a exportar</param>
        /// <param name="filePath">Ruta del archivo</param>
        /// <returns>Tarea asíncrona</returns>
        Task ExportToExcel<T>(IEnumerable<T> data, string filePath);

        /// <summary>
        /// Exporta datos a CSV
        /// </summary>
        /// <typeparam name="T">Tipo de datos a exportar</typeparam>
        /// <param name="data">Datos a exportar</param>
        /// <param name="filePath">Ruta del archivo</param>
        /// <returns>Tarea asíncrona</returns>
        Task ExportToCsv<T>(IEnumerable<T> data, string filePath);

        /// <summary>
        /// Exporta datos a PDF
        /// </summary>
        /// <typeparam name="T">Tipo de datos a exportar</typeparam>
        /// <param name="data">Datos a exportar</param>
        /// <param name="filePath">Ruta del archivo</param>
        /// <param name="title">Título del documento</param>
        /// <returns>Tarea asíncrona</returns>
        Task ExportToPdf<T>(IEnumerable<T> data, string filePath, string title);
    }
}
