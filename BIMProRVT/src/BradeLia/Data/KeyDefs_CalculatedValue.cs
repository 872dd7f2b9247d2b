/*
 * Declares the calculated-value keys, each built by an explicit conversion from a string that, in
 * every entry, equals the property's own name, e.g. MaterialName holds "MaterialName".
 */
using BradeLia.UI;

namespace BradeLia.Data
{
    internal static partial class KeyDefs
    {

        /// <summary>
        /// Unlike the shared-parameter classes, keys here hold only a name text, with no GUID or
        /// BuiltInParameter number, and Groupings builds no set from them.
        /// </summary>
        internal static class CalculatedValue
        {

            public static KeyDefinition_CalculatedValueProperty CloudModelGuid { get; } = (KeyDefinition_CalculatedValueProperty)"CloudModelGuid";
            public static KeyDefinition_CalculatedValueProperty CloudProjectGuid { get; } = (KeyDefinition_CalculatedValueProperty)"CloudProjectGuid";
            /// <summary>
            /// The Connected keys (family name, MEP system type abbreviation and name, type name)
            /// are separate entries from the plain keys such as MaterialName and FileName.
            /// </summary>
            public static KeyDefinition_CalculatedValueProperty ConnectedFamilyName { get; } = (KeyDefinition_CalculatedValueProperty)"ConnectedFamilyName";
            /// <summary>
            /// This key is separate from Class.MEPSystemType.Abbreviation and
            /// BuiltInRevit.SystemAbbreviation, and each of the three is a different definition
            /// type.
            /// </summary>
            public static KeyDefinition_CalculatedValueProperty ConnectedMepSystemTypeAbbreviation { get; } = (KeyDefinition_CalculatedValueProperty)"ConnectedMepSystemTypeAbbreviation";
            public static KeyDefinition_CalculatedValueProperty ConnectedMepSystemTypeName { get; } = (KeyDefinition_CalculatedValueProperty)"ConnectedMepSystemTypeName";
            public static KeyDefinition_CalculatedValueProperty ConnectedTypeName { get; } = (KeyDefinition_CalculatedValueProperty)"ConnectedTypeName";
            public static KeyDefinition_CalculatedValueProperty FileName { get; } = (KeyDefinition_CalculatedValueProperty)"FileName";
            public static KeyDefinition_CalculatedValueProperty ItemSourceName { get; } = (KeyDefinition_CalculatedValueProperty)"ItemSourceName";
            public static KeyDefinition_CalculatedValueProperty MaterialName { get; } = (KeyDefinition_CalculatedValueProperty)"MaterialName";
            public static KeyDefinition_CalculatedValueProperty PathName { get; } = (KeyDefinition_CalculatedValueProperty)"PathName";
            public static KeyDefinition_CalculatedValueProperty ProductListEntryName { get; } = (KeyDefinition_CalculatedValueProperty)"ProductListEntryName";
            /// <summary>
            /// Specification shares its text with Class.FabPart.Specification, but the two are
            /// different definition types; SpecificationAbbreviation has no twin elsewhere.
            /// </summary>
            public static KeyDefinition_CalculatedValueProperty Specification { get; } = (KeyDefinition_CalculatedValueProperty)"Specification";
            public static KeyDefinition_CalculatedValueProperty SpecificationAbbreviation { get; } = (KeyDefinition_CalculatedValueProperty)"SpecificationAbbreviation";
            public static KeyDefinition_CalculatedValueProperty UserName { get; } = (KeyDefinition_CalculatedValueProperty)"UserName";
            public static KeyDefinition_CalculatedValueProperty VersionNumber { get; } = (KeyDefinition_CalculatedValueProperty)"VersionNumber";

           
        }
    }

}
