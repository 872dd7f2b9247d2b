/*
 * Builds one CSV row for a mono hanger report. It writes the first header's fields, then each body
 * section through CSVExportUtils.FormValues, driven by that section's entry in
 * MonoHangerReportSerializingSettings, and joins everything with commas. Each lambda turns one
 * item into its columns.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using HangerWorksPro_Revit.Settings;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    public class MonoHangerReportDlg_ViewModel : HangerReportDlg_ViewModel
    {
        /// <summary>
        /// The value is null when BodyViewModel is not a mono body.
        /// </summary>
        public MonoHangerReportBody_ViewModel ReportBodyViewModel => BodyViewModel as MonoHangerReportBody_ViewModel;

        public override string ToCSV(IHangerReportSerializingSettings settings)
        {
            // Settings of any other type give an empty row.
            MonoHangerReportSerializingSettings? monoHangerReportSerializingSettings = settings as MonoHangerReportSerializingSettings;
            if (monoHangerReportSerializingSettings == null)
                return string.Empty;

            var header = HeaderViewModel.FirstHeader;
            // Only Name and Description pass through CsvField, and the numeric header fields are
            // written as they are.
            var headerString = string.Join(",", CsvField(header.Name), header.Quantity, header.Type, header.RodOverallSpan, CsvField(header.Description), header.Area);

            var body = ReportBodyViewModel;

            // A null rod still yields three columns: "" joined by commas gives ",,". This keeps
            // later columns aligned.
            string rodsString = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.Rods, body.BillOfMaterial_Rods, rod =>
            {
                return string.Join(",",
                    rod?.RodSize.ToString() ?? "",
                    rod?.TotalRodLength ?? "",
                    rod?.RodExtension ?? "");
            });

            string hangerString = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.Hangers, body.Hanger, hanger =>
            {
                return string.Join(",",
                    hanger?.HangerType.ToString() ?? "",
                    hanger?.HangerSize ?? "");
            });

            string billOfMaterialHardwareString = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.Hardwares, body.BillOfMaterial_Hardware, hardware => string.Join(",", hardware?.Quantity.ToString() ?? "", hardware?.Description ?? ""));

            string upperAttachmentString = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.UpperAttachments, body.BillOfMaterial_UpperAttachment, upperAttachment => string.Join(",", upperAttachment?.Quantity.ToString() ?? "", upperAttachment?.UpperAttachment ?? ""));

            string wireLockingDeviceSettings = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.WireLockingDevices, body.BillOfMaterial_WireLockingDevice, device => string.Join(",", device?.WireLockingDevice ?? ""));

            string wireComponentSettings = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.WireComponents, body.BillOfMaterial_WireComponent, device => string.Join(",", device?.WireComponent ?? ""));

            string constructionString = CSVExportUtils.FormValues(monoHangerReportSerializingSettings.Constructions, body.Construction, construct => string.Join(",", construct?.AssociatedElements.ToString() ?? ""));

            // The order here fixes the column order. Moving a section shifts every column after
            // it.
            return string.Join(",",
                headerString, rodsString, hangerString, billOfMaterialHardwareString, upperAttachmentString, wireLockingDeviceSettings, wireComponentSettings, constructionString);
        }
    }
}
