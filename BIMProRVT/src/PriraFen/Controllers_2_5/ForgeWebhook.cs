/*
 * Fetches the webhook listing for a given system from one of two endpoints. The forgev2 route is
 * picked when the current token's user data lists feature id 29, and the forge route otherwise.
 * Both branches send the same optional system query parameter over the shared client and return
 * the parsed ForgeWebhook.
 */
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using PriraFen.Controllers_Autodesk_Forge;

namespace PriraFen.Controllers_2_5
{
    public class ForgeWebhook
    {
        [JsonProperty(PropertyName = "data")]
        public List<Webhook_Data> Data { get; set; } = new List<Webhook_Data>();
        [JsonProperty(PropertyName = "links")]
        public Webhook_Link Links { get; set; }

        public ForgeWebhook() { }

        /// <summary>
        /// String constants that callers can pass as the system argument of GetOne.
        /// </summary>
        public static class SystemOption
        {
            public const string Data = "data";
            public const string Autodesk_C4R = "adsk.c4r";
        }
        public static ForgeWebhook GetOne(string system)
        {
            // The null-conditional chain yields null when the instance, token, user data or
            // feature list is missing, and both null and false take the first branch.
            var saveToForgeModelBucketVersion_6_7_0 = BradeLiaFabRestClient.Instance?.Token?.UserData?.FeatureIds?.Contains(29);

            if (saveToForgeModelBucketVersion_6_7_0 != true)
            {
                var routeh2v2 = "/api/forge/autodesk-webhooks";

                // A null system is filtered out, so the request then carries no query parameters.
                List<KeyValuePair<string, string>>
                getParamse = new Dictionary<string, string>()
                {
                        { "system", system }
                }.Where(p => p.Value != null && p.Value != null).ToList();

                var forgeWebhook = ClientHelper.GetOne<ForgeWebhook>(routeh2v2, parameters: getParamse?.ToDictionary(p => p.Key, p => p.Value), client: BradeLiaFabRestClient.Instance.Client);

                return forgeWebhook;
            }

            var route = "/api/forgev2/autodesk-webhooks";

            List<KeyValuePair<string, string>>
                getParams = new Dictionary<string, string>()
                {
                    { "system", system }
                }.Where(p => p.Value != null && p.Value != null).ToList();

            var forgeWebhook2 = ClientHelper.GetOne<ForgeWebhook>(route, parameters: getParams?.ToDictionary(p => p.Key, p => p.Value), client: BradeLiaFabRestClient.Instance.Client);

            return forgeWebhook2;
        }
    }
}
