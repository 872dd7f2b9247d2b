/*
 * Builds an angular dimension between a rotated element and a baseline element, using the geometry
 * prepared by AngularDimension_Object_Rotation_4_4_2_2. The arc is centred on the insertion point
 * and lies in that object's arc plane. For each side, setReferences first tries a line in the
 * element's own geometry that ends at a connector coordinate. If there is none, it falls back to
 * the reference of a dimension box built by getBox.
 */
using Dimensions.Common.Interfaces;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    /// <summary>
    /// All geometry is read from the rotation object on each property access rather than being
    /// stored here.
    /// </summary>
    internal class AngleDimensionBuilder_Rotation_4_4_2_2 : IAngleAnnotationBuilder_Dimension_4_4_2_2, IAngleAnnotationBuilder_4_4_2_2
    {
        private AngularDimension_Object_Rotation_4_4_2_2 _rotationData => ElementToAnnotate as AngularDimension_Object_Rotation_4_4_2_2;

        private BIMProElement_Revit _rotatedElement => _rotationData.RotatedElement;

        private BIMProElement_Revit _baseElement => _rotationData.BaseLineElement;

        private ConnectorData_Revit _rotatedConnector => _rotationData.RotatedConnector;

        private ConnectorData_Revit _baseConnector => _rotationData.BaseLineConnector;

        private XYZ _centerlineDirection => _rotationData.CenterLine.Direction.AsXYZ();

        private XYZ _insertionPoint => _rotationData.InsertionPoint;

        private Autodesk.Revit.DB.Plane _arcPlane => _rotationData.ArcPlane;

        /// <summary>
        /// Scales with the largest connector, so a connector size of 4 gives a radius of 9.
        /// </summary>
        protected override double _radius => 2.25 * getBiggestConnectorSize();

        public AngleDimensionBuilder_Rotation_4_4_2_2(AngularDimension_Object_Rotation_4_4_2_2 connectorDatasToAnnotate, Document doc, IDimensionOptions_Angular rule, List<BIMProElement_Revit> existingBoxes, BIMProElementPool elementPool) : base(connectorDatasToAnnotate, doc, rule, existingBoxes, elementPool)
        {
        }

        protected override Arc setDimensionArc()
        {
            //The center will be the insertionXYZ
            XYZ center = _insertionPoint;

            // The start leg is the direction that GetNearestParallelDirection returns for the
            // rotated and baseline directions, taken as a unit vector.
            XYZ vec1 = _rotationData.RotatedDirection.GetNearestParallelDirection(_rotationData.BaseLineDirection).Normalize();
            XYZ startXyz = center + _radius * vec1;

            // The end leg follows the rotated connector direction already projected into the arc
            // plane.
            XYZ endXyz = center + _radius * _rotationData.RotatedDirection;

            //Get a XYZ point that is mid-way between the start and end "vectors", but intersects the plane of the Arc
            XYZ middleXyz = center + _radius * (_rotationData.RotatedDirection + vec1).DirectionInPlane(_arcPlane);

            // Revit's Arc.Create(end0, end1, pointOnArc): the middle point, along the sum of the
            // two leg directions, picks the arc that spans the smaller angle between them.
            return Arc.Create(endXyz, startXyz, middleXyz);
        }

        protected override Reference[] setReferences()
        {
            // Long reference to a line of the rotated element that ends at the rotated connector,
            // or null when no such line is found.
            Reference ref1 = (GeometryUtils_4_4_2_2.GetLineByEndCoord(_rotatedElement.Element, _rotatedConnector.CoordinateXYZ, false)?.Reference).ConvertToLongReference(_rotatedElement.Element);

            // Fallback: the first 4_4_2_2 reference of a box on the rotated connector. It can
            // still be null if the box exposes none.
            if (ref1 == null)
            {
                ref1 = getBox(_rotatedConnector.Direction, _rotatedConnector.CoordinateXYZ, _rotatedElement).DimensionBox_BPElement.DimensionableReferences
                    .OfType<DimensionableReference_4_4_2_2>().Select(x => x.Reference).FirstOrDefault();
            }

            Reference ref2 = (GeometryUtils_4_4_2_2.GetLineByEndCoord(_baseElement.Element, _rotatedConnector.CoordinateXYZ, false)?.Reference).ConvertToLongReference(_baseElement.Element);

            if (ref2 == null)
            {
                // The baseline fallback box is placed at the insertion point, not at the baseline
                // connector.
                ref2 = getBox(_baseConnector.Direction, _insertionPoint, _baseElement).DimensionBox_BPElement.DimensionableReferences
                    .OfType<DimensionableReference_4_4_2_2>().Select(x => x.Reference).FirstOrDefault();
            }

            // The order is baseline first, then rotated, so the measured angle runs from baseline
            // to rotation.
            return new List<Reference> { ref2, ref1 }.ToArray();
        }

        private List<DimensionBox_AngularDims_4_4_2_2> placeDimensionBoxesOnConnectors()
        {
            // The same two boxes that the setReferences fallbacks create, in rotated-then-baseline
            // order.
            return new List<DimensionBox_AngularDims_4_4_2_2> { getBox(_rotatedConnector.Direction, _rotatedConnector.CoordinateXYZ, _rotatedElement), getBox(_baseConnector.Direction, _insertionPoint, _baseElement) };
        }

        private DimensionBox_AngularDims_4_4_2_2 getBox(XYZ direction, XYZ coordinate, BIMProElement_Revit element)
        {
            XYZ _currentConnectorDirection = direction.Normalize();
            // The box Z axis is perpendicular to both the connector and the centre line. Y = (Z ×
            // d) is the centre-line component perpendicular to d.
            XYZ _orthogonalDirection = _currentConnectorDirection.CrossProduct(_centerlineDirection).Normalize();
            XYZ _finalDirection = _orthogonalDirection.CrossProduct(_currentConnectorDirection).Normalize();
            VectorBasis_Revit _boxBasis = new VectorBasis_Revit(_currentConnectorDirection, _finalDirection, _orthogonalDirection);

            // Unlike the elbow builder, the box is oriented along the connector direction itself.
            return new DimensionBox_AngularDims_4_4_2_2(coordinate, element, _boxBasis, _currentConnectorDirection, _existingBoxes, ElementPool);
        }
    }
}
