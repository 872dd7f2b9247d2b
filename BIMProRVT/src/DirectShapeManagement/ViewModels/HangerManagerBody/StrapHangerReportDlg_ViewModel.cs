/*
 * Turns the strap hanger report dialog's data into one CSV row. The header summary comes first,
 * then four repeated blocks. Each block is padded or cut to the slot count from the serializing
 * settings, so rows keep a fixed column count. Settings of another kind yield an empty string.
 */
using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Serializers.Settings.StrapHangerSettings;
using DirectShapeManagement.Utils;
using BradeLia.Maths.Units;
using ZalraVel.Excel;
using System.Linq;
using DirectShapeManagement.Models.Settings.Straps;

namespace DirectShapeManagement.ViewModels.HangerManagerBody
{
	public class StrapHangerReportDlg_ViewModel : HangerReportDlg_ViewModel
	{
		public HangerReportHeader_ViewModel HeaderViewModel
		{
			get => Get<HangerReportHeader_ViewModel>("HeaderViewModel");
			set => SetNotify(value);
		}

		public StrapHangerReportBody_ViewModel ReportBodyViewModel
		{
			get => Get<StrapHangerReportBody_ViewModel>("ReportBodyViewModel");
			set => SetNotify(value);
		}

		public override string ToCSV(IHangerReportSerializingSettings settings)
		{
			if (!(settings is StrapReportSerializingSettings strapSettings))
				return string.Empty;

			HangerReportHeader_ViewModel header = HeaderViewModel;
			ReportHeader firstHeader = header.FirstHeader;
			// Only Name and Description go through CsvField; the other four summary values are
			// written unchanged.
			string headersSummary = string.Join(",", CsvField(firstHeader.Name), firstHeader.Quantity,
				firstHeader.Type, firstHeader.RodOverallSpan, CsvField(firstHeader.Description), firstHeader.Area);

			StrapHangerReportBody_ViewModel reportBody = ReportBodyViewModel;

			// When there are fewer straps than slots, the lambda gets null and writes four empty
			// fields; straps beyond the slot count are left out. Example: 3 slots and 1 strap give
			// that strap's four fields followed by eight empty ones.
			string straps = CSVExportUtils.FormValues(strapSettings.Straps,
				reportBody.Straps, strap => string.Join(",",
					strap?.Type ?? string.Empty,
					strap?.Description ?? string.Empty,
					strap?.Size ?? string.Empty,
					strap?.AssociatedElements ?? string.Empty));

			string billOfMaterialStraps = CSVExportUtils.FormValues(strapSettings.BOMStraps,
				reportBody.BillOfMaterial_Straps, strap =>
					string.Join(",", strap?.Quantity.ToString() ?? string.Empty,
						strap?.Gauge ?? string.Empty,
						strap?.Length ?? string.Empty));

			string billOfMaterialUpperAttachments = CSVExportUtils.FormValues(strapSettings.BOMUpperAttachments,
				reportBody.BillOfMaterial_UpperAttachment, attachment => string.Join(",",
					attachment?.Quantity.ToString() ?? string.Empty,
					attachment?.UpperAttachment ?? string.Empty));

			string billOfMaterialBeamClamps = CSVExportUtils.FormValues(strapSettings.BOMBeamClamps,
				reportBody.BillOfMaterial_BeamClamps, clamp =>
					string.Join(",", clamp?.Quantity.ToString() ?? string.Empty,
						clamp?.Name ?? string.Empty,
						clamp?.Size ?? string.Empty));

			// A block with zero slots still adds one empty field between commas.
			return string.Join(",", headersSummary, straps, billOfMaterialStraps, billOfMaterialUpperAttachments,
				billOfMaterialBeamClamps);
		}
	}
}
