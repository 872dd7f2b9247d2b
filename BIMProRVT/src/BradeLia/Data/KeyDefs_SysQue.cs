/*
 * Declares GUID-only shared-parameter keys, each converted from a GUID string alone, with no name
 * text.
 */
using Autodesk.Revit.DB;
using BradeLia.UI;

namespace BradeLia.Data
{

    internal static partial class KeyDefs
    {

        #region "SysQue"

        /// <summary>
        /// Its three public static properties are all typed KeyDefinition_SharedParam_SysQue, so
        /// Groupings.SysQueSharedParamGuids collects every one of them.
        /// </summary>
        internal static class SysQue
        {
            /// <summary>
            /// Unlike the HangerWorks keys, these carry no name, so only the GUID identifies them.
            /// </summary>
            public static KeyDefinition_SharedParam_SysQue SysManufacturerName { get; } = (KeyDefinition_SharedParam_SysQue)"ec84f3a9-938c-442f-b9fd-82286b126776";
            public static KeyDefinition_SharedParam_SysQue SysNominalSize { get; } = (KeyDefinition_SharedParam_SysQue)"18dcadfb-f77b-4b4c-97d5-4079f4c37e61";
            public static KeyDefinition_SharedParam_SysQue SysCopyright { get; } = (KeyDefinition_SharedParam_SysQue)"d9317f53-401a-4266-9b3c-f5a03902ba2d";

        }

        #endregion


        #region "Quaretix"

        /// <summary>
        /// Single GUID-only key, gathered by Groupings.QuaretixSharedParamGuids.
        /// </summary>
        internal static class Quaretix
        {
            public static KeyDefinition_SharedParam_Quaretix VicDescriptionBom { get; } = (KeyDefinition_SharedParam_Quaretix)"8f5b5c40-e92c-4ef7-b18f-668d100d4de7";

        }

        #endregion
    }
}
