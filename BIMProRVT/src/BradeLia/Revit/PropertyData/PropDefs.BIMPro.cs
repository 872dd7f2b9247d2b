/*
 * Declares shared-parameter definitions as static get-only properties of the nested BIMPro class,
 * each built once from a tuple of parameter name, Guid and ParameterSource that converts to
 * SharedParameterDefinition. The class has no methods and no mutable state: every value is fixed
 * when the class is first initialized. A malformed Guid string anywhere here would therefore throw
 * during that initialization and leave every member of BIMPro unusable. The conduit-bend entries
 * also carry an EvolveParameter attribute holding a second name and Guid string. Three pairs of
 * properties repeat one name and Guid, while the name m_owner_id appears with two different Guids.
 */
using System;
using BradeLia.Revit.Attributes;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

namespace BradeLia.Revit.PropertyData
{
   public static partial class PropDefs
   {
      internal static partial class BIMPro
      {
         /// <summary>
         /// Each definition pairs a parameter name with a GUID and says whether the value is stored
         /// on each placed element (Instance) or on its element type (Type). Revit matches shared
         /// parameters by GUID, not by name. Changing a GUID here stops the add-in from finding
         /// values already stored in existing models under the old GUID. The attribute pairs this
         /// definition with a second name and GUID, given by the first and second arguments of
         /// EvolveParameter.
         /// </summary>
         [EvolveParameter("eE_ConduitBend_Angle1", "73b43bec-ee0b-4ca8-a2e7-ae10faadf9db")]
         public static SharedParameterDefinition m_bend_angle_1 { get; } = ( "m_bend_angle_1"
           , new Guid( "5171114f-67b0-4afb-a426-5c87edc69d92" )
         , ParameterSource.Instance );

         /// <summary>
         /// Each conduit-bend definition that carries an EvolveParameter attribute links the
         /// add-in's own "m_" name and GUID to the name and GUID inside the attribute. Both pairs
         /// must stay as written for the link to hold.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_BenderType", "3b7555ba-f731-4876-8090-1aade8765581" )]
         public static SharedParameterDefinition m_bend_bender_type { get; } = ( "m_bend_bender_type"
           , new Guid( "acab7552-51e8-44b1-bb5f-45c99c2cc7ae" )
         , ParameterSource.Instance );

         /// <summary>
         /// This attribute names a category id rather than a bend-specific field. The add-in's side
         /// of the pair still uses the bend prefix so it groups with the other bend parameters.
         /// </summary>
         [EvolveParameter( "eVolve_CategoryId", "7a8f7128-7da2-4d91-a00b-904caaf7b8f3" )]
         public static SharedParameterDefinition m_bend_category_id { get; } = ( "m_bend_category_id"
           , new Guid( "692eeedb-eb44-49b0-9bd6-d0131f4093d3" )
         , ParameterSource.Instance );

         /// <summary>
         /// Attribute arguments must be compile-time constants and Guid is not a constant type, so
         /// the attribute holds its GUID as a string literal while the property builds a Guid
         /// value. The two GUIDs on this entry differ, and editing either one alone changes only
         /// that side of the pair.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_Deduct", "96aad915-cf5a-4df3-847c-c30cc2978c77" )]
         public static SharedParameterDefinition m_bend_deduct { get; } = ( "m_bend_deduct"
           , new Guid( "ee886230-69cc-4a44-871e-f84b687dd1ff" )
         , ParameterSource.Instance );

         /// <summary>
         /// Like m_bend_category_id, this attribute name uses the eVolve_ prefix instead of
         /// eE_ConduitBend_, while the property keeps the m_bend_ prefix of the bend group.
         /// </summary>
         [EvolveParameter( "eVolve_Description", "dcd5b568-5c20-4681-bd0a-9f1461eacc81" )]
         public static SharedParameterDefinition m_bend_description { get; } = ( "m_bend_description"
           , new Guid( "b0d4d67a-026d-4bee-aa9d-a16f13565cf6" )
         , ParameterSource.Instance );

         /// <summary>
         /// DimA through DimE follow one pattern: attribute name suffix DimX maps to m_bend_dim_x.
         /// Each side has its own GUID.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_DimA", "d1b6ffbb-9309-4749-9d2c-08c08fe118f0" )]
         public static SharedParameterDefinition m_bend_dim_a { get; } = ( "m_bend_dim_a"
           , new Guid( "c2b2b6ee-dff1-4319-bf4b-f71c0cb249ea" )
         , ParameterSource.Instance );

         /// <summary>
         /// Second letter of the Dim run: attribute eE_ConduitBend_DimB, property name
         /// m_bend_dim_b, each with a Guid distinct from those of the DimA pair.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_DimB", "a7e69ce2-d5e4-4aea-9d62-4614fd7d45ea" )]
         public static SharedParameterDefinition m_bend_dim_b { get; } = ( "m_bend_dim_b"
           , new Guid( "2d035c66-e412-43f4-8878-a1f2e2c15f53" )
         , ParameterSource.Instance );

         /// <summary>
         /// Third Dim letter. The C# identifier and the name string are separate tokens, so
         /// renaming only the identifier leaves the stored parameter name as m_bend_dim_c.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_DimC", "1db1b3b8-ebee-4f85-9ebe-cf42b313d695" )]
         public static SharedParameterDefinition m_bend_dim_c { get; } = ( "m_bend_dim_c"
           , new Guid( "ce82d1bc-fd28-4aad-b182-250f30e05491" )
         , ParameterSource.Instance );

         /// <summary>
         /// Fourth Dim letter, paired with eE_ConduitBend_DimD. Like the rest of the run it is an
         /// Instance parameter, so each placed element keeps its own value.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_DimD", "9f8eae34-1d42-460a-b805-a5406ecdd52c" )]
         public static SharedParameterDefinition m_bend_dim_d { get; } = ( "m_bend_dim_d"
           , new Guid( "d3705b03-eb5b-43eb-83a3-2aa87b4dc2fe" )
         , ParameterSource.Instance );

         /// <summary>
         /// Last Dim letter. Adding another would mean a new attribute pair and a new property,
         /// each with fresh Guids, rather than reusing any of these five.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_DimE", "4488fd71-94bd-4267-8e47-b5ac547e659f" )]
         public static SharedParameterDefinition m_bend_dim_e { get; } = ( "m_bend_dim_e"
           , new Guid( "6d1e5980-a7ec-482e-b0e1-6c9f828b2e98" )
         , ParameterSource.Instance );

         /// <summary>
         /// Mark1 through Mark4 map to m_bend_mark_1 through m_bend_mark_4 in order. Each pair has
         /// its own GUIDs, so reordering the names without their GUIDs would swap stored values
         /// between marks.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_Mark1", "6f6f16c5-36b7-4a32-8428-d462f1f50b25" )]
         public static SharedParameterDefinition m_bend_mark_1 { get; } = ( "m_bend_mark_1"
           , new Guid( "7689830b-b2b3-44b0-b98c-22a1a4a4fb8f" )
         , ParameterSource.Instance );

         /// <summary>
         /// Mark2 pairs with m_bend_mark_2. Its Guids differ from Mark1's, so the two marks are
         /// separate stored values.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_Mark2", "fb5b5151-5535-4aa0-8cda-b007f6495d36" )]
         public static SharedParameterDefinition m_bend_mark_2 { get; } = ( "m_bend_mark_2"
           , new Guid( "c7f20a07-041a-4b57-9cd1-3703d4e4291b" )
         , ParameterSource.Instance );

         /// <summary>
         /// Mark3 pairs with m_bend_mark_3. The attribute keeps the mixed-case Mark3 while the
         /// property name is lower case, and each string stays exactly as written.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_Mark3", "60e5987d-26de-46c7-88e3-9f103ab78cfe" )]
         public static SharedParameterDefinition m_bend_mark_3 { get; } = ( "m_bend_mark_3"
           , new Guid( "964f7e12-0a79-4aaf-b3eb-629078b3edef" )
         , ParameterSource.Instance );

         /// <summary>
         /// Mark4 closes the run at four. The number in the attribute name and the suffix of the
         /// property name must stay in step.
         /// </summary>
         [EvolveParameter( "eE_ConduitBend_Mark4", "43ac41f8-741d-4d00-a71d-5b543239e825" )]
         public static SharedParameterDefinition m_bend_mark_4 { get; } = ( "m_bend_mark_4"
           , new Guid( "0f4b6bbc-15b9-4941-b528-e0dd19626878" )
         , ParameterSource.Instance );

         /// <summary>
         /// The attribute here names a subcategory id, while the add-in side is called m_bend_type.
         /// The link is fixed by the GUIDs, not by any similarity of names.
         /// </summary>
         [EvolveParameter( "eVolve_SubCategoryId", "9c8a3592-1560-409e-aa6b-75b9d2da772a" )]
         public static SharedParameterDefinition m_bend_type { get; } = ( "m_bend_type"
           , new Guid( "dbdb7eea-0d42-41a7-8459-bb28f9c35aae" )
         , ParameterSource.Instance );

         /// <summary>
         /// The attribute names a query id, while the add-in side is m_bend_type_id. As above, the
         /// pairing rests on the two GUIDs.
         /// </summary>
         [EvolveParameter( "eVolve_QueryId", "f94b21dc-ac8b-4e71-8a7b-bb114d96914b" )]
         public static SharedParameterDefinition m_bend_type_id { get; } = ( "m_bend_type_id"
           , new Guid( "1a3f663c-812c-4a6b-8a72-2281365421af" )
         , ParameterSource.Instance );

         /// <summary>
         /// From here on, definitions carry no EvolveParameter attribute and stand on their own
         /// name and GUID. This one is a Type parameter, so every instance of one element type
         /// reads the same value. Setting it on one instance's type changes it for all instances of
         /// that type.
         /// </summary>
         public static SharedParameterDefinition m_bom { get; } = ( "m_bom"
           , new Guid( "4c6a856b-b60d-4f13-981f-a9d042ae37ce" )
         , ParameterSource.Type );

         /// <summary>
         /// Unlike m_bom just above, which is a Type parameter, this one is Instance, so placed
         /// elements of one type can hold different m_bom_group values.
         /// </summary>
         public static SharedParameterDefinition m_bom_group { get; } = ( "m_bom_group"
           , new Guid( "1a7c7b2c-a855-4b9d-b0e2-f595a4e0020c" )
         , ParameterSource.Instance );

         /// <summary>
         /// This is a Type parameter: one value per element type, shared by all its instances.
         /// </summary>
         public static SharedParameterDefinition m_content_name { get; } = ( "m_content_name"
           , new Guid( "b17d7a1f-8594-4325-a796-2aa0d311a942" )
         , ParameterSource.Type );

         /// <summary>
         /// This is a Type parameter, so the value is shared across all instances of a type.
         /// </summary>
         public static SharedParameterDefinition m_cut { get; } = ( "m_cut"
           , new Guid( "f8bf49d7-f398-4866-b4a7-6789309dd0ec" )
         , ParameterSource.Type );

         /// <summary>
         /// This is stored on the element type rather than on each instance.
         /// </summary>
         public static SharedParameterDefinition m_fabpro_id { get; } = ( "m_fabpro_id"
           , new Guid( "0bf777d5-02bf-4134-a8ac-aaa983d2d084" )
         , ParameterSource.Type );

         /// <summary>
         /// An Instance parameter between Type neighbours. m_insulation_gauge,
         /// m_part_material_gauge and m_hanger_part_gauge are separate parameters with their own
         /// names and Guids.
         /// </summary>
         public static SharedParameterDefinition m_gauge { get; } = ( "m_gauge"
           , new Guid( "467ba2ad-bcce-47b2-97b8-9d3d006425b9" )
         , ParameterSource.Instance );

         /// <summary>
         /// This is stored on the type, so it applies to every instance of that type at once.
         /// </summary>
         public static SharedParameterDefinition m_ignore_content { get; } = ( "m_ignore_content"
           , new Guid( "41da2055-f518-4889-b0e0-359b89b9e310" )
         , ParameterSource.Type );

         /// <summary>
         /// Separate from m_gauge in both name and Guid. A value written through one is not seen
         /// through the other.
         /// </summary>
         public static SharedParameterDefinition m_insulation_gauge { get; } = ( "m_insulation_gauge"
           , new Guid( "7973a1da-c04d-440c-a190-dd5ce2baf218" )
         , ParameterSource.Instance );

         /// <summary>
         /// This is a Type parameter; all instances of the type see one value.
         /// </summary>
         public static SharedParameterDefinition m_joining_procedure_id { get; } = ( "m_joining_procedure_id"
           , new Guid( "96bb594e-3593-4270-bdf5-d0eeeed76f94" )
         , ParameterSource.Type );

         /// <summary>
         /// This is a Type parameter; all instances of the type see one value.
         /// </summary>
         public static SharedParameterDefinition m_joint { get; } = ( "m_joint"
           , new Guid( "f4fe6c84-a549-4459-9efc-f61f20d73b2e" )
         , ParameterSource.Type );

