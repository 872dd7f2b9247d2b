/*
 * Turns the points of a fabrication offset that lie in one plane through the first connector into
 * dimensionable references. The plane is chosen by counting the points on the basis' XZ plane and
 * on its XY plane, each within 0.001. The larger set wins, and a tie goes to the XY set. Each
 * chosen point takes shape and size from the connector whose end plane contains it, or from the
 * first connector otherwise.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_FabPart_Offset_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        #region Public Methods

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();
            // Needs at least one sorted connector, since First() throws on an empty list. The
            // first connector's Z axis and origin fix both candidate planes.
            var _plane = new VectorBasis_Revit(SortedConnectors.First().CoordinateSystem.BasisZ, (XYZ)null);
            var _planeBasis = new PlaneBasis_Revit(_plane, SortedConnectors.First().Origin);
            var _topPoints = GeometryUtils_4_4_2_2.GetPoints(Offset)
                .Where(x => x.Coord.IsOnPlane(_planeBasis.XZ, 0.001))
                .ToList();
            var _sidePoints = GeometryUtils_4_4_2_2.GetPoints(Offset)
                .Where(x => x.Coord.IsOnPlane(_planeBasis.XY, 0.001)).ToList();

            var _referencePoints = _topPoints.Count > _sidePoints.Count ? _topPoints : _sidePoints;

            foreach (var _point in _referencePoints)
            {
                // A point belongs to a connector when it lies within one thirty-second of an inch
                // of the plane through that connector's origin, normal to its Z axis.
                var _connector = SortedConnectors.Where(x => _point.Coord.IsOnPlane(PlaneExtensions.CreateByNormalAndOrigin_Safe(x.CoordinateSystem.BasisZ, x.Origin, false), BradeLia.Maths.Geometry.GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)).FirstOrDefault() ??
                                 SortedConnectors.FirstOrDefault();
                if (_connector != null)
                {
                    var _referencePointDimensionableReference = new DimensionableReference_4_4_2_2
                    {
                        DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Offset_4_4_2_2)
                    };
                    // One reference is added per chosen point, so the count matches the size of
                    // the larger plane set.
                    _referencePointDimensionableReference.Coord = _point.Coord;
                    _referencePointDimensionableReference.Shape = _connector.Shape;
                    _referencePointDimensionableReference.GeometryObject = _point;
                    _referencePointDimensionableReference.Reference = _point.Reference.ConvertToLongReference(Offset);
                    SetReferenceWidthHeightOrDiameterByShape(_referencePointDimensionableReference, _connector);
                    dimensionableReferences.Add(_referencePointDimensionableReference);
                }
            }
            return dimensionableReferences;
        }
        #endregion

        #region Public Properties

        //Revit Family Instances
        public FabricationPart Offset { get; set;}

        #endregion

        #region Constructors

        internal DimensionableBPE_FabPart_Offset_4_4_2_2(BIMProElement_Revit bpElement) : base(bpElement)
        {
            Offset = BIMProElement.Element as FabricationPart;
        }
        #endregion
      

    }//End Class DimensionableBPE_FabPart_Offset_4_4_2_2


}
