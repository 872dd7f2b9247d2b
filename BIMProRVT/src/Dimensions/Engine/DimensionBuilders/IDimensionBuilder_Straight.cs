/*
 * Finds the two outermost references of a run of straights and fittings, and sets the plane and
 * text offset for that dimension. getDimensionablePair drops joints, couplings, olets, taps,
 * hangers, untyped elements and any element without references. It then takes end references from
 * one straight, or from the two remaining elements farthest apart. The 3D plane normal and the
 * orientation checks read the Basis, which callers must assign. The text offset also depends on
 * whether an elbow turns within the view.
 */
using BradeLia.Common.Enumerations;
using Dimensions.Utilities;
using Elements;
using BradeLia.Common;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using Creation;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Numerics;

namespace Dimensions.Engine.DimensionBuilders
{
    internal abstract class IDimensionBuilder_Straight : IDimensionBuilder
    {
        private BIMProElement referenceElbow;

        /// <summary>
        /// The constructor does not set this; DefinePlane and the orientation checks read it, so it
        /// must be assigned before them.
        /// </summary>
        internal VectorBasis Basis { get; set; }

        public IDimensionBuilder_Straight(IEnumerable<BIMProElement> elementsToDimension, IDimensionRule rule, ViewFrames.SketchableView sketchableView, ObjectPool<ITraversable> elementPool)
            : base(elementsToDimension, rule, sketchableView, elementPool)
        {
        }

        protected override void DefineDimensionableReferences(DimensionDefinition definition)
        {
        }

        /// <summary>
        /// 3D views get a plane through Basis.Origin; other views reuse the view plane.
        /// </summary>
        protected override void DefinePlane(DimensionDefinition definition) => 
            definition.Plane = _is3dView ? PlaneFunctions.CreatePlane_ByNormalAndOrigin(get3DPlaneNormal(), Basis.Origin) : _viewPlane;

        /// <summary>
        /// Gives the upward normal when a horizontal layout is preferred, and the outward normal
        /// otherwise.
        /// </summary>
        private Vector3 get3DPlaneNormal()
        {
            if (!preferHorizontal)
            {
                return Basis.OutwardDirection;
            }
            return Basis.UpwardDirection;
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition definition)
        {
            // The starting offset is the view plane's upward direction if the text line runs along
            // the view direction within 0.1 degree, else its outward direction.
            var upDir = definition.TextLine.Direction.IsParallelTo(definition.SketchableView.ViewDirection, 0.1 * Math.PI / 180) ?
                PlaneFunctions.GetUpwardDirection(definition.SketchableView.Plane) :
                PlaneFunctions.GetOutwardDirection(definition.SketchableView.Plane);

            // Prefers an elbow whose first and last connector directions cross to a vector within
            // 1 degree of the view plane normal, that is, one turning inside the view. Otherwise
            // any elbow is taken.
            var elbow = _elementsToDimension.OfType<BIMProElement>().FirstOrDefault(x => 
                {
                    if (x.FormType == FormType.Elbow)
                    {
                        var connectorData = x.ConnectorDatas.FirstOrDefault();

                        if (connectorData is null)
                        {
                            return false;
                        }

                        return VectorFunctions.CrossProduct(connectorData.VectorDirection, x.ConnectorDatas.LastOrDefault()?.VectorDirection ?? Vector3.Zero).IsParallelTo(definition.SketchableView.Plane.Normal, new Angle("1 deg")[AngleUnits.Radians]);
                    }
                    return false;
                }) ?? _elementsToDimension.OfType<BIMProElement>().FirstOrDefault(x => x.FormType == FormType.Elbow);


            // With an elbow, the offset follows the direction parallel to the elbow direction that
            // is nearest upDir, projected into the view plane. Without one, upDir is projected
            // into the plane.
            definition.TextLineOffsetDirection = elbow is not null && preferOffsetAwayFromElbows ?
                PlaneFunctions.DirectionInPlane(VectorFunctions.GetNearestParallelDirection(elbow.GetElbowDirection(), upDir), definition.SketchableView.Plane) :
                PlaneFunctions.DirectionInPlane(upDir, definition.SketchableView.Plane);
        }

