using ClubManager.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    /// <summary>
    /// Interfaz para el servicio de impresión de tarjetas de abonados
    /// </summary>
    public interface ICardPrintService
    {
        /// <summary>
        /// Imprime una tarjeta de abonado usando la plantilla especificada
        /// </summary>
        /// <param name="abonado">Abonado para el que se imprimirá la tarjeta</param>
        /// <param name="plantilla">Plantilla de tarjeta a utilizar</param>
        /// <returns>True si la impresión fue exitosa, false en caso contrario</returns>
        Task<bool> ImprimirTarjetaAsync(ClubManager.Models.Abonado abonado, PlantillaTarjeta plantilla);
        
        /// <summary>
        /// Imprime múltiples tarjetas de abonados
        /// </summary>
        /// <param name="abonados">Lista de abonados para imprimir tarjetas</param>
        /// <param name="plantilla">Plantilla de tarjeta a utilizar</param>
        /// <param name="configuracion">Configuración de impresión</param>
        /// <param name="imprimirAnverso">True para imprimir anverso, False para reverso</param>
        /// <param name="onImpresionProgreso">Callback para reportar progreso de cada abonado impreso</param>
        /// <returns>Resultado de la impresión (exitosas y fallidas)</returns>
        Task<ResultadoImpresion> ImprimirTarjetasAsync(List<ClubManager.Models.Abonado> abonados, PlantillaTarjeta plantilla, ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso, System.Action<ClubManager.Models.Abonado, bool> onImpresionProgreso = null);
        
        /// <summary>
        /// Imprime tarjetas de abonados con configuración específica
        /// </summary>
        /// <param name="abonado">Abonado para el que se imprimirá la tarjeta</param>
        /// <param name="plantilla">Plantilla de tarjeta a utilizar</param>
        /// <param name="configuracion">Configuración de impresión</param>
        /// <param name="imprimirAnverso">True para imprimir anverso, False para reverso</param>
        /// <returns>Resultado de la impresión</returns>
        Task<ResultadoImpresion> ImprimirTarjetaAsync(ClubManager.Models.Abonado abonado, PlantillaTarjeta plantilla, ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso);
        
        // Métodos para tarjetas de abonados generales (sin alumno/asiento)
        
        /// <summary>
        /// Imprime una tarjeta de abonado general usando la plantilla especificada
        /// </summary>
        /// <param name="abonadoGeneral">Abonado general para el que se imprimirá la tarjeta</param>
        /// <param name="plantilla">Plantilla de tarjeta a utilizar</param>
        /// <returns>True si la impresión fue exitosa, false en caso contrario</returns>
        Task<bool> ImprimirTarjetaGeneralAsync(ClubManager.Models.AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla);
        
        /// <summary>
        /// Imprime múltiples tarjetas de abonados generales
        /// </summary>
        /// <param name="abonadosGenerales">Lista de abonados generales para imprimir tarjetas</param>
        /// <param name="plantilla">Plantilla de tarjeta a utilizar</param>
        /// <param name="configuracion">Configuración de impresión</param>
        /// <param name="imprimirAnverso">True para imprimir anverso, False para reverso</param>
        /// <returns>Resultado de la impresión (exitosas y fallidas)</returns>
        Task<ResultadoImpresion> ImprimirTarjetasGeneralesAsync(List<ClubManager.Models.AbonadoGeneral> abonadosGenerales, PlantillaTarjeta plantilla, ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso);
        
        /// <summary>
        /// Imprime tarjetas de abonados generales con configuración específica
        /// </summary>
        /// <param name="abonadoGeneral">Abonado general para el que se imprimirá la tarjeta</param>
        /// <param name="plantilla">Plantilla de tarjeta a utilizar</param>
        /// <param name="configuracion">Configuración de impresión</param>
        /// <param name="imprimirAnverso">True para imprimir anverso, False para reverso</param>
        /// <returns>Resultado de la impresión</returns>
        Task<ResultadoImpresion> ImprimirTarjetaGeneralAsync(ClubManager.Models.AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla, ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso);
        
        /// <summary>
        /// Genera una vista previa de una tarjeta de abonado general
        /// </summary>
        /// <param name="abonadoGeneral">Abonado general para mostrar en la vista previa</param>
        /// <param name="plantilla">Plantilla a utilizar</param>
        /// <returns>Elemento de vista previa</returns>
        Task<System.Windows.FrameworkElement> GenerarVistaPreviaGeneralAsync(ClubManager.Models.AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla);
        
        /// <summary>
        /// Genera una imagen de una tarjeta de abonado general
        /// </summary>
        /// <param name="abonadoGeneral">Abonado general para generar la imagen</param>
        /// <param name="plantilla">Plantilla a utilizar</param>
        /// <returns>Imagen BitmapSource</returns>
        Task<System.Windows.Media.Imaging.BitmapSource> GenerarImagenTarjetaGeneralAsync(ClubManager.Models.AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla);
        
        /// <summary>
        /// Exporta una tarjeta de abonado general a PDF
        /// </summary>
        /// <param name="abonadoGeneral">Abonado general para exportar</param>
        /// <param name="plantilla">Plantilla a utilizar</param>
        /// <param name="rutaArchivo">Ruta donde guardar el PDF</param>
        /// <returns>True si se exportó correctamente</returns>
        Task<bool> ExportarTarjetaGeneralAPdfAsync(ClubManager.Models.AbonadoGeneral abonadoGeneral, PlantillaTarjeta plantilla, string rutaArchivo);

        /// <summary>
        /// Imprime tarjetas de abonados en un folio usando un layout personalizado desde editor (JSON)
        /// </summary>
        Task<ResultadoImpresion> ImprimirTarjetasEnFolioAsync(List<ClubManager.Models.Abonado> abonados, PlantillaTarjeta plantilla, ConfiguracionImpresionEspecifica configuracion, bool imprimirAnverso);
        
        /// <summary>
        /// Genera una vista previa de una tarjeta
        /// </summary>
        /// <param name="abonado">Abonado para mostrar en la vista previa</param>
        /// <param name="plantilla">Plantilla a utilizar</param>
        /// <returns>Elemento de vista previa</returns>
        Task<System.Windows.FrameworkElement> GenerarVistaPreviaAsync(ClubManager.Models.Abonado abonado, PlantillaTarjeta plantilla);
        
        /// <summary>
        /// Genera una imagen de una tarjeta
        /// </summary>
        /// <param name="abonado">Abonado para generar la imagen</param>
        /// <param name="plantilla">Plantilla a utilizar</param>
        /// <returns>Imagen BitmapSource</returns>
        Task<System.Windows.Media.Imaging.BitmapSource> GenerarImagenTarjetaAsync(ClubManager.Models.Abonado abonado, PlantillaTarjeta plantilla);
        
        /// <summary>
        /// Exporta una tarjeta a PDF
        /// </summary>
        /// <param name="abonado">Abonado para exportar</param>
        /// <param name="plantilla">Plantilla a utilizar</param>
        /// <param name="rutaArchivo">Ruta donde guardar el PDF</param>
        /// <returns>True si se exportó correctamente</returns>
        Task<bool> ExportarTarjetaAPdfAsync(ClubManager.Models.Abonado abonado, PlantillaTarjeta plantilla, string rutaArchivo);
        
        /// <summary>
        /// Obtiene la lista de impresoras disponibles
        /// </summary>
        /// <returns>Lista de nombres de impresoras disponibles</returns>
        List<string> GetImpresorasDisponibles();
        
        /// <summary>
        /// Valida si una impresora está disponible y funcional
        /// </summary>
        /// <param name="nombreImpresora">Nombre de la impresora a validar</param>
        /// <returns>True si la impresora está disponible</returns>
        Task<bool> ValidarImpresoraAsync(string nombreImpresora);
    }
}
