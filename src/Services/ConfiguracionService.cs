/*
 * Loads, saves and round-trips the club settings record through a new context for each call.
 * Saving inserts a record that has no key yet and overwrites one that has. Loading and importing
 * both make sure the print options object exists, so callers can read it without a null check.
 */
using System.IO;
using System.Text.Json;
using ClubManager.Data;
using ClubManager.Models;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Services
{
    /// <summary>
    /// Reads and writes the club's settings row (seeded with Id 1), and exports or imports it as a
    /// JSON file.
    /// </summary>
    public class ConfiguracionService : IConfiguracionService
    {
        private static readonly JsonSerializerOptions JsonOpts = new() { WriteIndented = true };
        private readonly DbContextOptions<ClubDbContext>? _options;

        public ConfiguracionService() { }

        public ConfiguracionService(DbContextOptions<ClubDbContext> options) => _options = options;

        /// <summary>
        /// Without injected options this falls back to ClubDbContext's parameterless constructor.
        /// </summary>
        private ClubDbContext CrearContexto() => _options == null ? new ClubDbContext() : new ClubDbContext(_options);

        public Configuracion GetConfiguracion()
        {
            using var ctx = CrearContexto();
            // The entity is returned untracked, and the lowest Id wins if several rows exist; an
            // empty table yields a new Configuracion with Id 0, which SaveConfiguracion then
            // inserts.
            var configuracion = ctx.Configuracion.AsNoTracking().OrderBy(c => c.Id).FirstOrDefault() ?? new Configuracion();
            configuracion.OpcionesImpresion ??= new OpcionesImpresionClub();
            return configuracion;
        }

        public void SaveConfiguracion(Configuracion configuracion)
        {
            using var ctx = CrearContexto();
            configuracion.FechaModificacion = DateTime.UtcNow;
            // Id 0 means not yet stored; Update marks every column modified, so the whole row is
            // overwritten with the passed values.
            if (configuracion.Id == 0)
                ctx.Configuracion.Add(configuracion);
            else
                ctx.Configuracion.Update(configuracion);
            ctx.SaveChanges();
        }

        public void ExportConfiguracion(Configuracion configuracion, string filePath)
        {
            File.WriteAllText(filePath, JsonSerializer.Serialize(configuracion, JsonOpts));
        }

        public Configuracion ImportConfiguracion(string filePath)
        {
            // Malformed JSON makes the serializer throw JsonException; the literal null
            // deserializes to null and is turned into InvalidDataException here.
            var configuracion = JsonSerializer.Deserialize<Configuracion>(File.ReadAllText(filePath))
                                ?? throw new InvalidDataException("El archivo no contiene una configuración.");
            configuracion.OpcionesImpresion ??= new OpcionesImpresionClub();
            return configuracion;
        }
    }
}
