/*
 * Returns the display text of the m_spool_color property rather than its raw value, so the string
 * takes whatever form that property displays. A null property lookup yields null.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class DrawingColorArgb : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_DrawingColorArgb";
        public DrawingColorArgb() : base(new PropertyKey("BradeLiaFabProperty_DrawingColorArgb", "DrawingColorArgb", new List<string>()))
        {
        }

        public override String ReadPropertyValue(Element source, Element prop)
        {
            return BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_spool_color.GetProperty(source)?.DisplayValue;
        }
    }
}
