/*
 * Holds one process-wide REST client for the vendor API, together with the login state. That state
 * lives only in a JWT file on disk. Authenticate sends basic credentials, while
 * OnStartUpAuthenticate and AuthenticateByTokenFile replay the stored token. All three build a
 * fresh RestClient and hand the outcome to handleAuthenticationResponse, which rewrites the file,
 * resets the Authorization setup and raises Authenticated. Every read of Token, User,
 * IsAuthenticated or the feature checks reopens and decodes the file, so a file written or deleted
 * elsewhere is seen at once. One of the login methods must run before DeAuthenticate or any use of
 * Client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using BradeLia.Common.Internal;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Net.REST;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Authenticators;

namespace BradeLia.Fab.Authentication
{
    internal class BradeLiaFabRestClient
    {
        /// <summary>
        /// Single shared instance; the private constructor means every caller sees the same Client
        /// and the same token file.
        /// </summary>
        public static BradeLiaFabRestClient Instance { get; private set; } = new BradeLiaFabRestClient();
        public RestClient Client { get; private set; }
        public string DefaultApiUrl { get; } = "https://api.vendor.example/";
        /// <summary>
        /// Maps the name of each public const string field of ApiUrl to its value; getApiUrl
        /// accepts an override only if it equals one of these values.
        /// </summary>
        public Dictionary<string, string> AcceptedApiUrls { get; } = typeof(ApiUrl).GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy)
                                                    .Where(fi => fi.IsLiteral && !fi.IsInitOnly && fi.FieldType == typeof(string))
                                                    .ToDictionary(x => x.Name, x => x.GetRawConstantValue() as string);

        /// <summary>
        /// Raised after every login attempt, failed ones included, so handlers should read
        /// IsAuthenticated rather than assume success.
        /// </summary>
        public event BradeLiaAuthEventHandler Authenticated;
        public event EventHandler DeAuthenticated;

        public UserData User => Token?.UserData;

        /// <summary>
        /// Each access returns a new instance parsed from the token file, or null when the file is
        /// missing or empty.
        /// </summary>
        internal BradeLiaToken Token
        {
            get
            {
                var text = _storedTokenFileText;
                if (string.IsNullOrEmpty(text)) return null;
                return BradeLiaToken.Create(text);
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                if (string.IsNullOrEmpty(_storedTokenFileText)) { return false; }
                var token = Token;
                // Expiration is in Unix seconds and the comparison is inclusive: a token with exp
                // 1000 is still valid at now = 1000 and invalid at 1001.
                return token != null &&
                       token.Expiration != null &&
                       token.Expiration.Value >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            }
        }

        public bool IsBIMProUser
        {
            get
            {
                return Token?.UserData?.IsBIMProUser ?? false;
            }
        }

        public bool IsHangerWorksUser
        {
            get
            {
                return Token?.UserData?.IsHangerWorksUser ?? false;
            }
        }

        /// <summary>
        /// Both Zoho ids fall back to the string "1" when the token, its user data or the id itself
        /// is missing or blank.
        /// </summary>
        public string ZohoAccountId => getZohoDataOrFallback(Token?.UserData?.SystemSettings?.ZohoAccountId);

        public string ZohoContactId => getZohoDataOrFallback(Token?.UserData?.ZohoContactId);

        public string UserName => Token?.UserData?.UserName;

        private string _storedTokenFileText
        {
            get
            {
                if (!TokenFile.Exists) return null;
                return readTokenFileToString();
            }
        }

        private string readTokenFileToString()
        {
            // FileShare.ReadWrite lets this read go ahead while another handle, such as writeToken
            // in this or another process, has the file open for writing.
            using (var fs = new FileStream(TokenFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(fs))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The path depends on the running product, so each product keeps its own token file.
        /// </summary>
        internal FileInfo TokenFile => getTokenFile(BradeLiaProducts.ApplicationProduct);

        /// <summary>
        /// TLS 1.2 is forced here, before any request can be made.
        /// </summary>
        private BradeLiaFabRestClient() { setSecurityProtocol(); }

        private string getZohoDataOrFallback(string data) => !string.IsNullOrWhiteSpace(data) ? data : "1";

        public string CurrentApiUrl => Client?.BaseUrl?.ToString();

        public string CurrentEnvironment
        {
            get
            {
                // Exact string match against the client's base URL; before any login call Client
                // is null and the result is "anonymous".
                switch (CurrentApiUrl)
                {
                    case "https://dev-app-api-new.vendor.example":
                        return "dev";
                    case "https://staging-app-api.vendor.example/":
                        return "staging";
                    case "https://api.vendor.example/":
                        return "prod";
                    default:
                        return "anonymous";
                }
            }
        }

        /// <summary>
        /// A new request is built on each read, carrying the WMI processor id and board serial
        /// number as query values; these are "NotFound" when they cannot be read.
        /// </summary>
        private RestRequest _authRequest => new RestRequest($"/api/auth/user?processor_id={MachineData.ProcessorID}&serial_number={MachineData.SerialNumber}", Method.GET);

        [Obsolete("Use SecureString for passwords to prevent them accidentally getting exposed.")]
        public IRestResponse Authenticate(string username, string password, string urlOverride = null) => Authenticate(new NetworkCredential(username, password), urlOverride);

        public IRestResponse Authenticate(string username, SecureString password, string urlOverride = null) => Authenticate(new NetworkCredential(username, password), urlOverride);

        /// <summary>
        /// Replaces any existing client, so earlier headers and authenticator are dropped. Only a
        /// 200 response counts: its body is saved as the JWT, and any other status deletes the
        /// token file. Exceptions are logged and reported as a synthetic 500 response with no
        /// content.
        /// </summary>
        public IRestResponse Authenticate(NetworkCredential credentials, string urlOverride = null)
        {
            try
            {
                var url = getApiUrl(urlOverride);

                Client = new RestClient(url);
                // SETUP BASIC AUTHENTICATION 
                Client.Authenticator = new HttpBasicAuthenticator(credentials.UserName, credentials.Password);

                var authRequest = Client.Execute(_authRequest);

                var status = authRequest.StatusCode == HttpStatusCode.OK;

                handleAuthenticationResponse(status, authRequest.Content);

                return authRequest;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new RestResponse { StatusCode = HttpStatusCode.InternalServerError };
            }
        }

        /// <summary>
        /// Replays the stored token against the user endpoint for the id inside it. Success keeps
        /// the file and failure deletes it. With no stored token the path ends in an empty id. The
        /// result is read back from the file, so it also needs an unexpired exp.
        /// </summary>
        public bool OnStartUpAuthenticate(string urlOverride)
        {
            try
            {
                var url = getApiUrl(urlOverride);

                Client = new RestClient(url);

                setAuthenticator(_storedTokenFileText);

                var request = new RestRequest($"/api/users/{Token?.UserData?.Id}", Method.GET);

                var response = Client.Execute(request);

                if (response.IsSuccessful)
                    Token.UpdateExpirationDate();

                handleAuthenticationResponse(response.IsSuccessful, _storedTokenFileText);

                return IsAuthenticated;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Same flow as OnStartUpAuthenticate without the expiration update; ReValidateToken calls
        /// it when the token state turns valid.
        /// </summary>
        public bool AuthenticateByTokenFile(string urlOverride = null)
        {
            try
            {
                var url = getApiUrl(urlOverride);

                Client = new RestClient(url);

                setAuthenticator(_storedTokenFileText);

                var request = new RestRequest($"/api/users/{Token?.UserData?.Id}", Method.GET);

                var response = Client.Execute(request);

                handleAuthenticationResponse(response.IsSuccessful, _storedTokenFileText);

                return IsAuthenticated;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Because runningInDebug is false, an override is used only when it equals one of the
        /// AcceptedApiUrls values; anything else is logged and replaced by DefaultApiUrl.
        /// </summary>
        private string getApiUrl(string urlOverride = null)
        {
            if (runningInDebug)
            {
                if (!string.IsNullOrWhiteSpace(urlOverride)) return urlOverride;

                return DefaultApiUrl;
            }

            if (AcceptedApiUrls.Values.Contains(urlOverride)) return urlOverride;

            Log.Instance.Error($"Invalid api url attempted ({urlOverride}). Using default api url instead ({DefaultApiUrl})");
            return DefaultApiUrl;
        }

        private bool runningInDebug => false;

        /// <summary>
        /// A failed attempt passes null, which deletes the token file and leaves the client without
        /// a bearer token. Saving before raising the event means handlers that read IsAuthenticated
        /// already see the new file.
        /// </summary>
        private void handleAuthenticationResponse(bool isSuccessfulAuth, string jwt)
        {
            var text = isSuccessfulAuth ? jwt : null;
            saveTokenFile(text);
            setAuthenticator(text);
            raiseAuthenticationEvent();
        }

        private void raiseAuthenticationEvent() => Authenticated?.Invoke(this, new BradeLiaAuthArgs());

        private void raiseDeAuthenticationEvent() => DeAuthenticated?.Invoke(this, new EventArgs());

        /// <summary>
        /// If no client has been created yet, the first line throws. That is logged and returns
        /// false before the token file is deleted. Only this product's token file is removed; a
        /// desktop copy written by saveTokenFile stays.
        /// </summary>
        public bool DeAuthenticate()
        {
            try
            {
                Client.Authenticator = null;
                Client.AddDefaultHeader("Authorization", "");
                deleteExistingTokenFile();
                raiseDeAuthenticationEvent();

                return true;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Last authentication state seen by ReValidateToken; it starts false, so a valid token on
        /// the first call counts as a change.
        /// </summary>
        private bool _isAuthenticated;

        private static void setSecurityProtocol()
        {
            // ServicePointManager is process-wide, so this affects every HTTP call in the host; a
            // combined setting such as Tls11|Tls12 is replaced by Tls12 alone.
            if (ServicePointManager.SecurityProtocol != SecurityProtocolType.Tls12) ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The previous authenticator and header are cleared before the empty check, so a null or
        /// empty jwt leaves the client unauthenticated. Double quotes are removed from the token,
        /// which is then set both as a JwtAuthenticator and as a Bearer header.
        /// </summary>
        private void setAuthenticator(string jwt)
        {
            try
            {
                Client.Authenticator = null;
                Client.AddDefaultHeader("Authorization", "");

                if (string.IsNullOrEmpty(jwt)) return;

                var token = jwt?.Replace("\"", "");

                Client.Authenticator = new JwtAuthenticator(token);
                Client.AddDefaultHeader("Authorization", "Bearer " + token);

            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void saveTokenFile(string jwt)
        {
            try
            {
                // Deleting first means a failed login (null jwt) leaves no token file behind.
                deleteExistingTokenFile();
                if (string.IsNullOrEmpty(jwt)) return;

                createDirectoryIfNotExist(TokenFile);
                writeToken(TokenFile.FullName, jwt);

                // Also write to the desktop app's location so it can be found there.
                if (isDesktopAppDependent())
                {
                    // isDesktopAppDependent is true only when the running product is BIMPro.
                    var desktopTokenFileInfo = getTokenFile(BradeLiaProducts.BradeLiaDesktop);

                    createDirectoryIfNotExist(desktopTokenFileInfo);
                    writeToken(desktopTokenFileInfo.FullName, jwt);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void writeToken(string filePath, string token)
        {
            // FileMode.Create truncates an existing file; WriteLine puts a line break after the
            // token, and later reads return it along with the text.
            using (var fs = File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (var writer = new StreamWriter(fs))
                writer.WriteLine(token);
        }

        private void deleteExistingTokenFile()
        {
            if (TokenFile.Exists) TokenFile.Delete();
        }

        /// <summary>
        /// An empty list is never locked here (Any is false), and the matching IsFeatureEnabled
        /// overload reports it enabled (All is true).
        /// </summary>
        internal bool IsFeatureLocked(IEnumerable<FeatureLocks> requiredFeatureLocks) => requiredFeatureLocks.Any(x => IsFeatureLocked(x));

        internal bool IsFeatureLocked(FeatureLocks featureLock) => !IsFeatureEnabled(featureLock);

        internal bool IsFeatureEnabled(IEnumerable<FeatureLocks> requiredFeatureLocks) => requiredFeatureLocks.All(x => IsFeatureEnabled(x));

        /// <summary>
        /// Requires an unexpired token whose FeatureIds contains the enum's integer value; a
        /// missing or empty list makes every feature locked.
        /// </summary>
        internal bool IsFeatureEnabled(FeatureLocks featureLock) => IsAuthenticated && Token?.UserData?.FeatureIds != null && Token.UserData.FeatureIds.Count() > 0 && Token.UserData.FeatureIds.Contains((int)featureLock);

        /// <summary>
        /// Acts only on a change of state. Invalid to valid replays the token file; valid to
        /// invalid clears the client and deletes the file. Repeated calls in the same state do
        /// nothing.
        /// </summary>
        internal void ReValidateToken(string apiUrl)
        {
            // Only validate if the token state changes
            if (_isAuthenticated == IsAuthenticated)
                return;

            _isAuthenticated = IsAuthenticated;

            if (IsAuthenticated)
            {
                AuthenticateByTokenFile(apiUrl);
                return;
            }
            DeAuthenticate();
        }

        private bool isDesktopAppDependent() => BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro;

        /// <summary>
        /// Plain concatenation rather than Path.Combine, so InstallSubPath must carry its own
        /// separators between the AppData folder and ".BradeLia".
        /// </summary>
        private FileInfo getTokenFile(BradeLiaProduct product) => new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + $"{product.InstallSubPath}.BradeLia\\mstoken.jwt");

        /// <summary>
        /// The directory is marked hidden only when this call creates it; an existing directory
        /// keeps its attributes.
        /// </summary>
        private void createDirectoryIfNotExist(FileInfo fileInfo)
        {
            if (!fileInfo.Directory.Exists)
            {
                fileInfo.Directory.Create();
                fileInfo.Directory.Attributes = FileAttributes.Hidden | FileAttributes.Directory;
            }
        }
    }
}
