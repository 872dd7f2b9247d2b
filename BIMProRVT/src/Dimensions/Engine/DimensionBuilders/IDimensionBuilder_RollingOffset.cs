/*
 * An abstract dimension builder whose only member hands the elements, rule, view and element pool
 * to the base builder unchanged.
 */
using System.Collections.Generic;
using Elements;
using BradeLia.Common.Interfaces;
using BradeLia.Maths.Vectors;
using BradeLia.Data;
using BradeLia.Maths.Units;
using System.Numerics;
using Creation;

namespace Dimensions.Engine.DimensionBuilders
{
    /// <summary>
    /// Adds nothing to the base builder; rolling-offset behaviour is defined in subclasses.
    /// </summary>
    internal abstract class IDimensionBuilder_RollingOffset : IDimensionBuilder
    {
        /// <summary>
        /// The dimensionOptions argument goes to the base as its rule argument; this constructor
        /// checks and stores nothing itself before or after that call.
        /// </summary>
        public IDimensionBuilder_RollingOffset(IEnumerable<BIMProElement> elementsToDimension, IDimensionRule dimensionOptions, ViewFrames.SketchableView sketchableView, ObjectPool<ITraversable> elementPool) 
            : base(elementsToDimension, dimensionOptions, sketchableView, elementPool) 
        { 
        }
    }
}
