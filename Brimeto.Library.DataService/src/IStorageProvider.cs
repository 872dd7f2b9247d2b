using Microsoft.EntityFrameworkCore;

namespace Brimeto.Library.DataService
{
    /// <summary>
    /// One storage file: its path and the context options that open it.
    /// </summary>
    public interface IStorageProvider
    {
        string Path { get; }

        DbContextOptions GetContextOptions();
    }
}
