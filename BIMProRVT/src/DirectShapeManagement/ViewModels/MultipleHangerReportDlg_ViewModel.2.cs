/*
 * Serializes a multiple-hanger report into a single comma-separated line. The line is built from
 * seven tiers: header fields, channels, rods, rod BOM, channel BOM, hardware BOM and upper
 * attachments. The body view model is read through a cast of the base BodyViewModel. Each list
 * tier is formatted by CSVExportUtils.FormValues, which receives the matching settings entry, the
 * list and a per-item formatter.
 */
using System;
using System.Linq;
using DirectShapeControl.UI.ViewModel;
using DirectShapeManagement.Exceptions;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Serializers;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Services;
using DirectShapeManagement.Services.FabWorksParameters;
using DirectShapeManagement.Services.Settings;
using DirectShapeManagement.Utils;
using HangerWorksPro_Revit.Settings;
using BradeLia.Net.Extensions.System_Classes;
using System.Windows.Media;
using Color = System.Windows.Media.Color;
using FabDirectShape;

namespace DirectShapeManagement.ViewModels
{
    public class MultipleHangerReportDlg_ViewModel : HangerReportDlg_ViewModel
    {
        /// <summary>
        /// The "as" cast yields null when the body has any other type, and ToCSV then dereferences
        /// it.
        /// </summary>
        public MultipleHangerReportBody_ViewModel ReportBodyViewModel
        {
            get => BodyViewModel as MultipleHangerReportBody_ViewModel;
        }

        public override string ToCSV(IHangerReportSerializingSettings settings)
        {
            // Settings of any other type produce an empty string rather than an exception.
            if(!(settings is MultipleHangerReportSerializingSettings multipleHangerReportSerializerSettings))
            {
                return string.Empty;
            }


            // Tier one is taken from the first header only, in the order name, quantity, type, rod
            // overall span, description, area.
            var reportHeader = HeaderViewModel.FirstHeader;
            var tierOne = string.Join(",", reportHeader.Name, reportHeader.Quantity, reportHeader.Type, reportHeader.RodOverallSpan, reportHeader.Description,reportHeader.Area);

            var reportBodyViewModel = this.ReportBodyViewModel;
            var channelSettings = reportBodyViewModel.Channels;
            // Each field falls back to an empty string when the channel or the field is null, so a
            // null item still yields the full count of comma-separated columns.
            var tierTwo = CSVExportUtils.FormValues(multipleHangerReportSerializerSettings.Channels,
                                             channelSettings, channel =>
                                             string.Join(",",
                                                         channel?.Tier.ToString() ?? "",
                                                         channel?.StrutType?? "",
                                                         channel?.Description?? "",
                                                         channel?.Length?? "",
                                                         channel?.Offset?? "",
                                                         channel?.Extension1?? "",
                                                         channel?.Extension2?? "",
                                                         channel?.AssociatedElements?? "",
                                                         channel?.DetachedRod?? ""));

            var RodSettings = reportBodyViewModel.Rods;
            // UpperAttachment has no fallback, but String.Join writes a null element as an empty
            // string, so the column count stays the same.
            var tierThree = CSVExportUtils.FormValues(multipleHangerReportSerializerSettings.Rods, RodSettings,                                                   rod =>
                                              string.Join(",",
                                                          rod?.Rod.ToString() ?? "",
                                                          rod?.Size?? "",
                                                          rod?.UpperAttachment,
                                                          rod?.Length?? "",
                                                          rod?.Extension?? "",
                                                          rod?.CenterRodSpan?? ""));

            var BillOfMaterialRodSettings = reportBodyViewModel.BillOfMaterial_Rods;
            // Rod BOM rows carry only size and total length.
            var tierFour = CSVExportUtils.FormValues(multipleHangerReportSerializerSettings.BillOfMaterialRods, BillOfMaterialRodSettings,
                                             rod =>
                                             string.Join(",",
                                                         rod?.RodSize?? "",
                                                         rod?.TotalRodLength?? ""));

            var BillOfMaterialChannelSettings = reportBodyViewModel.BillOfMaterial_Channels;
            var tierFive = CSVExportUtils.FormValues(multipleHangerReportSerializerSettings.BillOfMaterialChannels,
                                             BillOfMaterialChannelSettings, channel =>
                                             string.Join(",",
                                                         channel?.Name?? "",
                                                         channel?.Description?? "",
                                                         channel?.TotalSupportLength ?? ""));

            var BillOfMaterialHardwareSettings = reportBodyViewModel.BillOfMaterial_Hardware;
            // When hardware is null, Quantity.ToString() is skipped and the ?? supplies an empty
            // string.
            var tierSix = CSVExportUtils.FormValues(multipleHangerReportSerializerSettings.BillOfMaterialHardwares, BillOfMaterialHardwareSettings,
                                             hardware =>
                                             string.Join(",",
                                                         hardware?.Quantity.ToString() ?? "",
                                                         hardware?.Description ?? ""));

            var BillOfMaterialUpperSettings = reportBodyViewModel.BillOfMaterial_UpperAttachment;
            // Upper-attachment rows mirror the hardware rows: a quantity, then the attachment
            // text.
            var tierSeven = CSVExportUtils.FormValues(multipleHangerReportSerializerSettings.BillOfMaterialUpperAttachments, BillOfMaterialUpperSettings,
                                             upperAttachment =>
                                             string.Join(",",
                                                         upperAttachment?.Quantity.ToString() ?? "",
                                                         upperAttachment?.UpperAttachment ?? ""));

            // The tiers are themselves comma-joined, so the result is one flat row. An empty tier
            // leaves two adjacent commas; for example, an empty tier two gives "...,Area,,<rod
            // values>...".
            return string.Join(",", tierOne, tierTwo, tierThree, tierFour, tierFive, tierSix, tierSeven);

        }
    }
}
