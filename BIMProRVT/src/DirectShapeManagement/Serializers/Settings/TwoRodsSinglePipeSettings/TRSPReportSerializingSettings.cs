/*
 * Works out the header row for two-rod single-pipe hanger reports. TRSPReportHeadersConstants
 * holds one column-name array per report section. The settings constructor records, per section,
 * the largest item count among the given reports. GetHeader writes the unnumbered base columns,
 * then repeats each section's array that many times through FormHeaders.
 */
using System.Collections.Generic;
using System;
using DirectShapeManagement.ViewModels;
using static DirectShapeManagement.Serializers.Settings.HangerReportSerializingSettings;

namespace DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings
{

    /// <summary>
    /// Column names per report section; within each numbered group, the columns keep the order of
    /// their array.
    /// </summary>
    internal class TRSPReportHeadersConstants
    {
        internal static readonly string[] BaseHeaders = new string[] { "Name", "Quantity", "Type", "Support Span", "Description", "Area" };

        internal static readonly string[] BillOfMaterialRodsHeaders = new string[] { "Rod Size", "Total Rod Length", "Rod Extension" };
        internal static readonly string[] BillOfMaterialHangerHeaders = new string[] { "Hanger Type", "Hanger Size" };
        internal static readonly string[] BillOfMaterialHardwareHeaders = new string[] { "Quantity", "Hardware Description" };
        internal static readonly string[] BillOfMaterialUpperAttachmentHeaders = new string[] { "Quantity", "Upper Attachment" };

        internal static readonly string[] ConstructionHeaders = new string[] { "Associated Elements" };
    }

    public class TRSPReportSerializingSettings : IHangerReportSerializingSettings
    {
        public string Description
        {
            get
            {
                return "Two Rod Single Pipe";
            }
        }
        public int Channels { get; set; }

        /// <summary>
        /// Filled from the bill of material rod list, and sets how many rod groups GetHeader emits.
        /// </summary>
        public int Rods { get; set; }

        public int Hangers { get; set; }

        public int Hardwares { get; set; }

        public int UpperAttachments { get; set; }

        /// <summary>
        /// Sets how many Associated Elements columns close the header.
        /// </summary>
        public int Constructions { get; set; }


        public TRSPReportSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            foreach (var hangerReport in reportViewModels)
            {
                // The first item of another type ends the loop and leaves the later items
                // uncounted. AddSettings passes only matching items, so in that path every item is
                // read.
                if (!(hangerReport is TwoRodsSinglePipeHangerReportDlg_ViewModel TwoRodsSinglePipeHangerReport)) { break; }

                var reportBodyViewModel = TwoRodsSinglePipeHangerReport.ReportBodyViewModel;

                // Each count keeps the largest value seen so far. For example, Hanger lists of 1
                // and 2 items give Hangers = 2 and the columns "Hanger Type 1,Hanger Size 1,Hanger
                // Type 2,Hanger Size 2".
                Rods = Math.Max(Rods, reportBodyViewModel.BillOfMaterial_Rods.Count);
                Hangers = Math.Max(Hangers, reportBodyViewModel.Hanger.Count);
                Hardwares = Math.Max(Hardwares, reportBodyViewModel.BillOfMaterial_Hardware.Count);
                UpperAttachments = Math.Max(UpperAttachments, reportBodyViewModel.BillOfMaterial_UpperAttachment.Count);
                Constructions = Math.Max(Constructions, reportBodyViewModel.Construction.Count);
            }
        }

        public string GetHeader()
        {
            string baseHeaders = string.Join(",", TRSPReportHeadersConstants.BaseHeaders);

            string billOfMaterialRods = FormHeaders(Rods, TRSPReportHeadersConstants.BillOfMaterialRodsHeaders);
            string billOfMaterialHangers = FormHeaders(Hangers, TRSPReportHeadersConstants.BillOfMaterialHangerHeaders);
            string billOfMaterialHardwares = FormHeaders(Hardwares, TRSPReportHeadersConstants.BillOfMaterialHardwareHeaders);
            string billOfMaterialUpperAttachments = FormHeaders(UpperAttachments, TRSPReportHeadersConstants.BillOfMaterialUpperAttachmentHeaders);

            string bodyConstructions = FormHeaders(Constructions, TRSPReportHeadersConstants.ConstructionHeaders);

            // The order is base, rods, hangers, hardware, upper attachments, then constructions.
            // With Rods = 1 and every other count zero, the result is the six base names, then
            // "Rod Size 1,Total Rod Length 1,Rod Extension 1", then four commas with nothing
            // between or after them.
            return string.Join(",", new string[] { baseHeaders, billOfMaterialRods, billOfMaterialHangers, billOfMaterialHardwares, billOfMaterialUpperAttachments, bodyConstructions });
        }
    }
}
