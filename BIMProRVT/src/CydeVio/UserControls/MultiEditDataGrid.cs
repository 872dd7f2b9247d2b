using System.Windows.Controls;

namespace CydeVio.UserControls
{
    /// <summary>
    /// Data grid whose views copy an edit to every selected row. The views wire its mouse, key and
    /// edit events to the MultiEdit_DataGridExtensions helpers themselves, so each view decides
    /// which columns take part.
    /// </summary>
    public class MultiEditDataGrid : DataGrid
    {
    }
}
