/*
 * Sizes and writes the comma-separated header line for a batch of multiple hanger reports. The
 * constructor scans every report body and keeps, for each repeating section, the largest item
 * count found. GetHeader then writes the base labels once, followed by each section's labels
 * repeated that many times with numbers. This way the header has enough columns for the largest
 * report in the batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeManagement.ViewModels;

namespace DirectShapeManagement.Serializers.Settings
{
    public class MultipleHangerReportSerializingSettings : IHangerReportSerializingSettings
    {
        public string Description => "Multiple";

        public Int32 Channels { get; set; }
        public Int32 Rods { get; set; }
        public Int32 BillOfMaterialRods { get; set; }
        public Int32 BillOfMaterialChannels { get; set; }
        public Int32 BillOfMaterialHardwares { get; set; }
        public Int32 BillOfMaterialUpperAttachments { get; set; }


        public MultipleHangerReportSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            // Every count starts at 0 and keeps the maximum seen. If one report has 2 rods and
            // another has 3, Rods becomes 3.
            foreach (var vm in reportViewModels)
            {
                // The loop stops at the first view model that is not a multiple hanger report, so
                // counts come only from the reports before it. HangerReportSerializingSettings
                // passes only this type.
                if (!(vm is MultipleHangerReportDlg_ViewModel viewModel))
                    return;

                var bodyVM = viewModel.ReportBodyViewModel;

                Rods = Math.Max(Rods, bodyVM.Rods.Count);
                Channels = Math.Max(Channels, bodyVM.Channels.Count);
                
                BillOfMaterialChannels = Math.Max(BillOfMaterialChannels, bodyVM.BillOfMaterial_Channels.Count);
                BillOfMaterialRods = Math.Max(BillOfMaterialRods, bodyVM.BillOfMaterial_Rods.Count);
                BillOfMaterialHardwares = Math.Max(BillOfMaterialHardwares, bodyVM.BillOfMaterial_Hardware.Count);
                BillOfMaterialUpperAttachments = Math.Max(BillOfMaterialUpperAttachments, bodyVM.BillOfMaterial_UpperAttachment.Count);
            }
        }

        /// <summary>
        /// Sections appear in this order: base, channels, rods, then bill-of-material rods,
        /// channels, hardware and upper attachments.
        /// </summary>
        public string GetHeader()
        {
            var baseHeaders = string.Join(",", MultipleHangerReportHeadersConstants.BaseHeaders);

            var channelHeaders = FormHeaders(Channels, MultipleHangerReportHeadersConstants.BodyChannelHeaders);
            var rodHeaders = FormHeaders(Rods, MultipleHangerReportHeadersConstants.BodyRodsHeaders);
            
            var billOfMaterialRods = FormHeaders(BillOfMaterialRods, MultipleHangerReportHeadersConstants.BillOfMaterialRodsHeaders);
            var billOfMaterialChannels = FormHeaders(BillOfMaterialChannels, MultipleHangerReportHeadersConstants.BillOfMaterialChannelsHeaders);
            var billOfMaterialHardwares = FormHeaders(BillOfMaterialHardwares, MultipleHangerReportHeadersConstants.BillOfMaterialHardwaresHeaders);
            var billOfMaterialUpperAttachments = FormHeaders(BillOfMaterialUpperAttachments, MultipleHangerReportHeadersConstants.BillOfMaterialUpperAttachmentsHeaders);

            // A section with a count of 0 gives an empty string, but string.Join still adds its
            // separator. That leaves an empty label between two commas.
            var headers = string.Join(",",
                                                    baseHeaders,
                                                    channelHeaders, rodHeaders,
                                                    billOfMaterialRods, billOfMaterialChannels, billOfMaterialHardwares, billOfMaterialUpperAttachments);
            return headers;
        }

        /// <summary>
        /// For each i from 1 to the count, every label gets " i". For example, count 2 with {"Rod
        /// size","Total rod size length"} gives "Rod size 1,Total rod size length 1,Rod size
        /// 2,Total rod size length 2". A count of 0 or less gives "".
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
