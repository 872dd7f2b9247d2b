/*
 * Defines the column label groups for multiple hanger report headers.
 * MultipleHangerReportSerializingSettings.GetHeader writes BaseHeaders once and repeats each other
 * group once per counted item, adding that item's number to every label.
 */
using System;

namespace DirectShapeManagement.Serializers.Settings
{
    internal static class MultipleHangerReportHeadersConstants
    {
        internal static readonly String[] BaseHeaders = new String[] { "Name", "Quantity", "Type", "Support Span", "Description", "Area" };
        /// <summary>
        /// Holds nine labels per channel. With two channels they appear as "Tier 1"…"Detached Rod
        /// 1", then "Tier 2"…"Detached Rod 2".
        /// </summary>
        internal static readonly String[] BodyChannelHeaders = new String[] { "Tier", "Name", "Description", "Length", "Offset", "Extension 1", "Extension 2", "Associated elements", "Detached Rod" };
        /// <summary>
        /// Holds six labels repeated per rod. "Length" also appears in the channel group, and only
        /// the group position and number tell them apart.
        /// </summary>
        internal static readonly String[] BodyRodsHeaders = new String[] { "Rod", "Size", "Upper attachment", "Length", "Extension", "Center rod span" };
        internal static readonly String[] BillOfMaterialRodsHeaders = new String[] { "Rod size", "Total rod size length" };
        internal static readonly String[] BillOfMaterialChannelsHeaders = new String[] { "Support name", "Support description", "Total support length" };
        internal static readonly String[] BillOfMaterialHardwaresHeaders = new String[] { "Quantity", "Description" };
        internal static readonly String[] BillOfMaterialUpperAttachmentsHeaders = new String[] { "Quantity", "Rod upper attachment" };
    }
}
