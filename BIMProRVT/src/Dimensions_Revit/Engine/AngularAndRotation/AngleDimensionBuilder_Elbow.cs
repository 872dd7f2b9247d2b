/*
 * Builds a Revit angular dimension across an elbow fitting. The base class supplies the connector
 * bases, the outward direction and the radius. This class turns them into an arc around the elbow
 * centre, and gets the two references by placing one angular dimension box on each connector and
 * reading the boxes' references back. If the boxes yield anything other than two references,
 * setReferences returns null and PlaceAnnotation stops before any arc is built.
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
using System.Collections.Generic;
using System.Linq;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
    class AngleDimensionBuilder_Elbow : IAngleAnnotationBuilder_Dimension
    {
        private protected BIMProElement_Revit Elbow => ElementToAnnotate as BIMProElement_Revit;

        public AngleDimensionBuilder_Elbow(IAngularAnnotation_Object elementToAnnotate, Document doc,
            IDimensionOptions_Angular rule,
            List<BIMProElement_Revit> existingBoxes,
            BIMProElementPool elementPool) : base(elementToAnnotate, doc, rule, existingBoxes, elementPool)
        {}

        protected override Arc setDimensionArc()
        {
            XYZ _center = Elbow.CenterXYZ;
            // Start and end lie one radius out along each connector basis's Y axis, and the third
            // point, out along the elbow's outward direction, fixes which side the arc passes on;
            // with centre (0,0,0), radius 0.625 and a first Y of (0,-1,0), the start is
            // (0,-0.625,0).
            return Arc.Create(_center + _radius * _firstBasis.Y, _center + _radius * _lastBasis.Y, _center + _radius * _elbowOutwardDirection);
        }

        protected override Reference[] setReferences()
        {
            return getBoxReferences();
        }

        private Reference[] getFaceReferences(IEnumerable<PlanarFace> _geometryFacesNearConnector)
        {
            // Each face reference is converted with ConvertToLongReference against the elbow's
            // Revit element.
            return _geometryFacesNearConnector.Select(x => x.Reference.ConvertToLongReference(Elbow.Element)).ToArray();
        }

        private Reference[] getBoxReferences()
        {
            var dimReferences = placeDimensionBoxesOnConnectors().SelectMany(x => x.DimensionBox_BPElement.DimensionableReferences).OfType<DimensionableReference_Revit>();
            // One reference is needed for each side of the angle, so any other count returns null,
            // which PlaceAnnotation treats as "place nothing".
            if (dimReferences.Count() != 2)
                return null;

            return dimReferences.Select(x => x.GetClosestReference()).ToArray();
        }

        //placing dimension boxes and producing their references. These are all perpendicular to the elbow center.
        private List<DimensionBox_AngularDims> placeDimensionBoxesOnConnectors()
        {
            var dimensionBoxes = new List<DimensionBox_AngularDims>();

            foreach (var _currentConnector in Elbow.ConnectorDatas.OfType<ConnectorData_Revit>())
            {
                XYZ _currentConnectorDirection = _currentConnector.Direction.Normalize();
                // Takes the first connector that is not the current one, which is the opposite end
                // when the elbow has two; if no other connector exists, First throws.
                var _otherConnectorDir = ElementToAnnotate.ConnectorDatas.Where(x => x != _currentConnector).First().VectorDirection.AsXYZ().Normalize();

                // The cross of the two connector directions is normal to the bend plane, e.g.
                // (1,0,0) × (0,1,0) = (0,0,1); it has no length when the directions are parallel
                // or opposite.
                XYZ _dimensionFamilyDir = _currentConnectorDirection.CrossProduct(_otherConnectorDir).Normalize();
                // Crossing that normal with the connector direction gives the in-plane
                // perpendicular to the connector: (0,0,1) × (1,0,0) = (0,1,0).
                XYZ _perpDimensionBoxNormal = _dimensionFamilyDir.CrossProduct(_currentConnectorDirection).Normalize();

                VectorBasis_Revit _dimensionBasis = new VectorBasis_Revit(_currentConnectorDirection, _perpDimensionBoxNormal, _dimensionFamilyDir);
                var _connectorDimbox = new DimensionBox_AngularDims(_currentConnector.VectorCoordinate, Elbow, _dimensionBasis, _dimensionBasis.Y.AsVector3(), _existingBoxes, ElementPool);
                // The box is shown before its references are collected in getBoxReferences.
                _connectorDimbox.ShowFamily();

                dimensionBoxes.Add(_connectorDimbox);
            }
            return dimensionBoxes;
        }
    }
}
