/*
 * Dialog view model for a two-rods single-pipe hanger report. InitializeViewModel fills the
 * header, body and frame view models from a parameter view model, and ToCSV turns the header and
 * body into one comma-separated row. Each body section in the row is padded to a slot count taken
 * from the serializing settings, so rows for different hangers line up column for column.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using DirectShapeManagement.Models;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings;
using DirectShapeManagement.Utils;
using DirectShapeParameters;
using DirectShapeRevitManagement.Utilities;
using HangerWorksPro_Revit.Settings;
using BradeLia.ViewModels;

namespace DirectShapeManagement.ViewModels
{
    public class TwoRodsSinglePipeHangerReportDlg_ViewModel : IViewModel, DirectShapeRevitManagement.ViewModel.IHangerReportDlg_RevitViewModel, IHangerReportDlg_ViewModel
    {
        public HangerReportHeader_ViewModel HeaderViewModel
        {
            get => Get<HangerReportHeader_ViewModel>();
            set => SetNotify(value);
        }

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

        public void InitializeViewModel(DirectShape directShape, HangerParameter_ViewModel parameterViewModel)
        {
            // Other parameter view model types leave all three properties as they were. The body
            // is the parameter view model's own instance, not a copy, so edits made through either
            // one show in both.
            if (parameterViewModel is TwoRodsSinglePipeHangerParameter_ViewModel trspViewModel)
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(trspViewModel.ReportHeader, true);
                ReportBodyViewModel = trspViewModel.ReportViewModel;
                FrameViewModel = HangerReportUtils.GetFrameViewModel(directShape);
            }
        }

        /// <summary>
        /// HeaderViewModel and ReportBodyViewModel must already be set, as InitializeViewModel
        /// does, because both are read without null checks.
        /// </summary>
        public string ToCSV(IHangerReportSerializingSettings settings)
        {
            // Settings of any other type give an empty row.
            if (settings is not TRSPReportSerializingSettings trspSettings)
            {
                return string.Empty;
            }

            ReportHeader header = this.HeaderViewModel.FirstHeader;
            // The six header columns always come first, in this order, taken from the first
            // header.
            string csvHeaderValues = string.Join(",", header.Name, header.Quantity, header.Type, header.RodOverallSpan, header.Description, header.Area);

            var frameViewModel = this.ReportBodyViewModel;

            // Each rod slot yields three columns even when empty. With a Rods count of 2 and one
            // rod giving "A,B,C", the missing rod adds ",," and the section reads "A,B,C,,,".
            var rodsCSV = CSVExportUtils.FormValues(trspSettings.Rods, frameViewModel.BillOfMaterial_Rods, rod => string.Join(",", rod?.RodSize.ToString() ?? "", rod?.TotalRodLength ?? "", rod?.RodExtension ?? ""));

            var hangersCSV = CSVExportUtils.FormValues(trspSettings.Hangers, frameViewModel.Hanger, hanger => string.Join(",", hanger?.HangerType.ToString() ?? "", hanger?.HangerSize ?? ""));

            var hardwaresCSV = CSVExportUtils.FormValues(trspSettings.Hardwares, frameViewModel.BillOfMaterial_Hardware, hardware => string.Join(",", hardware?.Quantity.ToString() ?? "", hardware?.Description ?? ""));

            var upperAttachmentCSV = CSVExportUtils.FormValues(trspSettings.UpperAttachments, frameViewModel.BillOfMaterial_UpperAttachment, upperAttachment => string.Join(",", upperAttachment?.Quantity.ToString() ?? "", upperAttachment?.UpperAttachment ?? ""));

            // Construction slots give a single column each.
            var constructionsCSV = CSVExportUtils.FormValues(trspSettings.Constructions, frameViewModel.Construction, construct => string.Join(",", construct?.AssociatedElements.ToString() ?? ""));

            // The section order here fixes the column order of the row: header, rods, hangers,
            // hardware, upper attachment, construction.
            return string.Join(",", csvHeaderValues, rodsCSV, hangersCSV, hardwaresCSV, upperAttachmentCSV, constructionsCSV);
        }

        private string FormValues<T>(int estimatedHeadersNum, System.Collections.Generic.List<T> elements, Func<T, string> func)
        {
            string csvStr = "";
            for (int i = 0; i < estimatedHeadersNum; i++)
            {
                T element = elements.ElementAtOrDefault(i);
                string elementValues = func(element);
                csvStr = String.IsNullOrEmpty(csvStr) ? elementValues : String.Join(",", csvStr, elementValues);
            }

            return csvStr;
        }
    }
}
