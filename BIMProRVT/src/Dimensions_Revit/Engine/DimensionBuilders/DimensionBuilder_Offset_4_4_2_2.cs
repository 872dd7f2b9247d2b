/*
 * Builds dimensions across offset fabrication parts through the shared builder hooks. The
 * constructor stores the first offset element that is a fabrication part, and DefinePlane and
 * DefineElementLine take their geometry from it. buildEmptyDimensionDefinitions makes one
 * definition for each offset element in the set that has more than one reference, keeping only
 * references that do not sit on a connector.
 */
using Dimensions;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.ElementDistillation;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Offset_4_4_2_2 : IDimensionBuilder_4_4_2_2
    {
        private BIMProElement_Revit _dimensionedOffset
        {
            get;
            set;
        }

        public DimensionBuilder_Offset_4_4_2_2(
          IEnumerable<BIMProElement_Revit> elementsToDimension,
          IDimensionRule_4_4_2_2 rule,
          SketchableView_4_4_2_2 view,
          Autodesk.Revit.DB.Document doc,
          BIMProElementPool elementPool)
          : base(elementsToDimension, rule, view, doc, elementPool)
        {
            // Stays null when no offset fabrication part is among the elements, yet the plane and
            // line hooks read it.
            _dimensionedOffset = elementsToDimension
                .FirstOrDefault(x => x.IsOffset && x.RevitElementType == BradeLia.Common.Enumerations.RevitElementType.FabricationPart);
        }

        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            return getDimensionablePairOffset(_elementsToDimension);
        }

        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition)
        {
            // Nothing to do.
        }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            List<Autodesk.Revit.DB.Connector> connectors = _dimensionedOffset.Element.GetConnectorsSortedById();
            PlaneBasis_Revit _planeBasis = new(_dimensionedOffset.Basis, _dimensionedOffset.CenterXYZ);
            // Uses the XZ plane of the offset's own basis when every connector origin lies on it
            // within DecimalFeetTolerance_OneThirtysecondInch, otherwise its XY plane.
            bool allConnectorOnXZPlane = connectors.All(x => x.Origin.IsOnPlane(_planeBasis.XZ, BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch));
            definition.Plane = allConnectorOnXZPlane ? _planeBasis.XZ : _planeBasis.XY;
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            // The offset's X crossed with the plane normal is at right angles to both, so the line
            // lies in the chosen plane across the X axis, through the plane origin.
            definition.ElementLine = Autodesk.Revit.DB.Line.CreateUnbound(
                definition.Plane.Origin,
                _dimensionedOffset.Basis.X.AsXYZ().CrossProduct(definition.Plane.Normal));
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            // The text offset direction is set to the zero vector rather than derived from the
            // plane.
            definition.TextLineOffsetDirection = Autodesk.Revit.DB.XYZ.Zero;
        }

        private List<DimensionDefinition_4_4_2_2> getDimensionablePairOffset(IEnumerable<Elements.BIMProElement> set)
        {
            List<DimensionDefinition_4_4_2_2> result = [];

            if (set == null || !set.Any())
                return result;

            foreach (BIMProElement_Revit element in set)
            {
                if (element.IsOffset)
                {
                    // Elements with a null reference list, or with one or no references, are
                    // skipped.
                    if (element.DimensionableReferences?.Count > 1)
                    {
                        List<Autodesk.Revit.DB.Connector> _connectors = element.Element.GetConnectorsSortedById();

                        // Drops references whose coordinate is almost equal to any connector
                        // origin, so only references away from the connectors remain.
                        IEnumerable<DimensionableReference_4_4_2_2> _connectionPoints = element.DimensionableReferences
                            .OfType<DimensionableReference_4_4_2_2>()
                            .Where(x => !_connectors.Any(y => y.Origin.IsAlmostEqualTo(x.Coord)));

                        // The definition is anchored on the element itself, not on
                        // _dimensionedOffset, so every qualifying element gets its own.
                        DimensionDefinition_4_4_2_2 dd = new(element, _connectionPoints.OfType<DimensionableReference_4_4_2_2>().ToList(), SketchableView)
                        {
                            DimensionBuilder = nameof(DimensionBuilder_Offset_4_4_2_2)
                        };

                        result.Add(dd);
                    }
                }
            }

            return result;
        }
    }
}
