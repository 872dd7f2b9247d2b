/*
 * Adapts hanger dimensioning to Revit elements by passing the elements, rule, view and element
 * pool to the hanger base builder, and adds no behaviour of its own.
 */
using Dimensions.Engine.DimensionBuilders;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using System.Collections.Generic;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Hanger_Revit : IDimensionBuilder_Hanger
    {

        public DimensionBuilder_Hanger_Revit(IEnumerable<BIMProElement_Revit> elementsToDimension, Dimensions.IDimensionRule rule, ViewFrames.SketchableView view, BIMProElementPool elementPool)
            : base(elementsToDimension, rule, view, elementPool) { }
    }
}
