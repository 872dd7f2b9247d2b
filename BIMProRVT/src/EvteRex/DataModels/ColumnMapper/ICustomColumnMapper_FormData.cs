/*
 * Holds four string-keyed dictionaries, one for each pairing of parameter kind (BIM or fab column)
 * with target (items or drawings).
 */
using System.Collections.Generic;

namespace EvteRex.DataModels.ColumnMapper
{
    internal interface ICustomColumnMapper_FormData
    {
        Dictionary<string, BIMColumnParameter> BIMParameters_Items { get; set; }
        Dictionary<string, BIMColumnParameter> BIMParameters_Drawings { get; set; }

        Dictionary<string, FabColumnParameter> FabColumns_Items { get; set; }
        Dictionary<string, FabColumnParameter> FabColumns_Drawings { get; set; }
    }
}
