/*
 * Carries one fabrication part over the pipe and to the web API as JSON, using the keys given in
 * the JsonProperty attributes. Scalar fields are nullable, so an unset value serializes as null
 * rather than zero, while the collection fields start as empty lists and serialize as [].
 * Properties marked with IgnoreOnPostConverter still write their value, but when JSON is read back
 * they keep the value the object already had instead of the one in the text. HangerCuts and
 * Subcomponents hold further instances of this class, so a part serializes as a tree of nested
 * objects.
 */
using IxviDex.Abstractions;
using IxviDex.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace IxviDex.Entities
{
    [Serializable]
    public class FabProDataMessage : PipeDataMessage
    {
        //The following will ALWAYS be populated while posting data to the app:
        #region MANDATORY

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        /// <summary>
        /// PackageId and JobId are int? here, but FabProInitialMessage receives them as strings, so
        /// moving values between the two means converting them.
        /// </summary>
        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        /// <summary>
        /// AssemblyInstanceId is the only key in this class written in PascalCase. Renaming the
        /// property leaves the key unchanged, but editing the attribute changes what the receiver
        /// sees.
        /// </summary>
        [JsonProperty(PropertyName = "AssemblyInstanceId")]
        public string AssemblyInstanceId { get; set; }

        //Guid of the part.
        [JsonProperty(PropertyName = "part_guid")]
        public string PartGuid { get; set; }

        //Revit Element type
        [JsonProperty(PropertyName = "revit_element_type")]
        public string RevitElementType_String { get; set; }

        #endregion MANDATORY


        //The following CAN be populated (optional)
        #region OPTIONAL

        [JsonProperty(PropertyName = "alias")]
        public string Alias { get; set; }

        /// <summary>
        /// Archived and the other archive, creation and deletion fields use IgnoreOnPostConverter.
        /// Their values are still written when serializing, but when reading, the converter returns
        /// the property's existing value, so a newly created object keeps its default.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived")]
        public bool? Archived { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived_by")]
        public int? ArchivedBy { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived_on")]
        public int? ArchivedOn { get; set; }

        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }

        /// <summary>
        /// The JSON key is category even though the property is CategoryName; the attribute, not
        /// the property name, fixes the key.
        /// </summary>
        [JsonProperty(PropertyName = "category")]
        public string CategoryName { get; set; }

        [JsonProperty(PropertyName = "cid")]
        public int? CID { get; set; }

        [JsonProperty(PropertyName = "cloud_model_guid")]
        public string CloudModelGuid { get; set; }

        [JsonProperty(PropertyName = "cloud_project_guid")]
        public string CloudProjectGuid { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_by")]
        public int? CreatedBy { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_on")]
        public int? CreatedOn { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "deleted")]
        public bool? Deleted { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "deleted_by")]
        public int? DeletedBy { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "deleted_on")]
        public int? DeletedOn { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "drawing_color_argb")]
        public string DrawingColorArgb { get; set; }

        /// <summary>
        /// Of the two drawing fields, only the id goes through IgnoreOnPostConverter; drawing_name
        /// is read from JSON like any other key.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "drawing_id")]
        public int? DrawingId { get; set; }

        [JsonProperty(PropertyName = "drawing_name")]
        public string DrawingName { get; set; }

        [JsonProperty(PropertyName = "element_id")]
        public string ElementId { get; set; }

        //Sub fittings end preps 1 - 4
        [JsonProperty(PropertyName = "end_prep_1")]
        public string EndPrep1 { get; set; }

        [JsonProperty(PropertyName = "end_prep_2")]
        public string EndPrep2 { get; set; }

        [JsonProperty(PropertyName = "end_prep_3")]
        public string EndPrep3 { get; set; }

        [JsonProperty(PropertyName = "end_prep_4")]
        public string EndPrep4 { get; set; }

        //Pipe, Hanger, Sub Fitting
        [JsonProperty(PropertyName = "form_type")]
        public string FormType_String { get; set; }

        /// <summary>
        /// Gauge is a double, while material_gauge below is an int, so the two keys carry numbers
        /// of different types.
        /// </summary>
        [JsonProperty(PropertyName = "gauge")]
        public double? Gauge { get; set; }

        //Unique Id of the element - can be used to keep track of each element
        [JsonProperty(PropertyName = "globally_unique_id")]
        public string GloballyUniqueId { get; set; }

        /// <summary>
        /// Unlike ConduitDataMessage.Id, this Id has no IgnoreOnPostConverter, so a value in
        /// incoming JSON is read into it.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "insulation")]
        public string Insulation { get; set; }

        [JsonProperty(PropertyName = "insulation_area")]
        public double? InsulationArea { get; set; }

        [JsonProperty(PropertyName = "insulation_gauge")]
        public double? InsulationGauge { get; set; }

        [JsonProperty(PropertyName = "insulation_specification")]
        public string InsulationSpecification { get; set; }

        /// <summary>
        /// Job and package numbers, titles and names are kept out on read, while job_id and
        /// package_id at the top of the class are read normally.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "job_number")]
        public string JobNumber { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "job_title")]
        public string JobTitle { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "last_updated")]
        public int? LastUpdated { get; set; }

        [JsonProperty(PropertyName = "length")]
        public double? Length { get; set; }

        [JsonProperty(PropertyName = "length_adjust")]
        public double? LengthAdjust { get; set; }

        //Hanger
        [JsonProperty(PropertyName = "material_abbrv")]
        public string MaterialAbbrv { get; set; }

        [JsonProperty(PropertyName = "material_gauge")]
        public int? MaterialGauge { get; set; }

        [JsonProperty(PropertyName = "material_name")]
        public string MaterialName { get; set; }

        [JsonProperty(PropertyName = "material_thickness")]
        public double? MaterialThickness { get; set; }

        /// <summary>
        /// The _String properties (revit element type, form type, MEP type and object type) hold
        /// their kinds as plain text, so any string passes through without being checked against a
        /// set of values.
        /// </summary>
        [JsonProperty(PropertyName = "mep_type")]
        public string MepType_String { get; set; }

        [JsonProperty(PropertyName = "notes")]
        public string Notes { get; set; }

        [JsonProperty(PropertyName = "object_type")]
        public string ObjectType_String { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "package_name")]
        public string PackageName { get; set; }

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "package_number")]
        public string PackageNumber { get; set; }

        [JsonProperty(PropertyName = "product_code")]
        public string ProductCode { get; set; }

        [JsonProperty(PropertyName = "revit_file_name")]
        public string RevitFileName { get; set; }

        [JsonProperty(PropertyName = "revit_file_path")]
        public string RevitFilePath { get; set; }

        /// <summary>
        /// The key rod_size fills HangerRodSize; the attribute decides the mapping, not the
        /// property name.
        /// </summary>
        [JsonProperty(PropertyName = "rod_size")]
        public double? HangerRodSize { get; set; }

        [JsonProperty(PropertyName = "service_abbreviation")]
        public string ServiceAbbreviation { get; set; }

        [JsonProperty(PropertyName = "service_name")]
        public string ServiceName { get; set; }

        [JsonProperty(PropertyName = "service_type")]
        public string ServiceType { get; set; }

        [JsonProperty(PropertyName = "service_color_name")]
        public string ServiceColorName { get; set; }

        [JsonProperty(PropertyName = "service_color_argb")]
        public string ServiceColorArgb { get; set; }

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

        /// <summary>
        /// support_rod_length and support_rod_length_2 fill HangerRodLength1 and HangerRodLength2;
        /// note that the first key has no numeric suffix.
        /// </summary>
        [JsonProperty(PropertyName = "support_rod_length")]
        public double? HangerRodLength1 { get; set; }

        [JsonProperty(PropertyName = "support_rod_length_2")]
        public double? HangerRodLength2 { get; set; }

        [JsonProperty(PropertyName = "tag_number")]
        public string TagNumber { get; set; }

        [JsonProperty(PropertyName = "unique_id")]
        public string UniqueId { get; set; }

        [JsonProperty(PropertyName = "version_number")]
        public string VersionNumber { get; set; }

        [JsonProperty(PropertyName = "wall_thickness")]
        public double? WallThickness { get; set; }

        [JsonProperty(PropertyName = "vendor")]
        public string Vendor { get; set; }

        [JsonProperty(PropertyName = "weight")]
        public double? Weight { get; set; }

        [JsonProperty(PropertyName = "hanger_cut_index")]
        public int? HangerCutIndex { get; set; }

        [JsonProperty(PropertyName = "hanger_cut_type")]
        public string HangerCutType { get; set; }

        /// <summary>
        /// Ancillaries is a list of object, so each entry is written according to its runtime type.
        /// Nested objects read back from JSON come in as untyped JSON objects, not as a specific
        /// class.
        /// </summary>
        [JsonProperty(PropertyName = "ancillaries")]
        public List<object> Ancillaries { get; set; } = new List<object>();

        /// <summary>
        /// BoughtOutFlag starts at 0 rather than null, so it is written as 0 unless a caller sets
        /// it to null.
        /// </summary>
        [JsonProperty(PropertyName = "bought_out_flag")]
        public int? BoughtOutFlag { get; set; } = 0;

        /// <summary>
        /// Coordinates, CustomData and Dimensions start empty so items can be added without a null
        /// check; assigning null through the setter replaces that empty list.
        /// </summary>
        [JsonProperty(PropertyName = "coordinates")]
        public List<CoordinateInfo> Coordinates { get; set; } = new List<CoordinateInfo>();

        [JsonProperty(PropertyName = "custom_datas")]
        public List<CustomDataInfo> CustomData { get; set; } = new List<CustomDataInfo>();

        [JsonProperty(PropertyName = "dimensions")]
        public List<DimensionInfo> Dimensions { get; set; } = new List<DimensionInfo>();

        /// <summary>
        /// WeightUnits defaults to "lb" and goes out with every message unless it is changed.
        /// </summary>
        [JsonProperty(PropertyName = "weight_units")]
        public string WeightUnits { get; set; } = "lb";

        /// <summary>
        /// HangerCuts and Subcomponents hold messages of this same class, each with its own lists.
        /// Adding a message to its own list creates a reference loop, which Newtonsoft rejects with
        /// an exception under its default settings.
        /// </summary>
        [JsonProperty(PropertyName = "hanger_cuts")]
        public List<FabProDataMessage> HangerCuts { get; set; } = new List<FabProDataMessage>();

        [JsonProperty(PropertyName = "subcomponents")]
        public List<FabProDataMessage> Subcomponents { get; set; } = new List<FabProDataMessage>();

        #endregion OPTIONAL
    }
}
