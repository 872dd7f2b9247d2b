/*
 * Flow maps a workflow record of the CAD API, and only its JSON-tagged fields are serialized.
 * GetMany fetches all flows from "/cadapi/flows" through the caller's client.
 */
using System;
using System.Collections.Generic;

using BradeLia.Fab.Authentication;

using RestSharp;

using Newtonsoft.Json;

namespace PriraFen.Controllers_CAD
{
  [JsonObject(MemberSerialization.OptIn)]
  public class Flow : BaseModel
  {
    [JsonProperty(PropertyName = "id")]
    public int? Id { get; set; }

    [JsonProperty(PropertyName = "name")]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "active")]
    public int Active { get; set; }

    [JsonProperty(PropertyName = "locked")]
    public int Locked { get; set; }

    /// <summary>
    /// This key is PascalCase "MainFlow", unlike the lowercase keys above it.
    /// </summary>
    [JsonProperty(PropertyName = "MainFlow")]
    public int MainFlow { get; set; }

    public Flow() : base() { }

    public void Upgrade()
    {
      if (Version == null)
        { }
    }

    public override string ToString()
    {
      return Name;
    }

    public static List<Flow> GetMany(RestClient client)
    {
      return ClientHelper.GetMany<Flow>("/cadapi/flows", null, null, null, client);
    }
  }
}
