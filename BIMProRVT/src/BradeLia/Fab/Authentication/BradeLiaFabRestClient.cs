using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security;
using BradeLia.Common.Products;
using BradeLia.Logging;
using RestSharp;
using RestSharp.Authenticators;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// A singleton for handling all login and authentication commands and settings
    /// </summary>
    internal class BradeLiaFabRestClient
    {
        public static BradeLiaFabRestClient Instance { get; private set; } = new BradeLiaFabRestClient();

        public event BradeLiaAuthEventHandler Authenticated;

        public event EventHandler DeAuthenticated;

        public RestClient Client { get; private set; }

        public bool IsAuthenticated
        {
            get
            {
                if (!string.IsNullOrEmpty(_storedTokenFileText))
                {
                    var token = Token;
                    if (token != null)
                    {
                        if (token.Expiration != null)
                        {
                            return token.Expiration.Value >= DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                        }
                    }
                }

                return false;
            }
        }

        public UserData User => Token?.UserData;
        public bool IsBIMProUser => Token?.UserData?.IsBIMProUser ?? false;
        public bool IsHangerWorksUser => Token?.UserData?.IsHangerWorksUser ?? false;
        public string ZohoAccountId => getZohoDataOrFallback(Token?.UserData?.SystemSettings?.ZohoAccountId);
        public string ZohoContactId => getZohoDataOrFallback(Token?.UserData?.ZohoContactId);
        
        public string UserName => Token?.UserData?.UserName;

        private bool _isAuthenticated;
        internal BradeLiaToken Token
        {
            get
            {
                var text = _storedTokenFileText;
                return string.IsNullOrEmpty(text) ? null : BradeLiaToken.Create(text);
            }
        }

        private string _storedTokenFileText
        {
            get
            {
                if (!TokenFile.Exists)
                {
                    return null;
                }

                return readTokenFileToString();
            }
        }

        private string readTokenFileToString()
        {
            using (var fs = new FileStream(TokenFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var rs = new StreamReader(fs))
            {
                return rs.ReadToEnd();
            }
        }

        internal FileInfo TokenFile => getTokenFile(BradeLiaProducts.ApplicationProduct);
        
        private BradeLiaFabRestClient()
        {
            setSecurityProtocol();
        }

        private string getZohoDataOrFallback(string data)
        {
            if (!string.IsNullOrWhiteSpace(data))
            {
                return data;
            }

            return "1";
        }

        public string CurrentApiUrl => Client?.BaseUrl?.ToString();

        public string CurrentEnvironment
        {
            get
            {
                var url = Client?.BaseUrl;

                if (url != null && url.Equals(ApiUrl.Dev))
                {
                    return "dev";
                }
                else if (url != null && url.Equals(ApiUrl.Staging))
                {
                    return "staging";
                }
                else if (url != null && url.Equals(ApiUrl.Production))
                {
                    return "prod";
                }
                else
                {
                    return "anonymous";
                }
            }
        }

        public Uri DefaultApiUrl { get; } = ApiUrl.Production;

        public Dictionary<string, Uri> AcceptedApiUrls { get; } = typeof(ApiUrl)
            .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.FlattenHierarchy)
            .Where(fi => fi.IsStatic && !fi.IsLiteral && fi.FieldType == typeof(Uri))
            .ToDictionary(x => x.Name, x => (Uri)x.GetValue(null));

        private RestRequest _authRequest => new RestRequest($"/api/auth/user?processor_id={MachineData.ProcessorID}&serial_number={MachineData.SerialNumber}",Method.GET);
        
        [Obsolete("Use SecureString for passwords to prevent them accidentally getting exposed.")]
        public IRestResponse Authenticate(string username, string password, string urlOverride = null)
        {
            return Authenticate(new NetworkCredential(username, password), urlOverride);
        }
        
        public IRestResponse Authenticate(string username, SecureString password, string urlOverride = null)
        {
            return Authenticate(new NetworkCredential(username, password), urlOverride);
        }
        
        public IRestResponse Authenticate(NetworkCredential credentials, string urlOverride = null)
        {
            try
            {
                var apiUrl = getApiUrl(urlOverride);
                Client = new RestClient(apiUrl);
                Client.Authenticator = new HttpBasicAuthenticator(credentials.UserName, credentials.Password);

                var authResonse = 
                    Client.Execute(_authRequest);

                var isSuccess = authResonse.StatusCode == HttpStatusCode.OK;

                handleAuthenticationResponse(isSuccess, authResonse.Content);

                return authResonse;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }
        }

        public bool OnStartUpAuthenticate(string urlOverride)
        {
            try
            {
                var apiUrl = getApiUrl(urlOverride);
                Client = new RestClient(apiUrl);

                setAuthenticator(_storedTokenFileText);
                var userRequest = new RestRequest("/api/users/" + Token?.UserData?.Id, Method.GET);
                var response = Client.Execute(userRequest);
                
                if (response.IsSuccessful)
                {
                    Token.UpdateExpirationDate();
                }
                
                handleAuthenticationResponse(response.IsSuccessful, _storedTokenFileText);

                return IsAuthenticated;


            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
                return false;
            }
        }

        public bool AuthenticateByTokenFile(string urlOverride = null)
        {
            try
            {
                var apiUrl = getApiUrl(urlOverride);
                Client = new RestClient(apiUrl);

                setAuthenticator(_storedTokenFileText);
                var userRequest = new RestRequest("/api/users/" + Token?.UserData?.Id, Method.GET);
                var response = Client.Execute(userRequest);
                handleAuthenticationResponse(response.IsSuccessful, _storedTokenFileText);

                return IsAuthenticated;


            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
                return false;
            }
        }

        private Uri getApiUrl(string urlOverride = null)
        {
            if (runningInDebug)
            {
                return Uri.TryCreate(urlOverride, UriKind.RelativeOrAbsolute, out Uri overrideUri)
                    ? overrideUri
                    : DefaultApiUrl;
            }

            Uri outgoingUri = null;

            if (Uri.TryCreate(urlOverride, UriKind.RelativeOrAbsolute, out Uri url))
            {
                outgoingUri = url;
            }

            if (outgoingUri != null && AcceptedApiUrls.Values.Contains(outgoingUri))
            {
                return outgoingUri;
            }
            else
            {
                BradeLia.Logging.Log.Instance.Error($"Invalid api url attempted ({urlOverride}). Using default api url instead ({DefaultApiUrl})");
                return DefaultApiUrl;
            }
        }

        private bool runningInDebug =>
#if DEBUG
            true;
#else
             false;
#endif

        private void handleAuthenticationResponse(bool isSuccessfulAuth, string jwt)
        {
            var storedJwt = isSuccessfulAuth ? jwt : null;
            
            saveTokenFile(storedJwt);
            setAuthenticator(storedJwt);
            raiseAuthenticationEvent();
        }

        private void raiseAuthenticationEvent()
        {
            if (Authenticated != null)
            {
                Authenticated(this, new BradeLiaAuthArgs());
            }
        }

        private void raiseDeAuthenticationEvent()
        {
            if (DeAuthenticated != null)
            {
                DeAuthenticated(this, new EventArgs());
            }
        }
        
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
                BradeLia.Logging.Log.Instance.Error(ex);
                return false;
            }
        }
        
        private static void setSecurityProtocol()
        {
            if (ServicePointManager.SecurityProtocol == SecurityProtocolType.Tls12)
            {
                return;
            }
            
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }
        
        private void setAuthenticator(string jwt)
        {
            try
            {
                Client.Authenticator = null;
                Client.AddDefaultHeader("Authorization", "");

                if (string.IsNullOrEmpty(jwt))
                {
                    return;
                }

                var jwtSanitized = jwt?.Replace("\"", "");
                
                Client.Authenticator = new JwtAuthenticator(jwtSanitized);
                Client.AddDefaultHeader("Authorization", $"Bearer {jwtSanitized}");
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        private void saveTokenFile(string jwt)
        {
            try
            {
                deleteExistingTokenFile();

                if (string.IsNullOrEmpty(jwt))
                {
                    return;
                }

                createDirectoryIfNotExist(TokenFile);
                writeToken(TokenFile.FullName, jwt);
                
                if (isDesktopAppDependent())
                {
                    var desktopTokenFile = getTokenFile(BradeLiaProducts.BradeLiaDesktop);
                    createDirectoryIfNotExist(desktopTokenFile);
                    writeToken(desktopTokenFile.FullName, jwt);    
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        private void writeToken(string filePath, string token)
        {
            using (FileStream fs = System.IO.File.Open(filePath, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            using (StreamWriter sw = new StreamWriter(fs))
            {
                sw.WriteLine(token);
            }
        }

        private void deleteExistingTokenFile()
        {
            if (TokenFile.Exists)
            {
                TokenFile.Delete();
            }
        }
        
        internal bool IsFeatureLocked(IEnumerable<FeatureLocks> requiredFeatureLocks) => requiredFeatureLocks.Any(x => IsFeatureLocked(x));

        internal bool IsFeatureLocked(FeatureLocks featureLock) => !IsFeatureEnabled(featureLock);

        internal bool IsFeatureEnabled(IEnumerable<FeatureLocks> requiredFeatureLocks) =>
            requiredFeatureLocks.All(x => IsFeatureEnabled(x));

        internal bool IsFeatureEnabled(FeatureLocks featureLock) =>
            this.IsAuthenticated &&
            Token?.UserData?.FeatureIds != null &&
            Token.UserData?.FeatureIds.Count > 0 &&
            Token.UserData.FeatureIds.Contains((int)featureLock);

        internal void ReValidateToken(string apiUrl)
        {
            if (_isAuthenticated == IsAuthenticated)
            {
                return;
            }
            
            _isAuthenticated = IsAuthenticated;
            
            if (IsAuthenticated)
            {
                AuthenticateByTokenFile(apiUrl);
            }
            else
            {
                DeAuthenticate();
            }
        }
        
        private bool isDesktopAppDependent() => BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro;

        private FileInfo getTokenFile(BradeLiaProduct product) =>
            new FileInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + product.InstallSubPath +
                         ".BradeLia\\mstoken.jwt");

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
