/*
 * Tests the season screens and the wizard that creates a season. Card and comparison figures,
 * price edits, naming, step checks and match scheduling run on plain objects in memory. The copy
 * and delete tests get contexts from the shared DatabaseFixture in the "db" collection and give
 * every season a random name suffix, so they never clash with rows already in the database.
 * Private wizard steps are called by reflection with a context and the new season's id. The copy
 * of members runs only after the gestor, peña and tipo copies have filled the three old-to-new id
 * maps it reads. The time-zone test changes TZ for the whole process and restores it in a finally
 * block.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using ClubManager.Data;
using ClubManager.Models;
using ClubManager.ViewModels;
using Microsoft.EntityFrameworkCore;

namespace ClubManager.Tests
{
    /// <summary>
    /// Checks the derived properties of the season card and the comparison data, with no database
    /// or wizard.
    /// </summary>
    public class TemporadaCardTests
    {
        [Fact]
        public void Card_DerivesPercentagesPendingAndState()
        {
            // Worked numbers: 15 paid of 60 gives 25% and 45 pending, and 750 collected of 1000
            // estimated gives 75%. Zero matches gives 0% rather than a division error. A season
            // that ended a year ago reads FINALIZADA with full time progress.
            var pasada = new TemporadaCardItem
            {
                Temporada = new Temporada { FechaInicio = DateTime.UtcNow.AddYears(-2), FechaFin = DateTime.UtcNow.AddYears(-1) },
                TotalAbonados = 60, AbonadosPagados = 15, TotalPartidos = 0, IngresoEstimado = 1000m, IngresoCobrado = 750m
            };
            Assert.Equal(25, pasada.PorcentajePagados);
            Assert.Equal(45, pasada.AbonadosPendientes);
            Assert.Equal(0, pasada.PorcentajePartidosJugados);
            Assert.Equal(75, pasada.PorcentajeCobrado);
            Assert.Equal("FINALIZADA", pasada.EstadoTexto);
            Assert.Equal(100, pasada.ProgresoTemporal);

            // A start 10 days ahead puts the season in planning, with 0 time progress.
            var futura = new TemporadaCardItem { Temporada = new Temporada { FechaInicio = DateTime.UtcNow.AddDays(10), FechaFin = DateTime.UtcNow.AddYears(1) } };
            Assert.Equal("PLANIFICACIÓN", futura.EstadoTexto);
            Assert.Equal(0, futura.ProgresoTemporal);

            // The active flag overrides the date-based state: the same future dates now read
            // ACTIVA in green.
            futura.Temporada.EsActiva = true;
            Assert.Equal("ACTIVA", futura.EstadoTexto);
            Assert.Equal("#4CAF50", futura.ColorEstado);
        }

        [Fact]
        public void Comparativa_SignsPercentagesAndRenewalColour()
        {
            // 230 against 200 members gives +30 and +15.0%, and 900 against 1000 income gives
            // -10.0% with a downward icon. The expected text is built with F1 interpolation, so
            // the decimal separator follows the current culture, as the properties' own output
            // does.
            var c = new ComparativaData { SociosActual = 230, SociosAnterior = 200, SociosRenovados = 160, IngresosActual = 900m, IngresosAnterior = 1000m };
            Assert.Equal("+30", c.DeltaSociosTexto);
            Assert.Equal($"+{15.0:F1}%", c.PorcentajeDeltaSociosTexto);
            Assert.Equal($"-{10.0:F1}%", c.PorcentajeDeltaIngresosTexto);
            Assert.Equal("TrendingDown", c.IconoDeltaIngresos);
            Assert.Equal("#4CAF50", c.ColorRenovacion);

            // With 200 previous members, 160 renewals is green, exactly 100 is orange and 99 is
            // red, so 100 still falls in the orange band.
            c.SociosRenovados = 100;
            Assert.Equal("#FF9800", c.ColorRenovacion);
            c.SociosRenovados = 99;
            Assert.Equal("#F44336", c.ColorRenovacion);

            // With no previous member count set, the percentage text is N/A instead of a computed
            // value.
            Assert.Equal("N/A", new ComparativaData { SociosActual = 5 }.PorcentajeDeltaSociosTexto);
        }
    }

    /// <summary>
    /// Drives the wizard view-model in memory through its commands, and once through a private step
    /// method.
    /// </summary>
    public class AsistenteTemporadaTests
    {
        /// <summary>
        /// The source season is built in memory only; its name Origen is what the summary test
        /// looks for.
        /// </summary>
        private static AsistenteTemporadaViewModel Asistente() => new(new Temporada { Id = -1, Nombre = "Origen" });

        [Fact]
        public void Prices_IncreaseFromThePreviousPriceWithoutCompounding_AndCanBeEqualled()
        {
            var vm = Asistente();
            var general = new TipoAbonoEditable { Nombre = "General", PrecioAnterior = 100m, PrecioNuevo = 100m };
            // Copiar = false keeps this type out of any price increase.
            var fuera = new TipoAbonoEditable { Nombre = "Fuera", PrecioAnterior = 50m, PrecioNuevo = 50m, Copiar = false };
            vm.TiposAbonoEditables.Add(general);
            vm.TiposAbonoEditables.Add(fuera);

            // The percentage is parsed from a comma-decimal string. Applying 2.5% twice still
            // gives 102.50, not 105.06, because each run starts again from PrecioAnterior (100 ×
            // 1.025), not from the current new price. A price above the previous one shows in red.
            vm.AplicarIncrementoCommand.Execute("2,5");
            vm.AplicarIncrementoCommand.Execute("2,5");
            Assert.Equal(102.50m, general.PrecioNuevo);
            Assert.Equal("#F44336", general.ColorDiferencia);
            // The unticked type keeps its 50, even after two increases.
            Assert.Equal(50m, fuera.PrecioNuevo);

            // Text that does not parse as a number leaves every price as it was.
            vm.AplicarIncrementoCommand.Execute("abc");
            Assert.Equal(102.50m, general.PrecioNuevo);

            // Equalling prices brings the new price back to the previous one, so the difference
            // text reads that nothing changed.
            vm.IgualarPreciosCommand.Execute(null);
            Assert.Equal("Sin cambios", general.DiferenciaTexto);
        }

        [Fact]
        public void DateChange_RenamesTheSeason_AndTheLastStepSummarisesIt()
        {
            var vm = Asistente();
            // A name typed by hand is replaced once the dates change: 1 July 2030 to 30 June 2031
            // gives "2030-2031", built from the two years.
            vm.NombreTemporada = "Mi temporada";
            vm.FechaInicio = new DateTime(2030, 7, 1);
            vm.FechaFin = new DateTime(2031, 6, 30);
            Assert.Equal("2030-2031", vm.NombreTemporada);

            // Step 5 is the last one. Its summary carries the new name and the source season, and
            // the next button turns into the create action.
            vm.PasoActual = 5;
            Assert.Contains("TEMPORADA: 2030-2031", vm.ResumenTexto);
            Assert.Contains("Origen: Origen", vm.ResumenTexto);
            Assert.Equal("Crear temporada", vm.TextoBotonSiguiente);
        }

        [Fact]
        public void FirstStep_BlocksInvertedDatesAndADuplicateName()
        {
            var vm = Asistente();
            // An end date before the start keeps the wizard on step 0 and sets the shown message.
            vm.FechaInicio = new DateTime(2031, 7, 1);
            vm.FechaFin = new DateTime(2031, 1, 1);
            vm.SiguienteCommand.Execute(null);
            Assert.Equal(0, vm.PasoActual);
            Assert.Equal("La fecha de inicio debe ser anterior a la fecha de fin.", vm.StatusMessage);

            vm.FechaFin = new DateTime(2032, 6, 30);
            // A duplicate-name message is set directly. While it is present the step does not
            // advance, and once it is cleared the same valid dates move on to step 1.
            vm.StatusMessage = "Ya existe una temporada con el nombre «2031-2032».";
            vm.SiguienteCommand.Execute(null);
            Assert.Equal(0, vm.PasoActual);

            vm.StatusMessage = "";
            vm.SiguienteCommand.Execute(null);
            Assert.Equal(1, vm.PasoActual);
        }

        [Fact]
        public async Task Campaigns_AddedOnTheirStep_StayWhenGoingBackAndForward()
        {
            var vm = Asistente();
            // The private async step method is awaited through reflection, so its checks finish
            // before the next line. Executing the command would not return a task to wait for.
            Task Siguiente() => (Task)typeof(AsistenteTemporadaViewModel)
                .GetMethod("SiguientePasoAsync", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(vm, null)!;
            // Three advances reach step 3, the campaign step.
            for (var paso = 0; paso < 3; paso++) await Siguiente();
            vm.AgregarCampanaCommand.Execute(null);
            vm.CampanasEditables[0].Nombre = "Camiseta";

            // Going back one step and forward again must not rebuild the campaign list. Single
            // proves the one campaign is still there and its name is kept.
            vm.AnteriorCommand.Execute(null);
            await Siguiente();

            Assert.Equal(3, vm.PasoActual);
            Assert.Equal("Camiseta", Assert.Single(vm.CampanasEditables).Nombre);
        }
    }

    /// <summary>TZ is changed for the whole process, so no other test runs meanwhile.</summary>
    [Collection("entorno")]
    public class AsistenteTemporadaZonaTests
    {
        /// <summary>
        /// Runs in its own collection because it changes the process-wide TZ variable.
        /// </summary>
        [Fact]
        public void Matches_AreAddedEveryFourteenDaysAt18LocalTime()
        {
            // Saves the current TZ value so the finally block can put it back, even when it was
            // unset.
            var anterior = Environment.GetEnvironmentVariable("TZ");
            // A zone away from UTC, where a start tagged with the wrong kind moves by hours.
            Environment.SetEnvironmentVariable("TZ", "Europe/Madrid");
            // Clears the cached zone so TimeZoneInfo.Local reads the new TZ value rather than the
            // zone loaded earlier.
            TimeZoneInfo.ClearCachedData();
            try
            {
                // Guards the premise of the test: the zone must be away from UTC, or a wrong
                // DateTimeKind would go unnoticed.
                Assert.NotEqual(TimeSpan.Zero, TimeZoneInfo.Local.BaseUtcOffset);
                var vm = new AsistenteTemporadaViewModel(new Temporada { Id = -1, Nombre = "Origen" });
                vm.FechaInicio = new DateTime(2031, 8, 1);
                vm.EquipoLocalDefault = "Club";

                vm.AgregarPartidoCommand.Execute(null);
                vm.AgregarPartidoCommand.Execute(null);

                // Two added matches are named J1 and J2 and stored as UTC. The first is 18:00
                // local time on the start date, and the second is 14 days later, 15 August at
                // 18:00, as its formatted text shows.
                Assert.Equal(new[] { "J1", "J2" }, vm.PartidosEditables.Select(p => p.Jornada));
                Assert.All(vm.PartidosEditables, p => Assert.Equal(DateTimeKind.Utc, p.FechaHoraInicio.Kind));
                Assert.Equal(new DateTime(2031, 8, 1, 18, 0, 0), vm.PartidosEditables[0].FechaHoraInicio.ToLocalTime());
                Assert.Equal(new DateTime(2031, 8, 15, 18, 0, 0).ToString("dd/MM/yyyy HH:mm"), vm.PartidosEditables[1].FechaTexto);
                // The selection follows the newest match, and the home team comes from the default
                // set before adding.
                Assert.Same(vm.PartidosEditables[1], vm.SelectedPartido);
                Assert.Equal("Club", vm.PartidosEditables[0].NombreLocal);
            }
            finally
            {
                // Restores TZ and clears the cache again, so later tests see the machine's own
                // zone.
                Environment.SetEnvironmentVariable("TZ", anterior);
                TimeZoneInfo.ClearCachedData();
            }
        }
    }

    [Collection("db")]
    public class AsistenteTemporadaDbTests
    {
        private readonly DatabaseFixture _db;

        public AsistenteTemporadaDbTests(DatabaseFixture db) => _db = db;

        /// <summary>
        /// Finds a private instance or static method by name and returns its Task. The arguments
        /// must match the method's parameters in count and order, or the Invoke call fails.
        /// </summary>
        private static Task Ejecutar(object vm, string metodo, params object[] args) =>
            (Task)vm.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)!.Invoke(vm, args)!;

        /// <summary>
        /// Saves the season at once so its Id exists for the rows that follow. It runs from 1 July
        /// to 30 June in UTC and gets a random 10-character name suffix.
        /// </summary>
        private static Temporada NuevaTemporada(ClubDbContext ctx, int año)
        {
            var t = new Temporada
            {
                Nombre = "T" + Guid.NewGuid().ToString("N")[..10],
                FechaInicio = new DateTime(año, 7, 1, 0, 0, 0, DateTimeKind.Utc),
                FechaFin = new DateTime(año + 1, 6, 30, 0, 0, 0, DateTimeKind.Utc)
            };
            ctx.Temporadas.Add(t);
            ctx.SaveChanges();
            return t;
        }

        /// <summary>
        /// Builds an unsaved member who has paid, with a random barcode and no links. Callers set
        /// the links and add the member themselves.
        /// </summary>
        private static Abonado Socio(int temporadaId, string nombre, string? dni, int? numero = null) => new()
        {
            Nombre = nombre, Apellidos = "Prueba", DNI = dni, NumeroSocio = numero, TemporadaId = temporadaId,
            CodigoBarras = "X" + Guid.NewGuid().ToString("N")[..12], FechaNacimiento = DateTime.UtcNow.AddYears(-30), EstaPagado = true
        };

        [Fact]
        public async Task Wizard_CopiesTheSourceSeasonIntoTheNewOne()
        {
            using var ctx = _db.CreateContext();
            var origen = NuevaTemporada(ctx, 2040);
            var gestor = new Gestor { Nombre = "Gestor", TemporadaId = origen.Id };
            var peña = new Peña { Nombre = "Peña", TemporadaId = origen.Id };
            var tipo = new TipoAbono { Nombre = "General", Precio = 100m, TemporadaId = origen.Id };
            ctx.AddRange(gestor, peña, tipo);
            ctx.SaveChanges();
            // The source member has number 5 and links to the gestor, peña and tipo, so the copy
            // must map all three.
            var socio = Socio(origen.Id, "Ana", "11111111A", 5);
            socio.GestorId = gestor.Id; socio.PeñaId = peña.Id; socio.TipoAbonoId = tipo.Id;
            ctx.Abonados.Add(socio);
            ctx.SaveChanges();

            var vm = new AsistenteTemporadaViewModel(origen);
            // The editable type points back to the source type through IdOrigen and raises its
            // price from 100 to 110.
            vm.TiposAbonoEditables.Add(new TipoAbonoEditable { IdOrigen = tipo.Id, Nombre = "General", PrecioAnterior = 100m, PrecioNuevo = 110m });
            var campana = new CampanaEditable { Nombre = "Camiseta", Precio = 20m, TipoVariante = "Talla" };
            campana.Opciones.Add(new OpcionEditable { Valor = "M" });
            // A blank option is added next to "M". Only "M" reaches the database.
            campana.Opciones.Add(new OpcionEditable { Valor = " " });
            vm.CampanasEditables.Add(campana);
            vm.FechaInicio = new DateTime(2041, 8, 1);
            vm.EquipoLocalDefault = "Club";
            vm.AgregarPartidoCommand.Execute(null);
            vm.PartidosEditables[0].NombreVisitante = "Rival";

            // The steps run inside one transaction, which is committed before anything is read
            // back.
            await using var transaccion = await ctx.Database.BeginTransactionAsync();
            await Ejecutar(vm, "ResetarSecuenciasIdentidad", ctx);
            var nueva = NuevaTemporada(ctx, 2041);
            // The copy steps fill these maps from source ids to new ids, and the member copy reads
            // them. The assertion below compares the copied links with gestores[gestor.Id] and
            // peñas[peña.Id].
            Dictionary<int, int> gestores = new(), peñas = new(), tipos = new();
            await Ejecutar(vm, "CopiarGestoresTemporada", ctx, nueva.Id, gestores);
            await Ejecutar(vm, "CopiarPeñasTemporada", ctx, nueva.Id, peñas);
            await Ejecutar(vm, "CrearTiposAbonoConPrecios", ctx, nueva.Id, tipos);
            await Ejecutar(vm, "CopiarAbonadosTemporada", ctx, nueva.Id, gestores, peñas, tipos);
            await Ejecutar(vm, "CrearCampanasNuevas", ctx, nueva.Id);
            await Ejecutar(vm, "CrearPartidosNuevos", ctx, nueva.Id);
            // Members are deactivated after the copy. The copy keeps number 5 and the DNI, is a
            // renewal, is unpaid and inactive, and gets a barcode that starts with CM and the new
            // season's year.
            await Ejecutar(vm, "DeactivateAllAbonados", ctx, nueva.Id);
            await transaccion.CommitAsync();

            var copia = ctx.Abonados.AsNoTracking().Include(a => a.TipoAbono).Single(a => a.TemporadaId == nueva.Id);
            Assert.Equal((5, "11111111A", gestores[gestor.Id], peñas[peña.Id]), (copia.NumeroSocio!.Value, copia.DNI, copia.GestorId!.Value, copia.PeñaId!.Value));
            Assert.Equal(110m, copia.TipoAbono!.Precio);
            Assert.StartsWith("CM2041", copia.CodigoBarras);
            Assert.True(copia.EsRenovacion);
            Assert.False(copia.EstaPagado);
            Assert.Equal(EstadoAbonado.Inactivo, copia.Estado);

            var nuevaCampana = ctx.Campanas.Include(c => c.Opciones).Single(c => c.TemporadaId == nueva.Id);
            Assert.Equal("M", Assert.Single(nuevaCampana.Opciones).Valor);
            var partido = ctx.Partidos.Single(p => p.TemporadaId == nueva.Id);
            // The match keeps the default home team and the typed rival, and is created as
            // scheduled.
            Assert.Equal(("Club", "Rival", EstadoPartido.Programado), (partido.NombreLocal, partido.NombreVisitante, partido.Estado));
        }

        [Fact]
        public async Task Members_WithoutDniOrWithAnUncopiedLink_AreCopied_ThoseWhoseDniIsTakenAreNot()
        {
            using var ctx = _db.CreateContext();
            var origen = NuevaTemporada(ctx, 2042);
            var nueva = NuevaTemporada(ctx, 2043);
            var gestor = new Gestor { Nombre = "No copiado", TemporadaId = origen.Id };
            // The gestor is not in any map and the inactive type is never copied, so the member's
            // links have nothing to map to.
            var inactivo = new TipoAbono { Nombre = "Inactivo", Precio = 10m, Activo = false, TemporadaId = origen.Id };
            ctx.AddRange(gestor, inactivo);
            ctx.SaveChanges();
            var conVinculos = Socio(origen.Id, "Vínculos", null);
            conVinculos.GestorId = gestor.Id; conVinculos.TipoAbonoId = inactivo.Id;
            // The source has a member with a null DNI, one with an empty DNI and one with DNI
            // 2222. The target season already holds 2222 as number 1 and a member with no DNI as
            // number 2.
            ctx.Abonados.AddRange(conVinculos, Socio(origen.Id, "Sin DNI", ""), Socio(origen.Id, "DNI tomado", "2222"),
                Socio(nueva.Id, "Ya con DNI", "2222", 1), Socio(nueva.Id, "Ya sin DNI", null, 2));
            ctx.SaveChanges();

            var vm = new AsistenteTemporadaViewModel(origen);
            await Ejecutar(vm, "CopiarAbonadosTemporada", ctx, nueva.Id, new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>());

            // Null and empty DNIs do not count as taken, so both of those members are copied. The
            // 2222 member is skipped. The copies continue after the highest existing number, 2, as
            // 3 and 4. Links that are missing from the empty maps end up null.
            var copias = ctx.Abonados.AsNoTracking().Where(a => a.TemporadaId == nueva.Id && a.EsRenovacion).OrderBy(a => a.NumeroSocio).ToList();
            Assert.Equal(new[] { "Vínculos", "Sin DNI" }, copias.Select(a => a.Nombre));
            Assert.Equal(new int?[] { 3, 4 }, copias.Select(a => a.NumeroSocio));
            Assert.Null(copias[0].GestorId);
            Assert.Null(copias[0].TipoAbonoId);
        }

        [Fact]
        public async Task Members_WithoutANumber_AndThoseKeepingOne_GetDistinctNumbers()
        {
            using var ctx = _db.CreateContext();
            var origen = NuevaTemporada(ctx, 2046);
            var nueva = NuevaTemporada(ctx, 2047);
            // Two separate saves fix the insert order: first a member with no number, then one
            // with number 1.
            ctx.Abonados.Add(Socio(origen.Id, "Sin número", null));
            ctx.SaveChanges();
            ctx.Abonados.Add(Socio(origen.Id, "Uno", null, 1));
            ctx.SaveChanges();

            var vm = new AsistenteTemporadaViewModel(origen);
            await Ejecutar(vm, "CopiarAbonadosTemporada", ctx, nueva.Id, new Dictionary<int, int>(), new Dictionary<int, int>(), new Dictionary<int, int>());

            var numeros = ctx.Abonados.AsNoTracking().Where(a => a.TemporadaId == nueva.Id).Select(a => a.NumeroSocio).OrderBy(n => n);
            // The member with no number does not take 1 as well; the two copies end up with 1 and
            // 2.
            Assert.Equal(new int?[] { 1, 2 }, numeros);
        }

        [Fact]
        public async Task SponsorsPostersBannersAndPupils_AreCopiedInactive_PostersKeepTheirPosterAndSponsor()
        {
            using var ctx = _db.CreateContext();
            var origen = NuevaTemporada(ctx, 2044);
            // The paid sponsor, the poster, billboard and banner, and pupil number 4 are all
            // copied from the source season.
            var patrocinador = new Patrocinador { Nombre = "Sponsor", TemporadaId = origen.Id, EstaPagado = true };
            var cartel = new CartelPartido { EquipoLocal = "Club", EquipoVisitante = "Rival", FechaPartido = DateTime.UtcNow, TemporadaId = origen.Id };
            ctx.AddRange(patrocinador, cartel, new CartelPublicitario { Nombre = "Valla", TemporadaId = origen.Id, EstaPagado = true },
                new LonaCampo { Nombre = "Fondo", TemporadaId = origen.Id, EstaPagado = true },
                new AlumnoEscuela { Nombre = "Alumno", Apellidos = "A", NumeroAlumno = 4, FechaNacimiento = DateTime.UtcNow.AddYears(-9), TemporadaId = origen.Id });
            ctx.SaveChanges();
            // The poster-sponsor link is added only after the first save, so both ids it uses
            // exist.
            ctx.CartelesPatrocinador.Add(new CartelPatrocinador { CartelPartidoId = cartel.Id, PatrocinadorId = patrocinador.Id, EstaPagado = true, TemporadaId = origen.Id });
            ctx.SaveChanges();
            var nueva = NuevaTemporada(ctx, 2045);

            var vm = new AsistenteTemporadaViewModel(origen);
            // The four copy steps run first and the four deactivation steps after them, each with
            // the same context and new season id.
            foreach (var metodo in new[] { "CopiarPublicidadTemporada", "CopiarCartelesTemporada", "CopiarLonasTemporada", "CopiarAlumnosEscuelaTemporada",
                         "DesactivarAllPatrocinadores", "DesactivarAllLonasCampo", "DesactivarAllCartelesPublicitarios", "DesactivarAllCartelesPatrocinador" })
                await Ejecutar(vm, metodo, ctx, nueva.Id);

            // The copied link still points to the source poster and sponsor ids, and it is
            // inactive and unpaid. Sponsors lose their paid flag, and billboards and banners are
            // inactive.
            var enlace = ctx.CartelesPatrocinador.AsNoTracking().Single(c => c.TemporadaId == nueva.Id);
            Assert.Equal((cartel.Id, patrocinador.Id, false, false), (enlace.CartelPartidoId, enlace.PatrocinadorId, enlace.Activo, enlace.EstaPagado));
            Assert.False(ctx.CartelesPublicitario.AsNoTracking().Single(c => c.TemporadaId == nueva.Id).Activo);
            Assert.False(ctx.Patrocinadores.AsNoTracking().Single(p => p.TemporadaId == nueva.Id).EstaPagado);
            Assert.False(ctx.LonasCampo.AsNoTracking().Single(l => l.TemporadaId == nueva.Id).Activo);
            var alumno = ctx.AlumnosEscuela.AsNoTracking().Single(a => a.TemporadaId == nueva.Id);
            // The pupil keeps number 4 and gets a barcode with the new season's year.
            Assert.Equal(4, alumno.NumeroAlumno);
            Assert.StartsWith("CM2045", alumno.CodigoBarras);
        }
    }

    [Collection("db")]
    public class BorrarTemporadaTests
    {
        private readonly DatabaseFixture _db;

        public BorrarTemporadaTests(DatabaseFixture db) => _db = db;

        [Fact]
        public async Task DeleteRelatedData_EmptiesTheSeason_AndLeavesTheOthers()
        {
            using var ctx = _db.CreateContext();
            // Builds an unsaved season starting now, with an 8-character random suffix so its name
            // is unique.
            Temporada Nueva(string n) => new() { Nombre = n + Guid.NewGuid().ToString("N")[..8], FechaInicio = DateTime.UtcNow, FechaFin = DateTime.UtcNow.AddYears(1) };
            var borrar = Nueva("Borrar");
            var queda = Nueva("Queda");
            ctx.Temporadas.AddRange(borrar, queda);
            ctx.SaveChanges();

            // One of each related entity is placed in the season to delete, so the delete has
            // something to clear in every table checked below.
            var tipo = new TipoAbono { Nombre = "T", TemporadaId = borrar.Id };
            var gestor = new Gestor { Nombre = "G", TemporadaId = borrar.Id };
            var peña = new Peña { Nombre = "P", TemporadaId = borrar.Id };
            var partido = new Partido { TemporadaId = borrar.Id, NombreLocal = "A", NombreVisitante = "B", EntrenadorLocal = "", EntrenadorVisitante = "", FechaHoraInicio = DateTime.UtcNow };
            var campana = new Campana { Nombre = "C", TemporadaId = borrar.Id };
            campana.Opciones.Add(new CampanaOpcion { Valor = "M" });
            var patrocinador = new Patrocinador { Nombre = "S", TemporadaId = borrar.Id };
            var cartel = new CartelPartido { FechaPartido = DateTime.UtcNow, TemporadaId = borrar.Id };
            ctx.AddRange(tipo, gestor, peña, partido, campana, patrocinador, cartel,
                new LonaCampo { Nombre = "L", TemporadaId = borrar.Id }, new Equipo { Nombre = "E", TemporadaId = borrar.Id });
            ctx.SaveChanges();
            var socio = new Abonado { Nombre = "S", Apellidos = "S", CodigoBarras = "D" + Guid.NewGuid().ToString("N")[..12], TemporadaId = borrar.Id,
                TipoAbonoId = tipo.Id, GestorId = gestor.Id, PeñaId = peña.Id, FechaNacimiento = DateTime.UtcNow };
            // This member belongs to the other season and must survive the delete.
            var otro = new Abonado { Nombre = "O", Apellidos = "O", CodigoBarras = "D" + Guid.NewGuid().ToString("N")[..12], TemporadaId = queda.Id, FechaNacimiento = DateTime.UtcNow };
            ctx.Abonados.AddRange(socio, otro);
            ctx.CartelesPatrocinador.Add(new CartelPatrocinador { CartelPartidoId = cartel.Id, PatrocinadorId = patrocinador.Id, TemporadaId = borrar.Id });
            ctx.SaveChanges();
            // The access and multi-access rows refer to both the match and the member, so these
            // rows have to go as well for the season to be deleted.
            ctx.RegistrosAccesoPartido.Add(new RegistroAccesoPartido { PartidoId = partido.Id, AbonadoId = socio.Id, FechaAcceso = DateTime.UtcNow, TipoAcceso = "Abonado" });
            ctx.PartidosAbonadosMultiAcceso.Add(new PartidoAbonadoMultiAcceso { PartidoId = partido.Id, AbonadoId = socio.Id });
            ctx.SaveChanges();

            // The section's own delete, run on a test context (the ViewModel's constructor needs the
            // Windows connection, so it is not run).
            var vm = (TemporadasViewModel)RuntimeHelpers.GetUninitializedObject(typeof(TemporadasViewModel));
            // GetUninitializedObject skips the constructor, so every field it would set stays at
            // its default. DeleteRelatedData is given the test context explicitly.
            await (Task)typeof(TemporadasViewModel).GetMethod("DeleteRelatedData", BindingFlags.NonPublic | BindingFlags.Instance)!
                .Invoke(vm, new object[] { ctx, borrar.Id })!;
            // The season row itself is removed by the test, after its related data, in one save.
            ctx.Temporadas.Remove(borrar);
            await ctx.SaveChangesAsync();

            // A fresh context reads the database, not rows still tracked by the first context.
            using var leer = _db.CreateContext();
            Assert.False(leer.Temporadas.Any(t => t.Id == borrar.Id));
            Assert.False(leer.Abonados.Any(a => a.TemporadaId == borrar.Id));
            Assert.False(leer.Partidos.Any(p => p.TemporadaId == borrar.Id));
            Assert.False(leer.CampanaOpciones.Any(o => o.CampanaId == campana.Id));
            Assert.False(leer.CartelesPartido.Any(c => c.TemporadaId == borrar.Id));
            Assert.True(leer.Abonados.Any(a => a.Id == otro.Id));
        }
    }
}
