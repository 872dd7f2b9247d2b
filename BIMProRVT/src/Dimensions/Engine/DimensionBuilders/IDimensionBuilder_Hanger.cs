using Creation;
using Dimensions.Common.Constants;
using Dimensions.Common.Interfaces;
using Dimensions.Utilities;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.CompilerServices;
using Autodesk.Revit.UI;
using ViewFrames;

namespace Dimensions.Engine.DimensionBuilders
{
    /// <summary>
    /// Measures from one end of the straight run to each hanger, bearer or fitting in the set, one
    /// dimension for each element.
    /// </summary>
    internal class IDimensionBuilder_Hanger : IDimensionBuilder
    {
        public BIMProElement DimensionedStraight { get; }



        /// <summary>
        /// With the offset-away-from-elbows setting on, any element whose elbow direction has a Z
        /// part above 0.001 makes the builder use the vertical plane normal.
        /// </summary>
        private bool preferVertical
        {
            get
            {
                if (preferOffsetAwayFromElbows)
                {
                    return _elementsToDimension.OfType<BIMProElement>().Any(x => Math.Abs(x.GetElbowDirection().Z)> 0.001);
                }
                else
                {
                    return false;
                }
            }
        }

        private bool preferOffsetAwayFromElbows
        {
            get
            {
                return true;
            }
        }

        public IDimensionBuilder_Hanger(IEnumerable<BIMProElement> elementsToDimension, IDimensionRule rule, SketchableView view, ObjectPool<ITraversable> elementPool) : base (elementsToDimension, rule, view, elementPool)
        {
            // Null when no element is straight; DefinePlane in a 3D view reads its centre and
            // basis, so it relies on the straight being found.
            DimensionedStraight = _elementsToDimension?.OfType<BIMProElement>().FirstOrDefault(x => x.IsStraight);
        }



        #region Abstract Implementation

        protected override List<DimensionDefinition> buildEmptyDimensionDefinitions()
        {
            return getDimensionablePairsHangers();
        }

        protected override void DefineDimensionableReferences(DimensionDefinition definition)
        {

        }

        protected override void DefinePlane(DimensionDefinition definition)
        {
            definition.Plane = _is3dView ? PlaneFunctions.CreatePlane_ByNormalAndOrigin(get3DPlaneNormal(), DimensionedStraight.Center.AsVector3().Value) : _viewPlane;
        }

        protected override void DefineTextLine(DimensionDefinition definition)
        {
            // Keeps the origin and direction already on the definition, so TextLine must be set
            // before this step or it throws.
            definition.TextLine = new InfiniteLine(definition.TextLine.Origin, definition.TextLine.Direction);
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            // When the plane's outward direction runs along the text, its upward direction is used
            // instead, so the offset always crosses the text line.
            Vector3 direction = PlaneFunctions.GetOutwardDirection(definition.Plane).IsParallelTo(definition.TextLine.Direction) ? PlaneFunctions.GetUpwardDirection(definition.Plane) : PlaneFunctions.GetOutwardDirection(definition.Plane);
            definition.TextLineOffsetDirection = direction.Negate();
        }


        private Vector3 get3DPlaneNormal()
        {
            // Crossing straight X with down gives a horizontal normal; for a vertical straight the
            // product is zero and basis Y is used instead.
            Vector3 normal = (-Vector3.UnitZ).CrossProduct(DimensionedStraight.Basis.X);
            normal = normal.IsAlmostEqualTo_Direction(Vector3.Zero) ? DimensionedStraight.Basis.Y : normal;
            normal = VectorFunctions.GetNearestParallelDirection(new Vector3(1, 1, 1), normal);
            // The second candidate lies perpendicular to both the first normal and the straight,
            // giving a plane that holds the straight on the other axis.
            Vector3 altNormal = normal.CrossProduct(DimensionedStraight.Basis.X);
            altNormal = altNormal.IsAlmostEqualTo_Direction(Vector3.Zero) ? DimensionedStraight.Basis.Y : altNormal;
            altNormal = VectorFunctions.GetNearestParallelDirection(new Vector3(1, 1, 1), altNormal);

            return preferVertical ? normal : altNormal;
        }

