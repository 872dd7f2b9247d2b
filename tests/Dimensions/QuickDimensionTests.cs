using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using Creation;
using Dimensions;
using Dimensions.DimensionRules;
using Dimensions_Revit;
using Dimensions_Revit.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using Xunit;

namespace BIMPro.Tests.Dimensions
{
    // Quick Dimension reads its rules against the model's dimension types, then dimensions each part
    // of a run between the references its connectors give.
    public class QuickDimensionTests
    {
        private readonly Document doc = new Document("Spools.rvt");

        // A model may hold linear dimension types and no angular one: the rules still open, and an
        // angle rule keeps the type it names.
        [Fact]
        public void AModelWithoutAnAngularDimensionTypeStillOpensTheRules()
        {
            doc.AddElement(new DimensionType { Name = "Linear - 3/32\" Arial", FamilyName = "Linear Dimension Style", StyleType = DimensionStyleType.Linear });
            var settings = new DimensionSettings_4_4_2_2();
            var angles = new DimensionRule_Angles_4_4_2_2 { DimensionType = "Angular - 3/32\" Arial" };
            settings.DimensionRules.Add(angles);

            var model = new DimensionDataModel_Revit_4_4_2_2(doc, settings);

            Assert.Contains(angles, model.Rules);
            Assert.Equal("Angular - 3/32\" Arial", angles.DimensionType);

            // The dimension rules of the first version read the same.
            var firstVersionAngles = new DimensionRule_Angles { DimensionType = "Angular - 3/32\" Arial" };
            new DimensionDataModel_Revit(doc, new DimensionSettings { DimensionRules = { firstVersionAngles } });
            Assert.Equal("Angular - 3/32\" Arial", firstVersionAngles.DimensionType);
        }

        // In a model without an angular dimension type, the spool sheet's dimension rules are
        // still made from its settings, the linear ones with the model's linear type.
        [Fact]
        public void SpoolSheetRulesInAModelWithoutAnAngularTypeStillOpen()
        {
            doc.AddElement(new DimensionType { Name = "Linear - 3/32\" Arial", FamilyName = "Linear Dimension Style", StyleType = DimensionStyleType.Linear });

            var rules = new ViewFrames_Revit.Sheets.SpoolSheetSettings().ConvertToDataModel(doc).Rules;

            Assert.Contains(rules, rule => rule.DimensionType == "Linear - 3/32\" Arial");
        }

        // A straight of the run, given its connectors.
        internal class Straight : BIMProElement_Revit
        {
            internal Straight(Element element, params ConnectorData[] connectors) : base(element.Id.ToString(), element.UniqueId, element.AssemblyInstanceId.ToString())
            {
                typeof(BIMProElement_Revit).GetProperty(nameof(Element)).SetValue(this, element);
                FormType = FormType.Straight;
                ConnectorDatas = connectors.ToList();
            }
        }

        private class End : ConnectorData
        {
            public End(int id, double x, double y)
                : base(id, string.Empty, new List<double> { 0.5 }, x, y, 0, string.Empty, "Round", "Piping", false, RevitConnectorType.End) { }

            private protected override ConnectorData getConnectedConnector(IObjectPool<ITraversable> elementPool, ITraversable owner) => null;
            public override void setName(object connector, object element) { }
        }

        // A straight family with a third connector, here a branch half way along: the straight is
        // dimensioned from its first connector to the connector nearest it, whatever order the
        // family lists its connectors in.
        [Fact]
        public void AStraightFamilyIsDimensionedToTheConnectorNearestItsFirst()
        {
            var straight = new Straight(doc.AddElement(new FamilyInstance()), new End(1, 0, 0), new End(3, 5, 0.5), new End(2, 10, 0));

            var references = new DimensionableBPE_Straight_Family_Revit(straight, null, false).GetDimensionReferences().Cast<DimensionableReference_Revit>().ToList();

            Assert.Equal(2, references.Count);
            Assert.True(references[0].Coord.IsAlmostEqualTo(XYZ.Zero));
            Assert.True(references[1].Coord.IsAlmostEqualTo(new XYZ(5, 0.5, 0)));

            // The second version reads the family's own connectors the same way.
            var secondVersion = new DimensionableBPE_Family_Straight_4_4_2_2(straight, null, false)
            {
                SortedConnectors = new[] { XYZ.Zero, new XYZ(5, 0.5, 0), new XYZ(10, 0, 0) }.Select((origin, i) => new Connector(null, i) { Origin = origin }).ToList(),
            };
            var secondReferences = secondVersion.GetDimensionReferences();
            Assert.Equal(2, secondReferences.Count);
            Assert.True(secondReferences[1].Coord.IsAlmostEqualTo(new XYZ(5, 0.5, 0)));
        }
    }
}
