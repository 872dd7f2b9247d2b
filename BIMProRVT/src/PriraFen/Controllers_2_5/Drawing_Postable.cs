/*
 * Creates drawings in a package through multipart POSTs to /api/drawings, in three forms: drawing
 * metadata only, PDF files only, or both together. Each drawing is first reduced to a
 * Drawing_Simple and serialized to JSON. package_id and creation_source are always sent as
 * separate parameters, and file paths are de-duplicated before upload. Each form returns the list
 * of Drawing objects that ClientHelper parses from the response and uses the given RestClient,
 * which may be null.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Postable
    {
        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }
        [JsonProperty(PropertyName = "creation_source")]
        public string CreationSource { get; set; }
        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; }

        public static List<Drawing> PostMany(
            int packageId,
            List<Drawing> drawings,
            string creationSource = "revit",
            RestClient client = null)
        {
            // A null list stays null and an empty list becomes an empty list, so the two cases
            // reach the serializer differently; otherwise each drawing is mapped through
            // AsDrawing_Simple.
            List<Drawing_Simple> drawings_simple = drawings == null
                ? null
                : drawings.Count == 0
                ? new List<Drawing_Simple>()
                : drawings.Select(p => p.AsDrawing_Simple()).ToList();

            // The body is a Drawing_Postable whose Data already holds a JSON string, so the
            // drawings are encoded twice: once as an array, then again as a string inside the
            // outer object. The Name of that body parameter holds a content type string, not a
            // field name.
            return ClientHelper.PostOne_MultiPart<Drawing_Postable, List<Drawing>>(
                    "/api/drawings",
                    serializable: null,
                    headers: null,
                    new List<RestParameterDefinition>()
                    {
                        new RestParameterDefinition { Name = "package_id", Value = packageId.ToString() },
                        new RestParameterDefinition { Name = "creation_source", Value = creationSource },
                        new RestParameterDefinition
                        {
                            Name = "application/json; charset=utf-8",
                            Value = Serialization.SerializeOneToJson(new Drawing_Postable()
                            {
                                PackageId = packageId,
                                CreationSource = creationSource,
                                Data = Serialization.SerializeManyToJson(drawings_simple)
                            }),
                            ParameterType = ParameterType.RequestBody
                        }
                    },
                    client: client);
        }
        public static List<Drawing> PostMany(
           int packageId,
           List<string> pdfFilePaths,
           string creationSource = "revit",
           RestClient client = null
           )
        {
            // Uploads files with no drawing metadata; pdfFilePaths must not be null, because
            // Distinct throws ArgumentNullException on a null source.
            return ClientHelper.PostOne_MultiPart<Drawing_Postable, List<Drawing>>(
                        "/api/drawings",
                        serializable: null,
                        headers: null,
                        new List<RestParameterDefinition>()
                        {
                            new RestParameterDefinition { Name = "package_id", Value = packageId.ToString() },
                            new RestParameterDefinition { Name = "creation_source", Value = creationSource }
                        },
                        pdfFilePaths.Distinct().ToList(),
                        client: client);
        }
        public static List<Drawing> PostMany(
           int packageId,
           List<Drawing> drawings,
           List<string> pdfFilePaths,
           string creationSource = "revit",
           RestClient client = null
           )
        {
            // Both guards return null without posting, so this overload needs at least one drawing
            // and one file path; drawings with no files send nothing.
            if (drawings == null || drawings.Count == 0)
            {
                return null;
            }

            if (pdfFilePaths == null || pdfFilePaths.Count == 0)
            {
                return null;
            }

            // After the guards, drawings is non-null and non-empty, so only the AsDrawing_Simple
            // mapping applies here.
            List<Drawing_Simple> drawings_simple = drawings == null
                ? null
                : drawings.Count == 0
                ? new List<Drawing_Simple>()
                : drawings.Select(p => p.AsDrawing_Simple()).ToList();

            // Unlike the metadata-only overload, the serialized array is sent directly as the data
            // body parameter, with no outer Drawing_Postable around it.
            return ClientHelper.PostOne_MultiPart<List<Drawing_Simple>, List<Drawing>>(
                        "/api/drawings",
                        serializable: null,
                        headers: null,
                        new List<RestParameterDefinition>()
                        {
                            new RestParameterDefinition { Name = "package_id", Value = packageId.ToString() },
                            new RestParameterDefinition { Name = "creation_source", Value = creationSource },
                            new RestParameterDefinition { Name = "data", Value = Serialization.SerializeManyToJson(drawings_simple), ParameterType = ParameterType.RequestBody }
                        },
                        pdfFilePaths.Distinct().ToList(),
                        client: client);
        }

        public Drawing_Postable()
        {

        }
    }
}
