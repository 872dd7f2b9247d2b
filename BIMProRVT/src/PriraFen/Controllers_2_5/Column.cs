/*
 * Describes a table column definition with Newtonsoft attributes that map each property to its
 * snake_case key. Two static helpers talk to the server through the shared BradeLiaFabRestClient
 * singleton client: GetMany reads the whole list of definitions and PostOne sends a single one.
 * Flag-like fields such as Editable, Groupable and IsCustom are nullable integers, so a missing
 * key stays null.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    
    public class Column
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "table_target")]
        public string TableTarget { get; set; }

        [JsonProperty(PropertyName = "display_name")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "normal_name")]
        public string NormalName { get; set; }

        [JsonProperty(PropertyName = "data_type")]
        public string DataType { get; set; }

        [JsonProperty(PropertyName = "visible_in_work_table")]
        public int? VisibleInWorkTable { get; set; }

        [JsonProperty(PropertyName = "table_effect_id")]
        public int? TableEffectId { get; set; }

        [JsonProperty(PropertyName = "color")]
        public string Color { get; set; }

        [JsonProperty(PropertyName = "usable_for_conditions")]
        public int? UsableForConditions { get; set; }

        [JsonProperty(PropertyName = "table_source")]
        public string TableSource { get; set; }

        [JsonProperty(PropertyName = "editable")]
        public int? Editable { get; set; }

        [JsonProperty(PropertyName = "groupable")]
        public int? Groupable { get; set; }

        [JsonProperty(PropertyName = "is_custom")]
        public int? IsCustom { get; set; }

        /// <summary>
        /// Issues a GET on /api/columns, passing null for the three arguments between the route and
        /// the client, and returns whatever list ClientHelper deserializes.
        /// </summary>
        public static List<Column> GetMany()
        {
            String route = "/api/columns";
            return ClientHelper.GetMany<Column>(
                route,
                null,
                null,
                null,
                BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Posts the given definition to the same /api/columns route through
        /// IPostableSet&lt;Column&gt; and returns the Column that call yields.
        /// </summary>
        public static Column PostOne(Column column)
        {
            return IPostableSet<Column>.PostOne("/api/columns", column, BradeLiaFabRestClient.Instance.Client);
        }
    }
}
