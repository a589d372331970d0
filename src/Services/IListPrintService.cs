using ClubManager.Models;
using ClubManager.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    /// <summary>
    /// Interfaz para el servicio de impresión de listados
    /// </summary>
    public interface IListPrintService
    {
        /// <summary>
        /// Imprime un listado de abonados
        /// </summary>
        /// <param name="abonados">Lista de abonados para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoAbonadosAsync(IEnumerable<AbonadoSelectableViewModel> abonados, string filtros = "");

        /// <summary>
        /// Imprime un listado de gestores
        /// </summary>
        /// <param name="gestores">Lista de gestores para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoGestoresAsync(IEnumerable<GestorExtendido> gestores, string filtros = "");

        /// <summary>
        /// Imprime un listado de peñas
        /// </summary>
        /// <param name="peñas">Lista de peñas para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoPeñasAsync(IEnumerable<PeñaExtendida> peñas, string filtros = "");

        /// <summary>
        /// Imprime un listado de abonados generales
        /// </summary>
        /// <param name="abonadosGenerales">Lista de abonados generales para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoAbonadosGeneralesAsync(IEnumerable<AbonadoGeneralSelectableViewModel> abonadosGenerales, string filtros = "");

        /// <summary>
        /// Imprime un listado de lonas de campo
        /// </summary>
        /// <param name="lonas">Lista de lonas de campo para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoLonasCampoAsync(IEnumerable<LonaCampoExtendida> lonas, string filtros = "");

        /// <summary>
        /// Imprime un listado de cartel publicitario
        /// </summary>
        /// <param name="colaboradores">Lista de colaboradores de cartel publicitario para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoCartelPublicitarioAsync(IEnumerable<CartelPublicitarioExtendido> colaboradores, string filtros = "");

        /// <summary>
        /// Imprime un listado de patrocinadores
        /// </summary>
        /// <param name="patrocinadores">Lista de patrocinadores para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoPatrocinadoresAsync(IEnumerable<PatrocinadorExtendido> patrocinadores, string filtros = "");

        /// <summary>
        /// Imprime un listado genérico (para datos diversos)
        /// </summary>
        /// <typeparam name="T">Tipo de datos</typeparam>
        /// <param name="items">Items para imprimir</param>
        /// <param name="titulo">Título del listado</param>
        /// <param name="columnas">Configuración de columnas</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoGenericoAsync<T>(IEnumerable<T> items, string titulo, Dictionary<string, System.Func<T, object>> columnas, string filtros = "");

        /// <summary>
        /// Imprime un listado de accesos de abonados
        /// </summary>
        /// <param name="registros">Lista de registros de acceso de abonados para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <param name="equipoVisitante">Equipo visitante para jornadas partido (opcional)</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoAccesosAbonadosAsync(IEnumerable<RegistroAcceso> registros, string filtros = "", string equipoVisitante = null);

        /// <summary>
        /// Imprime un listado de entradas de día
        /// </summary>
        /// <param name="registros">Lista de registros de entradas de día para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <param name="equipoVisitante">Equipo visitante para jornadas partido (opcional)</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoAccesosEntradasAsync(IEnumerable<RegistroAcceso> registros, string filtros = "", string equipoVisitante = null);
    }

    /// <summary>
    /// Interfaz ampliada para el servicio de impresión de listados con soporte para campañas dinámicas
    /// </summary>
    public interface IListPrintServiceV2
    {
        /// <summary>
        /// Imprime un listado de abonados con soporte para campañas dinámicas
        /// </summary>
        /// <param name="abonados">Lista de abonados para imprimir</param>
        /// <param name="filtros">Descripción de filtros aplicados</param>
        /// <param name="campañas">Lista de campañas para columnas dinámicas</param>
        /// <param name="seleccionesCampaña">Selecciones de campaña por abonado</param>
        /// <returns>True si la impresión fue exitosa</returns>
        Task<bool> ImprimirListadoAbonadosAsync(
            IEnumerable<AbonadoSelectableViewModel> abonados,
            string filtros = "",
            IEnumerable<Campana> campañas = null,
            Dictionary<int, Dictionary<int, string>> seleccionesCampaña = null);

        /// <summary>
        /// Imprime un listado de gestores
        /// </summary>
        Task<bool> ImprimirListadoGestoresAsync(IEnumerable<GestorExtendido> gestores, string filtros = "");

        /// <summary>
        /// Imprime un listado de peñas
        /// </summary>
        Task<bool> ImprimirListadoPeñasAsync(IEnumerable<PeñaExtendida> peñas, string filtros = "");

        /// <summary>
        /// Imprime un listado de abonados generales
        /// </summary>
        Task<bool> ImprimirListadoAbonadosGeneralesAsync(IEnumerable<AbonadoGeneralSelectableViewModel> abonadosGenerales, string filtros = "");

        /// <summary>
        /// Imprime un listado de lonas de campo
        /// </summary>
        Task<bool> ImprimirListadoLonasCampoAsync(IEnumerable<LonaCampoExtendida> lonas, string filtros = "");

        /// <summary>
        /// Imprime un listado de carteles publicitarios
        /// </summary>
        Task<bool> ImprimirListadoCartelPublicitarioAsync(IEnumerable<CartelPublicitarioExtendido> carteles, string filtros = "");

        /// <summary>
        /// Imprime un listado de patrocinadores
        /// </summary>
        Task<bool> ImprimirListadoPatrocinadoresAsync(IEnumerable<PatrocinadorExtendido> patrocinadores, string filtros = "");

        /// <summary>
        /// Imprime un listado de accesos de abonados
        /// </summary>
        Task<bool> ImprimirListadoAccesosAbonadosAsync(IEnumerable<RegistroAcceso> registros, string filtros = "", string equipoVisitante = null);

        /// <summary>
        /// Imprime un listado de entradas de día
        /// </summary>
        Task<bool> ImprimirListadoAccesosEntradasAsync(IEnumerable<RegistroAcceso> registros, string filtros = "", string equipoVisitante = null);

        /// <summary>
        /// Imprime un listado de tipos de abono
        /// </summary>
        Task<bool> ImprimirListadoTiposAbonoAsync(IEnumerable<TipoAbonoExtendido> tiposAbono, string filtros = "");

        /// <summary>
        /// Imprime un listado de escuelas de formación
        /// </summary>
        Task<bool> ImprimirListadoEscuelasAsync(IEnumerable<AlumnoEscuelaSelectableViewModel> alumnos, string filtros = "");
    }
}
