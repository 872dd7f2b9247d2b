/*
 * Holds bill-of-material text for a channel entry and exposes it as four labelled TabItem pairs in
 * a fixed order. Equality and hashing look only at StrutType and TotalSupportLength.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_ChannelsSettings : IPropertiesParsable
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string StrutType { get; set; }

        public string TotalSupportLength { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            // Name is shown under "Channel Name" and TotalSupportLength under "Strut Length".
            return new List<TabItem>()
            {
                new TabItem("Channel Name", Name),
                new TabItem("Channel Description", Description),
                new TabItem("Strut Type", StrutType),
                new TabItem("Strut Length", TotalSupportLength)
            };
        }

        public override bool Equals(object obj)
        {
            // Name and Description take no part in equality.
            if(!(obj is BillOfMaterial_ChannelsSettings channelsSettings)) { return false; }

            return string.Equals(this.StrutType, channelsSettings.StrutType)
                && string.Equals(this.TotalSupportLength, channelsSettings.TotalSupportLength);
        }

        public override int GetHashCode()
        {
            // Each term is a nullable int. A null StrutType makes the first term null, so the hash
            // falls through to TotalSupportLength and then to 0. For example, a non-null StrutType
            // gives 437 plus its hash, whatever the length is.
            return (19 * 23 + this.StrutType?.GetHashCode())
                   ?? (19 * 23 + this.TotalSupportLength?.GetHashCode())
                   ?? 0;
        }
    }
}
