/*
 * Gives an object a way to report the string key of its parent.
 */
namespace BradeLia.ChangeTracking
{
    public interface IHasParentKey
    {
        string GetParentKey();
    }
}
