/*
 * Classifies an element into a MepType from its Revit category, with a fallback check on its form
 * type. Cable tray, conduit, duct and pipe categories map directly. Anything else, including a
 * null category, starts as None and becomes Hanger only when the element's form type says so.
 */
using Autodesk.Revit.DB;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class MEPType : BradeLiaFab_PropertyDefinition<MepType>
    {
        public const string Type = "BradeLiaFabProperty_MEPType";

        #region Constructors

        public MEPType() : base
        (
            new PropertyKey
            (
                type: Type,
                name: "MEPType",
                data: new List<string>()
            )
        )
        { }

        #endregion

        #region Methods

        public override MepType ReadPropertyValue(Element source, Element prop)
        {
            // None is both the default result and the sign, checked below, that no category
            // matched.
            MepType rtnValue = MepType.None;

            // A null category falls through to None, like any unlisted category.
            switch ((BuiltInCategory)(source.Category?.Id.GetValue_Integer() ?? (int)BuiltInCategory.INVALID))
            {
                case BuiltInCategory.OST_CableTray:
                case BuiltInCategory.OST_CableTrayFitting:
                    rtnValue = MepType.CableTray;
                    break;

                case BuiltInCategory.OST_Conduit:
                case BuiltInCategory.OST_ConduitFitting:
                    rtnValue = MepType.Conduit;
                    break;

                case BuiltInCategory.OST_DuctCurves:
                case BuiltInCategory.OST_DuctFitting:
                case BuiltInCategory.OST_FlexDuctCurves:
                    rtnValue = MepType.Duct;
                    break;

                // Fabrication hangers map to Pipe by category, so they never reach the Hanger
                // check below.
                case BuiltInCategory.OST_FabricationHangers:
                case BuiltInCategory.OST_PipeCurves:
                case BuiltInCategory.OST_PipeFitting:
                case BuiltInCategory.OST_FlexPipeCurves:
                    rtnValue = MepType.Pipe;
                    break;
            }

            // The form type lookup runs only for unmatched categories. A conduit fitting returns
            // Conduit without it, while an element in an unlisted category whose form type is a
            // hanger returns Hanger.
            if (rtnValue == MepType.None && source.GetFormType(source.GetRevitElementType()).IsHanger())
                rtnValue = MepType.Hanger;

            return rtnValue;
        }

        #endregion
    }
}
