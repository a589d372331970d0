/*
 * Enumerations shared by the models for states, kinds and choices across the club domains:
 * members, vouchers, banners, matches, sponsors, budgets, raffles and surveys. Their members take
 * the values 0, 1, 2 … in the order declared, so inserting or reordering members changes the
 * number behind every later member wherever it is stored as a number.
 */
namespace ClubManager.Models
{
    /// <summary>
    /// GestorExtendido and PeñaExtendida count a member as active only when its state is Activo.
    /// </summary>
    public enum EstadoAbonado { Activo, Inactivo }

    public enum EstadoAbonadoGeneral { Activo, Inactivo, Suspendido }

    public enum EstadoAlumnoEscuela { Activo, Suspendido }

    public enum EstadoBono { Activo, Agotado, Cancelado, Caducado }

    public enum EstadoLona { Disponible, Ocupada, Mantenimiento, DañoDaBaja }

    public enum UbicacionLona { Lateral, Fondo, Tribuna }

    public enum EstadoPartido { Programado, EnJuego, Finalizado, Suspendido }

    public enum TipoPatrocinador { Principal, Secundario, Local, Colaborador }

    public enum TipoColaborador { PersonaFisica, Empresa, Autonomo, Asociacion }

    /// <summary>
    /// This enum has a single member, Inferior.
    /// </summary>
    public enum PosicionEnCartel { Inferior }

    public enum PrioridadLinea { Baja, Media, Alta, Critica }

    public enum TipoPartidaPresupuesto { Ingreso, Gasto }

    public enum EscenarioPresupuesto { Pesimista, Realista, Optimista }

    public enum EstadoPresupuesto { Borrador, Aprobado, Cerrado }

    public enum TipoSolicitud { Nueva, Renovacion }

    public enum EstadoSolicitud { Pendiente, Aprobada, Rechazada }

    public enum TipoSorteo { AleatorioSimple, Papeletas, Ruleta, BomboVirtual }

    public enum EstadoSorteo { Borrador, Abierto, Cerrado, Resuelto, Cancelado }

    public enum MetodoResolucion { Automatico, Manual, NumeroExacto, RangoYNumero }

    /// <summary>
    /// Encuesta.Activo is true only for Activa, and Encuesta.ColorEstado maps each of these four
    /// values to a colour.
    /// </summary>
    public enum EstadoEncuesta { Borrador, Activa, Cerrada, Archivada }

    /// <summary>
    /// A member added here shows "❓" and "Desconocido" in EncuestaPregunta until the switches there
    /// list it.
    /// </summary>
    public enum TipoPregunta { TextoCorto, TextoLargo, OpcionUnica, OpcionMultiple, Escala, SiNo, Valoracion, Fecha, Numero, Desplegable }

    /// <summary>
    /// The sections a list printout can cover.
    /// </summary>
    public enum ListPrintSection
    {
        Abonados,
        AbonadosGenerales,
        Gestores,
        Peñas,
        LonasCampo,
        CartelPublicitario,
        Patrocinadores,
        AccesosAbonados,
        AccesosEntradas,
        TiposAbono,
        Escuelas
    }
}
