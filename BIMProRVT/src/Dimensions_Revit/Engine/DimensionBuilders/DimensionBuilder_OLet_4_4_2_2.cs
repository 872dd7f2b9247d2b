/*
 * Builds dimension definitions that tie oLet fittings to the straight they sit on, as a subclass
 * of the shared builder whose overridden hooks supply the definitions, plane, element line and
 * text offset direction. buildEmptyDimensionDefinitions runs getDimensionablePair. That method
 * stores the first straight and every oLet in fields, then builds definitions according to the
 * rule's StraightEndToDimension value: either one combined definition, or one oLet-to-straight
 * pair per oLet. DefinePlane and DefineElementLine read the stored straight, so the definitions
 * must be built before those hooks run. An oLet with no curve connection has its reference point
 * family instance moved onto the straight's location line before it is paired.
 */
using Dimensions;
using Dimensions.DimensionRules;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionBuilders
{
    /// <summary>
    /// Basis is fixed at construction, while the straight and oLet fields stay null until
    /// getDimensionablePair runs.
    /// </summary>
    internal class DimensionBuilder_OLet_4_4_2_2 : IDimensionBuilder_4_4_2_2
    {
        private BIMProElement_Revit _dimensionedStraight;
        private List<BIMProElement_Revit> _oLets;
        private bool preferHorizontal => !straightIsVertical;
        /// <summary>
        /// True when the basis X axis lies within 1 degree of global Z, so the straight runs
        /// vertically; preferHorizontal is simply its negation.
        /// </summary>
        private bool straightIsVertical => Basis.X.AsXYZ().IsParallelTo(Autodesk.Revit.DB.XYZ.BasisZ, new Angle("1 deg")[AngleUnits.Radians]);

        public VectorBasis Basis { get; }
        public DimensionRule_OLets_4_4_2_2 Rule { get; }

        public DimensionBuilder_OLet_4_4_2_2(
            IEnumerable<BIMProElement_Revit> elementsToDimension,
            DimensionRule_OLets_4_4_2_2 rule,
            SketchableView_4_4_2_2 sketchableView,
            Autodesk.Revit.DB.Document doc,
            BIMProElementPool elementPool) : base(elementsToDimension, rule, sketchableView, doc, elementPool)
        {
            Rule = rule;
            // Takes the basis of the first straight. With no straight, it groups the elements by
            // collinear line and builds a basis from the key of the largest group. Because the
            // comparison is strict, a tie keeps the earlier group, and Aggregate with no seed
            // throws if there are no groups at all.
            Basis = _elementsToDimension.FirstOrDefault(x => x.IsStraight)?.Basis
                ?? new VectorBasis_Revit(_elementsToDimension.GroupByCollinearLine(ElementPool)
                    .Aggregate((biggestSet, next) => next.Value.Count > biggestSet.Value.Count ? next : biggestSet).Key);
        }

        protected override List<DimensionDefinition_4_4_2_2> buildEmptyDimensionDefinitions()
        {
            return getDimensionablePair();
        }

        protected override void DefineDimensionableReferences(DimensionDefinition_4_4_2_2 definition)
        {
            // Not used.
        }

        protected override void DefinePlane(DimensionDefinition_4_4_2_2 definition)
        {
            // The normal is the straight's X axis crossed with global Y. That product is zero when
            // X is parallel to Y, so global X is used instead. Example: X = (1,0,0) gives (0,0,1),
            // while X = (0,1,0) gives zero and falls back to (0,1,0)×(1,0,0) = (0,0,-1).
            var firstNotAStraightNorma = Basis.X.AsXYZ().CrossProduct(Autodesk.Revit.DB.XYZ.BasisY);
            var planeNormal = (firstNotAStraightNorma != null && !firstNotAStraightNorma.IsAlmostEqualTo(Autodesk.Revit.DB.XYZ.Zero))
                ? firstNotAStraightNorma : Basis.X.AsXYZ().CrossProduct(Autodesk.Revit.DB.XYZ.BasisX);
            // Only 3D views get a plane through the straight's centre; other views reuse the view
            // plane. _dimensionedStraight is set by getDimensionablePair, so this hook must run
            // after the definitions are built.
            definition.Plane = _is3dView ? BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(planeNormal, _dimensionedStraight.CenterXYZ, false)
                : _viewPlane;
        }

        protected override void DefineElementLine(DimensionDefinition_4_4_2_2 definition)
        {
            // An unbound line through the straight's centre along its own X axis, so the
            // dimensions measure along the straight.
            definition.ElementLine = Autodesk.Revit.DB.Line.CreateUnbound(
                _dimensionedStraight.CenterXYZ,
                _dimensionedStraight.Basis.X.AsXYZ());
        }

        protected override void DefineTextLineToElementDirection(DimensionDefinition_4_4_2_2 definition)
        {
            // The tolerance is 1 degree in radians. If the plane's X axis runs along the element
            // line, text is offset along the plane's Y axis, otherwise along X. Example: an
            // element line along plane X yields YVec. Plane and ElementLine must already be set.
            Autodesk.Revit.DB.XYZ dir = definition.Plane.XVec.IsParallelTo(definition.ElementLine.Direction, 0.017453292519943295)
                ? definition.Plane.YVec : definition.Plane.XVec;
            definition.TextLineOffsetDirection = dir;
        }

        private List<DimensionDefinition_4_4_2_2> getDimensionablePair()
        {
            // Both fields are refreshed on every call and read later by DefinePlane and
            // DefineElementLine.
            _dimensionedStraight = _elementsToDimension.FirstOrDefault(x => x.IsStraight);
            _oLets = _elementsToDimension.Where(p => p.IsOLet).ToList();

            // Returns null, not an empty list, when there is no straight or it has no references,
            // so callers must handle null.
            if (_dimensionedStraight?.DimensionableReferences == null || _dimensionedStraight.DimensionableReferences.Count == 0)
                return null;

            // 1) Straight has olet, with both at end (olets are created at each end of straight)
            // 2) Straight has oLets, but only at one end (Olets are created from the same end of straight)
            // 3) Straight has oLet in the middle - Nearest point to be dimensioned
            switch (Rule.StraightEndToDimension)
            {
                case Dimensions.Common.Enumerations.DimensionedEndOfStraight.BothEnds:
                    return getBothEndsOletDefinition();
                case Dimensions.Common.Enumerations.DimensionedEndOfStraight.SameEnd:
                    return getSameEndOletDefinition();
                case Dimensions.Common.Enumerations.DimensionedEndOfStraight.NearestEnd:
                // Any value not listed above falls back to nearest-end pairing.
                default:
                    return getNearestEndOletDefinition();
            }
        }

        /// <summary>
        /// Gathers the first reference of each oLet that has references, then every reference of
        /// the straight, into one list. That list becomes a single definition anchored on the
        /// straight, so all oLets are dimensioned in one string.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> getBothEndsOletDefinition()
        {
            List<DimensionDefinition_4_4_2_2> dimensionDefinitions = [];
            List<DimensionableReference_4_4_2_2> dimensionableReferences = [];
            foreach (BIMProElement_Revit oLet in _oLets)
            {
                if (oLet.DimensionableReferences == null || oLet.DimensionableReferences.Count == 0)
                    continue;

                // Only the first reference of each oLet takes part.
                var oletReference = oLet.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();

                // overriding the reference of disconnected OLet with Nearest Point
                if (isDisconnectedOLet(oLet))
                    updateDiscconectedOletReferencePoint(oLet, _dimensionedStraight);

                // adding this to the dimable reference
                dimensionableReferences.Add(oletReference);
            }

            // Adding the Dimensionable referencs of DimensionedStraight to the list
            dimensionableReferences.AddRange(_dimensionedStraight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>());

            // If only the OLets are available without straight than we don't need to make those dimension
            if (dimensionableReferences.Any(x => x.Element.IsOLet) && !dimensionableReferences.Any(x => x.Element.IsStraight))
                return dimensionDefinitions;

            // Adding the collection of all available dimensionable reference to the dimension definition
            dimensionDefinitions.Add(new DimensionDefinition_4_4_2_2(_dimensionedStraight, dimensionableReferences, SketchableView)
            {
                DimensionBuilder = nameof(DimensionBuilder_OLet_4_4_2_2)
            });

            // This will do the dimensioning all at one time.  This should be all the needed dimensioning
            return dimensionDefinitions;
        }

        /// <summary>
        /// Makes one two-reference definition per oLet, always pairing it with the straight's first
        /// reference, whichever end the oLet is nearer.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> getSameEndOletDefinition()
        {
            List<DimensionDefinition_4_4_2_2> dimensionDefinitions = [];
            // Fetched once outside the loop because every pair shares it.
            var straightReference = _dimensionedStraight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().FirstOrDefault();
            foreach (BIMProElement_Revit oLet in _oLets)
            {
                if (oLet.DimensionableReferences == null || oLet.DimensionableReferences.Count == 0)
                    continue;
                var oletReference = oLet.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();

                // overriding the reference of disconnected OLet with Nearest Point
                if (isDisconnectedOLet(oLet))
                    updateDiscconectedOletReferencePoint(oLet, _dimensionedStraight);

                List<DimensionableReference_4_4_2_2> dimensionablePair = [
                    oletReference,
                    straightReference];

                // Each definition is anchored on the element that owns the straight reference.
                dimensionDefinitions.Add(new DimensionDefinition_4_4_2_2(straightReference.Element, dimensionablePair, SketchableView)
                {
                    DimensionBuilder = nameof(DimensionBuilder_OLet_4_4_2_2)
                });
            }

            return dimensionDefinitions;
        }

        /// <summary>
        /// Like the same-end case, but for each oLet it picks whichever end reference of the
        /// straight lies nearer.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> getNearestEndOletDefinition()
        {
            List<DimensionDefinition_4_4_2_2> dimensionDefinitions = [];

            foreach (BIMProElement_Revit oLet in _oLets)
            {
                if (oLet.DimensionableReferences == null || oLet.DimensionableReferences.Count == 0)
                    continue;

                var oletReference = oLet.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();

                // overriding the reference of disconnected OLet with Nearest Point
                if (isDisconnectedOLet(oLet))
                    updateDiscconectedOletReferencePoint(oLet, _dimensionedStraight);

                // Starts from the first reference and switches only when the last one is strictly
                // closer, so equal distances keep the first.
                var straightReference = _dimensionedStraight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();

                // Example: with straight references at 0 and 10 ft, an oLet at 7 ft is 3 ft from
                // the last and 7 ft from the first, so the last is taken; an oLet at 2 ft keeps
                // the first.
                if (oletReference.Coord.DistanceTo(_dimensionedStraight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last().Coord) <
                    oletReference.Coord.DistanceTo(straightReference.Coord))
                {
                    // If the oLet lies within the application's short curve tolerance of the last
                    // reference, the first reference is kept, so the pair does not collapse to a
                    // distance below that tolerance.
                    if (oletReference.Coord.DistanceTo(_dimensionedStraight
                        .DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last().Coord) <= _dimensionedStraight.Element.Document.Application.ShortCurveTolerance)
                    {
                        straightReference = _dimensionedStraight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().First();
                    }
                    else
                    {
                        straightReference = _dimensionedStraight.DimensionableReferences.OfType<DimensionableReference_4_4_2_2>().Last();
                    }
                }

                List<DimensionableReference_4_4_2_2> dimensionablePair = [
                    oletReference,
                    straightReference];

                dimensionDefinitions.Add(new DimensionDefinition_4_4_2_2(straightReference.Element, dimensionablePair, SketchableView)
                {
                    DimensionBuilder = nameof(DimensionBuilder_OLet_4_4_2_2)
                });
            }

            return dimensionDefinitions;
        }

        /// <summary>
        /// An oLet counts as disconnected when none of its connectors has a connected reference of
        /// Curve connector type, so an oLet with no connectors at all also counts as disconnected.
        /// </summary>
        private static bool isDisconnectedOLet(BIMProElement_Revit oLet)
        {
            ConnectorData_Revit broken = oLet.ConnectorDatas.OfType<ConnectorData_Revit>()
                .FirstOrDefault(p => p.Connector.AllRefs.Cast<Autodesk.Revit.DB.Connector>()
                .Any(q => q.ConnectorType == Autodesk.Revit.DB.ConnectorType.Curve));
            return broken == null;
        }

        /// <summary>
        /// Snaps the oLet's stored reference point family instance onto the straight's location
        /// line. It does nothing when the straight has no line location, when no matching reference
        /// point exists, or when the point already lies on the line. Moving the instance changes
        /// the document, so this must run inside an open Revit transaction.
        /// </summary>
        private void updateDiscconectedOletReferencePoint(BIMProElement_Revit olet, BIMProElement_Revit straight)
        {
            if (straight.Element.Location is not Autodesk.Revit.DB.LocationCurve straightLocation)
                return;
            Autodesk.Revit.DB.Line straightLine = straightLocation.Curve as Autodesk.Revit.DB.Line;
            if (straightLine == null)
                return;
            // Reference points are keyed as the oLet id, a bar, and the connector id; connectors
            // are tried in id order and the first key found wins.
            Dictionary<string, Autodesk.Revit.DB.FamilyInstance> refPts = FamilyUtils.GetReferencePoints(olet.Element.Document);
            // Trying to map ref pts as we'd have stored in the hash map if it were added by the app code
            // i.e. if it were added by the Instantiator.
            Autodesk.Revit.DB.FamilyInstance refPt = null;
            foreach (Autodesk.Revit.DB.Connector c in olet.Element.GetConnectorsSortedById())
            {
                string key = olet.Id + "|" + c.Id;
                if (refPts.ContainsKey(key))
                {
                    refPt = refPts[key];
                    break;
                }
            }
            if (refPt == null)
                return;
            Autodesk.Revit.DB.LocationPoint refPtLocation = refPt.Location as Autodesk.Revit.DB.LocationPoint;
            // Project gives the nearest point on the line, and the difference from the current
            // point is the move vector. Example: a point 0.5 ft beside the middle of a line along
            // world X moves 0.5 ft straight toward it.
            Autodesk.Revit.DB.XYZ newPt = straightLine.Project(refPtLocation.Point).XYZPoint;
            if (newPt.IsAlmostEqualTo(refPtLocation.Point))
                return;
            Autodesk.Revit.DB.XYZ vec = newPt - refPtLocation.Point;
            refPt.Location.Move(vec);
        }

    }
}
