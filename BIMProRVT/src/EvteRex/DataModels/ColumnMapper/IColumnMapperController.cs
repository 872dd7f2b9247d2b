/*
 * Saves a column mapper view model and loads stored values back into a supplied instance, both
 * returning nothing.
 */
using EvteRex.DataModels.Colors;

namespace EvteRex.DataModels.ColumnMapper
{
    internal interface IColumnMapperController
    {
        void SaveToExtensibleStorage(ColumnMapperViewModel viewModel);
        void LoadFromExtensibleStorage(ColumnMapperViewModel viewModel);
    }
}
