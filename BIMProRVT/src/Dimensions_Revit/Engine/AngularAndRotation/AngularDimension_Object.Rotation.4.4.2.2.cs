/*
 * Holds the geometry for a rotation angle dimension, with everything derived once in the
 * constructor. From the rotated connector's owner, the connector farthest from the centre line is
 * kept as the rotated one, and another connector of that owner becomes the centre-line connector.
 * That connector, projected onto the rotated connector's axis, gives the insertion point. The arc
 * plane passes through the insertion point and is normal to the centre line, and both the rotated
 * and baseline directions are projected into it.
 */
using BradeLia.Geometry;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using Dimensions.Common.Interfaces;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Maths.Geometry;
using BradeLia.Revit.VectorMath;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    internal class AngularDimension_Object_Rotation_4_4_2_2 : IAngularAnnotation_Object
    {
        internal GroupingLine CenterLine { get; set; }
        internal ConnectorData_Revit BaseLineConnector { get; set; }
        internal ConnectorData_Revit CenterLineConnector { get; set; }
        internal ConnectorData_Revit RotatedConnector { get; set; }
        /// <summary>
        /// Exposes the baseline connector and the rotated connector exactly as passed to the
        /// constructor.
        /// </summary>
        IEnumerable<ConnectorData> IAngularAnnotation_Object.ConnectorDatas => connectorData_Revits;
        private List<ConnectorData_Revit> connectorData_Revits;

        public XYZ InsertionPoint { get; private set; }
        public Autodesk.Revit.DB.Plane ArcPlane { get; private set; }

        internal BIMProElement_Revit RotatedElement => RotatedConnector.Owner as BIMProElement_Revit;
        internal XYZ RotatedDirection { get; }

        internal BIMProElement_Revit BaseLineElement => BaseLineConnector.Owner as BIMProElement_Revit;
        internal XYZ BaseLineDirection { get; }

        public AngularDimension_Object_Rotation_4_4_2_2(GroupingLine centerLine, ConnectorData_Revit baseLineConnector, ConnectorData_Revit rotatedConnector)
        {
            CenterLine = centerLine;
            BaseLineConnector = baseLineConnector;
            // Connectors are sorted by distance to the unbounded centre line, so Last is the one
            // farthest from it.
            List<ConnectorData_Revit> list = rotatedConnector.Owner.ConnectorDatas.OfType<ConnectorData_Revit>().OrderBy(x => x.CoordinateXYZ.DistanceTo(centerLine.ToLineUnbound())).ToList();
            RotatedConnector = list.Last();

            // First connector of the rotated element other than the farthest one, or null if there
            // is none. The InsertionPoint step then fails on null.
            CenterLineConnector = RotatedElement.ConnectorDatas_Revit.FirstOrDefault(x => x != RotatedConnector);

            connectorData_Revits = new List<ConnectorData_Revit> { baseLineConnector, rotatedConnector };

            var centerLineNorm = CenterLine.Direction.AsXYZ();
            // Foot of the perpendicular from the centre-line connector to the rotated connector's
            // axis. This is where the two runs meet and where the arc is centred.
            InsertionPoint = CenterLineConnector.CoordinateXYZ.ProjectOnto(Line.CreateUnbound(RotatedConnector.CoordinateXYZ, RotatedConnector.Direction));
            // The plane normal is the centre-line direction, so the arc lies across the centre
            // line.
            ArcPlane = PlaneExtensions.CreateByNormalAndOrigin_Safe(centerLineNorm, InsertionPoint);

            // Both directions are flattened into the arc plane so the angle is measured within it.
            RotatedDirection = RotatedConnector.Direction.DirectionInPlane(ArcPlane);
            BaseLineDirection = BaseLineConnector.Direction.DirectionInPlane(ArcPlane);
        }
    }
}
