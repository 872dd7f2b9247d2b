/*
 * Sends Datadog objects as JSON over RestSharp. PostAsync serializes the object into the request
 * body and adds the API-key header. It may also forward a LogEvent to MixPanelClient. It then
 * picks the endpoint from the object's runtime type and executes the request with a new
 * RestClient. The shared serializer settings are also passed to Mixpanel through the addBody
 * delegate.
 */
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Analytics.DataDog;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BradeLia.Logging.Analytics
{
    public static class DataDogClient
    {
        /// <summary>
        /// Header pairs applied to every request by addHeaders.
        /// </summary>
        private static readonly IReadOnlyList<(string key, string value)> _headerParams = new List<(string key, string value)> { ("DD-API-KEY", "<DATADOG_API_KEY>") };
        /// <summary>
        /// Lookup is by exact runtime type, so a type not listed, including a subclass, falls back
        /// to the log route in PostAsync.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, string> _typeRouteMap = new Dictionary<Type, string>
        {
            { typeof(Event), "https://api.datadoghq.com/api/v1/events" },
            { typeof(LogEvent), "https://http-intake.logs.datadoghq.com/api/v2/logs" }
        };


        /// <summary>
        /// Any exception while building, forwarding or awaiting the send is caught and yields null
        /// instead of a response.
        /// </summary>
        public static async Task<IRestResponse> PostAsync(this IDataDogObject dataDogObject)
        {
            try
            {
                var request = new RestRequest(string.Empty, Method.POST);
                request.addBody(dataDogObject);
                request.addHeaders();

                // Forwarding to Mixpanel happens before the Datadog request is sent.
                PostToMixPanel(dataDogObject);

                // Types missing from the map are sent to the logs intake.
                var routeUrl = _typeRouteMap.ContainsKey(dataDogObject.GetType())
                    ? _typeRouteMap[dataDogObject.GetType()]
                    : _typeRouteMap[typeof(LogEvent)];

                return await request.executeAsync(routeUrl);
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        static void PostToMixPanel(IDataDogObject dataDogObject)
        {
            if (dataDogObject is LogEvent logEvent)
            {
                // Forwards only a LogEvent whose command has a non-empty subgroup other than
                // "Updater" or "Event Handler", and only when the Fab client's base URL equals one
                // specific value.
                if (!string.IsNullOrEmpty(logEvent?.Command?.SubGroup) && logEvent.Command.SubGroup != "Updater" && logEvent.Command.SubGroup != "Event Handler" && BradeLiaFabRestClient.Instance.Client.BaseUrl.ToString() == "https://api.fabtools.example/")
                {
                    // Passing addBody makes the Mixpanel payload use the same JSON serializer
                    // settings.
                    MixPanelClient.PostToMixPanel(logEvent, addBody);
                }
            }
        }


        static Task<IRestResponse> executeAsync(this RestRequest request, string routeUrl)
        {
            // The full route is the client's base URL, which is why the request's resource is
            // empty.
            var client = new RestClient(routeUrl);
            return client.ExecuteAsync(request);
        }

        static void addHeaders(this RestRequest request)
        {
            foreach (var header in _headerParams)
            {
                request.AddHeader(header.key, header.value);
            }
        }

        static void addBody(this RestRequest request, object dataDogObject)
        {
            var jsonSettings = getSerializerSettings();
            var json = JsonConvert.SerializeObject(dataDogObject, jsonSettings);
            request.AddParameter("application/json", json, ParameterType.RequestBody);
        }

        /// <summary>
        /// New settings each call: reference loops are skipped instead of throwing, and null values
        /// are written out explicitly.
        /// </summary>
        static JsonSerializerSettings getSerializerSettings()
            => new JsonSerializerSettings
            {
                ContractResolver = new IgnoreJsonAttributesResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Include
            };
    }



}
