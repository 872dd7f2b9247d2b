using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using CalviRex.Helpers;
using IxviDex.Entities;
using IxviDex.Entities.Data;
using IxviDex.Entities.Requests;
using IxviDex.Entities.Responses;
using Newtonsoft.Json;
using RestSharp;

namespace CalviRex
{
    /// <summary>
    /// The web API calls of the upload service. Every call goes to the server named by the
    /// <c>apiUrl</c> the plug-in sent with its message (the address it is signed in to), with the
    /// signed-in user's authenticator, and hands back the whole response: status code, error text
    /// and the body read into the expected type. A call that could not be sent at all comes back
    /// with <see cref="ResponseStatus.Error"/> and the exception's message, never as an exception.
    /// </summary>
    public static class RestRequests
    {
        internal const string DrawingsRoute = "/api/drawings";
        internal const string RevitItemsRoute = "/api/revit-items/";
        internal const string ConduitBendsRoute = "/api/revit-items/conduit-bends";
        internal const string ItemsFetchRoute = "/api/items/fetch";
        internal const string PackagesRoute = "/api/packages/";

        /// <summary>Drawing records posted by the upload service are marked as coming from the plug-in.</summary>
        internal const string DefaultCreationSource = "revit";

        internal static string MajFilesRoute(int jobId) => $"/api/jobs/{jobId}/maj-files";
        internal static string DrawingColumnsRoute(int? drawingId, string customColumnsId) => $"/api/drawings/{drawingId}/columns/{customColumnsId}";
        internal static string ItemColumnsRoute(int? itemId, string customColumnsId) => $"/api/items/{itemId}/columns/{customColumnsId}";

        /// <summary>
        /// Sends the request; by default through a client for <paramref name="apiUrl"/> built by
        /// <see cref="createClient"/>. Tests replace it to answer without a server.
        /// </summary>
        internal static Func<string, IRestRequest, CancellationToken, Task<IRestResponse>> Send { get; set; } = sendAsync;

        #region Drawings

        /// <summary>
        /// Creates the drawing records of a package: one multipart POST with package_id and
        /// creation_source as form fields, the drawings as a JSON string in "data", and each
        /// drawing's PDF (when it exists on disk) as a file. Returns the drawings the server saved,
        /// with their ids.
        /// </summary>
        public static Task<RestResponse<List<DrawingResponse>>> PostDrawings(string apiUrl, int packageId, IEnumerable<DrawingDataMessage> drawings, string creationSource = DefaultCreationSource, CancellationToken cancellationToken = default)
        {
            var drawingList = (drawings ?? Enumerable.Empty<DrawingDataMessage>()).Where(d => d != null).ToList();
            var request = new RestRequest(DrawingsRoute, Method.POST) { AlwaysMultipartFormData = true };
            request.AddParameter("package_id", packageId.ToString());
            request.AddParameter("creation_source", creationSource ?? DefaultCreationSource);
            request.AddParameter("data", serialize(drawingList.Select(DrawingRequest.GetRequest).ToList()));
            foreach (var pdfPath in drawingList.Select(d => d.PdfPath).Where(p => !string.IsNullOrEmpty(p) && File.Exists(p)).Distinct())
            {
                request.AddFile("files", pdfPath, "application/pdf");
            }
            return executeAsync<List<DrawingResponse>>(apiUrl, request, cancellationToken);
        }

        /// <summary>
        /// Creates one drawing record in the drawing's own package and returns the saved drawing (the
        /// first the server answers with), or a response without data when it saved none.
        /// </summary>
        public static async Task<RestResponse<DrawingResponse>> PostDrawing(string apiUrl, DrawingDataMessage drawing, CancellationToken cancellationToken = default)
        {
            if (drawing == null)
                throw new ArgumentNullException(nameof(drawing));
            if (!drawing.PackageId.HasValue)
                throw new ArgumentException("The drawing has no package id.", nameof(drawing));

            var many = await PostDrawings(apiUrl, drawing.PackageId.Value, new[] { drawing }, DefaultCreationSource, cancellationToken).ConfigureAwait(false);
            var one = copyWithoutData<DrawingResponse>(many);
            one.Data = many.Data?.FirstOrDefault();
            return one;
        }

