/*
 * Posts a single item wrapped in an envelope with app_type "fab" and a data field, and reads the
 * response back as a list of the same type.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class IPostable<T>
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";
        [JsonProperty(PropertyName = "data")]
        public T Data { get; set;}
        public static List<T> PostOne(string route, T postable, RestClient client = null)
        {
            return ClientHelper.PostOne<IPostable<T>, List<T>>(route, new IPostable<T> { Data = postable }, client: client);
        }
    }
}
