/*
 * Holds one tier of strut channel settings, serialized with Newtonsoft attributes and shown as
 * label and value tabs. StrutType is derived from Product and Size and is not stored. Equality
 * covers the channel's geometry and type fields and ignores descriptive ones such as tier and
 * description.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class Construction_ChannelsSettings : IPropertiesParsable
    {
        [JsonProperty]
        public int Tier { get; set; }
        [JsonProperty]
        public string Product { get; set; }
        [JsonProperty]
        public string Size { get; set; }
        [JsonIgnore]
        public string StrutType => Product + " " + Size;
        /// <summary>
        /// When serializing, a null depth is left out of the JSON rather than written as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string ChannelDepth { get; set; }
        [JsonProperty]
        public string Description { get; set; }
        [JsonProperty]
        public string Length { get; set; }
        [JsonProperty]
        public string Offset { get; set; }
        [JsonProperty]
        public string Extension1 { get; set; }
        [JsonProperty]
        public string Extension2 { get; set; }
        [JsonProperty]
        public string AssociatedElements { get; set; }
        [JsonProperty]
        public string DetachedRod { get; set; }
        public string StrutElevation { get; set; }

        /// <summary>
        /// Offset and ChannelDepth are not shown; the tab order here is the order the labels appear
        /// in.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem("Tier", Tier),
                new TabItem("Fabrication Strut Type", StrutType),
                new TabItem("Strut Description", Description),
                new TabItem("Length", Length),
                new TabItem("Extension1", Extension1),
                new TabItem("Extension2", Extension2),
                new TabItem("Associated Elements", AssociatedElements),
                new TabItem("Detached Rod", DetachedRod),
                new TabItem("Strut Elevation", StrutElevation),
            };
        }

        /// <summary>
        /// StrutType, and so Product, is compared along with the size, length, offset and both
        /// extensions. Tier, Description, AssociatedElements, DetachedRod, ChannelDepth and
        /// StrutElevation are ignored, so channels on different tiers can compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var setting = obj as Construction_ChannelsSettings;
            if (setting == null) { return false; }
            else
            {
                return string.Equals(StrutType, setting.StrutType)
                    && string.Equals(Size, setting.Size)
                    && string.Equals(Length, setting.Length)
                    && string.Equals(Offset, setting.Offset)
                    && string.Equals(Extension1, setting.Extension1)
                    && string.Equals(Extension2, setting.Extension2);
            }
        }

        /// <summary>
        /// Draws only on the fields Equals compares, so settings that Equals treats as equal get
        /// the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            return hash * 23 + StrutType?.GetHashCode() ?? 0
                ^ hash * 23 + Size?.GetHashCode() ?? 0
                ^ hash * 23 + Length?.GetHashCode() ?? 0
                ^ hash * 23 + Offset?.GetHashCode() ?? 0
                ^ hash * 23 + Extension1?.GetHashCode() ?? 0
                ^ hash * 23 + Extension2?.GetHashCode() ?? 0;
        }
    }
}
