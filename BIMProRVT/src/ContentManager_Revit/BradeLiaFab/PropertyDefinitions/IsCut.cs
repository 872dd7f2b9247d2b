/*
 * Decides whether an element counts as cut. Anything whose MEP type resolves to duct is never cut;
 * otherwise only straight form types are. The MEP type comes from the shared default MEPType
 * definition, called with the same source and prop.
 */
using System;
using System.Collections.Generic;
using BradeLia.Common.Enumerations;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class IsCut : BradeLiaFab_PropertyDefinition<System.Boolean>
    {
        public const System.String Type = "BradeLiaFabProperty_IsCut";
        public IsCut() : base(new PropertyKey("BradeLiaFabProperty_IsCut", "IsCut", new List<string>()))
        {
        }

        public override bool ReadPropertyValue(Element source, Element prop)
        {
            var mepType = PropDefs.BradeLiaFabDefaults.MEPType.ReadPropertyValue(source, prop);
            if (mepType == MepType.Duct) return false;
            var formType = source.GetFormType();
            return Elements.FormTypes.IsStraight(formType);
        }
    }
}
