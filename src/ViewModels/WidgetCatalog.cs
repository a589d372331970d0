/*
 * Builds the dashboard's catalogue of widgets for one season and trims it to those the current
 * user may see. GetAllWidgets creates a fresh list of WidgetInfo entries on every call. Each entry
 * carries display data (icon, title, colours, grid position and span), the name of a permission
 * property, and a GetValor delegate that queries the database only when it is invoked with a
 * context and a season. Most delegates filter by the season id captured at call time rather than
 * by their own season argument. After the list is built, a reflection lookup on UserPermissions
 * keeps only the entries whose named boolean property reads true, and a null permissions object
 * yields an empty list.
 */
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Velopack;

namespace ClubManager.ViewModels
{
    /// <summary>
    /// Keeps no state between calls. Every call to GetAllWidgets builds new WidgetInfo objects and
    /// new delegates, so callers may change, reorder or discard the returned entries without
    /// affecting what later calls return.
    /// </summary>
    public static class WidgetCatalog
    {
        /// <summary>
        /// Returns the widgets visible under permisos for the given season, in the order they are
        /// declared below. No database access happens here: each widget's GetValor runs its own
        /// queries later, when the caller passes a database context (db) and a season (t). A null
        /// temporada throws a NullReferenceException on the first statement, before any permission
        /// check. A null permisos returns an empty list instead.
        /// </summary>
        public static List<WidgetInfo> GetAllWidgets(Temporada temporada, UserPermissions permisos)
        {
            // The id is copied once into a local, so every lambda below captures a plain value
            // that EF Core sends as a query parameter. Because of this capture, those delegates
            // keep filtering by this season even if GetValor is later called with a different
            // season. Only the projected-income widget reads t.Id instead. The captured id also
            // scopes the nested counts in the list widgets. For example, a manager's subscribers
            // are counted only when their own TemporadaId matches, and the rows are then sorted
            // from most to fewest subscribers.
            var temporadaId = temporada.Id;

            // GetValor returns values of different runtime types from widget to widget: counts,
            // decimal sums, formatted strings such as "3 / 5" or "€940.00", and lists of
            // GestorAbonadosInfo, PeñaAbonadosInfo or an anonymous type. The code that displays a
            // value has to handle each of these shapes. Widgets that set no DefaultCol or
            // DefaultRow keep whatever WidgetInfo uses by default. The time filters mix
            // DateTime.Now (monthly income) with DateTime.UtcNow (next match, users seen in the
            // last seven days).
            var todosWidgets = new List<WidgetInfo>
        {
            // Widgets estadísticos principales
            new WidgetInfo { Id = "socios",                  Icono = "📊", Titulo = "Abonados",              Subtitulo = "Total registrados",           Background = "#3B82F6", Foreground = "White",  DefaultCol = 0, DefaultRow = 0, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Abonados.Count(a => a.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "abonados_activos",        Icono = "🟢", Titulo = "Abonados activos",     Subtitulo = "En la temporada",              Background = "#10B981", Foreground = "White",  DefaultCol = 1, DefaultRow = 0, Permiso = "CanAccessAbonados", GetValor = (db, t) => db.Abonados.Count(a => a.TemporadaId == temporadaId && a.Estado == EstadoAbonado.Activo) },
            new WidgetInfo { Id = "abonados_inactivos",      Icono = "🟠", Titulo = "Abonados inactivos",   Subtitulo = "En la temporada",              Background = "#F59E0B", Foreground = "White",  DefaultCol = 2, DefaultRow = 0, Permiso = "CanAccessAbonados", GetValor = (db, t) => db.Abonados.Count(a => a.TemporadaId == temporadaId && a.Estado == EstadoAbonado.Inactivo) },
            new WidgetInfo { Id = "abonados_generales",      Icono = "👥", Titulo = "Abonados generales",   Subtitulo = "Total",                        Background = "#6366F1", Foreground = "White",  DefaultCol = 3, DefaultRow = 0, Permiso = "CanAccessAbonadosGenerales", GetValor = (db, t) => db.AbonadosGenerales.Count(a => a.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "gestores",                Icono = "🧑‍💼", Titulo = "Gestores",            Subtitulo = "Total",                        Background = "#F43F5E", Foreground = "White",  DefaultCol = 0, DefaultRow = 1, Permiso = "CanAccessGestores", GetValor = (db, t) => db.Gestores.Count(g => g.TemporadaId == temporadaId) },
            new WidgetInfo {
                Id = "gestores_con_abonados_lista", Icono = "🧑‍💼", Titulo = "Gestores y abonados", Subtitulo = "Detalle por gestor",
                Background = "#6366F1", Foreground = "White", DefaultCol = 1, DefaultRow = 1, DefaultColSpan = 2, Permiso = "CanAccessGestores",
                GetValor = (db, t) => db.Gestores
                    .Where(g => g.TemporadaId == temporadaId)
                    .Select(g => new GestorAbonadosInfo {
                        NombreGestor = g.Nombre,
                        TotalAbonados = g.Abonados.Count(a => a.TemporadaId == temporadaId)
                    })
                    .OrderByDescending(x => x.TotalAbonados)
                    .ToList()
            },
            new WidgetInfo { Id = "peñas",                   Icono = "🎉", Titulo = "Peñas",                Subtitulo = "Total",                        Background = "#22D3EE", Foreground = "Black",  DefaultCol = 1, DefaultRow = 1, Permiso = "CanAccessPeñas", GetValor = (db, t) => db.Peñas.Count(p => p.TemporadaId == temporadaId) },
            new WidgetInfo {
                Id = "peñas_con_abonados_lista", Icono = "🎉", Titulo = "Peñas y abonados", Subtitulo = "Detalle por peña",
                Background = "#A3E635", Foreground = "Black", DefaultCol = 3, DefaultRow = 1, DefaultColSpan = 2, Permiso = "CanAccessPeñas",
                GetValor = (db, t) => db.Peñas
                    .Where(p => p.TemporadaId == temporadaId)
                    .Select(p => new PeñaAbonadosInfo {
                        NombrePeña = p.Nombre,
                        TotalAbonados = p.Abonados.Count(a => a.TemporadaId == temporadaId)
                    })
                    .OrderByDescending(x => x.TotalAbonados)
                    .ToList()
            },                new WidgetInfo { Id = "tipos_abono",             Icono = "🎫", Titulo = "Tipos de abono",         Subtitulo = "Activos",                      Background = "#A3E635", Foreground = "Black",  DefaultCol = 2, DefaultRow = 1, Permiso = "CanAccessTiposAbono", GetValor = (db, t) => db.TiposAbono.Count(tab => tab.TemporadaId == temporadaId && tab.Activo) },
            new WidgetInfo {
                Id = "tipos_abono_lista", Icono = "🎫", Titulo = "Tipos de abono y abonados", Subtitulo = "Detalle por tipo",
                Background = "#A3E635", Foreground = "Black", DefaultCol = 1, DefaultRow = 2, DefaultColSpan = 2, Permiso = "CanAccessTiposAbono",
                GetValor = (db, t) => db.TiposAbono
                    .Where(tab => tab.TemporadaId == temporadaId)
                    .Select(tab => new { NombreTipo = tab.Nombre, TotalAbonados = tab.Abonados.Count(a => a.TemporadaId == temporadaId) })
                    .OrderByDescending(x => x.TotalAbonados)
                    .ToList()
            },            new WidgetInfo { Id = "patrocinadores",          Icono = "🏆", Titulo = "Patrocinadores",         Subtitulo = "Total y estado",               Background = "#F472B6", Foreground = "Black",  DefaultCol = 3, DefaultRow = 1, Permiso = "CanAccessPatrocinadores", GetValor = (db, t) => db.Patrocinadores.Count(p => p.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "lonas",                   Icono = "🖼️", Titulo = "Lonas campo",            Subtitulo = "Disponibles/Ocupadas",         Background = "#64748B", Foreground = "White",  DefaultCol = 0, DefaultRow = 2, Permiso = "CanAccessLonasCampo", GetValor = (db, t) => $"{db.LonasCampo.Count(l => l.TemporadaId == temporadaId && l.Estado == EstadoLona.Disponible)} / {db.LonasCampo.Count(l => l.TemporadaId == temporadaId && l.Estado == EstadoLona.Ocupada)}" },
            new WidgetInfo { Id = "carteles",                Icono = "📰", Titulo = "Carteles partido",      Subtitulo = "Generados/Publicados",         Background = "#A3E635", Foreground = "Black",  DefaultCol = 1, DefaultRow = 2, Permiso = "CanAccessCartelPartidos", GetValor = (db, t) => $"{db.CartelesPartido.Count(c => c.TemporadaId == temporadaId && c.CartelGenerado)} / {db.CartelesPartido.Count(c => c.TemporadaId == temporadaId && c.Publicado)}" },
            new WidgetInfo { Id = "entradas",                Icono = "🎟", Titulo = "Entradas",               Subtitulo = "Vendidas",                     Background = "#F59E0B", Foreground = "White",  DefaultCol = 2, DefaultRow = 2, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Entradas.Count(e => e.Usada && e.TipoEntrada.Partido.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "ingresos",                Icono = "💰", Titulo = "Ingresos",               Subtitulo = "Este mes",                     Background = "#10B981", Foreground = "White",  DefaultCol = 3, DefaultRow = 2, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Patrocinadores.Where(p => p.TemporadaId == temporadaId && p.FechaPago.HasValue && p.FechaPago.Value.Month == DateTime.Now.Month && p.FechaPago.Value.Year == DateTime.Now.Year).Sum(p => p.MontoPatrocinio) },
            new WidgetInfo { Id = "proximo_partido",         Icono = "⚽", Titulo = "Próximo partido",       Subtitulo = "Local vs Visitante",           Background = "#EF4444", Foreground = "White",  DefaultCol = 0, DefaultRow = 3, Permiso = "CanAccessPartidos", GetValor = (db, t) => db.Partidos.Where(p => p.TemporadaId == temporadaId && p.FechaHoraInicio > DateTime.UtcNow).OrderBy(p => p.FechaHoraInicio).Select(p => p.NombrePartido).FirstOrDefault() ?? "Sin partidos" },
            new WidgetInfo { Id = "estadisticas",            Icono = "📈", Titulo = "Estadísticas",           Subtitulo = "Accesos y actividad",          Background = "#F472B6", Foreground = "Black",  DefaultCol = 1, DefaultRow = 3, Permiso = "CanAccessEstadisticas", GetValor = (db, t) => db.RegistrosAccesoPartido.Count(r => r.Partido.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "usuarios",                Icono = "👤", Titulo = "Usuarios",               Subtitulo = "Registrados",  Background = "#F43F5E", Foreground = "White",  DefaultCol = 2, DefaultRow = 3, Permiso = "CanAccessUsuarios", GetValor = (db, t) => db.Usuarios.Count() },
            new WidgetInfo { Id = "configuracion",           Icono = "⚙️", Titulo = "Configuración",          Subtitulo = "Opciones del club",            Background = "#64748B", Foreground = "White",  DefaultCol = 3, DefaultRow = 3, Permiso = "CanAccessConfiguracion", GetValor = (db, t) => db.Configuracion.FirstOrDefault(c => c.TemporadaId == temporadaId)?.NombreClub ?? "" },
            new WidgetInfo { Id = "plantillas",              Icono = "🗂️", Titulo = "Plantillas",            Subtitulo = "Tarjetas y entradas",          Background = "#A3E635", Foreground = "Black",  DefaultCol = 0, DefaultRow = 4, Permiso = "CanAccessPlantillas", GetValor = (db, t) => db.PlantillasTarjeta.Count() + db.PlantillasEntradaBD.Count() },

            // Widgets de estado/importe
            new WidgetInfo { Id = "abonados_pagados",        Icono = "💳", Titulo = "Abonados pagados",      Subtitulo = "En la temporada",              Background = "#22C55E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessAbonados", GetValor = (db, t) => db.Abonados.Count(a => a.TemporadaId == temporadaId && a.EstaPagado) },
            new WidgetInfo { Id = "abonados_pendientes",     Icono = "⏳", Titulo = "Abonados pendientes",    Subtitulo = "Pago pendiente",                Background = "#F43F5E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessAbonados", GetValor = (db, t) => db.Abonados.Count(a => a.TemporadaId == temporadaId && !a.EstaPagado) },
            new WidgetInfo { Id = "abonados_archivados",     Icono = "📦", Titulo = "Abonados archivados",    Subtitulo = "Histórico",                     Background = "#64748B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessAbonados", GetValor = (db, t) => db.Abonados.Count(a => a.TemporadaId == temporadaId && a.Archivado) },
            new WidgetInfo { Id = "abonados_generales_pagados", Icono = "💳", Titulo = "Abonados generales pagados", Subtitulo = "En la temporada", Background = "#22C55E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessAbonadosGenerales", GetValor = (db, t) => db.AbonadosGenerales.Count(a => a.TemporadaId == temporadaId && a.EstaPagado) },
            new WidgetInfo { Id = "abonados_generales_pendientes", Icono = "⏳", Titulo = "Abonados generales pendientes", Subtitulo = "Pago pendiente", Background = "#F43F5E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessAbonadosGenerales", GetValor = (db, t) => db.AbonadosGenerales.Count(a => a.TemporadaId == temporadaId && !a.EstaPagado) },
            new WidgetInfo { Id = "gestores_con_abonados",   Icono = "🧑‍💼", Titulo = "Gestores con abonados", Subtitulo = "Activos",                       Background = "#6366F1", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessGestores", GetValor = (db, t) => db.Gestores.Count(g => g.TemporadaId == temporadaId && g.Abonados.Any()) },
            new WidgetInfo { Id = "peñas_con_abonados",      Icono = "🎉", Titulo = "Peñas con abonados",    Subtitulo = "Activas",                       Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPeñas", GetValor = (db, t) => db.Peñas.Count(p => p.TemporadaId == temporadaId && p.Abonados.Any()) },
            new WidgetInfo { Id = "tipos_abono_inactivos",   Icono = "🚫", Titulo = "Tipos de abono inactivos", Subtitulo = "No disponibles",               Background = "#F59E0B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessTiposAbono", GetValor = (db, t) => db.TiposAbono.Count(tab => tab.TemporadaId == temporadaId && !tab.Activo) },
            new WidgetInfo { Id = "patrocinadores_pagados",  Icono = "💰", Titulo = "Patrocinadores pagados", Subtitulo = "Este año",                     Background = "#10B981", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPatrocinadores", GetValor = (db, t) => db.Patrocinadores.Count(p => p.TemporadaId == temporadaId && p.EstaPagado) },
            new WidgetInfo { Id = "patrocinadores_pendientes", Icono = "⏳", Titulo = "Patrocinadores pendientes", Subtitulo = "Pago pendiente",       Background = "#F43F5E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPatrocinadores", GetValor = (db, t) => db.Patrocinadores.Count(p => p.TemporadaId == temporadaId && !p.EstaPagado) },
            new WidgetInfo { Id = "lonas_disponibles",       Icono = "🟩", Titulo = "Lonas disponibles",      Subtitulo = "Sin ocupar",                    Background = "#22C55E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessLonasCampo", GetValor = (db, t) => db.LonasCampo.Count(l => l.TemporadaId == temporadaId && l.Estado == EstadoLona.Disponible) },
            new WidgetInfo { Id = "lonas_ocupadas",          Icono = "🟥", Titulo = "Lonas ocupadas",        Subtitulo = "Con patrocinador",              Background = "#EF4444", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessLonasCampo", GetValor = (db, t) => db.LonasCampo.Count(l => l.TemporadaId == temporadaId && l.Estado == EstadoLona.Ocupada) },
            new WidgetInfo { Id = "carteles_generados",      Icono = "📰", Titulo = "Carteles generados",     Subtitulo = "Total",                         Background = "#6366F1", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessCartelPartidos", GetValor = (db, t) => db.CartelesPartido.Count(c => c.TemporadaId == temporadaId && c.CartelGenerado) },
            new WidgetInfo { Id = "carteles_publicados",     Icono = "📢", Titulo = "Carteles publicados",    Subtitulo = "Total",                         Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessCartelPartidos", GetValor = (db, t) => db.CartelesPartido.Count(c => c.TemporadaId == temporadaId && c.Publicado) },
            new WidgetInfo { Id = "entradas_impresas",       Icono = "🖨️", Titulo = "Entradas impresas",     Subtitulo = "Total",                         Background = "#F59E0B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Entradas.Count(e => e.Impreso && e.TipoEntrada.Partido.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "entradas_no_usadas",      Icono = "🎟️", Titulo = "Entradas no usadas",    Subtitulo = "Pendientes",                    Background = "#64748B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Entradas.Count(e => !e.Usada && e.TipoEntrada.Partido.TemporadaId == temporadaId) },

            // Widgets de importes
            new WidgetInfo { Id = "ingresos_totales",        Icono = "💶", Titulo = "Ingresos totales",       Subtitulo = "Patrocinadores",                Background = "#22C55E", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Patrocinadores.Where(p => p.TemporadaId == temporadaId).Sum(p => p.MontoPatrocinio) },
            new WidgetInfo { Id = "ingresos_pendientes",     Icono = "💸", Titulo = "Ingresos pendientes",    Subtitulo = "Por cobrar",                    Background = "#F43F5E", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Patrocinadores.Where(p => p.TemporadaId == temporadaId && !p.EstaPagado).Sum(p => p.MontoPatrocinio) },
            new WidgetInfo { Id = "proximo_partido_fecha",   Icono = "📅", Titulo = "Próximo partido",        Subtitulo = "Fecha y hora",                  Background = "#6366F1", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessPartidos", GetValor = (db, t) => db.Partidos.Where(p => p.TemporadaId == temporadaId && p.FechaHoraInicio > DateTime.UtcNow).OrderBy(p => p.FechaHoraInicio).Select(p => p.FechaHoraInicio.ToString("dd/MM/yyyy HH:mm")).FirstOrDefault() ?? "Sin partidos" },
            new WidgetInfo { Id = "partidos_jugados",        Icono = "⚽", Titulo = "Partidos jugados",       Subtitulo = "Finalizados",                   Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPartidos", GetValor = (db, t) => db.Partidos.Count(p => p.TemporadaId == temporadaId && p.Estado == EstadoPartido.Finalizado) },
            new WidgetInfo { Id = "partidos_programados",    Icono = "🗓️", Titulo = "Partidos programados",   Subtitulo = "Pendientes",                    Background = "#F59E0B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPartidos", GetValor = (db, t) => db.Partidos.Count(p => p.TemporadaId == temporadaId && p.Estado == EstadoPartido.Programado) },
            new WidgetInfo { Id = "partidos_en_juego",       Icono = "🔥", Titulo = "Partidos en juego",     Subtitulo = "Ahora mismo",                   Background = "#EF4444", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPartidos", GetValor = (db, t) => db.Partidos.Count(p => p.TemporadaId == temporadaId && p.Estado == EstadoPartido.EnJuego) },
            new WidgetInfo { Id = "partidos_suspendidos",    Icono = "🚫", Titulo = "Partidos suspendidos",  Subtitulo = "Incidencias",                   Background = "#64748B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPartidos", GetValor = (db, t) => db.Partidos.Count(p => p.TemporadaId == temporadaId && p.Estado == EstadoPartido.Suspendido) },

            // Control de acceso y usuarios
            new WidgetInfo { Id = "accesos_totales",         Icono = "🔑", Titulo = "Accesos totales",       Subtitulo = "Control de acceso",             Background = "#6366F1", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessControlAcceso", GetValor = (db, t) => db.RegistrosAccesoPartido.Count(r => r.Partido.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "accesos_abonados",        Icono = "🧑‍💼", Titulo = "Accesos abonados",      Subtitulo = "Control de acceso",             Background = "#22C55E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessControlAcceso", GetValor = (db, t) => db.RegistrosAccesoPartido.Count(r => r.Partido.TemporadaId == temporadaId && r.TipoAcceso == "Abonado") },
            new WidgetInfo { Id = "accesos_generales",       Icono = "👥", Titulo = "Accesos generales",     Subtitulo = "Control de acceso",             Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessControlAcceso", GetValor = (db, t) => db.RegistrosAccesoPartido.Count(r => r.Partido.TemporadaId == temporadaId && r.TipoAcceso == "AbonadoGeneral") },
            new WidgetInfo { Id = "accesos_entradas",        Icono = "🎟️", Titulo = "Accesos entradas",      Subtitulo = "Control de acceso",             Background = "#F59E0B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessControlAcceso", GetValor = (db, t) => db.RegistrosAccesoPartido.Count(r => r.Partido.TemporadaId == temporadaId && r.TipoAcceso == "Entrada") },
            new WidgetInfo { Id = "usuarios_activos",        Icono = "🟢", Titulo = "Usuarios activos",      Subtitulo = "En el sistema",                 Background = "#22C55E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessUsuarios", GetValor = (db, t) => db.Usuarios.Count(u => u.Activo) },
            new WidgetInfo { Id = "usuarios_inactivos",      Icono = "🔴", Titulo = "Usuarios inactivos",    Subtitulo = "En el sistema",                 Background = "#F43F5E", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessUsuarios", GetValor = (db, t) => db.Usuarios.Count(u => !u.Activo) },
            new WidgetInfo { Id = "usuarios_ultimos_7dias",  Icono = "⏰", Titulo = "Usuarios conectados",   Subtitulo = "Últimos 7 días",                Background = "#6366F1", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessUsuarios", GetValor = (db, t) => db.Usuarios.Count(u => u.UltimoAcceso.HasValue && u.UltimoAcceso.Value > DateTime.UtcNow.AddDays(-7)) },

            // Plantillas y configuración
            new WidgetInfo { Id = "plantillas_tarjeta",      Icono = "🗂️", Titulo = "Plantillas de tarjeta", Subtitulo = "Total",                         Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPlantillas", GetValor = (db, t) => db.PlantillasTarjeta.Count() },
            new WidgetInfo { Id = "plantillas_entrada",      Icono = "🎫", Titulo = "Plantillas de entrada", Subtitulo = "Total",                         Background = "#F59E0B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPlantillas", GetValor = (db, t) => db.PlantillasEntradaBD.Count() },
            new WidgetInfo { Id = "equipos",                 Icono = "🏟️", Titulo = "Equipos",               Subtitulo = "Registrados",                  Background = "#6366F1", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Equipos.Count(e => e.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "configuracion_ayudas",    Icono = "❓", Titulo = "Ayudas activas",        Subtitulo = "Configuración",                    Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessConfiguracion", GetValor = (db, t) => db.Configuracion.FirstOrDefault(c => c.TemporadaId == temporadaId)?.MostrarAyudas == true ? "Sí" : "No" },

            // Otros detallados
            new WidgetInfo { Id = "control_acceso_intentos", Icono = "🔒", Titulo = "Intentos acceso/minuto", Subtitulo = "Control de acceso",              Background = "#F59E0B", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessControlAcceso", GetValor = (db, t) => db.ConfiguracionControlAcceso.FirstOrDefault()?.MaxIntentosPorMinuto ?? 0 },
            new WidgetInfo { Id = "control_acceso_unico",    Icono = "🔑", Titulo = "Acceso único por partido", Subtitulo = "Control de acceso",             Background = "#22C55E", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessControlAcceso", GetValor = (db, t) => db.ConfiguracionControlAcceso.FirstOrDefault()?.PermitirSoloUnAccesoPorPartido == true ? "Sí" : "No" },
            new WidgetInfo { Id = "carteles_patrocinadores", Icono = "🏆", Titulo = "Patrocinadores en carteles", Subtitulo = "Total",                     Background = "#F472B6", Foreground = "Black", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessCartelPartidos", GetValor = (db, t) => db.CartelesPatrocinador.Count(cp => cp.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "lonas_patrocinadores",    Icono = "🖼️", Titulo = "Patrocinadores en lonas", Subtitulo = "Total",                        Background = "#64748B", Foreground = "White", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessLonasCampo", GetValor = (db, t) => db.LonasPatrocinador.Count(lp => lp.LonaCampo.TemporadaId == temporadaId) },
            new WidgetInfo { Id = "usuarios_conectados",     Icono = "🔗", Titulo = "Usuarios conectados",   Subtitulo = "Actualmente",                    Background = "#22D3EE", Foreground = "Black", DefaultColSpan = 2, DefaultRowSpan = 1, Permiso = "CanAccessUsuarios", GetValor = (db, t) => db.UsuariosConectados.Count(u => u.Activa) },
            new WidgetInfo { Id = "plantillas_tarjeta_activas", Icono = "🗂️", Titulo = "Plantillas tarjeta activas", Subtitulo = "Total",                Background = "#A3E635", Foreground = "Black", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPlantillas", GetValor = (db, t) => db.PlantillasTarjeta.Count(pt => pt.EsPredeterminada) },
            new WidgetInfo { Id = "plantillas_entrada_activas", Icono = "🎫", Titulo = "Plantillas entrada activas", Subtitulo = "Total",                 Background = "#F59E0B", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessPlantillas", GetValor = (db, t) => db.PlantillasEntradaBD.Count(pe => pe.EsPredeterminada) },
            new WidgetInfo { Id = "equipos_propios",         Icono = "🏟️", Titulo = "Equipos propios",       Subtitulo = "Temporada",                     Background = "#6366F1", Foreground = "White", DefaultColSpan = 1, DefaultRowSpan = 1, Permiso = "CanAccessDashboard", GetValor = (db, t) => db.Equipos.Count(e => e.TemporadaId == temporadaId && e.EsEquipoPropio) },
            new WidgetInfo { 
        Id = "ingresos_previstos_abonos", 
        Icono = "📊", 
        Titulo = "Ingresos previstos (abonos)",
        Subtitulo = "Con descuento renovación",
        Background = "#10B981", 
        Foreground = "White", 
        DefaultCol = 0,  
        DefaultRow = 5, 
        DefaultColSpan = 2,
        Permiso = "CanAccessDashboard", 
        GetValor = (db, t) => {
            // Unlike the other widgets, this one filters by the season passed to GetValor (t.Id)
            // rather than the captured id. Include loads each active type's Abonados collection in
            // the same query. ToList then materialises the types so the loop below can count in
            // memory. The loaded Abonados are each type's whole collection, with no season
            // condition applied to them. Inactive types are excluded entirely, so their
            // subscribers add nothing to the projection.
            var tiposAbono = db.TiposAbono
                .Include(ta => ta.Abonados)
                .Where(ta => ta.TemporadaId == t.Id && ta.Activo)
                .ToList();
            
            // The accumulator starts at zero, so a season with no active subscription types, or
            // types with no subscribers, shows a zero amount rather than an empty value.
            decimal total = 0;
            
            // Each type adds its own subtotal: subscribers who are not renewals count at Precio,
            // and renewals count at PrecioEfectivoRenovacion. Example: 10 subscribers, 3 of them
            // renewals, with Precio 100 and PrecioEfectivoRenovacion 80, give 7 × 100 + 3 × 80 =
            // 940. A type with no subscribers contributes 0 × Precio + 0 × renewal price, which
            // leaves the total unchanged.
            foreach (var tipo in tiposAbono)
            {
                // Calcular total de renovaciones y precio efectivo
                var totalRenovaciones = tipo.Abonados.Count(a => a.EsRenovacion);
                // First-time subscribers are derived as everyone minus renewals. Every loaded
                // subscriber therefore falls into exactly one of the two groups, and none is
                // counted twice or missed.
                var totalPrimeros = tipo.Abonados.Count - totalRenovaciones;
                
                // Usar PrecioEfectivoRenovacion para los abonos renovados
                total += (totalPrimeros * tipo.Precio) + (totalRenovaciones * tipo.PrecioEfectivoRenovacion);
            }
            
            // N2 formats with two decimals and uses the group and decimal separators of the
            // current culture. So 940 shows as "€940.00" under an English culture and "€940,00"
            // under a Spanish one. The result is a string, not a number, unlike the two income
            // widgets that follow.
            return $"€{total:N2}";
        } 
    },

        new WidgetInfo {
            Id = "ingresos_abonados",
            Icono = "💳",
            Titulo = "Ingresos abonados",
            Subtitulo = "Pagados en la temporada",
            Background = "#10B981",
            Foreground = "White",
            DefaultColSpan = 2,
            DefaultRowSpan = 1,
            Permiso = "CanAccessAbonados",
            GetValor = (db, t) => {
                // Sums what each paid subscriber of this season counts for. That is ImportePagado
                // when it has a value; otherwise the type's renewal price if the subscriber is a
                // renewal and the type has TieneDescuentoRenovacion; otherwise the type's Precio,
                // or 0 when there is no type. Example: ImportePagado null, a renewal, discount on
                // and PrecioEfectivoRenovacion 80 adds 80, while ImportePagado 50 adds 50 whatever
                // the type says. Include is what fills TipoAbono for the in-memory step. Without
                // it, the navigation would be null unless lazy loading is configured, and such
                // rows would fall through to 0.
                return db.Abonados
                    .Include(a => a.TipoAbono)
                    .Where(a => a.TemporadaId == temporadaId && a.EstaPagado)
                    .AsEnumerable() // Cambia a LINQ en cliente para poder usar PrecioEfectivoRenovacion
                    .Sum(a => 
                        a.ImportePagado ??
                        (a.EsRenovacion && a.TipoAbono != null && a.TipoAbono.TieneDescuentoRenovacion
                            ? a.TipoAbono.PrecioEfectivoRenovacion
                            : a.TipoAbono?.Precio ?? 0)
                    );
            }
        },
        new WidgetInfo {
            Id = "ingresos_abonados_pendientes",
            Icono = "⏳",
            Titulo = "Pendiente abonados",
            Subtitulo = "Sin pagar",
            Background = "#F43F5E",
            Foreground = "White",
            DefaultColSpan = 2,
            DefaultRowSpan = 1,
            Permiso = "CanAccessAbonados",
            GetValor = (db, t) => {
                // Applies the same per-subscriber rule as the paid-income widget to this season's
                // unpaid subscribers, giving the amount still expected. A recorded ImportePagado
                // on an unpaid subscriber still takes precedence over the type's price. The two
                // formulas match, so the paid and pending figures price each subscriber the same
                // way. A change to one formula needs the same change in the other to keep the two
                // totals comparable.
                return db.Abonados
                    .Include(a => a.TipoAbono)
                    .Where(a => a.TemporadaId == temporadaId && !a.EstaPagado)
                    .AsEnumerable()
                    .Sum(a => 
                        a.ImportePagado ??
                        (a.EsRenovacion && a.TipoAbono != null && a.TipoAbono.TieneDescuentoRenovacion
                            ? a.TipoAbono.PrecioEfectivoRenovacion
                            : a.TipoAbono?.Precio ?? 0)
                    );
            }
        },
        };

            // This check runs only after the whole catalogue is built. Building it executes no
            // delegate, so returning here triggers no database access at all.
            if (permisos == null)
            {
                // Si no hay permisos, no mostrar nada por seguridad
                return new List<WidgetInfo>();
            }

            // 🔒 FILTRO DE PERMISOS AQUÍ:
            // Solo devolvemos los widgets que el usuario tiene permiso para ver
            var widgetsPermitidos = todosWidgets.Where(w =>
            {
                // Each widget's Permiso string is used as an exact, case-sensitive name of a
                // public property on the runtime type of permisos. Example: "CanAccessPeñas"
                // matches only a property spelled exactly that way, accented letter included. A
                // misspelt or absent name makes GetProperty return null, and the widget is hidden
                // rather than raising an error. A subclass of UserPermissions can expose extra
                // flags that this lookup will also find.
                var prop = permisos.GetType().GetProperty(w.Permiso);
                // A widget is kept only when the property exists, is declared as bool, and reads
                // true. A bool? or any other type fails the PropertyType check and hides the
                // widget. The short-circuiting && stops the cast from running on a missing or
                // non-bool property. Several widgets name the same permission, so one true flag
                // such as CanAccessDashboard reveals all of them together, and one false flag
                // hides them all.
                return prop != null && prop.PropertyType == typeof(bool) && (bool)prop.GetValue(permisos);
            }).ToList();

            // ToList snapshots the filtered result. The returned list keeps the declaration order
            // and does not re-run the reflection checks when it is enumerated again.
            return widgetsPermitidos;
        }
    }
}
