/*
 * Holds a user's permission switches as bool properties on one object, linked to a Usuario by
 * UsuarioId. Each property carries a PermisoInfo attribute giving a section, a group, a display
 * label and an orden number, and some also pass soloParaAdmin: false. The section and group
 * strings, not the #region blocks, say where a flag belongs; the Soporte y Notificaciones region,
 * for example, uses the section Control de Acceso. The flags are independent, so granting a Manage
 * or Configure flag sets no matching Access flag.
 */
namespace ClubManager.Models
{
    /// <summary>
    /// Every property is a plain bool with no initializer except CanAccessCartelPartidos, which
    /// sets false explicitly, so a new instance starts with all permissions off until something
    /// assigns them.
    /// </summary>
    public class UserPermissions
    {
        public int Id { get; set; }
        /// <summary>
        /// Holds the key of the owning Usuario. The Usuario navigation below is marked null!, which
        /// only silences nullable warnings; that reference is null on a fresh instance until it is
        /// assigned.
        /// </summary>
        public int UsuarioId { get; set; }

        // Relación con Usuario
        public virtual Usuario Usuario { get; set; } = null!;

        #region Acceso a Módulos y Funcionalidades

        // ============ ACCESO A MÓDULOS ============
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Panel Principal", orden: 0)]
        public bool CanAccessDashboard { get; set; }

