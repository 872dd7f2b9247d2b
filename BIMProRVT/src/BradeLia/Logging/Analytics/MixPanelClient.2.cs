/*
 * Converts a LogEvent into a MixPanelEvent and posts it to Mixpanel's track endpoint as a
 * one-element JSON array. Serialization uses the addBody delegate supplied by the caller.
 */
using BradeLia.Logging.Analytics.DataDog;
using RestSharp;
using System;

namespace BradeLia.Logging.Analytics
{
    public static class MixPanelClient
    {
        /// <summary>
        /// Has no await, so the whole request runs synchronously on the caller's thread, and
        /// Execute blocks until a response arrives.
        /// </summary>
        public static async void PostToMixPanel(this LogEvent logEvent, Action<RestRequest, object> addBody)
        {
            var mixPanelEvent = new MixPanelEvent(new MixPanelProperties(logEvent));
            var mixPanelClient = new RestClient("https://api.mixpanel.com/track");
            var mixPanelPostRequest = new RestRequest(Method.POST);
            mixPanelPostRequest.AddHeader("accept", "text/plain");
            mixPanelPostRequest.AddHeader("content-type", "application/json");

            // The endpoint receives an array, so the single event is wrapped in one.
            addBody(mixPanelPostRequest, new[] { mixPanelEvent });

            IRestResponse response = mixPanelClient.Execute(mixPanelPostRequest);
        }
    }
}
