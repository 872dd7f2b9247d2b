/*
 * CuttingMachineItem is the JSON shape of one item record. It carries the item's job, package,
 * spool, drawing and stage context together with its geometry points and attributes, all mapped
 * field by field from snake_case keys. It has no behaviour of its own; CuttingMachinePoint and
 * CuttingMachineAttribute supply the nested entries. Almost every scalar is nullable, so a missing
 * key stays null and can be told apart from zero or false. Id is the exception and reads as 0 when
 * absent.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace PriraFen.Data
{
    public class CuttingMachineItem
    {
        [JsonProperty(PropertyName = "annotated_url")]
        public string AnnotatedUrl { get; set; }

        [JsonProperty(PropertyName = "backorder")]
        public int? Backorder { get; set; }

        [JsonProperty(PropertyName = "backorder_bol")]
        public string BackorderBol { get; set; }

        [JsonProperty(PropertyName = "backorder_notes")]
        public string BackorderNotes { get; set; }

        /// <summary>
        /// Initialised to an empty list, so a record without this key has no points instead of
        /// null. A key that is present but null still sets null under default serializer settings.
        /// </summary>
        [JsonProperty(PropertyName = "branch_points")]
        public List<CuttingMachinePoint> BranchPoints { get; set; } = new List<CuttingMachinePoint>();

        /// <summary>
        /// The JSON key is spelled "centre_point" while the property is CenterPoint. A rename must
        /// keep the key.
        /// </summary>
        [JsonProperty(PropertyName = "centre_point")]
        public CuttingMachinePoint CenterPoint { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "drawing_bol")]
        public string DrawingBol { get; set; }

        /// <summary>
        /// DrawingIds is a single string, not a list, and this class does not split it.
        /// </summary>
        [JsonProperty(PropertyName = "drawing_ids")]
        public string DrawingIds { get; set; }

        /// <summary>
        /// DueDate is kept as a nullable integer; no conversion to a date happens here.
        /// </summary>
        [JsonProperty(PropertyName = "due_date")]
        public int? DueDate { get; set; }

        [JsonProperty(PropertyName = "element_type")]
        public string ElementType { get; set; }

        [JsonProperty(PropertyName = "element_type_name")]
        public string ElementTypeName { get; set; }

        /// <summary>
        /// Like BranchPoints, this list starts empty, so a missing key leaves it usable.
        /// </summary>
        [JsonProperty(PropertyName = "end_points")]
        public List<CuttingMachinePoint> EndPoints { get; set; } = new List<CuttingMachinePoint>();

        [JsonProperty(PropertyName = "forge_urn")]
        public string ForgeUrn { get; set; }

        /// <summary>
        /// A nullable bool, so a missing key (null) can be told apart from an explicit false.
        /// </summary>
        [JsonProperty(PropertyName = "has_isogrid")]
        public bool? HasIsogrid { get; set; }

        /// <summary>
        /// The only non-nullable number here, so a missing "id" deserializes as 0.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "isogrid_id")]
        public int? IsogridId { get; set; }

        /// <summary>
        /// Starts empty, so loops over ItemAttributes need no null check unless the JSON sends null
        /// explicitly.
        /// </summary>
        [JsonProperty(PropertyName = "item_attributes")]
        public List<CuttingMachineAttribute> ItemAttributes { get; set; } = new List<CuttingMachineAttribute>();

        [JsonProperty(PropertyName = "item_generic")]
        public int? ItemGeneric { get; set; }

        [JsonProperty(PropertyName = "job_generic")]
        public int? JobGeneric { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "job_name")]
        public string JobName { get; set; }

        [JsonProperty(PropertyName = "job_number")]
        public string JobNumber { get; set; }

        [JsonProperty(PropertyName = "laydown_location")]
        public string LaydownLocation { get; set; }

        /// <summary>
        /// Loaded and Locked stay nullable ints as received. Nothing here maps them to bools.
        /// </summary>
        [JsonProperty(PropertyName = "loaded")]
        public int? Loaded { get; set; }

        [JsonProperty(PropertyName = "locked")]
        public int? Locked { get; set; }

        [JsonProperty(PropertyName = "model_name")]
        public string ModelName { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "original_url")]
        public string OriginalUrl { get; set; }

        [JsonProperty(PropertyName = "package_area")]
        public string PackageArea { get; set; }

        [JsonProperty(PropertyName = "package_generic")]
        public int? PackageGeneric { get; set; }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        [JsonProperty(PropertyName = "package_map")]
        public string PackageMap { get; set; }

        [JsonProperty(PropertyName = "package_name")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "piping_spec")]
        public string PipingSpec { get; set; }

        [JsonProperty(PropertyName = "priority")]
        public int? Priority { get; set; }

        [JsonProperty(PropertyName = "priority_level")]
        public int? PriorityLevel { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public int? Quantity { get; set; }

        [JsonProperty(PropertyName = "size")]
        public string Size { get; set; }

        [JsonProperty(PropertyName = "skey")]
        public string Skey { get; set; }

        [JsonProperty(PropertyName = "source_name")]
        public string SourceName { get; set; }

        [JsonProperty(PropertyName = "spool_id")]
        public int? SpoolId { get; set; }

        [JsonProperty(PropertyName = "spool_name")]
        public string SpoolName { get; set; }

        [JsonProperty(PropertyName = "spool_unique_id")]
        public string SpoolUniqueId { get; set; }

        [JsonProperty(PropertyName = "stage_name")]
        public string StageName { get; set; }

        [JsonProperty(PropertyName = "tag_number")]
        public string TagNumber { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "unique_id")]
        public string UniqueId { get; set; }

        [JsonProperty(PropertyName = "user_id")]
        public int? UserId { get; set; }

        /// <summary>
        /// WallThickness and Weight are nullable doubles, so a missing key stays null rather than
        /// 0.
        /// </summary>
        [JsonProperty(PropertyName = "wall_thickness")]
        public double? WallThickness { get; set; }

        [JsonProperty(PropertyName = "weight")]
        public double? Weight { get; set; }

        [JsonProperty(PropertyName = "work_item_id")]
        public int? WorkItemId { get; set; }

        /// <summary>
        /// The list initialisers above run before this empty constructor body, so the lists exist
        /// as soon as the object is created.
        /// </summary>
        public CuttingMachineItem()
        { }
    }

}
