/*
 * Marks an object with a settable flag for whether it is being edited.
 */
namespace BradeLia.Common.Interfaces
{
  public interface IEditable
    {
        bool IsBeingEdited { get; set; }
    }
}
