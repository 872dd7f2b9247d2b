/*
 * Two settings contracts that hold dimension rules: one as a plain List, the _4_4_2_2 one as an
 * ObservableCollection that raises change notifications.
 */
using System.Collections.Generic;

namespace Dimensions
{
    public interface IDimesnionSettings
    {
        #region Properties

        List<IDimensionRule> DimensionRules { get; set; }

        #endregion
    }

    public interface IDimesnionSettings_4_4_2_2
    {
         #region Properties

        System.Collections.ObjectModel.ObservableCollection<IDimensionRule_4_4_2_2> DimensionRules { get; set; }

        #endregion 
    }
}
