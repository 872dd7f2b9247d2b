/*
 * Returns the insulation specification of a fabrication part as the text form of its raw value,
 * not as the configuration name that Insulation looks up. Any other element gets an empty string
 * rather than null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class InsulationSpecification : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_InsulationSpecification";
        public InsulationSpecification() : base(new PropertyKey("BradeLiaFabProperty_InsulationSpecification", "InsulationSpecification", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            //Handle Fabrication Parts
            if (source is FabricationPart frt)
            {
                return frt.InsulationSpecification.ToString();
            }
            return System.String.Empty;
        }
    }
}
