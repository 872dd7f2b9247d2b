/*
 * Builds a Revit angular dimension for the angle between a rotated element's connector and a
 * base-line connector. It uses geometry precomputed by AngularDimension_Object_Rotation.
 * setReferences places one angular dimension box at the rotated connector and one at the insertion
 * point for the base element, and takes the closest reference of each. setDimensionArc then draws
 * an arc in the object's arc plane around the insertion point, with the radius widened to 2.25
 * times the largest connector size.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using Dimensions_Revit.Families;
using Dimensions.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    class AngleDimensionBuilder_Rotation : IAngleAnnotationBuilder_Dimension, IAngleAnnotationBuilder
    {
        /// <summary>
        /// Every derived member below reads through this cast, so the annotated object has to be an
        /// AngularDimension_Object_Rotation for any of them to work.
        /// </summary>
        private AngularDimension_Object_Rotation _rotationData => ElementToAnnotate as AngularDimension_Object_Rotation;
        private BIMProElement_Revit _rotatedElement => _rotationData.RotatedElement;
        private BIMProElement_Revit _baseElement => _rotationData.BaseLineElement;
        private ConnectorData_Revit _rotatedConnector => _rotationData.RotatedConnector;
        private ConnectorData_Revit _baseConnector => _rotationData.BaseLineConnector;
        private XYZ _centerlineDirection => _rotationData.CenterLine.Direction.AsXYZ();
        private XYZ _insertionPoint => _rotationData.InsertionPoint;
        private Autodesk.Revit.DB.Plane _arcPlane => _rotationData.ArcPlane;
        /// <summary>
        /// A largest connector size of 0.5 gives a radius of 1.125 here, against 0.625 from the
        /// base formula.
        /// </summary>
        protected override double _radius => 2.25 * getBiggestConnectorSize();

        public AngleDimensionBuilder_Rotation(AngularDimension_Object_Rotation connectorDatasToAnnotate, Document doc,
            IDimensionOptions_Angular rule,
            List<BIMProElement_Revit> existingBoxes,
            BIMProElementPool elementPool) : base(connectorDatasToAnnotate, doc, rule, existingBoxes, elementPool)
        { }

        protected override Arc setDimensionArc()
        {
            XYZ _arcCenter = _insertionPoint;
            // The base-line direction is passed through GetNearestParallelDirection against the
            // rotated direction before it becomes the arc's end ray.
            XYZ _baseLineDir = _rotationData.RotatedDirection.GetNearestParallelDirection(_rotationData.BaseLineDirection).Normalize();

            XYZ _startPoint = _arcCenter + _radius * _rotationData.RotatedDirection;
            XYZ _endPoint = _arcCenter + _radius * _baseLineDir;
            // Adding the two rays gives a vector lying between them, so the third point pulls the
            // arc through the angle between the rotated and base directions; it is brought back
            // into the arc plane before scaling.
            XYZ _midPoint = _arcCenter + _radius * (_rotationData.RotatedDirection + _baseLineDir).DirectionInPlane(_arcPlane);

            return Arc.Create(_startPoint, _endPoint, _midPoint);
        }

        protected override Reference[] setReferences()
        {
            DimensionBox_AngularDims _rotatedConnectorBox = getBox(_rotatedConnector.Direction, _rotatedConnector.CoordinateXYZ, _rotatedElement);
            // The base box is placed at the insertion point, not at the base connector's own
            // coordinate.
            DimensionBox_AngularDims _baseConnectorBox = getBox(_baseConnector.Direction, _insertionPoint, _baseElement);

            Reference _rotatedEleDimRef = _rotatedConnectorBox.DimensionBox_BPElement.DimensionableReferences
                .OfType<DimensionableReference_Revit>()
                .Select(x => x.GetClosestReference()).FirstOrDefault();

            // Both lookups use FirstOrDefault, so a box without references puts null into the
            // array; the array itself is never null, so PlaceAnnotation always goes on to build
            // the arc.
            Reference _baseEleDimRef = _baseConnectorBox.DimensionBox_BPElement.DimensionableReferences
                .OfType<DimensionableReference_Revit>()
                .Select(x => x.GetClosestReference()).FirstOrDefault();

            // The order is base then rotated, while the arc starts on the rotated ray and ends on
            // the base ray.
            List<Reference> _references = new List<Reference>
            {
                _baseEleDimRef, _rotatedEleDimRef
            };
            return _references.ToArray();
        }

        private DimensionBox_AngularDims getBox(XYZ direction, XYZ coordinate, BIMProElement_Revit element)
        {
            XYZ _dimensionFamilyDirection = direction.Normalize();
            // Box normal is the connector direction crossed with the centre line, e.g. (1,0,0) ×
            // (0,0,1) = (0,-1,0); it has no length if the connector runs parallel to the centre
            // line.
            XYZ _perpDimensionBoxNormal = _dimensionFamilyDirection.CrossProduct(_centerlineDirection).Normalize();
            // Crossing back gives the labelling direction: (0,-1,0) × (1,0,0) = (0,0,1),
            // completing a right-handed basis with the connector direction.
            XYZ _dimensionBoxLabellingDir = _perpDimensionBoxNormal.CrossProduct(_dimensionFamilyDirection).Normalize();
            VectorBasis_Revit _dimensionBasis = new VectorBasis_Revit(_dimensionFamilyDirection, _dimensionBoxLabellingDir, _perpDimensionBoxNormal);
            DimensionBox_AngularDims _rotatedConnectorBox =
                new DimensionBox_AngularDims(coordinate.AsVector3(), element, _dimensionBasis, _dimensionFamilyDirection.AsVector3(), _existingBoxes, ElementPool);
            _rotatedConnectorBox.ShowFamily();
            return _rotatedConnectorBox;
        }
    }
}
