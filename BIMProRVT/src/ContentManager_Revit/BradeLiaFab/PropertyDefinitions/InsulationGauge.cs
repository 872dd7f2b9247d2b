/*
 * Returns insulation thickness. Fabrication parts read their fabrication insulation thickness, and
 * all other elements read the built-in insulation thickness property. Both paths cast the raw
 * value with as double?, so a missing property or a non-double value gives null instead of an
 * exception.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class InsulationGauge : BradeLiaFab_PropertyDefinition<System.Nullable<System.Double>>
    {
        public const System.String Type = "BradeLiaFabProperty_InsulationGauge";
        public InsulationGauge() : base(new PropertyKey("BradeLiaFabProperty_InsulationGauge", "InsulationGauge", new List<string>()))
        {
        }

        public override double? ReadPropertyValue(Element source, Element prop)
        {
            if (source is FabricationPart frt)
            {
                return BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.InsulationThickness.GetProperty(source)?.Value as double?;
            }
            return BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.InsulationThickness.GetProperty(source)?.Value as double?;
        }
    }
}
