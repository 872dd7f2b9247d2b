/*
 * Resolves the BIMPro shared-parameter names once, at type initialization, from their property
 * definitions. It then offers extension lookups that fetch those parameters from a Revit Element,
 * one at a time, per numbered slot array or per jagged tier array. Values come back as text or as
 * formatted lengths, either one per slot or joined into one string with empty slots dropped.
 * Because slot arrays keep their order end to end, index 0 is always slot 1 in both names and
 * results.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeManagement.Utils;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

namespace DirectShapeParameters
{
    /// <summary>
    /// Names of the BIMPro shared parameters a hanger DirectShape carries, and the lookups the
    /// assigners and parameter view-models read and write them through. Numbered slots are
    /// arrays in slot order: rods, anchors and points 1 to 3, tiers 1 to 5, toughwires 1 to 2.
    /// </summary>
    public static class HangerSettingsParameters
    {
        #region Single parameters

        /// <summary>
        /// Static readonly initializers run in declaration order during type initialization. Any
        /// field that reads another one must therefore be declared after the field it reads.
        /// </summary>
        public static readonly string Hanger_Name = PropDefs.BIMPro.m_hanger_name.PropertyName;
        public static readonly string Hanger_Type = PropDefs.BIMPro.m_hanger_type.PropertyName;
        public static readonly string Hanger_Size = PropDefs.BIMPro.m_hanger_size.PropertyName;
        public static readonly string Hanger_Description = PropDefs.BIMPro.m_hanger_description.PropertyName;
        public static readonly string Hanger_Level = PropDefs.BIMPro.m_level.PropertyName;
        public static readonly string Hanger_System_Abbreviation = PropDefs.BIMPro.m_hanger_system_abbreviation.PropertyName;
        public static readonly string Hanger_Hardware = PropDefs.BIMPro.m_hanger_hardware.PropertyName;
        public static readonly string Hanger_Hardware_Quantity = PropDefs.BIMPro.m_hanger_hardware_quantity.PropertyName;
        public static readonly string Hanger_Insulation_Specification = PropDefs.BIMPro.m_hanger_insulation_specification.PropertyName;
        public static readonly string Hanger_Insulation_Thickness = PropDefs.BIMPro.m_hanger_insulation_thickness.PropertyName;
        public static readonly string Hanger_Insulation_Insert = PropDefs.BIMPro.m_hanger_insulation_insert.PropertyName;
        public static readonly string Hanger_Insulation_Insert_Quantity = PropDefs.BIMPro.m_hanger_insulation_insert_quantity.PropertyName;
        public static readonly string Hanger_Insulation_Insert_Type = PropDefs.BIMPro.m_hanger_insulation_insert_type.PropertyName;
        public static readonly string Hanger_Insulation_Insert_Size = PropDefs.BIMPro.m_hanger_insulation_insert_size.PropertyName;
        public static readonly string Hanger_Part_Gauge = PropDefs.BIMPro.m_hanger_part_gauge.PropertyName;
        public static readonly string Hanger_Part_Thickness = PropDefs.BIMPro.m_hanger_part_thickness.PropertyName;
        public static readonly string Hanger_Total_Strap_Length = PropDefs.BIMPro.m_hanger_total_strap_length.PropertyName;
        public static readonly string Hanger_Bottom_Of_Insulation = PropDefs.BIMPro.m_hanger_boi.PropertyName;
        public static readonly string Hanger_Bottom_Of_Pipe = PropDefs.BIMPro.m_hanger_bop.PropertyName;
        public static readonly string Hanger_Single_Elevation_Floor = PropDefs.BIMPro.m_hanger_single_elevation_floor.PropertyName;
        public static readonly string Hanger_Single_Elevation_Structure = PropDefs.BIMPro.m_hanger_single_elevation_structure.PropertyName;
        public static readonly string Hanger_Rod_Quantity = PropDefs.BIMPro.m_hanger_rod_quantity.PropertyName;
        public static readonly string Hanger_Rod_Overall_Span = PropDefs.BIMPro.m_hanger_rod_overall_span.PropertyName;
        /// <summary>
        /// Unlike the per-rod names below, this is a single name rather than an array.
        /// </summary>
        public static readonly string Hangers_Rod_Size = PropDefs.BIMPro.m_hanger_rod_size.PropertyName;
        public static readonly string Hanger_Wire_Quantity = PropDefs.BIMPro.m_hanger_wire_quantity.PropertyName;
        public static readonly string Hanger_Wire_Component = PropDefs.BIMPro.m_hanger_toughwire_wire_component.PropertyName;

        #endregion

        #region Rods, anchors and points (1 to 3)

        /// <summary>
        /// Each rod array has three entries: index 0 is rod 1 and index 2 is rod 3. The same index
        /// addresses the same rod in every rod array.
        /// </summary>
        public static readonly string[] Hangers_Rod_Length = Names(
            PropDefs.BIMPro.m_hanger_rod_1_length, PropDefs.BIMPro.m_hanger_rod_2_length, PropDefs.BIMPro.m_hanger_rod_3_length);
        public static readonly string[] Hangers_Rod_Length_Extension = Names(
            PropDefs.BIMPro.m_hanger_rod_1_length_extension, PropDefs.BIMPro.m_hanger_rod_2_length_extension, PropDefs.BIMPro.m_hanger_rod_3_length_extension);
        public static readonly string[] Hangers_Rod_Cut_Lengths = Names(
            PropDefs.BIMPro.m_hanger_rod_1_cut_lengths, PropDefs.BIMPro.m_hanger_rod_2_cut_lengths, PropDefs.BIMPro.m_hanger_rod_3_cut_lengths);
        public static readonly string[] Hangers_Rod_Upper_Attachement = Names(
            PropDefs.BIMPro.m_hanger_rod_1_upper_attachment, PropDefs.BIMPro.m_hanger_rod_2_upper_attachment, PropDefs.BIMPro.m_hanger_rod_3_upper_attachment);
        /// <summary>
        /// Spans between neighbouring rods: 1 to 2, then 2 to 3.
        /// </summary>
        public static readonly string[] Hangers_Rod_Span = Names(
            PropDefs.BIMPro.m_hanger_rod_span_1_2, PropDefs.BIMPro.m_hanger_rod_span_2_3);
        /// <summary>
        /// The anchor name array and the anchor catalog array line up by index, so entry i of each
        /// refers to the same anchor.
        /// </summary>
        public static readonly string[] Hangers_Anchor_Name = Names(
            PropDefs.BIMPro.m_hanger_anchor_1_name, PropDefs.BIMPro.m_hanger_anchor_2_name, PropDefs.BIMPro.m_hanger_anchor_3_name);
        public static readonly string[] Hangers_Anchor_Name_Catalog = Names(
            PropDefs.BIMPro.m_hanger_anchor_1_name_catalog, PropDefs.BIMPro.m_hanger_anchor_2_name_catalog, PropDefs.BIMPro.m_hanger_anchor_3_name_catalog);
        /// <summary>
        /// Point names and descriptions also line up by index, for points 1 to 3.
        /// </summary>
        public static readonly string[] Hangers_Point_Name = Names(
            PropDefs.BIMPro.m_hanger_point_1_name, PropDefs.BIMPro.m_hanger_point_2_name, PropDefs.BIMPro.m_hanger_point_3_name);
        public static readonly string[] Hangers_Point_Description = Names(
            PropDefs.BIMPro.m_hanger_point_1_description, PropDefs.BIMPro.m_hanger_point_2_description, PropDefs.BIMPro.m_hanger_point_3_description);

        #endregion

        #region Toughwires (1 to 2)

        /// <summary>
        /// Toughwire arrays have two entries. Size, length, attachment and locking-device slots
        /// share the same index for the same wire.
        /// </summary>
        public static readonly string[] Hanger_Toughwire_Size = Names(
            PropDefs.BIMPro.m_hanger_toughwire_1_size, PropDefs.BIMPro.m_hanger_toughwire_2_size);
        public static readonly string[] Hanger_Toughwire_Length = Names(
            PropDefs.BIMPro.m_hanger_toughwire_1_length, PropDefs.BIMPro.m_hanger_toughwire_2_length);
        public static readonly string[] Hanger_Toughwire_Attachment = Names(
            PropDefs.BIMPro.m_hanger_toughwire_1_attachment, PropDefs.BIMPro.m_hanger_toughwire_2_attachment);
        /// <summary>
        /// Each catalog array lines up by index with its non-catalog counterpart just above it.
        /// </summary>
        public static readonly string[] Hanger_Toughwire_Attachment_Catalog = Names(
            PropDefs.BIMPro.m_hanger_toughwire_1_attachment_catalog, PropDefs.BIMPro.m_hanger_toughwire_2_attachment_catalog);
        public static readonly string[] Hanger_Toughwire_Locking_Device = Names(
            PropDefs.BIMPro.m_hanger_toughwire_1_locking_device, PropDefs.BIMPro.m_hanger_toughwire_2_locking_device);
        public static readonly string[] Hanger_Toughwire_Locking_Device_Catalog = Names(
            PropDefs.BIMPro.m_hanger_toughwire_1_locking_device_catalog, PropDefs.BIMPro.m_hanger_toughwire_2_locking_device_catalog);

        #endregion

        #region Tiers, or supports (1 to 5)

        /// <summary>
        /// The tier name slot; the tier assigner writes the tier type into it.
        /// </summary>
        public static readonly string[] Hanger_Support_Name = Names(
            PropDefs.BIMPro.m_hanger_tier_1_name, PropDefs.BIMPro.m_hanger_tier_2_name, PropDefs.BIMPro.m_hanger_tier_3_name,
            PropDefs.BIMPro.m_hanger_tier_4_name, PropDefs.BIMPro.m_hanger_tier_5_name);
        /// <summary>
        /// The tier description slot; the tier assigner writes the tier size into it.
        /// </summary>
        public static readonly string[] Hanger_Support_Description = Names(
            PropDefs.BIMPro.m_hanger_tier_1_description, PropDefs.BIMPro.m_hanger_tier_2_description, PropDefs.BIMPro.m_hanger_tier_3_description,
            PropDefs.BIMPro.m_hanger_tier_4_description, PropDefs.BIMPro.m_hanger_tier_5_description);
        /// <summary>
        /// This is the same array instance as Hanger_Support_Name, not a copy. Changing an element
        /// through either field changes both. It must stay declared after Hanger_Support_Name, or
        /// it would be initialized to null.
        /// </summary>
        public static readonly string[] Hanger_Tier_Types = Hanger_Support_Name;
        /// <summary>
        /// Shares its array with Hanger_Support_Description in the same way, and is subject to the
        /// same declaration-order rule.
        /// </summary>
        public static readonly string[] Hanger_Tier_Size = Hanger_Support_Description;
        /// <summary>
        /// Tier arrays have five entries: index 0 is tier 1 and index 4 is tier 5.
        /// </summary>
        public static readonly string[] Hanger_Support_Length = Names(
            PropDefs.BIMPro.m_hanger_tier_1_length, PropDefs.BIMPro.m_hanger_tier_2_length, PropDefs.BIMPro.m_hanger_tier_3_length,
            PropDefs.BIMPro.m_hanger_tier_4_length, PropDefs.BIMPro.m_hanger_tier_5_length);
        public static readonly string[] Hanger_Support_Offset = Names(
            PropDefs.BIMPro.m_hanger_tier_1_offset, PropDefs.BIMPro.m_hanger_tier_2_offset, PropDefs.BIMPro.m_hanger_tier_3_offset,
            PropDefs.BIMPro.m_hanger_tier_4_offset, PropDefs.BIMPro.m_hanger_tier_5_offset);
        /// <summary>
        /// Holds the per-tier clamp slots, indexed the same way as the other tier arrays.
        /// </summary>
        public static readonly string[] HangerSupportClamps = Names(
            PropDefs.BIMPro.m_hanger_tier_1_clamps, PropDefs.BIMPro.m_hanger_tier_2_clamps, PropDefs.BIMPro.m_hanger_tier_3_clamps,
            PropDefs.BIMPro.m_hanger_tier_4_clamps, PropDefs.BIMPro.m_hanger_tier_5_clamps);
        /// <summary>
        /// Holds each tier's distance to structure, one slot per tier.
        /// </summary>
        public static readonly string[] Hanger_Tier_Distance = Names(
            PropDefs.BIMPro.m_hanger_tier_1_distance_structure, PropDefs.BIMPro.m_hanger_tier_2_distance_structure, PropDefs.BIMPro.m_hanger_tier_3_distance_structure,
            PropDefs.BIMPro.m_hanger_tier_4_distance_structure, PropDefs.BIMPro.m_hanger_tier_5_distance_structure);
        /// <summary>
        /// Per tier: the left extension (1), then the right one (2).
        /// </summary>
        public static readonly string[][] Hanger_Support_Extension =
        {
            Names(PropDefs.BIMPro.m_hanger_tier_1_extension_1, PropDefs.BIMPro.m_hanger_tier_1_extension_2),
            Names(PropDefs.BIMPro.m_hanger_tier_2_extension_1, PropDefs.BIMPro.m_hanger_tier_2_extension_2),
            Names(PropDefs.BIMPro.m_hanger_tier_3_extension_1, PropDefs.BIMPro.m_hanger_tier_3_extension_2),
            Names(PropDefs.BIMPro.m_hanger_tier_4_extension_1, PropDefs.BIMPro.m_hanger_tier_4_extension_2),
            Names(PropDefs.BIMPro.m_hanger_tier_5_extension_1, PropDefs.BIMPro.m_hanger_tier_5_extension_2)
        };
        /// <summary>
        /// Per tier: the top elevation, then the bottom one.
        /// </summary>
        public static readonly string[][] Hanger_Tier_Elevations =
        {
            Names(PropDefs.BIMPro.m_hanger_tier_1_elevation_Top, PropDefs.BIMPro.m_hanger_tier_1_elevation_Bottom),
            Names(PropDefs.BIMPro.m_hanger_tier_2_elevation_Top, PropDefs.BIMPro.m_hanger_tier_2_elevation_Bottom),
            Names(PropDefs.BIMPro.m_hanger_tier_3_elevation_Top, PropDefs.BIMPro.m_hanger_tier_3_elevation_Bottom),
            Names(PropDefs.BIMPro.m_hanger_tier_4_elevation_Top, PropDefs.BIMPro.m_hanger_tier_4_elevation_Bottom),
            Names(PropDefs.BIMPro.m_hanger_tier_5_elevation_Top, PropDefs.BIMPro.m_hanger_tier_5_elevation_Bottom)
        };

        #endregion

        #region Lookups

        /// <summary>
        /// The parameter of that name on the hanger, or null when the element does not carry it.
        /// </summary>
        public static Parameter GetHangerParameter(this Element element, string parameterName)
        {
            // A null element gives null through ?. without calling Revit. Otherwise Revit's
            // LookupParameter returns null when no parameter of that name is found.
            return element?.LookupParameter(parameterName);
        }

        /// <summary>
        /// One entry a slot, in slot order; a slot the element does not carry is null.
        /// </summary>
        public static Parameter[] GetHangerParameters(this Element element, string[] parameterNames)
        {
            // The result always has the same length and order as parameterNames, so callers can
            // index it in step with the name array.
            return parameterNames.Select(name => GetHangerParameter(element, name)).ToArray();
        }

        public static Parameter[][] GetHangerParameters(this Element element, string[][] parameterNames)
        {
            // Jagged version: every inner array keeps its own length. For a two-entry-per-tier
            // array such as Hanger_Support_Extension, this returns five arrays of two.
            return parameterNames.Select(names => GetHangerParameters(element, names)).ToArray();
        }

        /// <summary>
        /// One text a slot, in slot order; a missing or unset slot gives an empty string.
        /// </summary>
        public static List<string> GetListOfStringParameters(this Element element, string[] parameterNames)
        {
            // Feeds GetJoinedParameter. Missing parameters come through as null and are handed to
            // AsStringSafe, with no null check at this level.
            return GetHangerParameters(element, parameterNames).Select(parameter => parameter.AsStringSafe()).ToList();
        }

        /// <summary>
        /// One length a slot, shown in the given units, in slot order; a missing or unset slot
        /// gives an empty string rather than a zero length.
        /// </summary>
        public static List<string> GetListOfLengthParameters(this Element element, string[] parameterNames, LengthUnits lengthUnits)
        {
            // The null check comes first, so AsDouble is never called on a missing slot. HasValue
            // separates a slot that exists but is unset from one that holds a value. The raw
            // double is passed to LengthUtils.ConvertTo with the requested units.
            return GetHangerParameters(element, parameterNames)
                .Select(parameter => parameter == null || !parameter.HasValue ? string.Empty : LengthUtils.ConvertTo(parameter.AsDouble(), lengthUnits))
                .ToList();
        }

        /// <summary>
        /// The texts of the slots that hold one, joined with ", ".
        /// </summary>
        public static string GetJoinedParameter(this Element element, string[] parameterNames)
        {
            // Empty slots are dropped before joining, so there are no ", , " gaps. For example,
            // slot texts "A", "", "C" give "A, C". If every slot is empty, the result is an empty
            // string.
            return string.Join(", ", GetListOfStringParameters(element, parameterNames).Where(value => !string.IsNullOrEmpty(value)));
        }

        /// <summary>
        /// The lengths of the slots that hold one, in fractional feet and inches, joined with ", ".
        /// </summary>
        public static string GetJoinedLengthParameter(this Element element, string[] parameterNames)
        {
            // Works like GetJoinedParameter but on lengths, always formatted as
            // LengthUnits.FractionalFootInches. Unset slots give empty strings and are filtered
            // out, so they never appear as zero.
            return string.Join(", ", GetListOfLengthParameters(element, parameterNames, LengthUnits.FractionalFootInches).Where(value => !string.IsNullOrEmpty(value)));
        }

        public static string GetJoinedLengthParameter(this Element element, string[][] parameterNames)
        {
            // Flattens the jagged array row by row before joining. With Hanger_Tier_Elevations the
            // order is tier 1 top, tier 1 bottom, tier 2 top, and so on, up to ten values.
            return GetJoinedLengthParameter(element, parameterNames.SelectMany(names => names).ToArray());
        }

        /// <summary>
        /// The hanger size text, as the assigners write it (fractional inches).
        /// </summary>
        public static string GetHangerSize(Element element)
        {
            // Goes through GetHangerParameter, so a null element or a missing size parameter
            // reaches AsStringSafe as a null parameter.
            return GetHangerParameter(element, Hanger_Size).AsStringSafe();
        }

        #endregion

        private static string[] Names(params SharedParameterDefinition[] definitions)
        {
            // Keeps the order of the definitions, so a slot's position in the call is its index in
            // the array. This runs during static initialization, so it must not read any of the
            // fields above.
            return definitions.Select(definition => definition.PropertyName).ToArray();
        }
    }
}
