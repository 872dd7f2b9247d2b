/*
 * Gives an insulation area only for fabrication parts, read as a raw value and cast to double.
 * Every other element yields null, as does any fabrication part whose value is missing or not a
 * double.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class InsulationArea : BradeLiaFab_PropertyDefinition<System.Nullable<System.Double>>
    {
        public const System.String Type = "BradeLiaFabProperty_InsulationArea";
        public InsulationArea() : base(new PropertyKey("BradeLiaFabProperty_InsulationArea", "InsulationArea", new List<string>()))
        {
        }

        public override System.Nullable<System.Double> ReadPropertyValue(Element source, Element prop)
        {
            if (source is FabricationPart frt)
            {
                // The as double? cast turns a non-numeric stored value into null rather than
                // throwing.
                return BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.InsulationArea.GetProperty(source)?.Value as double?;
            }
            return default(double?);

        }
    }
}