         /// <summary>
         /// The name string is m_manufacturer. m_hanger_manufacture, further down and spelled
         /// without the final r, is a different parameter with its own Guid.
         /// </summary>
         public static SharedParameterDefinition m_manufacturer { get; } = ( "m_manufacturer"
           , new Guid( "7036ff81-5287-4533-b902-e9c06c8a1487" )
         , ParameterSource.Instance );

         /// <summary>
         /// Stored on each element, while the neighbouring m_material_type_id is stored on the
         /// element type. The two values therefore come from different places: the instance for
         /// this one and its type for the other.
         /// </summary>
         public static SharedParameterDefinition m_material_abbreviation { get; } = ( "m_material_abbreviation"
           , new Guid( "2ba50fe0-9ff7-4f70-b1a5-aedd37475dea" )
         , ParameterSource.Instance );

         /// <summary>
         /// This is a Type parameter; all instances of the type see one value.
         /// </summary>
         public static SharedParameterDefinition m_material_type_id { get; } = ( "m_material_type_id"
           , new Guid( "0d1f0105-e353-419a-8775-a006a598f199" )
         , ParameterSource.Type );

         /// <summary>
         /// This name and GUID are also declared again below as m_point_status_new. Both properties
         /// resolve to the same shared parameter, so writes through either affect the same stored
         /// value.
         /// </summary>
         public static SharedParameterDefinition m_point_status { get; } = ( "m_point_status"
           , new Guid( "9e822881-39e0-4ab7-be4e-b2ef1e649bbe" )
         , ParameterSource.Instance );

         /// <summary>
         /// Distinct from m_hanger_system_abbreviation further down, which differs in both name and
         /// Guid.
         /// </summary>
         public static SharedParameterDefinition m_service_abbreviation { get; } = ( "m_service_abbreviation"
           , new Guid( "e6d61c2a-97b2-4c79-ad28-2e432670aead" )
         , ParameterSource.Instance );

         /// <summary>
         /// Stored per element. m_service_name and the m_service_color_* entries further down are
         /// separate parameters with their own Guids.
         /// </summary>
         public static SharedParameterDefinition m_service_type { get; } = ( "m_service_type"
           , new Guid( "220f645d-bb4e-45bf-9e5e-4b2a1d07c253" )
         , ParameterSource.Instance );

         /// <summary>
         /// m_specification and m_specification_abbreviation just below are two parameters. Writing
         /// one leaves the other unchanged.
         /// </summary>
         public static SharedParameterDefinition m_specification { get; } = ( "m_specification"
           , new Guid( "0b5a3156-52f3-46de-aac0-c991124394f6" )
         , ParameterSource.Instance );

         /// <summary>
         /// The abbreviation form of the specification entry, with its own Guid. Neither this nor
         /// m_specification is a Type parameter, so each is set per element.
         /// </summary>
         public static SharedParameterDefinition m_specification_abbreviation { get; } = ( "m_specification_abbreviation"
           , new Guid( "3b858533-fbbd-4928-a3bf-7545f8f8ea23" )
         , ParameterSource.Instance );

         /// <summary>
         /// One of several spool entries. m_spool_id, m_spool_name and the other m_spool_*
         /// definitions further down are separate parameters.
         /// </summary>
         public static SharedParameterDefinition m_spool_color { get; } = ( "m_spool_color"
           , new Guid( "2b42b93c-7508-423f-ae86-46bf47224a71" )
         , ParameterSource.Instance );

         /// <summary>
         /// An Instance parameter with its own Guid. Nothing in this file links it to
         /// m_manufacturer or to any other entry.
         /// </summary>
         public static SharedParameterDefinition m_vendor { get; } = ( "m_vendor"
           , new Guid( "7e6f5c3d-9a8d-4e12-aa3c-2f6d1b4e5f80" )
         , ParameterSource.Instance );

         /// <summary>
         /// Like every definition here, this one carries no unit and no storage type. Only the
         /// name, the Guid and the source are fixed in this file.
         /// </summary>
         public static SharedParameterDefinition m_weight { get; } = ( "m_weight"
           , new Guid( "994c1f3c-2d7f-4f9d-8c03-69f6ac774d37" )
         , ParameterSource.Instance );

         /// <summary>
         /// From here on, the remaining definitions in this class are Instance parameters, so each
         /// placed element keeps its own value.
         /// </summary>
         public static SharedParameterDefinition m_add_random_to_length { get; } = ( "m_add_random_to_length"
           , new Guid( "d6308e8b-46fa-46f7-a062-652540d17a68" )
         , ParameterSource.Instance );

         /// <summary>
         /// The anchor groups come in three forms: numbered _1, numbered _2, and unnumbered. Each
         /// form has its own GUIDs, so they are distinct parameters and none aliases another.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_connection_type { get; } = ( "m_anchor_1_connection_type"
           , new Guid( "6528e3b3-e7b3-4da2-854c-5bd943f8d3d8" )
         , ParameterSource.Instance );

         /// <summary>
         /// Second field of the anchor_1 group. m_anchor_2_description and m_anchor_description are
         /// separate parameters with different Guids.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_description { get; } = ( "m_anchor_1_description"
           , new Guid( "e90b96af-61ed-4501-97ec-9260d8b76d27" )
         , ParameterSource.Instance );

