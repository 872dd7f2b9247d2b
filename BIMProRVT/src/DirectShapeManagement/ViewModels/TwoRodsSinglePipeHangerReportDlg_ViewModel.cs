/*
 * Builds one comma-separated row for a two-rod single-pipe hanger report from the header and body
 * view models held in its properties. ToCSV first reads the header's first entry, then hands each
 * body section to CSVExportUtils.FormValues with the matching settings entry and a formatter for
 * one item. Sections are appended in a fixed sequence, so changing that sequence changes the
 * column layout of the output.
 */
using System;
using System.Linq;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;

namespace DirectShapeManagement.ViewModels
{
    public class TwoRodsSinglePipeHangerReportDlg_ViewModel : HangerReportDlg_ViewModel
    {
        /// <summary>
        /// ToCSV reads FirstHeader from this property without a null check, so it must be set
        /// before export.
        /// </summary>
        public HangerReportHeader_ViewModel HeaderViewModel
        {
            get => Get<HangerReportHeader_ViewModel>();
            set => SetNotify(value);
        }

        /// <summary>
        /// Supplies every section after the header; ToCSV also dereferences it directly.
        /// </summary>
        public TwoRodsSinglePipeHangerReportBody_ViewModel ReportBodyViewModel
        {
            get => Get<TwoRodsSinglePipeHangerReportBody_ViewModel>();
            set => SetNotify(value);
        }

        public HangerReportFrame_ViewModel FrameViewModel
        {
            get => Get<HangerReportFrame_ViewModel>();
            set => SetNotify(value);
        }

        public override string ToCSV(IHangerReportSerializingSettings settings)
        {
            // Any other settings type yields an empty string rather than an exception.
            var settingsClone = settings as TRSPReportSerializingSettings;
            if (settingsClone == null) return string.Empty;
            
            // Only Name and Description go through CsvField; Quantity, Type, RodOverallSpan and
            // Area are joined as their default string form.
            var headerModel = this.HeaderViewModel.FirstHeader;
            // Six header fields, in this order, open the row.
            var headerValues = string.Join(",", CsvField(headerModel.Name), headerModel.Quantity, headerModel.Type, 
                headerModel.RodOverallSpan, CsvField(headerModel.Description), headerModel.Area);
            
            var reportBodyClone = this.ReportBodyViewModel;
            // A null item still produces its fields as empty strings. For example, a null rod
            // gives ",," (three empty fields), so the column count stays fixed.
            var rodValue = CSVExportUtils.FormValues(settingsClone.Rods, reportBodyClone.BillOfMaterial_Rods,
                rod => string.Join(",", rod?.RodSize.ToString() ?? "", rod?.TotalRodLength ?? "", rod?.RodExtension ?? ""));
            // Each hanger gives two fields, type then size, so a null hanger adds a single comma.
            var hangerValue = CSVExportUtils.FormValues(settingsClone.Hangers, reportBodyClone.Hanger, 
                hanger => string.Join(",", hanger?.HangerType.ToString() ?? "", hanger?.HangerSize ?? ""));
            var hardwareValue = CSVExportUtils.FormValues(settingsClone.Hardwares, reportBodyClone.BillOfMaterial_Hardware,
                hardware => string.Join(",", hardware?.Quantity.ToString() ?? "", hardware?.Description ?? ""));
            var upperAttachmentValue = CSVExportUtils.FormValues(settingsClone.UpperAttachments, reportBodyClone.BillOfMaterial_UpperAttachment,
                upperAttachment => string.Join(",", upperAttachment?.Quantity.ToString() ?? "", upperAttachment?.UpperAttachment ?? ""));
            // Construction items add only one field each, unlike the two- and three-field sections
            // above.
            var constructionValue = CSVExportUtils.FormValues(settingsClone.Constructions, reportBodyClone.Construction,
                construct => string.Join(",", construct?.AssociatedElements.ToString() ?? ""));
            
            // All sections are joined with commas into a single line, header first.
            return string.Join(",", headerValues, rodValue, hangerValue, hardwareValue, upperAttachmentValue, constructionValue);
        }
    }
}
