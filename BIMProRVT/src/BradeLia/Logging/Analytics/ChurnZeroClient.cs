/*
 * Sends usage events to ChurnZero as form-encoded POSTs through one shared HttpClient. Command
 * results enter through PostEvent, which fills in defaults and prefixes the event name before the
 * private postEvent builds the form. PostBrateRioItemData builds its own forms, one per item. Both
 * paths read the same identity, version and machine fields at send time, so each post reflects
 * whoever is logged in at that moment, and both cap the description with getTrimmedDescription.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Threading.Tasks;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Commands;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;


namespace BradeLia.Logging.Analytics
{
    public static class ChurnZeroClient
    {
        /// <summary>
        /// Read once when the class is first used, and every post goes to this address.
        /// </summary>
        private static readonly string churnUrl = AnalyticsUrl.ChurnZero;
        private const string churnAction = @"trackEvent";
        private const string churnAppKey = @"YOUR_CHURNZERO_APP_KEY";
        /// <summary>
        /// Both external ids fall back to "1" when there is no client instance or the value is
        /// null, so these form fields are never null.
        /// </summary>
        private static string accountExternalId => BradeLiaFabRestClient.Instance?.ZohoAccountId ?? "1";
        private static string contactExternalId => BradeLiaFabRestClient.Instance?.UserName ?? "1";

        /// <summary>
        /// One client is reused for every post rather than created per call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// Built fresh on each read as one "label: value" pair per line, so it follows the current
        /// login.
        /// </summary>
        public static string MachineInfo => $"BRADELIA Login: {BradeLiaFabRestClient.Instance?.UserName}\nWin Login: {Environment.UserName}\nWin Domain: {Environment.UserDomainName}\nWorkStation: {Environment.MachineName}\nWindows: {Environment.OSVersion}";


        /// <summary>
        /// Public and settable, so a caller can supply the name before the first read; otherwise
        /// AssemblyInfo fills it on first access.
        /// </summary>
        public static AssemblyName _assemblyInfo { get; set; }
        private static AssemblyName AssemblyInfo
        {
            get
            {
                if (_assemblyInfo == null)
                {
                    // Caches the name of the assembly that contains this class, and later reads
                    // return the cached value.
                    _assemblyInfo = Assembly.GetExecutingAssembly().GetName();
                }
                return _assemblyInfo;
            }
        }


        private static string Version
        {
            get
            {
                var loginData = LoginData.Instance(LoginApplication.Default);
                // Without login data the text uses the assembly version with a fixed suffix; with
                // login data, the application version from the login data replaces both.
                if (loginData == null)
                    return $"{AssemblyInfo.Name} Version: {AssemblyInfo.Version} FP v2.5";

                return AssemblyInfo.Name + " Version: " + loginData.ApplicationVersion;
            }
        }


        /// <summary>
        /// Flattens a command and its results into the string-based overload: the success count
        /// becomes the quantity, the result message becomes the description, and the duration is
        /// sent as its TimeSpan text.
        /// </summary>
        public static async Task<HttpResponseMessage> PostEvent(IMSuiteCommand command, Results results, string action = "")
            => await PostEvent(command.ProductPrefix, command.Name, results.SuccessCount, results.Message, results.Duration.ToString(), results.ResultStatus.GetDescription(), action, command.Product, command.SubGroup, command.ModelName, command.ModelYear);

        public static async Task<HttpResponseMessage> PostEvent(string productPrefix, string eventName, int quantity = 1, string description = "", string duration = "0", string result = "", string action = null, string product = null, string subgroup = null, string modelName = null, string modelYear = null)
        {
            // A blank or whitespace-only prefix or name falls back to the application product. For
            // example, prefix "FP" and name "Export" give the event "FP Export", while a blank
            // prefix and name give the product's own prefix and name.
            var prefix = string.IsNullOrWhiteSpace(productPrefix) ? BradeLiaProducts.ApplicationProduct.Prefix : productPrefix;
            var name = string.IsNullOrWhiteSpace(eventName) ? BradeLiaProducts.ApplicationProduct.Name : eventName;
            // Null optional fields become empty strings here, so the form never carries a null
            // value.
            return await postEvent($"{prefix} {name}", quantity, description, duration, result, action ?? "", product ?? "", subgroup ?? "", modelName ?? "", modelYear ?? "");
        }
        private static Task<HttpResponseMessage> postEvent(string eventName, int quantity, string description, string duration, string result, string action, string product, string subgroup, string modelName, string modelYear)
        {
            // Only exceptions raised while building the form or starting the post reach the catch.
            // A failed request shows up through the returned task instead.
            try
            {
                //Form post example: https://support.churnzero.com/s/article/API-Post-From-Form
                var content = new FormUrlEncodedContent(new Dictionary<string, string> {
                    {"appKey", churnAppKey },
                    {"accountExternalId", accountExternalId },
                    {"contactExternalId", contactExternalId },
                    {"cf_UserName", BradeLiaFabRestClient.Instance?.UserName ?? "Not Logged In" },
                    {"cf_UserId", BradeLiaFabRestClient.Instance?.User?.Id?.ToString() ?? "-1" },
                    {"action", churnAction },
                    {"cf_Version", Version },
                    {"cf_MachineInformation", MachineInfo },
                    {"eventName", eventName },
                    {"quantity", quantity.ToString() },
                    {"description", getTrimmedDescription(description) },
                    {"cf_RevitModel", modelName ?? "" },
                    {"cf_RevitVersionYear", modelYear ?? "" },
                    {"cf_Product", product ?? "" },
                    {"cf_SubGroup", subgroup ?? "" },
                    {"cf_Action", action ?? "" },
                    {"cf_Duration", duration ?? "" },
                    {"cf_Result", result ?? "" },});

                // The task is handed back without being awaited, so the caller decides whether to
                // wait for the response.
                return client.PostAsync(churnUrl, content);
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static async Task PostBrateRioItemData((string ProjectNumber, string CustomerName, string ProjectLocation) projectInfo, Dictionary<(string FamilyType, string FabLayout), (int Quantity, double Length)> itemData, string modelName, string modelYear)
        {
            // Sends one POST per entry and awaits each before the next, so entries go in
            // dictionary order and an empty dictionary sends nothing. Exceptions from a post are
            // not caught here.
            foreach (var item in itemData)
            {
                var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                        { "appKey", churnAppKey },
                        { "accountExternalId", accountExternalId },
                        { "contactExternalId", contactExternalId },
                        { "cf_UserName", BradeLiaFabRestClient.Instance?.UserName ?? "Not Logged In" },
                        { "cf_UserId", BradeLiaFabRestClient.Instance?.User?.Id?.ToString() ?? "-1" },
                        { "action", churnAction },
                        { "eventName", $"BrateRioItemData" },
                        { "cf_Version", Version },
                        { "cf_MachineInformation", MachineInfo },
                        { "cf_RevitModel", modelName },
                        { "cf_RevitVersionYear", modelYear },
                        { "quantity",  item.Value.Quantity.ToString() },
                        { "description", getTrimmedDescription($"{item.Key.FamilyType}|{item.Key.FabLayout}")},
                        { "cf_BraterioCustomer", projectInfo.CustomerName },
                        { "cf_BraterioProject", projectInfo.ProjectNumber },
                        { "cf_BraterioLocation", projectInfo.ProjectLocation },
                        { "cf_BraterioTotalLength", item.Value.Length.ToString() }});

                await client.PostAsync(churnUrl, content);
            }
        }
        private static string getTrimmedDescription(string description)
        {
            if (description != null)
            {
                if (description?.Length <= 1000)
                {
                    return description;
                }
                // Longer text keeps its first 975 characters and appends the 25-character notice,
                // so a 1500-character description comes back exactly 1000 characters long.
                return $"{description?.Substring(0, 975)}... Trimmed to 1000 char.";
            }
            // Null becomes an empty string, so the form field always has a value.
            return String.Empty;
        }
    }
}
