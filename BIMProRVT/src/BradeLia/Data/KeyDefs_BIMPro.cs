/*
 * Declares the lookup keys for BIMPro data as a nested static class inside the partial KeyDefs.
 * Shared-parameter keys are built by explicit conversion from a (GUID text, parameter name) tuple,
 * and hanger-property keys from a display-name string alone. Members with an initializer are
 * created once, when BIMPro is first used, and every read returns that same instance. Groupings
 * reflects over the public static properties and sorts them by exact declared type:
 * shared-parameter members add their GUIDs to one set, and hanger-property members add their
 * definitions to another. A new member's access and declared type therefore decide which set it
 * joins. A few expression-bodied members only return another member's instance, so they add
 * nothing new to either set.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace BradeLia.Data
{
    internal static partial class KeyDefs
    {
        /// <summary>
        /// Shared-parameter keys, each a GUID plus a parameter name. Groupings reads this class by
        /// reflection, so a member's declared type and its public access decide whether its GUID
        /// lands in BIMProSharedParamGuids.
        /// </summary>
        internal static class BIMPro
        {
            /// <summary>
            /// The first tuple item becomes the key's GUID, the value Groupings collects. The
            /// second item is the parameter name carried with it. Editing either string changes
            /// which shared parameter the key addresses, so treat these strings as stored
            /// identifiers rather than labels.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_bom { get; } = (KeyDefinition_SharedParam_BIMPro)("4c6a856b-b60d-4f13-981f-a9d042ae37ce", "m_bom");
            public static KeyDefinition_SharedParam_BIMPro m_bom_group { get; } = (KeyDefinition_SharedParam_BIMPro)("1a7c7b2c-a855-4b9d-b0e2-f595a4e0020c", "m_bom_group");
            /// <summary>
            /// m_cut is a different GUID and name from HangerWorksPro.CutLength (m_cut_length) and
            /// from the rod cut lengths. A value written through one of them is not read back
            /// through the others.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_cut { get; } = (KeyDefinition_SharedParam_BIMPro)("f8bf49d7-f398-4866-b4a7-6789309dd0ec", "m_cut");
            public static KeyDefinition_SharedParam_BIMPro m_gauge { get; } = (KeyDefinition_SharedParam_BIMPro)("467ba2ad-bcce-47b2-97b8-9d3d006425b9", "m_gauge");
            public static KeyDefinition_SharedParam_BIMPro m_ignore_content { get; } = (KeyDefinition_SharedParam_BIMPro)("41da2055-f518-4889-b0e0-359b89b9e310", "m_ignore_content");
            /// <summary>
            /// m_gauge, m_insulation_gauge and m_part_material_gauge are three separate keys, each
            /// with its own GUID. The shared word in their names links nothing in the code.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_insulation_gauge { get; } = (KeyDefinition_SharedParam_BIMPro)("7973a1da-c04d-440c-a190-dd5ce2baf218", "m_insulation_gauge");
            public static KeyDefinition_SharedParam_BIMPro m_joint { get; } = (KeyDefinition_SharedParam_BIMPro)("f4fe6c84-a549-4459-9efc-f61f20d73b2e", "m_joint");
            public static KeyDefinition_SharedParam_BIMPro m_manufacturer { get; } = (KeyDefinition_SharedParam_BIMPro)("7036ff81-5287-4533-b902-e9c06c8a1487", "m_manufacturer");
            public static KeyDefinition_SharedParam_BIMPro m_material_abbreviation { get; } = (KeyDefinition_SharedParam_BIMPro)("2ba50fe0-9ff7-4f70-b1a5-aedd37475dea", "m_material_abbreviation");
            /// <summary>
            /// Gauge and thickness for the part material are separate parameters. Setting one
            /// leaves the other as it was.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_part_material_gauge { get; } = (KeyDefinition_SharedParam_BIMPro)("f42d7c67-074c-4e26-be10-26f8364ba600", "m_part_material_gauge");
            public static KeyDefinition_SharedParam_BIMPro m_part_material_thickness { get; } = (KeyDefinition_SharedParam_BIMPro)("609ed1e3-5344-4329-8718-1559fc9b9b69", "m_part_material_thickness");
            /// <summary>
            /// The GUID text here is upper case, unlike its neighbours. Comparisons of the
            /// converted Guid values are unaffected. Only code that compares the raw text would
            /// need to ignore case.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_ITM_CID { get; } = (KeyDefinition_SharedParam_BIMPro)("79E4C407-902C-4720-9D4A-DFE40F84653E", "m_ITM_CID");
            /// <summary>
            /// m_point_status, m_FAB_status and FpStatus (m_status) carry three different GUIDs and
            /// names. Which one a caller touches depends only on the member chosen.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_point_status { get; } = (KeyDefinition_SharedParam_BIMPro)("9e822881-39e0-4ab7-be4e-b2ef1e649bbe", "m_point_status");
            public static KeyDefinition_SharedParam_BIMPro m_service_abbreviation { get; } = (KeyDefinition_SharedParam_BIMPro)("e6d61c2a-97b2-4c79-ad28-2e432670aead", "m_service_abbreviation");
            public static KeyDefinition_SharedParam_BIMPro m_service_type { get; } = (KeyDefinition_SharedParam_BIMPro)("220f645d-bb4e-45bf-9e5e-4b2a1d07c253", "m_service_type");
            public static KeyDefinition_SharedParam_BIMPro m_specification { get; } = (KeyDefinition_SharedParam_BIMPro)("0b5a3156-52f3-46de-aac0-c991124394f6", "m_specification");
            public static KeyDefinition_SharedParam_BIMPro m_specification_abbreviation { get; } = (KeyDefinition_SharedParam_BIMPro)("3b858533-fbbd-4928-a3bf-7545f8f8ea23", "m_specification_abbreviation");
            public static KeyDefinition_SharedParam_BIMPro m_spool_color { get; } = (KeyDefinition_SharedParam_BIMPro)("2b42b93c-7508-423f-ae86-46bf47224a71", "m_spool_color");
            /// <summary>
            /// FpSpoolWeight returns this same instance. Reflection therefore meets the GUID under
            /// two property names, and the hash set in Groupings keeps it once.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_weight { get; } = (KeyDefinition_SharedParam_BIMPro)("994c1f3c-2d7f-4f9d-8c03-69f6ac774d37", "m_weight");
            /// <summary>
            /// The m_FAB_ members that follow share a name prefix only. Each has its own GUID, and
            /// nothing here groups or orders them beyond their place in the source.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_FAB_workflow { get; } = (KeyDefinition_SharedParam_BIMPro)("c607877c-eeac-4858-bb9c-935259897ebf", "m_FAB_workflow");
            /// <summary>
            /// The property name and the parameter name differ here. Look this up by the string,
            /// not by the member name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_complete_percent { get; } = (KeyDefinition_SharedParam_BIMPro)("f1723703-2044-4cfd-acaa-ed1e22e57834", "m_FAB_percent_complete");
            /// <summary>
            /// Another status parameter, separate by GUID from m_point_status and FpStatus.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_FAB_status { get; } = (KeyDefinition_SharedParam_BIMPro)("6ade376f-02fc-470d-b974-2ed542021f8d", "m_FAB_status");
            public static KeyDefinition_SharedParam_BIMPro m_FAB_budget { get; } = (KeyDefinition_SharedParam_BIMPro)("756d3d91-2cec-4d61-924e-3366aeedc50a", "m_FAB_budget");
            public static KeyDefinition_SharedParam_BIMPro m_FAB_estimated_time_left { get; } = (KeyDefinition_SharedParam_BIMPro)("24468ded-af5c-4101-85de-5aac499288d8", "m_FAB_estimated_time_left");
            public static KeyDefinition_SharedParam_BIMPro m_FAB_hours_left { get; } = (KeyDefinition_SharedParam_BIMPro)("75c6cb0e-2f34-4313-9f27-0e8891821ddf", "m_FAB_hours_left");
            public static KeyDefinition_SharedParam_BIMPro m_FAB_work_items_count { get; } = (KeyDefinition_SharedParam_BIMPro)("3c65a3d1-c826-4b47-8634-9e16360f101c", "m_FAB_work_items_count");
            /// <summary>
            /// The two date-like keys m_FAB_due_date and m_FAB_completed_on are independent
            /// parameters. This class holds no rule linking their values.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_FAB_due_date { get; } = (KeyDefinition_SharedParam_BIMPro)("016b9e93-5439-40c2-b083-d9cf664c5990", "m_FAB_due_date");
            public static KeyDefinition_SharedParam_BIMPro m_FAB_completed_on { get; } = (KeyDefinition_SharedParam_BIMPro)("d1214230-1888-404b-9bfc-f65b7f31cffa", "m_FAB_completed_on");
            /// <summary>
            /// m_uploaded_time is kept apart from the FAB block and from FpCreatedOn. Each is
            /// addressed only through its own GUID.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_uploaded_time { get; } = (KeyDefinition_SharedParam_BIMPro)("137a4ee0-973f-4511-991c-48f76f74c5e7", "m_uploaded_time");
            /// <summary>
            /// Each GUID here must stay unique unless two members are meant to name the same shared
            /// parameter. Groupings dedupes by GUID, so a collision hides one of them.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_vendor { get; } = (KeyDefinition_SharedParam_BIMPro)("7e6f5c3d-9a8d-4e12-aa3c-2f6d1b4e5f80", "m_vendor");
            /// <summary>
            /// Uses the parameter name m_owner_id but a different GUID from FpOwnerId. The two are
            /// separate shared parameters that share a name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_owner_id_new { get; } = (KeyDefinition_SharedParam_BIMPro)("1d1fc14b-a71c-4b84-a6ea-9799fca0330e", "m_owner_id");
            /// <summary>
            /// Same GUID and name as FpPointId. Both refer to one shared parameter, and Groupings
            /// counts it once.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_point_id_new { get; } = (KeyDefinition_SharedParam_BIMPro)("6e83452d-de48-46ba-a4da-bcf12c1297b7", "m_point_id");
            /// <summary>
            /// The total and the three per-point loads below belong together; the three
            /// distribution percents pair with them by suffix 1 to 3.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_total { get; } = (KeyDefinition_SharedParam_BIMPro)("5dc2b5e8-48e0-4819-bf83-50b076966bca", "m_hanger_pointload_total");
            /// <summary>
            /// Per-point loads 1 to 3 each have a distinct GUID. Code that loops over points has to
            /// choose the member for each index itself, because no index-to-key table exists here.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_1 { get; } = (KeyDefinition_SharedParam_BIMPro)("fc790835-c9e2-4a59-81a2-948677a6e67f", "m_hanger_pointload_1");
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_2 { get; } = (KeyDefinition_SharedParam_BIMPro)("a5ea7dbd-51b7-48d5-913e-3bb410dad21f", "m_hanger_pointload_2");
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_3 { get; } = (KeyDefinition_SharedParam_BIMPro)("e051ed89-8a4a-4c2c-9709-7ce8f89f58ed", "m_hanger_pointload_3");
            /// <summary>
            /// Distribution percent N pairs with pointload N only through the matching suffix.
            /// Renaming or renumbering one side breaks that pairing silently.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_distribution_percent_1 { get; } = (KeyDefinition_SharedParam_BIMPro)("2a19a8e7-43f2-4376-948e-3fe39376b854", "m_hanger_pointload_distribution_percent_1");
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_distribution_percent_2 { get; } = (KeyDefinition_SharedParam_BIMPro)("a93cde4c-bf5b-4434-8d31-5671508e517b", "m_hanger_pointload_distribution_percent_2");
            public static KeyDefinition_SharedParam_BIMPro m_hanger_pointload_distribution_percent_3 { get; } = (KeyDefinition_SharedParam_BIMPro)("cf122659-765f-4a6d-b2ef-9c2527fd4029", "m_hanger_pointload_distribution_percent_3");
            #region "BIMProHangerProperty"

            /// <summary>
            /// Hanger properties are identified by display name only. A changed string no longer
            /// matches the stored property.
            /// </summary>
            public static KeyDefinition_BIMProHangerProperty Ancillaries { get; } = (KeyDefinition_BIMProHangerProperty)"Ancillary List";

            /// <summary>
            /// The slash and the spaces are part of the display name. Because the key is the whole
            /// string, any change in spelling or case yields a different key.
            /// </summary>
            public static KeyDefinition_BIMProHangerProperty BottomOfPipeInsulationElevation { get; } = (KeyDefinition_BIMProHangerProperty)"Bottom Of Pipe/Insulation Elevation";

            /// <summary>
            /// The member is Dimensions but the stored name is "Dimension Data", so search by the
            /// string when tracing where it is read.
            /// </summary>
            public static KeyDefinition_BIMProHangerProperty Dimensions { get; } = (KeyDefinition_BIMProHangerProperty)"Dimension Data";

            /// <summary>
            /// "Group" is a name key and lands in HangerPropertyDefinitions, not in the GUID set.
            /// It has no tie to the m_bom_group shared parameter.
            /// </summary>
            public static KeyDefinition_BIMProHangerProperty Group { get; } = (KeyDefinition_BIMProHangerProperty)"Group";

            /// <summary>
            /// RodCount and RodDiameter are name keys, separate from the GUID-based rod parameters
            /// in HangerWorksPro.
            /// </summary>
            public static KeyDefinition_BIMProHangerProperty RodCount { get; } = (KeyDefinition_BIMProHangerProperty)"Rod Count";

            /// <summary>
            /// HangerWorksPro has a member with the same name, RodDiameter, but a different type
            /// and a GUID-based key. Qualify the class whenever either is meant.
            /// </summary>
            public static KeyDefinition_BIMProHangerProperty RodDiameter { get; } = (KeyDefinition_BIMProHangerProperty)"Rod Diameter";

            #endregion


            #region "KeyDefinition_SharedParam_BIMPro_Model"

            /// <summary>
            /// Model-level parameters follow. Many use a parameter name unlike the member name,
            /// e.g. FpDisplayBom maps to m_show_as_material.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro BIMProModelSettings { get; } = (KeyDefinition_SharedParam_BIMPro)("90939da0-84f8-4364-a0ef-052fc08b29f0", "m_model_settings");
            /// <summary>
            /// FpArea maps to m_area. The remaining model keys keep the same tuple form, and their
            /// names begin with Fp rather than the m_ names used above.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpArea { get; } = (KeyDefinition_SharedParam_BIMPro)("4afaf079-db3f-4658-a386-3c204b14aa5d", "m_area");
            /// <summary>
            /// Unlike its neighbours this getter builds a new definition on every read rather than
            /// returning one stored instance. Reference comparisons between two reads are not
            /// guaranteed to match.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpAttachmentDescription { get => (KeyDefinition_SharedParam_BIMPro)("84deb06e-6d52-4212-81b8-85ea1c4d8779", "m_anchor_type"); }
            /// <summary>
            /// Named m_anchor_id although the member says attachment; keep the string as it is.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpAttachmentId { get; } = (KeyDefinition_SharedParam_BIMPro)("f57093b5-f2e5-4658-9996-aa7866f45a5d", "m_anchor_id");
            /// <summary>
            /// FpCreatedBy and FpCreatedOn are a separate pair of parameters, distinct from
            /// m_uploaded_time and from the FAB completion keys.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpCreatedBy { get; } = (KeyDefinition_SharedParam_BIMPro)("a010def0-2bc9-4119-b9e5-2932f546ffb7", "m_created_by");
            public static KeyDefinition_SharedParam_BIMPro FpCreatedOn { get; } = (KeyDefinition_SharedParam_BIMPro)("73e69600-c8c0-47e9-8596-5b11a0707929", "m_created_on");
            public static KeyDefinition_SharedParam_BIMPro FpDescription { get; } = (KeyDefinition_SharedParam_BIMPro)("f8bf342d-a025-4410-9249-72ca6d053dc3", "m_description");
            public static KeyDefinition_SharedParam_BIMPro FpDisplayBom { get; } = (KeyDefinition_SharedParam_BIMPro)("aecea558-70b5-4d0c-a9d5-576216bbece7", "m_show_as_material");
            /// <summary>
            /// The four display flags each map to an m_show_as_ name. The word Display in the
            /// member name does not appear in the string.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpDisplayCutsheet { get; } = (KeyDefinition_SharedParam_BIMPro)("17d905ed-4cfd-4f48-ad5d-00c5ce20f103", "m_show_as_cut");
            public static KeyDefinition_SharedParam_BIMPro FpDisplayHangerBom { get; } = (KeyDefinition_SharedParam_BIMPro)("ab45eb06-fdfd-4476-8065-8dd6a939e383", "m_show_as_hanger");
            public static KeyDefinition_SharedParam_BIMPro FpDisplayJoint { get; } = (KeyDefinition_SharedParam_BIMPro)("8a85dd26-ac5f-4de7-a34e-03cf954e4921", "m_show_as_joint");
            /// <summary>
            /// Package id and package name are two keys with separate GUIDs. Keeping them
            /// consistent is up to the code that writes them.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpElementPackageId { get; } = (KeyDefinition_SharedParam_BIMPro)("1fb09a61-4465-4c11-a3c7-c7311c9e1d58", "m_package_id");
            public static KeyDefinition_SharedParam_BIMPro FpElementPackageName { get; } = (KeyDefinition_SharedParam_BIMPro)("602a0215-e650-425f-a434-3c649e28c5cd", "m_package_name");
            /// <summary>
            /// End preps are numbered 1 to 4 with no unnumbered form. Each suffix addresses its own
            /// parameter.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpEndPrep1 { get; } = (KeyDefinition_SharedParam_BIMPro)("92bb2053-337b-4a2a-acba-338a11b016ef", "m_end_prep_1");
            public static KeyDefinition_SharedParam_BIMPro FpEndPrep2 { get; } = (KeyDefinition_SharedParam_BIMPro)("3c80db93-085a-4920-bd96-8be3de795412", "m_end_prep_2");
            public static KeyDefinition_SharedParam_BIMPro FpEndPrep3 { get; } = (KeyDefinition_SharedParam_BIMPro)("2a72734b-a02c-4835-b587-0522c47129a0", "m_end_prep_3");
            public static KeyDefinition_SharedParam_BIMPro FpEndPrep4 { get; } = (KeyDefinition_SharedParam_BIMPro)("39b3dac3-6ab0-4069-907f-0ece25d441cc", "m_end_prep_4");
            /// <summary>
            /// Same GUID and name as HangerWorksPro.HangerName, so both refer to one shared
            /// parameter.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpHangerName { get; } = (KeyDefinition_SharedParam_BIMPro)("0e9b1793-9c3f-4264-93ca-1da1d464e468", "m_hanger_name");
            /// <summary>
            /// These rod keys use GUIDs different from the HangerWorksPro rod keys, such as
            /// m_rod_1_cut_length and m_rod_diameter. A value set through one family is invisible
            /// through the other.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpHangerRodExtensionLength { get; } = (KeyDefinition_SharedParam_BIMPro)("1c7c73df-2bf7-4607-8029-be3156767d0e", "m_rod_extension_length");
            public static KeyDefinition_SharedParam_BIMPro FpHangerRodLength1 { get; } = (KeyDefinition_SharedParam_BIMPro)("1e75916e-672e-4387-b0b0-174d32ccccea", "m_support_rod_length_1");
            public static KeyDefinition_SharedParam_BIMPro FpHangerRodLength2 { get; } = (KeyDefinition_SharedParam_BIMPro)("74d8c153-583d-423d-8413-76e0783d5fde", "m_support_rod_length_2");
            /// <summary>
            /// m_rod_size is a GUID key, separate from the "Rod Diameter" name key above.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpHangerRodSize { get; } = (KeyDefinition_SharedParam_BIMPro)("93c8a4d0-d65d-48f2-8c44-f536a3ca0930", "m_rod_size");
            public static KeyDefinition_SharedParam_BIMPro FpInsulationName { get; } = (KeyDefinition_SharedParam_BIMPro)("18fcd87e-d16e-4fab-8f2a-0f0855e8b2af", "m_insulation_name");
            /// <summary>
            /// FpJobId, FpJobName and FpJobNumber are three distinct parameters.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpJobId { get; } = (KeyDefinition_SharedParam_BIMPro)("6ebfe233-cd0b-4a32-a64a-2edf1c0441f0", "m_job_id");
            public static KeyDefinition_SharedParam_BIMPro FpJobName { get; } = (KeyDefinition_SharedParam_BIMPro)("6b73d8f2-5daf-4e93-aae7-c903803c106a", "m_job_name");
            /// <summary>
            /// Alias that returns the same instance as FpJobName, so no extra parameter exists.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpJobNameFamily { get => FpJobName; }
            /// <summary>
            /// FpJobNumberFamily returns this instance. Because that alias is also a public static
            /// property of the same declared type, Groupings reads it as well, and its hash set
            /// stores the GUID once.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpJobNumber { get; } = (KeyDefinition_SharedParam_BIMPro)("e86b6856-f61f-4246-909e-1a7f3296450e", "m_job_number");
            /// <summary>
            /// Alias of FpJobNumber, returning the same instance.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpJobNumberFamily { get => FpJobNumber; }
            public static KeyDefinition_SharedParam_BIMPro FpJointDescription { get; } = (KeyDefinition_SharedParam_BIMPro)("e916b2ed-8183-4754-8623-f99a1d699d23", "m_joint_description");
            /// <summary>
            /// The parameter name mentions a unique id. That is the value slot this key addresses,
            /// not the key's own GUID in the first tuple item.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpJointGuid { get; } = (KeyDefinition_SharedParam_BIMPro)("b5723e73-abf8-4a28-a948-2386b0674dfb", "m_joint_globally_unique_id");
            public static KeyDefinition_SharedParam_BIMPro FpJointMaterialName { get; } = (KeyDefinition_SharedParam_BIMPro)("181a31e7-aac0-46b1-a370-848645c827eb", "m_joint_material_name");
            public static KeyDefinition_SharedParam_BIMPro FpJointSize { get; } = (KeyDefinition_SharedParam_BIMPro)("c0a3d98a-77a1-4eb1-b9e7-8ec1fcd66619", "m_joint_size");
            /// <summary>
            /// m_joint_tag_number is separate from FpTagNumber (m_tag_number).
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpJointTag { get; } = (KeyDefinition_SharedParam_BIMPro)("77d1453c-824c-457f-abf0-01ed6fc7c83f", "m_joint_tag_number");
            public static KeyDefinition_SharedParam_BIMPro FpLength { get; } = (KeyDefinition_SharedParam_BIMPro)("0bf8fb9c-825a-4cd6-9339-8fb5dd85c76e", "m_length");
            public static KeyDefinition_SharedParam_BIMPro FpMaterialName { get; } = (KeyDefinition_SharedParam_BIMPro)("998a2839-7a37-460b-b344-ef53478fa4cc", "m_material_name");
            /// <summary>
            /// FpPDF addresses m_pdf_file, a name that differs from the member name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpPDF { get; } = (KeyDefinition_SharedParam_BIMPro)("6d3a70c5-d7fd-4d7c-8e0e-61d92e2c2381", "m_pdf_file");
            public static KeyDefinition_SharedParam_BIMPro FpPointDescription { get; } = (KeyDefinition_SharedParam_BIMPro)("45546b33-edcf-4ca9-b2bf-fd1529e87f7c", "m_point_description"); 
            /// <summary>
            /// Shares GUID and name with m_point_id_new.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpPointId { get; } = (KeyDefinition_SharedParam_BIMPro)("6e83452d-de48-46ba-a4da-bcf12c1297b7", "m_point_id");
            /// <summary>
            /// The parameter name is the bare m_name, not m_point_name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpPointName { get; } = (KeyDefinition_SharedParam_BIMPro)("30e3d240-b3d7-4d74-910f-4f95a67b593d", "m_name");
            /// <summary>
            /// Point type, description, id and name make up a set of point keys, each with its own
            /// GUID.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpPointType { get; } = (KeyDefinition_SharedParam_BIMPro)("3e7cc561-7872-4ab2-9d6b-a5318660f844", "m_point_type");
            public static KeyDefinition_SharedParam_BIMPro FpRandomLength { get; } = (KeyDefinition_SharedParam_BIMPro)("04891f47-95a4-49c1-a639-1f73906d5885", "m_random_length");
            /// <summary>
            /// FpServiceColorName and FpServiceColorRgb are separate parameters. Neither is derived
            /// from the other here.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpServiceColorName { get; } = (KeyDefinition_SharedParam_BIMPro)("1557a25e-e5fe-4c0f-9b2c-c091170a40c8", "m_service_color_name");
            /// <summary>
            /// The parameter name says argb while the member says Rgb; go by the string when
            /// reading or writing the value.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpServiceColorRgb { get; } = (KeyDefinition_SharedParam_BIMPro)("f7eba266-f751-4e3b-9126-0c43c3353e08", "m_service_color_argb");
            /// <summary>
            /// m_service_name is distinct from m_service_abbreviation and m_service_type above.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpServiceName { get; } = (KeyDefinition_SharedParam_BIMPro)("a8fe1aeb-d764-4adc-82df-aac368721274", "m_service_name");
            public static KeyDefinition_SharedParam_BIMPro FpSize { get; } = (KeyDefinition_SharedParam_BIMPro)("971058b7-aee7-40c5-be8c-4d8058b0aeb9", "m_size");
            /// <summary>
            /// FpSpoolId and FpSpoolUniqueId are different GUIDs and names. Reading one does not
            /// return the other.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpSpoolId { get; } = (KeyDefinition_SharedParam_BIMPro)("0c77427c-d58e-4843-ab16-95f50a4cb9cf", "m_spool_id");
            public static KeyDefinition_SharedParam_BIMPro FpSpoolName { get; } = (KeyDefinition_SharedParam_BIMPro)("5f8d57f6-bdb2-4b8f-b54b-617e3e44b24f", "m_spool_name");
            /// <summary>
            /// The member says SpoolMap but the parameter is m_spool_map_name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpSpoolMap { get; } = (KeyDefinition_SharedParam_BIMPro)("18e478af-e921-4224-be41-14a8feb8214c", "m_spool_map_name");
            public static KeyDefinition_SharedParam_BIMPro FpSpoolSettingsPath { get; } = (KeyDefinition_SharedParam_BIMPro)("f988df7d-e4fb-4335-8f9c-26570a693706", "m_spool_sheet_settings_path");
            public static KeyDefinition_SharedParam_BIMPro FpSpoolUniqueId { get; } = (KeyDefinition_SharedParam_BIMPro)("f0ac8c75-dbbd-4669-8918-f624ef330eee", "m_spool_unique_id");
            /// <summary>
            /// m_spool_out_of_date is an independent key. Nothing in this class sets or clears it
            /// when other spool keys change.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpSpoolOutOfDate { get; } = (KeyDefinition_SharedParam_BIMPro)("923a2543-e053-4330-8113-ae13d4aae059", "m_spool_out_of_date");
            /// <summary>
            /// Alias of m_weight rather than a parameter of its own.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpSpoolWeight { get => m_weight; }
            public static KeyDefinition_SharedParam_BIMPro FpStatus { get; } = (KeyDefinition_SharedParam_BIMPro)("3fe55085-a17d-4d09-8e86-c30fcd332221", "m_status");
            /// <summary>
            /// m_tag_number is used by FpTagNumber only. The joint tag has its own key.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpTagNumber { get; } = (KeyDefinition_SharedParam_BIMPro)("167bd396-a531-48aa-a80b-df757b2810e5", "m_tag_number");
            #endregion

            #region "BIMProAttachmentModel"
            /// <summary>
            /// Parameter name uses anchor wording for the area-of-influence diameter.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro AreaOfInfluenceDiameter { get; } = (KeyDefinition_SharedParam_BIMPro)("57572600-873c-4c2d-8d6f-945d67f9bfda", "m_anchor_area_of_influence");
            /// <summary>
            /// ShowAreaOfInfluence and AreaOfInfluenceDiameter are separate parameters, linked only
            /// by name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro ShowAreaOfInfluence { get; } = (KeyDefinition_SharedParam_BIMPro)("ca18578d-c679-4ae5-865c-f691f3287dd0", "m_show_area_of_influence");
            /// <summary>
            /// The member says Attachment while the name uses anchor. It differs by GUID from the
            /// HangerWorksPro anchor keys.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpAttachmentDiameter { get; } = (KeyDefinition_SharedParam_BIMPro)("41da35b0-0e26-4f4c-8e4a-3729d4ab16c1", "m_anchor_diameter");
            public static KeyDefinition_SharedParam_BIMPro FpCustomer { get; } = (KeyDefinition_SharedParam_BIMPro)("bc6feb96-2c40-4024-a6cc-d0d0511cf600", "m_customer");
            /// <summary>
            /// The member says DimensionToGridViewScale but the parameter is the bare m_view_scale.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpDimensionToGridViewScale { get; } = (KeyDefinition_SharedParam_BIMPro)("a4e2b6d3-a4a2-4a11-8320-977b7548ab61", "m_view_scale");
            public static KeyDefinition_SharedParam_BIMPro FpDistanceToGrid { get; } = (KeyDefinition_SharedParam_BIMPro)("7bb83edf-1e5a-44cd-9709-dd1405c9cd48", "m_distance_to_grid");
            public static KeyDefinition_SharedParam_BIMPro FpGridName { get; } = (KeyDefinition_SharedParam_BIMPro)("9a9df428-9d5f-4594-8a7f-c709489987ac", "m_grid_name");
            /// <summary>
            /// FpDistanceToGrid, FpGridName and FpGridOnRightSide are three separate grid keys.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpGridOnRightSide { get; } = (KeyDefinition_SharedParam_BIMPro)("e82fa87c-ca86-44f9-8c1b-0ac74ecc08d0", "m_grid_on_right_side");
            public static KeyDefinition_SharedParam_BIMPro FpLocation { get; } = (KeyDefinition_SharedParam_BIMPro)("dae4c0ed-12c1-4ddc-b1ba-6e1be3279ff2", "m_location");
            /// <summary>
            /// FpNotes maps to m_notes with a GUID used only here in this class.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpNotes { get; } = (KeyDefinition_SharedParam_BIMPro)("69e748a6-1c37-423e-b696-599a2d57e35e", "m_notes");
            /// <summary>
            /// Same GUID and name as BradeLia.OwnerId, but a different GUID from m_owner_id_new,
            /// which also uses the name m_owner_id.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpOwnerId { get; } = (KeyDefinition_SharedParam_BIMPro)("feeb35f4-fc42-46fd-a9f3-46103533322d", "m_owner_id");
            /// <summary>
            /// The member says spool number but the parameter is m_assembly_name.
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpSpoolNumber { get; } = (KeyDefinition_SharedParam_BIMPro)("2e5fcd58-bc29-4f52-b573-4ef31509a89b", "m_assembly_name");
            /// <summary>
            /// Print Setting is a text parameter that denotes which printer settings will be used for printing a sheet
            /// </summary>
            public static KeyDefinition_SharedParam_BIMPro FpPrintSetting { get; } = (KeyDefinition_SharedParam_BIMPro)("a6e835a6-263f-49ba-abe6-1793ff6fcdbf", "m_print_setting");


            #endregion
        }
    }

}
