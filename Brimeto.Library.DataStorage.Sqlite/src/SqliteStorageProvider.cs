using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Brimeto.Library.DataService;

namespace Brimeto.Library.DataStorage.Sqlite
{
    /// <summary>
    /// Gives EF Core options for one SQLite file. SQLite creates the file on first open.
    /// </summary>
    internal class SqliteStorageProvider : IStorageProvider
    {
        public SqliteStorageProvider(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public DbContextOptions GetContextOptions()
        {
            // Without pooling the file is let go once its context is closed, so the user can move
            // or delete it.
            var connectionString = new SqliteConnectionStringBuilder { DataSource = Path, Pooling = false }.ToString();
            return new DbContextOptionsBuilder().UseSqlite(connectionString).Options;
        }
    }
}
