/*
 * Posts items in an envelope whose app_type is "fab" and whose data is always a list.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;
using RestSharp;

namespace PriraFen.Controllers_2_5
{
    public class IPostableSet<T> where T : class
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";
        [JsonProperty(PropertyName = "data")]
        public List<T> Data { get; set; }
        public static List<T> PostMany(string route, List<T> postableCollection, RestClient client = null)
        {
            return ClientHelper.PostOne<IPostableSet<T>, List<T>>(route, new IPostableSet<T> { Data = postableCollection }, client: client);
        }
        /// <summary>
        /// A single item is sent as a one-element list, but the response is read as one T, whereas
        /// PostMany reads a list.
        /// </summary>
        public static T PostOne(string route, T postable, RestClient client = null)
        {
            return ClientHelper.PostOne<IPostableSet<T>, T>(route, new IPostableSet<T> { Data = new List<T>() { postable } }, client: client);
        }
    }
}
