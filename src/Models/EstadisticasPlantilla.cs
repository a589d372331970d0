namespace ClubManager.Models
{
    /// <summary>
    /// Estadísticas de uso de una plantilla (ITemplateService.GetEstadisticasAsync, que por ahora
    /// siempre devuelve una lista vacía). Ningún archivo lee todavía sus datos.
    /// </summary>
    public class EstadisticasPlantilla
    {
    }
}
