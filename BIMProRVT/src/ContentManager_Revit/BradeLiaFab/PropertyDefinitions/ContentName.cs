/*
 * Reports the family name of an element's type, or the element's own family name when it is itself
 * a type.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class ContentName : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_ContentName";
        public ContentName() : base(new PropertyKey("BradeLiaFabProperty_ContentName", "ContentName", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            // Non-type elements are resolved through their type id. A failed lookup, or a result
            // that is not a type, leaves type null and the method returns null.
            var type = source as ElementType ?? source.Document.GetElement(source.GetTypeId()) as ElementType;
            return type != null ? type.FamilyName : null;
        }
    }
}
