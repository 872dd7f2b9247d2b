/*
 * Dimensions a straight pipe run end to end with a single definition. The constructor fixes a
 * vector basis from the first straight element, or else from the largest collinear group. That
 * basis drives the 3D plane normal, the element line and the choice between a horizontal and an
 * upright plane. getDimensionablePair drops fittings, hangers and shapes without references, finds
 * the two outermost shapes and takes one reference from each as the ends. The text side turns
 * toward an elbow's direction when such an elbow exists.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Extensions;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    internal class DimensionBuilder_Straight_4_4_2_2 : IDimensionBuilder_4_4_2_2
    {
        private VectorBasis Basis;

        private BIMProElement_Revit referenceElbow;

        /// <summary>
        /// This is recomputed on every read, because the property calls getPreferHorizontal each
        /// time.
        /// </summary>
        private bool preferHorizontal => getPreferHorizontal();

        private bool getPreferHorizontal()
        {
            // When the basis's upward direction is orthogonal to the view direction, false is
            // returned, so the outward direction becomes the 3D plane normal.
            var isInViewDirection = Basis.UpwardDirection.AsXYZ().IsOrthogonalTo(SketchableView.View.ViewDirection, 0.0026041666666666665);
            var isVertical = this.straightIsVertical;

            if (isInViewDirection) return false;
            
            // preferOffsetAwayFromElbows is constant true, so a vertical run prefers horizontal
            // only when some element's elbow direction has a Z component larger than 0.001 in
            // size; non-vertical runs always prefer it.
            if(isVertical)
            {
                if (this.preferOffsetAwayFromElbows)
                {
                    return _elementsToDimension.Any(x => Math.Abs(x.GetElbowDirection().Z) > 0.001);
                } else
                {
                    return false;
                }
            }
            
            return true;
        }


        private bool preferOffsetAwayFromElbows => true;
        /// <summary>
        /// A run counts as vertical when basis X lies within 1 degree of global Z.
        /// </summary>
        private bool straightIsVertical => this.Basis.X.AsXYZ().IsParallelTo(XYZ.BasisZ, new Angle("1 deg")[AngleUnits.Radians]);

        public DimensionBuilder_Straight_4_4_2_2(IEnumerable<BIMProElement_Revit> elementsToDimension, Dimensions.IDimensionRule_4_4_2_2 dimensionOptions, SketchableView_4_4_2_2 sketchableView, Autodesk.Revit.DB.Document doc, BIMProElementPool elementPool) : base(elementsToDimension, dimensionOptions, sketchableView, doc, elementPool)
        {
            // Without a straight element, the collinear group with the most members supplies the
            // line; ties keep the earlier group because the comparison is strict.
            Basis = _elementsToDimension.FirstOrDefault(x => x.IsStraight)?.Basis ?? new VectorBasis(_elementsToDimension.GroupByCollinearLine(ElementPool, false).Aggregate((biggestSet, next) => next.Value.Count > biggestSet.Value.Count ? next : biggestSet).Key);
        }

        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            var straightDefinition = getDimensionablePair();

            return new List<DimensionDefinition_4_4_2_2>() { straightDefinition };
        }

        /// <summary>
        /// Left empty because both end references are chosen in getDimensionablePair.
        /// </summary>
        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition) { }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            // In 3D the plane passes through the basis origin, with its normal taken from
            // get3DPlaneNormal.
            definition.Plane = _is3dView ? BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(get3DPlaneNormal(), Basis.Origin.AsXYZ(), true) : _viewPlane;
        }

        private XYZ get3DPlaneNormal()
        {
            // Taking the upward direction as normal gives a plane that is horizontal relative to
            // the run; otherwise the plane stands upright, facing outward.
            return preferHorizontal ? Basis.UpwardDirection.AsXYZ() : Basis.OutwardDirection.AsXYZ();
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            var lineDirection = _is3dView ? Basis.X.AsXYZ().Normalize() : Basis.X.AsXYZ().DirectionInPlane(_viewPlane);
            // When the direction comes out as zero, ElementLine stays null instead of a line being
            // built from it.
            definition.ElementLine = lineDirection.IsAlmostEqualTo(XYZ.Zero)
                ? null
                : lineDirection.ToLineUnbound(Basis.Origin.AsXYZ());
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            var direction = definition.Plane.XVec.IsParallelTo(definition.ElementLine.Direction) ? definition.Plane.YVec : definition.Plane.XVec;

            // An elbow whose two connector directions cross to a vector within 1 degree of the
            // plane normal bends within the dimension plane, so it is preferred; otherwise any
            // elbow is taken.
            var referenceShape = _elementsToDimension.FirstOrDefault(x => x.FormType == FormType.Elbow && x.ConnectorDatas_Revit.FirstOrDefault() is ConnectorData_Revit firstConnector && firstConnector.Direction.CrossProduct(x.ConnectorDatas_Revit.LastOrDefault().Direction).IsParallelTo(definition.Plane.Normal, new Angle("1 deg")[AngleUnits.Radians]))
                ?? _elementsToDimension.FirstOrDefault(x => x.FormType == FormType.Elbow);

            // The elbow direction is snapped to whichever parallel of the sideways axis it is
            // nearest and then put into the plane, so the text sits on the elbow's side.
            definition.TextLineOffsetDirection = referenceShape is not null && preferOffsetAwayFromElbows
                ? referenceShape.GetElbowDirection().GetNearestParallelDirection(direction).DirectionInPlane(definition.Plane)
                : direction.DirectionInPlane(definition.Plane);
        }

        private DimensionDefinition_4_4_2_2 getDimensionablePair()
        {
            // Untyped shapes, hangers, joints, couplings and olet or tap forms are never used as
            // dimension ends.
            var ignoreFormTypes = new HashSet<FormType>() { FormType.None, FormType.Hanger };

            foreach (var formType in Elements.FormTypes.JointFormTypes.Concat(Elements.FormTypes.CouplingFormTypes).Concat(Elements.FormTypes.OLetOrTapFormTypes))
            {
                ignoreFormTypes.Add(formType);
            }


            var shapesToDimension = new List<BIMProElement_Revit>();

            foreach (var shape in _elementsToDimension)
            {
                if (ignoreFormTypes.Contains(shape.FormType)) continue;
                if (shape.DimensionableReferences.Count == 0) continue;

                shapesToDimension.Add(shape);
            }

            DimensionableReference_4_4_2_2 leftRef = null;
            DimensionableReference_4_4_2_2 rightRef = null;
            BIMProElement_Revit owner = null;

            // A single shape must be a straight with at least two references; anything else yields
            // null.
            if (shapesToDimension.Count == 1)
            {
                var solo = shapesToDimension.First();
                if (!solo.IsStraight) return null;
                if (solo.DimensionableReferences.Count < 2) return null;
                // The reference furthest from the first one is one extreme, and the reference
                // furthest from that is the other, so the ends span the whole straight.
                leftRef = solo.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().GetFurthest(solo.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());
                rightRef = leftRef.GetFurthest(solo.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());
                owner = solo;
            }
            else if (shapesToDimension.Count > 1)
            {

                // The same two-pass search over shape centres picks the outermost shapes. For
                // example, with centres at x=4 (first shape), 0 (straight) and 10 (elbow), the
                // furthest from 4 is the elbow at 10, and the furthest from 10 is the straight at
                // 0.
                var firstPoint = shapesToDimension.First();
                var firstPointCandidate = BIMProElement_Revit.GetFurthest(shapesToDimension, firstPoint.CenterXYZ);
                var lastPointCandidate = BIMProElement_Revit.GetFurthest(shapesToDimension, firstPointCandidate.CenterXYZ);

                // A straight end contributes its reference furthest from the other extreme's first
                // reference; an elbow end contributes its reference closest to it.
                if (firstPointCandidate.IsStraight)
                {
                    leftRef = lastPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().GetFurthest(firstPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());
                    owner = firstPointCandidate;
                }
                else
                {
                    leftRef = lastPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().GetClosest(firstPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());
                }
                // When both extremes are straights, owner ends up as the last candidate.
                if (lastPointCandidate.IsStraight)
                {
                    rightRef = firstPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().GetFurthest(lastPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());
                    owner = lastPointCandidate;
                }
                else
                {
                    rightRef = firstPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().GetClosest(lastPointCandidate.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());
                }
            }
            else
            {
                // With no usable shapes, no definition is returned.
                return null;
            }

            // If neither extreme is straight, owner falls back to the first straight shape, and
            // stays null when there is none.
            owner ??= shapesToDimension.FirstOrDefault(p => p.IsStraight);

            return new DimensionDefinition_4_4_2_2(owner, new List<DimensionableReference_4_4_2_2>() { leftRef, rightRef }, SketchableView) { DimensionBuilder = nameof(DimensionBuilder_Straight_4_4_2_2) };
        }

    }
}
