using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Maths.Units;
using DirectShapeManagement.Models;
using DirectShapeManagement.Models.MonoSettings;
using DirectShapeManagement.Models.Settings;
using DirectShapeManagement.Models.Settings.Straps;
using DirectShapeManagement.Serializers.Settings;
using DirectShapeManagement.Serializers.Settings.StrapHangerSettings;
using DirectShapeManagement.Serializers.Settings.TwoRodsSinglePipeSettings;
using DirectShapeManagement.Utils;
using DirectShapeManagement.ViewModels;
using DirectShapeManagement.ViewModels.HangerManagerBody;
using DirectShapeParameters;
using HangerWorksPro_Revit.Settings;
using Xunit;

namespace BIMPro.Tests.DirectShapeModel
{
    // Report rows: equal hangers are counted as one row, and CSV rows keep the header's columns.
    public class HangerReportTests
    {
        // Hangers of the same type and description are one row of the manager, whatever their
        // names, areas or counts.
        [Fact]
        public void HeadersOfTheSameTypeAndDescriptionAreEqual()
        {
            var first = new ReportHeader("H-1", 1, "Clevis", "", "2\" Pipe", "North");
            var second = new ReportHeader("H-2", 3, "Clevis", "", "2\" Pipe", "South");
            var other = new ReportHeader("H-1", 1, "Clevis", "", "3\" Pipe", "North");

            Assert.Equal(first, second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            Assert.NotEqual(first, other);
        }

        // In an export row the fields of one item keep their names; several items are numbered.
        [Fact]
        public void ExportFieldsOfSeveralItemsAreNumbered()
        {
            var one = new List<BillOfMaterial_RodsSettings> { new BillOfMaterial_RodsSettings { RodSize = "3/8\"" } };
            var two = new List<BillOfMaterial_RodsSettings> { new BillOfMaterial_RodsSettings { RodSize = "3/8\"" }, new BillOfMaterial_RodsSettings { RodSize = "1/2\"" } };

            Assert.Equal(new[] { "Rod Size", "Total Rod Length", "Rod Extension" }, one.GetListOfValues().Select(item => item.Key));
            var numbered = two.GetListOfValues().ToList();
            Assert.Equal(new[] { "Rod Size 1", "Total Rod Length 1", "Rod Extension 1", "Rod Size 2", "Total Rod Length 2", "Rod Extension 2" }, numbered.Select(item => item.Key));
            Assert.Equal("1/2\"", numbered[3].Value);
        }

        // The export header numbers every name of an item, so no two columns share a name.
        [Fact]
        public void ExportHeaderNumbersEveryNameOfEachItem()
        {
            var settings = new MonoHangerReportSerializingSettings(new List<IHangerReportDlg_ViewModel>()) { Rods = 2 };

            Assert.Contains("Rod Size 1,Total Rod Length 1,Rod Extension 1,Rod Size 2,Total Rod Length 2,Rod Extension 2,", settings.GetHeader());
        }

        // A hanger name holding a comma stays one field of the CSV row.
        [Fact]
        public void CsvRowKeepsItsColumnsWhenTheNameHoldsAComma()
        {
            var report = new TwoRodsSinglePipeHangerReportDlg_ViewModel
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(new ReportHeader("H-1, Level 2", 2, "Clevis", "", "Pipe", "North"), false),
                ReportBodyViewModel = new TwoRodsSinglePipeHangerReportBody_ViewModel()
            };

            var row = report.ToCSV(new TRSPReportSerializingSettings(new List<IHangerReportDlg_ViewModel>()));

            Assert.Equal("\"H-1, Level 2\",2,Clevis,,Pipe,North,,,,,", row);
        }

