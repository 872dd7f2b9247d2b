/*
 * Returns a tag number chosen from two custom properties. When m_joint holds the integer 1,
 * m_joint_tag_number is used; otherwise m_tag_number is used.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class TagNumber : BradeLiaFab_PropertyDefinition<System.String>
    {
        public const System.String Type = "BradeLiaFabProperty_TagNumber";
        public TagNumber() : base(new PropertyKey("BradeLiaFabProperty_TagNumber", "TagNumber", new List<string>()))
        {
        }

        public override string ReadPropertyValue(Element source, Element prop)
        {
            // A missing m_joint, or a value that is not an int, compares as not equal to 1, so
            // such elements take the ordinary tag number.
            if ((BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_joint.GetProperty(source)?.Value as int?) == 1)
            {
                return BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_joint_tag_number.GetProperty(source)?.DisplayValue;
            }
            return BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_tag_number.GetProperty(source)?.DisplayValue;
        }
    }
}
