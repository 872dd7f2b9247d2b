/*
 * Lookup that returns a T for an identifier passed as any object.
 */
namespace Creation
{
    public interface IObjectPoolPublicGetter<T>
    {
        T Get(object uniqueId);
    }
}
