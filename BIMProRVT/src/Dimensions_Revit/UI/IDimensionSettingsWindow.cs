/*
 * Gives callers the dimension data model behind a settings window.
 */
using System.Windows.Controls;

namespace Dimensions_Revit.UI
{
    public interface IDimensionSettingsWindow
    {
        #region Properties
        IDimensionDataModel DimensionDataModel { get; }
        #endregion
    }
}
