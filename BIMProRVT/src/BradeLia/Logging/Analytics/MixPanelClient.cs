/*
 * Posts one log event to MixPanel as a single-element JSON array, using the body writer supplied
 * by the caller.
 */
using System;
using BradeLia.Logging.Analytics.DataDog;
using Newtonsoft.Json;
using RestSharp;

namespace BradeLia.Logging.Analytics
{
    public static class MixPanelClient
    {
        public static async void PostToMixPanel(this LogEvent logEvent, Action<RestRequest, object> addBody)
        {
            var mixPanelEvent = new MixPanelEvent(new MixPanelProperties(logEvent));

            var restClient = new RestClient(AnalyticsUrl.MixPanel);
            var request = new RestRequest(Method.POST);
            request.AddHeader("accept", "text/plain");
            request.AddHeader("content-type", "application/json");
            addBody(request, new MixPanelEvent[] { mixPanelEvent });

            // The method contains no await, so this synchronous call runs to completion before
            // control returns to the caller.
            IRestResponse response = restClient.Execute(request);
        }
    }
}
