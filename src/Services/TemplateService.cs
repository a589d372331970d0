/*
 * Stores card templates and ticket (entrada) templates in the database through Entity Framework,
 * and each method that touches the database opens its own ClubDbContext, so no state is shared
 * between calls. A card design is saved as one JSON string holding front and back element lists.
 * Image data URIs are also copied into a separate image table and put back into the elements by
 * name when a template is read. Reads go from the database entity through the Map methods to the
 * app model, while the Guardar methods save the row first to get its Id and then insert image rows
 * in a second save. Duplicate and import are built on GetPlantillaByIdAsync and
 * GuardarPlantillaAsync. Most methods catch exceptions, log them to debug output and return false,
 * null or an empty value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using ClubManager.Data;
using ClubManager.Models;
using System.Windows;
using System.Printing;

namespace ClubManager.Services;

/// <summary>
/// Servicio para gestión de plantillas usando Entity Framework + PostgreSQL
/// </summary>
public class TemplateService : ITemplateService
{
    /// <summary>
    /// Obtiene todas las plantillas de tarjeta
    /// </summary>
    public async Task<List<PlantillaTarjeta>> GetPlantillasAsync()
    {
        try
        {
            using var context = new ClubDbContext();
            // Ordered with the most recently saved first; image rows are loaded because
            // MapToPlantillaTarjeta reads bd.Imagenes to put the data URIs back into the elements.
            var plantillasBD = await context.PlantillasTarjeta
                .Include(p => p.Imagenes)
                .Include(p => p.Categoria)
                .OrderByDescending(p => p.FechaModificacion)
                .ToListAsync();

            return plantillasBD.Select(MapToPlantillaTarjeta).ToList();
        }
        catch (Exception ex)
        {
            // After any failure the caller gets an empty list, which cannot be told apart from
            // having no templates.
            System.Diagnostics.Debug.WriteLine($"Error obteniendo plantillas: {ex.Message}");
            return new List<PlantillaTarjeta>();
        }
    }
    
    /// <summary>
    /// Obtiene una plantilla por ID
    /// </summary>
    public async Task<PlantillaTarjeta?> GetPlantillaByIdAsync(int id)
    {
        try
        {
            using var context = new ClubDbContext();
            var plantillaBD = await context.PlantillasTarjeta
                .Include(p => p.Imagenes)
                .Include(p => p.Categoria)
                .FirstOrDefaultAsync(p => p.Id == id);

            // Null means either that no row has this id or that the query failed; the catch below
            // also returns null.
            return plantillaBD != null ? MapToPlantillaTarjeta(plantillaBD) : null;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error obteniendo plantilla {id}: {ex.Message}");
            return null;
        }
    }
    
    /// <summary>
    /// Obtiene la plantilla predeterminada
    /// </summary>
    public async Task<PlantillaTarjeta?> GetPlantillaPredeterminadaAsync()
    {
        try
        {
            using var context = new ClubDbContext();
            // The query has no ordering, so if several rows are flagged the database decides which
            // one comes back; the card save copies the flag as given, and only
            // EstablecerPredeterminadaAsync clears it on the other rows.
            var plantillaBD = await context.PlantillasTarjeta
                .Include(p => p.Imagenes)
                .Include(p => p.Categoria)
                .FirstOrDefaultAsync(p => p.EsPredeterminada);

            return plantillaBD != null ? MapToPlantillaTarjeta(plantillaBD) : null;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error obteniendo plantilla predeterminada: {ex.Message}");
            return null;
        }
    }
    
    /// <summary>
    /// Guarda una plantilla (nueva o existente)
    /// </summary>
    public async Task<bool> GuardarPlantillaAsync(PlantillaTarjeta plantilla)
    {
        try
        {
            using var context = new ClubDbContext();
            
            // Convertir lista de elementos unificada a anverso/reverso para formato v2
            var elementosAnverso = plantilla.ElementosAnverso ?? new List<ElementoTarjeta>();
            var elementosReverso = plantilla.ElementosReverso ?? new List<ElementoTarjeta>();
            
            // Written as an object with the lowercase keys "anverso" and "reverso", the v2 shape
            // that MapToPlantillaTarjeta recognises by its leading '{'. A missing side becomes an
            // empty array, so a front-only template still stores "reverso": [].
            var jsonDiseno = System.Text.Json.JsonSerializer.Serialize(new
            {
                anverso = elementosAnverso,
                reverso = elementosReverso
            });
            
            // Resolved before the entity is added to the context, because the helper may call
            // SaveChanges on this same context to create default categories, and that call would
            // otherwise also insert the half-filled row. For example, a category Id of 0 becomes
            // the Id of the first category the database returns, or the first of three newly
            // created ones.
            var categoriaPlantillaId = plantilla.CategoriaPlantillaId > 0 
                ? plantilla.CategoriaPlantillaId 
                : ObtenerCategoriaPlantillaIdPorDefecto(context);
            
            PlantillaTarjetaBD entidad;
            var esNueva = plantilla.Id == 0;
            
            if (esNueva)
            {
                entidad = new PlantillaTarjetaBD();
                context.PlantillasTarjeta.Add(entidad);
            }
            else
            {
                // Cargar existente con sus imágenes
                entidad = await context.PlantillasTarjeta
                    .Include(p => p.Imagenes)
                    .FirstOrDefaultAsync(p => p.Id == plantilla.Id);
                    
                // An Id with no matching row is saved as a new row. For example, plantilla.Id 42
                // with no row 42 inserts a row whose Id is assigned on save, and that new Id is
                // written back to plantilla.Id further down.
                if (entidad == null)
                {
                    entidad = new PlantillaTarjetaBD();
                    context.PlantillasTarjeta.Add(entidad);
                    esNueva = true;
                }
            }
            
            // Asignar propiedades
            entidad.Nombre = plantilla.Nombre;
            entidad.Descripcion = plantilla.Descripcion;
            entidad.AnchoPx = plantilla.Ancho;
            entidad.AltoPx = plantilla.Alto;
            // An update keeps the stored creation time, and a new row gets the current time, so
            // the model's FechaCreacion is never stored by this method.
            entidad.FechaCreacion = esNueva ? DateTime.UtcNow : entidad.FechaCreacion;
            entidad.FechaModificacion = DateTime.UtcNow;
            entidad.EsPredeterminada = plantilla.EsPredeterminada;
            entidad.CategoriaPlantillaId = categoriaPlantillaId;
            entidad.JsonDiseno = jsonDiseno;
            
            // Limpiar imágenes anteriores si es actualización
            if (!esNueva && entidad.Imagenes.Any())
            {
                // Old image rows are deleted in the same save as the row update, and the current
                // images are inserted again afterwards, so the image table follows the design just
                // saved.
                context.ImagenesPlantilla.RemoveRange(entidad.Imagenes);
            }
            
            // This first save has to come before the image rows are built, because a new row only
            // gets its Id here and each ImagenPlantilla needs it as PlantillaTarjetaId.
            await context.SaveChangesAsync();
            
            // Guardar ID si era nueva
            if (esNueva)
            {
                // Written back so the caller's object, such as the copy in DuplicarPlantillaAsync,
                // now points to the stored row.
                plantilla.Id = entidad.Id;
            }
            
            // Extraer y guardar imágenes en tabla separada (de ambas caras)
            var imagenes = elementosAnverso.Concat(elementosReverso).OfType<ElementoImagen>()
                .Where(e => !string.IsNullOrEmpty(e.DataUri))
                .Select(e => new ImagenPlantilla
                {
                    DataUri = e.DataUri!,
                    Nombre = e.Nombre,
                    PlantillaTarjetaId = entidad.Id
                })
                .ToList();
            
            // Each front or back image element with a non-empty DataUri gives one row, even when
            // names repeat. If this second save throws, the first one is already committed, so the
            // row update and the deleted images stay and the method returns false.
            if (imagenes.Count > 0)
            {
                context.ImagenesPlantilla.AddRange(imagenes);
                await context.SaveChangesAsync();
            }
            
            return true;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error guardando plantilla: {ex.Message}");
            return false;
        }
    }
    
    /// <summary>
    /// Elimina una plantilla por ID
    /// </summary>
    public async Task<bool> EliminarPlantillaAsync(int id)
    {
        try
        {
            using var context = new ClubDbContext();
            var plantilla = await context.PlantillasTarjeta.FindAsync(id);
            
            // An unknown id returns false and nothing is deleted.
            if (plantilla == null) return false;
            
            context.PlantillasTarjeta.Remove(plantilla);
            await context.SaveChangesAsync();
            
            return true;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error eliminando plantilla {id}: {ex.Message}");
            return false;
        }
    }
    
    /// <summary>
    /// Establece una plantilla como predeterminada
    /// </summary>
    public async Task<bool> EstablecerPredeterminadaAsync(int id)
    {
        try
        {
            using var context = new ClubDbContext();
            
            // Desmarcar todas las predeterminadas
            var todasPlantillas = await context.PlantillasTarjeta.ToListAsync();
            // Every row is loaded and its flag is set true only when its Id matches. If the id
            // does not exist, every template ends up not being the default and the method still
            // returns true.
            foreach (var p in todasPlantillas)
            {
                p.EsPredeterminada = (p.Id == id);
            }
            
            // UpdateRange marks every property of every loaded row as modified, so whole rows are
            // written back, not only the flag.
            context.PlantillasTarjeta.UpdateRange(todasPlantillas);
            await context.SaveChangesAsync();
            
            return true;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error estableciendo plantilla {id} como predeterminada: {ex.Message}");
            return false;
        }
    }
    
    /// <summary>
    /// Duplica una plantilla existente
    /// </summary>
    public async Task<PlantillaTarjeta> DuplicarPlantillaAsync(int id, string nuevoNombre)
    {
        try
        {
            // Uses the mapped read, so the copy starts from a model whose image elements already
            // have their data URIs restored.
            var original = await GetPlantillaByIdAsync(id);
            if (original == null)
            {
                // Thrown inside the try, then logged and rethrown by the catch below. Unlike most
                // methods here, callers of this one receive the exception.
                throw new ArgumentException($"Plantilla con ID {id} no encontrada");
            }
            
            var duplicada = original.Clonar(nuevoNombre);
            duplicada.EsPredeterminada = false; // Las duplicadas nunca son predeterminadas
            
            // The copy is returned whatever bool the save gives back, and GuardarPlantillaAsync
            // writes an Id back only when it inserted a new row.
            await GuardarPlantillaAsync(duplicada);
            return duplicada;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error duplicando plantilla {id}: {ex.Message}");
            throw;
        }
    }
    
    /// <summary>
    /// Valida una plantilla
    /// </summary>
    public async Task<bool> ValidarPlantillaAsync(PlantillaTarjeta plantilla)
    {
        try
        {
            // Valid only when Validar reports no errors; an exception thrown by Validar counts as
            // invalid.
            var errores = plantilla.Validar();
            return !errores.Any();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error validando plantilla: {ex.Message}");
            return false;
        }
    }
    
    /// <summary>
    /// Exporta una plantilla a formato JSON
    /// </summary>
    public async Task<byte[]> ExportarPlantillaAsync(int id)
    {
        try
        {
            // A missing id throws inside this try and ends in the catch below, so callers see an
            // empty byte array instead of an exception and should check for length zero.
            var plantilla = await GetPlantillaByIdAsync(id);
            if (plantilla == null)
            {
                throw new ArgumentException($"Plantilla con ID {id} no encontrada");
            }
            
            // The mapped model is serialized as indented JSON and encoded as UTF-8 bytes;
            // ImportarPlantillaAsync reverses these two steps.
            var json = System.Text.Json.JsonSerializer.Serialize(plantilla, new System.Text.Json.JsonSerializerOptions
            {
                WriteIndented = true
            });
            
            return System.Text.Encoding.UTF8.GetBytes(json);
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error exportando plantilla {id}: {ex.Message}");
            return Array.Empty<byte>();
        }
    }
    
    /// <summary>
    /// Importa una plantilla desde JSON
    /// </summary>
    public async Task<PlantillaTarjeta?> ImportarPlantillaAsync(byte[] data)
    {
        try
        {
            // Null data makes GetString throw, which ends in the catch and returns null.
            var json = System.Text.Encoding.UTF8.GetString(data);
            // The Id in the JSON is dropped, so an import is always stored as a new template and
            // never overwrites the one it was exported from.
            var plantilla = System.Text.Json.JsonSerializer.Deserialize<PlantillaTarjeta>(json);
            
            // JSON whose content is the literal null deserializes to null, which is returned
            // without saving.
            if (plantilla != null)
            {
                plantilla.Id = 0;
                plantilla.EsPredeterminada = false; // Las importadas nunca son predeterminadas
                // These dates only affect the returned object, because GuardarPlantillaAsync sets
                // the stored dates itself from the current time.
                plantilla.FechaCreacion = DateTime.UtcNow;
                plantilla.FechaModificacion = DateTime.UtcNow;
                
                // The save's bool is not read; if the first save fails, the returned template
                // still has Id 0.
                await GuardarPlantillaAsync(plantilla);
            }
            
            return plantilla;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error importando plantilla: {ex.Message}");
            return null;
        }
    }

    // =============================================
    // PLANTILLAS ENTRADA (PlantillasEntradaBD)
    // =============================================

    /// <summary>
    /// Obtiene todas las plantillas de entrada
    /// </summary>
    public async Task<List<PlantillaEntrada>> GetPlantillasEntradaAsync()
    {
        try
        {
            using var context = new ClubDbContext();
            // Same query shape as the card list: newest first, with image rows loaded for
            // MapToPlantillaEntrada.
            var plantillasBD = await context.PlantillasEntradaBD
                .Include(p => p.Imagenes)
                .Include(p => p.Categoria)
                .OrderByDescending(p => p.FechaModificacion)
                .ToListAsync();

            return plantillasBD.Select(MapToPlantillaEntrada).ToList();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error obteniendo plantillas entrada: {ex.Message}");
            return new List<PlantillaEntrada>();
        }
    }

    /// <summary>
    /// Obtiene una plantilla de entrada por ID
    /// </summary>
    public async Task<PlantillaEntrada?> GetPlantillaEntradaByIdAsync(int id)
    {
        try
        {
            using var context = new ClubDbContext();
            var plantillaBD = await context.PlantillasEntradaBD
                .Include(p => p.Imagenes)
                .Include(p => p.Categoria)
                .FirstOrDefaultAsync(p => p.Id == id);

            return plantillaBD != null ? MapToPlantillaEntrada(plantillaBD) : null;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error obteniendo plantilla entrada {id}: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Obtiene la plantilla de entrada predeterminada
    /// </summary>
    public async Task<PlantillaEntrada?> GetPlantillaEntradaPredeterminadaAsync()
    {
        try
        {
            using var context = new ClubDbContext();
            // No ordering here either, but GuardarPlantillaEntradaAsync clears the flag on the
            // other rows whenever it saves a default, so normally at most one row matches.
            var plantillaBD = await context.PlantillasEntradaBD
                .Include(p => p.Imagenes)
                .Include(p => p.Categoria)
                .FirstOrDefaultAsync(p => p.EsPredeterminada);

            return plantillaBD != null ? MapToPlantillaEntrada(plantillaBD) : null;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error obteniendo plantilla entrada predeterminada: {ex.Message}");
            return null;
        }
    }

    /// <summary>
    /// Guarda una plantilla de entrada (nueva o existente)
    /// </summary>
    public async Task<bool> GuardarPlantillaEntradaAsync(PlantillaEntrada plantilla)
    {
        try
        {
            using var context = new ClubDbContext();
            
            // Looked up before the new row is tracked, because the default categories may be
            // saved through this same context.
            var categoriaPorDefecto = plantilla.CategoriaPlantillaId > 0
                ? 0
                : ObtenerCategoriaPlantillaIdPorDefecto(context);
            
            PlantillaEntradaBD entidad;
            var esNueva = plantilla.Id == 0;
            
            if (esNueva)
            {
                entidad = new PlantillaEntradaBD();
                context.PlantillasEntradaBD.Add(entidad);
            }
            else
            {
                entidad = await context.PlantillasEntradaBD
                    .Include(p => p.Imagenes)
                    .FirstOrDefaultAsync(p => p.Id == plantilla.Id);
                    
                // As with cards, an Id with no matching row is inserted as a new row, and the
                // generated Id is written back later.
                if (entidad == null)
                {
                    entidad = new PlantillaEntradaBD();
                    context.PlantillasEntradaBD.Add(entidad);
                    esNueva = true;
                }
            }
            
            // Asignar propiedades
            entidad.Nombre = plantilla.Nombre;
            entidad.Descripcion = plantilla.Descripcion;
            // Ticket sizes are kept in centimetres, while card sizes are in pixels.
            entidad.AnchoCm = plantilla.AnchoCm;
            entidad.AltoCm = plantilla.AltoCm;
            entidad.FechaCreacion = esNueva ? DateTime.UtcNow : entidad.FechaCreacion;
            entidad.FechaModificacion = DateTime.UtcNow;
            entidad.EsPredeterminada = plantilla.EsPredeterminada;
            // A null design is stored as an empty string, and MapToPlantillaEntrada then skips
            // image restoring for it.
            entidad.JsonDiseno = plantilla.JsonDiseno ?? string.Empty;
            // Order of choice: the model's category if positive, then the category already stored
            // on an existing row, then the default. For example, model 0 and stored 3 on an update
            // keeps 3, while model 0 on a new row takes categoriaPorDefecto.
            entidad.CategoriaPlantillaId = plantilla.CategoriaPlantillaId > 0 
                ? plantilla.CategoriaPlantillaId 
                : (!esNueva && entidad.CategoriaPlantillaId > 0 ? entidad.CategoriaPlantillaId : categoriaPorDefecto);
            
            // Limpiar imágenes anteriores si es actualización
            if (!esNueva && entidad.Imagenes.Any())
            {
                context.ImagenesPlantilla.RemoveRange(entidad.Imagenes);
            }
            
            // Saved before other defaults are cleared so that a new row already has its Id to
            // leave out. ExecuteUpdateAsync then runs straight against the database, outside the
            // change tracker and this save.
            await context.SaveChangesAsync();

            // Only one ticket template is the default.
            if (entidad.EsPredeterminada)
                await context.PlantillasEntradaBD.Where(p => p.Id != entidad.Id && p.EsPredeterminada)
                    .ExecuteUpdateAsync(s => s.SetProperty(p => p.EsPredeterminada, false));
            
            // Guardar ID si era nueva
            if (esNueva)
            {
                // Written back so the caller's object refers to the stored row.
                plantilla.Id = entidad.Id;
            }
            
            // Extraer imágenes del JSON si hay DataUris
            var imagenesExtraidas = ExtraerImagenesDeJson(plantilla.JsonDiseno, entradaId: entidad.Id);
            // The design is kept in JsonDiseno exactly as given, data URIs included, and the image
            // rows are extra copies. They are linked through PlantillaEntradaId only.
            if (imagenesExtraidas.Count > 0)
            {
                context.ImagenesPlantilla.AddRange(imagenesExtraidas);
                await context.SaveChangesAsync();
            }
            
            return true;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error guardando plantilla entrada: {ex.Message}");
            return false;
        }
    }

    /// <summary>
    /// Obtiene estadísticas de uso de plantillas
    /// </summary>
    public async Task<List<EstadisticasPlantilla>> GetEstadisticasAsync()
    {
        try
        {
            return new List<EstadisticasPlantilla>();
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error obteniendo estadísticas: {ex.Message}");
            return new List<EstadisticasPlantilla>();
        }
    }

    // Métodos de mapeo privados

    /// <summary>
    /// Mapea PlantillaTarjetaBD a modelo de aplicación
    /// </summary>
    private PlantillaTarjeta MapToPlantillaTarjeta(PlantillaTarjetaBD bd)
    {
        // Deserializar JSON (soporta v2 con anverso/reverso y v1 flat)
        var elementosAnverso = new List<ElementoTarjeta>();
        // The two lists stay empty unless the stored JSON parses, so a template with no or
        // unreadable design maps with no elements.
        var elementosReverso = new List<ElementoTarjeta>();
        
        try
        {
            if (!string.IsNullOrWhiteSpace(bd.JsonDiseno))
            {
                var trimmed = bd.JsonDiseno.TrimStart();
                // A v2 object fills both sides. A v1 array such as [{…},{…}] puts both elements on
                // the front and leaves the back empty, and any other leading character leaves both
                // empty.
                if (trimmed.StartsWith('{'))
                {
                    // Formato v2: { "anverso": [...], "reverso": [...] }
                    var disenoV2 = JsonSerializer.Deserialize<JsonDisenoTarjeta>(trimmed)
                        ?? new JsonDisenoTarjeta();
                    elementosAnverso = disenoV2.anverso;
                    elementosReverso = disenoV2.reverso;
                }
                else if (trimmed.StartsWith('['))
                {
                    // Formato v1: array plano → todos los elementos al anverso
                    elementosAnverso = JsonSerializer.Deserialize<List<ElementoTarjeta>>(trimmed)
                        ?? new List<ElementoTarjeta>();
                }
                
                // Restaurar DataURIs desde tabla imagenes_plantillas
                foreach (var img in bd.Imagenes)
                {
                    // Each image row goes to the first image element with the same Nombre, front
                    // searched before back. With two elements sharing a name only the first gets
                    // data, and rows whose name matches nothing are ignored.
                    var elemento = elementosAnverso.Concat(elementosReverso)
                        .OfType<ElementoImagen>()
                        .FirstOrDefault(e => e.Nombre == img.Nombre);
                    if (elemento != null)
                    {
                        elemento.DataUri = img.DataUri;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // After a failed parse or restore, the model is still built from whatever lists were
            // assigned before the failure.
            System.Diagnostics.Debug.WriteLine($"Error deserializando Json de plantilla: {ex.Message}");
        }

        // Elementos is a new list of front then back, so 3 front and 2 back elements give 5 with
        // the front first. Changing that list does not change the two side lists.
        return new PlantillaTarjeta
        {
            Id = bd.Id,
            Nombre = bd.Nombre,
            Descripcion = bd.Descripcion ?? string.Empty,
            Ancho = bd.AnchoPx,
            Alto = bd.AltoPx,
            FechaCreacion = bd.FechaCreacion,
            FechaModificacion = bd.FechaModificacion,
            EsPredeterminada = bd.EsPredeterminada,
            CategoriaPlantillaId = bd.CategoriaPlantillaId,
            Elementos = elementosAnverso.Concat(elementosReverso).ToList(),
            ElementosAnverso = elementosAnverso,
            ElementosReverso = elementosReverso
        };
    }

    /// <summary>
    /// Mapea modelo de aplicación a PlantillaTarjetaBD
    /// </summary>
    private PlantillaTarjetaBD MapToPlantillaTarjetaBD(PlantillaTarjeta plantilla)
    {
        try
        {
            // SIEMPRE guardar en formato v2 con anverso/reverso
            var jsonDiseno = System.Text.Json.JsonSerializer.Serialize(new
            {
                anverso = plantilla.ElementosAnverso ?? new List<ElementoTarjeta>(),
                reverso = plantilla.ElementosReverso ?? new List<ElementoTarjeta>()
            });

            return new PlantillaTarjetaBD
            {
                Id = plantilla.Id,
                Nombre = plantilla.Nombre,
                Descripcion = plantilla.Descripcion,
                AnchoPx = plantilla.Ancho,
                AltoPx = plantilla.Alto,
                FechaCreacion = plantilla.FechaCreacion,
                FechaModificacion = plantilla.FechaModificacion,
                EsPredeterminada = plantilla.EsPredeterminada,
                JsonDiseno = jsonDiseno,
                CategoriaPlantillaId = plantilla.CategoriaPlantillaId
            };
        }
        catch (Exception ex)
        {
            // After a serialization failure a blank entity is returned in place of the template.
            System.Diagnostics.Debug.WriteLine($"Error serializando Json de plantilla: {ex.Message}");
            return new PlantillaTarjetaBD();
        }
    }

    /// <summary>
    /// Mapea PlantillaEntradaBD a modelo de aplicación - lee JsonDiseno directamente de BD
    /// </summary>
    private PlantillaEntrada MapToPlantillaEntrada(PlantillaEntradaBD bd)
    {
        try
        {
            // JsonDiseno is first copied as stored and only replaced below when images are
            // restored.
            var plantilla = new PlantillaEntrada
            {
                Id = bd.Id,
                Nombre = bd.Nombre,
                Descripcion = bd.Descripcion ?? string.Empty,
                AnchoCm = bd.AnchoCm,
                AltoCm = bd.AltoCm,
                FechaCreacion = bd.FechaCreacion,
                FechaModificacion = bd.FechaModificacion,
                EsPredeterminada = bd.EsPredeterminada,
                JsonDiseno = bd.JsonDiseno,
                CategoriaPlantillaId = bd.CategoriaPlantillaId
            };

            // Restaurar DataURIs desde tabla imagenes_plantillas si existen
            if (!string.IsNullOrEmpty(bd.JsonDiseno) && bd.Imagenes.Any())
            {
                // The ticket design is parsed as a flat element list. JSON of another shape throws
                // here, and the empty catch leaves the stored JSON as it was.
                try
                {
                    var elementos = JsonSerializer.Deserialize<List<ElementoTarjeta>>(bd.JsonDiseno);
                    if (elementos != null)
                    {
                        // Images are matched by Nombre to the first image element with that name.
                        // The list is then serialized again, so the returned JSON text can differ
                        // in layout from the stored text.
                        foreach (var img in bd.Imagenes)
                        {
                            var elemento = elementos.OfType<ElementoImagen>().FirstOrDefault(e => e.Nombre == img.Nombre);
                            if (elemento != null)
                            {
                                elemento.DataUri = img.DataUri;
                            }
                        }
                        // Reserializar JSON con DataURIs restauradas
                        plantilla.JsonDiseno = JsonSerializer.Serialize(elementos);
                    }
                }
                catch { }
            }

            return plantilla;
        }
        catch (Exception ex)
        {
            System.Diagnostics.Debug.WriteLine($"Error mapeando plantilla entrada: {ex.Message}");
            // In list reads, a row that fails to map shows up as a blank template instead of being
            // left out.
            return new PlantillaEntrada();
        }
    }

    // Métodos helper para integración E/F

    /// <summary>
    /// Obtiene el ID de categoría por defecto o lo crea si no existe
    /// </summary>
    private static int ObtenerCategoriaPlantillaIdPorDefecto(ClubDbContext context)
    {
        try
        {
            // The query has no ordering, so the Id returned is whichever category the database
            // gives first. The query and the save below are synchronous and run on the caller's
            // context.
            var categoria = context.CategoriasPlantilla.FirstOrDefault();
            if (categoria != null) return categoria.Id;
            
            // Crear categorías por defecto
            var categorias = new[]
            {
                new CategoriaPlantilla { Nombre = "Tarjetas de Socio", Descripcion = "Plantillas para tarjetas PVC de abonados", Activa = true, FechaCreacion = DateTime.UtcNow },
                new CategoriaPlantilla { Nombre = "Entradas de Partido", Descripcion = "Plantillas para entradas de partidos", Activa = true, FechaCreacion = DateTime.UtcNow },
                new CategoriaPlantilla { Nombre = "General", Descripcion = "Plantillas de uso general", Activa = true, FechaCreacion = DateTime.UtcNow }
            };
            context.CategoriasPlantilla.AddRange(categorias);
            // SaveChanges stores everything pending in the context, which is why both Guardar
            // methods call this helper before they add their own row. After it, the three
            // categories have their Ids.
            context.SaveChanges();
            return categorias[0].Id;
        }
        catch (Exception)
        {
            // After any failure the Id 1 is returned.
            return 1;
        }
    }


    /// <summary>
    /// Extrae las imágenes (data:image) de un JsonDiseno y las convierte en registros ImagenPlantilla
    /// </summary>
    private static List<ImagenPlantilla> ExtraerImagenesDeJson(string? jsonDiseno, int? tarjetaId = null, int? entradaId = null)
    {
        var resultado = new List<ImagenPlantilla>();
        // A null or empty design gives no image rows.
        if (string.IsNullOrEmpty(jsonDiseno)) return resultado;
        
        try
        {
            // Only a flat array parses here. A '{'-shaped v2 design throws, and the empty catch
            // turns that into an empty list, so the save still reports success.
            var elementos = JsonSerializer.Deserialize<List<ElementoTarjeta>>(jsonDiseno);
            if (elementos == null) return resultado;
            
            // One row per image element with a non-empty DataUri. Both foreign keys are copied as
            // passed, so a caller that gives only entradaId leaves PlantillaTarjetaId null.
            foreach (var elemento in elementos.OfType<ElementoImagen>().Where(e => !string.IsNullOrEmpty(e.DataUri)))
            {
                resultado.Add(new ImagenPlantilla
                {
                    DataUri = elemento.DataUri!,
                    Nombre = elemento.Nombre,
                    PlantillaTarjetaId = tarjetaId,
                    PlantillaEntradaId = entradaId
                });
            }
        }
        catch (Exception) { }
        
        return resultado;
    }

    /// <summary>
    /// JSON de diseño de tarjeta con formato unificado anverso/reverso
    /// </summary>
    private class JsonDisenoTarjeta
    {
        /// <summary>
        /// The lowercase names match the keys written by GuardarPlantillaAsync and
        /// MapToPlantillaTarjetaBD. System.Text.Json matches names case-sensitively by default, so
        /// renaming these would make v2 designs load with empty sides.
        /// </summary>
        public List<ElementoTarjeta> anverso { get; set; } = new();
        public List<ElementoTarjeta> reverso { get; set; } = new();
    }
}

/// <summary>
/// Contract implemented by TemplateService above. Failures come back as false, null, an empty list
/// or an empty byte array, except DuplicarPlantillaAsync, which rethrows.
/// </summary>
public interface ITemplateService
{
    Task<List<PlantillaTarjeta>> GetPlantillasAsync();
    Task<PlantillaTarjeta?> GetPlantillaByIdAsync(int id);
    Task<PlantillaTarjeta?> GetPlantillaPredeterminadaAsync();
    Task<bool> GuardarPlantillaAsync(PlantillaTarjeta plantilla);
    Task<bool> EliminarPlantillaAsync(int id);
    Task<bool> EstablecerPredeterminadaAsync(int id);
    Task<PlantillaTarjeta> DuplicarPlantillaAsync(int id, string nuevoNombre);
    Task<bool> ValidarPlantillaAsync(PlantillaTarjeta plantilla);
    Task<byte[]> ExportarPlantillaAsync(int id);
    Task<PlantillaTarjeta?> ImportarPlantillaAsync(byte[] data);

    // Métodos para PlantillaEntrada (tabla PlantillasEntradaBD)
    Task<List<PlantillaEntrada>> GetPlantillasEntradaAsync();
    Task<PlantillaEntrada?> GetPlantillaEntradaByIdAsync(int id);
    Task<PlantillaEntrada?> GetPlantillaEntradaPredeterminadaAsync();
    Task<bool> GuardarPlantillaEntradaAsync(PlantillaEntrada plantilla);
    
    Task<List<EstadisticasPlantilla>> GetEstadisticasAsync();
}
