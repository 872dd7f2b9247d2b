/*
 * Maps revit-item records between JSON and a C# object, and wraps the REST calls that read and
 * write them. Enum-valued fields travel as text through the *_String properties, which translate
 * to and from enum members. BoughtOut is a bool view over the integer bought_out_flag. The static
 * GetMany overloads build a path and a query dictionary and pass both to ClientHelper.GetMany with
 * the shared client instance, while PostMany and PostManyAsync go through RevitItem_Postable.
 * Equality and hashing depend only on GloballyUniqueId, and an extension converts items to
 * PreSpoolingData by serializing them to JSON and reading them back.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Net.Extensions.Primitives;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// JSON names come from the JsonProperty attributes. Members marked JsonIgnore live only in
    /// memory and are lost in any serialize and deserialize pass, including the conversion done by
    /// AsPreSpoolingData.
    /// </summary>
    public class RevitItem
    {
        [JsonProperty(PropertyName = "alias")]
        public string Alias
        {
            get; set;
        }

        /// <summary>
        /// This and the other created, deleted, archived, job, package and last-updated fields
        /// route their serialization through IgnoreOnPostConverter instead of the default handling,
        /// so changing one of them means checking that converter too.
        /// </summary>
        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived")]
        public bool? Archived
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived_by")]
        public int? ArchivedBy
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "archived_on")]
        public int? ArchivedOn
        {
            get; set;
        }

        [JsonProperty(PropertyName = "area")]
        public string Area
        {
            get; set;
        }

        /// <summary>
        /// The elements are typed object, so Json.NET fills them with JToken values rather than a
        /// specific class. The empty-list default gives a new item a list to add to.
        /// </summary>
        [JsonProperty(PropertyName = "ancillaries")]
        public List<object> Ancillaries
        {
            get; set;
        } = new List<object>();

        /// <summary>
        /// Bool view over BoughtOutFlag, with no storage of its own. It is JsonIgnore, so only the
        /// integer flag reaches JSON.
        /// </summary>
        [JsonIgnore]
        internal bool? BoughtOut
        {
            // A null flag reads as false and any nonzero flag reads as true, for example a flag of
            // 2 gives true. The getter never returns null even though the type allows it.
            get { return this.BoughtOutFlag != null ? System.Convert.ToBoolean(this.BoughtOutFlag.Value) : false; }
            set
            {
                // A null value stores 0 rather than null, and true stores 1, so after any set the
                // flag is always 0 or 1.
                this.BoughtOutFlag = value != null ? System.Convert.ToInt32(value.Value) : 0;
            }
        }

        /// <summary>
        /// Defaults to 0, so a newly built item reports BoughtOut as false and sends
        /// bought_out_flag as 0 unless it is changed.
        /// </summary>
        [JsonProperty(PropertyName = "bought_out_flag")]
        public int? BoughtOutFlag
        {
            get; set;
        } = 0;

        [JsonProperty(PropertyName = "category")]
        public string CategoryName
        {
            get; set;
        }

        /// <summary>
        /// Exists only in memory. Deserialization never fills it and serialization never sends it,
        /// unlike CategoryName.
        /// </summary>
        [JsonIgnore]
        internal string CategoryId
        {
            get; set;
        }

        [JsonProperty(PropertyName = "cid")]
        public int? CID
        {
            get; set;
        }

        [JsonProperty(PropertyName = "cloud_model_guid")]
        public string CloudModelGuid
        {
            get; set;
        }

        [JsonProperty(PropertyName = "cloud_project_guid")]
        public string CloudProjectGuid
        {
            get; set;
        }

        /// <summary>
        /// Starts as an empty list, so code can add coordinates to a new item without a null check.
        /// </summary>
        [JsonProperty(PropertyName = "coordinates")]
        public List<Elements.CoordinateModel> Coordinates
        {
            get; set;
        } = new List<Elements.CoordinateModel>();

        [JsonProperty(PropertyName = "custom_datas")]
        public List<PriraFen.Data.CustomDataModel> CustomDataModels
        {
            get; set;
        } = new List<PriraFen.Data.CustomDataModel>();

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_by")]
        public int? CreatedBy
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created_on")]
        public int? CreatedOn
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "deleted")]
        public bool? Deleted
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "deleted_by")]
        public int? DeletedBy
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "deleted_on")]
        public int? DeletedOn
        {
            get; set;
        }

        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get; set;
        }

        [JsonProperty(PropertyName = "dimensions")]
        public List<Elements.DimensionModel> DimensionModels
        {
            get; set;
        } = new List<Elements.DimensionModel>();

        [JsonProperty(PropertyName = "drawing_color_argb")]
        public string DrawingColorArgb
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "drawing_id")]
        public int? DrawingId
        {
            get; set;
        }
        [JsonProperty(PropertyName = "drawing_name")]
        public string DrawingName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "element_id")]
        public string ElementId
        {
            get; set;
        }

        [JsonProperty(PropertyName = "end_prep_1")]
        public string EndPrep1
        {
            get; set;
        }

        [JsonProperty(PropertyName = "end_prep_2")]
        public string EndPrep2
        {
            get; set;
        }

        [JsonProperty(PropertyName = "end_prep_3")]
        public string EndPrep3
        {
            get; set;
        }

        [JsonProperty(PropertyName = "end_prep_4")]
        public string EndPrep4
        {
            get; set;
        }

        /// <summary>
        /// Carries FormType as text in JSON. The getter writes the member's description. The setter
        /// accepts either that description or the member name. The same two-step lookup repeats for
        /// mep_type, object_type and revit_element_type.
        /// </summary>
        [JsonProperty(PropertyName = "form_type")]
        public string FormType_String
        {
            get
            {
                return this.FormType.GetDescription();
            }
            set
            {
                // First pass: find the first enum member whose description equals the incoming
                // text. When nothing matches, FirstOrDefault yields the enum's zero value.
                this.FormType = (from BradeLia.Common.Enumerations.FormType p in Enum.GetValues(typeof(BradeLia.Common.Enumerations.FormType)) where p.GetDescription() == value select p).FirstOrDefault();
                // A zero result triggers the fallback. This also happens when the matched member
                // itself has the value 0, and in that case the name parse below decides the
                // result.
                if (this.FormType == 0)
                {
                    BradeLia.Common.Enumerations.FormType parsed;
                    // Enum.TryParse matches member names case-sensitively and also accepts numeric
                    // text, so "5" gives the value 5 whether or not a member has that value. Null
                    // or unknown text leaves 0.
                    this.FormType = Enum.TryParse(value, out parsed) ? parsed : 0;
                }
            }
        }

        /// <summary>
        /// Holds the typed value. It is JsonIgnore, so form_type reaches JSON only through
        /// FormType_String.
        /// </summary>
        [JsonIgnore]
        public BradeLia.Common.Enumerations.FormType FormType
        {
            get; set;
        }

        [JsonProperty(PropertyName = "gauge")]
        public double? Gauge
        {
            get; set;
        }

        [JsonProperty(PropertyName = "globally_unique_id")]
        public string GloballyUniqueId
        {
            get; set;
        }

        [JsonProperty(PropertyName = "id")]
        public int? Id
        {
            get; set;
        }

        [JsonProperty(PropertyName = "insulation")]
        public string Insulation
        {
            get; set;
        }

        [JsonProperty(PropertyName = "insulation_area")]
        public double? InsulationArea
        {
            get; set;
        }

        [JsonProperty(PropertyName = "insulation_gauge")]
        public double? InsulationGauge
        {
            get; set;
        }

        [JsonProperty(PropertyName = "insulation_specification")]
        public string InsulationSpecification
        {
            get; set;
        }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "job_number")]
        public string JobNumber
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "job_title")]
        public string JobTitle
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "last_updated")]
        public int? LastUpdated
        {
            get; set;
        }

        [JsonProperty(PropertyName = "length")]
        public double? Length
        {
            get; set;
        }

        [JsonProperty(PropertyName = "length_adjust")]
        public double? LengthAdjust
        {
            get; set;
        }

        /// <summary>
        /// JsonIgnore takes precedence over JsonProperty in Json.NET, so manufacturer is neither
        /// read from nor written to JSON.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(PropertyName = "manufacturer")]
        public string Manufacturer
        {
            get; set;
        }

        [JsonProperty(PropertyName = "material_abbrv")]
        public string MaterialAbbrv
        {
            get; set;
        }

        [JsonProperty(PropertyName = "material_gauge")]
        public int? MaterialGauge
        {
            get; set;
        }

        [JsonProperty(PropertyName = "material_name")]
        public string MaterialName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "material_thickness")]
        public double? MaterialThickness
        {
            get; set;
        }

        /// <summary>
        /// Same conversion as FormType_String, applied to MepType: match by description first, then
        /// by member name or number, otherwise 0.
        /// </summary>
        [JsonProperty(PropertyName = "mep_type")]
        public string MepType_String
        {
            get
            {
                return this.MepType.GetDescription();
            }
            set
            {
                // An empty or unmatched description leaves the zero value here, so the name parse
                // on the next lines always gets a chance.
                this.MepType = (from BradeLia.Common.Enumerations.MepType p in Enum.GetValues(typeof(BradeLia.Common.Enumerations.MepType)) where p.GetDescription() == value select p).FirstOrDefault();
                if (this.MepType == 0)
                {
                    BradeLia.Common.Enumerations.MepType parsed;
                    this.MepType = Enum.TryParse(value, out parsed) ? parsed : 0;
                }
            }
        }

        [JsonIgnore]
        public BradeLia.Common.Enumerations.MepType MepType
        {
            get; set;
        }

        [JsonProperty(PropertyName = "notes")]
        public string Notes
        {
            get; set;
        }

        [JsonProperty(PropertyName = "object_type")]
        public string ObjectType_String
        {
            get
            {
                return this.ObjectType.GetDescription();
            }
            set
            {
                // Description lookup for ObjectType. It uses the same fallback order as the other
                // enum text properties, so text that matches neither way ends as 0.
                this.ObjectType = (from BradeLia.Common.Enumerations.ObjectType p in Enum.GetValues(typeof(BradeLia.Common.Enumerations.ObjectType)) where p.GetDescription() == value select p).FirstOrDefault();
                if (this.ObjectType == 0)
                {
                    BradeLia.Common.Enumerations.ObjectType parsed;
                    this.ObjectType = Enum.TryParse(value, out parsed) ? parsed : 0;
                }
            }
        }

        [JsonIgnore]
        public BradeLia.Common.Enumerations.ObjectType ObjectType
        {
            get; set;
        }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "package_name")]
        public string PackageName
        {
            get; set;
        }

        [JsonConverter(typeof(BradeLia.Fab.Authentication.IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "package_number")]
        public string PackageNumber
        {
            get; set;
        }

        [JsonProperty(PropertyName = "part_guid")]
        public string PartGuid
        {
            get; set;
        }

        [JsonProperty(PropertyName = "product_code")]
        public string ProductCode
        {
            get; set;
        }

        [JsonProperty(PropertyName = "revit_element_type")]
        public string RevitElementType_String
        {
            get
            {
                return this.RevitElementType.GetDescription();
            }
            set
            {
                // Description lookup for RevitElementType. When the text matches no description,
                // the member name or a numeric string is tried next.
                this.RevitElementType = (from BradeLia.Common.Enumerations.RevitElementType p in Enum.GetValues(typeof(BradeLia.Common.Enumerations.RevitElementType)) where p.GetDescription() == value select p).FirstOrDefault();
                if (this.RevitElementType == 0)
                {
                    BradeLia.Common.Enumerations.RevitElementType parsed;
                    this.RevitElementType = Enum.TryParse(value, out parsed) ? parsed : 0;
                }
            }
        }

        [JsonIgnore]
        public BradeLia.Common.Enumerations.RevitElementType RevitElementType
        {
            get; set;
        }

        [JsonProperty(PropertyName = "revit_file_name")]
        public string RevitFileName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "revit_file_path")]
        public string RevitFilePath
        {
            get; set;
        }

        [JsonProperty(PropertyName = "rod_size")]
        public double? HangerRodSize
        {
            get; set;
        }

        [JsonProperty(PropertyName = "service_abbreviation")]
        public string ServiceAbbreviation
        {
            get; set;
        }

        [JsonProperty(PropertyName = "service_name")]
        public string ServiceName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "service_type")]
        public string ServiceType
        {
            get; set;
        }

        [JsonProperty(PropertyName = "service_color_name")]
        public string ServiceColorName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "service_color_argb")]
        public string ServiceColorArgb
        {
            get; set;
        }

        [JsonProperty(PropertyName = "size")]
        public string Size
        {
            get; set;
        }

        [JsonProperty(PropertyName = "source_name")]
        public string SourceName
        {
            get; set;
        }

        [JsonProperty(PropertyName = "specification")]
        public string Specification
        {
            get; set;
        }

        [JsonProperty(PropertyName = "specification_abbreviation")]
        public string SpecificationAbbreviation
        {
            get; set;
        }

        [JsonProperty(PropertyName = "status")]
        public string Status
        {
            get; set;
        }

        /// <summary>
        /// Ignored by Json.NET in both directions despite its JsonProperty name, so
        /// subcomponent_type is never exchanged.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(PropertyName = "subcomponent_type")]
        public string SubcomponentType
        {
            get; set;
        }

        [JsonProperty(PropertyName = "support_rod_length")]
        public double? HangerRodLength1
        {
            get; set;
        }

        [JsonProperty(PropertyName = "support_rod_length_2")]
        public double? HangerRodLength2
        {
            get; set;
        }

        [JsonProperty(PropertyName = "tag_number")]
        public string TagNumber
        {
            get; set;
        }

        [JsonProperty(PropertyName = "unique_id")]
        public string UniqueId
        {
            get; set;
        }

        [JsonProperty(PropertyName = "version_number")]
        public string VersionNumber
        {
            get; set;
        }

        [JsonProperty(PropertyName = "vendor")]
        public string Vendor
        {
            get; set;
        }

        [JsonProperty(PropertyName = "wall_thickness")]
        public double? WallThickness
        {
            get; set;
        }

        [JsonProperty(PropertyName = "weight")]
        public double? Weight
        {
            get; set;
        }

        /// <summary>
        /// Non-nullable view of Weight for display. A null weight gives 0 and 12.5 stays 12.5, so a
        /// missing weight and a zero weight look the same here.
        /// </summary>
        [JsonIgnore]
        public double DisplayWeight
        {
            get
            {
                return this.Weight != null ? this.Weight.GetValueOrDefault() : 0;
            }
        }
        [JsonProperty(PropertyName = "hanger_cut_index")]
        public int? HangerCutIndex
        {
            get; set;
        }

        [JsonProperty(PropertyName = "hanger_cut_type")]
        public string HangerCutType
        {
            get; set;
        }

        /// <summary>
        /// JsonIgnore keeps hanger cuts out of requests and responses. The list is filled only in
        /// memory and does not survive the JSON round trip in AsPreSpoolingData.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(PropertyName = "hanger_cuts")]
        public List<RevitItem> HangerCuts { get; set; } = new List<RevitItem>();

        /// <summary>
        /// Like HangerCuts, subcomponents stay in memory and are not exchanged with the API.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(PropertyName = "subcomponents")]
        public List<RevitItem> Subcomponents { get; set; } = new List<RevitItem>();

        /// <summary>
        /// Memory-only coordinate that serialization never sends or fills.
        /// </summary>
        [JsonIgnore]
        public Elements.CoordinateModel TagEndCoordinate
        {
            get; set;
        }

        /// <summary>
        /// Filtered query over revit items. The third overload also has only optional parameters,
        /// so a call with no arguments is ambiguous and does not compile. Callers pick this
        /// overload with a List&lt;int&gt; or a named argument such as jobIds.
        /// </summary>
        public static List<RevitItem> GetMany(List<int> jobIds = null, List<int> packageIds = null, List<int> drawingIds = null, List<string> uniqueIds = null, string app_type = null)
        {
            string path = "/api/revit-items/";

            // Each list becomes distinct comma-joined text, for example jobIds [5, 5, 7] gives
            // "5,7". Null or empty lists and a null app_type become null, and the Where filter
            // drops them so they do not appear in the query.
            var parameters = new Dictionary<string, string>()
            {
                { "jobIds", ((jobIds == null || jobIds.Count == 0) ? null : string.Join(",", jobIds.Distinct())) },
                { "packageIds", ((packageIds == null || packageIds.Count == 0) ? null : string.Join(",", packageIds.Distinct())) },
                { "drawingIds", ((drawingIds == null || drawingIds.Count == 0) ? null : string.Join(",", drawingIds.Distinct())) },
                { "uniqueIds", uniqueIds == null || uniqueIds.Count == 0 ? null : string.Join(",", uniqueIds.Distinct()) },
                { "app_type", app_type },
            }.Where(p => p.Value != null && p.Value != null);

            // ToDictionary turns the filtered pairs back into a dictionary for ClientHelper. The
            // request goes through the shared BradeLiaFabRestClient instance.
            return BradeLia.Fab.Authentication.ClientHelper.GetMany<RevitItem>(path, null,
                parameters.ToDictionary(p => p.Key, p => p.Value), null, BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Fetches items by their numeric ids, which are put into the URL path and also sent as the
        /// ids parameter.
        /// </summary>
        public static List<RevitItem> GetMany(List<int> ids, string app_type = null)
        {
            // The ids are de-duplicated into the path, so [3, 3, 4] gives "/api/revit-items/3,4".
            // ids must not be null, because Distinct throws ArgumentNullException for a null
            // source.
            string path = $"/api/revit-items/{string.Join(",", ids.Distinct())}";

            var parameters = new Dictionary<string, string>()
            {
                { "ids", ((ids == null || ids.Count == 0) ? null : string.Join(",", ids.Distinct())) },
                { "app_type", app_type },
            }.Where(p => p.Value != null || p.Value == null);

            return BradeLia.Fab.Authentication.ClientHelper.GetMany<RevitItem>(path, null,
                parameters.ToDictionary(p => p.Key, p => p.Value), null, BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Queries the connectors endpoint by unique ids, package id and urn. Only the arguments
        /// that are given become query parameters.
        /// </summary>
        public static List<RevitItem> GetMany(List<string> uniqueIds = null, int? package_id = null, string urn = null)
        {
            string path = "/api/revit-items/connectors";

            // A package_id of 42 becomes "42". A null package_id or urn, or an empty list of
            // unique ids, is dropped by the filter below.
            var parameters = new Dictionary<string, string>()
            {
                { "unique_ids", uniqueIds == null || uniqueIds.Count == 0 ? null : string.Join(",", uniqueIds.Distinct()) },
                { "package_id", package_id != null ? package_id.ToString() : null },
                { "urn", urn },
            }.Where(p => p.Value != null && p.Value != null);

            return BradeLia.Fab.Authentication.ClientHelper.GetMany<RevitItem>(path, null,
                parameters.ToDictionary(p => p.Key, p => p.Value), null, BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Returns the RevitItem_Postable result itself, so async callers must read its Created,
        /// Updated and NotModified lists themselves.
        /// </summary>
        public static Task<RevitItem_Postable> PostManyAsync(List<RevitItem> revitItems, bool ignoreRevisions)
        {
            return RevitItem_Postable.PostOneAsync($"/api/revit-items/", revitItems, ignoreRevisions);
        }

        /// <summary>
        /// Synchronous post that flattens the result into one list of items.
        /// </summary>
        public static List<RevitItem> PostMany(List<RevitItem> revitItems, bool ignoreRevisions)
        {
            var postable = RevitItem_Postable.PostOne($"/api/revit-items/", revitItems, ignoreRevisions);
            // The lists are joined in a fixed order. For example, Created [a], Updated [b, c] and
            // NotModified [d] give [a, b, c, d]. A null result gives an empty list.
            return postable == null ? new List<RevitItem>() : postable.Created.Concat(postable.Updated).Concat(postable.NotModified).ToList();
        }

        /// <summary>
        /// Two items are equal when their GloballyUniqueId strings match exactly; no other field is
        /// compared. Two items that both lack a GUID also compare equal, because null == null is
        /// true.
        /// </summary>
        public override bool Equals(object obj)
        {
            var revitItem = obj as RevitItem;
            return revitItem == null ? false : GloballyUniqueId == revitItem.GloballyUniqueId;
        }

        /// <summary>
        /// Built only from GloballyUniqueId so that it stays consistent with Equals when items are
        /// used in HashSet, Distinct or dictionary keys.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 0;
            // A null, empty or whitespace GUID hashes to 0. Items with equal GUIDs always get
            // equal hashes, and items with different GUIDs may still collide.
            if (!string.IsNullOrWhiteSpace(this.GloballyUniqueId))
            {
                hash += this.GloballyUniqueId.GetHashCode();
            }
            return hash;
        }
    }

    public static class RevitItemExtensions
    {
        /// <summary>
        /// Converts items by serializing them to JSON and deserializing that JSON as
        /// PreSpoolingData. Only JSON-mapped properties carry over, so memory-only members such as
        /// HangerCuts, Subcomponents and CategoryId are lost.
        /// </summary>
        public static List<PreSpoolingData> AsPreSpoolingData(this IEnumerable<RevitItem> fabproObjects)
        {
            var preSpoolingObjects = new List<PreSpoolingData>();
            try
            {
                // Uses the input directly when it is already a List<RevitItem>, so the list is not
                // copied before serialization.
                var fabpros = fabproObjects as List<RevitItem>;
                // Matching happens through JSON names, so renaming a JsonProperty on RevitItem
                // changes what PreSpoolingData receives.
                preSpoolingObjects = BradeLia.Fab.Authentication.Serialization.DeserializeFromJson<List<PreSpoolingData>>(
                    BradeLia.Fab.Authentication.Serialization.SerializeManyToJson(fabpros != null ? fabpros : fabproObjects.ToList()));

                var emptyUniqueIds = new List<PreSpoolingData>() { };
                // Each record missing a UniqueId borrows its GloballyUniqueId. For example,
                // UniqueId null and GUID "g1" gives UniqueId "g1", and that record is kept.
                foreach (var preSpoolingObj in preSpoolingObjects)
                {
                    if (preSpoolingObj.UniqueId == null)
                    {
                        preSpoolingObj.UniqueId = preSpoolingObj.GloballyUniqueId;
                    }
                    // This is checked again after the fallback, so only records that lack both ids
                    // are set aside for removal.
                    if (preSpoolingObj.UniqueId == null)
                    {
                        emptyUniqueIds.Add(preSpoolingObj);
                    }
                }

                // Except runs only when something needs removing, which leaves the deserialized
                // list as it was in the common case.
                if (emptyUniqueIds != null && emptyUniqueIds.Count > 0)
                {
                    // Except uses PreSpoolingData's own equality and returns distinct elements.
                    // Duplicates that compare equal under that equality are collapsed as well as
                    // removed.
                    preSpoolingObjects = preSpoolingObjects.Except(emptyUniqueIds).ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and does not propagate. A null input makes ToList throw
                // ArgumentNullException, which ends here and gives an empty result.
                BradeLia.Logging.Log.Instance.Error(ex);
            }
            // After a failure the result is whatever had been assigned by then: either the empty
            // starting list or the deserialized records, possibly with UniqueIds already filled
            // but not yet filtered.
            return preSpoolingObjects;
        }
    }
}
