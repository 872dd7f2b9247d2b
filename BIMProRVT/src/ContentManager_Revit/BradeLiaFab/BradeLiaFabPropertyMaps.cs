/*
 * Declares a fixed catalogue of pairings between fabrication export properties from
 * BradeLiaFabDefaults and ValteZo property definitions, each with a boolean flag, and gathers them
 * into one default set. Most entries are tuples, which become BradeLiaFabPropertyMap through an
 * implicit conversion that type defines. The bend entries come from a factory method instead.
 * DefaultMaps collects the entries by reflection over this class's own public static properties,
 * so every entry must be initialised before DefaultMaps is built, and the declaration order
 * ensures this.
 */
using static BradeLia.Revit.PropertyData.PropDefs;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using ValteZo = BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ContentManager_Revit.BradeLiaFab
{
    /// <summary>
    /// Fixed set of mappings between fabrication export properties and model-element properties.
    /// Each entry is built from a tuple of the export property, the matching ValteZo property, and
    /// a flag for whether the value is taken over. Every public static property of this type that
    /// yields a BradeLiaFabPropertyMap becomes part of DefaultMaps, so adding one here also adds it
    /// to the default set.
    /// </summary>
    internal static class BradeLiaFabPropertyMaps
    {
        /// <summary>
        /// A null second element leaves the export property without a ValteZo counterpart. Every
        /// entry in this class with null there also has false as its flag.
        /// </summary>
        public static BradeLiaFabPropertyMap Alias { get; } = (BradeLiaFabDefaults.Alias, null, false);
        /// <summary>
        /// Area pairs with a ValteZo property yet keeps the flag false, so having a counterpart
        /// does not imply the flag is set. The same holds for ContentName, DrawingColorArgb,
        /// DrawingName, GloballyUniqueId, JobId, PackageId, MaterialGauge, MaterialThickness,
        /// Status, TagNumber and UniqueId.
        /// </summary>
        public static BradeLiaFabPropertyMap Area { get; } = (BradeLiaFabDefaults.Area, ValteZo.m_area, false);
        /// <summary>
        /// The bend entries are built through GetEvolveAttributePropertyMap rather than a tuple, so
        /// their export property and flag come from that method and not from BradeLiaFabDefaults.
        /// </summary>
        public static BradeLiaFabPropertyMap BendAngle1 { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_angle_1);
        public static BradeLiaFabPropertyMap BendBenderType { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_bender_type);
        public static BradeLiaFabPropertyMap BendDeduct { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_deduct);
        public static BradeLiaFabPropertyMap BendDimA { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_dim_a);
        public static BradeLiaFabPropertyMap BendDimB { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_dim_b);
        public static BradeLiaFabPropertyMap BendDimC { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_dim_c);
        public static BradeLiaFabPropertyMap BendDimD { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_dim_d);
        public static BradeLiaFabPropertyMap BendDimE { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_dim_e);
        public static BradeLiaFabPropertyMap BendMark1 { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_mark_1);
        public static BradeLiaFabPropertyMap BendMark2 { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_mark_2);
        public static BradeLiaFabPropertyMap BendMark3 { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_mark_3);
        public static BradeLiaFabPropertyMap BendMark4 { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_mark_4);
        /// <summary>
        /// All thirteen bend entries differ only in the ValteZo property passed in, so any
        /// difference between them comes from how GetEvolveAttributePropertyMap treats that
        /// argument.
        /// </summary>
        public static BradeLiaFabPropertyMap BendTypeId { get; } =
            BradeLiaFabPropertyMap.GetEvolveAttributePropertyMap(ValteZo.m_bend_type_id);
        public static BradeLiaFabPropertyMap BIMFileName { get; } = (BradeLiaFabDefaults.BIMFileName, null, false);
        public static BradeLiaFabPropertyMap BIMFilePath { get; } = (BradeLiaFabDefaults.BIMFilePath, null, false);
        public static BradeLiaFabPropertyMap BoughtOut { get; } = (BradeLiaFabDefaults.BoughtOut, null, false);
        public static BradeLiaFabPropertyMap CategoryName { get; } = (BradeLiaFabDefaults.CategoryName, null, false);
        public static BradeLiaFabPropertyMap CID { get; } = (BradeLiaFabDefaults.CID, null, false);
        public static BradeLiaFabPropertyMap CloudModelGuid { get; } = (BradeLiaFabDefaults.CloudModelGuid, null, false);
        public static BradeLiaFabPropertyMap CloudProjectGuid { get; } = (BradeLiaFabDefaults.CloudProjectGuid, null, false);
        public static BradeLiaFabPropertyMap ContentName { get; } =
            (BradeLiaFabDefaults.ContentName, ValteZo.m_content_name, false);
        public static BradeLiaFabPropertyMap Coordinates { get; } = (BradeLiaFabDefaults.Coordinates, null, false);
        /// <summary>
        /// Description is the first tuple entry with the flag true. Every entry here with true has
        /// a non-null ValteZo property.
        /// </summary>
        public static BradeLiaFabPropertyMap Description { get; } =
            (BradeLiaFabDefaults.Description, ValteZo.m_description, true);
        /// <summary>
        /// DrawingColorArgb and DrawingName map to m_spool_color and m_spool_name. The pairing
        /// follows the value given, not any likeness of names, so renaming either side does not
        /// change the mapping.
        /// </summary>
        public static BradeLiaFabPropertyMap DrawingColorArgb { get; } =
            (BradeLiaFabDefaults.DrawingColorArgb, ValteZo.m_spool_color, false);
        public static BradeLiaFabPropertyMap DrawingName { get; } =
            (BradeLiaFabDefaults.DrawingName, ValteZo.m_spool_name, false);
        public static BradeLiaFabPropertyMap ElementId { get; } = (BradeLiaFabDefaults.ElementId, null, false);
        /// <summary>
        /// The property name differs from the BradeLiaFabDefaults member it uses (BIMElementType).
        /// Reflection in DefaultMaps only reads values, so renaming either side does not change the
        /// default set.
        /// </summary>
        public static BradeLiaFabPropertyMap ElementType { get; } = (BradeLiaFabDefaults.BIMElementType, null, false);
        /// <summary>
        /// The four EndPrep entries each pair a numbered export property with the ValteZo property
        /// of the same number, and all set the flag.
        /// </summary>
        public static BradeLiaFabPropertyMap EndPrep1 { get; } =
            (BradeLiaFabDefaults.EndPrep1, ValteZo.m_end_prep_1, true);
        public static BradeLiaFabPropertyMap EndPrep2 { get; } =
            (BradeLiaFabDefaults.EndPrep2, ValteZo.m_end_prep_2, true);
        public static BradeLiaFabPropertyMap EndPrep3 { get; } =
            (BradeLiaFabDefaults.EndPrep3, ValteZo.m_end_prep_3, true);
        public static BradeLiaFabPropertyMap EndPrep4 { get; } =
            (BradeLiaFabDefaults.EndPrep4, ValteZo.m_end_prep_4, true);
        public static BradeLiaFabPropertyMap FormType { get; } = (BradeLiaFabDefaults.FormType, null, false);
        public static BradeLiaFabPropertyMap Gauge { get; } =
            (BradeLiaFabDefaults.Gauge, ValteZo.m_gauge, true);
        /// <summary>
        /// GloballyUniqueId maps to m_joint_globally_unique_id, while UniqueId further down maps to
        /// m_spool_unique_id, so the two identifier entries point at different ValteZo properties.
        /// </summary>
        public static BradeLiaFabPropertyMap GloballyUniqueId { get; } =
            (BradeLiaFabDefaults.GloballyUniqueId, ValteZo.m_joint_globally_unique_id, false);
        public static BradeLiaFabPropertyMap Insulation { get; } =
            (BradeLiaFabDefaults.Insulation, ValteZo.m_insulation_name, true);
        public static BradeLiaFabPropertyMap InsulationArea { get; } = (BradeLiaFabDefaults.InsulationArea, null, false);
        public static BradeLiaFabPropertyMap InsulationGauge { get; } =
            (BradeLiaFabDefaults.InsulationGauge, ValteZo.m_insulation_gauge, true);
        public static BradeLiaFabPropertyMap InsulationSpecification { get; } =
            (BradeLiaFabDefaults.InsulationSpecification, null, false);
        public static BradeLiaFabPropertyMap JobId { get; } = (BradeLiaFabDefaults.JobId, ValteZo.m_job_id, false);
        public static BradeLiaFabPropertyMap Length { get; } =
            (BradeLiaFabDefaults.Length, ValteZo.m_length, true);
        public static BradeLiaFabPropertyMap Manufacturer { get; } =
            (BradeLiaFabDefaults.Manufacturer, ValteZo.m_manufacturer, true);
        public static BradeLiaFabPropertyMap MaterialAbbrv { get; } =
            (BradeLiaFabDefaults.MaterialAbbrv, ValteZo.m_material_abbreviation, true);
        public static BradeLiaFabPropertyMap MaterialName { get; } =
            (BradeLiaFabDefaults.MaterialName, ValteZo.m_material_name, true);
        /// <summary>
        /// Same situation: the property name differs in casing from BradeLiaFabDefaults.MEPType,
        /// and only the value matters to DefaultMaps.
        /// </summary>
        public static BradeLiaFabPropertyMap MepType { get; } = (BradeLiaFabDefaults.MEPType, null, false);
        public static BradeLiaFabPropertyMap Notes { get; } =
            (BradeLiaFabDefaults.Notes, ValteZo.m_notes, true);
        public static BradeLiaFabPropertyMap PackageId { get; } =
            (BradeLiaFabDefaults.PackageId, ValteZo.m_package_id, false);
        /// <summary>
        /// MaterialGauge and MaterialThickness use the part-level ValteZo properties and keep the
        /// flag false, unlike Gauge and InsulationGauge above, which set it.
        /// </summary>
        public static BradeLiaFabPropertyMap MaterialGauge { get; } =
            (BradeLiaFabDefaults.MaterialGauge, ValteZo.m_part_material_gauge, false);
        public static BradeLiaFabPropertyMap PartGuid { get; } = (BradeLiaFabDefaults.PartGuid, null, false);
        public static BradeLiaFabPropertyMap MaterialThickness { get; } =
            (BradeLiaFabDefaults.MaterialThickness, ValteZo.m_part_material_thickness, false);
        public static BradeLiaFabPropertyMap ProductCode { get; } = (BradeLiaFabDefaults.ProductCode, null, false);
        public static BradeLiaFabPropertyMap ServiceAbbreviation { get; } =
            (BradeLiaFabDefaults.ServiceAbbreviation, ValteZo.m_service_abbreviation, true);
        public static BradeLiaFabPropertyMap ServiceName { get; } =
            (BradeLiaFabDefaults.ServiceName, ValteZo.m_service_name, true);
        public static BradeLiaFabPropertyMap ServiceType { get; } =
            (BradeLiaFabDefaults.ServiceType, ValteZo.m_service_type, true);
        public static BradeLiaFabPropertyMap Size { get; } =
            (BradeLiaFabDefaults.Size, ValteZo.m_size, true);
        /// <summary>
        /// SourceName, like Coordinates, PartGuid, TagEndCoordinate and VersionNumber, has no
        /// ValteZo counterpart.
        /// </summary>
        public static BradeLiaFabPropertyMap SourceName { get; } = (BradeLiaFabDefaults.SourceName, null, false);
        public static BradeLiaFabPropertyMap Specification { get; } =
            (BradeLiaFabDefaults.Specification, ValteZo.m_specification, true);
        public static BradeLiaFabPropertyMap SpecificationAbbreviation { get; } =
            (BradeLiaFabDefaults.SpecificationAbbreviation, ValteZo.m_specification_abbreviation, true);
        public static BradeLiaFabPropertyMap Status { get; } =
            (BradeLiaFabDefaults.Status, ValteZo.m_status, false);
        public static BradeLiaFabPropertyMap TagEndCoordinate { get; } =
            (BradeLiaFabDefaults.TagEndCoordinate, null, false);
        public static BradeLiaFabPropertyMap TagNumber { get; } =
            (BradeLiaFabDefaults.TagNumber, ValteZo.m_tag_number, false);
        public static BradeLiaFabPropertyMap UniqueId { get; } =
            (BradeLiaFabDefaults.UniqueId, ValteZo.m_spool_unique_id, false);
        public static BradeLiaFabPropertyMap VersionNumber { get; } = (BradeLiaFabDefaults.VersionNumber, null, false);
        /// <summary>
        /// Weight is the last entry; any new entry must also be declared above DefaultMaps, for the
        /// reason given there.
        /// </summary>
        public static BradeLiaFabPropertyMap Weight { get; } =
            (BradeLiaFabDefaults.Weight, ValteZo.m_weight, true);

        /// <summary>
        /// Static auto-property initialisers run in textual order, so when this one runs every map
        /// above already holds its value; a map declared below it would still read as null, and
        /// OfType would silently drop it. GetValue(null) reads each static property, and OfType
        /// also filters out DefaultMaps itself, since its type is a HashSet. Entries that compare
        /// equal under BradeLiaFabPropertyMap's equality collapse into one, and the set has no
        /// defined order. It is built once and shared, so adding or removing items changes it for
        /// every caller.
        /// </summary>
        public static HashSet<BradeLiaFabPropertyMap> DefaultMaps { get; } =
            typeof(BradeLiaFabPropertyMaps).GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Select(x => x.GetValue(null))
                    .OfType<BradeLiaFabPropertyMap>()
                    .ToHashSet();

    }
}
