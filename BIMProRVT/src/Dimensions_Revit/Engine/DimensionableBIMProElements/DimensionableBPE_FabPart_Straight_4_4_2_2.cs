/*
 * Produces up to two point references for a straight fabrication part, one per selected end
 * connector, by pairing each connector's origin with the part's point geometry there. Curve
 * connectors are dropped first. References come out in the order of the two selected connectors.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Extensions;
using BradeLia.Revit.ElementDistillation;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_FabPart_Straight_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        #region Public Methods

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var dimensionableReferences = new List<DimensionableReference_4_4_2_2>();

            // Only non-curve connectors take part; with none, the list stays empty and no
            // reference is added.
            var _connectors = SortedConnectors
                .Where(conn => conn.ConnectorType != ConnectorType.Curve)
                .ToList();
            var _coord1 = _connectors?.FirstOrDefault()?.Origin;

            var _fabConnMgr = Straight.GetConnectorManager();

            Connector _connector1 = null;
            Connector _connector2 = null;

            // Orders the ends by distance from _coord1, the first connector's origin. With A, B, C
            // in order, A becomes _connector1 at distance 0 and no later connector is closer. Each
            // later connector replaces _connector2 in turn, so C ends there.
            foreach (var _conn in _connectors)
            {
                if (_connector1 == null)
                    _connector1 = _conn;
                else if (_connector1.Origin.DistanceTo(_coord1) <= _conn.Origin.DistanceTo(_coord1))
                    _connector2 = _conn;
                else
                {
                    _connector2 = _connector1;
                    _connector1 = _conn;
                }
            }

            // _connector1's reference is always first in the returned list, followed by
            // _connector2's when there is one.
            if (_connector1 != null) dimensionableReferences.Add(getDimensionableReferenceByConnector(Straight,_connector1));
            if (_connector2 != null) dimensionableReferences.Add(getDimensionableReferenceByConnector(Straight,_connector2));
            return dimensionableReferences;
        }

        /// <summary>
        /// Builds one reference from the point in straight's geometry at the connector's origin;
        /// shape and size come from the same connector.
        /// </summary>
        private DimensionableReference_4_4_2_2 getDimensionableReferenceByConnector(FabricationPart straight, Connector _connector1)
        {
            var _dimensionableReference = new DimensionableReference_4_4_2_2
            {
                DimensionableBPE_Builder = nameof(DimensionableBPE_FabPart_Straight_4_4_2_2)
            };
            var _connectorPointGeometry = GeometryUtils_4_4_2_2.GetPointByCoord(straight, _connector1.Origin);
            _dimensionableReference.Reference = _connectorPointGeometry.Reference.ConvertToLongReference(straight);
            _dimensionableReference.Coord = _connector1.Origin;
            _dimensionableReference.GeometryObject = _connectorPointGeometry;
            _dimensionableReference.Shape = _connector1.Shape;
            SetReferenceWidthHeightOrDiameterByShape(_dimensionableReference, _connector1);
            return _dimensionableReference;
        }
        #endregion

        #region Public Properties

        //Revit Family Instances
        public FabricationPart Straight { get;set; }

        #endregion

        #region Constructors

        internal DimensionableBPE_FabPart_Straight_4_4_2_2(BIMProElement_Revit bpElement) : base(bpElement)
        {
            // Straight is null when the element is not a FabricationPart.
            Straight = BIMProElement.Element as FabricationPart;
        }

        #endregion
    }//End Class DimensionableBPE_FabPart_Straight_4_4_2_2
}
