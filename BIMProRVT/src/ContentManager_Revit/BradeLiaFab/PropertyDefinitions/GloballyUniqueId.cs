using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    /// <summary>
    /// Derives a GUID-shaped string from the element's UniqueId, which must have at least 37
    /// characters.
    /// </summary>
    public class GloballyUniqueId : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_GloballyUniqueId";
        public GloballyUniqueId() : base(new PropertyKey("BradeLiaFabProperty_GloballyUniqueId", "GloballyUniqueId", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            //Retrieve Element UniqueId
            var UniqueId = BradeLia.Revit.PropertyData.PropDefs.Class.Element.UniqueId.GetProperty(source)?.DisplayValue;
            //Convert the last part of the Unique Id string to a number
            var elementId = int.Parse(UniqueId.Substring(37), System.Globalization.NumberStyles.AllowHexSpecifier);
            // Characters 28 to 35 are XORed with it, e.g. 0000000a ^ 00000003 gives 00000009.
            var guidLastPart = int.Parse(UniqueId.Substring(28, 8), System.Globalization.NumberStyles.AllowHexSpecifier) ^ elementId;
            //Return the GUID part of the Unique Id with its last 8 hex digits combined with the element id
            return UniqueId.Substring(0, 28) + string.Format("{0:x8}", guidLastPart);
        }
    }
}
