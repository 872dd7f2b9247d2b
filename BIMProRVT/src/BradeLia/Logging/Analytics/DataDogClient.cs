/*
 * Sends DataDog objects as JSON over RestSharp. PostAsync serializes the object, adds the API key
 * header, mirrors qualifying log events to MixPanel, then posts to the route chosen by the
 * object's type. The same addBody serializer is handed to MixPanelClient, so both services receive
 * JSON built with identical settings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Analytics.DataDog;
using Newtonsoft.Json;
using RestSharp;

namespace BradeLia.Logging.Analytics
{
    public static class DataDogClient
    {
        private static readonly IReadOnlyList<(string HeaderName, string HeaderValue)> _headerParams = new List<(string HeaderName, string HeaderValue)>
        {
            (HeaderName: "DD-API-KEY", HeaderValue: "YOUR_DATADOG_API_KEY")
        };

        /// <summary>
        /// Maps exact runtime types to endpoints; PostAsync sends any type not listed here to the
        /// logs route.
        /// </summary>
        private static readonly IReadOnlyDictionary<System.Type, string> _typeRouteMap = new Dictionary<System.Type, string>
        {
            { typeof(Event), AnalyticsUrl.DataDogEvents },
            { typeof(LogEvent), AnalyticsUrl.DataDogLogs }
        };

        /// <summary>
        /// Exceptions raised while building, mirroring or sending are caught here, and null is
        /// returned instead of a response.
        /// </summary>
        public static async Task<IRestResponse> PostAsync(this IDataDogObject dataDogObject)
        {
            try
            {
                RestRequest request = new RestRequest(string.Empty, Method.POST);
                request.addBody(dataDogObject);
                request.addHeaders();

                // The MixPanel copy is sent before the DataDog request.
                PostToMixPanel(dataDogObject);

                // The lookup uses the exact type, so a subclass of Event is not matched and goes
                // to the logs route.
                string url = _typeRouteMap.ContainsKey(dataDogObject.GetType()) 
                           ? _typeRouteMap[dataDogObject.GetType()] 
                           : _typeRouteMap[typeof(LogEvent)];

                return await request.executeAsync(url);
            }
            catch
            {
                return null;
            }
        }

        private static void PostToMixPanel(IDataDogObject dataDogObject)
        {
            switch (dataDogObject)
            {
                case LogEvent logEvent:
                    {
                        // Only commands with a subgroup other than "Updater" or "Event Handler"
                        // are mirrored, and only while the rest client points at the production
                        // API base URL.
                        if (!string.IsNullOrEmpty(logEvent?.Command?.SubGroup)
                            && logEvent.Command.SubGroup != "Updater"
                            && logEvent.Command.SubGroup != "Event Handler"
                            && BradeLiaFabRestClient.Instance?.Client?.BaseUrl?.ToString() == ApiUrl.Production.ToString())
                        {
                            logEvent.PostToMixPanel(addBody);
                        }
                        break;
                    }

                default:
                    break;
            }
        }
        private static Task<IRestResponse> executeAsync(this RestRequest request, string routeUrl)
        {
            // A new RestClient is created for each call with the route as its base URL, which is
            // why the request's resource is empty.
            var restClient = new RestClient(routeUrl);
            return restClient.ExecuteAsync(request);
        }

        private static void addHeaders(this RestRequest request)
        {
            foreach (var param in _headerParams)
            {
                request.AddHeader(param.HeaderName, param.HeaderValue);
            }
        }

        private static void addBody(this RestRequest request, object dataDogObject)
        {
            JsonSerializerSettings serializerSettings = getSerializerSettings();

            var json = JsonConvert.SerializeObject(dataDogObject, serializerSettings);
            
            request.AddParameter("application/json", json, ParameterType.RequestBody);
        }

        private static JsonSerializerSettings getSerializerSettings()
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new IgnoreJsonAttributesResolver(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                NullValueHandling = NullValueHandling.Include
            };
        }
    }
}
