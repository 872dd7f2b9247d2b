/*
 * Carries one model element as a flat record whose properties map one-to-one onto snake_case JSON
 * keys through Newtonsoft attributes, so the same class can be read from and written to the web
 * API without custom mapping. It implements the IBIMItem, ICut, IJoint, IMaterial and IConduitBend
 * interfaces, so one instance can be handed to code written against any of those views. Equality
 * and hashing rest on GloballyUniqueId alone. The other fields, including the conduit bend
 * dimensions and the coordinate list, play no part in comparisons, so two records with the same id
 * count as equal even when the rest of their data differs.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Elements;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Converters;
    using System;

    /// <summary>
    /// Most fields are nullable, so a key that is absent from the JSON, or sent as null, stays null
    /// instead of becoming zero; check HasValue before doing arithmetic on them.
    /// </summary>
    public class BIMItem : IBIMItem, ICut, IJoint, IMaterial, IConduitBend
    {
        [JsonProperty(PropertyName = "alias")]
        public string Alias { get; set; }
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }
        [JsonProperty(PropertyName = "bim_file_name")]
        public string BIMFileName { get; set; }
        [JsonProperty(PropertyName = "bim_file_path")]
        public string BIMFilePath { get; set; }
        [JsonProperty(PropertyName = "bought_out_flag")]
        public Int32? BoughtOutFlag { get; set; }
        [JsonProperty(PropertyName = "category")]
        public string CategoryName { get; set; }
        /// <summary>
        /// CID is virtual, as are ElementId, ElementType, Manufacturer, MaterialGauge,
        /// MaterialThickness, PartGuid, ProductCode, UniqueId and Weight, so a subclass can
        /// override how these values are supplied while keeping the same JSON key.
        /// </summary>
        [JsonProperty(PropertyName = "cid")]
        public virtual Int32? CID { get; set; }
        [JsonProperty(PropertyName = "cloud_model_guid")]
        public string CloudModelGuid { get; set; }
        [JsonProperty(PropertyName = "cloud_project_guid")]
        public string CloudProjectGuid { get; set; }
        [JsonProperty(PropertyName = "content_name")]
        public string ContentName { get; set; }
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }
        [JsonProperty(PropertyName = "drawing_color_argb")]
        public string DrawingColorArgb { get; set; }
        [JsonProperty(PropertyName = "drawing_id")]
        public Int32? DrawingId { get; set; }
        [JsonProperty(PropertyName = "drawing_name")]
        public string DrawingName { get; set; }
        [JsonProperty(PropertyName = "element_id")]
        public virtual string ElementId { get; set; }
        [JsonProperty(PropertyName = "element_type")]
        public virtual string ElementType { get; set; }
        [JsonProperty(PropertyName = "form_type")]
        public string FormType { get; set; }
        [JsonProperty(PropertyName = "gauge")]
        public Double? Gauge { get; set; }
        [JsonProperty(PropertyName = "globally_unique_id")]
        public string GloballyUniqueId { get; set; }
        [JsonProperty(PropertyName = "id")]
        public Int32? Id { get; set; }
        [JsonProperty(PropertyName = "insulation")]
        public string Insulation { get; set; }
        [JsonProperty(PropertyName = "insulation_area")]
        public Double? InsulationArea { get; set; }
        [JsonProperty(PropertyName = "insulation_gauge")]
        public Double? InsulationGauge { get; set; }
        [JsonProperty(PropertyName = "insulation_specification")]
        public string InsulationSpecification { get; set; }
        /// <summary>
        /// The four is_*_flag fields, like BoughtOutFlag, are nullable integers rather than
        /// booleans, so the numbers in the JSON are kept as numbers.
        /// </summary>
        [JsonProperty(PropertyName = "is_bomable_flag")]
        public Int32? IsBomableFlag { get; set; }
        [JsonProperty(PropertyName = "is_conduit_bend_flag")]
        public Int32? IsConduitBendFlag { get; set; }
        [JsonProperty(PropertyName = "is_cut_flag")]
        public Int32? IsCutFlag { get; set; }
        [JsonProperty(PropertyName = "is_joint_flag")]
        public Int32? IsJointFlag { get; set; }
        [JsonProperty(PropertyName = "job_id")]
        public Int32? JobId { get; set; }
        [JsonProperty(PropertyName = "length")]
        public Double? Length { get; set; }
        [JsonProperty(PropertyName = "manufacturer")]
        public virtual string Manufacturer { get; set; }
        [JsonProperty(PropertyName = "material_abbrv")]
        public string MaterialAbbrv { get; set; }
        [JsonProperty(PropertyName = "material_gauge")]
        public virtual Int32? MaterialGauge { get; set; }
        [JsonProperty(PropertyName = "material_name")]
        public string MaterialName { get; set; }
        [JsonProperty(PropertyName = "material_thickness")]
        public virtual Double? MaterialThickness { get; set; }
        [JsonProperty(PropertyName = "mep_type")]
        public string MepType { get; set; }
        [JsonProperty(PropertyName = "notes")]
        public string Notes { get; set; }
        [JsonProperty(PropertyName = "package_id")]
        public Int32? PackageId { get; set; }
        [JsonProperty(PropertyName = "part_guid")]
        public virtual string PartGuid { get; set; }
        [JsonProperty(PropertyName = "product_code")]
        public virtual string ProductCode { get; set; }
        [JsonProperty(PropertyName = "service_abbreviation")]
        public string ServiceAbbreviation { get; set; }
        [JsonProperty(PropertyName = "service_name")]
        public string ServiceName { get; set; }
        [JsonProperty(PropertyName = "service_type")]
        public string ServiceType { get; set; }
        [JsonProperty(PropertyName = "size")]
        public string Size { get; set; }
        [JsonProperty(PropertyName = "source_name")]
        public string SourceName { get; set; }
        [JsonProperty(PropertyName = "specification")]
        public string Specification { get; set; }
        [JsonProperty(PropertyName = "specification_abbreviation")]
        public string SpecificationAbbreviation { get; set; }
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "tag_end_coordinate")]
        public CoordinateModel TagEndCoordinate { get; set; }
        [JsonProperty(PropertyName = "tag_number")]
        public string TagNumber { get; set; }
        [JsonProperty(PropertyName = "unique_id")]
        public virtual string UniqueId { get; set; }
        [JsonProperty(PropertyName = "version_number")]
        public string VersionNumber { get; set; }
        [JsonProperty(PropertyName = "weight")]
        public virtual Double? Weight { get; set; }
        [JsonProperty(PropertyName = "end_prep_1")]
        public string EndPrep1 { get; set; }
        [JsonProperty(PropertyName = "end_prep_2")]
        public string EndPrep2 { get; set; }
        [JsonProperty(PropertyName = "end_prep_3")]
        public string EndPrep3 { get; set; }
        [JsonProperty(PropertyName = "end_prep_4")]
        public string EndPrep4 { get; set; }
        /// <summary>
        /// Read-only and always null, so serialization writes pre_spooling_data_id as null. Because
        /// there is no setter, a value arriving in JSON is not stored.
        /// </summary>
        [JsonProperty(PropertyName = "pre_spooling_data_id")]
        public Int32? PreSpoolingId { get { return null; } }
        [JsonProperty(PropertyName = "type_id")]
        public Int32? TypeId { get; set; }
        /// <summary>
        /// The bend fields from here down use the same JSON keys as the matching bend columns of
        /// RevitConduitBend, but this record has no bend_angle_2, bend_dim_f or bend_dim_g.
        /// </summary>
        [JsonProperty(PropertyName = "bend_angle_1")]
        public Double? BendAngle1 { get; set; }
        [JsonProperty(PropertyName = "bend_deduct")]
        public Double? BendDeduct { get; set; }
        [JsonProperty(PropertyName = "bend_dim_a")]
        public Double? BendDimA { get; set; }
        [JsonProperty(PropertyName = "bend_dim_b")]
        public Double? BendDimB { get; set; }
        [JsonProperty(PropertyName = "bend_dim_c")]
        public Double? BendDimC { get; set; }
        [JsonProperty(PropertyName = "bend_dim_d")]
        public Double? BendDimD { get; set; }
        [JsonProperty(PropertyName = "bend_dim_e")]
        public Double? BendDimE { get; set; }
        [JsonProperty(PropertyName = "bend_mark_1")]
        public Double? BendMark1 { get; set; }
        [JsonProperty(PropertyName = "bend_mark_2")]
        public Double? BendMark2 { get; set; }
        [JsonProperty(PropertyName = "bend_mark_3")]
        public Double? BendMark3 { get; set; }
        [JsonProperty(PropertyName = "bend_mark_4")]
        public Double? BendMark4 { get; set; }
        [JsonProperty(PropertyName = "bend_bender_type")]
        public string BendBenderType { get; set; }

        /// <summary>
        /// Two items are equal when both are BIMItem instances, or subclasses of it, with the same
        /// GloballyUniqueId; null or any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            BIMItem bimItem = obj as BIMItem;
            if (bimItem is null)
                return false;
            // Uses plain, case-sensitive string equality, so two items whose ids are both null
            // also compare equal.
            return GloballyUniqueId == bimItem.GloballyUniqueId;
        }

        /// <summary>
        /// Stays consistent with Equals because it hashes only GloballyUniqueId, so equal ids
        /// always yield equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            // A null, empty or whitespace id hashes to 0, so all such items share one bucket in a
            // HashSet or Dictionary. Equals still tells apart ids whose strings differ, for
            // example "" and " ".
            if (!String.IsNullOrWhiteSpace(GloballyUniqueId))
            {
                hash += GloballyUniqueId.GetHashCode();
            }
            return hash;
        }

        /// <summary>
        /// Starts as an empty list, so code can add points or iterate without a null check unless
        /// the JSON explicitly sets this key to null.
        /// </summary>
        [JsonProperty(PropertyName = "coordinates")]
        public List<CoordinateModel> Coordinates { get; set; } = new List<CoordinateModel>();
    }
}
