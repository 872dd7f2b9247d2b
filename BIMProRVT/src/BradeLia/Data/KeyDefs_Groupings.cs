/*
 * Builds lookup sets when the type initialises by reflecting over the public static properties of
 * the key classes and keeping those whose declared type exactly matches one definition type; the
 * shared-parameter sets keep each key's GUID, and the hanger-property set keeps the definitions.
 */
using BradeLia.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BradeLia.Data
{
    internal static partial class KeyDefs
    {

        internal static class Groupings
        {
            /// <summary>
            /// The match is on the exact PropertyType, so a property declared as a base or derived
            /// type is skipped; duplicate GUIDs collapse to one entry in the HashSet.
            /// </summary>
            public static HashSet<Guid> BIMProSharedParamGuids { get; } = typeof(BIMPro).GetProperties(BindingFlags.Public | BindingFlags.Static)
               .Where(p => p.PropertyType == typeof(KeyDefinition_SharedParam_BIMPro)).Select(x => (x.GetValue(null) as KeyDefinition_SharedParam_BIMPro).GUID).ToHashSet();

            public static HashSet<Guid> HangerWorksSharedParamGuids { get; } = typeof(HangerWorks).GetProperties(BindingFlags.Public | BindingFlags.Static)
               .Where(p => p.PropertyType == typeof(KeyDefinition_SharedParam_HangerWorks)).Select(x => (x.GetValue(null) as KeyDefinition_SharedParam_HangerWorks).GUID).ToHashSet();

            /// <summary>
            /// Keeps the definition objects rather than GUIDs, read from the same BIMPro class as
            /// BIMProSharedParamGuids.
            /// </summary>
            internal static HashSet<KeyDefinition_BIMProHangerProperty> HangerPropertyDefinitions { get; } = typeof(BIMPro).GetProperties(BindingFlags.Public | BindingFlags.Static)
               .Where(p => p.PropertyType == typeof(KeyDefinition_BIMProHangerProperty)).Select(x => x.GetValue(null) as KeyDefinition_BIMProHangerProperty).ToHashSet();

            /// <summary>
            /// SysQue declares three properties of the matching type with distinct GUIDs, so this
            /// set holds three entries.
            /// </summary>
            internal static HashSet<Guid> SysQueSharedParamGuids { get; } = typeof(SysQue).GetProperties(BindingFlags.Public | BindingFlags.Static)
               .Where(p => p.PropertyType == typeof(KeyDefinition_SharedParam_SysQue)).Select(x => (x.GetValue(null) as KeyDefinition_SharedParam_SysQue).GUID).ToHashSet();

            /// <summary>
            /// Holds a single GUID while Quaretix declares only VicDescriptionBom.
            /// </summary>
            public static HashSet<Guid> QuaretixSharedParamGuids { get; } = typeof(Quaretix).GetProperties(BindingFlags.Public | BindingFlags.Static)
               .Where(p => p.PropertyType == typeof(KeyDefinition_SharedParam_Quaretix)).Select(x => (x.GetValue(null) as KeyDefinition_SharedParam_Quaretix).GUID).ToHashSet();
        }
    }

}
