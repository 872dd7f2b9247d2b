/*
 * Exposes a string key both as a property and through a method.
 */
namespace BradeLia.ChangeTracking
{
    public interface IHasKey
    {
        string Key { get; }
        string GetKey();
    }
}
