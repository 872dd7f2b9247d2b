/*
 * Finds a wall or sheet thickness for an element as a nullable number. Fabrication parts use their
 * material thickness. Other elements are dispatched on their built-in category: ducts and cable
 * trays read a thickness parameter directly, while pipes and conduit derive it from their
 * diameters. Any other category, or missing data, leaves the result null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Gauge : BradeLiaFab_PropertyDefinition<System.Nullable<System.Double>>
    {
        public const System.String Type = "BradeLiaFabProperty_Gauge";
        public Gauge() : base(new PropertyKey("BradeLiaFabProperty_Gauge", "Gauge", new List<string>()))
        {
        }

        public override System.Nullable<System.Double> ReadPropertyValue(Element source, Element prop)
        {
            System.Double? res = null;
            if (source is FabricationPart frt)
            {
                res = BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.MaterialThickness.GetProperty(source)?.Value as double?;
            }
            else
            {
                //Retrieve element parameter
                switch ((BuiltInCategory?)(source.Category?.Id.GetValue_Integer()))
                {
                    // A missing category makes the nullable cast null, which matches no case and
                    // lands in default, so the result stays null.
                    case BuiltInCategory.OST_DuctCurves:
                        res = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.SheetMetalThickness.GetProperty(source)?.Value as double?;
                        break;
                    case BuiltInCategory.OST_PipeCurves:
                        var iDiam = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.InsideDiameter_Pipe.GetProperty(source)?.Value as double?;
                        var oDiam = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.OutsideDiameter_Pipe.GetProperty(source)?.Value as double?;
                        if(iDiam!=null && iDiam.HasValue &&
                            oDiam!=null && oDiam.HasValue)
                        {
                            // Wall thickness is half the difference between the outside and inside
                            // diameters. For example, outside 0.5 and inside 0.4 give 0.5 × 0.1 =
                            // 0.05. Both diameters must be present, otherwise the result stays
                            // null.
                            res = 0.5 *(oDiam.Value - iDiam.Value);
                        }
                        break;
                    case BuiltInCategory.OST_Conduit:
                        var iDiamC = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.InsideDiameter_Conduit.GetProperty(source)?.Value as double?;
                        var oDiamC = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.OutsideDiameter_Conduit.GetProperty(source)?.Value as double?;
                        if (iDiamC != null && iDiamC.HasValue &&
                            oDiamC != null && oDiamC.HasValue)
                        {
                            // Uses the same half-difference rule as pipes, read from the conduit
                            // diameter parameters.
                            res = 0.5 * (oDiamC.Value - iDiamC.Value);
                        }
                        break;
                    case BuiltInCategory.OST_CableTray:
                        // Cable trays report a thickness parameter directly, so no derivation is
                        // needed.
                        res = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.CableTrayThickness.GetProperty(source)?.Value as double?;
                        break;
                    default:
                        break;
                }
            }
            return res;
        }
    }
}
