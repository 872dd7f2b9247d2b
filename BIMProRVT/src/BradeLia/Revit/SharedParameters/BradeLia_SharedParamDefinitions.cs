/*
 * Declares every shared parameter the add-in knows as a static read-only property. Each one pairs
 * a property definition, almost always from PropDefs.BIMPro, with a shared-parameter category, a
 * Revit display group and a boolean flag. Private fields hold the BuiltInParameterGroup values the
 * entries read, and one public list supplies feature locks to the Electrical bend entries. All of
 * it is built in a single pass of static initialization, in textual order, the first time any
 * member is touched. After that, callers only read the stored definitions, and no method here runs
 * again.
 */
using System.Collections.Generic;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Data;
using BradeLia.Fab.Authentication;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;


namespace BradeLia.Revit.SharedParameters
	{
	/// <summary>
	/// Because the class is static it cannot be instantiated, and the runtime runs its initializers
	/// once before the first member access. If any initializer throws, for example while reading a
	/// PropDefs.BIMPro member, the runtime raises TypeInitializationException. Every later access
	/// to any member of the class throws again, so one failing entry makes all of them unreachable.
	/// </summary>
	public static class BradeLia_SharedParamDefinitions
	{
		/// <summary>
		/// Static initializers run in the order they appear, so these group fields must stay above
		/// every entry that reads them. Moved below, those entries would capture the enum default
		/// instead of the intended group.
		/// </summary>
		private static BuiltInParameterGroup ConstructionGroup = BuiltInParameterGroup.PG_CONSTRUCTION;
		/// <summary>
		/// Reassigning any of these fields later does not change entries that were already built
		/// from them, because each entry is created once when the class is first used.
		/// </summary>
		private static BuiltInParameterGroup DataGroup = BuiltInParameterGroup.PG_DATA;
		/// <summary>
		/// BuiltInParameterGroup.INVALID places a parameter under Revit's "Other" heading rather
		/// than a named group in the properties palette.
		/// </summary>
		private static BuiltInParameterGroup InvalidGroup = BuiltInParameterGroup.INVALID;
		/// <summary>
		/// Graphics is read by only three entries, m_double_strut, m_flip_strut and
		/// m_show_field_point, all in the FamilyOnly category. The show_as flags and
		/// m_show_area_of_influence use Visibility instead.
		/// </summary>
		private static BuiltInParameterGroup Graphics = BuiltInParameterGroup.PG_GRAPHICS;
		/// <summary>
		/// IdentityData is read by most Assembly-category tracking entries, the job and package
		/// entries, m_area, m_add_random_to_length, and the field point IDs and types. Some
		/// Assembly entries, such as m_pdf_file and the spool entries, use INVALID instead.
		/// </summary>
		private static BuiltInParameterGroup IdentityData = BuiltInParameterGroup.PG_IDENTITY_DATA;
		/// <summary>
		/// Geometry is read by m_random_length, m_rod_extension_length, m_rod_size, both support
		/// rod lengths and m_anchor_diameter. These span the Scheduling, FamilyOnly and Hangers
		/// categories, so the display group is chosen entry by entry and not by category.
		/// </summary>
		private static BuiltInParameterGroup Geometry = BuiltInParameterGroup.PG_GEOMETRY;
		/// <summary>
		/// Visibility is read by the four show_as entries, which are in the Scheduling category,
		/// and by m_show_area_of_influence, which is FamilyOnly.
		/// </summary>
		private static BuiltInParameterGroup Visibility = BuiltInParameterGroup.PG_VISIBILITY;
		/// <summary>
		/// This field has the same name as BradeLiaSharedParamGroup.AnalysisResults. Inside the
		/// class the bare name binds to this BuiltInParameterGroup field, so the point-load entries
		/// qualify the category with its enum type and the group with the class name.
		/// </summary>
		private static BuiltInParameterGroup AnalysisResults = BuiltInParameterGroup.PG_ANALYSIS_RESULTS;
		/// <summary>
		/// Each entry is built from a tuple of property definition, shared-parameter category,
		/// display group and flag. It relies on an implicit conversion from that tuple to
		/// BradeLia_SharedParamDefinition. The getter-only property is set once, during type
		/// initialization.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_connection_type { get; } = (PropDefs.BIMPro.m_anchor_1_connection_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The anchor_1 block mostly pairs the Hangers category with the Construction group. Only
		/// the rule ID, the rule name and the six shape entries differ, and the description follows
		/// the common pair.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_description { get; } = (PropDefs.BIMPro.m_anchor_1_description, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_1_offset { get; } = (PropDefs.BIMPro.m_anchor_1_offset, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The rule ID stays in the Hangers category but shows under Data. m_rule_id,
		/// m_hanger_set_id, the rod structure IDs, m_owner_id and m_child_ids read DataGroup as
		/// well.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_rule_id { get; } = (PropDefs.BIMPro.m_anchor_1_rule_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The rule name differs from the rule ID above it in two ways: its category is FamilyOnly
		/// and its group is Construction. The unnumbered m_rule_name further down pairs Hangers
		/// with Data instead.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_rule_name { get; } = (PropDefs.BIMPro.m_anchor_1_rule_name, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The anchor shape entries are FamilyOnly and use the INVALID group, so in Revit they show
		/// under "Other".
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_shape_cube { get; } = (PropDefs.BIMPro.m_anchor_1_shape_cube, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// All six anchor_1 shape entries, cube through triplecylinder, share the FamilyOnly
		/// category, the INVALID group and the true flag. They differ only in the PropDefs.BIMPro
		/// member they wrap.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_shape_cylinder { get; } = (PropDefs.BIMPro.m_anchor_1_shape_cylinder, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_1_shape_none { get; } = (PropDefs.BIMPro.m_anchor_1_shape_none, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_1_shape_pyramid { get; } = (PropDefs.BIMPro.m_anchor_1_shape_pyramid, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_1_shape_trapezoidrevolve { get; } = (PropDefs.BIMPro.m_anchor_1_shape_trapezoidrevolve, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Triplecylinder closes the shape run. A new shape variant needs an entry here and
		/// matching entries in the anchor_2 and unnumbered blocks, so that the three blocks stay
		/// aligned.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_shape_triplecylinder { get; } = (PropDefs.BIMPro.m_anchor_1_shape_triplecylinder, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// After the shape run the block returns to the Hangers category and Construction group for
		/// the structure family, thickness and type.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_structure_family { get; } = (PropDefs.BIMPro.m_anchor_1_structure_family, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_1_structure_thickness { get; } = (PropDefs.BIMPro.m_anchor_1_structure_thickness, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_1_structure_type { get; } = (PropDefs.BIMPro.m_anchor_1_structure_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Hangers with Construction, like the structure entries. Within the anchor_1 block only
		/// the rule ID reads DataGroup, and only the shape entries read InvalidGroup.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_1_type { get; } = (PropDefs.BIMPro.m_anchor_1_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The anchor_2 block follows the same pattern as anchor_1. Its field names and property
		/// definitions correspond one to one.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_connection_type { get; } = (PropDefs.BIMPro.m_anchor_2_connection_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Same category and group as m_anchor_1_description. Each anchor_2 entry differs from its
		/// anchor_1 twin only in the PropDefs.BIMPro member it wraps.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_description { get; } = (PropDefs.BIMPro.m_anchor_2_description, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_offset { get; } = (PropDefs.BIMPro.m_anchor_2_offset, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// As in anchor_1, the rule ID is the one anchor_2 entry shown under Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_rule_id { get; } = (PropDefs.BIMPro.m_anchor_2_rule_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The anchor_2 rule name repeats the anchor_1 split. It uses the FamilyOnly category with
		/// the Construction group, not the Hangers and Data pair of the rule ID above.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_rule_name { get; } = (PropDefs.BIMPro.m_anchor_2_rule_name, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The anchor_2 shape run again pairs FamilyOnly with INVALID for all six variants.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_shape_cube { get; } = (PropDefs.BIMPro.m_anchor_2_shape_cube, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_shape_cylinder { get; } = (PropDefs.BIMPro.m_anchor_2_shape_cylinder, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_shape_none { get; } = (PropDefs.BIMPro.m_anchor_2_shape_none, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_shape_pyramid { get; } = (PropDefs.BIMPro.m_anchor_2_shape_pyramid, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_shape_trapezoidrevolve { get; } = (PropDefs.BIMPro.m_anchor_2_shape_trapezoidrevolve, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_shape_triplecylinder { get; } = (PropDefs.BIMPro.m_anchor_2_shape_triplecylinder, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The structure entries for anchor_2 return to Hangers with Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_structure_family { get; } = (PropDefs.BIMPro.m_anchor_2_structure_family, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_structure_thickness { get; } = (PropDefs.BIMPro.m_anchor_2_structure_thickness, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_2_structure_type { get; } = (PropDefs.BIMPro.m_anchor_2_structure_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Closes the anchor_2 block. Keep this tuple in step with m_anchor_1_type when either
		/// changes, so the two blocks stay one to one.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_2_type { get; } = (PropDefs.BIMPro.m_anchor_2_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The unnumbered anchor entries follow the same category and group pattern as the numbered
		/// anchor_1 and anchor_2 sets.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_connection_type { get; } = (PropDefs.BIMPro.m_anchor_connection_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Like connection type above, the description pairs Hangers with Construction in the
		/// unnumbered block.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_description { get; } = (PropDefs.BIMPro.m_anchor_description, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_offset { get; } = (PropDefs.BIMPro.m_anchor_offset, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The unnumbered shapes use FamilyOnly and INVALID like the numbered ones, but this block
		/// has no rule ID or rule name entries. m_rule_id and m_rule_name appear further down with
		/// Hangers and Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_shape_cube { get; } = (PropDefs.BIMPro.m_anchor_shape_cube, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_shape_cylinder { get; } = (PropDefs.BIMPro.m_anchor_shape_cylinder, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_shape_none { get; } = (PropDefs.BIMPro.m_anchor_shape_none, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_shape_pyramid { get; } = (PropDefs.BIMPro.m_anchor_shape_pyramid, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_shape_trapezoidrevolve { get; } = (PropDefs.BIMPro.m_anchor_shape_trapezoidrevolve, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_shape_triplecylinder { get; } = (PropDefs.BIMPro.m_anchor_shape_triplecylinder, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Structure family, thickness and type switch back to Hangers with Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_structure_family { get; } = (PropDefs.BIMPro.m_anchor_structure_family, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_anchor_structure_thickness { get; } = (PropDefs.BIMPro.m_anchor_structure_thickness, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The unnumbered block ends without a plain type entry. m_anchor_type, declared later, is
		/// FamilyOnly and internal rather than public.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_structure_type { get; } = (PropDefs.BIMPro.m_anchor_structure_type, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Strut display toggles use the Graphics group rather than Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_double_strut { get; } = (PropDefs.BIMPro.m_double_strut, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.Graphics, true);
		/// <summary>
		/// The field point size sits between the two strut toggles but reads ConstructionGroup.
		/// m_show_field_point further down reads Graphics, so these two field point settings appear
		/// in different sections of the properties palette.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_field_point_size { get; } = (PropDefs.BIMPro.m_field_point_size, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Flip strut matches m_double_strut: FamilyOnly category with the Graphics group.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_flip_strut { get; } = (PropDefs.BIMPro.m_flip_strut, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.Graphics, true);
		/// <summary>
		/// The hanger set ID is in the Hangers category and shows under Data, like the rule IDs and
		/// the rod structure IDs.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_set_id { get; } = (PropDefs.BIMPro.m_hanger_set_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// m_owner_id is FamilyOnly with Data. m_owner_id_new near the end keeps the Data group but
		/// moves to the FieldPoint category, so the two are separate entries with different
		/// categories.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_owner_id { get; } = (PropDefs.BIMPro.m_owner_id, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The rod_1 block follows the same pattern as rod_2 and the unnumbered rod block:
		/// structure IDs go to Data and dimensions go to Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_1_anchor_extension { get; } = (PropDefs.BIMPro.m_rod_1_anchor_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Cut length, diameter and lower extension pair Hangers with Construction, like the anchor
		/// extension above them.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_1_cut_length { get; } = (PropDefs.BIMPro.m_rod_1_cut_length, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_1_diameter { get; } = (PropDefs.BIMPro.m_rod_1_diameter, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_1_lower_extension { get; } = (PropDefs.BIMPro.m_rod_1_lower_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// In each rod block only the structure ID reads DataGroup.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_1_structure_id { get; } = (PropDefs.BIMPro.m_rod_1_structure_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The rod_2 block repeats the rod_1 tuples entry for entry and differs only in the
		/// PropDefs.BIMPro members.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_2_anchor_extension { get; } = (PropDefs.BIMPro.m_rod_2_anchor_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_2_cut_length { get; } = (PropDefs.BIMPro.m_rod_2_cut_length, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_2_diameter { get; } = (PropDefs.BIMPro.m_rod_2_diameter, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_2_lower_extension { get; } = (PropDefs.BIMPro.m_rod_2_lower_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Like rod_1's, the rod_2 structure ID shows under Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_2_structure_id { get; } = (PropDefs.BIMPro.m_rod_2_structure_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The unnumbered rod block repeats the same five properties with the same category and
		/// groups.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_anchor_extension { get; } = (PropDefs.BIMPro.m_rod_anchor_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_cut_length { get; } = (PropDefs.BIMPro.m_rod_cut_length, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_diameter { get; } = (PropDefs.BIMPro.m_rod_diameter, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_rod_lower_extension { get; } = (PropDefs.BIMPro.m_rod_lower_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Closes the rod blocks. All fifteen rod entries, five in each of the three blocks, are in
		/// the Hangers category.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_structure_id { get; } = (PropDefs.BIMPro.m_rod_structure_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The roller diameter is FamilyOnly, while the rod diameters are in the Hangers category.
		/// Both show under Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_roller_diameter { get; } = (PropDefs.BIMPro.m_roller_diameter, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The unnumbered rule ID matches the numbered ones: Hangers with Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rule_id { get; } = (PropDefs.BIMPro.m_rule_id, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The unnumbered rule name reads DataGroup with the Hangers category. m_anchor_1_rule_name
		/// and m_anchor_2_rule_name are FamilyOnly with Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rule_name { get; } = (PropDefs.BIMPro.m_rule_name, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// Show field point reads Graphics, the third and last entry in the class to use that
		/// group.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_show_field_point { get; } = (PropDefs.BIMPro.m_show_field_point, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.Graphics, true);
		/// <summary>
		/// All three strap entries, connection offset, thickness and width, pair Hangers with
		/// Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_strap_connection_offset { get; } = (PropDefs.BIMPro.m_strap_connection_offset, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strap_thickness { get; } = (PropDefs.BIMPro.m_strap_thickness, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strap_width { get; } = (PropDefs.BIMPro.m_strap_width, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The six strut entries from here to m_strut_width all pair Hangers with Construction.
		/// Only the strut toggles earlier use Graphics.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_strut_cut_length { get; } = (PropDefs.BIMPro.m_strut_cut_length, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strut_extension { get; } = (PropDefs.BIMPro.m_strut_extension, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strut_height { get; } = (PropDefs.BIMPro.m_strut_height, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strut_span_between_rods { get; } = (PropDefs.BIMPro.m_strut_span_between_rods, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strut_thickness { get; } = (PropDefs.BIMPro.m_strut_thickness, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_strut_width { get; } = (PropDefs.BIMPro.m_strut_width, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Supported material and service are FamilyOnly with Construction, unlike the
		/// Hangers-category strut and strap dimensions above them.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_supported_material { get; } = (PropDefs.BIMPro.m_supported_material, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_supported_service { get; } = (PropDefs.BIMPro.m_supported_service, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Material gauge and thickness belong to the ITMData category but display under
		/// Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_part_material_gauge { get; } = (PropDefs.BIMPro.m_part_material_gauge, BradeLiaSharedParamGroup.ITMData, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Like the gauge above, thickness is in the ITMData category. m_ITM_dimensions is the
		/// other ITMData entry shown under Construction, while m_ITM_CID uses INVALID.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_part_material_thickness { get; } = (PropDefs.BIMPro.m_part_material_thickness, BradeLiaSharedParamGroup.ITMData, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Assembly and job tracking entries from here on mostly display under Identity Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_add_random_to_length { get; } = (PropDefs.BIMPro.m_add_random_to_length, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// The uploaded time starts the run of Assembly-category entries shown under Identity Data.
		/// m_add_random_to_length just above is in the General category but uses the same group.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_uploaded_time { get; } = (PropDefs.BIMPro.m_uploaded_time, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Print setting keeps the Assembly and Identity Data pair.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_print_setting { get; } = (PropDefs.BIMPro.m_print_setting, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// m_ITM_dimensions breaks the run. It is in the ITMData category under Construction, so it
		/// does not appear with its Identity Data neighbours in the palette.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_ITM_dimensions { get; } = (PropDefs.BIMPro.m_ITM_dimensions, BradeLiaSharedParamGroup.ITMData, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The maj path returns to Assembly with Identity Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_maj_path { get; } = (PropDefs.BIMPro.m_maj_path, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// The m_FAB_ entries from here through m_FAB_work_items_count all pair Assembly with
		/// Identity Data. This includes m_complete_percent, which is declared among them under a
		/// different property name.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_FAB_budget { get; } = (PropDefs.BIMPro.m_FAB_budget, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_FAB_completed_on { get; } = (PropDefs.BIMPro.m_FAB_completed_on, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// The property name differs from its PropDefs member. Callers reach this definition
		/// through m_complete_percent.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_complete_percent { get; } = (PropDefs.BIMPro.m_FAB_percent_complete, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// The due date continues the Assembly and Identity Data run after the renamed percent
		/// entry.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_FAB_due_date { get; } = (PropDefs.BIMPro.m_FAB_due_date, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_FAB_hours_left { get; } = (PropDefs.BIMPro.m_FAB_hours_left, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_FAB_estimated_time_left { get; } = (PropDefs.BIMPro.m_FAB_estimated_time_left, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// This status is an Assembly entry. m_status later in the class is a separate
		/// General-category entry shown under Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_FAB_status { get; } = (PropDefs.BIMPro.m_FAB_status, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_FAB_workflow { get; } = (PropDefs.BIMPro.m_FAB_workflow, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_FAB_work_items_count { get; } = (PropDefs.BIMPro.m_FAB_work_items_count, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// m_anchor_id is FamilyOnly with Construction, the same pair as the internal m_anchor_type
		/// after it. Unlike the rule and rod IDs, it does not read DataGroup.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_id { get; } = (PropDefs.BIMPro.m_anchor_id, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// This entry is internal, unlike its neighbours, so code outside this assembly cannot
		/// reach it.
		/// </summary>
		internal static BradeLia_SharedParamDefinition m_anchor_type { get; } = (PropDefs.BIMPro.m_anchor_type, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// m_area is in the General category and shows under Identity Data, the same pair as
		/// m_add_random_to_length.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_area { get; } = (PropDefs.BIMPro.m_area, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// This must be declared before the bend entries that read it. Static initialization runs
		/// in textual order, so if it were moved below them, those entries would receive null.
		/// </summary>
		public static List<FeatureLocks> ElectricalFeatureLocks { get; } = new List<FeatureLocks>() {
														FeatureLocks.SendConduitBendsWithPreSpoolingData,
														FeatureLocks.SendConduitBendsWithRevitItems};
		/// <summary>
		/// Only the Electrical bend entries take the fifth tuple element. The same
		/// ElectricalFeatureLocks list object is passed to every one of them.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_type_id { get; } = (PropDefs.BIMPro.m_bend_type_id, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// Each bend entry uses the five-element tuple. The implicit conversion therefore accepts
		/// two shapes: the four-element tuple used everywhere else, and this one ending in a
		/// List&lt;FeatureLocks&gt;.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_angle_1 { get; } = (PropDefs.BIMPro.m_bend_angle_1, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// Every bend entry shares the Electrical category and Construction group. None of them
		/// reads Data or INVALID, even the IDs m_bend_type_id and m_bend_category_id.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_deduct { get; } = (PropDefs.BIMPro.m_bend_deduct, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// dim_a through dim_e pair Electrical with Construction and pass the same lock list as
		/// every other bend entry.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_dim_a { get; } = (PropDefs.BIMPro.m_bend_dim_a, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_dim_b { get; } = (PropDefs.BIMPro.m_bend_dim_b, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_dim_c { get; } = (PropDefs.BIMPro.m_bend_dim_c, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_dim_d { get; } = (PropDefs.BIMPro.m_bend_dim_d, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_dim_e { get; } = (PropDefs.BIMPro.m_bend_dim_e, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// The bend marks are indexed 1 to 4 and use the same five-element tuple as the dimensions.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_mark_1 { get; } = (PropDefs.BIMPro.m_bend_mark_1, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_mark_2 { get; } = (PropDefs.BIMPro.m_bend_mark_2, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_mark_3 { get; } = (PropDefs.BIMPro.m_bend_mark_3, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_mark_4 { get; } = (PropDefs.BIMPro.m_bend_mark_4, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_bender_type { get; } = (PropDefs.BIMPro.m_bend_bender_type, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// Although it is an ID, the bend category ID shows under Construction like the rest of the
		/// bend set.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_category_id { get; } = (PropDefs.BIMPro.m_bend_category_id, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		public static BradeLia_SharedParamDefinition m_bend_type { get; } = (PropDefs.BIMPro.m_bend_type, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// Last entry that reads ElectricalFeatureLocks. An Electrical entry added later with the
		/// four-element form would pass no lock list at all.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bend_description { get; } = (PropDefs.BIMPro.m_bend_description, BradeLiaSharedParamGroup.Electrical, BradeLia_SharedParamDefinitions.ConstructionGroup, true, ElectricalFeatureLocks);
		/// <summary>
		/// Scheduling entries mix the Construction, Identity Data, Visibility and INVALID display
		/// groups, so the category alone does not decide where a parameter shows.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_bom_group { get; } = (PropDefs.BIMPro.m_bom_group, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Created by, and created on below it, are Assembly entries under Identity Data, placed
		/// among Scheduling entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_created_by { get; } = (PropDefs.BIMPro.m_created_by, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_created_on { get; } = (PropDefs.BIMPro.m_created_on, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// This cut length is in the Scheduling category with Construction. It is a separate entry
		/// from the Hangers-category rod and strut cut lengths.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_cut_length { get; } = (PropDefs.BIMPro.m_cut_length, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Child IDs are in the General category and show under Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_child_ids { get; } = (PropDefs.BIMPro.m_child_ids, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// This entry takes its definition from KeyDefs.BIMPro instead of PropDefs.BIMPro.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_description { get; } = (KeyDefs.BIMPro.FpDescription, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Diameter is General with Construction, the pair also used by m_description, m_length,
		/// m_material_name, m_status, m_tag_number, m_vendor and m_weight.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_diameter { get; } = (PropDefs.BIMPro.m_diameter, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The four end prep entries, indexed 1 to 4, are Scheduling with Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_end_prep_1 { get; } = (PropDefs.BIMPro.m_end_prep_1, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_end_prep_2 { get; } = (PropDefs.BIMPro.m_end_prep_2, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_end_prep_3 { get; } = (PropDefs.BIMPro.m_end_prep_3, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_end_prep_4 { get; } = (PropDefs.BIMPro.m_end_prep_4, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Insulation name is the only Scheduling-category entry in the class shown under Identity
		/// Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_insulation_name { get; } = (PropDefs.BIMPro.m_insulation_name, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Job ID, name and number are General with Identity Data. Unlike the rule and rod IDs,
		/// this ID does not read DataGroup.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_job_id { get; } = (PropDefs.BIMPro.m_job_id, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_job_name { get; } = (PropDefs.BIMPro.m_job_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_job_number { get; } = (PropDefs.BIMPro.m_job_number, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// The joint entries are Scheduling with Construction, except the globally unique ID just
		/// below.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_joint_description { get; } = (PropDefs.BIMPro.m_joint_description, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The joint's globally unique ID is the one joint entry under INVALID, so it appears apart
		/// from the other joint data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_joint_globally_unique_id { get; } = (PropDefs.BIMPro.m_joint_globally_unique_id, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_joint_material_name { get; } = (PropDefs.BIMPro.m_joint_material_name, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_joint_size { get; } = (PropDefs.BIMPro.m_joint_size, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_joint_tag_number { get; } = (PropDefs.BIMPro.m_joint_tag_number, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_length { get; } = (PropDefs.BIMPro.m_length, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_material_name { get; } = (PropDefs.BIMPro.m_material_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// m_model_settings is the only entry in the Settings category, and it shows under Identity
		/// Data.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_model_settings { get; } = (PropDefs.BIMPro.m_model_settings, BradeLiaSharedParamGroup.Settings, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// m_name is FamilyOnly with Identity Data, as are m_assembly_name, m_customer, m_location
		/// and m_notes later on.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_name { get; } = (PropDefs.BIMPro.m_name, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Package ID and name pair General with Identity Data, the same as the job entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_package_id { get; } = (PropDefs.BIMPro.m_package_id, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_package_name { get; } = (PropDefs.BIMPro.m_package_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// The PDF file entry is in the Assembly category but uses INVALID, unlike most Assembly
		/// entries, which read IdentityData.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_pdf_file { get; } = (PropDefs.BIMPro.m_pdf_file, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The field point entries put IDs and types under Identity Data, and status and
		/// description under Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_id { get; } = (PropDefs.BIMPro.m_point_id, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Point type joins the point ID under Identity Data. Status and description below move to
		/// Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_type { get; } = (PropDefs.BIMPro.m_point_type, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_point_status { get; } = (PropDefs.BIMPro.m_point_status, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_point_description { get; } = (PropDefs.BIMPro.m_point_description, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Random length is Scheduling with Geometry, one of the few entries that read that group.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_random_length { get; } = (PropDefs.BIMPro.m_random_length, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.Geometry, true);
		/// <summary>
		/// Rod extension length is FamilyOnly with Geometry.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_extension_length { get; } = (PropDefs.BIMPro.m_rod_extension_length, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.Geometry, true);
		/// <summary>
		/// Rod size is Hangers with Geometry, while the per-rod diameters are Hangers with
		/// Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_rod_size { get; } = (PropDefs.BIMPro.m_rod_size, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.Geometry, true);
		/// <summary>
		/// The service color ARGB, color name and service name entries are in the General category
		/// and all use INVALID.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_service_color_argb { get; } = (PropDefs.BIMPro.m_service_color_argb, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_service_color_name { get; } = (PropDefs.BIMPro.m_service_color_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_service_name { get; } = (PropDefs.BIMPro.m_service_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The show_as flags display under the Visibility group.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_show_as_cut { get; } = (PropDefs.BIMPro.m_show_as_cut, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.Visibility, true);
		/// <summary>
		/// Show as hanger, joint and material share the Scheduling category and Visibility group
		/// with show as cut.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_show_as_hanger { get; } = (PropDefs.BIMPro.m_show_as_hanger, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.Visibility, true);
		public static BradeLia_SharedParamDefinition m_show_as_joint { get; } = (PropDefs.BIMPro.m_show_as_joint, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.Visibility, true);
		public static BradeLia_SharedParamDefinition m_show_as_material { get; } = (PropDefs.BIMPro.m_show_as_material, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.Visibility, true);
		/// <summary>
		/// Size is Scheduling with Construction, like the end prep and most joint entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_size { get; } = (PropDefs.BIMPro.m_size, BradeLiaSharedParamGroup.Scheduling, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The spool entries from here all use INVALID, but their categories vary. Color, ID, name
		/// and map name are General, out-of-date and sheet settings path are Assembly, and the
		/// unique ID is FamilyOnly.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_spool_color { get; } = (PropDefs.BIMPro.m_spool_color, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_spool_id { get; } = (PropDefs.BIMPro.m_spool_id, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_spool_name { get; } = (PropDefs.BIMPro.m_spool_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_spool_map_name { get; } = (PropDefs.BIMPro.m_spool_map_name, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Out-of-date is an Assembly entry, but unlike most Assembly entries it reads INVALID
		/// instead of IdentityData.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_spool_out_of_date { get; } = (PropDefs.BIMPro.m_spool_out_of_date, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_spool_sheet_settings_path { get; } = (PropDefs.BIMPro.m_spool_sheet_settings_path, BradeLiaSharedParamGroup.Assembly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The spool unique ID is the only FamilyOnly spool entry.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_spool_unique_id { get; } = (PropDefs.BIMPro.m_spool_unique_id, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// m_status is General with Construction. It is separate from the Assembly-category
		/// m_FAB_status and the FieldPoint m_point_status.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_status { get; } = (PropDefs.BIMPro.m_status, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Support rod lengths 1 and 2 are Hangers with Geometry.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_support_rod_length_1 { get; } = (PropDefs.BIMPro.m_support_rod_length_1, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.Geometry, true);
		public static BradeLia_SharedParamDefinition m_support_rod_length_2 { get; } = (PropDefs.BIMPro.m_support_rod_length_2, BradeLiaSharedParamGroup.Hangers, BradeLia_SharedParamDefinitions.Geometry, true);
		public static BradeLia_SharedParamDefinition m_tag_number { get; } = (PropDefs.BIMPro.m_tag_number, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_vendor { get; } = (PropDefs.BIMPro.m_vendor, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_weight { get; } = (PropDefs.BIMPro.m_weight, BradeLiaSharedParamGroup.General, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The area of influence entry is FamilyOnly with Construction, while
		/// m_show_area_of_influence below reads Visibility.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_area_of_influence { get; } = (PropDefs.BIMPro.m_anchor_area_of_influence, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// Anchor diameter is FamilyOnly with Geometry, unlike the rod and roller diameters, which
		/// read ConstructionGroup.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_anchor_diameter { get; } = (PropDefs.BIMPro.m_anchor_diameter, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.Geometry, true);
		/// <summary>
		/// Assembly name is in the FamilyOnly category, yet it shows under Identity Data alongside
		/// the Assembly-category entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_assembly_name { get; } = (PropDefs.BIMPro.m_assembly_name, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_customer { get; } = (PropDefs.BIMPro.m_customer, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Distance to grid, grid name and grid on right side are all FamilyOnly with INVALID.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_distance_to_grid { get; } = (PropDefs.BIMPro.m_distance_to_grid, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_grid_name { get; } = (PropDefs.BIMPro.m_grid_name, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_grid_on_right_side { get; } = (PropDefs.BIMPro.m_grid_on_right_side, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_location { get; } = (PropDefs.BIMPro.m_location, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.IdentityData, true);
		public static BradeLia_SharedParamDefinition m_notes { get; } = (PropDefs.BIMPro.m_notes, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Show area of influence is the one FamilyOnly entry under Visibility.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_show_area_of_influence { get; } = (PropDefs.BIMPro.m_show_area_of_influence, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.Visibility, true);
		/// <summary>
		/// View scale is FamilyOnly with INVALID and closes the FamilyOnly run before the
		/// BradeLiaHangers entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_view_scale { get; } = (PropDefs.BIMPro.m_view_scale, BradeLiaSharedParamGroup.FamilyOnly, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Everything in the BradeLiaHangers category uses the INVALID group, so these parameters
		/// display under "Other".
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_boi { get; } = (PropDefs.BIMPro.m_hanger_boi, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// From here to the alignment entries, every entry uses the BradeLiaHangers and INVALID
		/// pair, so only the PropDefs.BIMPro member varies. m_ITM_CID and the point-load entries
		/// further on are the exceptions.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_bop { get; } = (PropDefs.BIMPro.m_hanger_bop, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The anchor name catalog entries are indexed 1 to 3, the same range as the hanger rods
		/// and points.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_anchor_1_name_catalog { get; } = (PropDefs.BIMPro.m_hanger_anchor_1_name_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_anchor_2_name_catalog { get; } = (PropDefs.BIMPro.m_hanger_anchor_2_name_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_anchor_3_name_catalog { get; } = (PropDefs.BIMPro.m_hanger_anchor_3_name_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_name { get; } = (PropDefs.BIMPro.m_hanger_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_description { get; } = (PropDefs.BIMPro.m_hanger_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_hardware { get; } = (PropDefs.BIMPro.m_hanger_hardware, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_hardware_quantity { get; } = (PropDefs.BIMPro.m_hanger_hardware_quantity, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The insulation insert has four entries: the insert itself, its quantity, its type and
		/// its size.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_insulation_insert { get; } = (PropDefs.BIMPro.m_hanger_insulation_insert, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_insulation_insert_quantity { get; } = (PropDefs.BIMPro.m_hanger_insulation_insert_quantity, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_insulation_insert_type { get; } = (PropDefs.BIMPro.m_hanger_insulation_insert_type, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_insulation_insert_size { get; } = (PropDefs.BIMPro.m_hanger_insulation_insert_size, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_size { get; } = (PropDefs.BIMPro.m_hanger_size, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The overall rod span is separate from the span entries m_hanger_rod_span_1_2 and
		/// m_hanger_rod_span_2_3, which are declared with the rod set.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_overall_span { get; } = (PropDefs.BIMPro.m_hanger_rod_overall_span, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The insulation specification and thickness use the same BradeLiaHangers and INVALID pair
		/// as the insert entries above.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_insulation_specification { get; } = (PropDefs.BIMPro.m_hanger_insulation_specification, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_insulation_thickness { get; } = (PropDefs.BIMPro.m_hanger_insulation_thickness, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Part gauge and thickness here are BradeLiaHangers with INVALID. m_part_material_gauge
		/// and m_part_material_thickness are ITMData under Construction instead.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_part_gauge { get; } = (PropDefs.BIMPro.m_hanger_part_gauge, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_part_thickness { get; } = (PropDefs.BIMPro.m_hanger_part_thickness, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The point entries come as descriptions 1 to 3, then names 1 to 3, then the single
		/// m_hanger_points entry.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_point_1_description { get; } = (PropDefs.BIMPro.m_hanger_point_1_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_point_2_description { get; } = (PropDefs.BIMPro.m_hanger_point_2_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_point_3_description { get; } = (PropDefs.BIMPro.m_hanger_point_3_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_point_1_name { get; } = (PropDefs.BIMPro.m_hanger_point_1_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_point_2_name { get; } = (PropDefs.BIMPro.m_hanger_point_2_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_point_3_name { get; } = (PropDefs.BIMPro.m_hanger_point_3_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_points { get; } = (PropDefs.BIMPro.m_hanger_points, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The two single elevation entries, floor and structure, close the run before the tier
		/// sets.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_single_elevation_floor { get; } = (PropDefs.BIMPro.m_hanger_single_elevation_floor, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_single_elevation_structure { get; } = (PropDefs.BIMPro.m_hanger_single_elevation_structure, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The tier entries come in sets of five that are indexed 1 to 5. Adding a tier means
		/// adding a matching entry to each set.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_description { get; } = (PropDefs.BIMPro.m_hanger_tier_1_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Each tier set lists all five indexes before the next property begins, so descriptions 2
		/// to 5 follow tier 1 here.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_description { get; } = (PropDefs.BIMPro.m_hanger_tier_2_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_description { get; } = (PropDefs.BIMPro.m_hanger_tier_3_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_description { get; } = (PropDefs.BIMPro.m_hanger_tier_4_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_description { get; } = (PropDefs.BIMPro.m_hanger_tier_5_description, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The distance-to-structure set repeats the five-index layout.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_distance_structure { get; } = (PropDefs.BIMPro.m_hanger_tier_1_distance_structure, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_distance_structure { get; } = (PropDefs.BIMPro.m_hanger_tier_2_distance_structure, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_distance_structure { get; } = (PropDefs.BIMPro.m_hanger_tier_3_distance_structure, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_distance_structure { get; } = (PropDefs.BIMPro.m_hanger_tier_4_distance_structure, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_distance_structure { get; } = (PropDefs.BIMPro.m_hanger_tier_5_distance_structure, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The elevation sets split into Top here and Bottom five entries later. The capitalised
		/// suffix is part of both the property names and the PropDefs.BIMPro members they wrap.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_elevation_Top { get; } = (PropDefs.BIMPro.m_hanger_tier_1_elevation_Top, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_elevation_Top { get; } = (PropDefs.BIMPro.m_hanger_tier_2_elevation_Top, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_elevation_Top { get; } = (PropDefs.BIMPro.m_hanger_tier_3_elevation_Top, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_elevation_Top { get; } = (PropDefs.BIMPro.m_hanger_tier_4_elevation_Top, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_elevation_Top { get; } = (PropDefs.BIMPro.m_hanger_tier_5_elevation_Top, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_elevation_Bottom { get; } = (PropDefs.BIMPro.m_hanger_tier_1_elevation_Bottom, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_elevation_Bottom { get; } = (PropDefs.BIMPro.m_hanger_tier_2_elevation_Bottom, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_elevation_Bottom { get; } = (PropDefs.BIMPro.m_hanger_tier_3_elevation_Bottom, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_elevation_Bottom { get; } = (PropDefs.BIMPro.m_hanger_tier_4_elevation_Bottom, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_elevation_Bottom { get; } = (PropDefs.BIMPro.m_hanger_tier_5_elevation_Bottom, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Extension_1 and extension_2 are two separate five-tier sets.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_extension_1 { get; } = (PropDefs.BIMPro.m_hanger_tier_1_extension_1, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_extension_1 { get; } = (PropDefs.BIMPro.m_hanger_tier_2_extension_1, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_extension_1 { get; } = (PropDefs.BIMPro.m_hanger_tier_3_extension_1, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_extension_1 { get; } = (PropDefs.BIMPro.m_hanger_tier_4_extension_1, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_extension_1 { get; } = (PropDefs.BIMPro.m_hanger_tier_5_extension_1, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_extension_2 { get; } = (PropDefs.BIMPro.m_hanger_tier_1_extension_2, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_extension_2 { get; } = (PropDefs.BIMPro.m_hanger_tier_2_extension_2, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_extension_2 { get; } = (PropDefs.BIMPro.m_hanger_tier_3_extension_2, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_extension_2 { get; } = (PropDefs.BIMPro.m_hanger_tier_4_extension_2, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_extension_2 { get; } = (PropDefs.BIMPro.m_hanger_tier_5_extension_2, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The length set repeats the five-index layout.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_length { get; } = (PropDefs.BIMPro.m_hanger_tier_1_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_length { get; } = (PropDefs.BIMPro.m_hanger_tier_2_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_length { get; } = (PropDefs.BIMPro.m_hanger_tier_3_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_length { get; } = (PropDefs.BIMPro.m_hanger_tier_4_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_length { get; } = (PropDefs.BIMPro.m_hanger_tier_5_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The offset set follows the same layout.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_offset { get; } = (PropDefs.BIMPro.m_hanger_tier_1_offset, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_offset { get; } = (PropDefs.BIMPro.m_hanger_tier_2_offset, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_offset { get; } = (PropDefs.BIMPro.m_hanger_tier_3_offset, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_offset { get; } = (PropDefs.BIMPro.m_hanger_tier_4_offset, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_offset { get; } = (PropDefs.BIMPro.m_hanger_tier_5_offset, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The name set follows the same layout.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_name { get; } = (PropDefs.BIMPro.m_hanger_tier_1_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_name { get; } = (PropDefs.BIMPro.m_hanger_tier_2_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_name { get; } = (PropDefs.BIMPro.m_hanger_tier_3_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_name { get; } = (PropDefs.BIMPro.m_hanger_tier_4_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_name { get; } = (PropDefs.BIMPro.m_hanger_tier_5_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Invert is the last tier set in this run. The clamps set, declared after the alignment
		/// entries, is one more five-entry tier set to extend when a tier is added.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_invert { get; } = (PropDefs.BIMPro.m_hanger_tier_1_invert, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_invert { get; } = (PropDefs.BIMPro.m_hanger_tier_2_invert, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_invert { get; } = (PropDefs.BIMPro.m_hanger_tier_3_invert, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_invert { get; } = (PropDefs.BIMPro.m_hanger_tier_4_invert, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_invert { get; } = (PropDefs.BIMPro.m_hanger_tier_5_invert, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Toughwire 1 has six entries: attachment, attachment catalog, locking device, locking
		/// device catalog, length and size.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_1_attachment { get; } = (PropDefs.BIMPro.m_hanger_toughwire_1_attachment, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_1_attachment_catalog { get; } = (PropDefs.BIMPro.m_hanger_toughwire_1_attachment_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_1_locking_device { get; } = (PropDefs.BIMPro.m_hanger_toughwire_1_locking_device, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_1_locking_device_catalog { get; } = (PropDefs.BIMPro.m_hanger_toughwire_1_locking_device_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_1_length { get; } = (PropDefs.BIMPro.m_hanger_toughwire_1_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_1_size { get; } = (PropDefs.BIMPro.m_hanger_toughwire_1_size, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_2_attachment { get; } = (PropDefs.BIMPro.m_hanger_toughwire_2_attachment, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_2_attachment_catalog { get; } = (PropDefs.BIMPro.m_hanger_toughwire_2_attachment_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// For toughwire 2 the locking device catalog is declared before the locking device, the
		/// reverse of toughwire 1. These entries read no other entry, so swapping them changes no
		/// value.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_2_locking_device_catalog { get; } = (PropDefs.BIMPro.m_hanger_toughwire_2_locking_device_catalog, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_2_locking_device { get; } = (PropDefs.BIMPro.m_hanger_toughwire_2_locking_device, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_2_length { get; } = (PropDefs.BIMPro.m_hanger_toughwire_2_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_2_size { get; } = (PropDefs.BIMPro.m_hanger_toughwire_2_size, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// System abbreviation, total strap length and type close the general hanger entries before
		/// the rod set.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_system_abbreviation { get; } = (PropDefs.BIMPro.m_hanger_system_abbreviation, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_total_strap_length { get; } = (PropDefs.BIMPro.m_hanger_total_strap_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_type { get; } = (PropDefs.BIMPro.m_hanger_type, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Rod entries are indexed 1 to 3, while the earlier rod_1 and rod_2 entries cover only two
		/// rods.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_1_cut_lengths { get; } = (PropDefs.BIMPro.m_hanger_rod_1_cut_lengths, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_2_cut_lengths { get; } = (PropDefs.BIMPro.m_hanger_rod_2_cut_lengths, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_3_cut_lengths { get; } = (PropDefs.BIMPro.m_hanger_rod_3_cut_lengths, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Rod quantity and rod size are single entries, not indexed per rod.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_quantity { get; } = (PropDefs.BIMPro.m_hanger_rod_quantity, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_size { get; } = (PropDefs.BIMPro.m_hanger_rod_size, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The two span entries name adjacent rod pairs, 1 to 2 and 2 to 3, so there is one fewer
		/// span than the three indexed rods.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_span_1_2 { get; } = (PropDefs.BIMPro.m_hanger_rod_span_1_2, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_span_2_3 { get; } = (PropDefs.BIMPro.m_hanger_rod_span_2_3, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Upper attachment is indexed 1 to 3, one entry per rod.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_1_upper_attachment { get; } = (PropDefs.BIMPro.m_hanger_rod_1_upper_attachment, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_2_upper_attachment { get; } = (PropDefs.BIMPro.m_hanger_rod_2_upper_attachment, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_3_upper_attachment { get; } = (PropDefs.BIMPro.m_hanger_rod_3_upper_attachment, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// These anchor name entries are separate from the anchor name catalog entries declared
		/// earlier.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_anchor_1_name { get; } = (PropDefs.BIMPro.m_hanger_anchor_1_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_anchor_2_name { get; } = (PropDefs.BIMPro.m_hanger_anchor_2_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_anchor_3_name { get; } = (PropDefs.BIMPro.m_hanger_anchor_3_name, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Length extension is declared for rods 1 and 2 here and for rod 3 after the rod lengths,
		/// so the per-rod sets are not contiguous.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_1_length_extension { get; } = (PropDefs.BIMPro.m_hanger_rod_1_length_extension, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_2_length_extension { get; } = (PropDefs.BIMPro.m_hanger_rod_2_length_extension, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_1_length { get; } = (PropDefs.BIMPro.m_hanger_rod_1_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_2_length { get; } = (PropDefs.BIMPro.m_hanger_rod_2_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_rod_3_length { get; } = (PropDefs.BIMPro.m_hanger_rod_3_length, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The rod 3 length extension completes its set after the rod lengths.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_rod_3_length_extension { get; } = (PropDefs.BIMPro.m_hanger_rod_3_length_extension, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The wire component is the last entry before the alignment group. The tier clamps,
		/// manufacture and part entries after it return to the same BradeLiaHangers and INVALID
		/// pair.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_toughwire_wire_component { get; } = (PropDefs.BIMPro.m_hanger_toughwire_wire_component, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Alignment data has its own categories, BradeLiaHangersAlignment and
		/// BradeLiaHangersLinkedAlignment, separate from the plain BradeLiaHangers category.
		/// </summary>
		public static BradeLia_SharedParamDefinition directShapeProperties { get; } = (PropDefs.BIMPro.directShapeProperties, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The aligned-to-DS properties use the BradeLiaHangersAlignment category, while
		/// directShapeProperties just above stays in plain BradeLiaHangers.
		/// </summary>
		public static BradeLia_SharedParamDefinition alignedToDsProperties { get; } = (PropDefs.BIMPro.alignedToDsProperties, BradeLiaSharedParamGroup.BradeLiaHangersAlignment, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The linked alignment properties use BradeLiaHangersLinkedAlignment. All three entries in
		/// this group still read INVALID.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_linked_alignment_properties { get; } = (PropDefs.BIMPro.m_hanger_linked_alignment_properties, BradeLiaSharedParamGroup.BradeLiaHangersLinkedAlignment, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// The clamps form another five-tier set, declared apart from the other tier sets.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_tier_1_clamps { get; } = (PropDefs.BIMPro.m_hanger_tier_1_clamps, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_2_clamps { get; } = (PropDefs.BIMPro.m_hanger_tier_2_clamps, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_3_clamps { get; } = (PropDefs.BIMPro.m_hanger_tier_3_clamps, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_4_clamps { get; } = (PropDefs.BIMPro.m_hanger_tier_4_clamps, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_tier_5_clamps { get; } = (PropDefs.BIMPro.m_hanger_tier_5_clamps, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Manufacture, fig number and part number are single BradeLiaHangers entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_manufacture { get; } = (PropDefs.BIMPro.m_hanger_manufacture, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_fig_number { get; } = (PropDefs.BIMPro.m_hanger_fig_number, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		public static BradeLia_SharedParamDefinition m_hanger_part_number { get; } = (PropDefs.BIMPro.m_hanger_part_number, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Wire quantity is declared apart from the toughwire entries but uses the same pair.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_wire_quantity { get; } = (PropDefs.BIMPro.m_hanger_wire_quantity, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// m_ITM_CID is in the ITMData category but reads INVALID, unlike the other ITMData
		/// entries, which show under Construction.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_ITM_CID { get; } = (PropDefs.BIMPro.m_ITM_CID, BradeLiaSharedParamGroup.ITMData, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// m_level is BradeLiaHangers with INVALID and is the last entry using that pair.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_level { get; } = (PropDefs.BIMPro.m_level, BradeLiaSharedParamGroup.BradeLiaHangers, BradeLia_SharedParamDefinitions.InvalidGroup, true);
		/// <summary>
		/// Point-load results use AnalysisResults for both the shared-parameter category and the
		/// Revit display group.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_pointload_total { get; } = (PropDefs.BIMPro.m_hanger_pointload_total, BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		/// <summary>
		/// Point loads 1 to 3 follow the total. The total is declared first but reads nothing from
		/// the indexed entries, so their order does not change any value.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_pointload_1 { get; } = (PropDefs.BIMPro.m_hanger_pointload_1, BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		public static BradeLia_SharedParamDefinition m_hanger_pointload_2 { get; } = (PropDefs.BIMPro.m_hanger_pointload_2, BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		public static BradeLia_SharedParamDefinition m_hanger_pointload_3 { get; } = (PropDefs.BIMPro.m_hanger_pointload_3, BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		/// <summary>
		/// The distribution percent entries are indexed 1 to 3, the same range as the point loads.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_hanger_pointload_distribution_percent_1 { get; } = (PropDefs.BIMPro.m_hanger_pointload_distribution_percent_1,BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		public static BradeLia_SharedParamDefinition m_hanger_pointload_distribution_percent_2 { get; } = (PropDefs.BIMPro.m_hanger_pointload_distribution_percent_2,BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		public static BradeLia_SharedParamDefinition m_hanger_pointload_distribution_percent_3 { get; } = (PropDefs.BIMPro.m_hanger_pointload_distribution_percent_3,BradeLiaSharedParamGroup.AnalysisResults, BradeLia_SharedParamDefinitions.AnalysisResults, true);
		/// <summary>
		/// The "_new" field point entries repeat the category and group choices of the older point
		/// entries.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_id_new { get; } = (PropDefs.BIMPro.m_point_id_new, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// m_point_name_new has no m_point_name entry beside it. The entries without the suffix
		/// include m_point_type instead.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_name_new { get; } = (PropDefs.BIMPro.m_point_name_new, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.IdentityData, true);
		/// <summary>
		/// Status and description keep the Construction group used by m_point_status and
		/// m_point_description.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_status_new { get; } = (PropDefs.BIMPro.m_point_status_new, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_point_description_new { get; } = (PropDefs.BIMPro.m_point_description_new, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// m_owner_id_new moves to the FieldPoint category but keeps the Data group of m_owner_id,
		/// which is FamilyOnly.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_owner_id_new { get; } = (PropDefs.BIMPro.m_owner_id_new, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.DataGroup, true);
		/// <summary>
		/// The export date and layer entries have no _new suffix but use FieldPoint with
		/// Construction, like the entries above.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_exportdate { get; } = (PropDefs.BIMPro.m_point_exportdate, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_point_layer { get; } = (PropDefs.BIMPro.m_point_layer, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		/// <summary>
		/// The three custom point parameters, indexed 1 to 3, end the class with FieldPoint and
		/// Construction. They read only ConstructionGroup, so they can be reordered safely, but
		/// ConstructionGroup must stay declared above them.
		/// </summary>
		public static BradeLia_SharedParamDefinition m_point_custom_pointparameter_1 { get; } = (PropDefs.BIMPro.m_point_custom_pointparameter_1, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_point_custom_pointparameter_2 { get; } = (PropDefs.BIMPro.m_point_custom_pointparameter_2, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);
		public static BradeLia_SharedParamDefinition m_point_custom_pointparameter_3 { get; } = (PropDefs.BIMPro.m_point_custom_pointparameter_3, BradeLiaSharedParamGroup.FieldPoint, BradeLia_SharedParamDefinitions.ConstructionGroup, true);

	}
}
