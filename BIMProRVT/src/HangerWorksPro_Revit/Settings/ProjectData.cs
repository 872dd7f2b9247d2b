/*
 * Holds strut-channel settings, keyed by a tier number, and rod settings as plain integer and
 * string properties. Each class can list its values as labelled items and compares by value. The
 * channel class marks its members for Newtonsoft JSON and derives its strut type from product and
 * size instead of storing it.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using Newtonsoft.Json;

namespace HangerWorksPro_Revit.Settings
{
    public class Construction_ChannelsSettings : IPropertiesParsable
    {
        [JsonProperty]
        public int Tier { get; set; }

        [JsonProperty]
        public string Product {get;set;}

        [JsonProperty]
        public string Size {get;set;}

        /// <summary>
        /// Built on each read as Product and Size joined by one space, so "P1" and "S2" give "P1
        /// S2". A null part becomes empty text, so this is never null. JsonIgnore keeps it out of
        /// the JSON, so only Product and Size are written and read back.
        /// </summary>
        [JsonIgnore]
        public string StrutType => $"{Product} {Size}";

        /// <summary>
        /// Left out of the JSON when null. It is also absent from GetValues and Equals, so two
        /// settings that differ only here compare equal.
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

        /// <summary>
        /// Carries no JsonProperty attribute and takes no part in Equals or GetHashCode, though
        /// GetValues reports it.
        /// </summary>
        public string StrutElevation { get; set; }

        /// <summary>
        /// Returns label and value pairs in a fixed order. The combined strut type stands where
        /// Product and Size would be, and Offset and ChannelDepth are not listed. Tier is passed as
        /// an int, the rest as strings.
        /// </summary>
        public IEnumerable<ZalraVel.Excel.TabItem> GetValues()
        {
            return new List<ZalraVel.Excel.TabItem>()
            {
                new ZalraVel.Excel.TabItem("Tier", Tier),
                new ZalraVel.Excel.TabItem("Fabrication Strut Type", StrutType),
                new ZalraVel.Excel.TabItem("Strut Description", Description),
                new ZalraVel.Excel.TabItem("Length", Length),
                new ZalraVel.Excel.TabItem("Extension1", Extension1),
                new ZalraVel.Excel.TabItem("Extension2", Extension2),
                new ZalraVel.Excel.TabItem("Associated Elements", AssociatedElements),
                new ZalraVel.Excel.TabItem("Detached Rod", DetachedRod),
                new ZalraVel.Excel.TabItem("Strut Elevation", StrutElevation)                
            };
        }


        /// <summary>
        /// A null argument or an object of another type gives false. The static string.Equals
        /// compares ordinally and treats two nulls as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            Construction_ChannelsSettings item = obj as Construction_ChannelsSettings;

            if (item == null)
            {
                return false;
            }

            // Product and Size are checked only through StrutType, so what matters is their joined
            // text. StrutElevation and ChannelDepth are not compared.
            return Tier.Equals(item.Tier)
                && string.Equals(StrutType, item.StrutType)
                && string.Equals(Description, item.Description)
                && string.Equals(Length, item.Length)
                && string.Equals(Offset, item.Offset)
                && string.Equals(Extension1, item.Extension1)
                && string.Equals(Extension2, item.Extension2)
                && string.Equals(AssociatedElements, item.AssociatedElements)
                && string.Equals(DetachedRod, item.DetachedRod);
        }

        public override int GetHashCode()
        {
            int hash = 19;

            return hash * 23 + Tier.GetHashCode() ^ hash * 23 + StrutType?.GetHashCode() ??
                0 ^ hash * 23 + Length?.GetHashCode() ??
                0 ^ hash * 23 + Offset?.GetHashCode() ??
                0 ^ hash * 23 + Extension1?.GetHashCode() ??
                0 ^ hash * 23 + Extension2?.GetHashCode() ??
                0 ^ hash * 23 + AssociatedElements?.GetHashCode() ??
                0 ^ hash * 23 + DetachedRod?.GetHashCode() ??
                0 ^ hash * 23 + Description?.GetHashCode() ??
                0;
        }
    }


    /// <summary>
    /// One rod's size, upper attachment, length, extension and span. Like the channel class, it is
    /// exposed as labelled items and compared by value.
    /// </summary>
    public class Construction_RodsSettings : IPropertiesParsable
    {
        public int Rod { get; set; }

        public string Size { get; set; }

        public string UpperAttachment { get; set; }

        public string UpperAttachmentDescription { get; set; }

        public string Length { get; set; }

        public string Extension { get; set; }

        public string CenterRodSpan { get; set; }

        /// <summary>
        /// Every property is reported here, unlike the channel list. The order differs from the
        /// declarations, with the two upper-attachment entries placed last.
        /// </summary>
        public IEnumerable<ZalraVel.Excel.TabItem> GetValues()
        {
            return new List<ZalraVel.Excel.TabItem>()
            {
                new ZalraVel.Excel.TabItem("Rod",  Rod),
                new ZalraVel.Excel.TabItem("Rod Size",  Size),
                new ZalraVel.Excel.TabItem("Rod Length",  Length),
                new ZalraVel.Excel.TabItem("Rod Extension",  Extension),
                new ZalraVel.Excel.TabItem("Center Rod Span",  CenterRodSpan),
                new ZalraVel.Excel.TabItem("Construction Upper Attachment",  UpperAttachment),
                new ZalraVel.Excel.TabItem("Construction Upper Attachment Description",  UpperAttachmentDescription)
            };
        }


        /// <summary>
        /// All seven properties must match for equality. Strings are compared ordinally and null
        /// matches null, so an unset Size equals another unset Size.
        /// </summary>
        public override bool Equals(object obj)
        {
            Construction_RodsSettings item = obj as Construction_RodsSettings;

            if (item == null)
            {
                return false;
            }

            return Rod.Equals(item.Rod)
                && string.Equals(Size, item.Size)
                && string.Equals(UpperAttachment, item.UpperAttachment)
                && string.Equals(UpperAttachmentDescription, item.UpperAttachmentDescription)
                && string.Equals(Length, item.Length)
                && string.Equals(Extension, item.Extension)
                && string.Equals(CenterRodSpan, item.CenterRodSpan);
        }

        public override int GetHashCode()
        {
            int hash = 19;

            return hash * 23 + Rod.GetHashCode() ^ hash * 23 + Size?.GetHashCode() ??
                0 ^ hash * 23 + UpperAttachment?.GetHashCode() ??
                0 ^ hash * 23 + UpperAttachmentDescription?.GetHashCode() ??
                0 ^ hash * 23 + Length?.GetHashCode() ??
                0 ^ hash * 23 + Extension?.GetHashCode() ??
                0 ^ hash * 23 + CenterRodSpan?.GetHashCode() ??
                0;
        }
    }
}
