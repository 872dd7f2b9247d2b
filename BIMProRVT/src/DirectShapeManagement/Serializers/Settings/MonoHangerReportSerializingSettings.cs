/*
 * Sizes the CSV header for single-rod hanger reports. The constructor records, for each section,
 * the largest item count found in the given reports. GetHeader then passes each count, with that
 * section's header names, to FormHeaders and joins the results after the base headers. The counts
 * are public settable properties, so changing one after construction changes the header. Each row
 * has to fill its sections to these same counts, in the same order, for its values to line up with
 * the header.
 */
using DirectShapeManagement.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using static DirectShapeManagement.Serializers.Settings.HangerReportSerializingSettings;

namespace DirectShapeManagement.Serializers.Settings
{
	/// <summary>
	/// Finds, per section, the largest item count over all reports, so every row gets the same
	/// number of columns.
	/// </summary>
	public class MonoHangerReportSerializingSettings : IHangerReportSerializingSettings
	{
		public string Description => "Single";
		
		public int Channels { get; set; }
		public int Rods { get; set; }
		public int Hangers { get; set; }
		public int Hardwares { get; set; }
		public int UpperAttachments { get; set; }
		public int Constructions { get; set; }
		public int WireLockingDevices { get; set; }
		public int WireComponents { get; set; }

		/// <summary>
		/// Scanning stops at the first report that is not a single-rod one; counts from earlier
		/// reports are kept.
		/// </summary>
		public MonoHangerReportSerializingSettings(List<IHangerReportDlg_ViewModel> reportViewModels)
		{
			// An empty list leaves every count at zero, so each section header is empty.
			foreach (IHangerReportDlg_ViewModel reportViewModel in reportViewModels)
			{
				if (!(reportViewModel is MonoHangerReportDlg_ViewModel monoHangerReportDlg_ViewModel))
				{
					return;
				}

				MonoHangerReportBody_ViewModel monoHangerReportBodyViewModel =
					monoHangerReportDlg_ViewModel.ReportBodyViewModel;
				// Each count only grows: two reports with 2 and then 5 rod items give Rods = 5,
				// and the first report is padded out to five rod slots.
				Rods = Math.Max(Rods, monoHangerReportBodyViewModel.BillOfMaterial_Rods.Count);
				Hangers = Math.Max(Hangers, monoHangerReportBodyViewModel.Hanger.Count);
				Hardwares = Math.Max(Hardwares, monoHangerReportBodyViewModel.BillOfMaterial_Hardware.Count);
				UpperAttachments = Math.Max(UpperAttachments, monoHangerReportBodyViewModel.BillOfMaterial_UpperAttachment.Count);
				WireLockingDevices = Math.Max(WireLockingDevices, monoHangerReportBodyViewModel.BillOfMaterial_WireLockingDevice.Count);
				WireComponents = Math.Max(WireComponents, monoHangerReportBodyViewModel.BillOfMaterial_WireComponent.Count);
				
				// Constructions comes from the Construction list rather than a bill-of-material
				// list.
				Constructions = Math.Max(Constructions, monoHangerReportBodyViewModel.Construction.Count);
			}			
		}
		
		public string GetHeader()
		{
			// The base headers are joined once, with no count, so they always lead the header.
			string baseHeaders = string.Join(",", MonoHangerReportHeadersConstants.BaseHeaders);
			string billOfMaterialRodsHeaders = FormHeaders(Rods, MonoHangerReportHeadersConstants.BillOfMaterialRodsHeaders);
			string hangerHeaders = FormHeaders(Hangers, MonoHangerReportHeadersConstants.BillOfMaterialHangerHeaders);
			string hardwareHeaders = FormHeaders(Hardwares, MonoHangerReportHeadersConstants.BillOfMaterialHardwareHeaders);
			string billOfMaterialUpperAttachmentHeaders = FormHeaders(UpperAttachments, MonoHangerReportHeadersConstants.BillOfMaterialUpperAttachmentHeaders);
			string billOfMaterialWireLockingDeviceHeaders = FormHeaders(WireLockingDevices, MonoHangerReportHeadersConstants.BillOfMaterialWireLockingDeviceHeaders);
			string billOfMaterialWireComponentHeaders = FormHeaders(WireComponents, MonoHangerReportHeadersConstants.BillOfMaterialWireComponentHeaders);
			// The sections are joined below in this order: rods, hangers, hardware, upper
			// attachments, wire locking devices, wire components, constructions.
			string constructionHeaders = FormHeaders(Constructions, MonoHangerReportHeadersConstants.ConstructionHeaders);

			// A zero count gives an empty section, which still adds a comma and an empty header.
			return string.Join(",", baseHeaders, billOfMaterialRodsHeaders, hangerHeaders, hardwareHeaders,
				billOfMaterialUpperAttachmentHeaders, billOfMaterialWireLockingDeviceHeaders,
				billOfMaterialWireComponentHeaders, constructionHeaders);
		}
	}
}
