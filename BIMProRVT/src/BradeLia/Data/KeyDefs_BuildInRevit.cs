using BradeLia.UI;
using System;
using System.Reflection;

namespace BradeLia.Data
{

    internal static partial class KeyDefs
    {
        #region "Build In Revit Parameters"

        /// <summary>
        /// Built-in parameters identified by their negative integer code. The code, not the member
        /// name, selects the parameter, so a code must not be edited to match a name.
        /// </summary>
        internal static class BuiltInRevit
        {
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam AssemblyName { get; } = (KeyDefinition_BuiltInRevitParam)(-1150420);
            /// <summary>
            /// Built-in code only; no label text is involved in the match.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam CableTrayThickness { get; } = (KeyDefinition_BuiltInRevitParam)(-1140111);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Category { get; } = (KeyDefinition_BuiltInRevitParam)(-1140362);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Comments { get; } = (KeyDefinition_BuiltInRevitParam)(-1010106);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Description { get; } = (KeyDefinition_BuiltInRevitParam)(-1010103);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Family { get; } = (KeyDefinition_BuiltInRevitParam)(-1002051);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam FamilyAndType { get; } = (KeyDefinition_BuiltInRevitParam)(-1002052);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam FamilyName { get; } = (KeyDefinition_BuiltInRevitParam)(-1002002);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam InsideDiameter_Conduit { get; } = (KeyDefinition_BuiltInRevitParam)(-1140126);
            /// <summary>
            /// Pipe and conduit diameters use different codes, so pick the member by the element's
            /// category.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam InsideDiameter_Pipe { get; } = (KeyDefinition_BuiltInRevitParam)(-1140212);
            /// <summary>
            /// Insulation thickness and type use adjacent codes; keep each code with its own
            /// member.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam InsulationThickness { get; } = (KeyDefinition_BuiltInRevitParam)(-1150431);
            public static KeyDefinition_BuiltInRevitParam InsulationType { get; } = (KeyDefinition_BuiltInRevitParam)(-1150430);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam LookupTableName { get; } = (KeyDefinition_BuiltInRevitParam)(-1114236);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Manufacturer { get; } = (KeyDefinition_BuiltInRevitParam)(-1010108);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Mark { get; } = (KeyDefinition_BuiltInRevitParam)(-1001203);
            /// <summary>
            /// Gauge, pipe material and thickness are distinct codes. Material_Pipe applies to
            /// pipes only.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Material_Gauge { get; } = (KeyDefinition_BuiltInRevitParam)(-1141018);
            public static KeyDefinition_BuiltInRevitParam Material_Pipe { get; } = (KeyDefinition_BuiltInRevitParam)(-1140202);
            public static KeyDefinition_BuiltInRevitParam Material_Thickness { get; } = (KeyDefinition_BuiltInRevitParam)(-1140978);
            /// <summary>
            /// Outside diameter, split by conduit and pipe like the inside diameters.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam OutsideDiameter_Conduit { get; } = (KeyDefinition_BuiltInRevitParam)(-1140127);
            public static KeyDefinition_BuiltInRevitParam OutsideDiameter_Pipe { get; } = (KeyDefinition_BuiltInRevitParam)(-1140238);
            /// <summary>
            /// Built-in code for the pipe segment.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam PipeSegment { get; } = (KeyDefinition_BuiltInRevitParam)(-1140277);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam ScheduleLevel { get; } = (KeyDefinition_BuiltInRevitParam)(-1001365);
            /// <summary>
            /// Pipe-only built-in code.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam ScheduleType_Pipe { get; } = (KeyDefinition_BuiltInRevitParam)(-1140200);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam SystemAbbreviation { get; } = (KeyDefinition_BuiltInRevitParam)(-1150468);
            /// <summary>
            /// Code for the family takeoff length.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam TakeoffLength_Family { get; } = (KeyDefinition_BuiltInRevitParam)(-1114213);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam Type { get; } = (KeyDefinition_BuiltInRevitParam)(-1002050); // Type as in Model, not to be confused with Classification.
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam TypeComments { get; } = (KeyDefinition_BuiltInRevitParam)(-1010105);
            /// <summary>
            /// Parameter BuiltInParameter Code identification.
            /// </summary>
            public static KeyDefinition_BuiltInRevitParam TypeName { get; } = (KeyDefinition_BuiltInRevitParam)(-1002001);
        }

        #endregion
    }

}
