/*
 * Adapts the generic dimension definition to Revit types by converting XYZ, Line and Plane values
 * to and from the numeric vectors, segments and planes that the base class stores. Setting the
 * Revit Dimension mirrors its curve into the base and also takes the application's short-curve
 * tolerance. The base holds the reference list, so LeftReference and RightReference are its first
 * and last Revit entries.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Dimensions;
using Dimensions.Common.Constants;
using Dimensions.Common.Enumerations;
using Dimensions.UI;
using ObroLix.HELPERS;
using BradeLia.Maths;
using ObroLix.HELPERS.Creation;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using Elements;
using BradeLia.Common.Interfaces;
using ViewFrames;
using BradeLia.Revit.Extensions;
using ViewFrames_Revit.Views;
using ViewUtils = ViewFrames_Revit.Views.ViewUtils;

namespace Dimensions_Revit
{
    // We don't don't actually create the dimensions, but a dimension definition for our creator to use
    internal class DimensionDefinition_Revit : DimensionDefinition
    {
        private Dimension _dimension;
        private Line _textLine;
        #region Properties

        public XYZ ViewUpDirection
        {
            get => SketchableView.UpDirection.AsXYZ();
            set => ViewUpDirection.AsVector3();
        }

        public XYZ ViewRightDirection
        {
            get => SketchableView.RightDirection.AsXYZ();
            set => ViewRightDirection.AsVector3();
        }

        public XYZ TextLineOffsetDirection
        {
            get => base.TextLineOffsetDirection.AsXYZ();
            set => base.TextLineOffsetDirection = value.AsVector3();
        }

        public Dimension Dimension
        {
            get => _dimension;
            protected set
            {
                _dimension = value;
                // A bound line becomes a segment between its two end points, and an unbound line
                // becomes an infinite line through its origin along its direction. Any other curve
                // kind clears the base dimension.
                if (_dimension.Curve is Line line)
                {
                    if (line.IsBound)
                    {
                        base.Dimension = new LineSegment(line.GetEndPoint(0).AsVector3(), line.GetEndPoint(1).AsVector3());
                    }
                    else
                    {
                        base.Dimension = new InfiniteLine(line.Origin.AsVector3(), line.Direction.AsVector3());
                    }
                }
                else
                {
                    base.Dimension = null;
                }
                ShortCurveTolerance = _dimension.Document.Application.ShortCurveTolerance;
            }
        }

        public List<DimensionableReference_Revit> LeftToRightReferences
        {
            // Each read builds a new filtered list and drops base entries of other types, so
            // adding to the returned list does not change the definition.
            get => base.LeftToRightReferences?.OfType<DimensionableReference_Revit>().ToList();
            set => base.LeftToRightReferences = value.OfType<IDimensionableReference>().ToList();
        }

        public void SetDimension(Dimension dimension)
        {
            Dimension = dimension;
        }

        /// <summary>
        /// With a single reference, left and right are the same entry; with no list, both are null.
        /// </summary>
        public DimensionableReference_Revit LeftReference => LeftToRightReferences?.FirstOrDefault();

        public DimensionableReference_Revit RightReference => LeftToRightReferences?.LastOrDefault();

        public BIMProElement_Revit DimensionedElement
        {
            get => base.DimensionedElement as BIMProElement_Revit;
            set => base.DimensionedElement = value;
        }

        internal Length ReferencePointEqualityTolerance { get; set; }

        #endregion Properties

        public double GetLengthInView(SketchableView sketchableView)
        {
            // Uses the stored plane when there is one, else a plane through the element's centre
            // that faces the view direction. Both end coordinates are projected onto that plane,
            // so only their in-plane separation counts: points 3 apart in the plane and 4 apart
            // along its normal give 3.
            var _Plane = Plane ?? PlaneExtensions.CreateByNormalAndOrigin_Safe(sketchableView.ViewDirection.AsXYZ(), DimensionedElement.CenterXYZ);
            return ViewUtils.ProjectOnto(_Plane, LeftReference.Coord).DistanceTo(ViewUtils.ProjectOnto(_Plane, RightReference.Coord));
        }

        public Line ElementLine { get; set; }

        public new Plane Plane
        {
            get => base.Plane.AsRevitPlane();
            set => base.Plane = value.AsNumericsPlane();
        }

        public Line TextLine
        {
            get
            {
                // The projection runs on every read, so the stored line stays as it was set and
                // the returned line follows the current plane.
                if (Plane != null)
                    return _textLine.ProjectIntoPlane_DoublePrecision(Plane);
                else
                    return _textLine;
            }
            set
            {
                _textLine = value;
                // The base keeps only an infinite line through the origin along the direction, so
                // a bound line's end points are not carried over.
                base.TextLine = new InfiniteLine(_textLine.Origin.AsVector3(), _textLine.Direction.AsVector3());
            }
        }

        #region Constructor

        public DimensionDefinition_Revit(
            BIMProElement_Revit dimensionedElement,
            List<DimensionableReference_Revit> dimensionableReferences,
            SketchableView sketchableView)
            : base (dimensionedElement, dimensionableReferences.OfType<IDimensionableReference>().ToList(), sketchableView)
        {
            // A new identifier is made for each instance, so two definitions built from the same
            // references still differ by Id.
            Id = System.Guid.NewGuid();
            SketchableView = sketchableView;
            DimensionedElement = dimensionedElement;
            LeftToRightReferences = dimensionableReferences;
        }

        #endregion Constructor

        public DimensionableReference_Revit GetDimensionableReference(Autodesk.Revit.DB.Reference reference, Document doc)
        {
            // Matches by comparing stable representation strings in the given document. An entry
            // whose Revit reference cannot be found compares as empty, and the method returns null
            // when nothing matches. GetReference searches geometry each time, so the scan repeats
            // that search for every entry.
            return LeftToRightReferences.FirstOrDefault(p =>
                (p.GetReference()?.ConvertToStableRepresentation(doc) ?? string.Empty).Equals(
                    reference.ConvertToStableRepresentation(doc)));
        }
    }
}
