using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using Dimensions_Revit;
using Dimensions_Revit.Engine.DimensionBuilders;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Views;
using Xunit;

namespace BIMPro.Tests.Dimensions
{
    // Tap dimensions measure each tap on a straight to an end of the straight; with the same-end
    // rule every tap measures to one end.
    public class TapDimensionTests
    {
        private readonly Document doc = new Document("Taps.rvt");

        // A part of the run, given its form type and the points a dimension can attach to.
        internal class Part : BIMProElement_Revit
        {
            internal Part(Element element, FormType formType, params XYZ[] referenceCoords) : base(element.Id.ToString(), element.UniqueId, element.AssemblyInstanceId.ToString())
            {
                typeof(BIMProElement_Revit).GetProperty(nameof(Element)).SetValue(this, element);
                FormType = formType;
                _dimensionableReferences = referenceCoords.Select(c => (IDimensionableReference)new DimensionableReference_4_4_2_2 { Element = this, Coord = c }).ToList();
            }
        }

        private Part part(FormType formType, params XYZ[] referenceCoords) => new Part(doc.AddElement(new FamilyInstance()), formType, referenceCoords);

        private IReadOnlyCollection<DimensionDefinition_4_4_2_2> sameEndDimensions(params Part[] parts)
        {
            var rule = new DimensionRule_Taps_4_4_2_2 { StraightEndToDimension = DimensionedEndOfStraight.SameEnd };
            var view = new SketchableView_4_4_2_2(doc.AddElement(new ViewPlan()));
            var builder = new DimensionBuilder_Tap(parts, rule, view, doc, new BIMProElementPool(doc));
            builder.BuildDefinition(view);
            return builder.DimensionDefinitions;
        }

        // A straight with no taps on it gives no tap dimensions.
        [Fact]
        public void AStraightWithoutTapsGivesNoSameEndDimensions()
        {
            var straight = part(FormType.Straight, new XYZ(0, 0, 0), new XYZ(10, 0, 0));

            Assert.Empty(sameEndDimensions(straight));
        }

        // A tap that offers nothing to dimension to is passed over.
        [Fact]
        public void ATapWithoutReferencesGivesNoSameEndDimension()
        {
            var straight = part(FormType.Straight, new XYZ(0, 0, 0), new XYZ(10, 0, 0));
            var tap = part(FormType.Tap);

            Assert.Empty(sameEndDimensions(straight, tap));
        }
    }
}