        /// <summary>
        /// Widgets and Configurar Widgets share group and orden 0 with Panel Principal, so orden
        /// does not tell these three apart; unlike Panel Principal, both pass soloParaAdmin: false
        /// explicitly.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Widgets del Panel", orden: 0, soloParaAdmin: false)]
        public bool CanAccessDashboardWidgets { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Configurar Widgets", orden: 0, soloParaAdmin: false)]
        public bool CanConfigureDashboardWidgets { get; set; }

        /// <summary>
        /// From here the group counts orden upward, from 1 for Gestión de Abonados to 27 for
        /// Imprimir Bonos, and Presupuestos continues at 28 and 29 at the end of the class.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestión de Abonados", orden: 1)]
        public bool CanAccessAbonados { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Abonados Generales", orden: 2)]
        public bool CanAccessAbonadosGenerales { get; set; }

        /// <summary>
        /// Separate from CanAccessAbonadosGenerales, and nothing here links the two, so a user may
        /// hold either one without the other.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestionar Abonados Generales", orden: 3)]
        public bool CanManageAbonadosGenerales { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Tipos de Abono", orden: 4)]
        public bool CanAccessTiposAbono { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestores", orden: 5)]
        public bool CanAccessGestores { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Peñas", orden: 6)]
        public bool CanAccessPeñas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Usuarios", orden: 7)]
        public bool CanAccessUsuarios { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Historial", orden: 8)]
        public bool CanAccessHistorial { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Configuración", orden: 9)]
        public bool CanAccessConfiguracion { get; set; }

        /// <summary>
        /// Sits in the source between Configuración (orden 9) and Plantillas Tarjetas (orden 10)
        /// but is tagged orden 0, the same value as Panel Principal.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Config. Impresión", orden: 0, soloParaAdmin: false)]
        public bool CanAccessConfiguracionImpresion { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Plantillas Tarjetas", orden: 10)]
        public bool CanAccessTemplates { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Plantillas Avanzadas", orden: 11)]
        public bool CanAccessPlantillas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestionar Plantillas", orden: 12)]
        public bool CanManagePlantillas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestión de Partidos", orden: 13)]
        public bool CanAccessPartidos { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Temporadas", orden: 14)]
        public bool CanAccessTemporadas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Escuelas", orden: 15)]
        public bool CanAccessEscuelas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestionar Escuelas", orden: 16)]
        public bool CanManageEscuelas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Peticiones Web", orden: 17)]
        public bool CanAccessPeticionesWeb { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Campañas", orden: 18)]
        public bool CanAccessCampanas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Equipos", orden: 19)]
        public bool CanAccessEquipos { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Sorteos", orden: 20)]
        public bool CanAccessSorteos { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Editar Sorteos", orden: 21)]
        public bool CanManageSorteos { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Editar Web", orden: 22)]
        public bool CanEditWeb { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Encuestas", orden: 23)]
        public bool CanAccessEncuestas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Editar Encuestas", orden: 24)]
        public bool CanManageEncuestas { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Bonos", orden: 25)]
        public bool CanAccessBonos { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestionar Bonos", orden: 26)]
        public bool CanManageBonos { get; set; }

        /// <summary>
        /// Distinct from the general CanPrint flag further down; nothing in this class derives one
        /// from the other.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Imprimir Bonos", orden: 27)]
        public bool CanPrintBonos { get; set; }

        /// <summary>
        /// A new group, Módulos de patrocinio, restarts orden at 0 within the same section.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos de patrocinio", "Patrocinadores", orden: 0)]
        public bool CanAccessPatrocinadores { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos de patrocinio", "Cartel Publicitario", orden: 1)]
        public bool CanAccessCartelPublicitario { get; set; }

        [PermisoInfo("Acceso a Módulos", "Módulos de patrocinio", "Lonas de Campo", orden: 2)]
        public bool CanAccessLonasCampo { get; set; }

        /// <summary>
        /// Shares group and orden 0 with Patrocinadores and passes soloParaAdmin: false. Its
        /// explicit false initializer matches the bool default, so it behaves like the other
        /// properties.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos de patrocinio", "Cartel Partidos", orden: 0, soloParaAdmin: false)]
        public bool CanAccessCartelPartidos
        {
            get; set;
        } = false;

        #endregion

        #region Permisos de Acciones

        // ============ PERMISOS DE GESTIÓN DE ABONADOS ============
        [PermisoInfo("Permisos de Acciones", "Gestión de abonados", "Crear Abonados", orden: 0)]
        public bool CanCreateAbonados { get; set; }

        /// <summary>
        /// Abonado-specific actions are numbered 0 to 2 in their own group and are independent of
        /// the Editar and Eliminar flags in Gestión general.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión de abonados", "Editar Abonados", orden: 1)]
        public bool CanEditAbonados { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión de abonados", "Eliminar Abonados", orden: 2)]
        public bool CanDeleteAbonados { get; set; }

        // ============ EXPORTACIÓN E IMPORTACIÓN ============
        [PermisoInfo("Permisos de Acciones", "Gestión de datos", "Exportar Datos", orden: 0)]
        public bool CanExportData { get; set; }

        /// <summary>
        /// The only flag in Gestión de datos that passes soloParaAdmin: false; Exportar Datos
        /// leaves that argument at the attribute's default.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión de datos", "Importar Datos", orden: 1, soloParaAdmin: false)]
        public bool CanImportData { get; set; }

        // ============ PERMISOS GENERALES ============
        [PermisoInfo("Permisos de Acciones", "Gestión general", "Editar (General)", orden: 0)]
        public bool CanEdit { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión general", "Eliminar (General)", orden: 1)]
        public bool CanDelete { get; set; }

        /// <summary>
        /// The only flag in Gestión general that sets soloParaAdmin: false. It is a separate switch
        /// from CanExportData and CanExportRegistrosAcceso.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión general", "Exportar (General)", orden: 2, soloParaAdmin: false)]
        public bool CanExport { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión general", "Imprimir", orden: 3)]
        public bool CanPrint { get; set; }

        // ============ GESTIÓN AVANZADA ============
        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Gestionar Temporadas", orden: 0)]
        public bool CanManageSeasons { get; set; }

        /// <summary>
        /// Shares orden 0 with Gestionar Temporadas in the Gestión avanzada group.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Cambiar Licencia", orden: 0, soloParaAdmin: false)]
        public bool CanChangeLicense { get; set; }

        /// <summary>
        /// Backup rights are split into four switches numbered 1 to 4; holding one of them, such as
        /// Restaurar, does not set Acceso a Backup/Restore.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Crear Backups", orden: 1)]
        public bool CanCreateBackups { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Acceso a Backup/Restore", orden: 2)]
        public bool CanAccessBackupRestore { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Restaurar Backups", orden: 3)]
        public bool CanRestoreBackups { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Eliminar Backups", orden: 4)]
        public bool CanDeleteBackups { get; set; }

        /// <summary>
        /// The reporting and statistics flags from here to the end of the group all use orden 0 and
        /// soloParaAdmin: false, so orden does not distinguish them from each other or from
        /// Gestionar Temporadas and Cambiar Licencia.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Reportes", orden: 0, soloParaAdmin: false)]
        public bool CanAccessReportes { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Generar Reportes", orden: 0, soloParaAdmin: false)]
        public bool CanGenerateReportes { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Estadísticas", orden: 0, soloParaAdmin: false)]
        public bool CanAccessEstadisticas { get; set; }

        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Estadísticas Avanzadas", orden: 0, soloParaAdmin: false)]
        public bool CanAccessEstadisticasAvanzadas { get; set; }

        /// <summary>
        /// Ver Estadísticas Avanzadas is a separate flag from Estadísticas Avanzadas above and can
        /// hold a different value.
        /// </summary>
        [PermisoInfo("Permisos de Acciones", "Gestión avanzada", "Ver Estadísticas Avanzadas", orden: 0, soloParaAdmin: false)]
        public bool CanViewEstadisticasAvanzadas { get; set; }

        #endregion

        #region Control de Acceso

        // ============ CONTROL DE ACCESO ============
        [PermisoInfo("Control de Acceso", "Control de acceso", "Acceso al Módulo", orden: 0)]
        public bool CanAccessControlAcceso { get; set; }

        /// <summary>
        /// The Control de acceso group numbers its eight flags from 0 to 7 with no repeated values,
        /// running from module access through Gestionar Partidos.
        /// </summary>
        [PermisoInfo("Control de Acceso", "Control de acceso", "Operar Control", orden: 1)]
        public bool CanOperateControlAcceso { get; set; }

        [PermisoInfo("Control de Acceso", "Control de acceso", "Configurar Sistema", orden: 2)]
        public bool CanConfigureControlAcceso { get; set; }

        /// <summary>
        /// Advanced access control has its own pair of flags, and neither is implied by Acceso al
        /// Módulo or Configurar Sistema.
        /// </summary>
        [PermisoInfo("Control de Acceso", "Control de acceso", "Acceso Control Avanzado", orden: 3)]
        public bool CanAccessControlAccesoAvanzado { get; set; }

        [PermisoInfo("Control de Acceso", "Control de acceso", "Configurar Control Avanzado", orden: 4)]
        public bool CanConfigureControlAccesoAvanzado { get; set; }

        [PermisoInfo("Control de Acceso", "Control de acceso", "Ver Registros", orden: 5)]
        public bool CanViewRegistrosAcceso { get; set; }

        [PermisoInfo("Control de Acceso", "Control de acceso", "Exportar Registros", orden: 6)]
        public bool CanExportRegistrosAcceso { get; set; }

        /// <summary>
        /// Match management sits in this group, apart from CanAccessPartidos under Módulos
        /// principales, and the two flags are independent.
        /// </summary>
        [PermisoInfo("Control de Acceso", "Control de acceso", "Gestionar Partidos", orden: 7)]
        public bool CanManagePartidos { get; set; }

        #endregion

        #region Soporte y Notificaciones

        // ============ ACCESO A SOPORTE ============
        [PermisoInfo("Control de Acceso", "Soporte", "Acceso a Soporte", orden: 0, soloParaAdmin: false)]
        public bool CanAccessSoporte { get; set; }

        /// <summary>
        /// Both Soporte flags sit in the section Control de Acceso despite the region name, and
        /// both use orden 0 with soloParaAdmin: false.
        /// </summary>
        [PermisoInfo("Control de Acceso", "Soporte", "Solicitar Soporte", orden: 0, soloParaAdmin: false)]
        public bool CanRequestSoporte { get; set; }

        // ============ NOTIFICACIONES E INTEGRACIONES ============
        [PermisoInfo("Control de Acceso", "Notificaciones", "Acceso a Notificaciones", orden: 0, soloParaAdmin: false)]
        public bool CanAccessNotificaciones { get; set; }

        [PermisoInfo("Control de Acceso", "Notificaciones", "Gestionar Notificaciones", orden: 0, soloParaAdmin: false)]
        public bool CanManageNotificaciones { get; set; }

        /// <summary>
        /// The Integraciones flags are filed under the Notificaciones group, and all four flags in
        /// that group use orden 0 and soloParaAdmin: false.
        /// </summary>
        [PermisoInfo("Control de Acceso", "Notificaciones", "Acceso a Integraciones", orden: 0, soloParaAdmin: false)]
        public bool CanAccessIntegraciones { get; set; }

        [PermisoInfo("Control de Acceso", "Notificaciones", "Gestionar Integraciones", orden: 0, soloParaAdmin: false)]
        public bool CanManageIntegraciones { get; set; }

        #endregion

        /// <summary>
        /// Declared after all the regions yet tagged Acceso a Módulos / Módulos principales, so it
        /// belongs with the module flags and continues their orden after Imprimir Bonos at orden
        /// 27.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Presupuestos", orden: 28)]
        public bool CanAccessPresupuestos { get; set; }

        /// <summary>
        /// The management flag pairs with Presupuestos access at the next orden, 29, and, like
        /// every flag here, is set on its own.
        /// </summary>
        [PermisoInfo("Acceso a Módulos", "Módulos principales", "Gestionar Presupuestos", orden: 29)]
        public bool CanManagePresupuestos { get; set; }
    }
}