        #endregion

        #region Methods

        private List<DimensionDefinition> getDimensionablePairsHangers()
        {
            List<DimensionDefinition> dimensionableSets = new List<DimensionDefinition>();
            // Null or empty input gives no definitions.
            if (_elementsToDimension == null || _elementsToDimension.Count() == 0)
            {
                return dimensionableSets;
            }

            List<BIMProElement> Set = _elementsToDimension.OfType<BIMProElement>().ToList();
            IDimensionableReference StraightRef = null;
            BIMProElement StraightItem = null;

            // The first reference of the first and the last element are the two ends of the set; a
            // missing one falls back to the origin.
            Vector3 LeftPoint = (_elementsToDimension.FirstOrDefault()?.DimensionableReferences?.FirstOrDefault()?.Coord) ?? Vector3.Zero;
            Vector3 RightPoint = (_elementsToDimension.LastOrDefault()?.DimensionableReferences?.FirstOrDefault()?.Coord) ?? Vector3.Zero;
            // The straight must sit at one end of the set; with neither end straight, no
            // definitions are made.
            if (_elementsToDimension.OfType<BIMProElement>().FirstOrDefault()?.IsStraight ?? false)
            {
                StraightItem = _elementsToDimension.OfType<BIMProElement>().FirstOrDefault();
                // Both distances are measured to the far end so the straight's reference farthest
                // from the other elements becomes the shared start.
                float? leftDistance = StraightItem.DimensionableReferences.FirstOrDefault()?.Coord.DistanceTo(RightPoint);
                float? rightDistance = StraightItem?.DimensionableReferences.LastOrDefault()?.Coord.DistanceTo(RightPoint);
                // Take the straight's reference farthest from the other end
                if (leftDistance > rightDistance && leftDistance != null && rightDistance != null)
                {
                    StraightRef = GetDimensionableReferences(StraightItem).FirstOrDefault();
                }
                else
                {
                    StraightRef = GetDimensionableReferences(StraightItem).LastOrDefault();
                }
            }
            else if (_elementsToDimension.OfType<BIMProElement>().LastOrDefault()?.IsStraight ?? false)
            {
                StraightItem = _elementsToDimension.OfType<BIMProElement>().LastOrDefault();
                float? leftDistance = StraightItem.DimensionableReferences.FirstOrDefault()?.Coord.DistanceTo(LeftPoint);
                float? rightDistance = StraightItem.DimensionableReferences.LastOrDefault()?.Coord.DistanceTo(LeftPoint);

                // Take the straight's reference farthest from the other end
                if (leftDistance > rightDistance && leftDistance != null && rightDistance != null)
                {
                    StraightRef = GetDimensionableReferences(StraightItem).FirstOrDefault();
                }
                else
                {
                    StraightRef = GetDimensionableReferences(StraightItem).LastOrDefault();
                }
                // With the straight last, reversing puts the elements in order from the straight
                // outward.
                Set.Reverse();
            }
            
            if (StraightItem == null)
            {
                return dimensionableSets;
            }
            Set.Remove(StraightItem);

            foreach (BIMProElement element in Set)
            {
                IDimensionableReference epc = null;
                // Hangers and bearers use their first reference; other elements prefer a line
                // reference and fall back to the first.
                if (element.FormType == FormType.HangerBearer)
                {
                    epc = GetDimensionableReferences(element).FirstOrDefault();
                }
                else
                {
                    epc = GetDimensionableReferences(element).FirstOrDefault(x => x.GeometryObjectType.Equals(GeometryObjectTypes.Line, StringComparison.InvariantCultureIgnoreCase))
                        ?? GetDimensionableReferences(element).FirstOrDefault();
                }
                // Every definition shares StraightRef as its first reference; epc is null when the
                // element has no references, and the validity check then drops it.
                dimensionableSets.Add(new DimensionDefinition(element, new List<IDimensionableReference>() { StraightRef, epc }, SketchableView) { DimensionBuilder = nameof(IDimensionBuilder_Hanger) });
            }

            return dimensionableSets;
        }



        #endregion

    }
}
