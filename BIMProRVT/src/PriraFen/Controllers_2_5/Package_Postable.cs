/*
 * Builds POST bodies that create a package, holding app_type "fab" and a callParams envelope with
 * the package list, and returns the Package the call yields.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Package_Postable
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";

        [JsonProperty(PropertyName = "callParams")]
        public CallParams<Package> CallParams { get; set; }

        public static Package PostOne(string route, Package_Postable postableCollection) => ClientHelper.PostOne<Package_Postable, Package>(route, postableCollection, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Wraps the single package in a one-element list. Unlike the other overload, this one uses
        /// the client passed in, which may be null.
        /// </summary>
        public static Package PostOne(string route, Package postable, RestSharp.RestClient client = null) => ClientHelper.PostOne<Package_Postable, Package>(route, new Package_Postable
        {
            CallParams = new CallParams<Package>
            {
                Data = new List<Package> { postable }
            }
        }, client: client);
    }
}