        /// <summary>
        /// Uploads the MAJ files of a job's drawings: the files themselves, and in "data" which file
        /// belongs to which drawing. Files that no longer exist are left out.
        /// </summary>
        public static Task<IRestResponse> PostMAJFiles(string apiUrl, int jobId, IEnumerable<string> filePaths, IEnumerable<object> majList, CancellationToken cancellationToken = default)
        {
            var request = new RestRequest(MajFilesRoute(jobId), Method.POST) { AlwaysMultipartFormData = true };
            foreach (var path in (filePaths ?? Enumerable.Empty<string>()).Where(File.Exists).Distinct())
            {
                request.AddFile("files", path);
            }
            request.AddParameter("data", serialize(majList?.ToList() ?? new List<object>()));
            return Send(apiUrl, request, cancellationToken);
        }

        /// <summary>
        /// Sets one custom column value of a drawing. True when the server accepted it.
        /// </summary>
        public static Task<bool> PutDrawingsColumnMappings(string apiUrl, int? drawingId, CustomColumnsData_Puttable columnData, CancellationToken cancellationToken = default)
            => putColumnAsync(apiUrl, DrawingColumnsRoute(drawingId, columnData?.CustomColumnsId), columnData, cancellationToken);

        #endregion

        #region Items

        /// <summary>
        /// Creates or updates the fabrication items (POST to the revit-items route, with
        /// ignore_revisions 1 or 0). A failed answer comes with empty data; a 502 proxy page is read
        /// as a soft error, with <see cref="FabProResponse.IgnoreErrorResponse"/> set.
        /// </summary>
        public static Task<RestResponse<FabProResponse>> PostFabProObjects(string apiUrl, IEnumerable<FabProDataMessage> fabProObjects, bool ignoreRevisions, CancellationToken cancellationToken = default)
        {
            var body = new FabProRequestInfo
            {
                IgnoreRevisions = ignoreRevisions ? 1 : 0,
                Data = (fabProObjects ?? Enumerable.Empty<FabProDataMessage>()).ToList(),
            };
            var request = jsonRequest(RevitItemsRoute, Method.POST, body);
            return executeAsync<FabProResponse>(apiUrl, request, cancellationToken);
        }

        /// <summary>
        /// Creates or updates the conduit bends of fabrication items.
        /// </summary>
        public static Task<RestResponse<ConduitResponse>> PostConduitBends(string apiUrl, IEnumerable<ConduitDataMessage> conduitBends, bool ignoreRevisions, CancellationToken cancellationToken = default)
        {
            var body = new ConduitBendRequestInfo
            {
                IgnoreRevisions = ignoreRevisions ? 1 : 0,
                Data = (conduitBends ?? Enumerable.Empty<ConduitDataMessage>()).ToList(),
            };
            var request = jsonRequest(ConduitBendsRoute, Method.POST, body);
            return executeAsync<ConduitResponse>(apiUrl, request, cancellationToken);
        }

        /// <summary>
        /// The work items of a job's package, limited to the given drawings.
        /// </summary>
        public static Task<RestResponse<List<Item>>> GetItems(string apiUrl, int? jobId, int? packageId, IEnumerable<int?> drawingIds, CancellationToken cancellationToken = default)
        {
            var request = jsonRequest(ItemsFetchRoute, Method.POST, new ItemDataRequest(jobId, packageId, drawingIds));
            return executeAsync<List<Item>>(apiUrl, request, cancellationToken);
        }

        /// <summary>
        /// Sets one custom column value of a work item. True when the server accepted it.
        /// </summary>
        public static Task<bool> PutItemsColumnMappings(string apiUrl, int? itemId, CustomColumnsData_Puttable columnData, CancellationToken cancellationToken = default)
            => putColumnAsync(apiUrl, ItemColumnsRoute(itemId, columnData?.CustomColumnsId), columnData, cancellationToken);

        #endregion

        #region Packages

        /// <summary>
        /// The package as the server has it, or null when the server does not know the id (or
        /// cannot be reached).
        /// </summary>
        public static PackageDataMessage GetPackage(string apiUrl, int packageId)
        {
            var request = new RestRequest(PackagesRoute + packageId, Method.GET);
            var response = executeAsync<PackageRecord>(apiUrl, request, CancellationToken.None).GetAwaiter().GetResult();
            if (response.StatusCode != HttpStatusCode.OK || response.Data?.Id == null)
                return null;
            return new PackageDataMessage(response.Data.JobId, response.Data.Id, response.Data.PackageName);
        }

        /// <summary>The fields of the server's package record this service reads.</summary>
        private class PackageRecord
        {
            [JsonProperty("id")]
            public int? Id { get; set; }

            [JsonProperty("job_id")]
            public int? JobId { get; set; }

            [JsonProperty("package_name")]
            public string PackageName { get; set; }
        }

        #endregion

        #region Sending

