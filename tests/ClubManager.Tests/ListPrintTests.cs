/*
 * Tests the list-print column definitions, page sizing and saved settings without building any
 * window. Each section's default columns and value builder go through CheckSection with a filled
 * sample row, and then known values are asserted. ListPrintPageTests uses reflection to reach
 * private sizing methods on an instance whose constructor never runs. ListPrintConfigServiceTests
 * writes to a per-instance temporary JSON file and reads it back, sometimes through new service
 * instances.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using ClubManager.Models;
using ClubManager.Services;
using ClubManager.ViewModels;

namespace ClubManager.Tests
{
    /// <summary>
    /// The list print column lists and value functions, the page arithmetic and the saved
    /// settings. The window and the document builders use WPF and are not run here.
    /// </summary>
    public class ListPrintColumnTests
    {
        /// <summary>
        /// Every default column list is numbered 0..n-1 with unique keys, every key resolves to a
        /// function that reads the sample row without failing, and an unknown key prints "-".
        /// </summary>
        private static Dictionary<string, string> CheckSection(
            List<PrintColumnDefinition> columns,
            Func<List<PrintColumnDefinition>, Dictionary<string, Func<object, object>>> builder,
            object sample)
        {
            Assert.NotEmpty(columns);
            // Comparing against Enumerable.Range checks each Order value and also its position, so
            // a list with the right numbers out of sequence fails too.
            Assert.Equal(Enumerable.Range(0, columns.Count), columns.Select(c => c.Order));
            Assert.Equal(columns.Count, columns.Select(c => c.Key).Distinct().Count());

            // Every column is selected first because the builder creates functions only for
            // selected columns, as the last step of this helper shows.
            foreach (var c in columns) c.IsSelected = true;
            var funcs = builder(columns);
            // Both key lists are sorted, so only the set of keys must match the columns, not the
            // dictionary's enumeration order.
            Assert.Equal(columns.Select(c => c.Key).OrderBy(k => k), funcs.Keys.OrderBy(k => k));

            // A null value becomes an empty string so ToString is never called on null; a column
            // that returns null still passes the check that follows.
            var values = funcs.ToDictionary(f => f.Key, f => f.Value(sample)?.ToString() ?? "");
            // The sample fills every field, so a "-" here means a column fell back to its
            // placeholder instead of reading the row.
            Assert.All(values.Values, v => Assert.NotEqual("-", v));

            var unknown = new PrintColumnDefinition { Key = "NoExiste", IsSelected = true };
            // A key the builder does not know still gets a function, and that function prints the
            // placeholder instead of failing.
            Assert.Equal("-", builder(new List<PrintColumnDefinition> { unknown })["NoExiste"](sample));

            // Unselected columns get no function.
            columns[0].IsSelected = false;
            Assert.DoesNotContain(columns[0].Key, builder(columns).Keys);
            // The string values are returned so each section test can assert its own expected
            // text.
            return values;
        }

        /// <summary>
        /// Every expected date below is written as day/month/year, for example "05/03/2025", and
        /// the access Hora column gives "18:30:15".
        /// </summary>
        private static readonly DateTime Fecha = new(2025, 3, 5, 18, 30, 15);

        [Fact]
        public void Abonados_EveryColumnResolves()
        {
            // Gestor, Peña and TipoAbono are set as objects because their columns print the
            // related name, for example "Luis" and "Peña Sur".
            var abonado = new Abonado
            {
                Id = 7, NumeroSocio = 42, Nombre = "Ana", Apellidos = "Pérez", DNI = "12345678Z",
                Telefono = "600000000", Email = "ana@club.es", Direccion = "Calle 1",
                FechaNacimiento = new DateTime(1990, 1, 2), CodigoBarras = "ABC123",
                EstaPagado = true, Impreso = true, Observaciones = "Nota", FechaCreacion = Fecha,
                Gestor = new Gestor { Nombre = "Luis" }, Peña = new Peña { Nombre = "Peña Sur" },
                TipoAbono = new TipoAbono { Nombre = "Adulto" }
            };
            var values = CheckSection(ListPrintConfigViewModel.GetAbonadoColumns(),
                ListPrintConfigViewModel.BuildAbonadoColumnFuncs, new AbonadoSelectableViewModel(abonado));

            Assert.Equal("42", values["NumeroSocio"]);
            // NombreCompleto joins Nombre and Apellidos with one space. The true flags print as
            // "Pagado" for Pagado and "Sí" for Impreso.
            Assert.Equal("Ana Pérez", values["NombreCompleto"]);
            Assert.Equal("02/01/1990", values["FechaNacimiento"]);
            Assert.Equal("Luis", values["Gestor"]);
            Assert.Equal("Peña Sur", values["Peña"]);
            Assert.Equal("Pagado", values["Pagado"]);
            Assert.Equal("Sí", values["Impreso"]);
            Assert.Equal("05/03/2025", values["FechaCreacion"]);
        }

        [Fact]
        public void Abonados_MissingValuesPrintADash()
        {
            // The Select sets IsSelected as a side effect, so every default column gets a function
            // without calling CheckSection.
            var funcs = ListPrintConfigViewModel.BuildAbonadoColumnFuncs(ListPrintConfigViewModel.GetAbonadoColumns()
                .Select(c => { c.IsSelected = true; return c; }).ToList());
            // Only the names are set, so each optional field and navigation listed next is null
            // and must print "-".
            var fila = new AbonadoSelectableViewModel(new Abonado { Nombre = "Sin", Apellidos = "Datos" });
            foreach (var key in new[] { "DNI", "Telefono", "Email", "Direccion", "Gestor", "Peña", "TipoAbono", "Observaciones" })
                Assert.Equal("-", funcs[key](fila));
        }

        [Fact]
        public void Gestores_EveryColumnResolves()
        {
            var gestor = new Gestor { Nombre = "Luis", FechaCreacion = Fecha };
            // One active and one inactive member give TotalAbonados "2" and AbonadosActivos "1".
            gestor.Abonados.Add(new Abonado { Estado = EstadoAbonado.Activo });
            gestor.Abonados.Add(new Abonado { Estado = EstadoAbonado.Inactivo });
            var values = CheckSection(ListPrintConfigViewModel.GetGestorColumns(),
                ListPrintConfigViewModel.BuildGestorColumnFuncs, new GestorExtendido(gestor));

            Assert.Equal("Luis", values["Nombre"]);
            Assert.Equal("2", values["TotalAbonados"]);
            Assert.Equal("1", values["AbonadosActivos"]);
            Assert.Equal("Activo", values["Estado"]);
            Assert.Equal("05/03/2025", values["FechaCreacion"]);
        }

        [Fact]
        public void Peñas_EveryColumnResolves_AndPaidCountIsRead()
        {
            var peña = new Peña { Nombre = "Peña Sur" };
            // There are four members. Three are active, and three are paid, one of them inactive,
            // so the paid count does not filter by state.
            peña.Abonados.Add(new Abonado { Estado = EstadoAbonado.Activo, EstaPagado = true });
            peña.Abonados.Add(new Abonado { Estado = EstadoAbonado.Activo, EstaPagado = false });
            peña.Abonados.Add(new Abonado { Estado = EstadoAbonado.Inactivo, EstaPagado = true });
            peña.Abonados.Add(new Abonado { Estado = EstadoAbonado.Activo, EstaPagado = true });
            var values = CheckSection(ListPrintConfigViewModel.GetPeñaColumns(),
                ListPrintConfigViewModel.BuildPeñaColumnFuncs, new PeñaExtendida(peña));

            Assert.Equal("4", values["TotalAbonados"]);
            Assert.Equal("3", values["AbonadosActivos"]);
            Assert.Equal("3", values["AbonadosPagados"]);
            // 3 paid of 4 gives 75.0, formatted with F1 plus "%" in the current culture, so the
            // decimal separator matches the code under test.
            Assert.Equal($"{75.0:F1}%", values["PorcentajePagados"]);
            Assert.Equal("3/4 pagados", values["Estado"]);
            // A peña with no members gives 0 instead of dividing by zero.
            Assert.Equal(0, new PeñaExtendida(new Peña()).PorcentajePagados);
        }

        [Fact]
        public void AbonadosGenerales_EveryColumnResolves()
        {
            // Nombre is empty, yet the column prints "General"; EstaPagado false prints
            // "Pendiente".
            var general = new AbonadoGeneral
            {
                NumeroSocio = "AB00012", Nombre = "", EstaPagado = false, CodigoBarras = "XYZ",
                Observaciones = "Obs", FechaCreacion = Fecha, Gestor = new Gestor { Nombre = "Luis" }
            };
            var values = CheckSection(ListPrintConfigViewModel.GetAbonadoGeneralColumns(),
                ListPrintConfigViewModel.BuildAbonadoGeneralColumnFuncs, new AbonadoGeneralSelectableViewModel(general));

            Assert.Equal("AB00012", values["NumeroSocio"]);
            Assert.Equal("General", values["Nombre"]);
            Assert.Equal("Pendiente", values["Pagado"]);
            Assert.Equal("Luis", values["Gestor"]);
        }

        [Fact]
        public void LonasCampo_EveryColumnResolves()
        {
            var lona = new LonaCampo
            {
                Nombre = "Fondo norte", PersonaContacto = "Eva", Telefono = "611", EstaPagado = true,
                PrecioPorMes = 300, FechaCreacion = Fecha
            };
            var values = CheckSection(ListPrintConfigViewModel.GetLonasCampoColumns(),
                ListPrintConfigViewModel.BuildLonasCampoColumnFuncs, new LonaCampoExtendida(lona));

            Assert.Equal("Fondo norte", values["Nombre"]);
            // A field banner with no sponsor shows "Disponible" in the Patrocinador column.
            Assert.Equal("Disponible", values["Patrocinador"]);
            Assert.Equal("Sí", values["Pagado"]);
            // PrecioAnual is 300 a month times 12 = 3600, formatted with the current culture's
            // currency format.
            Assert.Equal(3600m.ToString("C"), values["PrecioAnual"]);
        }

        [Fact]
        public void CartelPublicitario_EveryColumnResolves()
        {
            var cartel = new CartelPublicitario
            {
                Nombre = "Bar Centro", DNI_CIF = "B123", Email = "bar@x.es", Telefono = "622",
                PersonaContacto = "Juan", MontoAnual = 150, FechaCreacion = Fecha
            };
            var values = CheckSection(ListPrintConfigViewModel.GetCartelPublicitarioColumns(),
                ListPrintConfigViewModel.BuildCartelPublicitarioColumnFuncs, new CartelPublicitarioExtendido(cartel));

            Assert.Equal("B123", values["DNI_CIF"]);
            // MontoAnual is the euro sign followed by the N2 number, built here the same way so
            // the separators follow the current culture.
            Assert.Equal($"€{150m:N2}", values["MontoAnual"]);
        }

        [Fact]
        public void Patrocinadores_EveryColumnResolves()
        {
            var patrocinador = new Patrocinador
            {
                Nombre = "Banco", Email = "b@x.es", Telefono = "633", PersonaContacto = "Rosa",
                Activo = true, FechaCreacion = Fecha
            };
            var values = CheckSection(ListPrintConfigViewModel.GetPatrocinadorColumns(),
                ListPrintConfigViewModel.BuildPatrocinadorColumnFuncs, new PatrocinadorExtendido(patrocinador));

            Assert.Equal("Banco", values["Nombre"]);
            Assert.Equal("Activo", values["Estado"]);
        }

        [Fact]
        public void AccesosAbonados_EveryColumnResolves()
        {
            var registro = new RegistroAcceso
            {
                FechaHora = Fecha, TipoAcceso = "Abonado", Observaciones = "Puerta 2",
                Abonado = new Abonado
                {
                    NumeroSocio = 42, Nombre = "Ana", Apellidos = "Pérez", DNI = "12345678Z",
                    TipoAbono = new TipoAbono { Nombre = "Adulto" }, Peña = new Peña { Nombre = "Peña Sur" }
                }
            };
            // Access rows are passed as RegistroAcceso itself, not wrapped, and member data is
            // read through its Abonado navigation.
            var values = CheckSection(ListPrintConfigViewModel.GetAccesosAbonadosColumns(),
                ListPrintConfigViewModel.BuildAccesosAbonadosColumnFuncs, registro);

            Assert.Equal("42", values["NumeroSocio"]);
            Assert.Equal("Adulto", values["TipoAbono"]);
            Assert.Equal("18:30:15", values["Hora"]);
            // An empty access record has no Observaciones, so that column prints "-".
            Assert.Equal("-", ListPrintConfigViewModel.BuildAccesosAbonadosColumnFuncs(
                ListPrintConfigViewModel.GetAccesosAbonadosColumns().Select(c => { c.IsSelected = true; return c; }).ToList())
                ["Observaciones"](new RegistroAcceso()));
        }

        [Fact]
        public void AccesosEntradas_EveryColumnResolves()
        {
            var registro = new RegistroAcceso
            {
                FechaHora = Fecha, TipoAcceso = "Entrada", Observaciones = "Taquilla",
                Entrada = new Entrada { CodigoBarras = "E-001" }, TipoEntradaNombre = "General"
            };
            var values = CheckSection(ListPrintConfigViewModel.GetAccesosEntradasColumns(),
                ListPrintConfigViewModel.BuildAccesosEntradasColumnFuncs, registro);

            Assert.Equal("E-001", values["CodigoEntrada"]);
            Assert.Equal("General", values["TipoEntrada"]);
            Assert.Equal("05/03/2025", values["Fecha"]);
        }

        [Fact]
        public void TiposAbono_EveryColumnResolves()
        {
            // Ingresos is Precio times member count: 120 × 2 = 240, shown as euro plus N2.
            var tipo = new TipoAbono { Nombre = "Adulto", Descripcion = "Mayores", Precio = 120, FechaCreacion = Fecha };
            tipo.Abonados.Add(new Abonado());
            tipo.Abonados.Add(new Abonado());
            var values = CheckSection(ListPrintConfigViewModel.GetTiposAbonoColumns(),
                ListPrintConfigViewModel.BuildTiposAbonoColumnFuncs, new TipoAbonoExtendido(tipo));

            Assert.Equal($"€{120m:N2}", values["Precio"]);
            Assert.Equal("2", values["TotalAbonados"]);
            Assert.Equal($"€{240m:N2}", values["Ingresos"]);
        }

        [Fact]
        public void Escuelas_EveryColumnResolves()
        {
            var alumno = new AlumnoEscuela
            {
                NumeroAlumno = 5, Nombre = "Leo", Apellidos = "Gil", DNI = "1", Categoria = "Alevín",
                NombreTutor = "Marta", TelefonoTutor = "644", EmailTutor = "m@x.es", Direccion = "Calle 2",
                Profesor = "Pablo", EstaPagado = true, FechaCreacion = Fecha
            };
            var values = CheckSection(ListPrintConfigViewModel.GetEscuelasColumns(),
                ListPrintConfigViewModel.BuildEscuelasColumnFuncs, new AlumnoEscuelaSelectableViewModel(alumno));

            Assert.Equal("5", values["NumeroAlumno"]);
            Assert.Equal("Leo Gil", values["NombreCompleto"]);
            // Impreso is never set, so it prints "No".
            Assert.Equal("No", values["Impreso"]);
        }

        [Fact]
        public void CampaignColumns_SkipInactive_AndReadTheSelections()
        {
            // There are three campaigns. Id 4 is inactive and gets no column, so only Id 3 and Id
            // 9 produce keys of the form "Campana_" plus the Id.
            var campañas = new[]
            {
                new Campana { Id = 3, Nombre = "Junio 25", Activa = true },
                new Campana { Id = 4, Nombre = "Julio 25", Activa = false },
                new Campana { Id = 9, Nombre = "Agosto 25", Activa = true },
            };
            // Campaign columns are numbered right after the abonado defaults, so their Order
            // values continue from that count.
            int start = ListPrintConfigViewModel.GetAbonadoColumns().Count;
            var cols = ListPrintConfigViewModel.BuildCampaignColumns(campañas, start);

            Assert.Equal(new[] { "Campana_3", "Campana_9" }, cols.Select(c => c.Key));
            Assert.Equal(new[] { start, start + 1 }, cols.Select(c => c.Order));
            // New campaign columns start unselected, under the "Campañas" category, with
            // CampaignId carrying the campaign's Id.
            Assert.All(cols, c => { Assert.True(c.IsCampaignColumn); Assert.False(c.IsSelected); Assert.Equal("Campañas", c.Category); });
            Assert.Equal(new int?[] { 3, 9 }, cols.Select(c => c.CampaignId));

            foreach (var c in cols) c.IsSelected = true;
            // The section builder alone gives the placeholder for campaign keys.
            var map = ListPrintConfigViewModel.BuildAbonadoColumnFuncs(cols);
            // With no selections added yet, the builder maps a campaign key to the same
            // placeholder as any unknown key.
            var fila = new AbonadoSelectableViewModel(new Abonado { Id = 7 });
            Assert.Equal("-", map["Campana_3"](fila));

            // Selections are keyed first by abonado Id and then by campaign Id, ending in the
            // chosen text.
            var selecciones = new Dictionary<int, Dictionary<int, string>>
            {
                [7] = new() { [3] = "Talla M" }
            };
            // AddCampaignFuncs changes the map it receives. Abonado 7 now reads "Talla M" for
            // campaign 3, while campaign 9 and abonado 8 have no entry and print "-".
            ListPrintConfigViewModel.AddCampaignFuncs(map, cols, selecciones);
            Assert.Equal("Talla M", map["Campana_3"](fila));
            Assert.Equal("-", map["Campana_9"](fila));
            Assert.Equal("-", map["Campana_3"](new AbonadoSelectableViewModel(new Abonado { Id = 8 })));
        }

    }

    /// <summary>
    /// GetPageDimensions and CalculateItemsPerPage are private and WPF-free; the view model's
    /// constructor builds the WPF preview, so they are reached on an uninitialised instance with
    /// only the fields they read set.
    /// </summary>
    public class ListPrintPageTests
    {
        /// <summary>
        /// No constructor runs, so only the five fields set here carry values; the defaults are
        /// font 9 and margins of 40. Set looks each field up by its private name, so a renamed
        /// field makes GetField return null and the test fails.
        /// </summary>
        private static ListPrintConfigViewModel Vm(string papel, string orientacion,
            double fontTabla = 9, double margenSup = 40, double margenInf = 40)
        {
            var vm = (ListPrintConfigViewModel)RuntimeHelpers.GetUninitializedObject(typeof(ListPrintConfigViewModel));
            void Set(string field, object value) =>
                typeof(ListPrintConfigViewModel).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic)!
                    .SetValue(vm, value);
            Set("_tamañoPapel", papel);
            Set("_orientacion", orientacion);
            Set("_fontSizeTabla", fontTabla);
            Set("_margenSup", margenSup);
            Set("_margenInf", margenInf);
            return vm;
        }

        private static (double w, double h) Dimensions(ListPrintConfigViewModel vm)
        {
            // GetPageDimensions returns width and height through two out parameters, which
            // reflection writes back into this array after Invoke.
            var args = new object[] { 0.0, 0.0 };
            typeof(ListPrintConfigViewModel).GetMethod("GetPageDimensions", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(vm, args);
            return ((double)args[0], (double)args[1]);
        }

        /// <summary>
        /// The boxed int result of CalculateItemsPerPage is unboxed directly, so a change of return
        /// type would fail here.
        /// </summary>
        private static int ItemsPerPage(ListPrintConfigViewModel vm, double pageHeight) =>
            (int)typeof(ListPrintConfigViewModel).GetMethod("CalculateItemsPerPage", BindingFlags.Instance | BindingFlags.NonPublic)!
                .Invoke(vm, new object[] { pageHeight })!;

        [Theory]
        [InlineData("A4", "Horizontal", 1123, 794)]
        [InlineData("A4", "Vertical", 794, 1123)]
        [InlineData("A5", "Horizontal", 794, 559)]
        [InlineData("A5", "Vertical", 559, 794)]
        [InlineData("Carta", "Horizontal", 1056, 816)]
        [InlineData("Carta", "Vertical", 816, 1056)]
        public void PageDimensions_FollowPaperAndOrientation(string papel, string orientacion, double w, double h)
        {
            Assert.Equal((w, h), Dimensions(Vm(papel, orientacion)));
        }

        /// <summary>
        /// The page heights passed in are the heights the dimension table gives for each paper and
        /// orientation: 794 for A4 landscape, 1123 for A4 portrait and 559 for A5 landscape.
        /// </summary>
        [Fact]
        public void RowsPerPage_DefaultsGiveFortyOnA4Landscape_AndNeverFewerThanTen()
        {
            // (794 - 60 - 40 - 40) / (9 + 7) = 654 / 16 = 40
            Assert.Equal(40, ItemsPerPage(Vm("A4", "Horizontal"), 794));
            // Portrait: (1123 - 140) / 16 = 61
            Assert.Equal(61, ItemsPerPage(Vm("A4", "Vertical"), 1123));
            // A row is at least 12 high: (794 - 140) / 12 = 54 with a 4 pt font.
            Assert.Equal(54, ItemsPerPage(Vm("A4", "Horizontal", fontTabla: 4), 794));
            // Huge margins leave no room: the floor of 10 applies.
            Assert.Equal(10, ItemsPerPage(Vm("A5", "Horizontal", margenSup: 300, margenInf: 300), 559));
        }
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own directory named with a
    /// fresh GUID, and Dispose deletes it with everything inside.
    /// </summary>
    public class ListPrintConfigServiceTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "clubmanager_listprint_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The directory is not created here; the service, or the test itself, creates it when
        /// something is written.
        /// </summary>
        private string FilePath => Path.Combine(_dir, "listprint.json");

        public void Dispose()
        {
            if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
        }

        [Fact]
        public void EmptyStore_GivesDefaultsWithNoColumns()
        {
            var service = new ListPrintConfigService(FilePath);
            // Nothing has been saved, so the service returns a config for the requested section
            // filled with defaults.
            var config = service.LoadConfig(ListPrintSection.Peñas);

            Assert.NotNull(config);
            Assert.Equal(ListPrintSection.Peñas, config.Section);
            Assert.Empty(config.Columns);
            Assert.Equal("Horizontal", config.Orientacion);
            Assert.Equal("A4", config.TamañoPapel);
            Assert.Equal(9, config.FontSizeTabla);
            Assert.Equal(40, config.MargenIzquierdo);
            // Loading alone must not create the settings file.
            Assert.False(File.Exists(FilePath));
        }

        [Fact]
        public void SaveThenLoad_RoundTripsEachSectionSeparately()
        {
            var service = new ListPrintConfigService(FilePath);
            // The start time is set one second back so a LastModified taken in the same clock tick
            // still falls inside the checked range.
            var antes = DateTime.UtcNow.AddSeconds(-1);
            service.SaveConfig(new ListPrintSectionConfig
            {
                Section = ListPrintSection.Abonados,
                Orientacion = "Vertical",
                TamañoPapel = "A5",
                FontSizeTabla = 8,
                FontSizeEncabezado = 14,
                IncluirFiltrosEnCabecera = false,
                IncluirNombreClub = false,
                MargenIzquierdo = 20,
                MargenInferior = 30,
                Columns =
                {
                    new PrintColumnSaved { Key = "DNI", IsSelected = true, Order = 0 },
                    new PrintColumnSaved { Key = "NumeroSocio", IsSelected = false, Order = 1 },
                }
            });
            // A second section is saved into the same file to show that saving one section does
            // not overwrite the other.
            service.SaveConfig(new ListPrintSectionConfig
            {
                Section = ListPrintSection.Gestores,
                Columns = { new PrintColumnSaved { Key = "Nombre", IsSelected = true, Order = 0 } }
            });

            // A new instance reads what the first one wrote.
            var loaded = new ListPrintConfigService(FilePath).LoadConfig(ListPrintSection.Abonados);
            Assert.Equal(ListPrintSection.Abonados, loaded.Section);
            Assert.Equal("Vertical", loaded.Orientacion);
            Assert.Equal("A5", loaded.TamañoPapel);
            Assert.Equal(8, loaded.FontSizeTabla);
            Assert.Equal(14, loaded.FontSizeEncabezado);
            Assert.False(loaded.IncluirFiltrosEnCabecera);
            // IncluirTotalEnPie was never set on save, so its default true comes back.
            Assert.True(loaded.IncluirTotalEnPie);
            Assert.False(loaded.IncluirNombreClub);
            Assert.Equal(20, loaded.MargenIzquierdo);
            Assert.Equal(30, loaded.MargenInferior);
            // Columns come back in saved order, keeping each key, selection flag and Order.
            Assert.Equal(new[] { ("DNI", true, 0), ("NumeroSocio", false, 1) },
                loaded.Columns.Select(c => (c.Key, c.IsSelected, c.Order)));
            Assert.True(loaded.LastModified >= antes);
            Assert.True(loaded.LastModified <= DateTime.UtcNow);

            var gestores = new ListPrintConfigService(FilePath).LoadConfig(ListPrintSection.Gestores);
            Assert.Equal("Nombre", Assert.Single(gestores.Columns).Key);
            // A section that was never saved gives empty columns even though the file exists.
            Assert.Empty(new ListPrintConfigService(FilePath).LoadConfig(ListPrintSection.Escuelas).Columns);

            // One entry per section, keyed by the section's name.
            var store = JsonSerializer.Deserialize<ListPrintConfigStore>(File.ReadAllText(FilePath))!;
            Assert.Equal(new[] { "Abonados", "Gestores" }, store.Sections.Keys.OrderBy(k => k));
        }

        [Fact]
        public void SavingASectionAgain_ReplacesItsEntry()
        {
            var service = new ListPrintConfigService(FilePath);
            service.SaveConfig(new ListPrintSectionConfig { Section = ListPrintSection.Escuelas, TamañoPapel = "A5" });
            // The second save for Escuelas must replace the first, leaving one stored entry with
            // "Carta".
            service.SaveConfig(new ListPrintSectionConfig { Section = ListPrintSection.Escuelas, TamañoPapel = "Carta" });

            Assert.Equal("Carta", service.LoadConfig(ListPrintSection.Escuelas).TamañoPapel);
            var store = JsonSerializer.Deserialize<ListPrintConfigStore>(File.ReadAllText(FilePath))!;
            Assert.Single(store.Sections);
        }

        [Fact]
        public void UnreadableFile_GivesDefaults()
        {
            Directory.CreateDirectory(_dir);
            // Malformed JSON must not throw; the service falls back to defaults for the requested
            // section.
            File.WriteAllText(FilePath, "{ esto no es json");
            var config = new ListPrintConfigService(FilePath).LoadConfig(ListPrintSection.TiposAbono);
            Assert.Empty(config.Columns);
            Assert.Equal(ListPrintSection.TiposAbono, config.Section);
        }
    }
}
