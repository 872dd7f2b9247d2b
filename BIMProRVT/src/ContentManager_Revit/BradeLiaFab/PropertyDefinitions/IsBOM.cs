/*
 * Marks an element as a bill-of-materials item when its form type is neither a joint nor an
 * ignorable form. Both checks run on the same form type taken from the element.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class IsBOM : BradeLiaFab_PropertyDefinition<System.Boolean>
    {
        public const System.String Type = "BradeLiaFabProperty_IsBOM";
        public IsBOM() : base(new PropertyKey("BradeLiaFabProperty_IsBOM", "IsBOM", new List<string>()))
        {
        }

        public override bool ReadPropertyValue(Element source, Element prop)
        {
            var formType = source.GetFormType();
            return !Elements.FormTypes.IsJoint(formType) &&
                   !Elements.FormTypes.IsIgnorable(formType);
        }
    }
}
