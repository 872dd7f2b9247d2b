using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Autodesk.Revit.DB;
using Dimensions_Revit;
using ObroLix.HELPERS.Annotations;
using ViewFrames;
using ViewFrames_Revit.Views;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Tags placed around elements (quick tags, spool sheets): a rule's "Leader Elbow" bends the leader.
    public class TagPlacementTests
    {
        [Fact]
        public void TagWithLeaderAndElbowGetsItsElbow()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Tag placement test model.rvt"));
            var view = ViewPlan.Create(document, ElementId.InvalidElementId, ElementId.InvalidElementId);
            var tagSymbol = document.AddElement(new FamilySymbol());
            // A 4 x 2 box centred on (2, 1): its top right is (4, 2).
            var element = document.AddElement(new FamilyInstance { BoundingBox = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(4, 2, 0) } });

            var tags = TagUtils.PlaceElementRelativeTags(view, new[] { element }, tagSymbol, true, true, false, AnnotationPositionType.TopRight);

            // Level with the head, halfway across to the element's centre.
            var tag = Assert.Single(tags);
            Assert.True(tag.GetLeaderElbow(tag.GetTaggedReferences()[0]).IsAlmostEqualTo(new XYZ(3, 2, 0)));
        }

        // The grid that spool sheet tags are placed on to avoid overlaps: a 10 x 10 plan view in
        // cells of 1, centred on (5, 5).
        private static (Document Document, View View, BIMProViewGrid Grid) tagGrid()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Tag grid test model.rvt"));
            var view = document.AddElement(new ViewPlan { Outline = new BoundingBoxUV(0, 0, 1, 1), Scale = 10 });
            return (document, view, new BIMProViewGrid(view, new XYZ(5, 5, 0), 1.0, 1.0));
        }

        [Fact]
        public void TheTagGridIsCentredOnTheSpool()
        {
            var (_, _, grid) = tagGrid();

            var cell = grid[new XYZ(5, 5, 0)];

            Assert.Equal(grid.HorizontalCenter, cell.ColumnIndex);
            Assert.Equal(grid.VerticalCenter, cell.RowIndex);
        }

        // A dimension from start to end between two grids across it, at its ends, placed on the tag grid.
        // Its type has the given text size and offset, on paper.
        private static BIMProViewGrid gridWithDimension(XYZ start, XYZ end, double textSize = 0, double textOffset = 0)
        {
            var (document, view, grid) = tagGrid();
            document.Application.ShortCurveTolerance = 1 / 256.0;
            var dimensionType = document.AddElement(new DimensionType());
            dimensionType.AddParameter(new Parameter(new InternalDefinition { BuiltInParameter = BuiltInParameter.TEXT_SIZE }, StorageType.Double)).Set(textSize);
            dimensionType.AddParameter(new Parameter(new InternalDefinition { BuiltInParameter = BuiltInParameter.DIM_TEXT_BORDER_OFFSET }, StorageType.Double)).Set(textOffset);
            var dimension = document.AddElement(new Dimension { Curve = Line.CreateBound(start, end), OwnerViewId = view.Id });
            dimension.ChangeTypeId(dimensionType.Id);
            var across = end.Subtract(start).Normalize().CrossProduct(XYZ.BasisZ).Multiply(5);
            foreach (var point in new[] { start, end })
                dimension.References.Append(new Reference(document.AddElement(new Grid { Curve = Line.CreateBound(point.Subtract(across), point.Add(across)) })));

            grid.AssignContents(new List<DimensionDefinition_4_4_2_2> { new DimensionDefinition_4_4_2_2(grid.SketchableView, dimension) });
            return grid;
        }

        [Fact]
        public void ADimensionBetweenTwoGridsKeepsTagsOffItsLine()
        {
            var grid = gridWithDimension(new XYZ(3, 5.5, 0), new XYZ(7, 5.5, 0));

            Assert.True(grid[new XYZ(5, 5.5, 0)].Contents.Count > 0);
        }

        // A dimension running up the view, between two grids across it.
        [Fact]
        public void AVerticalDimensionBetweenTwoGridsKeepsTagsOffItsLine()
        {
            var grid = gridWithDimension(new XYZ(5.2, 3, 0), new XYZ(5.2, 7, 0));

            Assert.True(grid[new XYZ(5.2, 5, 0)].Contents.Count > 0);
        }

        // The dimension's text stands beside its line: the cells its text size and offset reach,
        // at the view's scale, are kept free of tags too.
        [Fact]
        public void ADimensionKeepsTagsOffItsText()
        {
            var grid = gridWithDimension(new XYZ(3, 5.2, 0), new XYZ(7, 5.2, 0), textSize: 0.1, textOffset: 0.02);

            // 0.12 on paper at a scale of 10 is 1.2 either side of the line.
            Assert.True(grid[new XYZ(5, 6.4, 0)].Contents.Count > 0);
        }

        // A symbol dimensioning a run to a grid, placed where the run lies on that grid.
        [Fact]
        public void AGridDimensionSymbolIsPlacedAtAPointOnTheGrid()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Grid dimension test model.rvt"));
            var view = ViewPlan.Create(document, ElementId.InvalidElementId, ElementId.InvalidElementId);
            var symbol = document.AddElement(new FamilySymbol());
            var onGrid = new XYZ(5, 3, 0);
            var gridLine = document.AddElement(new Grid { Curve = Line.CreateBound(new XYZ(0, 3, 0), new XYZ(10, 3, 0)) });

            var instance = (FamilyInstance)typeof(GenericAnnotations).GetMethod("addDimensionToGrid", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { view, symbol, onGrid, gridLine });

            Assert.True(((LocationPoint)instance.Location).Point.IsAlmostEqualTo(onGrid));
        }
    }
}
