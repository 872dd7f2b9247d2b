/*
 * Builds a text description. Fabrication parts use their long product description and fall back to
 * the type's family name. Other elements get "FamilyName: TypeName" from their type, or an empty
 * string when no type resolves.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Description : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_Description";
        public Description() : base(new PropertyKey("BradeLiaFabProperty_Description", "Description", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            var res = System.String.Empty;
            var type = source as ElementType ?? source.Document.GetElement(source.GetTypeId()) as ElementType;
            if (source is FabricationPart frt)
            {
                res = BradeLia.Revit.PropertyData.PropDefs.Class.FabricationPart.ProductLongDescription.GetProperty(source)?.DisplayValue;
                // A null or empty description falls through to the family name. A missing type
                // gives an empty string, so fabrication parts never return null.
                if (System.String.IsNullOrEmpty(res))
                {
                    res = type?.FamilyName ?? System.String.Empty;
                }
                return res;
            }
            // For example, family "Elbow" with type "Standard" gives "Elbow: Standard".
            res = type == null ? res : type.FamilyName + ": " + type.Name;
            
            return res;
        }
    }
}
