/*
 * Works out the header row for multiple hanger reports. The constructor scans the given view
 * models and records, per report section, the largest item count any single report has. GetHeader
 * then uses those counts to repeat each section's numbered column group through FormHeaders, so
 * every report's rows fit under one shared header.
 */
using DirectShapeManagement.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static DirectShapeManagement.Serializers.Settings.HangerReportSerializingSettings;

namespace DirectShapeManagement.Serializers.Settings
{
    public class MultipleHangerReportSerializingSettings : IHangerReportSerializingSettings
    {
        public string Description
        {
            get
            {
                return "Multiple";
            }
        }
        
        /// <summary>
        /// Each count is a maximum over the reports, not a sum. The counts start at zero and stay
        /// settable after construction, and GetHeader uses whatever values they hold when it is
        /// called.
        /// </summary>
        public int Channels { get; set; }
        public int Rods { get; set; }
        public int BillOfMaterialRods { get; set; }
        public int BillOfMaterialChannels { get; set; }
        public int BillOfMaterialHardwares { get; set; }
        public int BillOfMaterialUpperAttachments { get; set; }

        public MultipleHangerReportSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
        {
            foreach (var hangerReport in reportViewModels)
            {
                // The loop stops at the first item that is not a
                // MultipleHangerReportDlg_ViewModel, so later items are not counted. Lists from
                // AddSettings hold only that type, so in that path the whole list is read.
                if (!(hangerReport is MultipleHangerReportDlg_ViewModel multipleHangerReport)) { break; }

                var reportBodyViewModel = multipleHangerReport.ReportBodyViewModel;

                // Example: reports with 2, 4 and 3 rods leave Rods at 4, so GetHeader emits rod
                // groups numbered 1 to 4.
                Rods = Math.Max(Rods, reportBodyViewModel.Rods.Count);
                Channels = Math.Max(Channels, reportBodyViewModel.Channels.Count);
                BillOfMaterialChannels = Math.Max(BillOfMaterialChannels, reportBodyViewModel.BillOfMaterial_Channels.Count);
                BillOfMaterialRods = Math.Max(BillOfMaterialRods, reportBodyViewModel.BillOfMaterial_Rods.Count);
                BillOfMaterialHardwares = Math.Max(BillOfMaterialHardwares, reportBodyViewModel.BillOfMaterial_Hardware.Count);
                BillOfMaterialUpperAttachments = Math.Max(BillOfMaterialUpperAttachments, reportBodyViewModel.BillOfMaterial_UpperAttachment.Count);
            }
        }

        public string GetHeader()
        {
            string baseHeaders = string.Join(",", MultipleHangerReportHeadersConstants.BaseHeaders);
            string bodyChannels = FormHeaders(Channels, MultipleHangerReportHeadersConstants.BodyChannelHeaders);
            string bodyRods = FormHeaders(Rods, MultipleHangerReportHeadersConstants.BodyRodsHeaders);
            string billOfMaterialRods = FormHeaders(BillOfMaterialRods, MultipleHangerReportHeadersConstants.BillOfMaterialRodsHeaders);
            string billOfMaterialChannels = FormHeaders(BillOfMaterialChannels, MultipleHangerReportHeadersConstants.BillOfMaterialChannelsHeaders);
            string billOfMaterialHardwares = FormHeaders(BillOfMaterialHardwares, MultipleHangerReportHeadersConstants.BillOfMaterialHardwaresHeaders);
            string billOfMaterialUpperAttachments = FormHeaders(BillOfMaterialUpperAttachments, MultipleHangerReportHeadersConstants.BillOfMaterialUpperAttachmentsHeaders);

            // Channels come before rods here, unlike the order of the properties. A section whose
            // count is zero adds an empty string that Join still separates with commas, so the row
            // then has an empty field in that place.
            return string.Join(",", new string[] { baseHeaders, bodyChannels, bodyRods, billOfMaterialRods, billOfMaterialChannels, billOfMaterialHardwares, billOfMaterialUpperAttachments });
        }
    }
}
