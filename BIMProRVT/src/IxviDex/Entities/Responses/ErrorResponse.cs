using Newtonsoft.Json;
using System;
using System.Net;

namespace IxviDex.Entities.Responses
{
    /// <summary>
    /// Status is read from the "status" field and mapped onto HttpStatusCode.
    /// </summary>
    [Serializable]
    public class ErrorResponse
    {
        //
        // Summary:
        //     HTTP response status code
        [JsonProperty("status")]
        public HttpStatusCode Status { get; set; }
        //
        // Summary:
        //     Description of HTTP status returned
        [JsonProperty("message")]
        public string Message { get; set; }
        //
        // Summary:
        //     Response content
        [JsonProperty("content")]
        public string Content { get; set; }
    }
}
