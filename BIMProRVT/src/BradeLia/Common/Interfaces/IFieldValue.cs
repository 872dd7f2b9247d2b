/*
 * Pairs a field definition with its value, which is held as object.
 */
namespace BradeLia.Common.Interfaces
{
    public interface IFieldValue
    {
        IFieldDefinition FieldDefinition { get; set; }
        object Value {get; set;}
    }
}
