/*
 * Each test builds a points model by hand: the field point shared parameters are bound to Generic
 * Models and a FabPro_FieldPoint family symbol is added. Points are placed through
 * FieldPointHelpers and read back by parameter GUID. Grid-based control point placement and the
 * placement dialog are checked the same way. The report test sets FieldPoint's static coordinate
 * system, unit and precision and resets them in a finally block, because every test shares that
 * state. The last test checks the model origin transform in both directions.
 */
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using FieldPoints;
using ObroLix.FieldPoints;
using Xunit;

namespace BIMPro.Tests.FieldPoints
{
    // The legacy point tools place field point instances named prefix + number (the number counts
    // up from the setting's suffix and skips names in use), with the setting's type, description
    // and status; the report reads them back in the chosen coordinate system, units and precision.
    public class LegacyPointPlacementTests
    {
        /// <summary>
        /// Binds six text parameters as instance parameters on Generic Models so each placed point
        /// can hold them; the symbol is put in that same category.
        /// </summary>
        private static Document newModel(out FamilySymbol fieldPointSymbol)
        {
            var doc = new Document("Points.rvt");
            Category genericModels = doc.GetCategory(new ElementId(BuiltInCategory.OST_GenericModel));
            var categories = new CategorySet();
            categories.Insert(genericModels);
            foreach (KeyDefinition_SharedParam_BIMPro key in new[] { KeyDefs.BIMPro.FpPointName, KeyDefs.BIMPro.FpPointType, KeyDefs.BIMPro.FpPointDescription,
                KeyDefs.BIMPro.FpPointId, KeyDefs.BIMPro.m_point_status, KeyDefs.BIMPro.FpOwnerId })
            {
                doc.ParameterBindings.Insert(new ExternalDefinition { Name = key.ParameterName, GUID = key.GUID, DataType = SpecTypeId.String.Text }, new InstanceBinding(categories));
            }

            var family = doc.AddElement(new Family { Name = "FabPro_FieldPoint" });
            fieldPointSymbol = doc.AddElement(new FamilySymbol { Family = family, Category = genericModels });
            return doc;
        }

        /// <summary>
        /// Reads the parameter by GUID and returns null when the element lacks it.
        /// </summary>
        private static string text(Element element, KeyDefinition_SharedParam_BIMPro key) => element.get_Parameter(key.GUID)?.AsString();

        [Fact]
        public void APlacedPointCarriesTheSettingAndItsNameIsNotGivenAgain()
        {
            var doc = newModel(out FamilySymbol symbol);
            // Hanger rules give the status as the member name; points keep its description.
            var setting = new PointPlacementSetting(FieldPointType.Sleeve, "SL-", "1", "Core drill", "StakeOut");

            // PlacePoints returns the new ids, and exactly one is expected here.
            var id = Assert.Single(FieldPointHelpers.PlacePoints(doc, new XYZ(1, 2, 3), setting, symbol, "SL-1"));

            var point = (FamilyInstance)doc.GetElement(id);
            Assert.Equal("SL-1", text(point, KeyDefs.BIMPro.FpPointName));
            Assert.Equal("Sleeve", text(point, KeyDefs.BIMPro.FpPointType));
            Assert.Equal("Core drill", text(point, KeyDefs.BIMPro.FpPointDescription));
            Assert.Equal("Stake Out", text(point, KeyDefs.BIMPro.m_point_status));
            // SL-1 is now in use, so counting from 1 gives SL-2.
            Assert.Equal("SL-2", FieldPointHelpers.GenerateUniquePointName("SL-", 1, doc));
            // Starting from 5 returns SL-5 at once, because that name is free.
            Assert.Equal("SL-5", FieldPointHelpers.GenerateUniquePointName("SL-", 5, doc));
        }

        [Fact]
        public void ControlPointsStandOnGridCrossingsAtTheLevelOfThePlan()
        {
            var doc = newModel(out FamilySymbol symbol);
            // The level's elevation, 10, becomes the Z of every control point.
            var level = doc.AddElement(new Level { Elevation = 10 });
            var plan = doc.AddElement(new ViewPlan { LevelId = level.Id });
            // A and C run along X at Y 5 and Y 15; B runs along Y at X 8.
            var gridA = doc.AddElement(new Grid { Curve = Line.CreateBound(new XYZ(0, 5, 0), new XYZ(20, 5, 0)) });
            var gridB = doc.AddElement(new Grid { Curve = Line.CreateBound(new XYZ(8, 0, 0), new XYZ(8, 20, 0)) });
            var gridC = doc.AddElement(new Grid { Curve = Line.CreateBound(new XYZ(0, 15, 0), new XYZ(20, 15, 0)) });
            // The suffix holds the number to start from.
            var setting = new PointPlacementSetting(FieldPointType.Control, "CP", "7", string.Empty, "Control Point");

            // B crosses A at (8, 5) and C at (8, 15). A and C are parallel and never meet, so two
            // points result, numbered from 7 up.
            var ids = FieldPointHelpers.PlaceControlPoints(plan, new[] { gridA, gridB, gridC }.ToList(), setting, symbol);

            var points = ids.Select(i => (FamilyInstance)doc.GetElement(i)).ToList();
            Assert.Equal(2, points.Count);
            Assert.True(((LocationPoint)points[0].Location).Point.IsAlmostEqualTo(new XYZ(8, 5, 10)));
            Assert.True(((LocationPoint)points[1].Location).Point.IsAlmostEqualTo(new XYZ(8, 15, 10)));
            Assert.Equal(new[] { "CP7", "CP8" }, points.Select(p => text(p, KeyDefs.BIMPro.FpPointName)));
            // Without a symbol nothing is placed and the list is empty.
            Assert.Empty(FieldPointHelpers.PlaceControlPoints(plan, new[] { gridA, gridB }.ToList(), setting, null));
        }

