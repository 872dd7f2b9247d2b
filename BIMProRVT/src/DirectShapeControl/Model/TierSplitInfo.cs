using Newtonsoft.Json;

namespace DirectShapeControl.Model
{
    /// <summary>
    /// Contains information about the tier split.
    /// </summary>
    public class TierSplitInfo
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is split.
        /// </summary>
        /// <value><c>true</c> if this instance is split; otherwise, <c>false</c>.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool IsSplit { get; set; }

        /// <summary>
        /// Gets or sets the split tier.
        /// </summary>
        /// <value>The split tier.</value>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string SplitTier { get; set; } = string.Empty;

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A copy o the current object.</returns>
        internal TierSplitInfo Clone()
        {
            // Both members are immutable values, so a member-wise copy is independent of this
            // instance.
            return new TierSplitInfo
            {
                IsSplit = IsSplit,
                SplitTier = SplitTier,
            };
        }
    }
}
