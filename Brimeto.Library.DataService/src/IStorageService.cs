namespace Brimeto.Library.DataService
{
    /// <summary>
    /// Resolves a file path to the storage provider of that file.
    /// </summary>
    public interface IStorageService
    {
        IStorageProvider GetStorageProvider(string path);
    }
}
