/*
 * A generic clone that returns T, unlike System.ICloneable's object; the class constraint limits T
 * to reference types.
 */
namespace BradeLia.UI.Extensions
{
    public interface ICloneable<T> where T : class
    {
        T Clone();
    }
}
