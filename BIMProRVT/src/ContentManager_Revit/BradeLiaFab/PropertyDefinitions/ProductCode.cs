/*
 * Returns the display text of the fabrication product code with no check that the element is a
 * fabrication part. Any element is passed straight to the lookup, and a missing value gives null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class ProductCode : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_ProductCode";
        public ProductCode() : base(new PropertyKey("BradeLiaFabProperty_ProductCode", "ProductCode", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            return BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.ProductCode.GetProperty(source)?.DisplayValue;
        }
    }
}
