/*
 * Builds the single length dimension of a straight Revit element. The constructor fixes Basis from
 * the first straight element, or else from the largest group of collinear elements.
 * buildEmptyDimensionDefinitions makes one definition from a dimensionable pair, or none, and
 * DefineTextLine runs the text along Basis X through the Basis origin.
 */
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Constants;
using Dimensions.Engine.DimensionBuilders;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ViewFrames;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Straight_Revit : IDimensionBuilder_Straight
    {
        protected override List<DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            var dimensionablePair = getDimensionablePair();
            // Without a pair, no dimension is produced.
            if (dimensionablePair == null) { return new List<DimensionDefinition>(); }
            // The reference order, None then Start0, sets the left and right references.
            return new List<DimensionDefinition>() { new DimensionDefinition_Revit((dimensionablePair.Value.Element as BIMProElement_Revit), new List<DimensionableReference_Revit>() { dimensionablePair.Value.None as DimensionableReference_Revit, dimensionablePair.Value.Start0 as DimensionableReference_Revit }, dimensionablePair.Value.SketchableView) };
        }

        protected override void DefineTextLine(DimensionDefinition definition)
        {
            DefineTextLine(definition as DimensionDefinition_Revit);
        }

        private void DefineTextLine(DimensionDefinition_Revit definition)
        {
            // In 2D views, X is projected into the view plane; if X lies along the view direction
            // this gives zero, and TextLine is left null.
            Vector3 rotationOfCleats = _is3dView ? Basis.X.Normalize() : Basis.X.DirectionInPlane(_viewPlane);
            definition.TextLine = rotationOfCleats.AsXYZ().IsAlmostEqualTo(XYZ.Zero) ? null : rotationOfCleats.AsXYZ().ToLineUnbound(Basis.Origin.AsXYZ());
        }

        public DimensionBuilder_Straight_Revit(IEnumerable<BIMProElement_Revit> elementsToDimension, IDimensionRule dimensionOptions, SketchableView sketchableView, BIMProElementPool elementPool) : base(elementsToDimension, dimensionOptions, sketchableView, elementPool)
        {
            VectorBasis tempBasis = _elementsToDimension.OfType<BIMProElement_Revit>().FirstOrDefault(x => x.IsStraight)?.Basis;
            if (tempBasis == null)
            {
                // When groups tie in size, Aggregate keeps the earlier one, so groups of 3 and 3
                // give the first.
                tempBasis = new VectorBasis_Revit(_elementsToDimension.OfType<BIMProElement_Revit>().GroupByCollinearLine(elementPool)
                    .Aggregate((biggestSet, next) => next.Value.Count > biggestSet.Value.Count ? next : biggestSet).Key);
            }
            Basis = tempBasis;
        }

        

    }
}
