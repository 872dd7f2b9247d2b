/*
 * Records one REST call and reports it to the log service. The constructor captures the call's
 * inputs. LogInfo writes each of them to Log.Instance as its own info line, and LogResponse stores
 * the response and logs its status and content. Dispose then posts the whole object through
 * DataDogClient.PostAsync. Any logging failure is passed to Log.Instance when it exists and is
 * always added to the inherited Errors collection, which ErrorCount exposes. The lowercase fields
 * are computed on every read from the current REST client environment and the application product
 * name.
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BradeLia.Logging.Analytics.DataDog
{
    /// <summary>
    /// Describes one REST call. Disposing it sends it to the log service, so the response should be
    /// recorded before Dispose.
    /// </summary>
    public class ApiCallTracker : LogEnvironmentData, IDataDogLogEvent, IDisposable
    {
        public string service { get; } = "FabPro_API";
        /// <summary>
        /// When the REST client instance or its CurrentEnvironment is null, the value falls back to
        /// "anonymous".
        /// </summary>
        public string dd_environment => BradeLiaFabRestClient.Instance?.CurrentEnvironment ?? "anonymous";
        /// <summary>
        /// String concatenation treats a null name as empty, so an anonymous environment with no
        /// product gives "BradeLia_anonymous_".
        /// </summary>
        public string dd_service => "BradeLia_" + dd_environment + "_" + BradeLiaProducts.ApplicationProduct?.Name;
        public string ddsource => dd_service;
        /// <summary>
        /// Computed at read time, so it shows the action chain current when the event is read, not
        /// when the tracker was built.
        /// </summary>
        public string message => $"{CommandStack.ActionChain} >> {MethodName} >> {Route}";

        public string ddtags { get; set; }
        public string hostname { get; set; }
        public string status { get; set; }

        public string MethodName { get; private set; }
        public string Route { get; private set; }
        public string JSON { get; private set; }

        public List<string> FilePathNames { get; private set; }

        public Dictionary<string, string> Parameters { get; private set; }
        public List<RestParameterDefinition> ParameterDefinitions { get; private set; }
        public Dictionary<string, string> Headers { get; private set; }
        public Dictionary<string, string> UrlSegments { get; private set; }

        public int ErrorCount => Errors.Count;
        /// <summary>
        /// With no response recorded this reads "Status: null; Content: null", and a response whose
        /// Content is null still shows "Content: null".
        /// </summary>
        public string Response => $"Status: {RestResponse?.StatusCode.ToString() ?? "null"}; Content: {RestResponse?.Content ?? "null"}";

        /// <summary>
        /// The raw response is left out of JSON output, and the Response text above carries its
        /// status and content in its place.
        /// </summary>
        [JsonIgnore]
        public RestSharp.IRestResponse RestResponse { get; private set; }
        public string FilePropertyName { get; private set; }

        /// <summary>
        /// The collections are stored by reference without a copy, and nothing is logged until
        /// LogInfo runs.
        /// </summary>
        public ApiCallTracker(string methodName,
            string route,
            Dictionary<string, string> headers,
            Dictionary<string, string> parameters = null,
            List<RestParameterDefinition> multiPartParameters = null,
            Dictionary<string, string> urlSegments = null,
            string filePropertyName = null,
            List<string> filePaths = null,
            string jsonBody = null)
        {
            this.Route = route;
            MethodName = methodName;
            Headers = headers;

            Parameters = parameters;
            ParameterDefinitions = multiPartParameters;
            UrlSegments = urlSegments;
            FilePropertyName = filePropertyName;

            FilePathNames = filePaths;

            this.JSON = jsonBody;
        }

        /// <summary>
        /// Each step catches its own failure, so one bad field does not stop the others from being
        /// logged.
        /// </summary>
        public void LogInfo()
        {
            try
            {
                // The step order sets the order of the log lines: the route comes first and the
                // JSON body last.
                logRoute();
                logMethod();
                logUrlSegments();
                logHeaders();
                logParameters();
                logParameterDefinitions();
                logFilePathNames();
                logJson();
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to Log Info.");
            }
        }

        public void Dispose()
        {
            // This releases no resources. It posts the tracker with everything recorded so far, so
            // a using block around the call ends with the upload.
            DataDogClient.PostAsync(this);
        }

        /// <summary>
        /// The exception is converted to a LogError by the implicit operator.
        /// </summary>
        public void Error(Exception _ex)
        {
            // Log.Instance may be null. In that case the exception is only kept in Errors.
            Log.Instance?.Error(_ex);
            Errors.Add(_ex);
        }
        /// <summary>
        /// The step methods call Log.Instance.Info without a null check, so a missing logger throws
        /// there and lands here. Because this method uses ?., the failure is still kept in Errors.
        /// </summary>
        private void Error(Exception _ex, string message)
        {
            Log.Instance?.Error(_ex, message);
            // The exception and the message naming the failed field are added together as a tuple.
            Errors.Add((_ex, message));
        }

        public void logFilePathNames()
        {
            try
            {
                // Empty paths are skipped. Each remaining path is logged together with its file
                // details, and the entries are joined with "|".
                var filePaths = (FilePathNames?.Count ?? 0) > 0 ? string.Join("|", FilePathNames?
                    .Where(p => !string.IsNullOrEmpty(p))
                    .Select(p => $"{p} | properties: {new FileInfo(p).GetFileInfoDetails()}")
                    ) : string.Empty;
                // When FilePathNames is null or empty this logs "FilePaths: " with nothing after
                // it. A path that FileInfo rejects throws inside the query, so the whole line is
                // skipped and recorded as a single error.
                Log.Instance.Info($"FilePaths: {filePaths}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store FilePaths.");
            }
        }
        private void logJson()
        {
            try
            {
                // A null body is logged as "JSON: " with nothing after it.
                Log.Instance.Info($"JSON: {JSON ?? string.Empty}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store JSON.");
            }
        }
        private void logMethod()
        {
            try
            {
                // The method name is written bare, with no label in front.
                Log.Instance.Info($"{MethodName}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store Method.");
            }
        }
        private void logUrlSegments()
        {
            try
            {
                // Key and value are separated by a space and entries by "|". For example, segments
                // id=5 and rev=2 give "URL Segments: id 5|rev 2".
                var urlSegments = UrlSegments != null && UrlSegments.Count > 0 ? string.Join("|", UrlSegments.Select(p => $"{p.Key} {p.Value}")) : string.Empty;
                Log.Instance.Info($"URL Segments: {urlSegments}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store URL Segments.");
            }
        }
        private void logHeaders()
        {
            try
            {
                // The Authorization value is written as *** whatever its letter case, so
                // credentials never reach the log.
                var headers = Headers != null && Headers.Count > 0 ? string.Join("|", Headers.Select(p => $"{p.Key} {(string.Equals(p.Key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "***" : p.Value)}")) : string.Empty;
                Log.Instance.Info($"Headers: {headers}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store Headers.");
            }
        }
        private void logParameters()
        {
            try
            {
                // This uses the same key-space-value format as URL segments, and an empty or null
                // dictionary logs only the label.
                var parameters = Parameters != null && Parameters.Count > 0 ? string.Join("|", Parameters.Select(p => $"{p.Key} {p.Value}")) : string.Empty;
                Log.Instance.Info($"Parameters: {parameters}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store Parameters.");
            }
        }
        internal void logParameterDefinitions()
        {
            try
            {
                // Each entry is name, value and ParameterType separated by spaces. A null Value
                // leaves two spaces between the name and the type.
                var parameters = ParameterDefinitions != null && ParameterDefinitions.Count > 0 ? string.Join("|", ParameterDefinitions.Select(p => $"{p.Name} {p.Value?.ToString()} {p.ParameterType.ToString()}")) : string.Empty;
                Log.Instance.Info($"Parameter Definitions: {parameters}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store Parameters.");
            }
        }

        /// <summary>
        /// The response is stored before logging, so it is kept even if writing the log fails.
        /// </summary>
        public void LogResponse(RestSharp.IRestResponse response)
        {
            RestResponse = response;
            try
            {
                // This logs the text built by the Response property, not the raw response object.
                Log.Instance.Info(Response);
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store Response.");
            }
        }

        private void logRoute()
        {
            try
            {
                // A null route is logged as "Call: " with nothing after it.
                Log.Instance.Info($"Call: {Route ?? string.Empty}");
            }
            catch (Exception ex)
            {
                Error(ex, "Failed to store Route.");
            }
        }
    }
}
