/*
 * Exposes whether a filter is applied and a call that clears it.
 */
namespace CydeVio.UserControls
{
    public interface IFilterButton
    {
        bool IsFilterApplied { get; set; }
        void ClearFilter();
    }
}
