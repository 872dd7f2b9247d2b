using Creation;
using Dimensions.Common.Constants;
using Dimensions.Utilities;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using ViewFrames;


namespace Dimensions.Engine.DimensionBuilders
{

    //Not all DimensionableElements we are going to come across will be a member so that they can be extended and defined into a proper dimension, because there may be unexpected dimesion definition required that we cannot have for, due to not having time to consider.
    //We want to first dimension the classified/identifiable elemnets withn a range using their knowledge
    //Classification should be done ahead of time, this area is for prescribing unknown positions that are not in important locations and going to the best location in relation to the other elements it belongs with
    internal abstract class IDimensionBuilder_Offset : IDimensionBuilder
    {
        public IDimensionBuilder_Offset(IEnumerable<BIMProElement> elementsToDimension, IDimensionRule rule, SketchableView view, ObjectPool<ITraversable> elementPool) : base(elementsToDimension, rule, view, elementPool)
        {
        }

        protected override void DefineDimensionableReferences(DimensionDefinition definition)
        {

        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            // Zero means no offset of the text line from the element line.
            definition.TextLineOffsetDirection = Vector3.Zero;
        }


        internal List<DimensionDefinition> getDimensionablePairOffset(IEnumerable<BIMProElement> set)
        {
            List<DimensionDefinition> dimensionableSets = new();
            if (set == null || !set.Any())
            {
                return dimensionableSets;
            }

            foreach (BIMProElement element in set)
            {
                if (element.IsOffset)
                {
                    // Only offset fittings with at least two references are dimensioned.
                    int DEF_count = element.DimensionableReferences?.Count() ?? 0;
                    if (DEF_count > 1)
                    {

                        List<ConnectorData> _connectors = element.ConnectorDatas;
                        // References at a connector point are dropped, so the dimension spans the
                        // offset across the fitting rather than its ends; when fewer than two
                        // remain, the validity check drops the definition.
                        IEnumerable<IDimensionableReference> DEF_pairs = GetDimensionableReferences(element).Where(
                            x => !_connectors.Any(y => y.VectorCoordinate.IsAlmostEqualTo_Point(x.Coord)));
                        DimensionDefinition definition = new(element, DEF_pairs.ToList(), SketchableView) { DimensionBuilder = nameof(IDimensionBuilder_Offset) };

                        dimensionableSets.Add(definition);
                    }

                }
            }

            return dimensionableSets;
        }
    }
}
