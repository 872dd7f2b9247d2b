/*
 * Returns note text. The element's own m_notes property is read first; when that is null or empty,
 * the built-in comments property is used instead. Null from both lookups gives null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Notes : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_Notes";
        public Notes() : base(new PropertyKey("BradeLiaFabProperty_Notes", "Notes", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            var res = BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_notes.GetProperty(source)?.DisplayValue;
            if(String.IsNullOrEmpty(res))
            {
                // Whitespace-only notes count as present, since only null or empty triggers this
                // fallback.
                res = BradeLia.Revit.PropertyData.PropDefs.BuiltInRevit.Comments.GetProperty(source)?.DisplayValue;
            }

            return res;
        }
    }
}
