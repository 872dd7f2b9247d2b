/*
 * Returns the display text of the fabrication part GUID property for any element passed in, with
 * no check that it is a fabrication part. The result is null whenever that lookup yields nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class PartGuid : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_PartGuid";
        public PartGuid() : base(new PropertyKey("BradeLiaFabProperty_PartGuid", "PartGuid", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            return BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.PartGuid.GetProperty(source)?.DisplayValue;
        }
    }
}
