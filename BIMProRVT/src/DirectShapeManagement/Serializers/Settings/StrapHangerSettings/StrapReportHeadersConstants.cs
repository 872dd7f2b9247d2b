/*
 * Holds the fixed column captions for the strap hanger report: one array for the summary row and
 * one for each repeated block, each caption naming a field that a block writes per item.
 */
namespace DirectShapeManagement.Serializers.Settings.StrapHangerSettings
{
	internal class StrapReportHeadersConstants
	{
		internal static readonly string[] BaseHeaders = {
			"Name", "Quantity", "Type", "Support Span", "Description", "Area"
		};

		/// <summary>
		/// Four captions, matching the four fields each strap writes in the report row.
		/// </summary>
		internal static readonly string[] StrapsHeaders =
		{
			"Strap Type", "Description", "Hanger Size", "Associated Elements"
		};

		internal static readonly string[] BillOfMaterialStrapHeaders =
		{
			"Quantity", "Strap Gauge", "Strap Length"
		};

		internal static readonly string[] BillOfMaterialUpperAttachmentHeaders =
		{
			"Quantity", "Upper Attachment"
		};

		/// <summary>
		/// Three names, one for each field the beam clamp values write per item.
		/// </summary>
		internal static readonly string[] BillOfMatrialBeamClampHeaders =
		{
			"Quantity", "Clamp Name", "Clamp Size"
		};
	}
}
