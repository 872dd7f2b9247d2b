/*
 * Returns the full path of the element's document as Revit gives it, with no trimming or
 * formatting. The key is set in the constructor from the Type constant and an empty data list.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Reports the full path of the element's document as Revit gives it.
    /// </summary>
    public class BIMFilePath : BradeLiaFab_PropertyDefinition<string>
    {
        public const string Type = "BradeLiaFabProperty_BIMFilePath";

        #region Constructors

        public BIMFilePath() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "BIMFilePath",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // Returned as is, so C:\Jobs\Plant.rvt stays whole, whereas BIMFileName cuts it down
            // to Plant.rvt.
            return source.Document.PathName;
        }

        #endregion
    }
}
