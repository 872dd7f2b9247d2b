/*
 * Returns the display text of the element's m_status property, or null when that lookup yields
 * nothing. No fallback applies.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class Status : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_Status";
        public Status() : base(new PropertyKey("BradeLiaFabProperty_Status", "Status", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            return BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_status.GetProperty(source)?.DisplayValue;
        }
    }
}
