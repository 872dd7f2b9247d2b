/*
 * Property definition exposing whether a fabrication part is bought out, as a nullable int.
 */
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class BoughtOut : BradeLiaFab_PropertyDefinition<int?>
    {
        public const string Type = "BradeLiaFabProperty_BoughtOut";

        #region Constructors

        public BoughtOut() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "BoughtOut",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override int? ReadPropertyValue(Element source, Element prop)
        {
            // Reads the FabricationPart IsBoughtOut property of the source element. The as cast
            // gives null when that property is missing or its value is not a boxed int, so callers
            // must handle null as well as the flag itself.
            return PropDefs.Class.FabricationPart.IsBoughtOut.GetProperty(source)?.Value as int?;
        }

        #endregion
    }
}
