/*
 * Base for rectangular duct tap builders, exposing the rule typed as DimensionRule_Taps.
 */
using BradeLia.Common;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using Creation;
using System.Collections.Generic;
using System.Numerics;
using Dimensions.DimensionRules;

namespace Dimensions.Engine.DimensionBuilders
{
    internal abstract class IDimensionBuilder_RectangularDuctTap : IDimensionBuilder
    {
        /// <summary>
        /// When the base rule is not a DimensionRule_Taps, a new default instance is returned. A
        /// fresh one is made on every read, so changes made to it are not kept.
        /// </summary>
        public DimensionRule_Taps Rule => (base.Rule as DimensionRule_Taps) ?? new DimensionRule_Taps();


        public IDimensionBuilder_RectangularDuctTap(IEnumerable<Elements.BIMProElement> elementsToDimension, IDimensionRule rule, ViewFrames.SketchableView sketchableView, ObjectPool<BradeLia.Data.ITraversable> elementPool)
            : base(elementsToDimension, rule, sketchableView, elementPool)
        {
        }
    }
}
