/*
 * Sends usage events to ChurnZero as form-encoded POSTs. The public PostEvent overloads fill in
 * defaults for blank names and null fields, then hand off to postEvent. postEvent builds one field
 * dictionary from three sources: identity read from BradeLiaFabRestClient.Instance, the version
 * and machine text, and the event's own values. PostBrateRioItemData builds a similar dictionary
 * for each item entry and awaits each post in turn. All requests go through one shared static
 * HttpClient, and descriptions pass through getTrimmedDescription so they never exceed 1000
 * characters.
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Commands;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace BradeLia.Logging.Analytics
{
    public static class ChurnZeroClient
    {
        #region Fields
        private const string churnUrl = "https://analytics.churnzero.net/i";
        private const string churnAction = "trackEvent";
        private const string churnAppKey = "<CHURNZERO_APP_KEY>";

        /// <summary>
        /// One client instance is reused for every post from this class instead of being created
        /// per call.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Falls back to "1" when there is no client instance or the value is null, so these form
        /// fields always have a value.
        /// </summary>
        private static string accountExternalId => BradeLiaFabRestClient.Instance?.ZohoAccountId ?? "1";
        private static string contactExternalId => BradeLiaFabRestClient.Instance?.UserName ?? "1";
        
        /// <summary>
        /// Rebuilt on every read, giving five newline-separated lines with "Not Logged In" when
        /// there is no client instance.
        /// </summary>
        public static string MachineInfo => $"BRADELIA Login: {BradeLiaFabRestClient.Instance?.UserName ?? "Not Logged In"}\n" +
                                            $"Win Login: {Environment.UserName}\n" +
                                            $"Win Domain: {Environment.UserDomainName}\n" +
                                            $"WorkStation: {Environment.MachineName}\n" +
                                            $"Windows: {Environment.OSVersion}";
        #endregion       

        #region Assembly
        /// <summary>
        /// Publicly settable, so assigning it replaces the executing assembly's name and version
        /// used in Version.
        /// </summary>
        public static AssemblyName _assemblyInfo { get; set; }
        private static AssemblyName AssemblyInfo
        {
            get
            {
                // Filled from the executing assembly only on the first read while still null.
                _assemblyInfo ??= Assembly.GetExecutingAssembly().GetName();
                return _assemblyInfo;
            }
        }
        /// <summary>
        /// Uses LoginData's ApplicationVersion when LoginData.Instance returns a LoginData,
        /// otherwise the assembly version followed by a fixed suffix.
        /// </summary>
        private static string Version => LoginData.Instance(LoginApplication.Default) is LoginData loginData ? $"{AssemblyInfo.Name} Version: {loginData.ApplicationVersion}" : $"{AssemblyInfo.Name} Version: {AssemblyInfo.Version} FP v2.5";
        #endregion

        #region Methods
        /// <summary>
        /// Unpacks the command and its results into the string-based overload, converting duration
        /// and status to text.
        /// </summary>
        public static async Task<HttpResponseMessage> PostEvent(IMSuiteCommand command, Results results, string action = "")
        {
            return await PostEvent(
            command.ProductPrefix,
            command.Name,
            results.SuccessCount,
            results.Message,
            results.Duration.ToString(),
            results.ResultStatus.GetDescription(),
            action,
            command.Product,
            command.SubGroup,
            command.ModelName,
            command.ModelYear
            );
        }

        public static async Task<HttpResponseMessage> PostEvent(string productPrefix, string eventName, int quantity = 1, string description = "", string duration = "0", string result = "", string action = null,
            string product = null, string subgroup = null, string modelName = null, string modelYear = null)
        {
            // Blank prefix or event name falls back to the application product's; for example
            // prefix "" with eventName "Export" becomes the application prefix, a space, then
            // "Export".
            var prefix = string.IsNullOrWhiteSpace(productPrefix) ? BradeLiaProducts.ApplicationProduct.Prefix : productPrefix;
            var product_name = string.IsNullOrWhiteSpace(eventName) ? BradeLiaProducts.ApplicationProduct.Name : eventName;
            // Null optional fields become empty strings so no form value is null.
            return await postEvent(prefix + " " +  product_name, quantity, description, duration, result, action ?? "", product ?? "", subgroup ?? "", modelName ?? "", modelYear ?? "");


        }

        /// <summary>
        /// Not async: it returns the PostAsync task directly. An exception while building the
        /// fields or content is caught and gives null instead of a task, while failures of the
        /// request itself surface through the returned task.
        /// </summary>
        private static  Task<HttpResponseMessage> postEvent(string eventName, int quantity, string description, string duration, string result, string action,
            string product, string subgroup, string modelName, string modelYear)
        {
            try
            {
                var values = new Dictionary<string, string>
                {
                    { "appKey", churnAppKey }
                    ,{ "accountExternalId",  accountExternalId }
                    ,{ "contactExternalId",  contactExternalId }
                    ,{ "cf_UserName", BradeLiaFabRestClient.Instance?.UserName ?? "Not Logged In" }
                    ,{ "cf_UserId", BradeLiaFabRestClient.Instance?.User?.Id is int userId ? userId.ToString() : "-1" }
                    ,{ "action", churnAction }
                    ,{ "cf_Version", Version }
                    ,{ "cf_MachineInformation", MachineInfo }
                    ,{ "eventName", eventName }
                    ,{ "quantity", quantity.ToString() }
                    ,{ "description", getTrimmedDescription(description) }


                    ,{ "cf_RevitModel", modelName }
                    ,{ "cf_RevitVersionYear", modelYear }
                    ,{ "cf_Product", product }
                    ,{ "cf_SubGroup", subgroup }
                    ,{ "cf_Action", action }

                    ,{ "cf_Duration", duration }
                    ,{ "cf_Result", result }
                };

                var content = new FormUrlEncodedContent(values);
                return client.PostAsync(churnUrl, content);

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Posts one event per dictionary entry, sequentially. An empty dictionary posts nothing,
        /// and with no catch here the first failing post stops the loop and propagates.
        /// </summary>
        public static async Task PostBrateRioItemData((string ProjectID, string CustomerName, string ProjectLocation) projectInfo, Dictionary<(string PartNumber, string Description), (int Count, double TotalLength)> itemData, string modelName, string modelYear)
        {
            foreach (var item in itemData)
            {
                var values = new Dictionary<string, string>
                {
                    { "appKey", churnAppKey }
                    ,{ "accountExternalId",  accountExternalId }
                    ,{ "contactExternalId",  contactExternalId }
                    ,{ "cf_UserName", BradeLiaFabRestClient.Instance?.UserName ?? "Not Logged In" }
                    ,{ "cf_UserId", BradeLiaFabRestClient.Instance?.User?.Id is int userId ? userId.ToString() : "-1" }
                    ,{ "action", churnAction }
                    ,{ "eventName", "BrateRioItemData" }
                    ,{ "cf_Version", Version }
                    ,{ "cf_MachineInformation", MachineInfo }
                    ,{ "cf_RevitModel", modelName }
                    ,{ "cf_RevitVersionYear", modelYear }
                    ,{ "quantity", item.Value.Count.ToString() }
                    ,{ "description", getTrimmedDescription($"{item.Key.PartNumber}|{item.Key.Description}") }
                    ,{ "cf_BraterioCustomer", projectInfo.CustomerName }
                    ,{ "cf_BraterioProject", projectInfo.ProjectID }
                    ,{ "cf_BraterioLocation", projectInfo.ProjectLocation }
                    ,{ "cf_BraterioTotalLength", item.Value.TotalLength.ToString() }


                };

                var content = new FormUrlEncodedContent(values);
                 await client.PostAsync(churnUrl, content);

            }
        }

        /// <summary>
        /// Null becomes empty and text of up to 1000 characters is kept as is. Longer text is cut
        /// to 975 characters plus the 25-character suffix, so a 1500-character input becomes
        /// exactly 1000.
        /// </summary>
        private static string getTrimmedDescription(string description)
        {
            return description == null 
                ? string.Empty : 
                description?.Length <= 1000 
                    ? description : description?.Substring(0, 1000 - 25) + "... Trimmed to 1000 char.";
        }

        #endregion
    }
}
