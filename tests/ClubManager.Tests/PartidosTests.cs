/*
 * Tests the rows behind the match screens and the database rules they rely on. PartidoRowTests
 * builds PartidoFiltrado and RegistroAcceso from in-memory entities and checks the result, crest
 * and access-type fields they derive. PartidoDatabaseTests saves data in one fixture context, acts
 * in a second and reads in a third, so each assertion sees only stored rows. It checks cascading
 * deletes, the editor's whitelist sync and the loaded access log.
 */
using System.Collections.ObjectModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// The rows of the match screens: the match record's result for the own team, the access log
    /// rows, and the small list items. The screens themselves use WPF and DPAPI.
    /// </summary>
    public class PartidoRowTests
    {
        /// <summary>
        /// The own side is the visitor, with Id 2, and the two arguments are the local and visitor
        /// scores.
        /// </summary>
        private static Partido Finalizado(int local, int visitante) => new()
        {
            NombreLocal = "Rival", NombreVisitante = "Club", IdEquipoLocal = 1, IdEquipoVisitante = 2,
            Estado = EstadoPartido.Finalizado, MarcadorLocal = local, MarcadorVisitante = visitante
        };

        [Fact]
        public void Record_ResultIsReadFromTheOwnTeamsSide()
        {
            var rival = new Equipo { Id = 1 };
            var propio = new Equipo { Id = 2, EsEquipoPropio = true };

            // In (1, 2) the visiting own team scores 2 to 1 and wins; in (3, 0) it loses. The last
            // argument names the own team, and null gives EsSinColor with no win.
            var ganado = new PartidoFiltrado(Finalizado(1, 2), rival, propio, propio);
            Assert.Equal((true, false, false), (ganado.EsVictoria, ganado.EsEmpate, ganado.EsDerrota));
            var perdido = new PartidoFiltrado(Finalizado(3, 0), rival, propio, propio);
            Assert.True(perdido.EsDerrota);

            var sinPropio = new PartidoFiltrado(Finalizado(1, 2), rival, propio, null!);
            Assert.True(sinPropio.EsSinColor);
            Assert.False(sinPropio.EsVictoria);
        }

        [Fact]
        public void Record_CrestIsFoundWhateverTheCaseOfItsType()
        {
            var equipo = new Equipo { Id = 1, RutaEscudo = "ruta.png" };
            // The type is lowercase "escudo", yet this data URI wins over RutaEscudo; the visitor
            // has no images and falls back to its RutaEscudo.
            equipo.Imagenes.Add(new EquipoImagen { Tipo = "escudo", DataUri = "data:image/png;base64,AAAA" });

            var fila = new PartidoFiltrado(new Partido(), equipo, new Equipo { Id = 2, RutaEscudo = "otro.png" }, null!);

            Assert.Equal("data:image/png;base64,AAAA", fila.EscudoLocal);
            Assert.Equal("otro.png", fila.EscudoVisitante);
        }

        [Fact]
        public void AccessLog_ExitStoredInLowerCaseIsAnExitOfItsType()
        {
            // "abonado_salida" becomes "Abonado_Salida", split into the base type "Abonado" and
            // the mode "Salida".
            var salida = new RegistroAcceso(new RegistroAccesoPartido { TipoAcceso = "abonado_salida", NombrePersona = "Ana" });

            Assert.Equal("Abonado_Salida", salida.TipoAcceso);
            Assert.True(salida.EsSalida);
            Assert.Equal("Abonado", salida.TipoBase);
            Assert.Equal("Salida", salida.ModoTexto);
        }

        [Fact]
        public void AccessLog_RecordWithoutTypeIsAnEntry()
        {
            // A null type counts as an entry with an empty base type, and with no person the name
            // reads "Sin datos".
            var registro = new RegistroAcceso(new RegistroAccesoPartido { TipoAcceso = null });

            Assert.False(registro.EsSalida);
            Assert.Equal("", registro.TipoBase);
            Assert.Equal("Sin datos", registro.NombreAbonado);
        }

    }

    /// <summary>
    /// What the match, ticket type, access log, gate settings and team screens rest on in the
    /// database.
    /// </summary>
    [Collection("db")]
    public class PartidoDatabaseTests
    {
        private readonly DatabaseFixture _db;

        public PartidoDatabaseTests(DatabaseFixture db) => _db = db;

        /// <summary>
        /// Eight uppercase hex characters keep names and barcodes distinct on the shared database.
        /// </summary>
        private static string Unico() => Guid.NewGuid().ToString("N")[..8].ToUpperInvariant();

        private static Temporada NuevaTemporada(ClubDbContext ctx)
        {
            var temporada = new Temporada { Nombre = "Partidos " + Unico(), FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            ctx.Temporadas.Add(temporada);
            ctx.SaveChanges();
            return temporada;
        }

        /// <summary>
        /// The member is not saved here; each call also makes a new TipoAbono, which is stored with
        /// whatever graph adds the member.
        /// </summary>
        private static Abonado NuevoAbonado(Temporada temporada, string nombre) => new()
        {
            TemporadaId = temporada.Id, Nombre = nombre, Apellidos = "Pérez", CodigoBarras = "CM" + Unico(),
            FechaNacimiento = new DateTime(1990, 1, 1, 0, 0, 0, DateTimeKind.Utc), TipoAbono = new TipoAbono { Nombre = "Adulto", TemporadaId = temporada.Id }
        };

        private static Partido NuevoPartido(Temporada temporada) => new()
        {
            TemporadaId = temporada.Id, Jornada = "J1", Competicion = "Liga", FechaHoraInicio = DateTime.UtcNow,
            NombreLocal = "Club", NombreVisitante = "Rival", EntrenadorLocal = "", EntrenadorVisitante = ""
        };

        [Fact]
        public void DeleteMatch_TakesItsAccessLogWhitelistTicketTypesAndTickets()
        {
            // The match is declared outside the first context so its Id and detached object are
            // still usable after that context is disposed.
            Partido partido;
            using (var ctx = _db.CreateContext())
            {
                var temporada = NuevaTemporada(ctx);
                partido = NuevoPartido(temporada);
                var tipo = new TipoEntrada { Nombre = "General", Precio = 10, Partido = partido };
                tipo.Entradas.Add(new Entrada { CodigoBarras = "E-" + Unico() });
                ctx.TiposEntrada.Add(tipo);
                var abonado = NuevoAbonado(temporada, "Ana");
                ctx.PartidosAbonadosMultiAcceso.Add(new PartidoAbonadoMultiAcceso { Partido = partido, Abonado = abonado });
                ctx.RegistrosAccesoPartido.Add(new RegistroAccesoPartido { Partido = partido, Abonado = abonado, FechaAcceso = DateTime.UtcNow, TipoAcceso = "Abonado" });
                ctx.SaveChanges();
            }

            // As the list does it: the detached match is removed in a fresh context.
            using (var ctx = _db.CreateContext())
            {
                // Only the match is tracked in this context, so the access log, whitelist, ticket
                // types and tickets checked below can only vanish through deletes cascaded by the
                // database.
                ctx.Set<Partido>().Remove(partido);
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            Assert.False(leer.RegistrosAccesoPartido.Any(r => r.PartidoId == partido.Id));
            Assert.False(leer.PartidosAbonadosMultiAcceso.Any(r => r.PartidoId == partido.Id));
            Assert.False(leer.TiposEntrada.Any(t => t.PartidoId == partido.Id));
            // Tickets are matched through their ticket type's PartidoId, since a ticket has no
            // direct link to the match.
            Assert.False(leer.Entradas.Any(e => e.TipoEntrada.PartidoId == partido.Id));
        }

        [Fact]
        public void EditMatch_WhitelistSyncKeepsExactlyTheListedMembers()
        {
            Partido partido;
            Abonado ana, luis, eva;
            using (var ctx = _db.CreateContext())
            {
                var temporada = NuevaTemporada(ctx);
                partido = NuevoPartido(temporada);
                (ana, luis, eva) = (NuevoAbonado(temporada, "Ana"), NuevoAbonado(temporada, "Luis"), NuevoAbonado(temporada, "Eva"));
                // Eva is added on her own because she is not on the whitelist yet. Ana and Luis
                // are saved through their whitelist rows.
                ctx.Abonados.Add(eva);
                ctx.PartidosAbonadosMultiAcceso.AddRange(
                    new PartidoAbonadoMultiAcceso { Partido = partido, Abonado = ana },
                    new PartidoAbonadoMultiAcceso { Partido = partido, Abonado = luis });
                ctx.SaveChanges();
            }

            // The editor's own sync, run on a test context as its save does (the ViewModel's
            // constructor needs the Windows connection, so it is not run).
            var vm = (PartidoEditViewModel)RuntimeHelpers.GetUninitializedObject(typeof(PartidoEditViewModel));
            var flags = BindingFlags.Instance | BindingFlags.NonPublic;
            // The wanted whitelist is Luis and Eva, so the sync must drop Ana and add Eva.
            typeof(PartidoEditViewModel).GetField("<AbonadosMultiAcceso>k__BackingField", flags)!.SetValue(vm, new ObservableCollection<Abonado> { luis, eva });
            using (var ctx = _db.CreateContext())
            {
                var guardado = ctx.Partidos.Single(p => p.Id == partido.Id);
                // The match is loaded in the same context that is passed in, and SaveChanges is
                // called only after the sync.
                typeof(PartidoEditViewModel).GetMethod("SincronizarWhitelist", flags)!.Invoke(vm, new object[] { guardado, ctx });
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            var nombres = leer.PartidosAbonadosMultiAcceso.Where(x => x.PartidoId == partido.Id).Select(x => x.Abonado.Nombre).OrderBy(n => n);
            // Names are sorted so the check depends only on who stays whitelisted, not on row
            // order.
            Assert.Equal(new[] { "Eva", "Luis" }, nombres.ToList());
        }

        [Fact]
        public void TicketTypes_CountTheirTicketsAndDeleteTakesThem()
        {
            int tipoId;
            using (var ctx = _db.CreateContext())
            {
                var partido = NuevoPartido(NuevaTemporada(ctx));
                var tipo = new TipoEntrada { Nombre = "Tribuna", Precio = 15, Partido = partido };
                tipo.Entradas.Add(new Entrada { CodigoBarras = "E-" + Unico() });
                tipo.Entradas.Add(new Entrada { CodigoBarras = "E-" + Unico() });
                ctx.TiposEntrada.Add(tipo);
                ctx.SaveChanges();
                tipoId = tipo.Id;
            }

            using (var ctx = _db.CreateContext())
            {
                // The ticket count is projected in the query, so the tickets are never loaded into
                // this context.
                Assert.Equal(2, ctx.TiposEntrada.Where(t => t.Id == tipoId).Select(t => t.Entradas.Count).Single());
                // The tickets are not tracked, so their removal checked below must come from the
                // database cascade.
                ctx.TiposEntrada.Remove(ctx.TiposEntrada.Single(t => t.Id == tipoId));
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            Assert.False(leer.Entradas.Any(e => e.TipoEntradaId == tipoId));
        }

        [Fact]
        public void AccessLog_RowsCarryThePersonAndTheTicketType()
        {
            int partidoId;
            using (var ctx = _db.CreateContext())
            {
                var temporada = NuevaTemporada(ctx);
                var partido = NuevoPartido(temporada);
                var entrada = new Entrada { CodigoBarras = "E-" + Unico(), TipoEntrada = new TipoEntrada { Nombre = "Grada", Partido = partido } };
                ctx.RegistrosAccesoPartido.AddRange(
                    new RegistroAccesoPartido { Partido = partido, Abonado = NuevoAbonado(temporada, "Marta"), FechaAcceso = DateTime.UtcNow, TipoAcceso = "Abonado" },
                    new RegistroAccesoPartido { Partido = partido, EntradaPartido = entrada, FechaAcceso = DateTime.UtcNow, TipoAcceso = "entrada" });
                ctx.SaveChanges();
                partidoId = partido.Id;
            }

            using var leer = _db.CreateContext();
            var filas = leer.RegistrosAccesoPartido.Where(r => r.PartidoId == partidoId)
                .Include(r => r.Abonado).ThenInclude(a => a.TipoAbono)
                .Include(r => r.EntradaPartido).ThenInclude(e => e.TipoEntrada)
                .ToList().Select(r => new RegistroAcceso(r)).OrderBy(r => r.TipoAcceso).ToList();

            // TipoAbonoTexto shows the member's subscription type on member rows and the ticket
            // type name on ticket rows.
            Assert.Equal(("Marta Pérez", "Adulto"), (filas[0].NombreAbonado, filas[0].TipoAbonoTexto));
            Assert.Equal(("Entrada", "Grada"), (filas[1].TipoBase, filas[1].TipoAbonoTexto));
        }

        [Fact]
        public void DeleteTeam_TakesItsImages()
        {
            int equipoId;
            using (var ctx = _db.CreateContext())
            {
                var equipo = new Equipo { Nombre = "Rival " + Unico(), TemporadaId = NuevaTemporada(ctx).Id };
                equipo.Imagenes.Add(new EquipoImagen { Tipo = "escudo", DataUri = "data:image/png;base64,AAAA" });
                ctx.Equipos.Add(equipo);
                ctx.SaveChanges();
                equipoId = equipo.Id;
            }

            using (var ctx = _db.CreateContext())
            {
                // A stub with only the Id is removed without loading the team, so its images must
                // go by database cascade.
                ctx.Equipos.Remove(new Equipo { Id = equipoId });
                ctx.SaveChanges();
            }

            using var leer = _db.CreateContext();
            Assert.False(leer.EquiposImagenes.Any(i => i.EquipoId == equipoId));
        }
    }
}
