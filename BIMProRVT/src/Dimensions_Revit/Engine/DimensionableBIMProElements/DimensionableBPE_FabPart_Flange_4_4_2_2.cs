/*
 * Picks one face of a fabrication flange to dimension to and wraps it as a single dimensionable
 * reference. GetDimensionReferences first works out which connector leads most directly to a
 * straight element and takes the position of another connector as the reference point. If that
 * fails, it falls back to mesh distances and then to the first connector. The chosen point is
 * passed with Flange to GeometryUtils_4_4_2_2.GetFlangeFacePoint, and the face found there
 * supplies the reference, coordinate and geometry object. The first connector supplies shape and
 * size.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// ==================================================================================================
    /// There are two part of a Flange on a valve that can be located and measured to. 
    /// One part is the pipe coupling.  This is the Dimensionable BIMProElement.  
    /// The other part is the Flange.  This is the Dimensionable Revit Element.
    ///
    /// This Dimensionable BIMProElement exists to find the Revit element that is the Flange, a Fabrication 
    /// part, and generate a list of DimensionableReferences for the face of the bounding mesh.
    /// ==================================================================================================
    /// </summary>
    internal class DimensionableBPE_FabPart_Flange_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        #region Private Members

        /// <summary>
        /// Pool that getSortedConnectorDatas reads the connectors from; set once by the
        /// constructor.
        /// </summary>
        private BIMProElementPool _elementPool;

        #endregion

        #region Public Methods

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();
            // Bound on traversal index that only shrinks: a connector wins only if a straight is
            // found at a smaller index than the best so far. For example, a straight at index 3
            // from the first connector sets the bound to 3. A straight at index 1 from the second
            // then sets it to 1 and makes the second connector the winner, while a tie at 3 keeps
            // the first.
            var connectorIdToIndexMax = 5;
            ConnectorData _connectorWithClosestPipe = null;
            var orderedConnectors = getSortedConnectorDatas(_elementPool);
            foreach (var _conn in orderedConnectors)
            {
                // Walks connected elements up to depth 5 from this connector; the ids are listed
                // so a straight's position can be looked up.
                var traversator = BradeLia.Traversal.Traversal.TraverseToDepth(_conn, 5);
                var traversalIds = traversator.Select(p => p.Id).ToList();
                foreach (var _bpe in traversator)
                {
                    if (traversator.IndexOf(_bpe) >= connectorIdToIndexMax) break;
                    if ((_bpe as BIMProElement_Revit).IsStraight)
                    {
                        connectorIdToIndexMax = traversalIds.IndexOf(_bpe.Id);
                        _connectorWithClosestPipe = _conn;
                        break;
                    }
                }
            }

            Vector3? _prospectiveRefPoint = null;
            if (_connectorWithClosestPipe != null)
            {
                // The reference point comes from the first connector whose Id differs from the
                // winner's.
                var _otherConnector = orderedConnectors.FirstOrDefault(p => p.Id != _connectorWithClosestPipe.Id);
                if (_otherConnector != null)
                    _prospectiveRefPoint = _otherConnector.VectorCoordinate;
            }

            if (!_prospectiveRefPoint.HasValue)
            {
                // Fallback: for each connector, the largest distance to any vertex of the flange's
                // meshes.
                var _flangeVertices = GeometryUtils_4_4_2_2.GetMeshes(Flange)
                    .SelectMany(p => p.Vertices)
                    .ToList();
                var _connIdToMaxDist = new Dictionary<int, double>();

                foreach (var _conn in orderedConnectors)
                {
                    if (!_connIdToMaxDist.ContainsKey(_conn.Id))
                        _connIdToMaxDist.Add(_conn.Id, 0);
                    foreach (var _face in _flangeVertices)
                    {
                        var dist = ScalarFunctions.DistanceTo(_conn.VectorCoordinate, XyzExtensions.AsVector3(_face, 9));
                        if (dist > _connIdToMaxDist[_conn.Id]) _connIdToMaxDist[_conn.Id] = dist;
                    }
                }


                // A connector is chosen only when the first and last maxima differ by more than
                // 1e-09. Equal maxima leave the point unset for the next fallback.
                if (_connIdToMaxDist.Count > 0 && Math.Abs(_connIdToMaxDist.First().Value - _connIdToMaxDist.Last().Value) > 1e-09)
                {
                    // The largest maximum wins: with maxima 0.4 and 0.7, the 0.7 connector is
                    // used.
                    var _closestConnId = _connIdToMaxDist
                        .OrderByDescending(p => p.Value)
                        .Select(p => p.Key)
                        .FirstOrDefault();
                    var _closestConn = orderedConnectors.FirstOrDefault(p => p.Id == _closestConnId);
                    _prospectiveRefPoint = _closestConn.VectorCoordinate;
                }
            }

            if (!_prospectiveRefPoint.HasValue)
            {
                // Last fallback is the first connector; with no connectors the point stays null
                // and Vector3.Zero is passed below.
                _prospectiveRefPoint = orderedConnectors.FirstOrDefault()?.VectorCoordinate;
            }

            var _flangeFacePoint = GeometryUtils_4_4_2_2.GetFlangeFacePoint(Flange, (_prospectiveRefPoint ?? Vector3.Zero).AsXYZ());
            var dimensionableReference = new DimensionableReference_4_4_2_2
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Flange_4_4_2_2)
            };
            dimensionableReference.Reference = _flangeFacePoint.Reference.ConvertToLongReference(Flange);
            dimensionableReference.Coord = _flangeFacePoint.Coord;
            dimensionableReference.GeometryObject = _flangeFacePoint;

            var _firstConn = orderedConnectors.FirstOrDefault();
            if (_firstConn != null)
            {
                // Shape is held as a string on the connector data; if it does not parse as
                // ConnectorProfileType, the reference keeps its default Shape.
                if (Enum.TryParse<ConnectorProfileType>(_firstConn.Shape, out var shape))
                {
                    dimensionableReference.Shape = shape;
                }

                // Size comes from the underlying Revit connector; when the data is not
                // ConnectorData_Revit, null is passed.
                SetReferenceWidthHeightOrDiameterByShape(dimensionableReference, (_firstConn as ConnectorData_Revit)?.Connector);
            }
                
            if(dimensionableReference !=  null)
                dimensionableReferences.Add(dimensionableReference);
            return dimensionableReferences;
        }
        #endregion



        #region Public Properties

        //Revit Family Instances
        public FabricationPart Flange { get; set;}

        #endregion

        #region Constructors

        /// <summary>
        /// Flange is null when the element is not a FabricationPart.
        /// </summary>
        internal DimensionableBPE_FabPart_Flange_4_4_2_2(BIMProElement_Revit bpElement, BIMProElementPool elementPool) : base(bpElement)
        {
            _elementPool = elementPool;
            Flange = BIMProElement.Element as FabricationPart;
        }

        #endregion
       

    }//End Class DimensionableBPE_FabPart_Flange_4_4_2_2


}