        private bool getPreferHorizontal()
        {
            // Returns false whenever the Basis up direction is orthogonal to the view direction
            // within 1e-3; otherwise non-vertical straights give true.
            if (!Basis.UpwardDirection.IsOrthogonalTo(SketchableView.ViewDirection, 1e-3))
            {
                if (straightIsVertical)
                {
                    if (preferOffsetAwayFromElbows)
                    {
                        // A vertical straight turns horizontal only if some element's elbow
                        // direction has a Z component above 1e-3.
                        return _elementsToDimension.Any(x => Math.Abs(x.GetElbowDirection().Z) > 1e-3);
                    }
                    return false; // Default to vertical as it's the remaining option 
                }

                return true;
            }

            return false;
        }

        private bool preferHorizontal => getPreferHorizontal();

        /// <summary>
        /// Fixed to true, so the elbow-based choices above always apply.
        /// </summary>
        private bool preferOffsetAwayFromElbows => true;

        /// <summary>
        /// True when Basis.X lies within 1 degree of global Z.
        /// </summary>
        private bool straightIsVertical => Basis.X.IsParallelTo(Vector3.UnitZ, new Angle("1 deg")[AngleUnits.Radians]);

        internal (IDimensionableReference None, IDimensionableReference Start0, ViewFrames.SketchableView SketchableView, BIMProElement Element)? getDimensionablePair()
        {
            // Elements of these form types are left out of the end search, as are any without
            // references.
            var judgmentExclusionList = new HashSet<FormType>
                {
                    FormType.None,
                    FormType.Hanger,
                };

            foreach (var formType in (FormType[])[.. FormTypes.JointFormTypes, .. FormTypes.CouplingFormTypes, .. FormTypes.OLetOrTapFormTypes])
            {
                judgmentExclusionList.Add(formType);
            }

            var bimProElements = new List<BIMProElement>();
            foreach (var bimProElement in _elementsToDimension)
            {
                if (!judgmentExclusionList.Contains(bimProElement.FormType) && bimProElement.DimensionableReferences.Count() != 0)
                {
                    bimProElements.Add(bimProElement);
                }
            }

            IDimensionableReference dimensionableReference1 = null;
            IDimensionableReference dimensionableReference2 = null;
            BIMProElement formToPull = null;
            // A single element must be a straight with at least two references, and two
            // furthest-from lookups give its extremes. References at 0, 4 and 10 yield 10,
            // furthest from 0, then 0, furthest from 10.
            if (bimProElements.Count == 1)
            {
                var element = bimProElements.FirstOrDefault();
                if (!element.IsStraight)
                {
                    return null;
                }
                if (element.DimensionableReferences.Count() < 2)
                {
                    return null;
                }
                var dimensionableReferences = GetDimensionableReferences(element);
                dimensionableReference1 = DimensionableReference.GetFurthest(dimensionableReferences.FirstOrDefault(), dimensionableReferences);
                dimensionableReference2 = DimensionableReference.GetFurthest(dimensionableReference1, dimensionableReferences);
                formToPull = element;
            }
            else if (bimProElements.Count > 1)
            {
                // With several elements, other is the element farthest from the first one's
                // center, and next is the element farthest from other, giving the two ends of the
                // run.
                var centre = bimProElements.FirstOrDefault();
                var other = BIMProElement.GetFurthest(bimProElements, centre.Center.AsVector3().Value);
                var next = BIMProElement.GetFurthest(bimProElements, other.Center.AsVector3().Value);
 
                
                var otherReferences = GetDimensionableReferences(other);
                var nextReferences = GetDimensionableReferences(next);

                // At a straight end the outer reference is taken, furthest from the opposite
                // element's first reference; at a fitting end, the reference closest to it is
                // taken.
                if (other.IsStraight)
                {
                    dimensionableReference1 = DimensionableReference.GetFurthest(nextReferences.FirstOrDefault(), otherReferences);
                    formToPull = other;
                }
                else
                {
                    dimensionableReference1 = DimensionableReference.GetClosest(nextReferences.FirstOrDefault(), otherReferences);
                }

                // When both ends are straights, next overrides other as the element to pull.
                if (next.IsStraight)
                {
                    dimensionableReference2 = DimensionableReference.GetFurthest(otherReferences.FirstOrDefault(), nextReferences);
                    formToPull = next;
                }
                else
                {
                    dimensionableReference2 = DimensionableReference.GetClosest(otherReferences.FirstOrDefault(), nextReferences);
                }
                // Falls back to any straight in the set; formToPull stays null if there is none.
                if (formToPull is null)
                {
                    formToPull = bimProElements.FirstOrDefault(p => p.IsStraight);
                }
            }
            else
            {
                // No qualifying element leaves nothing to dimension.
                return null;
            }

            return (dimensionableReference1, dimensionableReference2, SketchableView, formToPull);
        }
    }
}
