/*
 * Exposes a grid column's header text and a settable visibility flag.
 */
namespace CydeVio
{
   public interface IManagedDataGridColumn
   {
        string Header { get; set; }
        bool IsVisible { get; set; }
    }
}
