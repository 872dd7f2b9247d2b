using IxviDex.Abstractions;
using IxviDex.Helpers;
using Newtonsoft.Json;
using System;

namespace IxviDex.Entities
{
    /// <summary>
    /// One conduit bend in snake_case JSON. Properties marked JsonIgnore stay local and are not
    /// sent.
    /// </summary>
    [Serializable]
    public class ConduitDataMessage : PipeDataMessage
    {
        // Basic information - can be populated while posting data
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "pre_spooling_data_id")]
        public int? PreSpoolingId { get; set; }

        /// <summary>
        /// Left unset here. It is expected to match the element id of the related hanger or
        /// conduit.
        /// </summary>
        [JsonProperty(PropertyName = "revit_item_id")]
        public int? RevitItemId { get; set; }//Same as the fab hanger and conduit Id so not initialized here

        [JsonProperty("type_id")]
        public int? TypeId { get; set; } //mandatory | this is the id of the fab feature type - can be found from feature type table

        //Entity Specific Data
        [JsonProperty("bend_angle_1")]
        public double? BendAngle_1 { get; set; }

        /// <summary>
        /// Getter-only and fixed at 0.0. It is always sent as 0 and never read back.
        /// </summary>
        [JsonProperty("bend_angle_2")]
        public double? BendAngle_2 { get => 0.0; }

        [JsonProperty("bend_deduct")]
        public double? BendDeduct { get; set; }

        [JsonProperty("bend_dim_a")]
        public double? BendDimA { get; set; }

        [JsonProperty("bend_dim_b")]
        public double? BendDimB { get; set; }

        [JsonProperty("bend_dim_c")]
        public double? BendDimC { get; set; }

        [JsonProperty("bend_dim_d")]
        public double? BendDimD { get; set; }

        [JsonProperty("bend_dim_e")]
        public double? BendDimE { get; set; }

        /// <summary>
        /// Always sent as 0.0. This property has no setter.
        /// </summary>
        [JsonProperty("bend_dim_f")]
        public double? BendDimF { get => 0.0; }

        /// <summary>
        /// Always sent as 0.0. This property has no setter.
        /// </summary>
        [JsonProperty("bend_dim_g")]
        public double? BendDimG { get => 0.0; }

        [JsonProperty("bend_mark_1")]
        public double? BendMark1 { get; set; }

        [JsonProperty("bend_mark_2")]
        public double? BendMark2 { get; set; }

        [JsonProperty("bend_mark_3")]
        public double? BendMark3 { get; set; }

        [JsonProperty("bend_mark_4")]
        public double? BendMark4 { get; set; }

        [JsonProperty("bend_bender_type")]
        public string BendBenderType { get; set; }


        // ----- Not included in json
        [JsonIgnore]
        public string GloballyUniqueId { get; set; }

        [JsonIgnore]
        public string DrawingName { get; set; }
    }
}
