/*
 * Wraps RestSharp calls to the web API in generic GET, POST and PUT helpers that all follow one
 * pattern: serialize the payload to JSON, open an ApiCallTracker, pick the caller's RestClient or
 * fall back to the shared BradeLiaFabRestClient client, add headers, parameters and body, execute,
 * log the response, and deserialize the content only on HTTP 200. Exceptions raised while
 * building, sending or reading a request are handed to the tracker instead of being thrown.
 * Callers therefore see failure only as an empty list, a null, or nothing for the void methods.
 * The private helpers at the end build headers, parameters, URL segments, file parts and the JSON
 * body string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BradeLia.Logging;
using BradeLia.Logging.Analytics.DataDog;
using RestSharp;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// Helper class to be used when interacting with the WebAPI.
    /// </summary>
    public static class ClientHelper
    {
        #region GET

        /// <summary>
        /// Generic method to use when performing a GET request.
        /// Use this method when returning a list of classes.
        /// </summary>
        /// <typeparam name="T">Return type of each element the returned list.</typeparam>
        internal static List<T> GetMany<T>(string route, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, string? json = null, RestClient? client = null)
        {
            // Starts as an empty list, so a missing client, a non-200 status, or an exception
            // thrown before the assignment below all leave this empty list as the result.
            var returned = new List<T>();
            // The using block disposes the tracker on both the success path and the
            // caught-exception path, after the response or error has been recorded.
            using (var apiCall = new ApiCallTracker(nameof(GetMany), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    // LogInfo runs before the client is resolved, so it happens even when no
                    // client is available and nothing is sent.
                    apiCall.LogInfo();

                    // A client passed in by the caller takes precedence over the shared instance's
                    // client. If both are null, the request is skipped and the empty list is
                    // returned.
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;
                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.GET);

                        // Headers are added before parameters and body; a null or empty dictionary
                        // adds nothing.
                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        // This GET may carry a JSON body; an empty or whitespace-only json string
                        // means no body is attached.
                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json!, ParameterType.RequestBody);

                        // Execute is synchronous and blocks the calling thread until the response
                        // arrives.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // Only status 200 counts as success. A 201, a 204, any other status, or a
                        // null response all give an empty list. On 200 the content is read as a
                        // JSON list of T.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<List<T>>(response.Content) : new List<T>();
                    }
                }
                catch (Exception ex)
                {
                    // The exception is passed to the tracker and swallowed. If deserialization
                    // threw, the assignment never completed, so returned still holds the initial
                    // empty list.
                    apiCall.Error(ex);
                }
            }
            return returned;
        }
        /// <summary>
        /// Generic method to use when performing a GET request.
        /// Use this method when returning a single instance of a class.
        /// </summary>
        /// <typeparam name="T">Return type.</typeparam>
        internal static T? GetOne<T>(string route, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, string? json = null, RestClient? client = null) where T : class
        {
            // Null is the result on every failure path: no client, a non-200 status, or an
            // exception.
            T? returned = null;
            using (var apiCall = new ApiCallTracker(nameof(GetOne), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    // The same client choice as the other helpers: the caller's client first, then
                    // the shared one.
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;
                    // Only GetOne does this. When no client was resolved, or the resolved one has
                    // no authenticator, the shared instance is asked to authenticate from its
                    // token file with a null argument. restClient is not read again afterwards, so
                    // the request below uses the reference captured on the line above.
                    if (restClient?.Authenticator == null)
                    {
                        BradeLiaFabRestClient.Instance.AuthenticateByTokenFile(null);
                    }

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.GET);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json!, ParameterType.RequestBody);

                        // A synchronous call; the tracker logs whatever response comes back,
                        // including non-200 ones.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // default(T) is null here because T is constrained to reference types.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<T>(response.Content) : default(T);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        #endregion GET

        #region POST

        /// <summary>
        /// Generic method to use when performing a POST request.
        /// Use this method when returning a list of classes.
        /// </summary>
        /// <typeparam name="T">Return type of each element the returned list.</typeparam>
        internal static async Task<List<T>?> PostManyAsync<T>(string route, List<T> serializables, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null)
        {
            // Stays null on every failure path, unlike the synchronous PostMany, which returns an
            // empty list.
            List<T>? _result = null;

            // The List overload of getJson is chosen. A null list or a serialization failure gives
            // an empty string, and the POST is then sent without a body.
            string json = getJson(serializables);

            using (ApiCallTracker apiCall = new ApiCallTracker(nameof(PostManyAsync), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();

                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json!, ParameterType.RequestBody);

                        // ExecuteAsync is awaited inside the using block, so the tracker is
                        // disposed only after the response has been received and logged.
                        var response = await restClient.ExecuteAsync(request);
                        apiCall.LogResponse(response);

                        // default(List<T>) is null, so a non-200 response returns null, not an
                        // empty list.
                        _result = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<List<T>>(response.Content) : default(List<T>);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return _result;
        }

        /// <summary>
        /// Generic method to use when performing a POST request!
        /// Use this method for converting a payload class to a return type class.
        /// </summary>
        /// <typeparam name="T">Payload type.</typeparam>
        /// <typeparam name="T2">Return type of each element the returned list.</typeparam>
        /// <returns>List<T2></returns>
        internal static async Task<List<T2>?> PostOneAsync_Multi<T,T2>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class where T2 : class
        {
            List<T2>? _result = null;

            // A single object of type T is serialized as the request body, while the response
            // below is read as a list of T2, so the request and response shapes differ.
            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PostOneAsync), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        // Awaited, so the exception handler below also catches failures raised
                        // while executing the request.
                        var response = await restClient.ExecuteAsync(request);
                        apiCall.LogResponse(response);

                        // On 200 the content is deserialized as List<T2>; any other status or a
                        // null response gives null.
                        _result = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<List<T2>>(response.Content) : default(List<T2>);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return _result;
        }

        /// <summary>
        /// Generic method to use when performing a POST request!
        /// Use this method when passing in a class and returning a single instance of that class.
        /// </summary>
        /// <typeparam name="T">Payload and return type.</typeparam>
        internal static async Task<T?> PostOneAsync<T>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class
        {
            T? _result = null;

            // The object overload of getJson is used; a null payload gives an empty string and a
            // body-less POST.
            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PostOneAsync), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();

                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        // The result is awaited inside the try, so network or execution errors
                        // raised by ExecuteAsync go to the tracker and the task completes with
                        // null.
                        var response = await restClient.ExecuteAsync(request);
                        apiCall.LogResponse(response);

                        // On success the response is deserialized back into T, the same type that
                        // was sent.
                        _result = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<T>(response.Content) : default(T);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return _result;
        }

        /// <summary>
        /// Generic method to use when performing a POST request!
        /// Use this method when returning a list of classes.
        /// </summary>
        /// <typeparam name="T">Return type of each element the returned list.</typeparam>
        internal static List<T> PostMany<T>(string route, List<T> serializables, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null)
        {
            // Uses an empty-list default, as GetMany does, so the failure paths return an empty
            // list.
            var returned = new List<T>();

            string json = getJson(serializables);

            using (ApiCallTracker apiCall = new ApiCallTracker(nameof(PostMany), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json!, ParameterType.RequestBody);

                        // The synchronous counterpart of PostManyAsync; it blocks until the
                        // response arrives.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<List<T>>(response.Content) : new List<T>();
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        /// <summary>
        /// Generic method to use when performing a POST request!
        /// Use this method for converting a payload class to a return type class.
        /// </summary>
        /// <typeparam name="T">Payload type.</typeparam>
        /// <typeparam name="T2">Return type of each element the returned list.</typeparam>
        /// <returns>List<T2></returns>
        internal static List<T2> PostMany<T, T2>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class where T2 : class
        {
            // Sends one T object and expects a list of T2 back. It returns an empty list on
            // failure where PostOneAsync_Multi returns null.
            var returned = new List<T2>();

            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PostOne), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // Only a 200 response is deserialized as List<T2>; everything else keeps
                        // the result as a new empty list.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<List<T2>>(response.Content) : new List<T2>();
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        /// <summary>
        /// Generic method to use when performing a POST request!
        /// Use this method when passing in a class and returning a single instance of that class.
        /// </summary>
        /// <typeparam name="T">Payload and return type.</typeparam>
        internal static T? PostOne<T>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class
        {
            // Null is returned unless a 200 response is deserialized.
            T? returned = null;

            var json = getJson(serializable);

            using (ApiCallTracker apiCall = new ApiCallTracker(nameof(PostOne), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        // Synchronous and blocking, like the other non-async helpers.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // The response body is read into the same type T that was posted.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<T>(response.Content) : default(T);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        /// <summary>
        /// Sends one T as JSON and deserializes a 200 response into the different type T2; any
        /// other outcome returns null.
        /// </summary>
        internal static T2? PostOne<T,T2>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class where T2 : class
        {
            T2? returned = null;

            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PostOne), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // A 200 with content that does not match T2 goes to the catch below if
                        // deserialization throws, and the method returns null.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<T2>(response.Content) : default(T2);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        /// <summary>
        /// Builds a multipart POST instead of a JSON body: form fields come from the parameter
        /// definitions and files come from filePaths. A 200 response is deserialized into T2; any
        /// other outcome returns null.
        /// </summary>
        internal static T2? PostOne_MultiPart<T, T2>(string route, T serializable, Dictionary<string, string>? headers = null, List<RestParameterDefinition>? parameters = null, List<string>? filePaths = null,RestClient? client = null) where T2 : class
        {
            T2? returned = null;

            // The tracker receives the multipart parameters and file paths in place of a JSON
            // body.
            using (var apiCall = new ApiCallTracker(nameof(PostOne), route, headers, multiPartParameters: parameters, filePaths: filePaths))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);

                        appendHeaders(request, headers);

                        // Only definitions whose IsValid is true, and only files that exist on
                        // disk, are added. The rest are dropped without error, so the request may
                        // carry fewer parts than the caller passed.
                        appendParameters_MultiPart(request, parameters);
                        appendFiles(request, filePaths);

                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // default(T2) is null because T2 is constrained to reference types.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<T2>(response.Content) : default(T2);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        /// <summary>
        /// Uploads one file and returns nothing. The response is only logged, so the caller cannot
        /// tell from here whether the upload succeeded.
        /// </summary>
        internal static void PostOneFile(string route, string filePathName, string filePropertyName,Dictionary<string, string>? urlSegments = null, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null)
        {
            // The single file path is wrapped in a one-element list so the tracker receives the
            // same shape as the multipart helpers.
            using (var apiCall = new ApiCallTracker(nameof(PostOneFile), route, headers, parameters, urlSegments: urlSegments, filePropertyName: filePropertyName, filePaths: new List<string> { filePathName }))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.POST);
                        // If the file does not exist, appendFile adds nothing and the POST is
                        // still sent, just without a file part.
                        appendFile(request, filePathName, filePropertyName);
                        // URL segments fill placeholders in the route. For example, the route
                        // "items/{id}/file" with the pair id to 42 becomes items/42/file.
                        appendUrlSegments(request, urlSegments);
                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        // Executed synchronously; the response is passed to the tracker and then
                        // discarded.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
        }

        #endregion POST

        #region PUT

        /// <summary>
        /// Generic method to use when performing a PUT request!
        /// Use this method when passing a class which does not return a class.
        /// </summary>
        internal static void PutOne<T>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class
        {
            // If serialization fails, the result is an empty string, and the PUT below is sent
            // with no body.
            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PutOne), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.PUT);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        // The response is logged but not inspected, so a failed PUT looks the same
                        // to the caller as a successful one.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
        }

        /// <summary>
        /// Generic method to use when performing a PUT request!
        /// Use this method when passing a class and returning another.
        /// </summary>
        internal static T2? PutOne<T, T2>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class where T2 : class
        {
            // Null unless a 200 response is deserialized into T2.
            T2? returned = null;

            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PutOne), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.PUT);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        // A synchronous, blocking call; any exception it raises goes to the catch
                        // block and leaves the result null.
                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // Only status 200 is accepted; a 204 with no content also returns null.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<T2>(response.Content) : default(T2);
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        /// <summary>
        /// Sends one object with PUT and reads a list of T2 back, returning an empty list on any
        /// failure path.
        /// </summary>
        internal static List<T2> PutMany<T, T2>(string route, T serializable, Dictionary<string, string>? headers = null, Dictionary<string, string>? parameters = null, RestClient? client = null) where T : class where T2 : class
        {
            var returned = new List<T2>();

            var json = getJson(serializable);

            using (var apiCall = new ApiCallTracker(nameof(PutMany), route, headers, parameters, jsonBody: json))
            {
                try
                {
                    apiCall.LogInfo();
                    var restClient = client ?? BradeLiaFabRestClient.Instance.Client;

                    if (restClient != null)
                    {
                        var request = new RestRequest(route, Method.PUT);

                        appendHeaders(request, headers);
                        appendParameters(request, parameters);

                        if (!string.IsNullOrWhiteSpace(json))
                            request.AddParameter("application/json; charset=utf-8", json, ParameterType.RequestBody);

                        var response = restClient.Execute(request);
                        apiCall.LogResponse(response);

                        // On 200 the content is read as List<T2>; any other status leaves the new
                        // empty list from the start of the method.
                        returned = response != null && response.StatusCode == System.Net.HttpStatusCode.OK ? Serialization.DeserializeFromJson<List<T2>>(response.Content) : new List<T2>();
                    }
                }
                catch (Exception ex)
                {
                    apiCall.Error(ex);
                }
            }
            return returned;
        }

        #endregion PUT

        #region Other

        /// <summary>
        /// Adds URL segments to request.
        /// </summary>
        private static void appendUrlSegments(RestRequest request, Dictionary<string,string>? headers)
        {
            // Each pair in headers replaces the {Key} placeholder in the route with its value. A
            // null request or an empty or null dictionary adds nothing.
            if (request != null && headers != null && headers.Count > 0)
            {
                foreach (KeyValuePair<string, string> element in headers)
                {
                    request.AddUrlSegment(element.Key, element.Value);
                }
            }
        }

        /// <summary>
        /// Adds headers to request.
        /// </summary>
        private static void appendHeaders(RestRequest request, Dictionary<string,string>? headers)
        {
            // Each pair becomes one request header. A null request or an empty or null dictionary
            // adds nothing.
            if (request != null && headers != null && headers.Count > 0)
            {
                foreach (KeyValuePair<string, string> element in headers)
                {
                    request.AddHeader(element.Key, element.Value);
                }
            }
        }

        /// <summary>
        /// Adds parameters to request.
        /// </summary>
        private static void appendParameters(RestRequest request, Dictionary<string, string>? parameters)
        {
            // request must be non-null here; every caller shown builds a new request just before
            // calling. Each pair is added with RestSharp's default GetOrPost type, which places it
            // in the query string on a GET.
            if (parameters != null && parameters.Count > 0)
            {
                foreach (KeyValuePair<string, string> element in parameters)
                {
                    request.AddParameter(element.Key, element.Value);
                }
            }
        }

        /// <summary>
        /// Adds parameters to request.
        /// </summary>
        private static void appendParameters_MultiPart(RestRequest request, List<RestParameterDefinition>? parameters)
        {
            // Returns without changing the request when the request is null or the list is null or
            // empty.
            if (request == null || parameters == null || parameters.Count == 0)
                return;

            // Definitions whose IsValid is false are skipped. Each valid one is added with its own
            // Name, Value and ParameterType.
            parameters.Where(p => p.IsValid).ToList().ForEach(p => 
            {
                request.AddParameter(p.Name, p.Value, p.ParameterType);    
            });
        }

        private static void appendFile(RestRequest request, string filePathName, string filePropertyName)
        {
            byte[]? fileBytes = null;
            var filePath = string.Empty;

            // A missing path returns without adding anything, so the caller sends its request with
            // no file part.
            if (File.Exists(filePathName))
            {
               // The whole file is read into memory, and only the file-name part of the path is
               // sent. For example, a path ending in models\site.rvt is sent as site.rvt.
               fileBytes =  File.ReadAllBytes(filePathName);
               filePath = Path.GetFileName(filePathName);
            }
            else
                return;

            if (fileBytes == null)
                return;
            
            // filePropertyName is the form field that carries the file, and the content type is
            // always application/octet-stream, whatever the extension is.
            request.AddFileBytes(filePropertyName, fileBytes, filePath, "application/octet-stream");
        }

        private static void appendFiles(RestRequest request, List<string>? filePaths, string? contentType = null)
        {
            // A null list adds nothing; an empty list also adds nothing, because the pipeline
            // below has no items.
            if(filePaths == null)
                return;

            // Paths that do not exist on disk are dropped without error.
            filePaths.Select(p => new FileInfo(p)).Where(p => p != null && p.Exists).ToList().ForEach(p =>
            {
                // Every file uses the form field name "files". Without a contentType, the type
                // comes from the extension: plan.pdf gives application/pdf, and a file with no
                // extension gives just application/.
                request.AddFile("files", p.FullName, contentType ?? "application/" + p.Extension.Replace(".", string.Empty));
            });
        }

        #endregion Other

        #region JSON

        /// <summary>
        /// Returns a JSON ready string for use in a POST call.
        /// </summary>
        /// <typeparam name="T">Type.</typeparam>
        private static string getJson<T>(T serializable) where T : class
        {
            var json = string.Empty;

            try
            {
                // A null serializable gives an empty string, which the callers treat as "send no
                // body".
                json = serializable == null ? string.Empty : Serialization.SerializeOneToJson<T>(serializable);
            }
            catch(Exception ex)
            {
                // Serialization errors are logged and swallowed, so the caller still sends its
                // request, just without a body.
                BradeLia.Logging.Log.Instance.Error(ex, "Could not serialize JSON.");
            }

            return json;
        }

        /// <summary>
        /// Returns a JSON ready string for use in a POST call.
        /// </summary>
        /// <typeparam name="T">Type.</typeparam>
        private static string getJson<T>(List<T> serializables)
        {
            var json = string.Empty;

            try
            {
                // A null list gives an empty string. Otherwise the list is serialized as a single
                // value of type List<T>.
                json = serializables == null ? string.Empty : Serialization.SerializeOneToJson<List<T>>(serializables);
            }
            catch (Exception ex)
            {
                // On failure, json keeps its empty-string start value, and the callers skip adding
                // a body.
                BradeLia.Logging.Log.Instance.Error(ex, "Could not serialize JSON.");
            }

            return json;
        }

        #endregion JSON
    }
}
