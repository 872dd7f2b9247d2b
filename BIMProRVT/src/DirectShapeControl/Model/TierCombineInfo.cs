using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Contains behavior related with the tiers combined.
    /// </summary>
    public class TierCombineInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is combined.
        /// </summary>
        /// <value><c>true</c> if this instance is combined; otherwise, <c>false</c>.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool IsCombined { get; set; }

        /// <summary>
        /// Gets or sets the combined tiers.
        /// </summary>
        /// <value>The combined tiers.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> CombinedTiers { get; set; } = new List<string>();

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>TierCombineInfo.</returns>
        internal TierCombineInfo Clone()
        {
            // ToList gives the clone its own list, so adding or removing tiers on one copy does
            // not affect the other.
            return new TierCombineInfo
            {
                IsCombined = IsCombined,
                CombinedTiers = CombinedTiers.ToList(),
            };
        }
    }
}
