/*
 * Defines the fixed column label groups for mono hanger report headers. The groups are the base
 * report fields, several bill-of-material sections and the associated construction elements. Each
 * array is one group of labels.
 */
using System;

namespace DirectShapeManagement.Serializers.Settings
{
    internal static class MonoHangerReportHeadersConstants
    {
        /// <summary>
        /// Lists the six labels of ReportHeader's fields, using "Support Span" for RodOverallSpan.
        /// </summary>
        internal static readonly String[] BaseHeaders = new String[] { "Name", "Quantity", "Type", "Support Span", "Description", "Area" };

        internal static readonly String[] BillOfMaterialRodsHeaders = new String[] { "Rod Size", "Total Rod Length", "Rod Extension" };
        internal static readonly String[] BillOfMaterialHangerHeaders = new String[] { "Hanger Type", "Hanger Size" };
        /// <summary>
        /// "Quantity" also appears in BaseHeaders and in the upper attachment group, so a label by
        /// itself does not name a unique column.
        /// </summary>
        internal static readonly String[] BillOfMaterialHardwareHeaders = new String[] { "Quantity", "Hardware Description" };
        internal static readonly String[] BillOfMaterialUpperAttachmentHeaders = new String[] { "Quantity", "Upper Attachment" };
        internal static readonly String[] BillOfMaterialWireLockingDeviceHeaders = new String[] { "Wire Locking Device" };
        internal static readonly String[] BillOfMaterialWireComponentHeaders = new String[] { "Wire Component" };

        /// <summary>
        /// Marking these fields readonly fixes the array references only. Elements can still be
        /// reassigned, and every user shares the same arrays.
        /// </summary>
        internal static readonly String[] ConstructionHeaders = new String[] { "Associated Elements" };
    }
}
