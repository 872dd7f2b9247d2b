/*
 * Builds one CSV row for a multiple-hanger report. The first header's fields come first, then
 * channel, rod and bill-of-material sections. Each section is formatted by
 * CSVExportUtils.FormValues using its entry in MultipleHangerReportSerializingSettings, and the
 * parts are joined with commas.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using HangerWorksPro_Revit.Settings;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    public class MultipleHangerReportDlg_ViewModel : HangerReportDlg_ViewModel
    {
        /// <summary>
        /// The value is null when BodyViewModel is not a multiple-hanger body.
        /// </summary>
        public MultipleHangerReportBody_ViewModel ReportBodyViewModel => BodyViewModel as MultipleHangerReportBody_ViewModel;

        public override string ToCSV(IHangerReportSerializingSettings settings)
        {
            // Any other settings type gives an empty row.
            MultipleHangerReportSerializingSettings? multipleHangerReportSerializingSettings = settings as MultipleHangerReportSerializingSettings;
            if (multipleHangerReportSerializingSettings == null)
                return string.Empty;

            var header = HeaderViewModel.FirstHeader;
            // The name and description are quoted, so a comma inside them does not shift the
            // later columns.
            var headerString = string.Join(",", CsvField(header.Name), header.Quantity, header.Type, header.RodOverallSpan, CsvField(header.Description), header.Area);

            var body = ReportBodyViewModel;

            // Each channel maps to nine columns. A null channel gives nine empty fields, which is
            // eight commas, so the column count stays fixed.
            string channelsString = CSVExportUtils.FormValues(multipleHangerReportSerializingSettings.Channels, body.Channels, channel =>
            {
                return string.Join(",",
                    channel?.Tier.ToString() ?? "",
                    channel?.StrutType ?? "",
                    channel?.Description ?? "",
                    channel?.Length ?? "",
                    channel?.Offset ?? "",
                    channel?.Extension1 ?? "",
                    channel?.Extension2 ?? "",
                    channel?.AssociatedElements ?? "",
                    channel?.DetachedRod ?? "");
            });
            // UpperAttachment has no ?? "", but string.Join writes a null element as an empty
            // string. A null rod therefore still produces six columns, ",,,,,".
            string rodsString = CSVExportUtils.FormValues(multipleHangerReportSerializingSettings.Rods, body.Rods, rod =>
            {
                return string.Join(",",
                    rod?.Rod.ToString() ?? "",
                    rod?.Size ?? "",
                    rod?.UpperAttachment,
                    rod?.Length ?? "",
                    rod?.Extension ?? "",
                    rod?.CenterRodSpan ?? ""
                    );
            });

            // The bill-of-material rod section has two columns per item: size and total length.
            string billOfMaterialRods = CSVExportUtils.FormValues(multipleHangerReportSerializingSettings.BillOfMaterialRods, body.BillOfMaterial_Rods, rod =>
            {
                return string.Join(",",
                    rod?.RodSize ?? "",
                    rod?.TotalRodLength ?? ""
                    );
            });

            // The bill-of-material channel section has three columns per item: name, description
            // and total support length.
            string billOfMaterialChannels = CSVExportUtils.FormValues(multipleHangerReportSerializingSettings.BillOfMaterialChannels, body.BillOfMaterial_Channels, channel =>
            {
                return string.Join(",",
                    channel?.Name ?? "",
                    channel?.Description ?? "",
                    channel?.TotalSupportLength ?? "");
            });

            var hardware = body.BillOfMaterial_Hardware;
            string billOfMaterialHardwareString = CSVExportUtils.FormValues(multipleHangerReportSerializingSettings.BillOfMaterialHardwares, hardware, hardware => string.Join(",", hardware?.Quantity.ToString() ?? "", hardware?.Description ?? ""));

            var upperAttachment = body.BillOfMaterial_UpperAttachment;
            string upperAttachmentString = CSVExportUtils.FormValues(multipleHangerReportSerializingSettings.BillOfMaterialUpperAttachments, upperAttachment, upperAttachment => string.Join(",", upperAttachment?.Quantity.ToString() ?? "", upperAttachment?.UpperAttachment ?? ""));

            // The order here fixes the column order. Moving a section shifts every column after
            // it.
            return string.Join(",",
                headerString, channelsString, rodsString, billOfMaterialRods, billOfMaterialChannels, billOfMaterialHardwareString, upperAttachmentString);
        }
    }
}
