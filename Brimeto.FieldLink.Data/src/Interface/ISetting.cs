/*
 * Declares a contract with readable and writable horizontal and vertical tolerance values.
 */
namespace Brimeto.FieldLink.Data.Interface
{
    public interface  ISetting
    {
         double HorizontalTolerance { get; set; }

         double VerticalTolerance { get; set; }
    }
}
