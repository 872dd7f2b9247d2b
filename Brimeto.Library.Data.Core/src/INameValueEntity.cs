/*
 * Extends the entity contract with a settable pair of name and value strings.
 */
namespace Brimeto.Library.Data.Core
{
    public interface INameValueEntity : IDataEntity
    {
        string Name { get; set; }
        string Value { get; set; }
    }
}
