/*
 * Reads whole tables of the club database through an Entity Framework Core context. Each method
 * returns every row of one set, with chosen related entities loaded in the same query, and applies
 * no filtering, ordering or paging.
 */
using Microsoft.EntityFrameworkCore;
using ClubManager.Data;
using ClubManager.Models;

namespace ClubManager.Services
{
    public class PostgresClubRepository
    {
        /// <summary>
        /// Supplied by the caller and never disposed here, so the context's lifetime and scope
        /// belong to whoever creates the repository.
        /// </summary>
        private readonly ClubDbContext _context;

        public PostgresClubRepository(ClubDbContext context)
        {
            _context = context;
        }

        public async Task<List<Abonado>> GetAllAbonadosAsync()
        {
            // Gestor, Peña and TipoAbono are eagerly loaded so callers can read those navigation
            // properties on each Abonado without issuing further queries.
            return await _context.Abonados
                .Include(a => a.Gestor)
                .Include(a => a.Peña)
                .Include(a => a.TipoAbono)
                .ToListAsync();
        }

        public async Task<List<Gestor>> GetAllGestoresAsync()
        {
            // Loads each Gestor with its complete Abonados collection, so the cost grows with
            // every abonado assigned to any gestor.
            return await _context.Gestores
                .Include(g => g.Abonados)
                .ToListAsync();
        }

        public async Task<List<Peña>> GetAllPeñasAsync()
        {
            return await _context.Peñas
                .Include(p => p.Abonados)
                .ToListAsync();
        }

        public async Task<List<TipoAbono>> GetAllTiposAbonoAsync()
        {
            return await _context.TiposAbono
                .Include(t => t.Abonados)
                .ToListAsync();
        }

        public async Task<List<Usuario>> GetAllUsuariosAsync()
        {
            // Both collections, Permissions and HistorialAcciones, are loaded for every user in
            // one query.
            return await _context.Usuarios
                .Include(u => u.Permissions)
                .Include(u => u.HistorialAcciones)
                .ToListAsync();
        }

        public async Task<List<Partido>> GetAllPartidosAsync()
        {
            // Partidos and Temporadas are loaded from opposite sides: each Partido gets its
            // Temporada here, and each Temporada gets its Partidos below.
            return await _context.Partidos
                .Include(p => p.Temporada)
                .ToListAsync();
        }

        public async Task<List<Temporada>> GetAllTemporadasAsync()
        {
            return await _context.Temporadas
                .Include(t => t.Partidos)
                .ToListAsync();
        }
    }
}
