/*
 * Builds one CSV line for a hanger report from the header and the body lists. ToCSV accepts only
 * the MonoHangerReportSerializingSettings variant. For each list it forms one comma-joined section
 * with CSVExportUtils.FormValues, passing that settings object's matching entry, the body list and
 * a per-item formatter. It then joins the header and the seven sections in a fixed order.
 */
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Utils;
using System.Linq;

namespace DirectShapeManagement.ViewModels
{
    public class MonoHangerReportDlg_ViewModel : HangerReportDlg_ViewModel
    {
        /// <summary>
        /// The as cast yields null when the body view model is of another type.
        /// </summary>
        public MonoHangerReportBody_ViewModel ReportBodyViewModel => BodyViewModel as MonoHangerReportBody_ViewModel;

        public override string ToCSV(IHangerReportSerializingSettings settings)
        {
            // Any other settings type produces an empty string instead of an exception.
            if (settings is not MonoHangerReportSerializingSettings monoSettings) return string.Empty;

            var reportHeader = HeaderViewModel.FirstHeader;
            // Only FirstHeader is written, with its fields in the order Name, Quantity, Type,
            // RodOverallSpan, Description, Area.
            var reportHeaderStringResult = string.Join(",", reportHeader.Name,
                                                            reportHeader.Quantity,
                                                            reportHeader.Type,
                                                            reportHeader.RodOverallSpan,
                                                            reportHeader.Description,
                                                            reportHeader.Area);

            // ReportBodyViewModel is dereferenced below without a null check, so the body must be
            // a MonoHangerReportBody_ViewModel when this runs.
            var reportBody = ReportBodyViewModel;
            // A rod's fields come out in the order size, total length, extension. A null rod still
            // produces its field separators with empty values: string.Join of three empty strings
            // gives ",,".
            var reportRodsStringResult = CSVExportUtils.FormValues(monoSettings.Rods, reportBody.BillOfMaterial_Rods, rod => string.Join(",", rod?.RodSize.ToString() ?? "",
                                                                                                                                              rod?.TotalRodLength ?? "",
                                                                                                                                              rod?.RodExtension ?? ""));

            var reportHangerStringResult = CSVExportUtils.FormValues(monoSettings.Hangers, reportBody.Hanger, hanger => string.Join(",", hanger?.HangerType.ToString() ?? "",
                                                                                                                                          hanger?.HangerSize ?? ""));

            // Example: a hardware item with Quantity 2 and Description "Nut" formats as "2,Nut",
            // while a null item gives ",".
            var reportHardwareStringResult = CSVExportUtils.FormValues(monoSettings.Hardwares, reportBody.BillOfMaterial_Hardware, hardware => string.Join(",", hardware?.Quantity.ToString() ?? "",
                                                                                                                                                               hardware?.Description ?? ""));

            var reportUpperAttachmentsStringResult = CSVExportUtils.FormValues(monoSettings.UpperAttachments, reportBody.BillOfMaterial_UpperAttachment, upperAttachment => string.Join(",", upperAttachment?.Quantity.ToString() ?? "",
                                                                                                                                                                                           upperAttachment?.UpperAttachment ?? ""));

            // Single-field formatters write the bare value, and a null device becomes an empty
            // string.
            var reportWireLockingDevicesStringResult = CSVExportUtils.FormValues(monoSettings.WireLockingDevices, reportBody.BillOfMaterial_WireLockingDevice, device => string.Join(",", device?.WireLockingDevice ?? ""));

            var reportWireComponentsStringResult = CSVExportUtils.FormValues(monoSettings.WireComponents, reportBody.BillOfMaterial_WireComponent, device => string.Join(",", device?.WireComponent ?? ""));

            var reportConstructionStringResult = CSVExportUtils.FormValues(monoSettings.Constructions, reportBody.Construction, construct => string.Join(",", construct?.AssociatedElements.ToString() ?? ""));

            // This section order sets the column order of the line, so reordering it shifts every
            // column after the header.
            return string.Join(",", reportHeaderStringResult,
                                    reportRodsStringResult,
                                    reportHangerStringResult,
                                    reportHardwareStringResult,
                                    reportUpperAttachmentsStringResult,
                                    reportWireLockingDevicesStringResult,
                                    reportWireComponentsStringResult,
                                    reportConstructionStringResult);
        }
    }
}