        // A copied two-rod report keeps the base report's rows and its own lists, and equals its source.
        [Fact]
        public void CopiedTwoRodReportKeepsEveryRowAndEqualsItsSource()
        {
            var source = new TwoRodsSinglePipeHangerReportBody_ViewModel
            {
                BillOfMaterial_Rods = new List<BillOfMaterial_RodsSettings> { new BillOfMaterial_RodsSettings { RodSize = "3/8\"" } },
                Rods = new List<BillOfMaterial_RodsSettings> { new BillOfMaterial_RodsSettings { RodSize = "1/2\"" } },
                BillOfMaterial_JamNuts = new BillOfMaterialItem<BillOfMaterial_JamNutsSettings>(),
                BillOfMaterial_RodCoupling = new BillOfMaterialItem<BillOfMaterial_RodCouplingSettings>(),
                Wires = new List<BillOfMaterial_WiresMonoSettings>(),
                Hanger = new List<BillOfMaterial_HangerMonoSettings>(),
                Construction = new List<Construction_MonoSettings>()
            };

            var copy = new TwoRodsSinglePipeHangerReportBody_ViewModel(source);

            Assert.Equal("3/8\"", Assert.Single(copy.BillOfMaterial_Rods).RodSize);
            Assert.Equal("1/2\"", Assert.Single(copy.Rods).RodSize);
            Assert.Equal(source, copy);
        }

        // A strap report's beam clamp has a column name over each of its three fields.
        [Fact]
        public void StrapReportHeaderNamesEveryBeamClampField()
        {
            var body = new StrapHangerReportBody_ViewModel("Full Strap")
            {
                Straps = new List<Fabrication_StrapsSettings>(),
                BillOfMaterial_Straps = new List<BillOfMaterial_StrapSettings>(),
                BillOfMaterial_BeamClamps = new List<BillOfMaterial_BeamClampSettings> { new BillOfMaterial_BeamClampSettings("Beam Clamp", "3/8\"", 2) }
            };
            var report = new StrapHangerReportDlg_ViewModel
            {
                HeaderViewModel = new HangerReportHeader_ViewModel(new ReportHeader("S-1", 1, "Full Strap", "", "Duct", "North"), false),
                ReportBodyViewModel = body
            };
            var settings = new StrapReportSerializingSettings(new List<IHangerReportDlg_ViewModel> { report });

            Assert.EndsWith(",Quantity 1,Clamp Name 1,Clamp Size 1", settings.GetHeader());
            Assert.EndsWith(",2,Beam Clamp,3/8\"", report.ToCSV(settings));
            Assert.Equal(settings.GetHeader().Split(',').Length, report.ToCSV(settings).Split(',').Length);
        }

        // A report with fewer items than the widest one still fills every column, with empty
        // fields, so the CSV rows line up with the header.
        [Fact]
        public void CsvSectionFillsEverySlotEvenWhenTheReportHasFewerItems()
        {
            Assert.Equal("a,b,", CSVExportUtils.FormValues(3, new List<string> { "a", "b" }, value => value ?? string.Empty));
            Assert.Equal(",", CSVExportUtils.FormValues(2, new List<string>(), value => value ?? string.Empty));
            Assert.Equal(string.Empty, CSVExportUtils.FormValues(0, new List<string> { "a" }, value => value));
        }

        // A pipe's row names only the insulation on that pipe: a bare pipe shows none, even when
        // another pipe of the model is insulated.
        [Fact]
        public void PipeRowShowsOnlyTheInsulationOnThatPipe()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Insulated pipes model.rvt"));
            var insulated = document.AddElement(new Pipe());
            var bare = document.AddElement(new Pipe());
            PipeInsulation.Create(document, insulated.Id, ElementId.InvalidElementId, 1.0 / 12);

            Assert.Equal(string.Empty, InsulationProbe.Of(bare));
            Assert.StartsWith("1\"", InsulationProbe.Of(insulated));
        }

        private class InsulationProbe : StrapHangerParameter_ViewModel
        {
            internal static string Of(Element element) => GetInsulation(element, LengthUnits.FractionalInches);
        }
    }
}
