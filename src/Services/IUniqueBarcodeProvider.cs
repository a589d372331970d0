using ClubManager.Data;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ClubManager.Services
{
    /// <summary>
    /// Proveedor de códigos de barras únicos con soporte de longitud configurable y cache de unicidad.
    /// </summary>
    public interface IUniqueBarcodeProvider
    {
        /// <summary>
        /// Longitud del código de barras (8, 10, 12, 13).
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Genera un código único verificando contra base de datos directamente.
        /// Mantiene el cache actualizado.
        /// </summary>
        /// <param name="ctx">DbContext para verificar unicidad</param>
        /// <param name="ct">Token de cancelación</param>
        /// <returns>Código único generado</returns>
        Task<string> GenerateUniqueAsync(ClubDbContext ctx, CancellationToken ct = default);

        /// <summary>
        /// Genera un código único con formato año+secuencial (para importación).
        /// Longitud total: 10 dígitos (4 año + 6 secuencial)
        /// </summary>
        /// <param name="ctx">DbContext para verificar unicidad</param>
        /// <param name="year">Año de 4 dígitos</param>
        /// <param name="ct">Token de cancelación</param>
        /// <returns>Código único con formato año+secuencial</returns>
        Task<string> GenerateUniqueWithYearAsync(ClubDbContext ctx, int year, CancellationToken ct = default);

        /// <summary>
        /// Genera un código único en memoria (para vistas previas).
        /// No consulta ni persiste en BD.
        /// </summary>
        /// <param name="existing">Colección de códigos ya existentes en memoria</param>
        /// <returns>Código único no existente en la colección</returns>
        string GenerateUniqueInMemory(HashSet<string> existing);

        /// <summary>
        /// Genera un código único en memoria con formato año+secuencial (para vistas previas de importación).
        /// No consulta ni persiste en BD.
        /// </summary>
        /// <param name="existing">Colección de códigos ya existentes en memoria</param>
        /// <param name="year">Año de 4 dígitos</param>
        /// <returns>Código único con formato año+secuencial no existente en la colección</returns>
        string GenerateUniqueInMemoryWithYear(HashSet<string> existing, int year);
    }
}
