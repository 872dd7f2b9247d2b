/*
 * Builds hanger dimension definitions by pairing one straight element, taken from whichever end of
 * the element sequence is straight, with each of the other elements. The overrides fill in each
 * definition: two references set at construction, then a plane, an element line and a text offset
 * direction. The plane, line and text steps all read their geometry from the first straight
 * element in the set. In 3D views the plane normal comes from directions derived from that
 * straight's X basis; other views use the view's own plane.
 */
using Autodesk.Revit.DB;
using Dimensions;
using DocumentFormat.OpenXml;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    class DimensionBuilder_Hanger_4_4_2_2 : IDimensionBuilder_4_4_2_2
    {
        public BIMProElement_Revit DimensionedStraight { get; }

        public DimensionBuilder_Hanger_4_4_2_2(IEnumerable<BIMProElement_Revit> elementsToDimension, IDimensionRule_4_4_2_2 rule, SketchableView_4_4_2_2 view, Document doc, BIMProElementPool elementPool) : base(elementsToDimension, rule, view, doc, elementPool)
        {
            // Null when no element is straight, yet DefinePlane, get3DPlaneNormal and
            // DefineElementLine all read its center and basis, so they expect a straight to be
            // present.
            DimensionedStraight = _elementsToDimension.FirstOrDefault(x => x.IsStraight);
        }

        /// <summary>
        /// True only when some element's elbow direction has a Z component above 0.001 in
        /// magnitude, meaning a non-horizontal elbow; because preferOffsetAwayFromElbows is fixed
        /// to true, this check always runs.
        /// </summary>
        private bool preferVertical
        {
            get
            {
                if (preferOffsetAwayFromElbows)
                     return _elementsToDimension.Any(x => Math.Abs(x.GetElbowDirection().Z) > 0.001);
                return false;
            }
        }

        private bool preferOffsetAwayFromElbows
        {
            get => true;
        }
        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            return getDimensionablePairsHangers();
        }

        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition)
        {
        }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            // In 3D the plane passes through the straight's center with a normal from
            // get3DPlaneNormal; in other views the definition shares the view plane.
            definition.Plane = _is3dView ? (BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(get3DPlaneNormal(),DimensionedStraight.CenterXYZ)) : _viewPlane;

        }

        /// <summary>
        /// For a straight along X = (1,0,0), -Z × X gives dir1 = (0,-1,0), a horizontal normal, and
        /// dir1 × X gives dir2 = (0,0,1), a vertical one (both before snapping). A vertical
        /// straight makes a cross product zero, so Basis.Y is used instead. Vertical elbows select
        /// dir1, which gives a vertical plane containing the run; otherwise dir2 gives a horizontal
        /// one.
        /// </summary>
        private XYZ get3DPlaneNormal()
        {
            var dir1 = XYZ.BasisZ.Negate().CrossProduct(DimensionedStraight.Basis.X.AsXYZ());
            dir1 = dir1.IsAlmostEqualTo(XYZ.Zero) ? DimensionedStraight.Basis.Y.AsXYZ() : dir1;
            dir1 = new XYZ(1, 1, 1).GetNearestParallelDirection(dir1);
            var dir2 = dir1.CrossProduct(DimensionedStraight.Basis.X.AsXYZ());
            dir2 = dir2.IsAlmostEqualTo(XYZ.Zero) ? DimensionedStraight.Basis.Y.AsXYZ() : dir2;
            dir2 = new XYZ(1, 1, 1).GetNearestParallelDirection(dir2);

            if (!preferVertical)
                return dir2;
            return dir1;
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            // An unbound line, so the element line is not limited to the straight's own length.
            definition.ElementLine = Line.CreateUnbound(DimensionedStraight.CenterXYZ, DimensionedStraight.Basis.X.AsXYZ());
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            // Plane X is used unless it lies within one degree of the element line, in which case
            // plane Y is used, so the text offset never runs along the element; the chosen axis is
            // then negated.
            var textDir = definition.Plane.XVec.IsParallelTo(definition.ElementLine.Direction, BradeLia.Maths.Constants.OneDegree_Radians) ? definition.Plane.YVec : definition.Plane.XVec;
            definition.TextLineOffsetDirection = textDir.Negate();
        }

        /// <summary>
        /// Yields no definitions unless the first or last element is straight. That element becomes
        /// the head, and its end reference farthest from the first reference of the element at the
        /// opposite end becomes the shared datum. Example: head references at 0 and 10 and a far
        /// reference at 12 give distances 12 and 2, so the reference at 0 is chosen. Each remaining
        /// element then yields one definition.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> getDimensionablePairsHangers()
        {
            List<DimensionDefinition_4_4_2_2> result = new List<DimensionDefinition_4_4_2_2>();

            if (_elementsToDimension == null || _elementsToDimension.Count() == 0)
                return result;
            var elements = _elementsToDimension.ToList();

            DimensionableReference_4_4_2_2 otherRef = null;
            BIMProElement_Revit head = null;

            if (_elementsToDimension.First().IsStraight)
            {
                head = _elementsToDimension.First();
                if (head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().Coord
                    .DistanceTo(_elementsToDimension.Last().DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().Coord) >
                    head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last().Coord
                    .DistanceTo(_elementsToDimension.Last().DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().Coord))
                    otherRef = head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                else otherRef = head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last();
            }
            else if (_elementsToDimension.Last().IsStraight)
            {
                head = _elementsToDimension.Last();
                if (head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().Coord
                    .DistanceTo(_elementsToDimension.First().DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().Coord) >
                    head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last().Coord
                    .DistanceTo(_elementsToDimension.First().DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First().Coord))
                    otherRef = head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                else otherRef = head.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last();
                // Reversing puts the head first, so the remaining elements are visited starting
                // from the head's end of the run.
                elements.Reverse();
            }
            if (head == null)
                return result;
            elements.Remove(head);

            foreach (var otherEl in elements)
            {
                DimensionableReference_4_4_2_2 theRef = null;
                
                // Hanger bearers use their first reference; other elements prefer a reference
                // built on a Line and fall back to the first. Every element is expected to have at
                // least one such reference.
                if (otherEl.FormType == FormType.HangerBearer)
                {
                    theRef = otherEl.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                }
                else
                {
                    theRef = otherEl.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().FirstOrDefault(p => p.GeometryObject is Autodesk.Revit.DB.Line);
                    if (theRef == null)
                        theRef = otherEl.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                }
                // Every definition starts from the same head reference, so all dimensions in the
                // set measure from one datum.
                result.Add(new DimensionDefinition_4_4_2_2(otherEl, new List<DimensionableReference_4_4_2_2>() { otherRef, theRef }, SketchableView) { DimensionBuilder = nameof(DimensionBuilder_Hanger_4_4_2_2) });
            }
            return result;
        }
      
    }
   }
