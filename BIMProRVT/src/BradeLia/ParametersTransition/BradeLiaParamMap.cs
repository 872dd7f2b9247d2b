/*
 * Holds two lookup tables that relate each old BradeLia parameter key to its new key, in both
 * directions. An old key is either a GUID string or a parameter name joined to the suffix
 * "|BIMProFamilyParameter". A new key is a GUID string paired with a property name. The settings
 * upgraders look up a rule's old key in OldToNewParametersMap and copy the pair it returns into
 * that rule's property: Item1 goes into Key and Item2 into PropertyName.
 */
using System.Collections.Generic;

namespace BradeLia.ParametersTransition
{
    /// <summary>
    /// Static and holds only data, so each map is built once, when the type is first used, and is
    /// then shared by every caller. The fields are ordinary mutable dictionaries, so an entry added
    /// or removed at run time affects every later upgrade in the same process.
    /// </summary>
    internal static class BradeLiaParamMap
    {
        /// <summary>
        /// Maps an old parameter key to the tuple (new GUID key, new property name). The default
        /// string comparer is ordinal and case-sensitive, so a stored key must match exactly,
        /// including the "|BIMProFamilyParameter" suffix. For example,
        /// "Customer|BIMProFamilyParameter" yields ("bc6feb96-2c40-4024-a6cc-d0d0511cf600",
        /// "m_customer"), and "28fd4aaa-57c2-450c-82d0-934a93970d23" yields
        /// ("30e3d240-b3d7-4d74-910f-4f95a67b593d", "m_name"). The collection initializer calls Add
        /// for each entry. A repeated key therefore throws while the static field is being set up,
        /// and the first use of the class fails.
        /// </summary>
        internal static Dictionary<string, (string, string)> OldToNewParametersMap = new Dictionary<string, (string, string)>
        {
            { "Area of Influence Diameter|BIMProFamilyParameter",("57572600-873c-4c2d-8d6f-945d67f9bfda", "m_anchor_area_of_influence") },
            { "FP Attachment Diameter|BIMProFamilyParameter",("41da35b0-0e26-4f4c-8e4a-3729d4ab16c1", "m_anchor_diameter") },
            { "bbb5b92d-7fbe-4e10-ab2f-44e789f3c4f4",("f57093b5-f2e5-4658-9996-aa7866f45a5d", "m_anchor_id") },
            { "4bfa0c9c-8c1b-4eab-9fe2-7081de89cac9",("84deb06e-6d52-4212-81b8-85ea1c4d8779", "m_anchor_type") },
            { "fdcc7884-b64c-40d5-85c1-0adf0a28abee",("4afaf079-db3f-4658-a386-3c204b14aa5d", "m_area") },
            { "Spool Number|BIMProFamilyParameter",("2e5fcd58-bc29-4f52-b573-4ef31509a89b", "m_assembly_name") },
            { "0a657838-217c-4f12-8f06-d1057bf49c66",("a010def0-2bc9-4119-b9e5-2932f546ffb7", "m_created_by") },
            { "e59bcffd-e38d-4ff1-b577-3d807233c691",("73e69600-c8c0-47e9-8596-5b11a0707929", "m_created_on") },
            { "Customer|BIMProFamilyParameter",("bc6feb96-2c40-4024-a6cc-d0d0511cf600", "m_customer") },
            { "ac6ed937-ffb7-4b18-9c69-7541f5c0319d",("f8bf342d-a025-4410-9249-72ca6d053dc3", "m_description") },
            { "795a5f3b-540a-4873-89ad-f5146f4549b9",("45546b33-edcf-4ca9-b2bf-fd1529e87f7c", "m_point_description") },
            { "Distance to Grid|BIMProFamilyParameter",("7bb83edf-1e5a-44cd-9709-dd1405c9cd48", "m_distance_to_grid") },
            { "45d9db4b-59e9-4a92-b279-b13305d0561c",("92bb2053-337b-4a2a-acba-338a11b016ef", "m_end_prep_1") },
            { "d9871522-9a9f-4b85-9f74-e2db8952fdf9",("3c80db93-085a-4920-bd96-8be3de795412", "m_end_prep_2") },
            { "baa4ff6e-7133-46eb-9921-7429fd934d0e",("2a72734b-a02c-4835-b587-0522c47129a0", "m_end_prep_3") },
            { "289ad534-ec61-488e-95bb-91a1bf5f0aa6",("39b3dac3-6ab0-4069-907f-0ece25d441cc", "m_end_prep_4") },
            { "Grid Name|BIMProFamilyParameter",("9a9df428-9d5f-4594-8a7f-c709489987ac", "m_grid_name") },
            { "Grid On Right Side|BIMProFamilyParameter",("e82fa87c-ca86-44f9-8c1b-0ac74ecc08d0", "m_grid_on_right_side") },
            { "6aa97670-157e-4c6f-9949-8042d29f4599",("0e9b1793-9c3f-4264-93ca-1da1d464e468", "m_hanger_name") },
            { "e26665be-0400-40f8-92fe-aa17f7372f78",("18fcd87e-d16e-4fab-8f2a-0f0855e8b2af", "m_insulation_name") },
            { "6ab288d4-0fdd-4376-a19c-f3ee1c334a7d",("6ebfe233-cd0b-4a32-a64a-2edf1c0441f0", "m_job_id") },
            { "79782c28-0d95-49e3-b06a-727bc4ee3337",("6b73d8f2-5daf-4e93-aae7-c903803c106a", "m_job_name") },
            { "6e29587c-5e21-4518-bef1-83dc78fa09a1",("e86b6856-f61f-4246-909e-1a7f3296450e", "m_job_number") },
            { "98094291-6022-48dc-b6fd-90d1ffb50613",("e916b2ed-8183-4754-8623-f99a1d699d23", "m_joint_description") },
            { "9719ac3b-d9f2-4801-ad57-8bfedfad531f",("b5723e73-abf8-4a28-a948-2386b0674dfb", "m_joint_globally_unique_id") },
            { "6ddfed8e-ddf0-4282-b4e8-7b20c394c665",("181a31e7-aac0-46b1-a370-848645c827eb", "m_joint_material_name") },
            { "def0c719-e350-497a-b3ef-a31281dbf89a",("c0a3d98a-77a1-4eb1-b9e7-8ec1fcd66619", "m_joint_size") },
            { "aeea6763-3a63-4723-910f-2105eb02f149",("77d1453c-824c-457f-abf0-01ed6fc7c83f", "m_joint_tag_number") },
            { "94920fb9-7783-4909-9a84-c8c24dc84120",("0bf8fb9c-825a-4cd6-9339-8fb5dd85c76e", "m_length") },
            { "Location|BIMProFamilyParameter",("dae4c0ed-12c1-4ddc-b1ba-6e1be3279ff2", "m_location") },
            { "ca13fab7-1a75-49f3-81e7-d7fddb48ffe0",("998a2839-7a37-460b-b344-ef53478fa4cc", "m_material_name") },
            { "0aec6cc4-22f9-4666-8895-a8bed74ad772",("90939da0-84f8-4364-a0ef-052fc08b29f0", "m_model_settings") },
            { "28fd4aaa-57c2-450c-82d0-934a93970d23",("30e3d240-b3d7-4d74-910f-4f95a67b593d", "m_name") },
            { "Notes|BIMProFamilyParameter",("69e748a6-1c37-423e-b696-599a2d57e35e", "m_notes") },
            { "FP Owner ID|BIMProFamilyParameter",("feeb35f4-fc42-46fd-a9f3-46103533322d", "m_owner_id") },
            { "827a1e5e-ca19-4a4f-b2f6-22d094c2c192",("1fb09a61-4465-4c11-a3c7-c7311c9e1d58", "m_package_id") },
            { "b214eb90-9abb-4432-b1ff-db0a3b1390dc",("602a0215-e650-425f-a434-3c649e28c5cd", "m_package_name") },
            { "6b4dcb5b-945a-4c52-a1ca-631470d130f4",("6d3a70c5-d7fd-4d7c-8e0e-61d92e2c2381", "m_pdf_file") },
            { "aaf2a06f-863a-4193-b817-2e2aaf5ab98e",("6e83452d-de48-46ba-a4da-bcf12c1297b7", "m_point_id") },
            { "92466569-ea54-4d2c-a2e2-4e1268ab638d",("3e7cc561-7872-4ab2-9d6b-a5318660f844", "m_point_type") },
            { "3d12a93c-26e6-49b9-8af3-1224a10bd4b4",("04891f47-95a4-49c1-a639-1f73906d5885", "m_random_length") },
            { "692a139a-399c-48b9-ba31-cccffeaf4eea",("1c7c73df-2bf7-4607-8029-be3156767d0e", "m_rod_extension_length") },
            { "ae352c05-d171-448b-b844-17b7098873a2",("93c8a4d0-d65d-48f2-8c44-f536a3ca0930", "m_rod_size") },
            { "0ae58b6b-0544-4da8-a4ef-23e2805aaa5a",("f7eba266-f751-4e3b-9126-0c43c3353e08", "m_service_color_argb") },
            { "e6dfe2e2-87d7-46e4-8e4e-b630a1730036",("1557a25e-e5fe-4c0f-9b2c-c091170a40c8", "m_service_color_name") },
            { "0039d5e4-a476-4a18-9493-ab6486cd469b",("a8fe1aeb-d764-4adc-82df-aac368721274", "m_service_name") },
            { "Show Area of Influence|BIMProFamilyParameter",("ca18578d-c679-4ae5-865c-f691f3287dd0", "m_show_area_of_influence") },
            { "17a38b4f-aa78-4fe2-9881-cb358e956653",("17d905ed-4cfd-4f48-ad5d-00c5ce20f103", "m_show_as_cut") },
            { "0142d0a7-6087-4273-bf60-6cb46e65b385",("ab45eb06-fdfd-4476-8065-8dd6a939e383", "m_show_as_hanger") },
            { "f01a371e-7776-4b23-a1f3-d352054fee55",("8a85dd26-ac5f-4de7-a34e-03cf954e4921", "m_show_as_joint") },
            { "569e1179-1567-4dc7-8451-b1ed97dea171",("aecea558-70b5-4d0c-a9d5-576216bbece7", "m_show_as_material") },
            { "0f809f66-49aa-4b57-8bf3-ef773783db82",("971058b7-aee7-40c5-be8c-4d8058b0aeb9", "m_size") },
            { "289f8524-ecde-48c6-a632-7d08fd32b87b",("0c77427c-d58e-4843-ab16-95f50a4cb9cf", "m_spool_id") },
            { "52522288-df4d-4dc5-9312-5d23083fac49",("18e478af-e921-4224-be41-14a8feb8214c", "m_spool_map_name") },
            { "3538fe79-5826-4759-a050-3941fa138b14",("923a2543-e053-4330-8113-ae13d4aae059", "m_spool_out_of_date") },
            { "92a36302-f777-4841-bed9-254132590b0f",("f988df7d-e4fb-4335-8f9c-26570a693706", "m_spool_sheet_settings_path") },
            { "9857d0b1-ef64-479a-918a-cdb7fa506710",("f0ac8c75-dbbd-4669-8918-f624ef330eee", "m_spool_unique_id") },
            { "c0719b3f-fbbb-4eb4-9f42-67357fc36886",("3fe55085-a17d-4d09-8e86-c30fcd332221", "m_status") },
            { "bd3aec8e-048d-4bb6-9a19-10ff8ed17e23",("1e75916e-672e-4387-b0b0-174d32ccccea", "m_support_rod_length_1") },
            { "0ff2a163-70db-4c18-b42c-254f71f1368d",("74d8c153-583d-423d-8413-76e0783d5fde", "m_support_rod_length_2") },
            { "829a0970-a0f1-4372-9402-5d9ad3a7d109",("167bd396-a531-48aa-a80b-df757b2810e5", "m_tag_number") },
            { "View Scale|BIMProFamilyParameter",("a4e2b6d3-a4a2-4a11-8320-977b7548ab61", "m_view_scale") },
            { "Uploaded Time|BIMProFamilyParameter",("137a4ee0-973f-4511-991c-48f76f74c5e7", "m_uploaded_time") },
            { "Print Setting|BIMProFamilyParameter",("a6e835a6-263f-49ba-abe6-1793ff6fcdbf", "m_print_setting") },
        };
        /// <summary>
        /// Reverse table from a new GUID key to the tuple (old key, display name). Item1 holds the
        /// same string that serves as the key in OldToNewParametersMap. For example,
        /// "bc6feb96-2c40-4024-a6cc-d0d0511cf600" yields ("Customer|BIMProFamilyParameter",
        /// "Customer"). The same duplicate-key rule applies here. When a parameter is added or
        /// renamed, both tables need a matching entry so that the two directions stay in agreement.
        /// </summary>
        internal static Dictionary<string, (string, string)> NewToOldParametersMap = new Dictionary<string, (string, string)>
        {
            {"57572600-873c-4c2d-8d6f-945d67f9bfda", ("Area of Influence Diameter|BIMProFamilyParameter","Area of Influence Diameter") },
            {"41da35b0-0e26-4f4c-8e4a-3729d4ab16c1", ("FP Attachment Diameter|BIMProFamilyParameter","FP Attachment Diameter") },
            {"f57093b5-f2e5-4658-9996-aa7866f45a5d", ("bbb5b92d-7fbe-4e10-ab2f-44e789f3c4f4","FP Attachment ID") },
            {"84deb06e-6d52-4212-81b8-85ea1c4d8779", ("4bfa0c9c-8c1b-4eab-9fe2-7081de89cac9","FP Attachment Description)") },
            {"4afaf079-db3f-4658-a386-3c204b14aa5d", ("fdcc7884-b64c-40d5-85c1-0adf0a28abee","FP Area") },
            {"2e5fcd58-bc29-4f52-b573-4ef31509a89b", ("Spool Number|BIMProFamilyParameter","Spool Number ") },
            {"a010def0-2bc9-4119-b9e5-2932f546ffb7", ("0a657838-217c-4f12-8f06-d1057bf49c66","Created By") },
            {"73e69600-c8c0-47e9-8596-5b11a0707929", ("e59bcffd-e38d-4ff1-b577-3d807233c691","Created On") },
            {"bc6feb96-2c40-4024-a6cc-d0d0511cf600", ("Customer|BIMProFamilyParameter","Customer") },
            {"f8bf342d-a025-4410-9249-72ca6d053dc3", ("ac6ed937-ffb7-4b18-9c69-7541f5c0319d","FP Description") },
            {"45546b33-edcf-4ca9-b2bf-fd1529e87f7c", ("795a5f3b-540a-4873-89ad-f5146f4549b9","FP Point Description") },
            {"7bb83edf-1e5a-44cd-9709-dd1405c9cd48", ("Distance to Grid|BIMProFamilyParameter","Distance to Grid") },
            {"92bb2053-337b-4a2a-acba-338a11b016ef", ("45d9db4b-59e9-4a92-b279-b13305d0561c","End Prep 1") },
            {"3c80db93-085a-4920-bd96-8be3de795412", ("d9871522-9a9f-4b85-9f74-e2db8952fdf9","End Prep 2") },
            {"2a72734b-a02c-4835-b587-0522c47129a0", ("baa4ff6e-7133-46eb-9921-7429fd934d0e","End Prep 3") },
            {"39b3dac3-6ab0-4069-907f-0ece25d441cc", ("289ad534-ec61-488e-95bb-91a1bf5f0aa6","End Prep 4") },
            {"9a9df428-9d5f-4594-8a7f-c709489987ac", ("Grid Name|BIMProFamilyParameter","Grid Name") },
            {"e82fa87c-ca86-44f9-8c1b-0ac74ecc08d0", ("Grid On Right Side|BIMProFamilyParameter","Grid On Right Side") },
            {"0e9b1793-9c3f-4264-93ca-1da1d464e468", ("6aa97670-157e-4c6f-9949-8042d29f4599","FP Hanger Name") },
            {"18fcd87e-d16e-4fab-8f2a-0f0855e8b2af", ("e26665be-0400-40f8-92fe-aa17f7372f78","FP Insulation Name") },
            {"6ebfe233-cd0b-4a32-a64a-2edf1c0441f0", ("6ab288d4-0fdd-4376-a19c-f3ee1c334a7d","FP Job ID") },
            {"6b73d8f2-5daf-4e93-aae7-c903803c106a", ("79782c28-0d95-49e3-b06a-727bc4ee3337","FP Job Name") },
            {"e86b6856-f61f-4246-909e-1a7f3296450e", ("6e29587c-5e21-4518-bef1-83dc78fa09a1","FP Job Number") },
            {"e916b2ed-8183-4754-8623-f99a1d699d23", ("98094291-6022-48dc-b6fd-90d1ffb50613","FP Joint Description") },
            {"b5723e73-abf8-4a28-a948-2386b0674dfb", ("9719ac3b-d9f2-4801-ad57-8bfedfad531f","FP Joint GUID") },
            {"181a31e7-aac0-46b1-a370-848645c827eb", ("6ddfed8e-ddf0-4282-b4e8-7b20c394c665","FP Joint Material Name") },
            {"c0a3d98a-77a1-4eb1-b9e7-8ec1fcd66619", ("def0c719-e350-497a-b3ef-a31281dbf89a","FP Joint Size") },
            {"77d1453c-824c-457f-abf0-01ed6fc7c83f", ("aeea6763-3a63-4723-910f-2105eb02f149","Joint Tag") },
            {"0bf8fb9c-825a-4cd6-9339-8fb5dd85c76e", ("94920fb9-7783-4909-9a84-c8c24dc84120","FP Length") },
            {"dae4c0ed-12c1-4ddc-b1ba-6e1be3279ff2", ("Location|BIMProFamilyParameter","Location") },
            {"998a2839-7a37-460b-b344-ef53478fa4cc", ("ca13fab7-1a75-49f3-81e7-d7fddb48ffe0","FP Material Name") },
            {"90939da0-84f8-4364-a0ef-052fc08b29f0", ("0aec6cc4-22f9-4666-8895-a8bed74ad772","BIMPro Model Settings") },
            {"30e3d240-b3d7-4d74-910f-4f95a67b593d", ("28fd4aaa-57c2-450c-82d0-934a93970d23","FP Point Name") },
            {"69e748a6-1c37-423e-b696-599a2d57e35e", ("Notes|BIMProFamilyParameter","Notes") },
            {"feeb35f4-fc42-46fd-a9f3-46103533322d", ("FP Owner ID|BIMProFamilyParameter","FP Owner ID") },
            {"1fb09a61-4465-4c11-a3c7-c7311c9e1d58", ("827a1e5e-ca19-4a4f-b2f6-22d094c2c192","Element Package Id") },
            {"602a0215-e650-425f-a434-3c649e28c5cd", ("b214eb90-9abb-4432-b1ff-db0a3b1390dc","Element Package Name") },
            {"6d3a70c5-d7fd-4d7c-8e0e-61d92e2c2381", ("6b4dcb5b-945a-4c52-a1ca-631470d130f4","PDF") },
            {"6e83452d-de48-46ba-a4da-bcf12c1297b7", ("aaf2a06f-863a-4193-b817-2e2aaf5ab98e","FP Point ID") },
            {"3e7cc561-7872-4ab2-9d6b-a5318660f844", ("92466569-ea54-4d2c-a2e2-4e1268ab638d","FP Point Type") },
            {"04891f47-95a4-49c1-a639-1f73906d5885", ("3d12a93c-26e6-49b9-8af3-1224a10bd4b4","FP Random Length") },
            {"1c7c73df-2bf7-4607-8029-be3156767d0e", ("692a139a-399c-48b9-ba31-cccffeaf4eea","FP Rod Extension Length") },
            {"93c8a4d0-d65d-48f2-8c44-f536a3ca0930", ("ae352c05-d171-448b-b844-17b7098873a2","FP Rod Size") },
            {"f7eba266-f751-4e3b-9126-0c43c3353e08", ("0ae58b6b-0544-4da8-a4ef-23e2805aaa5a","FP Service Color RGB") },
            {"1557a25e-e5fe-4c0f-9b2c-c091170a40c8", ("e6dfe2e2-87d7-46e4-8e4e-b630a1730036","FP Service Color Name") },
            {"a8fe1aeb-d764-4adc-82df-aac368721274", ("0039d5e4-a476-4a18-9493-ab6486cd469b","FP Service Name") },
            {"ca18578d-c679-4ae5-865c-f691f3287dd0", ("Show Area of Influence|BIMProFamilyParameter","Show Area of Influence") },
            {"17d905ed-4cfd-4f48-ad5d-00c5ce20f103", ("17a38b4f-aa78-4fe2-9881-cb358e956653","FP Display CutSheet") },
            {"ab45eb06-fdfd-4476-8065-8dd6a939e383", ("0142d0a7-6087-4273-bf60-6cb46e65b385","FP Display Hanger BOM") },
            {"8a85dd26-ac5f-4de7-a34e-03cf954e4921", ("f01a371e-7776-4b23-a1f3-d352054fee55","FP Display Joint") },
            {"aecea558-70b5-4d0c-a9d5-576216bbece7", ("569e1179-1567-4dc7-8451-b1ed97dea171","FP Display BOM") },
            {"971058b7-aee7-40c5-be8c-4d8058b0aeb9", ("0f809f66-49aa-4b57-8bf3-ef773783db82","FP Size") },
            {"0c77427c-d58e-4843-ab16-95f50a4cb9cf", ("289f8524-ecde-48c6-a632-7d08fd32b87b","Spool ID") },
            {"18e478af-e921-4224-be41-14a8feb8214c", ("52522288-df4d-4dc5-9312-5d23083fac49","Spool Map") },
            {"923a2543-e053-4330-8113-ae13d4aae059", ("3538fe79-5826-4759-a050-3941fa138b14","FP Spool Out-Of-Date") },
            {"f988df7d-e4fb-4335-8f9c-26570a693706", ("92a36302-f777-4841-bed9-254132590b0f","FP Spool Sheet Settings Path") },
            {"f0ac8c75-dbbd-4669-8918-f624ef330eee", ("9857d0b1-ef64-479a-918a-cdb7fa506710","FP Spool Unique ID") },
            {"3fe55085-a17d-4d09-8e86-c30fcd332221", ("c0719b3f-fbbb-4eb4-9f42-67357fc36886","FP Status") },
            {"1e75916e-672e-4387-b0b0-174d32ccccea", ("bd3aec8e-048d-4bb6-9a19-10ff8ed17e23","FP Rod Length 1") },
            {"74d8c153-583d-423d-8413-76e0783d5fde", ("0ff2a163-70db-4c18-b42c-254f71f1368d","FP Rod Length 2") },
            {"167bd396-a531-48aa-a80b-df757b2810e5", ("829a0970-a0f1-4372-9402-5d9ad3a7d109","FP Tag Number") },
            {"a4e2b6d3-a4a2-4a11-8320-977b7548ab61", ("View Scale|BIMProFamilyParameter","View Scale") },
            {"137a4ee0-973f-4511-991c-48f76f74c5e7", ("Uploaded Time|BIMProFamilyParameter","Uploaded Time") },
            {"a6e835a6-263f-49ba-abe6-1793ff6fcdbf", ("Print Setting|BIMProFamilyParameter","Print Setting") },
        };
    }
}
