/*
 * Scans strap hanger report view models for the largest number of straps and of each
 * bill-of-material group. It then builds one comma-separated header line from the base headers
 * followed by one group sized to each maximum. The constructor must run first, because GetHeader
 * reads the four counts it sets.
 */
using DirectShapeManagement.ViewModels;
using DirectShapeManagement.ViewModels.HangerManagerBody;
using System;
using System.Collections.Generic;
using static DirectShapeManagement.Serializers.Settings.HangerReportSerializingSettings;

namespace DirectShapeManagement.Serializers.Settings.StrapHangerSettings
{
    public class StrapReportSerializingSettings : IHangerReportSerializingSettings
    {
        public string Description => "Strap";
        public int Straps { get; set; }
        public int BOMStraps { get; set; }
        public int BOMUpperAttachments { get; set; }
        public int BOMBeamClamps { get; set; }

        public StrapReportSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            foreach (IHangerReportDlg_ViewModel viewModel in reportViewModels)
            {
                // The first view model that is not a strap report ends the scan, so later models
                // are never counted. An empty list leaves all four counts at 0.
                if (!(viewModel is StrapHangerReportDlg_ViewModel castedViewModel)) return;
                StrapHangerReportBody_ViewModel reportBodyViewModel = castedViewModel.ReportBodyViewModel;
                // For example, reports with 3 and 5 straps leave Straps at 5.
                Straps = Math.Max(Straps, reportBodyViewModel.Straps.Count);
                BOMStraps = Math.Max(BOMStraps, reportBodyViewModel.BillOfMaterial_Straps.Count);
                BOMUpperAttachments = Math.Max(BOMUpperAttachments, reportBodyViewModel.BillOfMaterial_UpperAttachment.Count);
                BOMBeamClamps = Math.Max(BOMBeamClamps, reportBodyViewModel.BillOfMaterial_BeamClamps.Count);
            }
        }

        public string GetHeader()
        {
            string headersPart1 = String.Join(",", StrapReportHeadersConstants.BaseHeaders);
            string headersPart2 = FormHeaders(Straps, StrapReportHeadersConstants.StrapsHeaders);
            string headersPart3 = FormHeaders(BOMStraps, StrapReportHeadersConstants.BillOfMaterialStrapHeaders);
            string headersPart4 = FormHeaders(BOMUpperAttachments, StrapReportHeadersConstants.BillOfMaterialUpperAttachmentHeaders);
            string headersPart5 = FormHeaders(BOMBeamClamps, StrapReportHeadersConstants.BillOfMatrialBeamClampHeaders);

            // The parts are joined in this order: base, straps, strap BOM, upper-attachment BOM,
            // then beam-clamp BOM.
            var resultingRow = String.Join(",", new[] { headersPart1,
                headersPart2, headersPart3,
            headersPart4 , headersPart5});

            return resultingRow;
        }
    }
}
