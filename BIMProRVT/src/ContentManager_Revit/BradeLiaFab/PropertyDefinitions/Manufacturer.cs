/*
 * Returns manufacturer display text. Fabrication parts use their original equipment manufacturer
 * product field, and other elements use the built-in manufacturer property. The result is null
 * when the lookup yields nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Manufacturer : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_Manufacturer";
        public Manufacturer() : base(new PropertyKey("BradeLiaFabProperty_Manufacturer", "Manufacturer", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            if (source is FabricationPart frt)
            {
                // There is no fallback between the two sources: a fabrication part without this
                // value returns null even if a built-in manufacturer is set.
                return BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.ProductOriginalEquipmentManufacture.GetProperty(source)?.DisplayValue;
            }
            return BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.Manufacturer.GetProperty(source)?.DisplayValue;
        }
    }
}
