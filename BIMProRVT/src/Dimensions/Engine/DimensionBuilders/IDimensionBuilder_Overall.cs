/*
 * Base for overall dimensions: it adds no references of its own and only decides which way the
 * text line is offset.
 */
using BradeLia.Common.Interfaces;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using Creation;
using System;
using System.Collections.Generic;

namespace Dimensions.Engine.DimensionBuilders
{
    internal abstract class IDimensionBuilder_Overall : IDimensionBuilder
    {
        public IDimensionBuilder_Overall(IEnumerable<Elements.BIMProElement> elementsToDimension, IDimensionRule rule, ViewFrames.SketchableView sketchableView, ObjectPool<BradeLia.Data.ITraversable> elementPool) : base(elementsToDimension, rule, sketchableView, elementPool)
        {
        }

        protected override void DefineDimensionableReferences(DimensionDefinition definition) { }
        /// <summary>
        /// The offset is the plane's outward direction, swapped for its upward direction when
        /// outward lies within 0.1 degree of the text line, so the text never shifts along its own
        /// line.
        /// </summary>
        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            var direction = PlaneFunctions.GetOutwardDirection(definition.Plane).IsParallelTo(definition.TextLine.Direction, 0.1 * Math.PI / 180) ? 
                PlaneFunctions.GetUpwardDirection(definition.Plane) :
                PlaneFunctions.GetOutwardDirection(definition.Plane); 
            definition.TextLineOffsetDirection = direction;
        }
    }
}
