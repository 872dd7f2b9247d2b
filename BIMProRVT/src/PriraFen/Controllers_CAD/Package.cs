/*
 * Package maps one package record of a job and wraps its CAD API routes, all called through the
 * caller's client. GetMany lists packages for a job id, PostOne creates a package and PutOne
 * updates one at its id route. DueDate passes through MinDateTimeConverter, which turns a JSON
 * null into today's date and text that cannot be parsed into DateTime.MinValue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

using BradeLia.Fab.Authentication;

using RestSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace PriraFen.Controllers_CAD
{
  [JsonObject(MemberSerialization.OptIn)]
  public class Package : BaseModel
  {
    [JsonProperty(PropertyName = "id")]
    public int? Id { get; set; }

    [JsonProperty(PropertyName = "JobID")]
    public int? JobId { get; set; }

    [JsonProperty(PropertyName = "PackageName")]
    public string PackageName { get; set; }

    [JsonProperty(PropertyName = "description")]
    public string Description { get; set; }


    /// <summary>
    /// WorkFlowId travels under the JSON key "FlowID".
    /// </summary>
    [JsonProperty(PropertyName = "FlowID")]
    public int? WorkFlowId { get; set; }

    [JsonConverter(typeof(MinDateTimeConverter))]
    [JsonProperty(PropertyName = "DueDate")]
    public DateTime DueDate { get; set; }

    public Package() : base() { }

    public void Upgrade()
    {
      if (Version == null)
      { }
    }

    public override string ToString()
    {
      return PackageName;
    }

    /// <summary>
    /// The job id goes into the dictionary argument as its text, so jobId 7 gives JobID = "7".
    /// </summary>
    public static List<Package> GetMany(int jobId, RestClient client)
    {
      return ClientHelper.GetMany<Package>("/cadapi/packages", null, new Dictionary<String, String>() {
        { "JobID", jobId.ToString() } }, null, client);
    }

    public static Package PostOne(Package package, RestClient client)
    {
      return ClientHelper.PostOne<Package>("/cadapi/packages", package, null, null, client);
    }

    public static void PutOne(Package package, RestClient client)
    {
      // The id is substituted directly, e.g. Id 42 gives "/cadapi/packages/42"; a null
      // Id gives "/cadapi/packages/".
      ClientHelper.PutOne<Package>("/cadapi/packages/{id}".Replace("{id}", package.Id.ToString()), package, null, null, client);
    }
  }

  public class MinDateTimeConverter : DateTimeConverterBase
  {
    /// <summary>
    /// A null token yields DateTime.Today, that is today at midnight, and any other token is parsed
    /// from its string form.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type objectType,
        object existingValue, JsonSerializer serializer)
    {
      if (reader.Value == null)
        return DateTime.Today;

      DateTime d = DateTime.Now;

      // TryParse uses the current culture and sets d to DateTime.MinValue on failure, so the
      // DateTime.Now start value is never what gets returned.
      DateTime.TryParse(reader.Value.ToString(), out d);

      return d;
    }

    public override void WriteJson(JsonWriter writer, object value,
        JsonSerializer serializer)
    {
      // The value is handed to the writer unchanged, so its date format comes from the
      // serializer's settings.
      writer.WriteValue(value);
    }
  }
}
