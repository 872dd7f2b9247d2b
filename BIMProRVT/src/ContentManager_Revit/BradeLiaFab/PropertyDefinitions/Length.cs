/*
 * Returns a length. Fabrication parts read their fabrication length and other elements their curve
 * length, each as a double or null. When that yields nothing, the element's parameter named
 * "Length" is read with AsDouble, and an element lacking that parameter gives null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Length : BradeLiaFab_PropertyDefinition<System.Nullable<System.Double>>
    {
        public const System.String Type = "BradeLiaFabProperty_Length";
        public Length() : base(new PropertyKey("BradeLiaFabProperty_Length", "Length", new List<string>()))
        {
        }

        public override System.Nullable<System.Double> ReadPropertyValue(Element source, Element prop)
        {
            var res = (source is FabricationPart)?
                BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.FabricationLength.GetProperty(source)?.Value as double?:
                BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.CurveElementLength.GetProperty(source)?.Value as double?;
            // This name-based fallback applies to fabrication parts as well as to other elements.
            if(!res.HasValue)
            {
                return source.LookupParameter("Length")?.AsDouble();
            }
            return res;
        }
    }
}