         /// <summary>
         /// Offset for the anchor_1 slot. anchor_1, anchor_2 and the unnumbered anchor each keep
         /// their own offset parameter.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_offset { get; } = ( "m_anchor_1_offset"
           , new Guid( "a3cc993e-c6fb-4403-b07b-20cabf8fac99" )
         , ParameterSource.Instance );

         /// <summary>
         /// Rule id for anchor_1. It is distinct from the plain m_rule_id further down, which has a
         /// different Guid.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_rule_id { get; } = ( "m_anchor_1_rule_id"
           , new Guid( "42af06fc-1351-4c14-a99e-948010a332df" )
         , ParameterSource.Instance );

         /// <summary>
         /// Rule name for anchor_1. The plain m_rule_name further down is a separate parameter with
         /// its own Guid.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_rule_name { get; } = ( "m_anchor_1_rule_name"
           , new Guid( "808b30b0-422f-430b-be8c-1c7e10a5e9ef" )
         , ParameterSource.Instance );

         /// <summary>
         /// The shape_* entries form a set per anchor: cube, cylinder, none, pyramid,
         /// trapezoidrevolve and triplecylinder. Each is a separate parameter with its own GUID.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_shape_cube { get; } = ( "m_anchor_1_shape_cube"
           , new Guid( "474c8fd8-4ff4-4a9a-b235-4ac04abc56af" )
         , ParameterSource.Instance );

         /// <summary>
         /// Second anchor_1 shape entry. Nothing in this file makes the shape entries exclusive of
         /// one another; each is stored on its own.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_shape_cylinder { get; } = ( "m_anchor_1_shape_cylinder"
           , new Guid( "a141fb99-1e41-429a-8eab-33f71d92ed3f" )
         , ParameterSource.Instance );

         /// <summary>
         /// The none shape is a parameter in its own right, with its own Guid, and it sits
         /// alongside the other shape entries.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_shape_none { get; } = ( "m_anchor_1_shape_none"
           , new Guid( "72d674a5-22f4-449b-afe4-25c434e2994a" )
         , ParameterSource.Instance );

         /// <summary>
         /// Fourth anchor_1 shape entry. The same six shapes repeat in the same order for anchor_2
         /// and for the unnumbered anchor.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_shape_pyramid { get; } = ( "m_anchor_1_shape_pyramid"
           , new Guid( "b7bdac8a-398e-4bda-aaad-8d689fc8856d" )
         , ParameterSource.Instance );

         /// <summary>
         /// The name is written as the single word trapezoidrevolve, with no underscore between its
         /// parts, and must be kept that way to match the stored name.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_shape_trapezoidrevolve { get; } = ( "m_anchor_1_shape_trapezoidrevolve"
           , new Guid( "475f47ee-6ef4-40ca-82e6-69650b6e87bd" )
         , ParameterSource.Instance );

         /// <summary>
         /// Last anchor_1 shape entry, also written as a single word.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_shape_triplecylinder { get; } = ( "m_anchor_1_shape_triplecylinder"
           , new Guid( "18b463f6-ff96-4b26-84cd-40c2bec7c093" )
         , ParameterSource.Instance );

         /// <summary>
         /// First of three structure entries for anchor_1: family, thickness and type.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_structure_family { get; } = ( "m_anchor_1_structure_family"
           , new Guid( "6f858c43-c706-4533-a17d-cfd79fb0dff2" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure thickness for anchor_1. m_strut_thickness, m_strap_thickness and
         /// m_part_material_thickness are unrelated parameters with other Guids.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_structure_thickness { get; } = ( "m_anchor_1_structure_thickness"
           , new Guid( "c6e45ef6-98bf-4e62-915f-c8c3521a3d3e" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure type for anchor_1. It is a different parameter from m_anchor_1_type just
         /// below, even though both names end in type.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_structure_type { get; } = ( "m_anchor_1_structure_type"
           , new Guid( "bfdb4e4a-e449-40a6-8631-3222147aa835" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the anchor_1 group. Its Guid differs from those of m_anchor_2_type and
         /// m_anchor_type.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_1_type { get; } = ( "m_anchor_1_type"
           , new Guid( "4dc7b211-571b-4608-b72d-367e1e21ef94" )
         , ParameterSource.Instance );

         /// <summary>
         /// This group mirrors the anchor_1 group field for field, with different GUIDs.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_connection_type { get; } = ( "m_anchor_2_connection_type"
           , new Guid( "e3566a6d-2e24-4fe9-b42d-15d7f7c7f476" )
         , ParameterSource.Instance );

         /// <summary>
         /// The anchor_2 counterpart of m_anchor_1_description.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_description { get; } = ( "m_anchor_2_description"
           , new Guid( "e2960ec6-0403-4015-a2ca-08012c1912ec" )
         , ParameterSource.Instance );

         /// <summary>
         /// Offset for anchor_2, kept apart from the anchor_1 offset by both name and Guid.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_offset { get; } = ( "m_anchor_2_offset"
           , new Guid( "5cef26d4-fae7-402e-8679-99804dd8d1e7" )
         , ParameterSource.Instance );

         /// <summary>
         /// The slot number in the name is the only textual difference from m_anchor_1_rule_id. The
         /// Guid is the identity Revit uses for the parameter.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_rule_id { get; } = ( "m_anchor_2_rule_id"
           , new Guid( "a33104ef-9045-4478-a131-8342ff333409" )
         , ParameterSource.Instance );

         /// <summary>
         /// Rule name for anchor_2, the second of the two numbered rule_name entries.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_rule_name { get; } = ( "m_anchor_2_rule_name"
           , new Guid( "e1e535ec-672d-4390-812b-8731a1fcae92" )
         , ParameterSource.Instance );

         /// <summary>
         /// First anchor_2 shape entry. It follows the same order as the anchor_1 shapes: cube,
         /// cylinder, none, pyramid, trapezoidrevolve, triplecylinder.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_shape_cube { get; } = ( "m_anchor_2_shape_cube"
           , new Guid( "fced5533-a8ea-4568-8a14-d0aec3422522" )
         , ParameterSource.Instance );

         /// <summary>
         /// anchor_2 cylinder shape, with a Guid of its own.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_shape_cylinder { get; } = ( "m_anchor_2_shape_cylinder"
           , new Guid( "fdfdc893-f6e0-4b8b-acb6-e438d26325ca" )
         , ParameterSource.Instance );

         /// <summary>
         /// anchor_2 none shape. It is a stored parameter like its siblings.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_shape_none { get; } = ( "m_anchor_2_shape_none"
           , new Guid( "8eda002e-c32c-4374-8b52-002093bf7e6d" )
         , ParameterSource.Instance );

         /// <summary>
         /// anchor_2 pyramid shape.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_shape_pyramid { get; } = ( "m_anchor_2_shape_pyramid"
           , new Guid( "08e92c4f-6c20-4331-ab6f-d5b56c67f7d5" )
         , ParameterSource.Instance );

         /// <summary>
         /// anchor_2 trapezoidrevolve shape. The one-word spelling matches the anchor_1 entry.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_shape_trapezoidrevolve { get; } = ( "m_anchor_2_shape_trapezoidrevolve"
           , new Guid( "d1909d13-c83f-410f-bcb2-bc7da5c5567e" )
         , ParameterSource.Instance );

         /// <summary>
         /// Last anchor_2 shape entry.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_shape_triplecylinder { get; } = ( "m_anchor_2_shape_triplecylinder"
           , new Guid( "a7271738-471c-4cef-ae90-2071dc29486a" )
         , ParameterSource.Instance );

         /// <summary>
         /// First of the anchor_2 structure entries: family, thickness and type, as in anchor_1.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_structure_family { get; } = ( "m_anchor_2_structure_family"
           , new Guid( "4d98d754-0270-4e0f-a27f-26f93937f14f" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure thickness for anchor_2.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_structure_thickness { get; } = ( "m_anchor_2_structure_thickness"
           , new Guid( "ab20b80d-f3c0-4136-8d0d-30edf61c9822" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure type for anchor_2, distinct from m_anchor_2_type just below.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_structure_type { get; } = ( "m_anchor_2_structure_type"
           , new Guid( "49ffd912-6cce-4f37-a15a-d9ae60031c14" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the anchor_2 group.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_2_type { get; } = ( "m_anchor_2_type"
           , new Guid( "aaf47747-aaae-46f7-ab39-4b975261cb41" )
         , ParameterSource.Instance );

         /// <summary>
         /// This unnumbered anchor group mirrors the numbered ones, except that it has no rule_name
         /// entry.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_connection_type { get; } = ( "m_anchor_connection_type"
           , new Guid( "4e0803ab-1ff2-45c4-9656-761ed1264d00" )
         , ParameterSource.Instance );

         /// <summary>
         /// Description for the unnumbered anchor. The name has no slot number, so it cannot be
         /// produced by putting a number into the numbered pattern.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_description { get; } = ( "m_anchor_description"
           , new Guid( "da58d32d-a3ad-453a-8fb3-78532e209b69" )
         , ParameterSource.Instance );

         /// <summary>
         /// Offset for the unnumbered anchor, separate from the two numbered offsets.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_offset { get; } = ( "m_anchor_offset"
           , new Guid( "e91fa587-1217-4d4c-b6ac-bc7bfd0deb0c" )
         , ParameterSource.Instance );

         /// <summary>
         /// Rule id for the unnumbered anchor. This group goes straight from rule_id to the shape
         /// entries.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_rule_id { get; } = ( "m_anchor_rule_id"
           , new Guid( "8bd09fe8-9151-4ba8-954a-ce3588ccaecc" )
         , ParameterSource.Instance );

         /// <summary>
         /// First shape entry of the unnumbered anchor, in the same order as the numbered groups.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_shape_cube { get; } = ( "m_anchor_shape_cube"
           , new Guid( "095f6e73-c692-4dd5-8c36-d4341dde35d2" )
         , ParameterSource.Instance );

         /// <summary>
         /// Unnumbered anchor cylinder shape.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_shape_cylinder { get; } = ( "m_anchor_shape_cylinder"
           , new Guid( "31712e45-4c8d-4be0-98da-8ca8d7e29ca8" )
         , ParameterSource.Instance );

         /// <summary>
         /// Unnumbered anchor none shape.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_shape_none { get; } = ( "m_anchor_shape_none"
           , new Guid( "27ba0ed5-e890-4981-82d6-138f4d28ba91" )
         , ParameterSource.Instance );

         /// <summary>
         /// Unnumbered anchor pyramid shape.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_shape_pyramid { get; } = ( "m_anchor_shape_pyramid"
           , new Guid( "bfa8a229-89c1-4f69-b07d-5af97c8799c7" )
         , ParameterSource.Instance );

         /// <summary>
         /// Unnumbered anchor trapezoidrevolve shape, again written as one word.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_shape_trapezoidrevolve { get; } = ( "m_anchor_shape_trapezoidrevolve"
           , new Guid( "36652ae9-bc8c-4fbf-b5b4-20428ee99576" )
         , ParameterSource.Instance );

         /// <summary>
         /// Last shape entry of the unnumbered anchor.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_shape_triplecylinder { get; } = ( "m_anchor_shape_triplecylinder"
           , new Guid( "c5ae61fb-66b3-4521-905e-295c901a56ca" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure family for the unnumbered anchor.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_structure_family { get; } = ( "m_anchor_structure_family"
           , new Guid( "9ece630b-a177-4551-aad7-1c56fc596c2c" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure thickness for the unnumbered anchor.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_structure_thickness { get; } = ( "m_anchor_structure_thickness"
           , new Guid( "cb5035d0-a8d7-4d68-97d2-653ab62d80e7" )
         , ParameterSource.Instance );

         /// <summary>
         /// Structure type for the unnumbered anchor.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_structure_type { get; } = ( "m_anchor_structure_type"
           , new Guid( "5aa4f030-a723-489f-9999-5a325bc522d2" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the unnumbered anchor group. Its name is a prefix of m_anchor_1_type and
         /// m_anchor_2_type, so any match on names must be exact rather than by prefix.
         /// </summary>
         internal static SharedParameterDefinition m_anchor_type { get; } = ( "m_anchor_type"
           , new Guid( "84deb06e-6d52-4212-81b8-85ea1c4d8779" )
         , ParameterSource.Instance );

         /// <summary>
         /// An Instance parameter. The name is plural, but this file sets no format for how several
         /// ids share one value.
         /// </summary>
         internal static SharedParameterDefinition m_child_ids { get; } = ( "m_child_ids"
           , new Guid( "030c5fad-ebba-487f-b907-6b9ac1947bd3" )
         , ParameterSource.Instance );

         /// <summary>
         /// Plain cut length. It is separate from m_cut, a Type parameter, and from the
         /// m_rod_*_cut_length and m_strut_cut_length entries.
         /// </summary>
         internal static SharedParameterDefinition m_cut_length { get; } = ( "m_cut_length"
           , new Guid( "9c27dafb-e90a-42e3-81ee-4d687f7ad8c4" )
         , ParameterSource.Instance );

         /// <summary>
         /// Plain diameter, separate from m_rod_diameter, m_roller_diameter and m_anchor_diameter.
         /// </summary>
         internal static SharedParameterDefinition m_diameter { get; } = ( "m_diameter"
           , new Guid( "34ad3e80-9afb-4f36-92e4-9aa473dcbd80" )
         , ParameterSource.Instance );

         /// <summary>
         /// Stored per element. Its name and Guid differ from those of m_flip_strut and the other
         /// m_strut_* entries.
         /// </summary>
         internal static SharedParameterDefinition m_double_strut { get; } = ( "m_double_strut"
           , new Guid( "a9f3194f-a904-4c29-8f96-654e907a4fb3" )
         , ParameterSource.Instance );

         /// <summary>
         /// This file fixes only its name, Guid and Instance source, not the kind of value it
         /// holds.
         /// </summary>
         internal static SharedParameterDefinition m_family_version { get; } = ( "m_family_version"
           , new Guid( "d7748e1a-61a3-4393-aa59-f63bac4eb28b" )
         , ParameterSource.Instance );

         /// <summary>
         /// Separate from m_show_field_point further down, which has its own name and Guid.
         /// </summary>
         internal static SharedParameterDefinition m_field_point_size { get; } = ( "m_field_point_size"
           , new Guid( "8387e535-247c-4423-a07c-0a12db66348c" )
         , ParameterSource.Instance );

         /// <summary>
         /// Per-element entry whose name and Guid differ from those of m_double_strut.
         /// </summary>
         internal static SharedParameterDefinition m_flip_strut { get; } = ( "m_flip_strut"
           , new Guid( "962e18da-39aa-409c-8804-293bcf7a329f" )
         , ParameterSource.Instance );

         /// <summary>
         /// Instance parameter in the group that shares the m_hanger_ prefix.
         /// </summary>
         internal static SharedParameterDefinition m_hanger_set_id { get; } = ( "m_hanger_set_id"
           , new Guid( "695b9132-e20d-4631-8da8-1012f0430ffe" )
         , ParameterSource.Instance );

         /// <summary>
         /// Shares its name string with m_owner_id_new further down but not its Guid, so a lookup
         /// by name alone cannot tell the two apart.
         /// </summary>
         internal static SharedParameterDefinition m_owner_id { get; } = ( "m_owner_id"
           , new Guid( "feeb35f4-fc42-46fd-a9f3-46103533322d" )
         , ParameterSource.Instance );

         /// <summary>
         /// The rod groups follow the same scheme as the anchors: rod_1, rod_2 and unnumbered, each
         /// with the same five fields and its own GUIDs.
         /// </summary>
         internal static SharedParameterDefinition m_rod_1_anchor_extension { get; } = ( "m_rod_1_anchor_extension"
           , new Guid( "e72b15dd-34bd-4eb5-9cf1-cf190aec5054" )
         , ParameterSource.Instance );

         /// <summary>
         /// Cut length for rod_1, distinct from m_rod_cut_length and m_rod_2_cut_length.
         /// </summary>
         internal static SharedParameterDefinition m_rod_1_cut_length { get; } = ( "m_rod_1_cut_length"
           , new Guid( "cb3ffb84-2970-4146-a95f-4320a6f5745e" )
         , ParameterSource.Instance );

         /// <summary>
         /// Diameter for rod_1.
         /// </summary>
         internal static SharedParameterDefinition m_rod_1_diameter { get; } = ( "m_rod_1_diameter"
           , new Guid( "35c1288c-c970-418f-9638-3fa165822e31" )
         , ParameterSource.Instance );

         /// <summary>
         /// Lower extension for rod_1. It differs from the anchor extension above it in name and
         /// Guid.
         /// </summary>
         internal static SharedParameterDefinition m_rod_1_lower_extension { get; } = ( "m_rod_1_lower_extension"
           , new Guid( "a462caf7-d11a-4f00-bdcc-2e7b1404277d" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the rod_1 group.
         /// </summary>
         internal static SharedParameterDefinition m_rod_1_structure_id { get; } = ( "m_rod_1_structure_id"
           , new Guid( "e7889934-0428-4c2f-ae0c-6d2eb3068f58" )
         , ParameterSource.Instance );

         /// <summary>
         /// Opens the rod_2 group with the same five fields as rod_1, in the same order.
         /// </summary>
         internal static SharedParameterDefinition m_rod_2_anchor_extension { get; } = ( "m_rod_2_anchor_extension"
           , new Guid( "5274660d-6c9a-4e93-9b5e-719023373cf8" )
         , ParameterSource.Instance );

         /// <summary>
         /// Cut length for rod_2.
         /// </summary>
         internal static SharedParameterDefinition m_rod_2_cut_length { get; } = ( "m_rod_2_cut_length"
           , new Guid( "37d0a402-172e-4ce8-93e0-bbc23359ca50" )
         , ParameterSource.Instance );

         /// <summary>
         /// Diameter for rod_2.
         /// </summary>
         internal static SharedParameterDefinition m_rod_2_diameter { get; } = ( "m_rod_2_diameter"
           , new Guid( "1d3a0465-53d7-41e9-a232-1d551d19f54d" )
         , ParameterSource.Instance );

         /// <summary>
         /// Lower extension for rod_2.
         /// </summary>
         internal static SharedParameterDefinition m_rod_2_lower_extension { get; } = ( "m_rod_2_lower_extension"
           , new Guid( "30d34f05-fbbe-454b-bceb-28e8f1dfac2e" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the rod_2 group.
         /// </summary>
         internal static SharedParameterDefinition m_rod_2_structure_id { get; } = ( "m_rod_2_structure_id"
           , new Guid( "a1f7aa71-04e2-4f70-89da-ab2330acc066" )
         , ParameterSource.Instance );

         /// <summary>
         /// Opens the unnumbered rod group. Unlike the unnumbered anchor group, it has the same
         /// fields as the numbered ones.
         /// </summary>
         internal static SharedParameterDefinition m_rod_anchor_extension { get; } = ( "m_rod_anchor_extension"
           , new Guid( "8c9489c4-b53b-4341-a16d-1c349614ac4a" )
         , ParameterSource.Instance );

         /// <summary>
         /// Cut length for the unnumbered rod.
         /// </summary>
         internal static SharedParameterDefinition m_rod_cut_length { get; } = ( "m_rod_cut_length"
           , new Guid( "8be6af66-b678-448d-bee3-37b40ff7de18" )
         , ParameterSource.Instance );

         /// <summary>
         /// Diameter for the unnumbered rod. m_rod_size and m_hanger_rod_size are different
         /// parameters.
         /// </summary>
         internal static SharedParameterDefinition m_rod_diameter { get; } = ( "m_rod_diameter"
           , new Guid( "95d9ff16-5a5a-4aa1-ab16-88cfd7fb21a0" )
         , ParameterSource.Instance );

         /// <summary>
         /// Lower extension for the unnumbered rod.
         /// </summary>
         internal static SharedParameterDefinition m_rod_lower_extension { get; } = ( "m_rod_lower_extension"
           , new Guid( "59a1b4cf-14ac-45bf-9aa0-5f2f8c160388" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the unnumbered rod group.
         /// </summary>
         internal static SharedParameterDefinition m_rod_structure_id { get; } = ( "m_rod_structure_id"
           , new Guid( "fed71a2c-438a-44f0-a19a-0ebbf4669e96" )
         , ParameterSource.Instance );

         /// <summary>
         /// Separate from m_diameter and the rod diameters, with its own Guid.
         /// </summary>
         internal static SharedParameterDefinition m_roller_diameter { get; } = ( "m_roller_diameter"
           , new Guid( "c23a3aa5-d9ea-4bf4-b282-a691c22f4b56" )
         , ParameterSource.Instance );

         /// <summary>
         /// Plain rule id, not tied to any anchor slot.
         /// </summary>
         internal static SharedParameterDefinition m_rule_id { get; } = ( "m_rule_id"
           , new Guid( "39a0cb84-ae88-4a4c-9c43-d6ed2b7d5ca7" )
         , ParameterSource.Instance );

         /// <summary>
         /// Plain rule name. m_anchor_1_rule_name and m_anchor_2_rule_name are separate parameters.
         /// </summary>
         internal static SharedParameterDefinition m_rule_name { get; } = ( "m_rule_name"
           , new Guid( "9f69f416-c0f4-49a4-bb23-7302033560d1" )
         , ParameterSource.Instance );

         /// <summary>
         /// Kept apart from m_field_point_size by both name and Guid.
         /// </summary>
         internal static SharedParameterDefinition m_show_field_point { get; } = ( "m_show_field_point"
           , new Guid( "a5f99e0f-5cbe-48b2-a40e-cc371aa2ae59" )
         , ParameterSource.Instance );

         /// <summary>
         /// First of three strap entries: connection offset, thickness and width.
         /// </summary>
         internal static SharedParameterDefinition m_strap_connection_offset { get; } = ( "m_strap_connection_offset"
           , new Guid( "bef505af-493e-4df5-8ba7-6b4271dc2523" )
         , ParameterSource.Instance );

         /// <summary>
         /// Strap thickness, separate from m_strut_thickness.
         /// </summary>
         internal static SharedParameterDefinition m_strap_thickness { get; } = ( "m_strap_thickness"
           , new Guid( "4b74baad-471d-4012-8380-1c30941cf35f" )
         , ParameterSource.Instance );

         /// <summary>
         /// Strap width, separate from m_strut_width.
         /// </summary>
         internal static SharedParameterDefinition m_strap_width { get; } = ( "m_strap_width"
           , new Guid( "ce4c1234-95ca-406e-b081-72d06118a11e" )
         , ParameterSource.Instance );

         /// <summary>
         /// First of six strut entries. m_double_strut and m_flip_strut sit apart from them,
         /// earlier in the file.
         /// </summary>
         internal static SharedParameterDefinition m_strut_cut_length { get; } = ( "m_strut_cut_length"
           , new Guid( "f57fa51f-affc-4ed5-9497-a0e6a6ccb895" )
         , ParameterSource.Instance );

         /// <summary>
         /// Strut extension. Its name and Guid differ from the rod extension entries.
         /// </summary>
         internal static SharedParameterDefinition m_strut_extension { get; } = ( "m_strut_extension"
           , new Guid( "aa78a871-579a-4626-b4fa-7846f504d1e3" )
         , ParameterSource.Instance );

         /// <summary>
         /// Strut height.
         /// </summary>
         internal static SharedParameterDefinition m_strut_height { get; } = ( "m_strut_height"
           , new Guid( "e9ae5bb8-89e3-4b1f-8151-5f364e41c8ca" )
         , ParameterSource.Instance );

         /// <summary>
         /// Strut span between rods. m_hanger_rod_overall_span and the m_hanger_rod_span entries
         /// are separate parameters.
         /// </summary>
         internal static SharedParameterDefinition m_strut_span_between_rods { get; } = ( "m_strut_span_between_rods"
           , new Guid( "43f1dd9c-6113-4f44-866a-d7d9bd4d695d" )
         , ParameterSource.Instance );

         /// <summary>
         /// Strut thickness.
         /// </summary>
         internal static SharedParameterDefinition m_strut_thickness { get; } = ( "m_strut_thickness"
           , new Guid( "6d4472d0-f6f2-4ad3-9120-f5bc02cab673" )
         , ParameterSource.Instance );

         /// <summary>
         /// Closes the strut entries.
         /// </summary>
         internal static SharedParameterDefinition m_strut_width { get; } = ( "m_strut_width"
           , new Guid( "a101be09-237d-4a86-a582-1716a0783675" )
         , ParameterSource.Instance );

         /// <summary>
         /// Supported material, separate from m_material_name and m_material_abbreviation.
         /// </summary>
         internal static SharedParameterDefinition m_supported_material { get; } = ( "m_supported_material"
           , new Guid( "8aadfc68-a254-4783-b203-06833a6fa89a" )
         , ParameterSource.Instance );

         /// <summary>
         /// Supported service, separate from m_service_name and m_service_type.
         /// </summary>
         internal static SharedParameterDefinition m_supported_service { get; } = ( "m_supported_service"
           , new Guid( "8ce9a645-7fd9-45c6-a384-1b25b9c73598" )
         , ParameterSource.Instance );

         /// <summary>
         /// No value format is fixed here; only the name, the Guid and the Instance source are.
         /// </summary>
         internal static SharedParameterDefinition m_uploaded_time { get; } = ( "m_uploaded_time"
           , new Guid( "137a4ee0-973f-4511-991c-48f76f74c5e7" )
         , ParameterSource.Instance );

      /// <summary>
      /// These definitions sit at a shallower indent but are still members of the inner BIMPro
      /// class, because its closing brace comes only at the end of the file.
      /// </summary>
      internal static SharedParameterDefinition m_part_material_gauge { get; } = ( "m_part_material_gauge"
         , new Guid( "f42d7c67-074c-4e26-be10-26f8364ba600" )
       , ParameterSource.Instance );

      /// <summary>
      /// Thickness counterpart of m_part_material_gauge. m_hanger_part_thickness is a separate
      /// parameter.
      /// </summary>
      internal static SharedParameterDefinition m_part_material_thickness { get; } = ( "m_part_material_thickness"
         , new Guid( "609ed1e3-5344-4329-8718-1559fc9b9b69" )
       , ParameterSource.Instance );

      /// <summary>
      /// An Instance entry with no ties to its neighbours in this file.
      /// </summary>
      internal static SharedParameterDefinition m_print_setting { get; } = ( "m_print_setting"
         , new Guid( "a6e835a6-263f-49ba-abe6-1793ff6fcdbf" )
       , ParameterSource.Instance );

      /// <summary>
      /// The FAB_* entries keep upper-case letters in their parameter names. The name strings must
      /// be matched exactly as written, including case.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_budget { get; } = ( "m_FAB_budget"
         , new Guid( "756d3d91-2cec-4d61-924e-3366aeedc50a" )
       , ParameterSource.Instance );

      /// <summary>
      /// Second of the m_FAB_ entries. Like the others it keeps the capital FAB in its stored name.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_estimated_time_left { get; } = ( "m_FAB_estimated_time_left"
         , new Guid( "24468ded-af5c-4101-85de-5aac499288d8" )
       , ParameterSource.Instance );

      /// <summary>
      /// Separate from m_FAB_estimated_time_left just above, with a different Guid.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_hours_left { get; } = ( "m_FAB_hours_left"
         , new Guid( "75c6cb0e-2f34-4313-9f27-0e8891821ddf" )
       , ParameterSource.Instance );

      /// <summary>
      /// A count stored as a parameter. This file sets no numeric type for it.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_work_items_count { get; } = ( "m_FAB_work_items_count"
         , new Guid( "3c65a3d1-c826-4b47-8634-9e16360f101c" )
       , ParameterSource.Instance );

      /// <summary>
      /// One of the m_FAB_ entries; its Guid differs from m_FAB_completed_on.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_due_date { get; } = ( "m_FAB_due_date"
         , new Guid( "016b9e93-5439-40c2-b083-d9cf664c5990" )
       , ParameterSource.Instance );

      /// <summary>
      /// Stored per element, next to m_FAB_due_date.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_completed_on { get; } = ( "m_FAB_completed_on"
         , new Guid( "d1214230-1888-404b-9bfc-f65b7f31cffa" )
       , ParameterSource.Instance );

      /// <summary>
      /// Sits among the m_FAB_ entries but is written in lower case, as m_maj_path.
      /// </summary>
      internal static SharedParameterDefinition m_maj_path { get; } = ( "m_maj_path"
         , new Guid( "ef28663e-c98a-4c43-aa69-9afcc5953006" )
       , ParameterSource.Instance );

      /// <summary>
      /// Distinct from m_status and m_point_status despite the shared status ending.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_status { get; } = ( "m_FAB_status"
         , new Guid( "6ade376f-02fc-470d-b974-2ed542021f8d" )
       , ParameterSource.Instance );

      /// <summary>
      /// Keeps the capital ITM in its stored name, like m_ITM_CID further down.
      /// </summary>
      internal static SharedParameterDefinition m_ITM_dimensions { get; } = ( "m_ITM_dimensions"
         , new Guid( "7ae39968-06e1-4802-a4a3-5e700697b677" )
       , ParameterSource.Instance );

      /// <summary>
      /// Another m_FAB_ entry with its own Guid.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_workflow { get; } = ( "m_FAB_workflow"
         , new Guid( "c607877c-eeac-4858-bb9c-935259897ebf" )
       , ParameterSource.Instance );

      /// <summary>
      /// Closes the m_FAB_ run. The name says percent, but this file sets no range for the value.
      /// </summary>
      internal static SharedParameterDefinition m_FAB_percent_complete { get; } = ( "m_FAB_percent_complete"
         , new Guid( "f1723703-2044-4cfd-acaa-ed1e22e57834" )
       , ParameterSource.Instance );

            /// <summary>
            /// The hanger_* block below is grouped by numbered slots. Anchors and points go 1 to 3,
            /// tiers 1 to 5, toughwires 1 to 2, and rods 1 to 3. Each slot has its own GUID, so
            /// adding a slot means adding a new definition with a new GUID rather than reusing one.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_boi { get; } = ( "m_hanger_boi"
            , new Guid( "8c6bbe27-0cfd-455f-ba5d-6cec0e75b713" )
            , ParameterSource.Instance );

            /// <summary>
            /// Sits next to m_hanger_boi and differs from it only in the last letter of the name,
            /// so the two strings must not be swapped.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_bop { get; } = ( "m_hanger_bop"
            , new Guid( "99927b8c-d916-4d02-9386-925e5ab95432" )
            , ParameterSource.Instance );

            /// <summary>
            /// Catalog name for hanger anchor 1. m_hanger_anchor_1_name further down is a separate
            /// parameter without the _catalog suffix.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_anchor_1_name_catalog { get; } = ( "m_hanger_anchor_1_name_catalog"
            , new Guid( "142aca71-75bd-40bf-9ca5-ee4c8d9bf760" )
            , ParameterSource.Instance );

            /// <summary>
            /// Catalog name for hanger anchor 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_anchor_2_name_catalog { get; } = ( "m_hanger_anchor_2_name_catalog"
            , new Guid( "986276da-0059-456d-8678-59734b6a0996" )
            , ParameterSource.Instance );

            /// <summary>
            /// Catalog name for hanger anchor 3, the last of the three numbered anchor slots.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_anchor_3_name_catalog { get; } = ( "m_hanger_anchor_3_name_catalog"
            , new Guid( "50607bce-b528-49fc-bc9a-8979c9076c12" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger name, separate from the plain m_name in the public block.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_name { get; } = ( "m_hanger_name"
            , new Guid( "0e9b1793-9c3f-4264-93ca-1da1d464e468" )
            , ParameterSource.Instance );

            /// <summary>
            /// Instance entry with its own Guid.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_associated_element_size { get; } = ( "m_hanger_associated_element_size"
            , new Guid( "76bbd9e3-b147-4557-925e-5b5478dceee6" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger description, separate from the plain m_description and from the point and
            /// tier descriptions.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_description { get; } = ( "m_hanger_description"
            , new Guid( "1f13f5e7-2173-4790-a977-210c2b1d68c4" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger hardware. Its quantity is a separate parameter just below.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_hardware { get; } = ( "m_hanger_hardware"
            , new Guid( "7c9f44b6-a10b-4674-9c5f-b5cebf21caf4" )
            , ParameterSource.Instance );

            /// <summary>
            /// Quantity paired with m_hanger_hardware by name only; nothing in this file links the
            /// two values.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_hardware_quantity { get; } = ( "m_hanger_hardware_quantity"
            , new Guid( "6f4d9af0-8afb-4557-9e59-935d6e0a8994" )
            , ParameterSource.Instance );

            /// <summary>
            /// First of four insulation insert entries: the insert itself, then quantity, type and
            /// size.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_insulation_insert { get; } = ( "m_hanger_insulation_insert"
            , new Guid( "59fc1dcf-dc2d-4d64-9d1f-456016b95739" )
            , ParameterSource.Instance );

            /// <summary>
            /// Insulation insert quantity.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_insulation_insert_quantity { get; } = ( "m_hanger_insulation_insert_quantity"
            , new Guid( "16d70af7-345c-4ca6-b4a2-2d1484a1458d" )
            , ParameterSource.Instance );

            /// <summary>
            /// Insulation insert type.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_insulation_insert_type { get; } = ( "m_hanger_insulation_insert_type"
            , new Guid( "ebc91b42-f37e-4235-96de-98bc22504257" )
            , ParameterSource.Instance );

            /// <summary>
            /// Insulation insert size.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_insulation_insert_size { get; } = ( "m_hanger_insulation_insert_size"
            , new Guid( "04cd2516-61ce-4946-aab5-fe31a4f02e43" )
            , ParameterSource.Instance );

            /// <summary>
            /// First of three point descriptions, numbered 1 to 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_point_1_description { get; } = ( "m_hanger_point_1_description"
            , new Guid( "2d6fec2c-d702-47bc-8ae9-69553499682e" )
            , ParameterSource.Instance );

            /// <summary>
            /// Description for hanger point 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_point_2_description { get; } = ( "m_hanger_point_2_description"
            , new Guid( "a093c0f7-f32e-48fd-bd51-a20359a51064" )
            , ParameterSource.Instance );

            /// <summary>
            /// Description for hanger point 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_point_3_description { get; } = ( "m_hanger_point_3_description"
            , new Guid( "c3125ae5-cf4f-4ed9-a02c-cb4145803eb7" )
            , ParameterSource.Instance );

            /// <summary>
            /// First of three point names, listed after all three descriptions rather than beside
            /// them.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_point_1_name { get; } = ( "m_hanger_point_1_name"
            , new Guid( "7ce7115f-2dd4-4831-8838-ef8ce70a0bb6" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for hanger point 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_point_2_name { get; } = ( "m_hanger_point_2_name"
            , new Guid( "d91113e8-2630-4a18-8a2c-883204cbfef8" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for hanger point 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_point_3_name { get; } = ( "m_hanger_point_3_name"
            , new Guid( "fa629cf8-dcb5-4014-8143-8db17059f70e" )
            , ParameterSource.Instance );

            /// <summary>
            /// Plural m_hanger_points, a separate parameter from the numbered point entries.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_points { get; } = ( "m_hanger_points"
            , new Guid( "50138be8-ecaf-4bba-8a62-e75b563d91cf" )
            , ParameterSource.Instance );

            /// <summary>
            /// Single elevation measured to floor. The structure variant just below is a different
            /// parameter.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_single_elevation_floor { get; } = ( "m_hanger_single_elevation_floor"
            , new Guid( "29063b8d-18a7-499c-a4ed-bf0eb89d2c82" )
            , ParameterSource.Instance );

            /// <summary>
            /// Single elevation measured to structure.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_single_elevation_structure { get; } = ( "m_hanger_single_elevation_structure"
            , new Guid( "964479be-f42f-40d7-a9e5-c11dfd2d6865" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger size, separate from m_size and m_hanger_rod_size.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_size { get; } = ( "m_hanger_size"
            , new Guid( "4a764cec-33e9-4018-9122-ec1cffb0a8ca" )
            , ParameterSource.Instance );

            /// <summary>
            /// Overall rod span, separate from the two m_hanger_rod_span entries.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_overall_span { get; } = ( "m_hanger_rod_overall_span"
            , new Guid( "b060807b-6d06-407f-9206-153a6e962306" )
            , ParameterSource.Instance );

            /// <summary>
            /// Insulation specification. m_specification is a different parameter.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_insulation_specification { get; } = ( "m_hanger_insulation_specification"
            , new Guid( "db8cc6d7-3560-484c-a325-5a4712025af7" )
            , ParameterSource.Instance );

            /// <summary>
            /// Insulation thickness for the hanger.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_insulation_thickness { get; } = ( "m_hanger_insulation_thickness"
            , new Guid( "b85b3cbb-d214-4797-be19-234389c22a27" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger part gauge. m_part_material_gauge is a different parameter.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_part_gauge { get; } = ( "m_hanger_part_gauge"
            , new Guid( "3395f308-3c8f-4201-9e3c-14a23b791a56" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger part thickness. m_part_material_thickness is a different parameter.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_part_thickness { get; } = ( "m_hanger_part_thickness"
            , new Guid( "efb8eb4e-9efa-45ea-9bc7-f876778795f8" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier entries run 1 to 5 for each field: description, distance_structure,
            /// elevation_Top, elevation_Bottom, extension_1 and extension_2. The same applies to
            /// length, offset, name, invert and clamps. The "Top" and "Bottom" capitals are part of
            /// the stored names.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_description { get; } = ( "m_hanger_tier_1_description"
            , new Guid( "8c2780af-9f86-4142-aa40-7d3583e60509" )
            , ParameterSource.Instance );

            /// <summary>
            /// Description for tier 2 of the five tiers.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_description { get; } = ( "m_hanger_tier_2_description"
            , new Guid( "e7e40c35-b389-4bdd-a9c6-9954671f0e90" )
            , ParameterSource.Instance );

            /// <summary>
            /// Description for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_description { get; } = ( "m_hanger_tier_3_description"
            , new Guid( "5d358aea-a5a5-4bde-bb06-eb59b48d0571" )
            , ParameterSource.Instance );

            /// <summary>
            /// Description for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_description { get; } = ( "m_hanger_tier_4_description"
            , new Guid( "e710d050-f76d-4557-aea6-c11bd88ab035" )
            , ParameterSource.Instance );

            /// <summary>
            /// Description for tier 5, the last tier slot.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_description { get; } = ( "m_hanger_tier_5_description"
            , new Guid( "abbb608c-4a3a-4673-9339-a916d953cf02" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the distance_structure run for tiers 1 to 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_distance_structure { get; } = ( "m_hanger_tier_1_distance_structure"
            , new Guid( "b7e8e132-c915-4281-8866-16560b8f2b00" )
            , ParameterSource.Instance );

            /// <summary>
            /// Distance to structure for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_distance_structure { get; } = ( "m_hanger_tier_2_distance_structure"
            , new Guid( "606bf6f3-e03f-42d9-b3aa-cd330ba0087a" )
            , ParameterSource.Instance );

            /// <summary>
            /// Distance to structure for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_distance_structure { get; } = ( "m_hanger_tier_3_distance_structure"
            , new Guid( "0c5edb2c-8966-432c-a59c-7e82e2463fa6" )
            , ParameterSource.Instance );

            /// <summary>
            /// Distance to structure for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_distance_structure { get; } = ( "m_hanger_tier_4_distance_structure"
            , new Guid( "70408874-4dc1-494d-b308-e6f1a0479aa1" )
            , ParameterSource.Instance );

            /// <summary>
            /// Distance to structure for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_distance_structure { get; } = ( "m_hanger_tier_5_distance_structure"
            , new Guid( "4a9f980c-aae9-4733-a1c9-169bc3587c2f" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the elevation_Top run. The capital T is part of the stored name.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_elevation_Top { get; } = ( "m_hanger_tier_1_elevation_Top"
            , new Guid( "7716ff60-fa0e-42ac-9269-eb59ea218c39" )
            , ParameterSource.Instance );

            /// <summary>
            /// Top elevation for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_elevation_Top { get; } = ( "m_hanger_tier_2_elevation_Top"
            , new Guid( "a03ddbe0-4139-4d95-b151-30a2688ce8af" )
            , ParameterSource.Instance );

            /// <summary>
            /// Top elevation for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_elevation_Top { get; } = ( "m_hanger_tier_3_elevation_Top"
            , new Guid( "fccae518-e311-4d12-9ae6-ad5aaf660517" )
            , ParameterSource.Instance );

            /// <summary>
            /// Top elevation for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_elevation_Top { get; } = ( "m_hanger_tier_4_elevation_Top"
            , new Guid( "a5b54bf6-b401-482b-8213-efa00324d527" )
            , ParameterSource.Instance );

            /// <summary>
            /// Top elevation for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_elevation_Top { get; } = ( "m_hanger_tier_5_elevation_Top"
            , new Guid( "d2f35d50-2aa4-46a7-83ba-0a23085f0298" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the elevation_Bottom run. The capital B is part of the stored name.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_elevation_Bottom { get; } = ( "m_hanger_tier_1_elevation_Bottom"
            , new Guid( "64af61f5-0db2-40bd-bcb7-cf8cf9879bce" )
            , ParameterSource.Instance );

            /// <summary>
            /// Bottom elevation for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_elevation_Bottom { get; } = ( "m_hanger_tier_2_elevation_Bottom"
            , new Guid( "8266a44c-2d78-41d4-b869-377410f4fa68" )
            , ParameterSource.Instance );

            /// <summary>
            /// Bottom elevation for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_elevation_Bottom { get; } = ( "m_hanger_tier_3_elevation_Bottom"
            , new Guid( "9cab5a6a-dc28-44a5-b809-0c1ff0995a68" )
            , ParameterSource.Instance );

            /// <summary>
            /// Bottom elevation for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_elevation_Bottom { get; } = ( "m_hanger_tier_4_elevation_Bottom"
            , new Guid( "185b6428-79f8-46cc-88ce-a856c808d958" )
            , ParameterSource.Instance );

            /// <summary>
            /// Bottom elevation for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_elevation_Bottom { get; } = ( "m_hanger_tier_5_elevation_Bottom"
            , new Guid( "64cc9fa8-ed9d-4096-b562-c6f1fa4be050" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the extension_1 run. Here the first number is the tier and the second is the
            /// extension.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_extension_1 { get; } = ( "m_hanger_tier_1_extension_1"
            , new Guid( "344f075b-4944-4d74-889f-1c1dfa88a8c3" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 2, extension 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_extension_1 { get; } = ( "m_hanger_tier_2_extension_1"
            , new Guid( "767c804c-7e2b-4b4b-8375-85c68ae4c810" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 3, extension 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_extension_1 { get; } = ( "m_hanger_tier_3_extension_1"
            , new Guid( "276e136f-b887-447e-a469-15a27374e2a1" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 4, extension 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_extension_1 { get; } = ( "m_hanger_tier_4_extension_1"
            , new Guid( "99110631-0119-4993-b638-22d1492cd176" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 5, extension 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_extension_1 { get; } = ( "m_hanger_tier_5_extension_1"
            , new Guid( "05963a3d-2212-48a2-a065-e1526b0a3078" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the extension_2 run, mirroring extension_1 with its own Guids.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_extension_2 { get; } = ( "m_hanger_tier_1_extension_2"
            , new Guid( "40eecdf3-f021-49e2-8111-177c2571afd5" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 2, extension 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_extension_2 { get; } = ( "m_hanger_tier_2_extension_2"
            , new Guid( "9390daf2-f0b0-4514-aa9f-38d54aa20718" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 3, extension 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_extension_2 { get; } = ( "m_hanger_tier_3_extension_2"
            , new Guid( "263fb617-015c-41e1-82c1-1b3933b04243" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 4, extension 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_extension_2 { get; } = ( "m_hanger_tier_4_extension_2"
            , new Guid( "e165965e-0bb1-4c3e-bf1c-c77e6039201d" )
            , ParameterSource.Instance );

            /// <summary>
            /// Tier 5, extension 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_extension_2 { get; } = ( "m_hanger_tier_5_extension_2"
            , new Guid( "708e57a4-32fd-435f-af51-bd57a9bbceb2" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the tier length run, one parameter per tier.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_length { get; } = ( "m_hanger_tier_1_length"
            , new Guid( "c7cca917-336f-469e-8d7c-9c7bc85dfbfc" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_length { get; } = ( "m_hanger_tier_2_length"
            , new Guid( "beac491a-1197-445a-a2fb-df3b3ef1b30a" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_length { get; } = ( "m_hanger_tier_3_length"
            , new Guid( "51d143a7-e3e9-4f4d-a8b2-f99562110f5a" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_length { get; } = ( "m_hanger_tier_4_length"
            , new Guid( "1c1f2a21-f7ff-46e8-b113-49c7cf1e40d1" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_length { get; } = ( "m_hanger_tier_5_length"
            , new Guid( "92d0eabb-6bff-49d0-ae17-7b9c233c9f52" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the tier offset run.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_offset { get; } = ( "m_hanger_tier_1_offset"
            , new Guid( "b69ce35f-3076-4293-83c7-01c73c9f25af" )
            , ParameterSource.Instance );

            /// <summary>
            /// Offset for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_offset { get; } = ( "m_hanger_tier_2_offset"
            , new Guid( "6602da99-6e2d-4971-8e9f-8ff7bf1f99a6" )
            , ParameterSource.Instance );

            /// <summary>
            /// Offset for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_offset { get; } = ( "m_hanger_tier_3_offset"
            , new Guid( "3589e6e6-41e3-4ff3-957a-1d0ee4ae0a95" )
            , ParameterSource.Instance );

            /// <summary>
            /// Offset for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_offset { get; } = ( "m_hanger_tier_4_offset"
            , new Guid( "63154520-72f2-4616-b6e0-f384122be244" )
            , ParameterSource.Instance );

            /// <summary>
            /// Offset for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_offset { get; } = ( "m_hanger_tier_5_offset"
            , new Guid( "51ae4e40-b1ae-4f0d-acea-22b9dbf5365d" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the tier name run.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_name { get; } = ( "m_hanger_tier_1_name"
            , new Guid( "dc8fcdfb-0341-461f-91da-c6e6c186fdea" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_name { get; } = ( "m_hanger_tier_2_name"
            , new Guid( "882025f3-1fa7-47a8-ace3-eca828c7315e" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_name { get; } = ( "m_hanger_tier_3_name"
            , new Guid( "439679df-e87a-4460-8ad6-c6511f649c67" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_name { get; } = ( "m_hanger_tier_4_name"
            , new Guid( "d242a84d-d12a-4d0d-8626-c4c95d196358" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_name { get; } = ( "m_hanger_tier_5_name"
            , new Guid( "914fc0e3-94d6-4ccc-9373-28d244db5acf" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the tier invert run, the last tier field before the toughwire entries.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_invert { get; } = ( "m_hanger_tier_1_invert"
            , new Guid( "0dfbfdba-b5e3-40d6-bc9e-a7ac7c84ce90" )
            , ParameterSource.Instance );

            /// <summary>
            /// Invert for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_invert { get; } = ( "m_hanger_tier_2_invert"
            , new Guid( "0b09f6be-3e46-4c44-9bcf-0db26844e438" )
            , ParameterSource.Instance );

            /// <summary>
            /// Invert for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_invert { get; } = ( "m_hanger_tier_3_invert"
            , new Guid( "00960dc8-74f3-4e86-93a2-b2ec7a28f72e" )
            , ParameterSource.Instance );

            /// <summary>
            /// Invert for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_invert { get; } = ( "m_hanger_tier_4_invert"
            , new Guid( "08bc395a-1b0d-4ffc-87df-c64ef87c1c48" )
            , ParameterSource.Instance );

            /// <summary>
            /// Invert for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_invert { get; } = ( "m_hanger_tier_5_invert"
            , new Guid( "b2d25a96-af0d-419b-91c6-006017d9b19a" )
            , ParameterSource.Instance );

            /// <summary>
            /// Opens toughwire 1 with six fields: attachment, attachment catalog, locking device,
            /// locking device catalog, length and size.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_1_attachment { get; } = ( "m_hanger_toughwire_1_attachment"
            , new Guid( "ab33dcb0-34e0-454c-b95d-e7c735a94e67" )
            , ParameterSource.Instance );

            /// <summary>
            /// Catalog counterpart of the toughwire 1 attachment, with its own Guid.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_1_attachment_catalog { get; } = ( "m_hanger_toughwire_1_attachment_catalog"
            , new Guid( "ddfe3e2b-f8ac-43d9-8e0f-db7b95e745e1" )
            , ParameterSource.Instance );

            /// <summary>
            /// Locking device for toughwire 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_1_locking_device { get; } = ( "m_hanger_toughwire_1_locking_device"
            , new Guid( "6cc1597c-449c-4d6d-adfb-8ed1b3e77721" )
            , ParameterSource.Instance );

            /// <summary>
            /// Catalog counterpart of the toughwire 1 locking device.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_1_locking_device_catalog { get; } = ( "m_hanger_toughwire_1_locking_device_catalog"
            , new Guid( "06d6edc1-4eba-4eb6-b35d-3b092b9ce588" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for toughwire 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_1_length { get; } = ( "m_hanger_toughwire_1_length"
            , new Guid( "1936c49c-6ea4-4a08-b597-f21023f72dc6" )
            , ParameterSource.Instance );

            /// <summary>
            /// Closes the toughwire 1 group.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_1_size { get; } = ( "m_hanger_toughwire_1_size"
            , new Guid( "bb2757bb-8a2b-4e8d-8ae0-a7592242b7e4" )
            , ParameterSource.Instance );

            /// <summary>
            /// Opens toughwire 2 with the same fields as toughwire 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_2_attachment { get; } = ( "m_hanger_toughwire_2_attachment"
            , new Guid( "967e9951-448b-448f-9040-5c27188026e6" )
            , ParameterSource.Instance );

            /// <summary>
            /// Catalog counterpart of the toughwire 2 attachment.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_2_attachment_catalog { get; } = ( "m_hanger_toughwire_2_attachment_catalog"
            , new Guid( "373ca725-125a-45bf-bcfa-29d09fb022c4" )
            , ParameterSource.Instance );

            /// <summary>
            /// Within toughwire 2, the locking_device_catalog definition is listed before
            /// locking_device. The order here has no effect, because each property is looked up by
            /// its own name and GUID.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_2_locking_device_catalog { get; } = ( "m_hanger_toughwire_2_locking_device_catalog"
            , new Guid( "d0a6f1b1-6303-4bd9-a637-8e56c6958717" )
            , ParameterSource.Instance );

            /// <summary>
            /// Locking device for toughwire 2, listed after its catalog entry.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_2_locking_device { get; } = ( "m_hanger_toughwire_2_locking_device"
            , new Guid( "f5a7c0df-1f5b-4236-b879-17b57028e5dd" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for toughwire 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_2_length { get; } = ( "m_hanger_toughwire_2_length"
            , new Guid( "36e09072-4511-429c-9415-4cc660302cd5" )
            , ParameterSource.Instance );

            /// <summary>
            /// Closes the toughwire 2 group.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_2_size { get; } = ( "m_hanger_toughwire_2_size"
            , new Guid( "bcf4a7f1-7fa5-4a35-ab9e-ee480b48e3bc" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger system abbreviation, separate from m_service_abbreviation.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_system_abbreviation { get; } = ( "m_hanger_system_abbreviation"
            , new Guid( "f038532f-0847-46e5-8643-b53f63491603" )
            , ParameterSource.Instance );

            /// <summary>
            /// Total strap length. The m_strap_* entries above are different parameters.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_total_strap_length { get; } = ( "m_hanger_total_strap_length"
            , new Guid( "c1b53b19-476c-4e95-a195-5512f9653595" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger type, separate from the anchor and structure type entries.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_type { get; } = ( "m_hanger_type"
            , new Guid( "ec2f447d-e514-4a2d-8841-e0987fe353b7" )
            , ParameterSource.Instance );

            /// <summary>
            /// Plural cut_lengths for hanger rod 1. m_rod_1_cut_length is a different parameter.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_1_cut_lengths { get; } = ( "m_hanger_rod_1_cut_lengths"
            , new Guid( "1b4c88ec-958e-41d2-8361-05f4731eba45" )
            , ParameterSource.Instance );

            /// <summary>
            /// Cut lengths for hanger rod 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_2_cut_lengths { get; } = ( "m_hanger_rod_2_cut_lengths"
            , new Guid( "d9ceea4b-1ebc-4818-a476-5415feb10e03" )
            , ParameterSource.Instance );

            /// <summary>
            /// Cut lengths for hanger rod 3. Hanger rods run to three slots, while the plain rod
            /// groups stop at two.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_3_cut_lengths { get; } = ( "m_hanger_rod_3_cut_lengths"
            , new Guid( "6f2edf38-6be7-4978-8fc0-d606407f19c7" )
            , ParameterSource.Instance );

            /// <summary>
            /// A rod quantity stored per element. Nothing here ties it to how many rod slots hold
            /// values.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_quantity { get; } = ( "m_hanger_rod_quantity"
            , new Guid( "d54c5604-315a-4f6a-8fee-9881a7c27704" )
            , ParameterSource.Instance );

            /// <summary>
            /// Hanger rod size, separate from the plain m_rod_size in the public block.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_size { get; } = ( "m_hanger_rod_size"
            , new Guid( "728ffc88-3739-4b67-819a-5cd8da75ff09" )
            , ParameterSource.Instance );

            /// <summary>
            /// The property name uses an underscore because a C# identifier cannot contain a
            /// hyphen. The stored parameter name keeps the hyphen, "m_hanger_rod_span_1-2", and
            /// that string must stay as written.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_span_1_2 { get; } = ( "m_hanger_rod_span_1-2"
            , new Guid( "0e5bcbd8-2755-4cc1-a9ae-c73e04262a07" )
            , ParameterSource.Instance );

            /// <summary>
            /// As above, the identifier uses "2_3", but the parameter name is
            /// "m_hanger_rod_span_2-3".
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_span_2_3 { get; } = ( "m_hanger_rod_span_2-3"
            , new Guid( "ca0f3eb2-37b6-43b2-9d34-704599161c6c" )
            , ParameterSource.Instance );

            /// <summary>
            /// First of three upper attachment entries for hanger rods 1 to 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_1_upper_attachment { get; } = ( "m_hanger_rod_1_upper_attachment"
            , new Guid( "b1f6a6d1-8584-428d-80be-3c6502dfff04" )
            , ParameterSource.Instance );

            /// <summary>
            /// Upper attachment for hanger rod 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_2_upper_attachment { get; } = ( "m_hanger_rod_2_upper_attachment"
            , new Guid( "8d743be5-c81a-47c1-a1fd-d2f0ed592cb3" )
            , ParameterSource.Instance );

            /// <summary>
            /// Upper attachment for hanger rod 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_3_upper_attachment { get; } = ( "m_hanger_rod_3_upper_attachment"
            , new Guid( "292b6692-5126-4e7d-83bc-d0be61b8a502" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for hanger anchor 1. The _catalog variant near the top of the hanger block is a
            /// separate parameter.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_anchor_1_name { get; } = ( "m_hanger_anchor_1_name"
            , new Guid( "6fad7d2b-f61c-4c93-919e-613c95baf459" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for hanger anchor 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_anchor_2_name { get; } = ( "m_hanger_anchor_2_name"
            , new Guid( "93dfbecd-ad15-4537-9633-70da8e198f0a" )
            , ParameterSource.Instance );

            /// <summary>
            /// Name for hanger anchor 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_anchor_3_name { get; } = ( "m_hanger_anchor_3_name"
            , new Guid( "f867d1f9-f80d-4a3f-bd2b-ee3aa08b7deb" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length extension for hanger rod 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_1_length_extension { get; } = ( "m_hanger_rod_1_length_extension"
            , new Guid( "eddf45ff-a11d-40ae-ba41-08daec0747f8" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length extension for hanger rod 2. The rod 3 extension comes later, after the three
            /// length entries.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_2_length_extension { get; } = ( "m_hanger_rod_2_length_extension"
            , new Guid( "fd53cc48-3bf3-4115-813e-f895024980aa" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for hanger rod 1.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_1_length { get; } = ( "m_hanger_rod_1_length"
            , new Guid( "ffef2d90-f445-45d7-b62a-f31732abdf04" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for hanger rod 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_2_length { get; } = ( "m_hanger_rod_2_length"
            , new Guid( "9c78a3ca-f052-4d9e-b022-29247df85fd4" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length for hanger rod 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_3_length { get; } = ( "m_hanger_rod_3_length"
            , new Guid( "50abbe53-b007-4520-800b-ea2c78296a20" )
            , ParameterSource.Instance );

            /// <summary>
            /// Length extension for hanger rod 3, placed after the length entries rather than
            /// beside the other two extensions.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_rod_3_length_extension { get; } = ( "m_hanger_rod_3_length_extension"
            , new Guid( "1b10d780-7b73-40ee-b5a0-2eac5168568c" )
            , ParameterSource.Instance );

            /// <summary>
            /// Single toughwire wire component entry, not numbered like the two toughwire groups.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_toughwire_wire_component { get; } = ( "m_hanger_toughwire_wire_component"
            , new Guid( "9bc56afd-7832-48c0-b81e-f4c3b1f4bb00" )
            , ParameterSource.Instance );

            /// <summary>
            /// These two names do not use the "m_" prefix. They are matched exactly as written, in
            /// camel case.
            /// </summary>
            internal static SharedParameterDefinition directShapeProperties { get; } = ( "directShapeProperties"
            , new Guid( "3b788774-f618-483f-9bda-89d3278d47b2" )
            , ParameterSource.Instance );

            /// <summary>
            /// Camel case like directShapeProperties, and the Ds inside the name stays exactly as
            /// written.
            /// </summary>
            internal static SharedParameterDefinition alignedToDsProperties { get; } = ( "alignedToDsProperties"
            , new Guid( "79dd32ab-fe15-41b5-883a-edf466866e84" )
            , ParameterSource.Instance );

            /// <summary>
            /// Returns to the m_hanger_ prefix after the two camel-case names. Its name and Guid
            /// differ from alignedToDsProperties.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_linked_alignment_properties { get; } = ( "m_hanger_linked_alignment_properties"
            , new Guid( "3c2a0885-c5f2-4d8c-96c9-6f0dc001e246" )
            , ParameterSource.Instance );

            /// <summary>
            /// Starts the clamps run for tiers 1 to 5, placed apart from the other tier fields.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_1_clamps { get; } = ( "m_hanger_tier_1_clamps"
            , new Guid( "26cf4189-9f7a-4820-897c-a472cc534545" )
            , ParameterSource.Instance );

            /// <summary>
            /// Clamps for tier 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_2_clamps { get; } = ( "m_hanger_tier_2_clamps"
            , new Guid( "062428f8-1dd2-4ac9-8905-181cf89994a4" )
            , ParameterSource.Instance );

            /// <summary>
            /// Clamps for tier 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_3_clamps { get; } = ( "m_hanger_tier_3_clamps"
            , new Guid( "b09dfbd9-6ba4-4d3f-a3b2-6a9b3a00dc07" )
            , ParameterSource.Instance );

            /// <summary>
            /// Clamps for tier 4.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_4_clamps { get; } = ( "m_hanger_tier_4_clamps"
            , new Guid( "345a7e94-292e-4f49-b7e8-4ba12aea10e5" )
            , ParameterSource.Instance );

            /// <summary>
            /// Clamps for tier 5.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_tier_5_clamps { get; } = ( "m_hanger_tier_5_clamps"
            , new Guid( "da55f2e5-e18b-4992-9a86-524dea4ed7f2" )
            , ParameterSource.Instance );

            /// <summary>
            /// The stored name is m_hanger_manufacture, without a final r, and is distinct from
            /// m_manufacturer.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_manufacture { get; } = ( "m_hanger_manufacture"
         , new Guid( "722bacf8-d170-43b9-9358-93abe26387fa" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry in the hanger block with its own Guid.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_fig_number { get; } = ( "m_hanger_fig_number"
         , new Guid( "0e219f3b-e8f5-49fb-8501-447a80518ba3" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry in the hanger block with its own Guid.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_part_number { get; } = ( "m_hanger_part_number"
         , new Guid( "17f23ead-2a1f-4469-9efc-400cfc55b6b2" )
         , ParameterSource.Instance );

            /// <summary>
            /// Wire quantity, separate from m_hanger_rod_quantity and m_hanger_hardware_quantity.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_wire_quantity { get; } = ( "m_hanger_wire_quantity"
         , new Guid( "139e0b30-78e0-4784-b0da-bd66aba76188" )
         , ParameterSource.Instance );

            /// <summary>
            /// This GUID is written in upper case. Guid parsing ignores case, so it equals the same
            /// value in lower case. Rewriting it in lower case would not change which parameter it
            /// names.
            /// </summary>
            internal static SharedParameterDefinition m_ITM_CID { get; } = ( "m_ITM_CID"
         , new Guid( "79E4C407-902C-4720-9D4A-DFE40F84653E" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain level entry outside the hanger prefix. As an Instance parameter, each element
            /// keeps its own value.
            /// </summary>
            internal static SharedParameterDefinition m_level { get; } = ( "m_level"
         , new Guid( "1b6a0e64-f9bf-49ac-980c-2ec7c87a42b7" )
         , ParameterSource.Instance );

            /// <summary>
            /// This has the same name and GUID as m_point_id further down. Both properties resolve
            /// to one shared parameter, and writes through either land in the same value.
            /// </summary>
            internal static SharedParameterDefinition m_point_id_new { get; } = ( "m_point_id"
         , new Guid( "6e83452d-de48-46ba-a4da-bcf12c1297b7" )
         , ParameterSource.Instance );

            /// <summary>
            /// This has the same name and GUID as m_point_description below, so both refer to one
            /// shared parameter.
            /// </summary>
            internal static SharedParameterDefinition m_point_description_new { get; } = ( "m_point_description"
         , new Guid( "45546b33-edcf-4ca9-b2bf-fd1529e87f7c" )
         , ParameterSource.Instance );

            /// <summary>
            /// This has the same name and GUID as m_point_status above, so both refer to one shared
            /// parameter.
            /// </summary>
            internal static SharedParameterDefinition m_point_status_new { get; } = ( "m_point_status"
         , new Guid( "9e822881-39e0-4ab7-be4e-b2ef1e649bbe" )
         , ParameterSource.Instance );

            /// <summary>
            /// The _new suffix exists only in the C# identifier. The parameter name string is
            /// m_point_name with no suffix.
            /// </summary>
            internal static SharedParameterDefinition m_point_name_new { get; } = ( "m_point_name"
         , new Guid( "44d174b3-59da-473a-8be9-d3ac24f7b935" )
         , ParameterSource.Instance );

            /// <summary>
            /// This reuses the name "m_owner_id" but with a GUID different from the m_owner_id
            /// property above. Because Revit keys shared parameters by GUID, these two are separate
            /// parameters despite the shared name.
            /// </summary>
            internal static SharedParameterDefinition m_owner_id_new { get; } = ( "m_owner_id"
         , new Guid( "1d1fc14b-a71c-4b84-a6ea-9799fca0330e" )
         , ParameterSource.Instance );

            /// <summary>
            /// One of the m_point_ entries, with its own Guid.
            /// </summary>
            internal static SharedParameterDefinition m_point_layer { get; } = ( "m_point_layer"
         , new Guid( "6962734b-cb8e-426f-b8fb-18fce89b8650" )
         , ParameterSource.Instance );

            /// <summary>
            /// The name is written as the single word exportdate, and this file sets no date format
            /// for the value.
            /// </summary>
            internal static SharedParameterDefinition m_point_exportdate { get; } = ( "m_point_exportdate"
         , new Guid( "aa1b0320-b20e-45f4-b54d-a63db9159896" )
         , ParameterSource.Instance );

            /// <summary>
            /// The three custom point parameters are numbered 1 to 3. Each has its own GUID.
            /// </summary>
            internal static SharedParameterDefinition m_point_custom_pointparameter_1 { get; } = ( "m_point_custom_pointparameter_1"
         , new Guid( "2839f78e-9058-4cc0-8d60-00184b9c4254" )
         , ParameterSource.Instance );

            /// <summary>
            /// Second custom point parameter.
            /// </summary>
            internal static SharedParameterDefinition m_point_custom_pointparameter_2 { get; } = ( "m_point_custom_pointparameter_2"
         , new Guid( "5a6e29ec-9df3-4ee4-ab59-1e2afa324f0d" )
         , ParameterSource.Instance );

            /// <summary>
            /// Third and last custom point parameter.
            /// </summary>
            internal static SharedParameterDefinition m_point_custom_pointparameter_3 { get; } = ( "m_point_custom_pointparameter_3"
         , new Guid( "1c504a26-9134-4c3c-aa39-2fd96d851772" )
         , ParameterSource.Instance );

            /// <summary>
            /// The pointload entries are a total, loads 1 to 3, and distribution percents 1 to 3,
            /// each a separate parameter. Nothing in this file ties the total to the numbered
            /// loads.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_total { get; } = ( "m_hanger_pointload_total"
            , new Guid( "5dc2b5e8-48e0-4819-bf83-50b076966bca" )
            , ParameterSource.Instance );

            /// <summary>
            /// Load for slot 1 of three.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_1 { get; } = ( "m_hanger_pointload_1"
            , new Guid( "fc790835-c9e2-4a59-81a2-948677a6e67f" )
         , ParameterSource.Instance );

            /// <summary>
            /// Load for slot 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_2 { get; } = ( "m_hanger_pointload_2"
            , new Guid( "a5ea7dbd-51b7-48d5-913e-3bb410dad21f" )
           , ParameterSource.Instance );

            /// <summary>
            /// Load for slot 3.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_3 { get; } = ( "m_hanger_pointload_3"
            , new Guid( "e051ed89-8a4a-4c2c-9709-7ce8f89f58ed" )
           , ParameterSource.Instance );

            /// <summary>
            /// Distribution percent for slot 1. Nothing in this file requires the three percents to
            /// sum to any total.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_distribution_percent_1 { get; } = ( "m_hanger_pointload_distribution_percent_1"
            , new Guid( "2a19a8e7-43f2-4376-948e-3fe39376b854" )
           , ParameterSource.Instance );

            /// <summary>
            /// Distribution percent for slot 2.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_distribution_percent_2 { get; } = ( "m_hanger_pointload_distribution_percent_2"
            , new Guid( "a93cde4c-bf5b-4434-8d31-5671508e517b" )
           , ParameterSource.Instance );

            /// <summary>
            /// Distribution percent for slot 3, the last definition before the public block.
            /// </summary>
            internal static SharedParameterDefinition m_hanger_pointload_distribution_percent_3 { get; } = ( "m_hanger_pointload_distribution_percent_3"
            , new Guid( "cf122659-765f-4a6d-b2ef-9c2527fd4029" )
           , ParameterSource.Instance );

            /// <summary>
            /// The definitions from here to the end are public rather than internal, so they are
            /// reachable from outside the assembly through PropDefs.BIMPro. Renaming them can
            /// affect callers outside this assembly.
            /// </summary>
            public static SharedParameterDefinition m_anchor_area_of_influence { get; } = ( "m_anchor_area_of_influence"
         , new Guid( "57572600-873c-4c2d-8d6f-945d67f9bfda" )
         , ParameterSource.Instance );

            /// <summary>
            /// Declared public, but a member's accessibility domain is capped by its containing
            /// type. Since BIMPro is internal, this is reachable only where BIMPro itself is.
            /// </summary>
            public static SharedParameterDefinition m_anchor_diameter { get; } = ( "m_anchor_diameter"
         , new Guid( "41da35b0-0e26-4f4c-8e4a-3729d4ab16c1" )
         , ParameterSource.Instance );

            /// <summary>
            /// Anchor id, separate from the rule id entries of the anchor groups.
            /// </summary>
            public static SharedParameterDefinition m_anchor_id { get; } = ( "m_anchor_id"
         , new Guid( "f57093b5-f2e5-4658-9996-aa7866f45a5d" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry whose name is a substring of the area_of_influence names, so any
            /// match on names must be exact rather than by substring.
            /// </summary>
            public static SharedParameterDefinition m_area { get; } = ( "m_area"
         , new Guid( "4afaf079-db3f-4658-a386-3c204b14aa5d" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry with its own Guid.
            /// </summary>
            public static SharedParameterDefinition m_assembly_name { get; } = ( "m_assembly_name"
         , new Guid( "2e5fcd58-bc29-4f52-b573-4ef31509a89b" )
         , ParameterSource.Instance );

            /// <summary>
            /// Pairs by name with m_created_on, but the two are separate parameters.
            /// </summary>
            public static SharedParameterDefinition m_created_by { get; } = ( "m_created_by"
         , new Guid( "a010def0-2bc9-4119-b9e5-2932f546ffb7" )
         , ParameterSource.Instance );

            /// <summary>
            /// This file sets no date format for the value.
            /// </summary>
            public static SharedParameterDefinition m_created_on { get; } = ( "m_created_on"
         , new Guid( "73e69600-c8c0-47e9-8596-5b11a0707929" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry with its own Guid.
            /// </summary>
            public static SharedParameterDefinition m_customer { get; } = ( "m_customer"
         , new Guid( "bc6feb96-2c40-4024-a6cc-d0d0511cf600" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain description, separate from the many prefixed description entries.
            /// </summary>
            public static SharedParameterDefinition m_description { get; } = ( "m_description"
         , new Guid( "f8bf342d-a025-4410-9249-72ca6d053dc3" )
         , ParameterSource.Instance );

            /// <summary>
            /// Pairs by name with m_grid_name and m_grid_on_right_side. Each is its own parameter.
            /// </summary>
            public static SharedParameterDefinition m_distance_to_grid { get; } = ( "m_distance_to_grid"
         , new Guid( "7bb83edf-1e5a-44cd-9709-dd1405c9cd48" )
         , ParameterSource.Instance );

            /// <summary>
            /// First of four end_prep entries, numbered 1 to 4.
            /// </summary>
            public static SharedParameterDefinition m_end_prep_1 { get; } = ( "m_end_prep_1"
         , new Guid( "92bb2053-337b-4a2a-acba-338a11b016ef" )
         , ParameterSource.Instance );

            /// <summary>
            /// End prep 2.
            /// </summary>
            public static SharedParameterDefinition m_end_prep_2 { get; } = ( "m_end_prep_2"
         , new Guid( "3c80db93-085a-4920-bd96-8be3de795412" )
         , ParameterSource.Instance );

            /// <summary>
            /// End prep 3.
            /// </summary>
            public static SharedParameterDefinition m_end_prep_3 { get; } = ( "m_end_prep_3"
         , new Guid( "2a72734b-a02c-4835-b587-0522c47129a0" )
         , ParameterSource.Instance );

            /// <summary>
            /// End prep 4, the last of the run.
            /// </summary>
            public static SharedParameterDefinition m_end_prep_4 { get; } = ( "m_end_prep_4"
         , new Guid( "39b3dac3-6ab0-4069-907f-0ece25d441cc" )
         , ParameterSource.Instance );

            /// <summary>
            /// Grid name, listed after the end_prep entries.
            /// </summary>
            public static SharedParameterDefinition m_grid_name { get; } = ( "m_grid_name"
         , new Guid( "9a9df428-9d5f-4594-8a7f-c709489987ac" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry. This file sets no storage type for the value.
            /// </summary>
            public static SharedParameterDefinition m_grid_on_right_side { get; } = ( "m_grid_on_right_side"
         , new Guid( "e82fa87c-ca86-44f9-8c1b-0ac74ecc08d0" )
         , ParameterSource.Instance );

            /// <summary>
            /// Insulation name, separate from m_insulation_gauge and the hanger insulation entries.
            /// </summary>
            public static SharedParameterDefinition m_insulation_name { get; } = ( "m_insulation_name"
         , new Guid( "18fcd87e-d16e-4fab-8f2a-0f0855e8b2af" )
         , ParameterSource.Instance );

            /// <summary>
            /// First of three job entries: id, name and number.
            /// </summary>
            public static SharedParameterDefinition m_job_id { get; } = ( "m_job_id"
         , new Guid( "6ebfe233-cd0b-4a32-a64a-2edf1c0441f0" )
         , ParameterSource.Instance );

            /// <summary>
            /// Job name.
            /// </summary>
            public static SharedParameterDefinition m_job_name { get; } = ( "m_job_name"
         , new Guid( "6b73d8f2-5daf-4e93-aae7-c903803c106a" )
         , ParameterSource.Instance );

            /// <summary>
            /// Job number.
            /// </summary>
            public static SharedParameterDefinition m_job_number { get; } = ( "m_job_number"
         , new Guid( "e86b6856-f61f-4246-909e-1a7f3296450e" )
         , ParameterSource.Instance );

            /// <summary>
            /// Joint description. m_joint is a Type parameter, while this and the other m_joint_*
            /// entries are Instance.
            /// </summary>
            public static SharedParameterDefinition m_joint_description { get; } = ( "m_joint_description"
         , new Guid( "e916b2ed-8183-4754-8623-f99a1d699d23" )
         , ParameterSource.Instance );

            /// <summary>
            /// The Guid on this line is the parameter's own identity in Revit, not the value the
            /// parameter stores.
            /// </summary>
            public static SharedParameterDefinition m_joint_globally_unique_id { get; } = ( "m_joint_globally_unique_id"
         , new Guid( "b5723e73-abf8-4a28-a948-2386b0674dfb" )
         , ParameterSource.Instance );

            /// <summary>
            /// Joint material name, separate from m_material_name.
            /// </summary>
            public static SharedParameterDefinition m_joint_material_name { get; } = ( "m_joint_material_name"
         , new Guid( "181a31e7-aac0-46b1-a370-848645c827eb" )
         , ParameterSource.Instance );

            /// <summary>
            /// Joint size, separate from m_size.
            /// </summary>
            public static SharedParameterDefinition m_joint_size { get; } = ( "m_joint_size"
         , new Guid( "c0a3d98a-77a1-4eb1-b9e7-8ec1fcd66619" )
         , ParameterSource.Instance );

            /// <summary>
            /// Joint tag number, separate from the plain m_tag_number.
            /// </summary>
            public static SharedParameterDefinition m_joint_tag_number { get; } = ( "m_joint_tag_number"
         , new Guid( "77d1453c-824c-457f-abf0-01ed6fc7c83f" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain length, separate from the rod, tier and toughwire lengths.
            /// </summary>
            public static SharedParameterDefinition m_length { get; } = ( "m_length"
         , new Guid( "0bf8fb9c-825a-4cd6-9339-8fb5dd85c76e" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry with its own Guid.
            /// </summary>
            public static SharedParameterDefinition m_location { get; } = ( "m_location"
         , new Guid( "dae4c0ed-12c1-4ddc-b1ba-6e1be3279ff2" )
         , ParameterSource.Instance );

            /// <summary>
            /// Material name, separate from m_joint_material_name and m_supported_material.
            /// </summary>
            public static SharedParameterDefinition m_material_name { get; } = ( "m_material_name"
         , new Guid( "998a2839-7a37-460b-b344-ef53478fa4cc" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry with its own Guid.
            /// </summary>
            public static SharedParameterDefinition m_model_settings { get; } = ( "m_model_settings"
         , new Guid( "90939da0-84f8-4364-a0ef-052fc08b29f0" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain name, separate from the many prefixed name entries.
            /// </summary>
            public static SharedParameterDefinition m_name { get; } = ( "m_name"
         , new Guid( "30e3d240-b3d7-4d74-910f-4f95a67b593d" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry with its own Guid.
            /// </summary>
            public static SharedParameterDefinition m_notes { get; } = ( "m_notes"
         , new Guid( "69e748a6-1c37-423e-b696-599a2d57e35e" )
         , ParameterSource.Instance );

            /// <summary>
            /// Pairs by name with m_package_name, each with its own Guid.
            /// </summary>
            public static SharedParameterDefinition m_package_id { get; } = ( "m_package_id"
         , new Guid( "1fb09a61-4465-4c11-a3c7-c7311c9e1d58" )
         , ParameterSource.Instance );

            /// <summary>
            /// Package name.
            /// </summary>
            public static SharedParameterDefinition m_package_name { get; } = ( "m_package_name"
         , new Guid( "602a0215-e650-425f-a434-3c649e28c5cd" )
         , ParameterSource.Instance );

            /// <summary>
            /// The name suggests a file, but this file sets no path format for the value.
            /// </summary>
            public static SharedParameterDefinition m_pdf_file { get; } = ( "m_pdf_file"
         , new Guid( "6d3a70c5-d7fd-4d7c-8e0e-61d92e2c2381" )
         , ParameterSource.Instance );

            /// <summary>
            /// This has the same name and GUID as m_point_description_new above, so both refer to
            /// one shared parameter.
            /// </summary>
            public static SharedParameterDefinition m_point_description { get; } = ( "m_point_description"
         , new Guid( "45546b33-edcf-4ca9-b2bf-fd1529e87f7c" )
         , ParameterSource.Instance );

            /// <summary>
            /// This has the same name and GUID as m_point_id_new above, so both refer to one shared
            /// parameter.
            /// </summary>
            public static SharedParameterDefinition m_point_id { get; } = ( "m_point_id"
         , new Guid( "6e83452d-de48-46ba-a4da-bcf12c1297b7" )
         , ParameterSource.Instance );

            /// <summary>
            /// Point type, with no _new twin, unlike the point id and point description entries.
            /// </summary>
            public static SharedParameterDefinition m_point_type { get; } = ( "m_point_type"
         , new Guid( "3e7cc561-7872-4ab2-9d6b-a5318660f844" )
         , ParameterSource.Instance );

            /// <summary>
            /// Separate from m_add_random_to_length, which has a different name and Guid.
            /// </summary>
            public static SharedParameterDefinition m_random_length { get; } = ( "m_random_length"
         , new Guid( "04891f47-95a4-49c1-a639-1f73906d5885" )
         , ParameterSource.Instance );

            /// <summary>
            /// Rod extension length, separate from the m_rod_*_anchor_extension and
            /// m_rod_*_lower_extension entries.
            /// </summary>
            public static SharedParameterDefinition m_rod_extension_length { get; } = ( "m_rod_extension_length"
         , new Guid( "1c7c73df-2bf7-4607-8029-be3156767d0e" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain rod size, separate from m_hanger_rod_size.
            /// </summary>
            public static SharedParameterDefinition m_rod_size { get; } = ( "m_rod_size"
         , new Guid( "93c8a4d0-d65d-48f2-8c44-f536a3ca0930" )
         , ParameterSource.Instance );

            /// <summary>
            /// The name says ARGB, but this file gives no format for the value. Readers and writers
            /// elsewhere must agree on how the colour is stored.
            /// </summary>
            public static SharedParameterDefinition m_service_color_argb { get; } = ( "m_service_color_argb"
         , new Guid( "f7eba266-f751-4e3b-9126-0c43c3353e08" )
         , ParameterSource.Instance );

            /// <summary>
            /// Colour name, kept separate from m_service_color_argb.
            /// </summary>
            public static SharedParameterDefinition m_service_color_name { get; } = ( "m_service_color_name"
         , new Guid( "1557a25e-e5fe-4c0f-9b2c-c091170a40c8" )
         , ParameterSource.Instance );

            /// <summary>
            /// Service name, separate from m_service_type and m_service_abbreviation.
            /// </summary>
            public static SharedParameterDefinition m_service_name { get; } = ( "m_service_name"
         , new Guid( "a8fe1aeb-d764-4adc-82df-aac368721274" )
         , ParameterSource.Instance );

            /// <summary>
            /// Pairs by name with m_anchor_area_of_influence, but the two are separate parameters
            /// with different Guids.
            /// </summary>
            public static SharedParameterDefinition m_show_area_of_influence { get; } = ( "m_show_area_of_influence"
         , new Guid( "ca18578d-c679-4ae5-865c-f691f3287dd0" )
         , ParameterSource.Instance );

            /// <summary>
            /// First of four show_as entries: cut, hanger, joint and material.
            /// </summary>
            public static SharedParameterDefinition m_show_as_cut { get; } = ( "m_show_as_cut"
         , new Guid( "17d905ed-4cfd-4f48-ad5d-00c5ce20f103" )
         , ParameterSource.Instance );

            /// <summary>
            /// Show as hanger.
            /// </summary>
            public static SharedParameterDefinition m_show_as_hanger { get; } = ( "m_show_as_hanger"
         , new Guid( "ab45eb06-fdfd-4476-8065-8dd6a939e383" )
         , ParameterSource.Instance );

            /// <summary>
            /// Show as joint.
            /// </summary>
            public static SharedParameterDefinition m_show_as_joint { get; } = ( "m_show_as_joint"
         , new Guid( "8a85dd26-ac5f-4de7-a34e-03cf954e4921" )
         , ParameterSource.Instance );

            /// <summary>
            /// Show as material, the last of the run.
            /// </summary>
            public static SharedParameterDefinition m_show_as_material { get; } = ( "m_show_as_material"
         , new Guid( "aecea558-70b5-4d0c-a9d5-576216bbece7" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain size, separate from m_joint_size, m_hanger_size and m_hanger_rod_size.
            /// </summary>
            public static SharedParameterDefinition m_size { get; } = ( "m_size"
         , new Guid( "971058b7-aee7-40c5-be8c-4d8058b0aeb9" )
         , ParameterSource.Instance );

            /// <summary>
            /// Spool id, separate from m_spool_unique_id further down.
            /// </summary>
            public static SharedParameterDefinition m_spool_id { get; } = ( "m_spool_id"
         , new Guid( "0c77427c-d58e-4843-ab16-95f50a4cb9cf" )
         , ParameterSource.Instance );

            /// <summary>
            /// Spool map name, separate from m_spool_name.
            /// </summary>
            public static SharedParameterDefinition m_spool_map_name { get; } = ( "m_spool_map_name"
         , new Guid( "18e478af-e921-4224-be41-14a8feb8214c" )
         , ParameterSource.Instance );

            /// <summary>
            /// Spool name.
            /// </summary>
            public static SharedParameterDefinition m_spool_name { get; } = ( "m_spool_name"
         , new Guid( "5f8d57f6-bdb2-4b8f-b54b-617e3e44b24f" )
         , ParameterSource.Instance );

            /// <summary>
            /// Instance entry. This file sets no storage type for the value.
            /// </summary>
            public static SharedParameterDefinition m_spool_out_of_date { get; } = ( "m_spool_out_of_date"
         , new Guid( "923a2543-e053-4330-8113-ae13d4aae059" )
         , ParameterSource.Instance );

            /// <summary>
            /// This file sets no path format for the value.
            /// </summary>
            public static SharedParameterDefinition m_spool_sheet_settings_path { get; } = ( "m_spool_sheet_settings_path"
         , new Guid( "f988df7d-e4fb-4335-8f9c-26570a693706" )
         , ParameterSource.Instance );

            /// <summary>
            /// Spool unique id, distinct from m_spool_id in both name and Guid.
            /// </summary>
            public static SharedParameterDefinition m_spool_unique_id { get; } = ( "m_spool_unique_id"
         , new Guid( "f0ac8c75-dbbd-4669-8918-f624ef330eee" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain status, separate from m_point_status and m_FAB_status.
            /// </summary>
            public static SharedParameterDefinition m_status { get; } = ( "m_status"
         , new Guid( "3fe55085-a17d-4d09-8e86-c30fcd332221" )
         , ParameterSource.Instance );

            /// <summary>
            /// First of two support rod lengths. Here the number comes at the end of the name,
            /// unlike the rod_1 style used elsewhere.
            /// </summary>
            public static SharedParameterDefinition m_support_rod_length_1 { get; } = ( "m_support_rod_length_1"
         , new Guid( "1e75916e-672e-4387-b0b0-174d32ccccea" )
         , ParameterSource.Instance );

            /// <summary>
            /// Second support rod length.
            /// </summary>
            public static SharedParameterDefinition m_support_rod_length_2 { get; } = ( "m_support_rod_length_2"
         , new Guid( "74d8c153-583d-423d-8413-76e0783d5fde" )
         , ParameterSource.Instance );

            /// <summary>
            /// Plain tag number, separate from m_joint_tag_number.
            /// </summary>
            public static SharedParameterDefinition m_tag_number { get; } = ( "m_tag_number"
         , new Guid( "167bd396-a531-48aa-a80b-df757b2810e5" )
         , ParameterSource.Instance );

            /// <summary>
            /// The last definition in BIMPro. The braces that follow close BIMPro, PropDefs and the
            /// namespace, in that order.
            /// </summary>
            public static SharedParameterDefinition m_view_scale { get; } = ( "m_view_scale"
         , new Guid( "a4e2b6d3-a4a2-4a11-8320-977b7548ab61" )
         , ParameterSource.Instance );

      }
   }
}
