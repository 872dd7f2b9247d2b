/*
 * Job maps a job record of the CAD API. GetMany and PostOne use "/cadapi/jobs" through a client
 * the caller supplies. Each new instance starts at Version VERSION_NUMBER, and Upgrade sets it to
 * that number again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;

using RestSharp;

using Newtonsoft.Json;

namespace PriraFen.Controllers_CAD
{
  using BradeLia.Fab.Authentication;

  [JsonObject(MemberSerialization.OptIn)]
  public class Job : BaseModel
  {
    private const int VERSION_NUMBER = 1;

    [JsonProperty(PropertyName = "id")]
    public int? Id { get; set; }

    /// <summary>
    /// JobName is read and written under the JSON key "JobTitle", so renaming the property does not
    /// change the wire format.
    /// </summary>
    [JsonProperty(PropertyName = "JobTitle")]
    public string JobName { get; set; }

    [JsonProperty(PropertyName = "JobNumber")]
    public string JobNumber { get; set; }

    public Job() : base() { Version = VERSION_NUMBER;}

    public override string ToString()
    {
      return JobName;
    }

    public void Upgrade()
    {
      if (Version == null)
      { }

      Version = VERSION_NUMBER;
    }

    /// <summary>
    /// These only return route strings and send nothing. The "{id}" placeholder in ApiGetStatus is
    /// left for the caller to replace.
    /// </summary>
    public static string ApiPostStatus()
    {
      return "/cadapi/status";
    }
    public static string ApiGetStatus()
    {
      return "/cadapi/status/{id}";
    }

    public static List<Job> GetMany(RestClient client)
    {
      return ClientHelper.GetMany<Job>("/cadapi/jobs", null, null, null, client);
    }

    public static Job PostOne(Job job, RestClient client)
    {
      return ClientHelper.PostOne<Job>("/cadapi/jobs", job, null, null, client);
    }
  }
}
