/*
 * Sizes and writes the comma-separated header line for a batch of two-rod single-pipe hanger
 * reports. The constructor records, for each repeating section, the largest count across all
 * report bodies. GetHeader emits the base labels once, then repeats each section's labels that
 * many times with numbered suffixes, so every report in the batch fits the columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeManagement.ViewModels;

namespace DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings
{
    public class TRSPReportSerializingSettings : IHangerReportSerializingSettings
    {
        public string Description => "Two Rod Single Pipe";

        public Int32 Channels { get; set; }
        public Int32 Rods { get; set; }
        public Int32 Hangers { get; set; }
        public Int32 Hardwares { get; set; }
        public Int32 UpperAttachments { get; set; }
        public Int32 Constructions { get; set; }


        public TRSPReportSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            // The counts start at 0 and keep the maximum. Rods counts bill-of-material rods, and
            // Constructions counts the body's Construction entries.
            foreach (var vm in reportViewModels)
            {
                // The loop stops at the first view model that is not a two-rod single-pipe report.
                // Earlier reports are still counted.
                if (!(vm is TwoRodsSinglePipeHangerReportDlg_ViewModel viewModel))
                    return;

                var bodyVM = viewModel.ReportBodyViewModel;

                Rods = Math.Max(Rods, bodyVM.BillOfMaterial_Rods.Count);
                Hangers = Math.Max(Hangers, bodyVM.Hanger.Count);
                Hardwares = Math.Max(Hardwares, bodyVM.BillOfMaterial_Hardware.Count);
                UpperAttachments = Math.Max(UpperAttachments, bodyVM.BillOfMaterial_UpperAttachment.Count);

                Constructions = Math.Max(Constructions, bodyVM.Construction.Count);
            }
        }

        /// <summary>
        /// Sections appear in this order: base, rods, hangers, hardware, upper attachments,
        /// constructions. A section with a count of 0 leaves an empty label between commas.
        /// </summary>
        public string GetHeader()
        {
            var baseHeaders = string.Join(",", TRSPReportHeadersConstants.BaseHeaders);

            var billOfMaterialRods = FormHeaders(Rods, TRSPReportHeadersConstants.BillOfMaterialRodsHeaders);
            var billOfMaterialHanger = FormHeaders(Hangers, TRSPReportHeadersConstants.BillOfMaterialHangerHeaders);
            var billOfMaterialHardwares = FormHeaders(Hardwares, TRSPReportHeadersConstants.BillOfMaterialHardwareHeaders);
            var billOfMaterialUpperAttachments = FormHeaders(UpperAttachments, TRSPReportHeadersConstants.BillOfMaterialUpperAttachmentHeaders);
            var constructions = FormHeaders(Constructions, TRSPReportHeadersConstants.ConstructionHeaders);

            var headers = string.Join(",",
                                                        baseHeaders,
                                                        billOfMaterialRods, billOfMaterialHanger, billOfMaterialHardwares, billOfMaterialUpperAttachments,
                                                        constructions);
            return headers;
        }

        /// <summary>
        /// For each i from 1 to the count, every label gets " i". Hangers 2 gives "Hanger Type
        /// 1,Hanger Size 1,Hanger Type 2,Hanger Size 2". A count of 0 or less returns "".
        /// </summary>
        private string FormHeaders(Int32 estimatedHeadersNum, params String[] headers)
        {
            var headersStr = "";

            for (int i = 1; i <= estimatedHeadersNum; i++)
            {
                var concreteHeaders = string.Join($" {i},", headers) + $" {i}";

                headersStr = string.IsNullOrEmpty(headersStr) ? concreteHeaders : string.Join(",", headersStr, concreteHeaders);
            }

            return headersStr;
        }
    }
}
