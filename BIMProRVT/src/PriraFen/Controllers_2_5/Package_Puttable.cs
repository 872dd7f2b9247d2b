/*
 * Builds the update body for a package and sends it through ClientHelper.PutOne. The body is an
 * app_type fixed to "fab" and a callParams object that names the package by Id and lists one
 * update entry. Only the package's Area goes into that entry, so every other property is left out
 * of the request.
 */
using Newtonsoft.Json;
using BradeLia.Fab.Authentication;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// Updates a <see cref="Package"/>
    ///  on the cloud API.
    /// </summary>
    public class Package_Puttable
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";

        [JsonProperty(PropertyName = "callParams")]
        public Package_Puttable_Data CallParam { get; set; }

        /// <summary>
        /// Id is read with ?. so a null Id yields a null string rather than throwing, but Area is
        /// read without that guard, so the package itself must be non-null. For example, Id 42 with
        /// Area L2 gives Id "42" and one update entry whose Area is L2. The client is forwarded as
        /// given, defaulting to null.
        /// </summary>
        public static Package PutOne(string route, Package package, RestClient client = null)
            => ClientHelper.PutOne<Package_Puttable, Package>(route: route,
                                                             serializable: new Package_Puttable()
                                                             {
                                                                  CallParam = new Package_Puttable_Data()
                                                                  {
                                                                      Id = package?.Id?.ToString(),
                                                                      UpdateData = new List<Package_Puttable_UpdateData>()
                                                                      {
                                                                          new Package_Puttable_UpdateData()
                                                                          {
                                                                              Area = package.Area
                                                                          }
                                                                      },
                                                                  }
                                                             },
                                                             client: client);
    }
}
