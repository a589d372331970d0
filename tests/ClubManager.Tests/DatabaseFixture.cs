using ClubManager.Data;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Npgsql;

namespace ClubManager.Tests
{
    /// <summary>
    /// One PostgreSQL database for the run: created empty, migrated by the program's own migrations
    /// and dropped at the end. The server comes from CLUBMANAGER_TEST_DB.
    /// </summary>
    public sealed class DatabaseFixture : IDisposable
    {
        public string ConnectionString { get; }

        public DatabaseFixture()
        {
            var server = Environment.GetEnvironmentVariable("CLUBMANAGER_TEST_DB")
                         ?? "Host=127.0.0.1;Port=5432;Username=postgres;Password=postgres";
            ConnectionString = new NpgsqlConnectionStringBuilder(server)
            {
                Database = "clubmanager_test_" + Guid.NewGuid().ToString("N")[..12]
            }.ConnectionString;
            using var ctx = CreateContext();
            ctx.Database.Migrate();
        }

        public DbContextOptions<ClubDbContext> Options =>
            new DbContextOptionsBuilder<ClubDbContext>().UseNpgsql(ConnectionString)
                .ReplaceService<IModelCustomizer, ModeloSinWpf>().Options;

        public ClubDbContext CreateContext() => new(Options);

        public void Dispose()
        {
            using var ctx = CreateContext();
            ctx.Database.EnsureDeleted();
        }
    }

    /// <summary>
    /// Builds ClubDbContext's model as its OnModelCreating does (every configuration of the
    /// assembly, then SeedData), but reads the assembly type by type: EF's own scan reads every
    /// constructor, and those that name WPF types fail here, where WPF is not installed.
    /// MigrationTests checks that the result equals the migrations' model.
    /// </summary>
    internal sealed class ModeloSinWpf : RelationalModelCustomizer
    {
        public ModeloSinWpf(ModelCustomizerDependencies dependencies) : base(dependencies) { }

        public override void Customize(ModelBuilder modelBuilder, DbContext context)
        {
            Type[] tipos;
            try { tipos = typeof(ClubDbContext).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException ex) { tipos = ex.Types.OfType<Type>().ToArray(); }
            var aplicar = typeof(ModelBuilder).GetMethods().Single(m => m.Name == nameof(ModelBuilder.ApplyConfiguration)
                && m.GetParameters()[0].ParameterType.GetGenericTypeDefinition() == typeof(IEntityTypeConfiguration<>));
            foreach (var tipo in tipos.Where(t => !t.IsAbstract).OrderBy(t => t.FullName))
                foreach (var i in tipo.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEntityTypeConfiguration<>)))
                    aplicar.MakeGenericMethod(i.GenericTypeArguments[0]).Invoke(modelBuilder, new[] { Activator.CreateInstance(tipo) });
            typeof(ClubDbContext).GetMethod("SeedData", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(context, new object[] { modelBuilder });
        }
    }

    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
