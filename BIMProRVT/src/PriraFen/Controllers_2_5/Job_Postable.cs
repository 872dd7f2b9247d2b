/*
 * Wraps items of any reference type in the request envelope that post routes take: an app_type
 * fixed to "fab" plus a callParams object. Both PostOne overloads pass the envelope to
 * ClientHelper.PostOne and return its result as T. One sends a prebuilt envelope over the
 * singleton client; the other builds a one-item envelope around a single object and uses whatever
 * client the caller passes.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// Provides properties and functionality for a postable <see cref="Job"/> object
    ///  on the cloud API.
    /// </summary>
    public class Job_Postable<T> where T : class
    {
        [JsonProperty(PropertyName = "app_type")]
        public string AppType { get; set; } = "fab";
        
        [JsonProperty(PropertyName = "callParams")]
        public CallParams<T> CallParams { get; set; }

        public static T PostOne(string route, Job_Postable<T> postableCollection)
            => ClientHelper.PostOne<Job_Postable<T>, T>(route: route,
                                                        serializable: postableCollection,
                                                        client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// The client defaults to null and is forwarded unchanged, so this overload does not fall
        /// back to the singleton client the way the other overload does. The object is placed alone
        /// in the Data list.
        /// </summary>
        public static T PostOne(string route, T postable, RestClient client = null)
            => ClientHelper.PostOne<Job_Postable<T>, T>(route: route,
                                                        serializable: new Job_Postable<T>()
                                                        {
                                                            CallParams = new CallParams<T>()
                                                            {
                                                                Data = new List<T>() { postable }
                                                            }
                                                        },
                                                        client: client);
    }
}
