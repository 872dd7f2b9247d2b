/*
 * Holds the mapping rule view models for the item and drawing contexts, together with the form
 * data and controller passed in at construction. The constructor only stores the two dependencies,
 * and both mapping collections stay null until something assigns them.
 */
using BradeLia.ViewModels;
using System.Collections.ObjectModel;

namespace EvteRex.DataModels.ColumnMapper
{
    public class ColumnMapperViewModel: IViewModel
    {
        #region Properties
        public ObservableCollection<CustomColumnMapRule_ViewModel> ColumnMappings_Item { get; set; }
        public ObservableCollection<CustomColumnMapRule_ViewModel> ColumnMappings_Drawing { get; set; }
        #endregion

        #region Dependencies
        internal IColumnMapperController Controller { get; set; }
        internal ICustomColumnMapper_FormData FormData { get; set; }
        #endregion

        #region Constructor
        internal ColumnMapperViewModel(ICustomColumnMapper_FormData formData, IColumnMapperController controller)
        {
            FormData = formData;
            Controller = controller;
        }
        #endregion
    }
}
