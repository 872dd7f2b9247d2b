/*
 * Models a condition record exchanged as JSON with the /api/conditions/ route, and offers static
 * calls to list, create and delete such records through ClientHelper and the shared singleton
 * client. Deletion is not a DELETE request: DeleteOne passes the condition to Condition_Puttable,
 * which PUTs a small body holding the id and a delete action to the same route.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Condition
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "work_item_column_id")]
        public int? WorkItemColumnsId { get; set; }

        [JsonProperty(PropertyName = "work_item_columns_name")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public string WorkItemColumnsName { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Defaults to EqualTo, so a condition built without setting Comparison is sent with the
        /// text "Equal To".
        /// </summary>
        [JsonProperty(PropertyName = "comparison")]
        public string Comparison { get; set; } = ComparisonOption.EqualTo;

        /// <summary>
        /// These are the spelled-out texts Comparison may carry; the property is a plain string, so
        /// the setter accepts any text and spelling must match these constants exactly.
        /// </summary>
        public static class ComparisonOption
        {
            public const string GreaterThan = "Greater Than";
            public const string LessThan = "Less Than";
            public const string GreaterThanOrEqualTo = "Greater Than or Equal To";
            public const string LessThanOrEqualTo = "Less Than or Equal To";
            public const string EqualTo = "Equal To";
            public const string NotEqualTo = "Not Equal To";
            public const string Contains = "Contains";
            public const string DoesNotContain = "Does Not Contain";
            public const string IsBlank = "Is Blank";
            public const string IsNotBlank = "Is Not Blank";
        }

        public static List<Condition> GetMany() => ClientHelper.GetMany<Condition>("/api/conditions/", client: BradeLiaFabRestClient.Instance.Client);

        public static Condition PostOne(Condition condition) => ClientHelper.PostOne("/api/conditions/", condition, client: BradeLiaFabRestClient.Instance.Client);

        /// <summary>
        /// Returns whatever ClientHelper.PutOne yields for the PUT; a condition whose Id is null
        /// goes out with condition_id 0.
        /// </summary>
        public static Condition DeleteOne(Condition condition) => Condition_Puttable.DeleteOne("/api/conditions/", condition, BradeLiaFabRestClient.Instance.Client);
    }
}
