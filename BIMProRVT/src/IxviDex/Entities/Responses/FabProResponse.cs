/*
 * Maps a FabPro API reply and decides whether an error reply may be ignored. An error counts as
 * ignorable only when it is a proxy's HTML 502 page rather than a JSON error from the API.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace IxviDex.Entities.Responses
{
    public class FabProResponse: IIgnorableErrorResponse
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonIgnore]
        public List<FabProDataMessage> ResultData => Created.Concat(NotModified).ToList();

        [JsonProperty(PropertyName = "created")]
        public List<FabProDataMessage> Created { get; set; } = new List<FabProDataMessage>();

        [JsonProperty(PropertyName = "not_modified")]
        public List<FabProDataMessage> NotModified { get; set; } = new List<FabProDataMessage>();

        public bool IgnoreErrorResponse { get; set; }

        public bool IsIgnorableError(ErrorResponse errorResponse)
        {
            return errorResponse.Is502ProxyError();
        }
    }
    public static class FabProResponseExtensions
    {
        /// <summary>
        /// Returns true only when three checks pass in order. The status must be 502 Bad Gateway,
        /// the content must not read as a JSON object, and the content must contain both proxy page
        /// markers.
        /// </summary>
        public static bool Is502ProxyError(this ErrorResponse errorResponse)
        {
            if (errorResponse.Status != HttpStatusCode.BadGateway)
            {
                return false;
            }
            // Content that reads as a JSON object is taken to be the API's own error, so it is
            // never ignorable.
            if (tryParse(errorResponse.Content, out _))
            {
                return false;
            }
            return contentContains502ProxyErrorTitleAndBody(errorResponse.Content);
        }

        /// <summary>
        /// Only JsonReaderException is caught, so any other exception from JObject.Parse reaches
        /// the caller.
        /// </summary>
        static bool tryParse(string jsonString, out JObject obj)
        {
            obj = null;
            try
            {
                obj = JObject.Parse(jsonString);
                return true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        private static bool contentContains502ProxyErrorTitleAndBody(string errorResponseContent)
        {
            // Removes CRLF, LF and plain spaces from both the content and the markers. This way,
            // reflowed HTML still matches, and "<title>502 Proxy Error</title>" is compared as
            // "<title>502ProxyError</title>". Tabs are left in place.
            Func<string, string> replacementFunc = (s) => { return s.Replace("\r\n", "").Replace("\n", "").Replace(" ", ""); };
            var responseString = replacementFunc(errorResponseContent);

            List<string> mustContainStrings = new List<string>()
            {
                "<title>502 Proxy Error</title>",
                "<p>The proxy server received an invalid response from an upstream server.",
            };

            // Both markers must appear. Contains compares ordinally, so case must match.
            return mustContainStrings.All(x => responseString.Contains(replacementFunc(x)));
        }
    }
}
