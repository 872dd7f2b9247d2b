using System.Composition;
using Brimeto.Library.DataService;

namespace Brimeto.Library.DataStorage.Sqlite
{
    /// <summary>
    /// Storage for files that are SQLite databases.
    /// </summary>
    [Export(typeof(IStorageService))]
    internal class SqliteStorageService : IStorageService
    {
        public IStorageProvider GetStorageProvider(string path)
        {
            return new SqliteStorageProvider(path);
        }
    }
}
