/*
 * Exposes a WPF BindingBase for a data grid column, with no setter.
 */
using System.Windows.Data;


namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    public interface IDataGridColumnBindable
    {
        BindingBase ColumnBinding { get; }
    }
}
