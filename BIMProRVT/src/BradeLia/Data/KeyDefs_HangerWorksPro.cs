
/*
 * Declares the shared-parameter keys for hanger components as a nested static class of the partial
 * KeyDefs. It holds three parallel anchor sets, three parallel rod sets, and strap, strut and
 * roller keys. Each key is built by explicit conversion from a (GUID text, parameter name) tuple.
 * Each is an internal static auto-property, created once when the class is first used and returned
 * as the same instance on every read. Callers choose keys by member name, since no table maps an
 * anchor or rod number to its members. Most members share one declared type, and two reuse GUIDs
 * declared elsewhere in KeyDefs.
 */
namespace BradeLia.Data
{
    internal static partial class KeyDefs
    {
        #region "HangerWorksPro"
        /// <summary>
        /// Shared parameters for the hanger model. Members are internal, so the Groupings
        /// reflection, which asks for public members, finds none of them.
        /// </summary>
        internal static class HangerWorksPro
        {
            /// <summary>
            /// Three families of names follow: Anchor1, Anchor2 and an unnumbered Anchor. Each has
            /// its own GUIDs, so the number in the name must match the one being written.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1ConnectionType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("6528e3b3-e7b3-4da2-854c-5bd943f8d3d8", "m_anchor_1_connection_type");
            /// <summary>
            /// Description, offset and the rule keys below belong to anchor 1 only. The matching
            /// anchor 2 keys carry other GUIDs, so copying a value between anchors means reading
            /// one member and writing the other.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Description { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e90b96af-61ed-4501-97ec-9260d8b76d27", "m_anchor_1_description");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Offset { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a3cc993e-c6fb-4403-b07b-20cabf8fac99", "m_anchor_1_offset");
            /// <summary>
            /// Rule id and rule name are stored as two parameters. Nothing here keeps them in step
            /// when one changes.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1RuleId { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("42af06fc-1351-4c14-a99e-948010a332df", "m_anchor_1_rule_id");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1RuleName { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("808b30b0-422f-430b-be8c-1c7e10a5e9ef", "m_anchor_1_rule_name");
            /// <summary>
            /// One shape parameter per shape, each with its own GUID. Setting one does not clear
            /// the others.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Shape_Cube { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("474c8fd8-4ff4-4a9a-b235-4ac04abc56af", "m_anchor_1_shape_cube");
            /// <summary>
            /// Each shape key is its own parameter. Choosing a shape means writing the chosen key,
            /// and any code that wants the others cleared must write those too.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Shape_Cylinder { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a141fb99-1e41-429a-8eab-33f71d92ed3f", "m_anchor_1_shape_cylinder");
            /// <summary>
            /// Shape_None has a GUID of its own like the real shapes, so it is one more parameter
            /// in the set rather than the absence of one.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Shape_None { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("72d674a5-22f4-449b-afe4-25c434e2994a", "m_anchor_1_shape_none");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Shape_Pyramid { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("b7bdac8a-398e-4bda-aaad-8d689fc8856d", "m_anchor_1_shape_pyramid");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Shape_TrapezoidRevolve { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("475f47ee-6ef4-40ca-82e6-69650b6e87bd", "m_anchor_1_shape_trapezoidrevolve");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Shape_TripleCylinder { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("18b463f6-ff96-4b26-84cd-40c2bec7c093", "m_anchor_1_shape_triplecylinder");
            /// <summary>
            /// Structure family, thickness and type for anchor 1 are three separate keys.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1StructureFamily { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("6f858c43-c706-4533-a17d-cfd79fb0dff2", "m_anchor_1_structure_family");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1StructureThickness { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("c6e45ef6-98bf-4e62-915f-c8c3521a3d3e", "m_anchor_1_structure_thickness");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1StructureType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("bfdb4e4a-e449-40a6-8631-3222147aa835", "m_anchor_1_structure_type");
            /// <summary>
            /// m_anchor_1_type differs from the unnumbered m_anchor_type and from m_anchor_2_type
            /// by GUID as well as by name.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor1Type { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("4dc7b211-571b-4608-b72d-367e1e21ef94", "m_anchor_1_type");
            /// <summary>
            /// The anchor 2 set repeats every anchor 1 field under new GUIDs and names. A field
            /// added to one set needs its own counterpart added to the other.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2ConnectionType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e3566a6d-2e24-4fe9-b42d-15d7f7c7f476", "m_anchor_2_connection_type");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Description { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e2960ec6-0403-4015-a2ca-08012c1912ec", "m_anchor_2_description");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Offset { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("5cef26d4-fae7-402e-8679-99804dd8d1e7", "m_anchor_2_offset");
            /// <summary>
            /// Anchor 2 rule id and rule name follow the same split as for anchor 1.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2RuleId { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a33104ef-9045-4478-a131-8342ff333409", "m_anchor_2_rule_id");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2RuleName { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e1e535ec-672d-4390-812b-8731a1fcae92", "m_anchor_2_rule_name");
            /// <summary>
            /// Same shape set as Anchor1 but with separate GUIDs.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Shape_Cube { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("fced5533-a8ea-4568-8a14-d0aec3422522", "m_anchor_2_shape_cube");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Shape_Cylinder { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("fdfdc893-f6e0-4b8b-acb6-e438d26325ca", "m_anchor_2_shape_cylinder");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Shape_None { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("8eda002e-c32c-4374-8b52-002093bf7e6d", "m_anchor_2_shape_none");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Shape_Pyramid { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("08e92c4f-6c20-4331-ab6f-d5b56c67f7d5", "m_anchor_2_shape_pyramid");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Shape_TrapezoidRevolve { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("d1909d13-c83f-410f-bcb2-bc7da5c5567e", "m_anchor_2_shape_trapezoidrevolve");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Shape_TripleCylinder { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a7271738-471c-4cef-ae90-2071dc29486a", "m_anchor_2_shape_triplecylinder");
            /// <summary>
            /// Structure family, thickness and type for anchor 2, separate from those of anchor 1.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2StructureFamily { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("4d98d754-0270-4e0f-a27f-26f93937f14f", "m_anchor_2_structure_family");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2StructureThickness { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("ab20b80d-f3c0-4136-8d0d-30edf61c9822", "m_anchor_2_structure_thickness");
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2StructureType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("49ffd912-6cce-4f37-a15a-d9ae60031c14", "m_anchor_2_structure_type");
            /// <summary>
            /// Last key of the anchor 2 set.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Anchor2Type { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("aaf47747-aaae-46f7-ab39-4b975261cb41", "m_anchor_2_type");
            /// <summary>
            /// Unnumbered anchor set, separate from the numbered ones.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorConnectionType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("4e0803ab-1ff2-45c4-9656-761ed1264d00", "m_anchor_connection_type");
            /// <summary>
            /// The unnumbered anchor set has no rule id or rule name keys, unlike anchors 1 and 2.
            /// Code walking the three sets side by side finds no member for those two fields here.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorDescription { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("da58d32d-a3ad-453a-8fb3-78532e209b69", "m_anchor_description");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorOffset { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e91fa587-1217-4d4c-b6ac-bc7bfd0deb0c", "m_anchor_offset");
            /// <summary>
            /// Unnumbered shape keys use the same six shape suffixes as the numbered sets, each
            /// under its own GUID.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorShape_Cube { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("095f6e73-c692-4dd5-8c36-d4341dde35d2", "m_anchor_shape_cube");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorShape_Cylinder { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("31712e45-4c8d-4be0-98da-8ca8d7e29ca8", "m_anchor_shape_cylinder");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorShape_None { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("27ba0ed5-e890-4981-82d6-138f4d28ba91", "m_anchor_shape_none");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorShape_Pyramid { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("bfa8a229-89c1-4f69-b07d-5af97c8799c7", "m_anchor_shape_pyramid");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorShape_TrapezoidRevolve { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("36652ae9-bc8c-4fbf-b5b4-20428ee99576", "m_anchor_shape_trapezoidrevolve");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorShape_TripleCylinder { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("c5ae61fb-66b3-4521-905e-295c901a56ca", "m_anchor_shape_triplecylinder");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorStructureFamily { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("9ece630b-a177-4551-aad7-1c56fc596c2c", "m_anchor_structure_family");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorStructureThickness { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("cb5035d0-a8d7-4d68-97d2-653ab62d80e7", "m_anchor_structure_thickness");
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorStructureType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("5aa4f030-a723-489f-9999-5a325bc522d2", "m_anchor_structure_type");
            /// <summary>
            /// The name m_anchor_type is also used by BIMPro.FpAttachmentDescription, but under a
            /// different GUID. The two are separate shared parameters that share a name, so a
            /// lookup by name alone cannot tell them apart.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro AnchorType { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e2c6ee48-f5d7-4f84-a540-ce220e889220", "m_anchor_type");
            /// <summary>
            /// A shared parameter distinct from the HangerWorks family name "Double Strut".
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro DoubleStrut { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a9f3194f-a904-4c29-8f96-654e907a4fb3", "m_double_strut");
            /// <summary>
            /// m_flip_strut and m_double_strut are independent keys.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro FlipStrut { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("962e18da-39aa-409c-8804-293bcf7a329f", "m_flip_strut");
            /// <summary>
            /// Same GUID and name as BIMPro.FpHangerName.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro HangerName { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("0e9b1793-9c3f-4264-93ca-1da1d464e468", "m_hanger_name");
            /// <summary>
            /// m_hanger_set_id has a GUID used only here in this class.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro HangerSetId { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("695b9132-e20d-4631-8da8-1012f0430ffe", "m_hanger_set_id");
            /// <summary>
            /// The rod entries follow the same Rod1, Rod2 and unnumbered pattern as the anchors.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod1AnchorExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e72b15dd-34bd-4eb5-9cf1-cf190aec5054", "m_rod_1_anchor_extension");
            /// <summary>
            /// Rod 1 cut length differs in GUID from the unnumbered RodCutLength and from CutLength
            /// (m_cut_length) further down.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod1CutLength { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("cb3ffb84-2970-4146-a95f-4320a6f5745e", "m_rod_1_cut_length");
            /// <summary>
            /// Rod 1 diameter is a GUID key. The "Rod Diameter" name key in BIMPro is a different
            /// kind of key and does not resolve to it.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod1Diameter { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("35c1288c-c970-418f-9638-3fa165822e31", "m_rod_1_diameter");
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod1LowerExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a462caf7-d11a-4f00-bdcc-2e7b1404277d", "m_rod_1_lower_extension");
            /// <summary>
            /// Rod 1 structure id pairs with rod 1 only. Rod 2 and the unnumbered rod have their
            /// own.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod1StructureId { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e7889934-0428-4c2f-ae0c-6d2eb3068f58", "m_rod_1_structure_id");
            /// <summary>
            /// The rod 2 set mirrors the five rod 1 fields with separate GUIDs.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod2AnchorExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("5274660d-6c9a-4e93-9b5e-719023373cf8", "m_rod_2_anchor_extension");
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod2CutLength { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("37d0a402-172e-4ce8-93e0-bbc23359ca50", "m_rod_2_cut_length");
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod2Diameter { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("1d3a0465-53d7-41e9-a232-1d551d19f54d", "m_rod_2_diameter");
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod2LowerExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("30d34f05-fbbe-454b-bceb-28e8f1dfac2e", "m_rod_2_lower_extension");
            internal static KeyDefinition_SharedParam_HangerWorksPro Rod2StructureId { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a1f7aa71-04e2-4f70-89da-ab2330acc066", "m_rod_2_structure_id");
            /// <summary>
            /// The unnumbered rod set has all five rod fields, unlike the unnumbered anchor set,
            /// which lacks the rule keys.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro RodAnchorExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("8c9489c4-b53b-4341-a16d-1c349614ac4a", "m_rod_anchor_extension");
            internal static KeyDefinition_SharedParam_HangerWorksPro RodCutLength { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("8be6af66-b678-448d-bee3-37b40ff7de18", "m_rod_cut_length");
            /// <summary>
            /// Shares its member name with BIMPro.RodDiameter, but that member is a name-keyed
            /// hanger property. Qualify the class to be sure which one is used.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro RodDiameter { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("95d9ff16-5a5a-4aa1-ab16-88cfd7fb21a0", "m_rod_diameter");
            internal static KeyDefinition_SharedParam_HangerWorksPro RodLowerExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("59a1b4cf-14ac-45bf-9aa0-5f2f8c160388", "m_rod_lower_extension");
            internal static KeyDefinition_SharedParam_HangerWorksPro RodStructureId { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("fed71a2c-438a-44f0-a19a-0ebbf4669e96", "m_rod_structure_id");
            /// <summary>
            /// m_roller_diameter has no numbered variants.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro RollerDiameter { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("c23a3aa5-d9ea-4bf4-b282-a691c22f4b56", "m_roller_diameter");
            /// <summary>
            /// m_show_field_point is a separate key from the BIMPro show flags such as
            /// m_show_area_of_influence.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro ShowFieldPoint { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a5f99e0f-5cbe-48b2-a40e-cc371aa2ae59", "m_show_field_point");
            /// <summary>
            /// The three strap keys, connection offset, thickness and width, each address their own
            /// parameter.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro StrapConnectionOffset { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("bef505af-493e-4df5-8ba7-6b4271dc2523", "m_strap_connection_offset");
            internal static KeyDefinition_SharedParam_HangerWorksPro StrapThickness { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("4b74baad-471d-4012-8380-1c30941cf35f", "m_strap_thickness");
            internal static KeyDefinition_SharedParam_HangerWorksPro StrapWidth { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("ce4c1234-95ca-406e-b081-72d06118a11e", "m_strap_width");
            /// <summary>
            /// Same GUID and name as BradeLia.CutLength, under a different declared type.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro CutLength { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("9c27dafb-e90a-42e3-81ee-4d687f7ad8c4", "m_cut_length");
            /// <summary>
            /// The strut keys for extension, height, span, thickness and width are independent. No
            /// relation among their values is enforced here.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro StrutExtension { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("aa78a871-579a-4626-b4fa-7846f504d1e3", "m_strut_extension");
            internal static KeyDefinition_SharedParam_HangerWorksPro StrutHeight { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("e9ae5bb8-89e3-4b1f-8151-5f364e41c8ca", "m_strut_height");
            /// <summary>
            /// m_strut_span_between_rods is stored as its own parameter. It is not computed here
            /// from the rod keys.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro StrutSpanBetweenRods { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("43f1dd9c-6113-4f44-866a-d7d9bd4d695d", "m_strut_span_between_rods");
            internal static KeyDefinition_SharedParam_HangerWorksPro StrutThickness { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("6d4472d0-f6f2-4ad3-9120-f5bc02cab673", "m_strut_thickness");
            internal static KeyDefinition_SharedParam_HangerWorksPro StrutWidth { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("a101be09-237d-4a86-a582-1716a0783675", "m_strut_width");
            /// <summary>
            /// SupportedMaterial and SupportedService are separate keys. SupportedStraights, which
            /// follows, completes the supported trio under another declared type.
            /// </summary>
            internal static KeyDefinition_SharedParam_HangerWorksPro SupportedMaterial { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("8aadfc68-a254-4783-b203-06833a6fa89a", "m_supported_material");
            internal static KeyDefinition_SharedParam_HangerWorksPro SupportedService { get; } = (KeyDefinition_SharedParam_HangerWorksPro)("8ce9a645-7fd9-45c6-a384-1b25b9c73598", "m_supported_service");
            /// <summary>
            /// Declared as KeyDefinition_SharedParam_BradeLiaBIM, unlike its siblings, so code that
            /// filters this class by KeyDefinition_SharedParam_HangerWorksPro does not see it.
            /// </summary>
            internal static KeyDefinition_SharedParam_BradeLiaBIM SupportedStraights { get; } = (KeyDefinition_SharedParam_BradeLiaBIM)("6759909c-479f-4f84-9ebe-854dfb2e70ab", "m_supported_straights");
        }
        #endregion
    }
}
