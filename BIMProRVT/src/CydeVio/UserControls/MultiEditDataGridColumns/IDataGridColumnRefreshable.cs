/*
 * Declares a single parameterless call that refreshes a data grid column.
 */
namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    public interface IDataGridColumnRefreshable
    {
        void RefreshColumn();
    }
}
