/*
 * Holds the add-in's fixed catalogue of parameter and property definitions as static singletons,
 * each created once when its nested class is first used. BuiltInRevit pairs a display name with a
 * host parameter id and a ParameterSource, through an explicit conversion from a named tuple.
 * FabHangerProps keeps one shared instance of each hanger definition type. Groupings uses
 * reflection over the public static properties of four catalogue classes, FabHangerProps among
 * them. It reads each value and keeps those of the wanted interface or type in a hash set, so each
 * set holds whatever those classes expose as properties at first use.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ContentManager_Revit.BradeLiaFab.PropertyDefinitions;

using FabProObjectProperties_Revit.PropertyDefinitions;

using HangerWorksPro_Revit.PropertyDefinitions;

using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using Ancillaries = HangerWorksPro_Revit.PropertyDefinitions.Ancillaries;

namespace BradeLia.Revit.PropertyData
{
    public static partial class PropDefs
    {
        /// <summary>
        /// Every member is produced by an explicit conversion from a (Name, BuiltInParameter,
        /// Source) tuple. The numeric id, not the Name, is what tells entries apart, since several
        /// share a display name. Most ids are written as raw negative integers; three are cast from
        /// the host's BuiltInParameter enum instead.
        /// </summary>
        internal static class BuiltInRevit
        {
            public static BuiltInParameterDefinition AssemblyName { get; } = (BuiltInParameterDefinition)(
                Name: "Assembly Name",
                BuiltInParameter: -1150420,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition CableTrayThickness { get; } = (BuiltInParameterDefinition)(
                Name: "Thickness",
                BuiltInParameter: -1140111,
                Source: ParameterSource.Instance);

            /// <summary>
            /// Same pattern as the entries around it: the tuple's named elements only label the
            /// values, and the conversion operator on BuiltInParameterDefinition decides how they
            /// are stored.
            /// </summary>
            public static BuiltInParameterDefinition Category { get; } = (BuiltInParameterDefinition)
                (
                Name: "Category",
                BuiltInParameter: -1140362,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition Comments { get; } = (BuiltInParameterDefinition)(
                Name: "Comments",
                BuiltInParameter: -1010106,
                Source: ParameterSource.Instance);

            /// <summary>
            /// Source is Type here, unlike the Instance entries around it; FamilyName,
            /// LookupTableName, Manufacturer, TypeComments and TypeName are flagged the same way.
            /// </summary>
            public static BuiltInParameterDefinition Description { get; } = (BuiltInParameterDefinition)(
                Name: "Description",
                BuiltInParameter: -1010103,
                Source: ParameterSource.Type);

            /// <summary>
            /// The length of a curve element (pipe, duct, conduit and the like).
            /// </summary>
            public static BuiltInParameterDefinition CurveElementLength { get; } = (BuiltInParameterDefinition)(
                Name: "Length",
                BuiltInParameter: (int)Autodesk.Revit.DB.BuiltInParameter.CURVE_ELEM_LENGTH,
                Source: ParameterSource.Instance);

            /// <summary>
            /// The length of a fabrication part.
            /// </summary>
            public static BuiltInParameterDefinition FabricationLength { get; } = (BuiltInParameterDefinition)(
                Name: "Length",
                BuiltInParameter: (int)Autodesk.Revit.DB.BuiltInParameter.FABRICATION_PART_LENGTH,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition Family { get; } = (BuiltInParameterDefinition)(
                Name: "Family",
                BuiltInParameter: -1002051,
                Source: ParameterSource.Instance);

            /// <summary>
            /// A separate entry from Family and Type: its id and display name differ from both,
            /// though all three carry the Instance source.
            /// </summary>
            public static BuiltInParameterDefinition FamilyAndType { get; } = (BuiltInParameterDefinition)(
                Name: "Family and Type",
                BuiltInParameter: -1002052,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition FamilyName { get; } = (BuiltInParameterDefinition)(
                Name: "Family Name",
                BuiltInParameter: -1002002,
                Source: ParameterSource.Type);

            /// <summary>
            /// Shares the display name "Inside Diameter" with InsideDiameter_Pipe below. Only the
            /// id differs, so a lookup by Name alone cannot tell the conduit and pipe entries
            /// apart.
            /// </summary>
            public static BuiltInParameterDefinition InsideDiameter_Conduit { get; } = (BuiltInParameterDefinition)(
                Name: "Inside Diameter",
                BuiltInParameter: -1140126,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition InsideDiameter_Pipe { get; } = (BuiltInParameterDefinition)(
                Name: "Inside Diameter",
                BuiltInParameter: -1140212,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition InsulationThickness { get; } = (BuiltInParameterDefinition)(
                Name: "Insulation Thickness",
                BuiltInParameter: -1150431,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition InsulationType { get; } = (BuiltInParameterDefinition)(
                Name: "Insulation Type",
                BuiltInParameter: -1150430,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition LookupTableName { get; } = (BuiltInParameterDefinition)(
                Name: "Lookup Table Name",
                BuiltInParameter: -1114236,
                Source: ParameterSource.Type);

            public static BuiltInParameterDefinition Manufacturer { get; } = (BuiltInParameterDefinition)(
                Name: "Manufacturer",
                BuiltInParameter: -1010108,
                Source: ParameterSource.Type);

            public static BuiltInParameterDefinition Mark { get; } = (BuiltInParameterDefinition)(
                Name: "Mark",
                BuiltInParameter: -1001203,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition Material_Pipe { get; } = (BuiltInParameterDefinition)(
                Name: "Material",
                BuiltInParameter: -1140202,
                Source: ParameterSource.Instance);

            /// <summary>
            /// Same name clash as the inside diameters: OutsideDiameter_Conduit and
            /// OutsideDiameter_Pipe both read "Outside Diameter" and differ only by id.
            /// </summary>
            public static BuiltInParameterDefinition OutsideDiameter_Conduit { get; } = (BuiltInParameterDefinition)(
                Name: "Outside Diameter",
                BuiltInParameter: -1140127,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition OutsideDiameter_Pipe { get; } = (BuiltInParameterDefinition)(
                Name: "Outside Diameter",
                BuiltInParameter: -1140238,
                Source: ParameterSource.Instance);

            /// <summary>
            /// Declared as a public static field rather than a get-only property, as are
            /// MaterialGauge and PartType below. A reflection scan that calls GetProperties would
            /// not see these three, and code can assign them a new definition.
            /// </summary>
            public static BuiltInParameterDefinition PartMaterialThickness = (BuiltInParameterDefinition)(
                Name: "Part Material Thickness",
                BuiltInParameter: -1140978,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition MaterialGauge = (BuiltInParameterDefinition)(
                Name: "Material Gauge",
                BuiltInParameter: -1141018,
                Source: ParameterSource.Instance);

            /// <summary>
            /// The only entry in this class whose Source is ParameterSource.Family.
            /// </summary>
            public static BuiltInParameterDefinition PartType = (BuiltInParameterDefinition)(
                Name: "Part Type",
                BuiltInParameter: -1114206,
                Source: ParameterSource.Family);

            public static BuiltInParameterDefinition PipeSegment { get; } = (BuiltInParameterDefinition)(
                Name: "Pipe Segment",
                BuiltInParameter: -1140277,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition MainPrimaryWidth { get; } = (BuiltInParameterDefinition)(
                Name: "Main Primary Width",
                BuiltInParameter: -1140929,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition ScheduleLevel { get; } = (BuiltInParameterDefinition)(
                Name: "Schedule Level",
                BuiltInParameter: -1001365,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition ScheduleType_Pipe { get; } = (BuiltInParameterDefinition)(
                Name: "Schedule/Type",
                BuiltInParameter: -1140200,
                Source: ParameterSource.Instance);

            /// <summary>
            /// The sheet metal thickness of a duct. The host's id for it is not known here, so it
            /// stands as INVALID and reads no parameter (Gauge then reports null for ducts).
            /// </summary>
            public static BuiltInParameterDefinition SheetMetalThickness { get; } = (BuiltInParameterDefinition)(
                Name: "Sheet Metal Thickness",
                BuiltInParameter: (int)Autodesk.Revit.DB.BuiltInParameter.INVALID,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition SystemAbbreviation { get; } = (BuiltInParameterDefinition)
                (Name: "System Abbreviation",
                BuiltInParameter: -1150468,
                Source: ParameterSource.Instance);

            /// <summary>
            /// Despite the _Family suffix in its name, Source here is Instance.
            /// </summary>
            public static BuiltInParameterDefinition TakeoffLength_Family { get; } = (BuiltInParameterDefinition)(
                Name: "Takeoff Length",
                BuiltInParameter: -1114213,
                Source: ParameterSource.Instance);

            /// <summary>
            /// Distinct from TypeName below: Type has a different id and an Instance source, while
            /// TypeName is flagged as a Type entry.
            /// </summary>
            public static BuiltInParameterDefinition Type { get; } = (BuiltInParameterDefinition)(
                Name: "Type",
                BuiltInParameter: -1002050,
                Source: ParameterSource.Instance);

            public static BuiltInParameterDefinition TypeComments { get; } = (BuiltInParameterDefinition)(
                Name: "Type Comments",
                BuiltInParameter: -1010105,
                Source: ParameterSource.Type);

            public static BuiltInParameterDefinition TypeName { get; } = (BuiltInParameterDefinition)(
                Name: "Type Name",
                BuiltInParameter: -1002001,
                Source: ParameterSource.Type);

            public static BuiltInParameterDefinition Weight { get; } = (BuiltInParameterDefinition)(
                Name: "Weight",
                BuiltInParameter: -1140913,
                Source: ParameterSource.Instance);
        }

        /// <summary>
        /// Each set is built once, during the static initialization of this class. GetValue(null)
        /// works only because the scanned properties are static, and reading them runs the target
        /// class's own initializers first. OfType drops null values and values of other types.
        /// ToHashSet then merges entries that compare equal under the element type's equality, so a
        /// set can hold fewer items than the class has properties.
        /// </summary>
        internal static class Groupings
        {
            /// <summary>
            /// Worked case: if BIMPro exposed three public static properties, two holding
            /// SharedParameterDefinition values and one holding a string, this set would get the
            /// two definitions and skip the string.
            /// </summary>
            public static HashSet<SharedParameterDefinition> BIMPro_SharedParameters { get; } = typeof(PropDefs.BIMPro)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(x => x.GetValue(null))
                .OfType<SharedParameterDefinition>()
                .ToHashSet();
            /// <summary>
            /// Reads the six properties of FabHangerProps below. An instance that does not
            /// implement IFabHanger_PropDefinition is skipped by OfType rather than raising an
            /// error.
            /// </summary>
            public static HashSet<IFabHanger_PropDefinition> FabHangerFunction_PropDefintions { get; } = typeof(PropDefs.FabHangerProps)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(x => x.GetValue(null))
                .OfType<IFabHanger_PropDefinition>()
                .ToHashSet();
            /// <summary>
            /// Works the same way as the set above, but over BradeLiaFabDefaults. Only properties
            /// are scanned, so a definition declared there as a plain field is left out of this
            /// set.
            /// </summary>
            public static HashSet<IMSuiteFab_PropertyDefintion> BradeLiaFab_PropDefintions { get; } = typeof(PropDefs.BradeLiaFabDefaults)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(x => x.GetValue(null))
                .OfType<IMSuiteFab_PropertyDefintion>()
                .ToHashSet();

            /// <summary>
            /// Same scan over FabProObject, keeping values that implement
            /// IFabProObject_FunctionDefintion.
            /// </summary>
            public static HashSet<IFabProObject_FunctionDefintion> FabProObject_PropDefintions { get; } = typeof(PropDefs.FabProObject)
                .GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(x => x.GetValue(null))
                .OfType<IFabProObject_FunctionDefintion>()
                .ToHashSet();
        }

        /// <summary>
        /// Each property returns one instance, created when this class is initialized, so every
        /// caller and the Groupings set share the same object.
        /// </summary>
        internal static class FabHangerProps
        {
            /// <summary>
            /// Ancillaries in type position is the alias from the using directive and names the
            /// HangerWorksPro_Revit.PropertyDefinitions type; the property itself reuses that name.
            /// </summary>
            public static Ancillaries Ancillaries { get; } = new Ancillaries();
            public static BottomOfPipeInsulationElevation BottomOfPipeInsulationElevation { get; } = new BottomOfPipeInsulationElevation();
            public static FabHangerDimensions FabHangerDimensions { get; } = new FabHangerDimensions();
            public static FabHangerGroup FabHangerGroup { get; } = new FabHangerGroup();
            public static RodCount RodCount { get; } = new RodCount();
            public static RodDiameter RodDiameter { get; } = new RodDiameter();
        }
    }
}