        [Fact]
        public void TheStartNumberGivenInThePlacementDialogIsWhereNamesStart()
        {
            var doc = newModel(out FamilySymbol symbol);
            var plan = doc.AddElement(new ViewPlan { LevelId = doc.AddElement(new Level()).Id });
            var gridA = doc.AddElement(new Grid { Curve = Line.CreateBound(new XYZ(0, 5, 0), new XYZ(20, 5, 0)) });
            var gridB = doc.AddElement(new Grid { Curve = Line.CreateBound(new XYZ(8, 0, 0), new XYZ(8, 20, 0)) });
            var settings = new PointPlacementSettings();
            // Adds one setting for each point type that does not have one yet.
            settings.AddAnyMissingSettings();

            // The dialog edits the setting of the chosen type; the command then takes that setting.
            var shown = new PointPlacementSettingsView(settings).Settings.Single(s => s.PointTypeDisplay == "Control");
            // The view shows the same setting objects, so these edits reach settings directly.
            shown.Prefix = "CP-";
            shown.Suffix = "20";
            var setting = settings.Settings.Single(p => p.Type == FieldPointType.Control);

            var id = Assert.Single(FieldPointHelpers.PlaceControlPoints(plan, new[] { gridA, gridB }.ToList(), setting, symbol));
            // The suffix 20 is the first number used, so the name is CP-20.
            Assert.Equal("CP-20", text(doc.GetElement(id), KeyDefs.BIMPro.FpPointName));
        }

        [Fact]
        public void AReportedPointIsMovedIntoTheCoordinateSystemThenScaledAndRounded()
        {
            var doc = newModel(out FamilySymbol symbol);
            var setting = new PointPlacementSetting(FieldPointType.Layout, string.Empty, string.Empty, "Valve", "Staked");
            // X is off by 0.00004 ft, a difference small enough to round away later.
            var id = FieldPointHelpers.PlacePoints(doc, new XYZ(1.00004, 2, 3), setting, symbol, "L1").Single();

            try
            {
                FieldPoint.CoordinateSystem = "Shifted";
                // The getter shifts points by (10, 20, 0) only in the Shifted system.
                FieldPoint.SetCoordGetter((p, system, inverted) => system == "Shifted" ? p + new XYZ(10, 20, 0) : p);
                FieldPoint.SetConversionFactor(PointReportUnits.DecimalInches);
                FieldPoint.SetPrecision(2);

                FieldPoint point = FieldPoint.Create((FamilyInstance)doc.GetElement(id));

                // X is (1.00004 + 10) × 12 = 132.00048 in, rounded to 132.00; Y is 22 × 12 = 264
                // and Z is 3 × 12 = 36.
                Assert.Equal(132, point.X);
                Assert.Equal(264, point.Y);
                Assert.Equal(36, point.Z);
                Assert.Equal("L1", point.Name);
                Assert.Equal(FieldPointType.Layout, point.PointType);
                Assert.Equal("Staked", point.Status);
                Assert.Same(doc.GetElement(id), point.GetFamilyInstance());
            }
            finally
            {
                // These statics outlive the test, so they are reset even when an assertion fails.
                FieldPoint.CoordinateSystem = "ProjectBasePoint";
                FieldPoint.SetCoordGetter(null);
                FieldPoint.SetConversionFactor(PointReportUnits.DecimalFeet);
                FieldPoint.SetPrecision(8);
            }
        }

        // The model origin system shows a point relative to the project base point's position; a
        // point given in that system (a report's imported points) goes back to where it was.
        [Fact]
        public void APointTakenBackFromTheModelOriginSystemIsWhereItWas()
        {
            var doc = new Document("Points.rvt");
            // Both the project base point and the survey point sit at (10, 20, 0), each with zero
            // east-west, north-south and elevation values.
            foreach (var category in new[] { BuiltInCategory.OST_ProjectBasePoint, BuiltInCategory.OST_SharedBasePoint })
            {
                var basePoint = doc.AddElement(new BasePoint { Position = new XYZ(10, 20, 0) });
                basePoint.Category = doc.GetCategory(new ElementId(category));
                foreach (var parameter in new[] { BuiltInParameter.BASEPOINT_EASTWEST_PARAM, BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM, BuiltInParameter.BASEPOINT_ELEVATION_PARAM })
                    basePoint.AddParameter(new Parameter(new InternalDefinition { BuiltInParameter = parameter }, StorageType.Double)).Set(0d);
            }
            var system = new PointReportCoordinateSystem_Revit(doc);

            // Shown relative to the base point, the point becomes (1 - 10, 2 - 20, 3 - 0) = (-9,
            // -18, 3).
            XYZ shown = system.CoordGetter(new XYZ(1, 2, 3), PointReportCoordinateSystem_Revit.ModelOriginPoint, false);

            Assert.True(shown.IsAlmostEqualTo(new XYZ(-9, -18, 3)));
            // With inverted set to true the offset is added back, returning (1, 2, 3).
            Assert.True(system.CoordGetter(shown, PointReportCoordinateSystem_Revit.ModelOriginPoint, true).IsAlmostEqualTo(new XYZ(1, 2, 3)));
        }
    }
}
