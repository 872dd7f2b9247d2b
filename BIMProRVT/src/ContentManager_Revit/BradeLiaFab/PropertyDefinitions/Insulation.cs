/*
 * Returns an insulation name. For fabrication parts, the part's insulation specification is looked
 * up by name in the document's fabrication configuration. Other elements use the display text of
 * the built-in insulation type property, which is null when that lookup yields nothing.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Insulation : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_Insulation";
        public Insulation() : base(new PropertyKey("BradeLiaFabProperty_Insulation", "Insulation", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            //Handle Fabrication Parts
            if (source is FabricationPart frt)
            {
                var config = FabricationConfiguration.GetFabricationConfiguration(source.Document);
                return config.GetInsulationSpecificationName(frt.InsulationSpecification);
            }
            return BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.InsulationType.GetProperty(source)?.DisplayValue;
        }
    }
}
