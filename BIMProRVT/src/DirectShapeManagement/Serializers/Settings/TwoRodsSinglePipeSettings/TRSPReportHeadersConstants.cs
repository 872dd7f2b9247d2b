/*
 * Defines the column label groups for two-rod single-pipe report headers.
 * TRSPReportSerializingSettings.GetHeader writes BaseHeaders once and repeats each other group
 * with item numbers. The labels match the mono hanger set, minus the wire groups.
 */
using System;

namespace DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings
{
    internal class TRSPReportHeadersConstants
    {
        internal static readonly String[] BaseHeaders = new String[] { "Name", "Quantity", "Type", "Support Span", "Description", "Area" };

        internal static readonly String[] BillOfMaterialRodsHeaders = new String[] { "Rod Size", "Total Rod Length", "Rod Extension" };
        internal static readonly String[] BillOfMaterialHangerHeaders = new String[] { "Hanger Type", "Hanger Size" };
        internal static readonly String[] BillOfMaterialHardwareHeaders = new String[] { "Quantity", "Hardware Description" };
        internal static readonly String[] BillOfMaterialUpperAttachmentHeaders = new String[] { "Quantity", "Upper Attachment" };

        /// <summary>
        /// Holds one label, repeated as "Associated Elements 1", "Associated Elements 2" and so on,
        /// once per counted construction.
        /// </summary>
        internal static readonly String[] ConstructionHeaders = new String[] { "Associated Elements" };
    }
}
