/*
 * Gives a fabrication straight point references at its end connectors. Curve connectors are
 * dropped, and the rest are ranked by distance from the first of them. A private helper turns each
 * chosen connector into a reference, copying its coordinate, shape and size.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Constants;
using Dimensions.Engine.DimensionableBIMProElements;
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    class DimensionableBPE_Straight_FabPart_Revit: IDimensionableBIMProElement_Straight, IDimensionableBIMProElement_Revit
    {
        #region Constructors

        internal DimensionableBPE_Straight_FabPart_Revit(BIMProElement_Revit bpElement) : base(bpElement)
        {
            // Cast with as, so Straight is null when the element is not a FabricationPart.
            Straight = BIMProElement.Element as FabricationPart;
        }

        #endregion

        #region Properties
                
        internal new BIMProElement_Revit BIMProElement
        {
            get => base.BIMProElement as BIMProElement_Revit;
            set => base.BIMProElement = value;
        }

        public bool AddReferencePointsIfNeeded { get; }

        public FabricationPart Straight { get; set; }

        public Dictionary<String, FamilyInstance> ExistingReferencePoints { get; }= new Dictionary<string, FamilyInstance>();

        #endregion

        #region Public Methods

        public override List<IDimensionableReference> GetDimensionReferences()
        {
            var dimRefs = new List<IDimensionableReference>();
            // Connectors of type Curve are excluded, leaving the end connectors to choose from.
            var primarySecondaryConn = SortedConnectors.Where(conn => conn.RevitConnectorType != RevitConnectorType.Curve).ToList();
            // The distance origin is the first kept connector's coordinate, or the zero vector
            // when no connector is kept.
            var pnt = primarySecondaryConn?.FirstOrDefault()?.VectorCoordinate ?? System.Numerics.Vector3.Zero;
            var stackLinSegPnts = Straight.GetConnectorManager();
            ConnectorData end1Connector = null, end2Connector = null;
            // Because pnt is the first kept connector's own coordinate, that connector becomes
            // end1 at distance zero, and later connectors then fill end2 in turn. With kept
            // connectors A, B and C, the loop ends with end1 = A and end2 = C. With a single kept
            // connector, end2 stays null.
            foreach (var conn in primarySecondaryConn)
            {
                if (end1Connector == null) 
                end1Connector = conn;
                else if (end1Connector.VectorCoordinate.DistanceTo(pnt) <= conn.VectorCoordinate.DistanceTo(pnt)) 
                    end2Connector = conn;
                else 
                {
                    end2Connector = end1Connector;
                    end1Connector = conn;
                }
            }

            // A reference is added only for each end actually found, so the list holds zero, one
            // or two entries.
            if(end1Connector != null)
            dimRefs.Add(getDimensionableReference_RevitByConnector(Straight, end1Connector));
            if (end2Connector != null)
            dimRefs.Add(getDimensionableReference_RevitByConnector(Straight, end2Connector));
            return dimRefs;
        }

        /// <summary>
        /// Builds a point reference located at the connector's coordinate, with its shape parsed
        /// from the connector and its size set from it.
        /// </summary>
        private DimensionableReference_Revit getDimensionableReference_RevitByConnector(FabricationPart straight, ConnectorData connector) 
        {
            DimensionableReference_Revit  dimRef = new DimensionableReference_Revit(BIMProElement) {
                DimensionableBPE_Builder = nameof(DimensionableBPE_Straight_FabPart_Revit)
            };

            var pnt = GeometryUtils_4_4_2_2.GetPointByCoord(straight, connector.VectorCoordinate.AsXYZ());
            dimRef.Coord = connector.VectorCoordinate.AsXYZ();
            dimRef.GeometryObjectType = GeometryObjectTypes.Point;

            IDimensionableBIMProElement.parseShapeFromConnectorShape(dimRef, connector);
            SetReferenceWidthHeightOrDiameterByShape(dimRef, connector);

            return dimRef;
        }

        #endregion
    }

}
