/*
 * Drives the comparison and report views with plain FieldPoint lists built by a helper. Each
 * resulting row is checked for its change kind, deltas, type and status. A report written in a
 * chosen column order, header and delimiter is fed back to Import and compared with the model it
 * came from. The last test builds a family instance holding a nested instance and checks that the
 * nested point's location takes the parent's transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Net.Utilities;
using FieldPoints;
using ObroLix.FieldPoints;
using Xunit;
using PointReportingSettings = ObroLix.FieldPoints.PointReportingSettings;
using PointReportColumnOrder = ObroLix.FieldPoints.PointReportColumnOrder;
using PointReportHeaderText = ObroLix.FieldPoints.PointReportHeaderText;

namespace BIMPro.Tests.FieldPoints
{
    // The legacy point report writes the model's points to a file and compares a file of points
    // with them by name: a point only in the file is to be added at the file's coordinates, a point
    // in both is to be updated by the difference when anything differs.
    public class LegacyPointReportTests
    {
        /// <summary>
        /// An unset description and status default to empty, and an unset type to None.
        /// </summary>
        private static FieldPoint point(string name, double x, double y, double z, string description = "", FieldPointType type = FieldPointType.None, string status = "") =>
            new FieldPoint { Name = name, X = x, Y = y, Z = z, Description = description, PointType = type, Status = status };

        [Fact]
        public void ImportedPointsAreMatchedToTheModelsByName()
        {
            var model = new List<FieldPoint>
            {
                point("P1", 10, 20, 0, "Sleeve A", FieldPointType.Sleeve, "Stake Out"),
                point("P2", 5, 5, 1, "Hanger", FieldPointType.Hanger, "Staked"),
                point("P3", 0, 0, 0),
            };
            var imported = new List<FieldPoint>
            {
                point("P1", 10.004, 20, 0, "Sleeve A"),
                point("P2", 6.5, 4, 1, "Hanger moved", FieldPointType.None, "As Built"),
                point("P9", 1, 2, 3, "New", FieldPointType.Slab, "Stake Out"),
            };

            // Precision 2 decides when a coordinate difference counts; rows are keyed by point
            // name.
            var rows = FieldPointComparisonView.Compare(model, imported, 2).ToDictionary(r => r.Name);

            // A difference that rounds away at the precision is no move; the type and status of the
            // model are kept where the file has none.
            Assert.Equal("No Change", rows["P1"].ChangeTypeDisplay);
            // The file gives no type, so the model's Sleeve is kept.
            Assert.Equal("Sleeve", rows["P1"].PointType);
            Assert.Equal("Stake Out", rows["P1"].PointStatus);

            Assert.Equal("Update", rows["P2"].ChangeTypeDisplay);
            // Deltas are file minus model: 6.5 - 5 = 1.5 and 4 - 5 = -1.
            Assert.Equal(1.5, double.Parse(rows["P2"].XDelta));
            Assert.Equal(-1, double.Parse(rows["P2"].YDelta));
            Assert.Equal(0, double.Parse(rows["P2"].ZDelta));
            Assert.Equal("Hanger moved", rows["P2"].DescriptionDelta);
            // Type None in the file keeps the model's Hanger, while the file's status As Built
            // replaces Staked.
            Assert.Equal("Hanger", rows["P2"].PointType);
            Assert.Equal("As Built", rows["P2"].PointStatus);

            Assert.Equal("Not in Import", rows["P3"].ChangeTypeDisplay);

            Assert.Equal("Added in Import", rows["P9"].ChangeTypeDisplay);
            // For a point found only in the file, the deltas are its full coordinates.
            Assert.Equal(new[] { 1d, 2d, 3d }, new[] { rows["P9"].XDelta, rows["P9"].YDelta, rows["P9"].ZDelta }.Select(double.Parse));
            Assert.Equal("New", rows["P9"].DescriptionDelta);
            Assert.Equal("Slab", rows["P9"].PointType);
        }

        [Fact]
        public void AReportReadsBackInTheColumnOrderAndDelimiterItWasWrittenIn()
        {
            // YXZ order puts Y first under the N header, then X under E and Z under H.
            var settings = new PointReportingSettings
            {
                ColumnOrder = PointReportColumnOrder.YXZ,
                HeaderText = PointReportHeaderText.ENH,
                Delimiter = FileExportDelimiter.Semicolon,
                Precision = 3,
            };
            var model = new List<FieldPoint> { point("A1", 1.5, 2.25, -3, "Corner", FieldPointType.Control, "Control Point") };
            var view = new PointReportingSettingsView(settings, null, model);

            string report = view.GetReport();

            // Trims a trailing \r so the split works with either line ending, and drops empty
            // lines.
            var lines = report.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToList();
            Assert.Equal("Name;N;E;H;Description;Type;Status", lines[0]);
            // Y 2.25 comes before X 1.5, each printed with three decimals.
            Assert.Equal("A1;2.250;1.500;-3.000;Corner;Control;Control Point", lines[1]);

            // The header line is passed in along with the point lines.
            view.Import(lines);

            FieldPoint back = Assert.Single(view.ImportedFieldPointViews).GetFieldPoint();
            // Import undoes the column swap, so X and Y come back in their places.
            Assert.Equal((1.5, 2.25, -3d), (back.X, back.Y, back.Z));
            Assert.Equal(FieldPointType.Control, back.PointType);
            Assert.Equal("Control Point", back.Status);
            Assert.Equal("No Change", Assert.Single(view.ComparisonViews).ChangeTypeDisplay);
        }

        [Fact]
        public void ANestedPointTurnsWithTheInstanceOfTheFamilyItIsIn()
        {
            var model = new Document("Model.rvt");
            var family = model.AddElement(new Family { Name = "Sleeve Rack" });
            var parent = model.AddElement(new FamilyInstance());
            parent.Symbol = model.AddElement(new FamilySymbol { Family = family });
            // The rack stands at (10, 0, 0), turned a quarter turn; its point is 2 along its own X.
            parent.Transform = Transform.CreateTranslation(new XYZ(10, 0, 0)).Multiply(Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2));
            Document familyDocument = model.EditFamily(family);
            var nested = familyDocument.AddElement(new FamilyInstance { Transform = Transform.CreateTranslation(new XYZ(2, 0, 0)) });

            // The point's location combines the nested instance's transform with its parent's.
            var point = new global::FieldPoints.Revit.FieldPoint(parent, nested);

            // Values are compared to nine decimal places to allow for rounding in the rotation.
            Assert.Equal(10, point.X.Value, 9);
            Assert.Equal(2, point.Y.Value, 9);
            Assert.Equal(0, point.Z.Value, 9);
        }
    }
}
