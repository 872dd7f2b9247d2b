/*
 * Treats an element as a joint when its form type is either a joint or a coupling. Couplings
 * therefore count here, although IsBOM tests only IsJoint and IsIgnorable, not IsCoupling.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class IsJoint : BradeLiaFab_PropertyDefinition<System.Boolean>
    {
        public const System.String Type = "BradeLiaFabProperty_IsJoint";
        public IsJoint() : base(new PropertyKey("BradeLiaFabProperty_IsJoint", "IsJoint", new List<string>()))
        {
        }

        public override bool ReadPropertyValue(Element source, Element prop)
        {
            var formType = source.GetFormType();
            return (Elements.FormTypes.IsJoint(formType) || Elements.FormTypes.IsCoupling(formType));
        }
    }
}
