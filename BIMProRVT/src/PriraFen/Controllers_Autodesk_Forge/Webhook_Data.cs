/*
 * These classes describe webhook records as Newtonsoft.Json reads and writes them. Webhook_Data
 * holds one hook's fields under their JSON names and nests a HookAttribute and a Scope, while
 * Webhook_Link carries only a "next" string. The types hold no logic beyond ToString, and
 * deserialization fills them through the public parameterless constructors and setters.
 */
using Newtonsoft.Json;

namespace PriraFen.Controllers_Autodesk_Forge
{
    public class HookAttribute
    {
        [JsonProperty(PropertyName = "pattern")]
        public string Pattern { get; set; }

        public HookAttribute()
        { }

        /// <summary>
        /// String concatenation turns a null Pattern into an empty string, so the result is then
        /// just "Pattern: ".
        /// </summary>
        public override string ToString()
            => "Pattern: " + Pattern;
    }

    public class Scope
    {
        [JsonProperty(PropertyName = "folder")]
        public string Folder { get; set; }

        public Scope()
        { }

        /// <summary>
        /// As with HookAttribute, a null Folder yields just "Folder: ".
        /// </summary>
        public override string ToString()
            => "Folder: " + Folder;
    }

    public class Webhook_Link
    {
        /// <summary>
        /// Next is kept as the raw string from the JSON, and nothing here parses or follows it.
        /// </summary>
        [JsonProperty(PropertyName = "next")]
        public string Next { get; set; }

        public Webhook_Link()
        { }
    }

    public class Webhook_Data
    {
        /// <summary>
        /// The JSON key "__self__" is mapped explicitly because it could not be a C# property name.
        /// </summary>
        [JsonProperty(PropertyName = "__self__")]
        public string Self { get; set; }

        /// <summary>
        /// A non-nullable bool, so a record without this key reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "autoReactivateHook")]
        public bool AutoReactivateHook { get; set; }

        [JsonProperty(PropertyName = "callbackUrl")]
        public string CallbackUrl { get; set; }

        [JsonProperty(PropertyName = "callbackWithEventPayloadOnly")]
        public bool CallbackWithEventPayloadOnly { get; set; }

        [JsonProperty(PropertyName = "createdBy")]
        public string CreatedBy { get; set; }

        /// <summary>
        /// The date stays a string exactly as received, so no date format is assumed or checked
        /// here.
        /// </summary>
        [JsonProperty(PropertyName = "createdDate")]
        public string CreatedDate { get; set; }

        [JsonProperty(PropertyName = "creatorType")]
        public string CreatorType { get; set; }

        [JsonProperty(PropertyName = "event")]
        public string Event { get; set; }

        /// <summary>
        /// This top-level Folder and Scope.Folder are separate properties, and nothing here keeps
        /// them the same.
        /// </summary>
        [JsonProperty(PropertyName = "folder")]
        public string Folder { get; set; }

        [JsonProperty(PropertyName = "hookAttribute")]
        public HookAttribute HookAttribute { get; set; }

        [JsonProperty(PropertyName = "hookId")]
        public string HookId { get; set; }

        [JsonProperty(PropertyName = "pattern")]
        public string Pattern { get; set; }

        [JsonProperty(PropertyName = "scope")]
        public Scope Scope { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "system")]
        public string System { get; set; }

        [JsonProperty(PropertyName = "tenant")]
        public string Tenant { get; set; }

        [JsonProperty(PropertyName = "urn")]
        public string Urn { get; set; }

        public Webhook_Data()
        { }

    }

}
