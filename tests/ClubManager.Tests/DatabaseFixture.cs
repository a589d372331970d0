using ClubManager.Data;
using Microsoft.EntityFrameworkCore;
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

        public ClubDbContext CreateContext() =>
            new(new DbContextOptionsBuilder<ClubDbContext>().UseNpgsql(ConnectionString).Options);

        public void Dispose()
        {
            using var ctx = CreateContext();
            ctx.Database.EnsureDeleted();
        }
    }

    [CollectionDefinition("db")]
    public class DatabaseCollection : ICollectionFixture<DatabaseFixture> { }
}
