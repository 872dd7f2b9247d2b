/*
 * Maps one item record from JSON with Newtonsoft attributes, pairing each snake_case key with a
 * property. It holds no logic: identity, job, package, drawing, material, size, insulation and
 * status values are plain get/set properties. Most numbers are nullable, so an absent or null key
 * leaves them null. Id and RevitItemId are plain ints, and several dates and flags arrive as
 * strings.
 */
using Newtonsoft.Json;

namespace IxviDex.Entities.Data
{
    public class Item
    {
        /// <summary>
        /// Plain int: a missing id key leaves 0, and with default settings Newtonsoft throws rather
        /// than read a JSON null into it.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "identifier")]
        public int? Identifier { get; set; }
        /// <summary>
        /// Also a plain int, behaving like Id: an absent key gives 0, never null, so 0 cannot be
        /// told apart from a missing value.
        /// </summary>
        [JsonProperty(PropertyName = "revit_item_id")]
        public int RevitItemId { get; set; }
        [JsonProperty(PropertyName = "rod_size")]
        public int? RodSize { get; set; }
        /// <summary>
        /// Size stays as raw text, so whatever format the payload uses passes through unparsed.
        /// </summary>
        [JsonProperty(PropertyName = "size")]
        public string Size { get; set; }
        /// <summary>
        /// Gauge is a double here, whereas MaterialGauge below is an int, so the two keys do not
        /// share a numeric type.
        /// </summary>
        [JsonProperty(PropertyName = "gauge")]
        public double? Gauge { get; set; }
        [JsonProperty(PropertyName = "measurement_area")]
        public int? MeasurementArea { get; set; }
        [JsonProperty(PropertyName = "liner_spec")]
        public string LinerSpec { get; set; }
        [JsonProperty(PropertyName = "texture")]
        public string Texture { get; set; }
        [JsonProperty(PropertyName = "vendor")]
        public string Vendor { get; set; }
        [JsonProperty(PropertyName = "heat_number")]
        public string HeatNumber { get; set; }
        [JsonProperty(PropertyName = "thickness")]
        public double? Thickness { get; set; }
        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }
        [JsonProperty(PropertyName = "job_number")]
        public string JobNumber { get; set; }
        [JsonProperty(PropertyName = "job_name")]
        public string JobName { get; set; }
        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }
        [JsonProperty(PropertyName = "fixture_type")]
        public string FixtureType { get; set; }
        [JsonProperty(PropertyName = "available")]
        public int? Available { get; set; }
        [JsonProperty(PropertyName = "tag_number")]
        public string TagNumber { get; set; }
        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }
        [JsonProperty(PropertyName = "package_number")]
        public string PackageNumber { get; set; }
        [JsonProperty(PropertyName = "forge_urn")]
        public string ForgeUrn { get; set; }
        [JsonProperty(PropertyName = "round_direction_id")]
        public int? RoundDirectionId { get; set; }
        [JsonProperty(PropertyName = "container_name")]
        public string ContainerName { get; set; }
        [JsonProperty(PropertyName = "product_code")]
        public string ProductCode { get; set; }
        [JsonProperty(PropertyName = "joining_procedure_name")]
        public string JoiningProcedureName { get; set; }
        [JsonProperty(PropertyName = "filler_metal")]
        public string FillerMetal { get; set; }
        /// <summary>
        /// The four end preparations are separate string properties, one per key from end_prep_1 to
        /// end_prep_4, rather than a collection, so each is set and read on its own.
        /// </summary>
        [JsonProperty(PropertyName = "end_prep_1")]
        public string EndPrep1 { get; set; }
        [JsonProperty(PropertyName = "end_prep_2")]
        public string EndPrep2 { get; set; }
        [JsonProperty(PropertyName = "end_prep_3")]
        public string EndPrep3 { get; set; }
        [JsonProperty(PropertyName = "end_prep_4")]
        public string EndPrep4 { get; set; }
        [JsonProperty(PropertyName = "laydown_location_name")]
        public string LaydownLocationName { get; set; }
        [JsonProperty(PropertyName = "package_name")]
        public string PackageName { get; set; }
        [JsonProperty(PropertyName = "package_area")]
        public string PackageArea { get; set; }
        /// <summary>
        /// Hanger, stock, random and support rod lengths are whole numbers held as nullable ints.
        /// </summary>
        [JsonProperty(PropertyName = "hanger_size")]
        public int? HangerSize { get; set; }
        [JsonProperty(PropertyName = "stock_length")]
        public int? StockLength { get; set; }
        [JsonProperty(PropertyName = "random_length")]
        public int? RandomLength { get; set; }
        [JsonProperty(PropertyName = "paint_spec")]
        public string PaintSpec { get; set; }
        [JsonProperty(PropertyName = "material_name")]
        public string MaterialName { get; set; }
        [JsonProperty(PropertyName = "support_rod_length")]
        public int? SupportRodLength { get; set; }
        [JsonProperty(PropertyName = "support_rod_length_2")]
        public int? SupportRodLength2 { get; set; }
        /// <summary>
        /// Status-like values such as is_cut, rejected, completed and archived are nullable ints
        /// rather than bools, so null (not supplied) stays distinct from 0.
        /// </summary>
        [JsonProperty(PropertyName = "is_cut")]
        public int? IsCut { get; set; }
        [JsonProperty(PropertyName = "rejected")]
        public int? Rejected { get; set; }
        [JsonProperty(PropertyName = "completed")]
        public int? Completed { get; set; }
        [JsonProperty(PropertyName = "drawing_id")]
        public int? DrawingId { get; set; }
        [JsonProperty(PropertyName = "drawing_name")]
        public string DrawingName { get; set; }
        [JsonProperty(PropertyName = "drawing_area")]
        public string DrawingArea { get; set; }
        [JsonProperty(PropertyName = "drawing_priority")]
        public int? DrawingPriority { get; set; }
        /// <summary>
        /// Due dates here are strings, not parsed dates and not the int? DueDate used by
        /// DrawingRequest, so their format is whatever the payload carries.
        /// </summary>
        [JsonProperty(PropertyName = "package_due_date")]
        public string PackageDueDate { get; set; }
        [JsonProperty(PropertyName = "package_priority")]
        public int? PackagePriority { get; set; }
        [JsonProperty(PropertyName = "drawing_due_date")]
        public string DrawingDueDate { get; set; }
        /// <summary>
        /// OnHold is a string on this type but an int? on DrawingRequest and DrawingSerializable;
        /// nothing here converts between them.
        /// </summary>
        [JsonProperty(PropertyName = "on_hold")]
        public string OnHold { get; set; }
        [JsonProperty(PropertyName = "archived")]
        public int? Archived { get; set; }
        [JsonProperty(PropertyName = "weight")]
        public double? Weight { get; set; }
        /// <summary>
        /// MaterialThickness and MaterialGauge are the only virtual members, so a derived type can
        /// override them while the other properties stay fixed.
        /// </summary>
        [JsonProperty(PropertyName = "material_thickness")]
        public virtual double? MaterialThickness { get; set; }
        [JsonProperty(PropertyName = "material_gauge")]
        public virtual int? MaterialGauge { get; set; }
        [JsonProperty(PropertyName = "height")]
        public int? Height { get; set; }
        [JsonProperty(PropertyName = "width")]
        public int? Width { get; set; }
        [JsonProperty(PropertyName = "insulation")]
        public string Insulation { get; set; }
        /// <summary>
        /// Insulation area is the only numeric insulation field; gauge and specification are kept
        /// as strings.
        /// </summary>
        [JsonProperty(PropertyName = "insulation_area")]
        public double? InsulationArea { get; set; }
        [JsonProperty(PropertyName = "insulation_gauge")]
        public string InsulationGauge { get; set; }
        [JsonProperty(PropertyName = "insulation_specification")]
        public string InsulationSpecification { get; set; }
        [JsonProperty(PropertyName = "service_name")]
        public string ServiceName { get; set; }
        [JsonProperty(PropertyName = "service_color_name")]
        public string ServiceColorName { get; set; }
        [JsonProperty(PropertyName = "package_map")]
        public string PackageMap { get; set; }
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }
        [JsonProperty(PropertyName = "model_name")]
        public string ModelName { get; set; }
        /// <summary>
        /// The key is plural but the property is one string, so the ids must arrive as a single
        /// JSON string; a JSON array does not read into it.
        /// </summary>
        [JsonProperty(PropertyName = "work_item_ids")]
        public string WorkItemId { get; set; }
        [JsonProperty(PropertyName = "denominator")]
        public double? Denominator { get; set; }
        /// <summary>
        /// Both URLs are plain strings and are not parsed or checked here.
        /// </summary>
        [JsonProperty(PropertyName = "original_url")]
        public string OriginalUrl { get; set; }
        [JsonProperty(PropertyName = "annotated_url")]
        public string AnnotatedUrl { get; set; }
    }
}
