using Autodesk.Revit.DB;
using ObroLix.HELPERS.Families;
using ViewFrames.Sheets;
using ViewFrames_Revit;
using ViewFrames_Revit.Sheets;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // A view placed on a spool sheet is scaled to fit the cells it was given, less the room kept
    // for its north arrow and for annotations.
    public class SpoolSheetViewScaleTests
    {
        [Fact]
        public void AViewIsScaledToTheHeightLeftBesideItsNorthArrowAndAnnotations()
        {
            var doc = new Document("Spool sheets.rvt");
            var sheet = ViewSheet.Create(doc, ElementId.InvalidElementId);
            // A 1 x 1 title block in cells of 0.1; the view takes all of it.
            var sheetGrid = new BIMProSheetGrid(sheet, null, 0, 1, 0, 1, 10, 10, 0);
            // A plan 10 wide and 30 high in the model.
            var view = doc.AddElement(new ViewPlan { Outline = new BoundingBoxUV(0, 0, 1, 3), Scale = 10 });
            // A north arrow 0.1 wide and 0.2 high on the sheet.
            var northArrow = doc.AddElement(new FamilySymbol { BoundingBox = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(0.1, 0.2, 0) } });
            var definition = new SheetElementDefinition(sheet, sheetGrid, SheetPositionType.Center, view, new FamilySymbolSize(northArrow));
            sheetGrid.AssignContents(definition, 0, 9, 0, 9);
            var spoolSheet = new SpoolSheet(doc) { Sheet = sheet, SheetGrid = sheetGrid };

            spoolSheet.SetViewScaleByGridSize(new SketchableView_Revit(view, XYZ.Zero), definition, 0.1);

            // 1 - 0.2 - 0.1 = 0.7 of height is left for 30 of model: 30 / 0.7 = 42.9, so 1:43.
            Assert.Equal(43, view.Scale);
        }
    }
}