        private static async Task<bool> putColumnAsync(string apiUrl, string route, CustomColumnsData_Puttable columnData, CancellationToken cancellationToken)
        {
            if (columnData == null)
                return false;
            var response = await Send(apiUrl, jsonRequest(route, Method.PUT, columnData), cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessful)
            {
                Log.Instance.Error($"PUT {route} failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
            }
            return response.IsSuccessful;
        }

        /// <summary>
        /// A request whose body is <paramref name="body"/> as JSON, leaving out the properties
        /// marked to be ignored on post and those behind a feature lock the user lacks.
        /// </summary>
        private static RestRequest jsonRequest(string route, Method method, object body)
        {
            var request = new RestRequest(route, method);
            request.AddParameter("application/json; charset=utf-8", serialize(body), ParameterType.RequestBody);
            return request;
        }

        internal static string serialize(object body)
        {
            var settings = new JsonSerializerSettings
            {
                ContractResolver = new IgnoreJsonAttributeResolver(featureLock => BradeLiaFabRestClient.Instance.IsFeatureEnabled(featureLock)),
            };
            return JsonConvert.SerializeObject(body, settings);
        }

        /// <summary>
        /// Sends the request and reads an OK body into <typeparamref name="T"/>. For a response
        /// type that can ignore errors (<see cref="IIgnorableErrorResponse"/>), a failed answer gives
        /// empty data whose IgnoreErrorResponse says whether the type calls the error ignorable.
        /// </summary>
        private static async Task<RestResponse<T>> executeAsync<T>(string apiUrl, IRestRequest request, CancellationToken cancellationToken) where T : class
        {
            var raw = await Send(apiUrl, request, cancellationToken).ConfigureAwait(false);
            var response = copyWithoutData<T>(raw);

            if (raw.StatusCode == HttpStatusCode.OK && !string.IsNullOrWhiteSpace(raw.Content))
            {
                try
                {
                    response.Data = JsonConvert.DeserializeObject<T>(raw.Content);
                }
                catch (JsonException ex)
                {
                    response.ErrorException = ex;
                    response.ErrorMessage = $"The answer of {request.Resource} could not be read: {ex.Message}";
                    Log.Instance.Error(ex);
                }
            }
            else if (raw.StatusCode != HttpStatusCode.OK && typeof(IIgnorableErrorResponse).IsAssignableFrom(typeof(T)))
            {
                // The caller reads the data of a failed answer to learn whether it may go on.
                var ignorable = (IIgnorableErrorResponse)Activator.CreateInstance(typeof(T));
                var error = new ErrorResponse { Status = raw.StatusCode, Message = raw.StatusDescription, Content = raw.Content ?? string.Empty };
                ignorable.IgnoreErrorResponse = ignorable.IsIgnorableError(error);
                response.Data = (T)ignorable;
            }

            if (raw.StatusCode != HttpStatusCode.OK && string.IsNullOrEmpty(response.ErrorMessage))
            {
                response.ErrorMessage = string.IsNullOrWhiteSpace(raw.Content) ? raw.StatusDescription : raw.Content;
            }
            return response;
        }

        private static RestResponse<T> copyWithoutData<T>(IRestResponse raw)
        {
            return new RestResponse<T>
            {
                Request = raw.Request,
                StatusCode = raw.StatusCode,
                StatusDescription = raw.StatusDescription,
                Content = raw.Content,
                ContentType = raw.ContentType,
                ResponseStatus = raw.ResponseStatus,
                ErrorMessage = raw.ErrorMessage,
                ErrorException = raw.ErrorException,
                ResponseUri = raw.ResponseUri,
            };
        }

        private static async Task<IRestResponse> sendAsync(string apiUrl, IRestRequest request, CancellationToken cancellationToken)
        {
            try
            {
                var client = createClient(apiUrl);
                return await client.ExecuteAsync(request, request.Method, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new RestResponse { Request = request, ResponseStatus = ResponseStatus.Error, ErrorException = ex, ErrorMessage = ex.Message };
            }
        }

        /// <summary>
        /// A client for <paramref name="apiUrl"/> that signs requests as the signed-in user. The
        /// address is the one the plug-in is signed in to (it comes with every message), so no
        /// server address is fixed here.
        /// </summary>
        private static RestClient createClient(string apiUrl)
        {
            if (string.IsNullOrWhiteSpace(apiUrl) || !Uri.TryCreate(apiUrl, UriKind.Absolute, out var baseUrl))
                throw new ArgumentException($"'{apiUrl}' is not an absolute server address.", nameof(apiUrl));

            var shared = BradeLiaFabRestClient.Instance.Client;
            return new RestClient(baseUrl) { Authenticator = shared?.Authenticator };
        }

        #endregion
    }
}
