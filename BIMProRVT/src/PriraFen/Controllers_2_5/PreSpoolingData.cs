/*
 * Models one pre-spooling element record exchanged with /api/pre-spooling/, and provides the
 * static calls that read and write such records through ClientHelper on the shared
 * BradeLiaFabRestClient client. Records are fetched either by job and model name or by a list of
 * ids. They are saved in bulk through PreSpoolingData_Postable, whose created and updated reply
 * lists come back merged. Identity rests only on GloballyUniqueId: Equals and GetHashCode ignore
 * every other field, so hash-based collections and LINQ set operations treat records with the same
 * id as one.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingData
    {
		[JsonProperty(PropertyName = "alias")]
		public string Alias { get; set; }

		[JsonProperty(PropertyName = "area")]
		public string Area { get; set; }

		/// <summary>
		/// Non-nullable, so it holds 0 unless set.
		/// </summary>
		[JsonProperty(PropertyName = "bought_out_flag")]
		public Int32 BoughtOutFlag { get; set; }

		[JsonProperty(PropertyName = "category")]
		public String Category { get; set; }

		[JsonProperty(PropertyName = "cid")]
		public Int32? Cid { get; set; }

		[JsonProperty(PropertyName = "cloud_model_guid")]
		public String CloudModelGuid { get; set; }

		[JsonProperty(PropertyName = "cloud_project_guid")]
		public String CloudProjectGuid { get; set; }

		/// <summary>
		/// Starts as an empty list so connectors can be added without a null check.
		/// </summary>
		[JsonProperty(PropertyName = "coordinates")]
		public List<ConnectorData_PreSpoolingData> Coordinates { get; set; } = new List<ConnectorData_PreSpoolingData>();

		/// <summary>
		/// Converted by IgnoreOnPostConverter, as are created_by, is_spooled and last_updated; the
		/// value is held as a nullable integer, not a date type.
		/// </summary>
		[JsonProperty(PropertyName = "created_on")]
		[JsonConverter(typeof(IgnoreOnPostConverter))]
		public Int32? CreatedOn { get; set; }

		[JsonProperty(PropertyName = "created_by")]
		[JsonConverter(typeof(IgnoreOnPostConverter))]
		public int? CreatedBy { get; set; }

		[JsonProperty(PropertyName = "description")]
		public String Description { get; set; }

		[JsonProperty(PropertyName = "drawing_color_argb")]
		public String DrawingColorArgb { get; set; }

		[JsonProperty(PropertyName = "drawing_name")]
		public String DrawingName { get; set; }

		[JsonProperty(PropertyName = "drawing_id")]
		public Int32? DrawingId { get; set; }

		[JsonProperty(PropertyName = "element_id")]
		public String ElementId { get; set; }

		[JsonProperty(PropertyName = "end_prep_1")]
		public String EndPrep1 { get; set; }

		[JsonProperty(PropertyName = "end_prep_2")]
		public String EndPrep2 { get; set; }

		[JsonProperty(PropertyName = "end_prep_3")]
		public String EndPrep3 { get; set; }

		[JsonProperty(PropertyName = "end_prep_4")]
		public String EndPrep4 { get; set; }

		[JsonProperty(PropertyName = "form_type")]
		public String FormType { get; set; }

		[JsonProperty(PropertyName = "gauge")]
		public Double? Gauge { get; set; }

		/// <summary>
		/// The sole key used by Equals and GetHashCode below.
		/// </summary>
		[JsonProperty(PropertyName = "globally_unique_id")]
		public String GloballyUniqueId { get; set; }

		[JsonProperty(PropertyName = "hanger_cut_index")]
		public Int32? HangerCutIndex { get; set; }

		[JsonProperty(PropertyName = "hanger_cut_type")]
		public String HangerCutType { get; set; }

		/// <summary>
		/// Nullable, so a record built locally has no id until one is assigned; Equals does not
		/// look at it.
		/// </summary>
		[JsonProperty(PropertyName = "id")]
		public Int32? Id { get; set; }

		[JsonProperty(PropertyName = "insulation")]
		public String Insulation { get; set; }

		[JsonProperty(PropertyName = "insulation_area")]
		public Double? InsulationArea { get; set; }

		[JsonProperty(PropertyName = "insulation_gauge")]
		public Double? InsulationGauge { get; set; }

		[JsonProperty(PropertyName = "insulation_specification")]
		public String InsulationSpecification { get; set; }

		[JsonProperty(PropertyName = "is_spooled")]
		[JsonConverter(typeof(IgnoreOnPostConverter))]
		public Boolean? IsSpooled { get; set; }

		[JsonProperty(PropertyName = "job_id")]
		public Int32? JobId { get; set; }

		[JsonProperty(PropertyName = "last_updated")]
		[JsonConverter(typeof(IgnoreOnPostConverter))]
		public Int32? LastUpdated { get; set; }

		[JsonProperty(PropertyName = "length")]
		public Double? Length { get; set; }

		[JsonProperty(PropertyName = "length_adjust")]
		public Double? LengthAdjust { get; set; }

		[JsonProperty(PropertyName = "manufacturer")]
		public String Manufacturer { get; set; }

		[JsonProperty(PropertyName = "material_abbreviation")]
		public String MaterialAbbreviation { get; set; }

		/// <summary>
		/// Held as an integer, unlike the double-valued gauge and insulation_gauge fields.
		/// </summary>
		[JsonProperty(PropertyName = "material_gauge")]
		public Int32? MaterialGauge { get; set; }

		[JsonProperty(PropertyName = "material_name")]
		public String MaterialName { get; set; }

		[JsonProperty(PropertyName = "material_thickness")]
		public Double? MaterialThickness { get; set; }

		[JsonProperty(PropertyName = "mep_type")]
		public String MepType { get; set; }

		[JsonProperty(PropertyName = "model_name")]
		public String ModelName { get; set; }

		[JsonProperty(PropertyName = "notes")]
		public String Notes { get; set; }

		[JsonProperty(PropertyName = "object_type")]
		public String ObjectType { get; set; }

		[JsonProperty(PropertyName = "package_id")]
		public Int32? PackageId { get; set; }

		[JsonProperty(PropertyName = "part_guid")]
		public String PartGuid { get; set; }

		[JsonProperty(PropertyName = "product_code")]
		public String ProductCode { get; set; }

		[JsonProperty(PropertyName = "revit_element_type")]
		public String RevitElementType { get; set; }

		[JsonProperty(PropertyName = "revit_file_name")]
		public String RevitFileName { get; set; }

		[JsonProperty(PropertyName = "revit_file_path")]
		public String RevitFilePath { get; set; }

		[JsonProperty(PropertyName = "rod_size")]
		public Double? RodSize { get; set; }

		[JsonProperty(PropertyName = "service_abbreviation")]
		public String ServiceAbbreviation { get; set; }

		[JsonProperty(PropertyName = "service_color_argb")]
		public String ServiceColorArgb { get; set; }

		[JsonProperty(PropertyName = "service_color_name")]
		public String ServiceColorName { get; set; }

		[JsonProperty(PropertyName = "service_name")]
		public String ServiceName { get; set; }

		[JsonProperty(PropertyName = "service_type")]
		public String ServiceType { get; set; }

		[JsonProperty(PropertyName = "size")]
		public String Size { get; set; }

		[JsonProperty(PropertyName = "source_name")]
		public String SourceName { get; set; }

		[JsonProperty(PropertyName = "specification")]
		public String Specification { get; set; }

		[JsonProperty(PropertyName = "specification_abbreviation")]
		public String SpecificationAbbreviation { get; set; }

		[JsonProperty(PropertyName = "spool_color")]
		public String SpoolColor { get; set; }

		[JsonProperty(PropertyName = "status")]
		public String Status { get; set; }

		[JsonProperty(PropertyName = "subcomponent_type")]
		public String SubcomponentType { get; set; }

		[JsonProperty(PropertyName = "support_rod_length")]
		public Double? SupportRodLength { get; set; }

		[JsonProperty(PropertyName = "tag_number")]
		public String TagNumber { get; set; }

		[JsonProperty(PropertyName = "unique_id")]
		public String UniqueId { get; set; }

		[JsonProperty(PropertyName = "version_number")]
		public String VersionNumber { get; set; }

		[JsonProperty(PropertyName = "wall_thickness")]
		public Double? WallThickness { get; set; }

		[JsonProperty(PropertyName = "vendor")]
		public String Vendor { get; set; }

		[JsonProperty(PropertyName = "weight")]
		public Double? Weight { get; set; }

		/// <summary>
		/// Two records are equal when their GloballyUniqueId strings match by ordinal comparison,
		/// whatever their other fields hold: two records with id "A" but different lengths are
		/// equal, and so are two records whose ids are both null.
		/// </summary>
		public override bool Equals(object obj)
		{
			// The as cast gives null both for null input and for objects that are not
			// PreSpoolingData, so either case returns false below.
			var other = obj as PreSpoolingData;

			if (other == null)
			{
				return false;
			}

			return
				this.GloballyUniqueId == other.GloballyUniqueId;
		}

		/// <summary>
		/// Kept in step with Equals: records with equal ids hash alike, and null, empty or
		/// whitespace-only ids all hash to 0, so records without a usable id share one bucket.
		/// </summary>
		public override int GetHashCode()
		{
			var hashCode = 0;

			// Skipping whitespace-only ids also keeps GetHashCode from being called on a null
			// string.
			if (!String.IsNullOrWhiteSpace(GloballyUniqueId))
			{
				hashCode += GloballyUniqueId.GetHashCode();
			}

			return hashCode;
		}

		/// <summary>
		/// Fetches records for one job and model. jobId goes as its decimal text (42 becomes "42")
		/// and modelName goes as given, under the keys job_id and model_name in the dictionary
		/// passed to ClientHelper.GetMany. The result is returned just as ClientHelper gives it.
		/// </summary>
		public static
			System.Collections.Generic.List<PreSpoolingData> GetMany(Int32 jobId, String modelName)
		{
			var objs =
				ClientHelper.GetMany<PreSpoolingData>("/api/pre-spooling/",
				null,
				new Dictionary<String, String>() {
                        { "job_id", jobId.ToString() },
                        { "model_name", modelName }
				},
                null,
                BradeLiaFabRestClient.Instance.Client);

			return objs;
		}

		/// <summary>
		/// Fetches records by id, placing the ids in the path, joined by commas after repeats are
		/// removed. For example, [12, 7, 12] gives "/api/pre-spooling/12,7", keeping first-seen
		/// order. An empty list leaves the bare "/api/pre-spooling/" path. A null list throws
		/// ArgumentNullException from Distinct before any request is made.
		/// </summary>
		public static
			System.Collections.Generic.List<PreSpoolingData> GetMany(System.Collections.Generic.List<int> ids)
		{
			var objs =
				ClientHelper.GetMany<PreSpoolingData>("/api/pre-spooling/" + string.Join(",", ids.Distinct()),
				null,
				null,
                null,
                BradeLiaFabRestClient.Instance.Client);

			return objs;
		}

		/// <summary>
		/// Saves the records in one post through PreSpoolingData_Postable.PostOne and returns the
		/// server's created records followed by its updated ones. With 2 created and 1 updated, the
		/// result has 3 entries, with the created pair first.
		/// </summary>
		public static
			System.Collections.Generic.List<PreSpoolingData> PostMany(System.Collections.Generic.List<PreSpoolingData> preSpoolingDatas)
		{
			var objs =
				PreSpoolingData_Postable.PostOne(preSpoolingDatas);

			// A null response becomes an empty list, so an empty result can mean either no reply
			// or nothing created or updated.
			if (objs == null) return new List<PreSpoolingData>();

			// Created and Updated must both be non-null here, because Concat throws
			// ArgumentNullException on a null sequence.
			return objs.Created.Concat(objs.Updated).ToList();
		}
    }
}
