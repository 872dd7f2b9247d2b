/*
 * Returns the element's UniqueId display text as read through the element property definitions,
 * without the rewriting that GloballyUniqueId applies. A null lookup gives null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class UniqueId : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_UniqueId";
        public UniqueId() : base(new PropertyKey("BradeLiaFabProperty_UniqueId", "UniqueId", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            return BradeLia.Revit.PropertyData.PropDefs.Class.Element.UniqueId.GetProperty(source)?.DisplayValue;
        }
    }
}
