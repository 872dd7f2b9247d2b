/*
 * Generic view model contract exposing a read-only Model of type TModel.
 */
namespace BradeLia.ViewModels
{
    public interface ViewModel<TModel>
    {
        TModel Model { get; }
    }
}
