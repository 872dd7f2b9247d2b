/*
 * Derives, once and in its constructor, the geometry that an angle dimension between a rotated
 * element and a base line needs: which connector of the rotated element to measure, where the arc
 * is centred, the plane through that point normal to the centre line, and both connector
 * directions taken into that plane. The rotation builder reads these through properties. The
 * constructor steps run in a fixed order because each one uses the result of the one before.
 */
using BradeLia.Maths.Geometry;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using ObroLix.HELPERS;
using Dimensions.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Geometry;
using Autodesk.Revit.DB;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    class AngularDimension_Object_Rotation : IAngularAnnotation_Object
    {
        List<ConnectorData_Revit> connectorData_Revits;
        internal GroupingLine CenterLine { get; set; }
        internal ConnectorData_Revit BaseLineConnector { get; set; }
        internal ConnectorData_Revit CenterLineConnector { get; set; }
        internal ConnectorData_Revit RotatedConnector { get; set; }
        /// <summary>
        /// Exposes the base-line connector and the rotated connector exactly as passed in, which
        /// may be a different connector from RotatedConnector.
        /// </summary>
        IEnumerable<ConnectorData> IAngularAnnotation_Object.ConnectorDatas => connectorData_Revits;

        public XYZ InsertionPoint { get; private set; }
        public Autodesk.Revit.DB.Plane ArcPlane { get; private set; }

        internal BIMProElement_Revit RotatedElement => RotatedConnector.Owner as BIMProElement_Revit;
        internal XYZ RotatedDirection { get; }
        internal BIMProElement_Revit BaseLineElement => BaseLineConnector.Owner as BIMProElement_Revit;
        internal XYZ BaseLineDirection { get; }


        public AngularDimension_Object_Rotation(GroupingLine centerLine, ConnectorData_Revit baseLineConnector, ConnectorData_Revit rotatedConnector)
        {
            CenterLine = centerLine;
            BaseLineConnector = baseLineConnector;
            // Among all connectors of the passed connector's owner, picks the one farthest from
            // the unbound centre line; on equal distances the last in order wins.
            RotatedConnector = rotatedConnector.Owner.ConnectorDatas.OfType<ConnectorData_Revit>().OrderBy(x => x.CoordinateXYZ.DistanceTo(centerLine.ToLineUnbound())).Last();
            // RotatedElement reads RotatedConnector's owner, so this must come after the line
            // above; yields null when the element has no second connector.
            CenterLineConnector = RotatedElement.ConnectorDatas_Revit.FirstOrDefault(x => x != RotatedConnector);

            connectorData_Revits = new List<ConnectorData_Revit> { baseLineConnector, rotatedConnector };

            var _centerLineDirectionXYZ = CenterLine.Direction.AsXYZ();
            // Projects the other connector's position onto the unbound axis through the rotated
            // connector, giving the arc centre.
            InsertionPoint = CenterLineConnector.CoordinateXYZ.ProjectOnto(Autodesk.Revit.DB.Line.CreateUnbound(RotatedConnector.CoordinateXYZ, RotatedConnector.Direction));
            // The arc plane has the centre line as its normal and passes through the insertion
            // point, so it must follow the line above.
            ArcPlane = BradeLia.Revit.VectorMath.PlaneExtensions.CreateByNormalAndOrigin_Safe(_centerLineDirectionXYZ, InsertionPoint, false);

            // Both directions are taken relative to ArcPlane, so they can only be computed once
            // the plane exists.
            RotatedDirection = RotatedConnector.Direction.DirectionInPlane(ArcPlane);
            BaseLineDirection = BaseLineConnector.Direction.DirectionInPlane(ArcPlane);
        }
    }
}
