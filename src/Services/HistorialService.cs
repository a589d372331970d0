/*
 * Records user actions as rows in a history table through Entity Framework, one row per call,
 * stamped with UTC time and the machine name. LogAsync reads the current user from the shared
 * session singleton and skips logging when no one is signed in; any failure is swallowed so
 * callers are never interrupted. Log runs LogAsync on a thread-pool task without awaiting it, so
 * the row may be saved after Log returns, or not at all. The Tipos constants supply values for the
 * action-type argument.
 */
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;
using System.Linq.Expressions;
using System.Text.Json;

namespace ClubManager.Services
{
    /// <summary>
    /// Servicio para registrar y consultar el historial de acciones del sistema.
    /// </summary>
    public static class HistorialService
    {
        /// <summary>
        /// Registra una accion en el historial. Fire-and-forget: nunca lanza excepciones.
        /// </summary>
        public static async Task LogAsync(string accion, string tipoAccion,
            string? entidad = null, int? entidadId = null, string? detalles = null, string resultado = "ok")
        {
            // The try covers the session lookup as well as the save, so any exception in either
            // step ends the call silently.
            try
            {
                var user = UserSession.Instance.CurrentUser;
                // With no signed-in user there is no UsuarioId to store, so the action is dropped
                // instead of being saved.
                if (user == null) return;

                // A new context for each call keeps the entry independent of any context the
                // caller holds and disposes it when the method ends, which matters because Log
                // runs this on another thread.
                using var context = new ClubDbContext();
                var historial = new HistorialAccion
                {
                    UsuarioId = user.Id,
                    Accion = accion,
                    TipoAccion = tipoAccion,
                    FechaHora = DateTime.UtcNow,
                    Detalles = detalles,
                    Entidad = entidad,
                    EntidadId = entidadId,
                    Resultado = resultado,
                    NombreMaquina = Environment.MachineName
                };

                context.HistorialAcciones.Add(historial);
                // Failures here, such as an unreachable database, go to the catch and the entry is
                // lost with no signal to the caller.
                await context.SaveChangesAsync();
            }
            catch (Exception)
            {
                // Fire-and-forget: no interrumpir la app si falla el logging
            }
        }

        /// <summary>
        /// Version sincrona para usar en contextos donde no se puede hacer await.
        /// </summary>
        public static void Log(string accion, string tipoAccion,
            string? entidad = null, int? entidadId = null, string? detalles = null, string resultado = "ok")
        {
            // The task is discarded, so the caller cannot await it or see when it finishes;
            // because LogAsync catches every exception, the task does not fault.
            _ = Task.Run(() => LogAsync(accion, tipoAccion, entidad, entidadId, detalles, resultado));
        }

        /// <summary>
        /// Constantes de tipos de accion para estandarizar el logging.
        /// </summary>
        public static class Tipos
        {
            /// <summary>
            /// These strings are stored as-is in TipoAccion, so renaming a value splits older
            /// history from new entries.
            /// </summary>
            public const string Login = "Login";
            public const string Logout = "Logout";
            public const string Abonados = "Abonados";
            public const string AbonadosGenerales = "AbonadosGenerales";
            public const string Usuarios = "Usuarios";
            public const string Permisos = "Permisos";
            public const string TiposAbono = "TiposAbono";
            public const string Gestores = "Gestores";
            public const string Peñas = "Peñas";
            public const string Partidos = "Partidos";
            public const string Temporadas = "Temporadas";
            public const string Patrocinadores = "Patrocinadores";
            public const string Lonas = "Lonas";
            public const string Carteles = "Carteles";
            public const string Entradas = "Entradas";
            public const string Escuelas = "Escuelas";
            public const string Campanas = "Campanas";
            public const string Sorteos = "Sorteos";
            public const string Configuracion = "Configuracion";
            public const string Acceso = "Acceso";
            public const string Exportacion = "Exportacion";
            public const string Importacion = "Importacion";
            public const string Impresion = "Impresion";
            public const string Sistema = "Sistema";
            public const string Plantillas = "Plantillas";
            public const string Encuestas = "Encuestas";
            public const string Bonos = "Bonos";
        }

    }
}
